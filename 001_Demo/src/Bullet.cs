using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
namespace Demo {
    /// <summary>
    /// Bullet object fired by a player.
    /// </summary>
    public class Bullet : IMoveableObject
    {
        /// <summary>
        /// The sphere's radius, also used for collisions and the frustum test: 8 units.
        /// </summary>
        public const float BulletRadius = 8.0f;
        private const int SlicesStacks = 4;
        private const float GravityForce = 1.0f;
        /// <summary>
        /// Lifetime in seconds. See IsAlive for the boundary.
        /// </summary>
        private const float LifeTime = 3.0f; // alive for 3 seconds.
        /// <summary>
        /// Launch speed in units per second, 1800.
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
        /// HitTest always returns false for this player.
        /// </summary>
        Player owner;

        Material alphaMaterial;

        /// <summary>
        /// A bullet at startLocation moving at velocity, opaque white until it fades. The first
        /// bullet creates the mesh that all bullets share.
        /// </summary>
        public Bullet(Device device, Vector3 startLocation, Vector3 velocity, Player owner)
        {
            pos = startLocation;
            vel = velocity;
            this.owner = owner;
            alphaMaterial.DiffuseColor = new ColorValue(1.0f, 1.0f, 1.0f, 1.0f);
            alphaMaterial.AmbientColor = alphaMaterial.DiffuseColor;
            if (bulletMesh == null)
                bulletMesh = Mesh.Sphere(device, BulletRadius, SlicesStacks, SlicesStacks);
        }


        /// <summary>
        /// Called to clean up static resources.
        /// </summary>
        public static void Cleanup()
        {
            if (bulletMesh != null)
            {
                bulletMesh.Dispose();
                bulletMesh = null;
            }
        }

        // basic hit test, sphere-sphere.
        public bool HitTest(IMoveableObject obj)
        {
            if (obj == owner) return false;
            // Strict comparison: spheres that just touch, with centre distance exactly the radius
            // sum, do not hit.
            return ((Position - obj.Position).Length() < this.Radius + obj.Radius);
        }
        #region IMoveableObject Members
        /// <summary>
        /// Used to see if the projectile is still able to hit something.
        /// Basically, how long does it exist?
        /// </summary>
        public bool IsAlive
        {
            get
            {
                // Still alive at aliveTime == 3.0. Dead bullets stay in any list until the caller
                // removes them.
                return (aliveTime > LifeTime) ? false : true;
            }
        }
        /// <summary>
        /// The radius of the bullet, assume a sphere
        /// </summary>
        public float Radius
        {
            get { return BulletRadius; }
        }
        public int Damage
        {
            get
            {
                return damage;
            }
        }
        /// <summary>
        /// The bullet's position
        /// </summary>
        public Vector3 Position
        {
            get { return pos; }
        }
        /// <summary>
        /// Update the bullet's information
        /// </summary>
        /// <param name="elapsedTime"></param>
        public void Update(float elapsedTime)
        {
            aliveTime += elapsedTime;
            // Alpha = 1 - aliveTime / 3, e.g. 2/3 after one second and 0 at three. It turns
            // negative if updated beyond the lifetime.
            this.alphaMaterial.DiffuseColor = new ColorValue(
                1.0f, 1.0f, 1.0f, (1.0f - aliveTime / LifeTime));

            // Velocity is updated before position, so the step already includes this frame's
            // gravity.
            vel.Y += (GravityForce * elapsedTime);

            pos += Vector3.Scale(vel, elapsedTime);
        }

        /// <summary>
        /// The oriented direction of the bullet
        /// </summary>
        public Vector3 Direction
        {
            get
            {
                // Unit vector along the current velocity, which includes the accumulated gravity.
                return Vector3.Normalize(vel);
            }
        } 

        #endregion

        /// <summary>
        /// Prepare our device for rendering the bullet states
        /// </summary>
        /// <param name="engine"></param>
        public static void SetBulletRenderStates(GameEngine engine)
        {
            // setup state for rendering transparent geometry
            engine.RenderingDevice.RenderState.AlphaBlendEnable = true;
            // Source alpha against inverse source alpha, so the fading alpha mixes the bullet with
            // what lies behind it.
            engine.RenderingDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            engine.RenderingDevice.RenderState.DestinationBlend = Blend.InvSourceAlpha;
        }

        /// <summary>
        /// Reset our device
        /// </summary>
        /// <param name="engine"></param>
        public static void EndBulletRenderStates(GameEngine engine)
        {
            // back to normal
            engine.RenderingDevice.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// Draw the bullet
        /// </summary>
        /// <param name="engine"></param>
        public void Draw(GameEngine engine, Camera c)
        {
            // Set before culling, because the frustum test uses only Position and Radius.
            engine.SetWorldTransform(Matrix.Translation(pos));
            if (c.ObjectInFrustum(this) == true)
            {
                // keep track of vertices/faces.
                engine.numberFaces += bulletMesh.NumberFaces;
                engine.numberVerts += bulletMesh.NumberVertices;
                // Left untextured, so the material's fading alpha is the only colour source.
                engine.RenderingDevice.SetTexture(0, null);
                engine.RenderingDevice.Material = alphaMaterial;
                bulletMesh.DrawSubset(0);
            }
        }
    }
}
