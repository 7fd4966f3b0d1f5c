using Microsoft.DirectX;

namespace Demo {
    /// <summary>
    /// The view frustum part of the camera.
    /// </summary>
    public partial class Camera {
        /// <summary>
        /// Takes the corners of the clip volume (x and y from -1 to 1, z from 0 to 1) back to world
        /// space, and builds the six planes through them with unit normals pointing inward.
        /// </summary>
        private void UpdateViewFrustum() {
            Matrix inverse = Matrix.Invert(viewMatrixTransform * projectionMatrixTransform);
            for (int i = 0; i < 8; i++) {
                Vector3 corner = new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? 0 : 1);
                frustumPoints[i] = Vector3.TransformCoordinate(corner, inverse);
            }
            frustumPlanes[0] = Plane.FromPoints(frustumPoints[0], frustumPoints[1], frustumPoints[2]); // near
            frustumPlanes[1] = Plane.FromPoints(frustumPoints[4], frustumPoints[6], frustumPoints[5]); // far
            frustumPlanes[2] = Plane.FromPoints(frustumPoints[0], frustumPoints[2], frustumPoints[4]); // left
            frustumPlanes[3] = Plane.FromPoints(frustumPoints[1], frustumPoints[5], frustumPoints[3]); // right
            frustumPlanes[4] = Plane.FromPoints(frustumPoints[2], frustumPoints[3], frustumPoints[6]); // top
            frustumPlanes[5] = Plane.FromPoints(frustumPoints[0], frustumPoints[4], frustumPoints[1]); // bottom
        }
    }
}
