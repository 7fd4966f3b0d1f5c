using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
namespace Demo {
    /// <summary>
    /// Follows a moving object and holds the view and projection matrices
    /// </summary>
	public partial class Camera {

		private Vector3	eyeVector;		// eye location.
		private Vector3	lookAtVector;	// look at vector.
		private Vector3	upVector;		// up vector.
		private Matrix	viewMatrixTransform;	// view matrix

		// projection matrix parameters.
		private float	fieldView;
		private float	aspectRatio;
		private float	nearPlane;
		private float	farPlane;
		private Matrix	projectionMatrixTransform;	// the projection Matrix
		/// <summary>
		/// Filled by UpdateViewFrustum. Until then every plane is all zeros, so ObjectInFrustum
		/// reports every object of positive radius as visible.
		/// </summary>
		private Vector3[]	frustumPoints = new Vector3[ 8 ];
		private Plane[]		frustumPlanes = new Plane[ 6 ];
		/// <summary>
		/// Used when Track is first called.
		/// </summary>
		private CameraType localType = CameraType.ThirdPersonFar;
        


		#region Accessors into view parameters
		/// <summary>
		/// The eye location in world space
		/// </summary>
		public Vector3 EyeLocation {
			get { return eyeVector; }
		}

		/// <summary>
		/// The direction the eye is directed in
		/// </summary>
		public Vector3 LookAtLocation {
			get { return lookAtVector; }
		}

		/// <summary>
		/// The up direction
		/// </summary>
		public Vector3 UpDirection {
			get { return upVector; }
		}

		/// <summary>
		/// The generated view matrix.
		/// </summary>
		public Matrix ViewMatrix {
			get { return viewMatrixTransform; }
		}

		#endregion

		#region Accessors into projection parameters.
		/// <summary>
		/// The current projection matrix.
		/// </summary>
		public Matrix ProjectionMatrix {
			get { return projectionMatrixTransform; }
		}

		#endregion

		/// <summary>
		/// Update our viewing parameters.
		/// </summary>
		/// <param name="vEyePt">Eye location</param>
		/// <param name="vLookatPt">Look at point</param>
		/// <param name="vUpVec">Up Direction</param>
		public void SetViewParameters(Vector3 vEyePt,
									  Vector3 vLookatPt, Vector3 vUpVec ) {
			// update our vectors
			eyeVector = vEyePt;
			lookAtVector = vLookatPt;
			upVector = vUpVec;
			// compute the transform
			viewMatrixTransform = Matrix.LookAtLH(eyeVector, lookAtVector, upVector );
			// Rebuilds the planes from the new view, so culling for a frame must come after this
			// call.
			UpdateViewFrustum();
		}
		/// <summary>
		/// Update our projection parameters.
		/// </summary>
		/// <param name="fFOV">The field of view</param>
		/// <param name="fAspect">The aspect ratio of the view</param>
		/// <param name="fNearPlane">How close you can see</param>
		/// <param name="fFarPlane">How far you can see</param>
		public void SetProjParameters(float fFOV, float fAspect,
									  float fNearPlane, float fFarPlane) {
			// Set attributes for the projection matrix
			fieldView = fFOV;
			aspectRatio = fAspect;
			nearPlane = fNearPlane;
			farPlane = fFarPlane;
			// compute the projection matrix.
			projectionMatrixTransform = Matrix.PerspectiveFovLH(fFOV, fAspect,
				fNearPlane, fFarPlane);
		}
        /// <summary>
        /// Update the location of the camera.
        /// </summary>
        /// <param name="trackingObject"></param>
        public void Track(IMoveableObject trackingObject)
        {
            // Track must run before the frame's Draw calls, since it refreshes the planes that
            // ObjectInFrustum reads.
            Vector3 newEyeVector = trackingObject.Position;
            Vector3 newLookAt = trackingObject.Position;
            switch (localType)
            {
                case CameraType.ThirdPersonClose:
                    newEyeVector.Add(Vector3.Scale(trackingObject.Direction, -trackingObject.Radius));
                    newLookAt.Add(Vector3.Scale(trackingObject.Direction, trackingObject.Radius));
                    newEyeVector.Y = trackingObject.Position.Y + trackingObject.Radius;
                    newLookAt.Y = trackingObject.Position.Y + trackingObject.Radius / 8.0f;
                    break;
                case CameraType.ThirdPersonFar:
                    // The eye sits two radii behind and 0.75 radius above the object. The look-at
                    // is two radii ahead and an eighth above. For radius 100 that is 200 back and
                    // 75 up, and 200 ahead and 12.5 up.
                    newEyeVector.Add(Vector3.Scale(trackingObject.Direction, -trackingObject.Radius * 2.0f));
                    newLookAt.Add(Vector3.Scale(trackingObject.Direction, trackingObject.Radius * 2.0f));
                    newEyeVector.Y = trackingObject.Position.Y + trackingObject.Radius * 0.75f;
                    newLookAt.Y = trackingObject.Position.Y + trackingObject.Radius / 8.0f;
                    break;

                case CameraType.HighView:
                    newEyeVector.Add(Vector3.Scale(trackingObject.Direction, -trackingObject.Radius * 2.0f));
                    newLookAt.Add(Vector3.Scale(trackingObject.Direction, trackingObject.Radius * 2.0f));
                    // Absolute height, whatever the object's Y. The look-at keeps the object's own
                    // height.
                    newEyeVector.Y = 1400; //enough to top me
                break;
                default:
                // Any other CameraType value fails here instead of leaving the view unchanged.
                throw new InvalidOperationException("An invalid camera type is selected.");
            }
            SetViewParameters(newEyeVector, newLookAt, GameEngine.UpDirection);
        }

        /// <summary>
        /// Implementation of frustum collision test (extremely simple). Makes
        /// all objects seem like spheres and returns whether this sphere in
        /// the view frustum or not. Tests against the left, right, top, bottom, front, and
        /// back planes.
        /// </summary>
        /// <param name="obj">The object to run the test against</param>
        /// <returns><b>True</b> if it is, <b>false</b> otherwise</returns>
		public bool ObjectInFrustum(IMoveableObject obj) {
			// The positive side of each plane counts as inside. A sphere is culled once its centre
			// is at least Radius behind any plane, measured in world units only if the plane
			// normals are unit length.
			foreach(Plane p in frustumPlanes) {
				if(p.A*obj.Position.X + p.B*obj.Position.Y +
					p.C*obj.Position.Z + p.D <= -obj.Radius) {
					return(false);	// not visible
				}
			}
			// Spheres that are partly inside count as visible.
			return(true);
		}
	}
}
