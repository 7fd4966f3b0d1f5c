using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
namespace Demo {
	/// <summary>
	/// Bullet object fired by an AI ship.
	/// </summary>
	public class AIBullet : IMoveableObject {
        /// <summary>
        /// The sphere's radius, also used for collisions and the frustum test: 8 units.
        /// </summary>
        public const float BulletRadius = 8.0f;
		private const int SlicesStacks = 4;
		private const float GravityForce = 1.0f;
		private const float LifeTime = 3.0f; // alive for 3 seconds.
		/// <summary>
		/// Launch speed in units per second along the firing direction, 1800 before spread is
		/// added.
		/// </summary>
		public const float BulletStrenth = 1.8f * 1000;
        public const int damage = 20; //damage bullets cause

		// our visually pleasing bullet
		static Mesh bulletMesh = null;

		// our state vectors.
		private Vector3 pos;
		private Vector3 vel;
		private float aliveTime;
		/// <summary>
		/// HitTest never reports a hit on this ship.
		/// </summary>
		AI owner;
        Material alphaMaterial;

		/// <summary>
		/// A bullet at startLocation moving at velocity, opaque white until it fades. The first
		/// bullet creates the mesh that all AI bullets share.
		/// </summary>
		public AIBullet(Device device, Vector3 startLocation, Vector3 velocity, AI owner) {
			pos = startLocation;
			vel = velocity;
			this.owner = owner;
			alphaMaterial.DiffuseColor = new ColorValue(1.0f, 1.0f, 1.0f, 1.0f);
			alphaMaterial.AmbientColor = alphaMaterial.DiffuseColor;
			if(bulletMesh == null)
				bulletMesh = Mesh.Sphere(device, BulletRadius, SlicesStacks, SlicesStacks);
		}


		/// <summary>
		/// Called to clean up static resources.
		/// </summary>
		public static void Cleanup() {
			if(bulletMesh != null) {
				bulletMesh.Dispose();
				bulletMesh = null;
			}
		}

		// basic hit test, sphere-sphere.
		public bool HitTest(IMoveableObject obj) {
			// Touching spheres do not count. The centre distance must be strictly below the radius
			// sum, e.g. under 8 + 50 for a ship of radius 50.
			if(obj == owner) return false;
			return ((Position - obj.Position).Length() < this.Radius + obj.Radius);
		}
		#region IMoveableObject Members
		/// <summary>
		/// Used to see if the projectile is still able to hit something.
		/// Basically, how long does it exist?
		/// </summary>
		public bool IsAlive {
			get {
				// Still true at aliveTime == LifeTime. Nothing here removes a dead bullet, so the
				// caller must take it out of its list.
				return (aliveTime > LifeTime)?false:true;
			}
		}
        public int Damage
        {
            get 
            {
                return damage; 
            }
        }
		/// <summary>
		/// The radius of the bullet, assume a sphere
		/// </summary>
		public float Radius {
			get { return BulletRadius; }
		}
		/// <summary>
		/// The bullet's position
		/// </summary>
		public Vector3 Position {
			get { return pos; }
		}
		/// <summary>
		/// Update the bullet's information
		/// </summary>
		/// <param name="elapsedTime"></param>
		public void Update(float elapsedTime) {
			aliveTime += elapsedTime;
			// Alpha falls linearly from 1 to 0 over the lifetime, e.g. 0.5 at 1.5 seconds. It goes
			// negative if the bullet is updated past LifeTime.
			this.alphaMaterial.DiffuseColor = new ColorValue(
				1.0f, 1.0f, 1.0f, (1.0f - aliveTime / LifeTime) );

			// Gravity changes the velocity before the position step, so each frame moves at the
			// already updated speed.
			vel.Y += (GravityForce * elapsedTime);

			pos += Vector3.Scale(vel,elapsedTime);
		}

        /// <summary>
        /// The oriented direction of the bullet
        /// </summary>
        public Vector3 Direction
        {
            get
            {
                return Vector3.Normalize(vel);
            }
        }

        #endregion

        /// <summary>
        /// Prepare our device for rendering the bullet states
        /// </summary>
        /// <param name="engine"></param>
        public static void SetBulletRenderStates(GameEngine engine) {
			// setup state for rendering transparent geometry
			engine.RenderingDevice.RenderState.AlphaBlendEnable = true;
			// Standard alpha blending, needed for the fading material alpha to show.
			engine.RenderingDevice.RenderState.SourceBlend = Blend.SourceAlpha;
			engine.RenderingDevice.RenderState.DestinationBlend = Blend.InvSourceAlpha;
		}

        /// <summary>
        /// Reset our device
        /// </summary>
        /// <param name="engine"></param>
        public static void EndBulletRenderStates(GameEngine engine) {
			// back to normal
			engine.RenderingDevice.RenderState.AlphaBlendEnable = false;
		}

        /// <summary>
        /// Draw the bullet
        /// </summary>
        /// <param name="engine"></param>
		public void Draw(GameEngine engine, Camera c) {
			// The frustum test reads Position, not this transform, so the transform is set even
			// for culled bullets.
			engine.SetWorldTransform(Matrix.Translation(pos));
			if(c.ObjectInFrustum(this) == true) {
				// keep track of vertices/faces.
				engine.numberFaces += bulletMesh.NumberFaces;
				engine.numberVerts += bulletMesh.NumberVertices;
				// No texture is bound, so the material colour and its alpha alone set the look.
				engine.RenderingDevice.SetTexture(0, null);
				engine.RenderingDevice.Material = alphaMaterial;
				bulletMesh.DrawSubset(0);
			}
		}	
	}
}
