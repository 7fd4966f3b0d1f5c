using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo
{
    /// <summary>
    /// Particle system for the muzzle flashes: short-lived sparks that fly along the shot and fade.
    /// </summary>
    public class SpecialEffects
    {
        const float ParticleLife = 0.5f;   // seconds
        const float ParticleSize = 4.0f;
        const float VelocityShare = 0.5f;  // of the shot's velocity
        const int Spread = 150;            // per axis, units per second

        class Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public float Age;
        }

        List<Particle> particles = new List<Particle>();
        Mesh particleMesh = null;
        Material particleMaterial;
        Random random = new Random();

        public SpecialEffects(Device device)
        {
            particleMesh = Mesh.Box(device, ParticleSize, ParticleSize, ParticleSize);
        }

        /// <summary>
        /// Adds count particles at start, moving along velocity with some spread.
        /// </summary>
        public void AddFiringEffect(int count, Vector3 start, Vector3 velocity)
        {
            for (int i = 0; i < count; i++)
            {
                Particle p = new Particle();
                p.Position = start;
                p.Velocity = Vector3.Scale(velocity, VelocityShare) + new Vector3(random.Next(-Spread, Spread),
                    random.Next(-Spread, Spread), random.Next(-Spread, Spread));
                particles.Add(p);
            }
        }

        /// <summary>
        /// Moves and ages the particles and drops those that have expired.
        /// </summary>
        public void Update(float elapsedTime)
        {
            foreach (Particle p in particles)
            {
                p.Age += elapsedTime;
                p.Position += Vector3.Scale(p.Velocity, elapsedTime);
            }
            particles.RemoveAll(delegate(Particle p) { return p.Age >= ParticleLife; });
        }

        /// <summary>
        /// Draws the live particles, fading with age, added over what lies behind them.
        /// </summary>
        public void Draw(GameEngine engine)
        {
            Device device = engine.RenderingDevice;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.One;
            device.SetTexture(0, null);
            foreach (Particle p in particles)
            {
                particleMaterial.DiffuseColor = new ColorValue(1.0f, 0.8f, 0.3f, 1.0f - p.Age / ParticleLife);
                particleMaterial.AmbientColor = particleMaterial.DiffuseColor;
                device.Material = particleMaterial;
                engine.SetWorldTransform(Matrix.Translation(p.Position));
                particleMesh.DrawSubset(0);
                engine.numberVerts += particleMesh.NumberVertices;
                engine.numberFaces += particleMesh.NumberFaces;
            }
            device.RenderState.AlphaBlendEnable = false;
        }
    }
}
