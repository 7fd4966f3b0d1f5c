using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo
{
    /// <summary>
    /// A large textured box around the scene, drawn first and without depth writes so that all
    /// else draws over it.
    /// </summary>
    public class Skybox : IDisposable
    {
        // Within the camera's far plane (200000) from anywhere in the play area.
        const float BoxSize = 150000.0f;
        const string TextureFile = "skybox.png";

        Mesh box = null;
        Texture skyTexture = null;

        public Skybox(Device device)
        {
            box = Mesh.Box(device, BoxSize, BoxSize, BoxSize);
            skyTexture = TexturePool.LoadTexture(device, TextureFile);
        }

        public void Draw(GameEngine engine, Device device)
        {
            device.RenderState.ZBufferWriteEnable = false;
            // The box is seen from inside.
            device.RenderState.CullMode = Cull.None;
            engine.SetWorldTransform(Matrix.Identity);
            device.SetTexture(0, skyTexture);
            box.DrawSubset(0);
            engine.numberVerts += box.NumberVertices;
            engine.numberFaces += box.NumberFaces;
            device.SetTexture(0, null);
            device.RenderState.CullMode = Cull.CounterClockwise;
            device.RenderState.ZBufferWriteEnable = true;
        }

        public void Dispose()
        {
            // The texture belongs to the texture pool.
            if (box != null)
                box.Dispose();
            box = null;
        }
    }
}
