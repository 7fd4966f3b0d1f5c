using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo
{
    /// <summary>
    /// A ship model: its mesh with materials and textures, its place and heading in the world.
    /// AI and Player each wrap one.
    /// </summary>
    public class Ship : IDisposable
    {
        private const string DefaultMeshFile = "raider.x";

        Mesh shipMesh = null;
        Material[] meshMaterials = null;
        Texture[] meshTextures = null;
        float radius = 0;
        Vector3 center;
        Vector3 position;
        float rotation = 0;
        float orientation = 0;
        float speed = 0;

        public Ship(Device device) : this(device, DefaultMeshFile)
        {
        }

        public Ship(Device device, string meshFile) : this(device, meshFile, Color.White)
        {
        }

        /// <summary>
        /// Loads the mesh from the media folder, tints its materials with myColor and takes the
        /// radius and centre from the mesh's bounding sphere.
        /// </summary>
        public Ship(Device device, string meshFile, Color myColor)
        {
            // Lit models need a material; the engine sets this one before the scene is drawn.
            GameEngine.WhiteMaterial.DiffuseColor = ColorValue.FromColor(Color.White);
            GameEngine.WhiteMaterial.AmbientColor = ColorValue.FromColor(Color.White);

            ExtendedMaterial[] materials;
            shipMesh = Mesh.FromFile(System.IO.Path.Combine(GameEngine.MediaPath, meshFile),
                MeshFlags.Managed, device, out materials);
            meshMaterials = new Material[materials.Length];
            meshTextures = new Texture[materials.Length];
            ColorValue tint = ColorValue.FromColor(myColor);
            for (int i = 0; i < materials.Length; i++)
            {
                ColorValue c = materials[i].Material3D.DiffuseColor;
                meshMaterials[i].DiffuseColor = new ColorValue(c.Red * tint.Red, c.Green * tint.Green, c.Blue * tint.Blue, c.Alpha);
                meshMaterials[i].AmbientColor = meshMaterials[i].DiffuseColor;
                if (materials[i].TextureFilename != null)
                    meshTextures[i] = TexturePool.LoadTexture(device, materials[i].TextureFilename);
            }

            GraphicsStream vertices = shipMesh.LockVertexBuffer(LockFlags.ReadOnly);
            radius = Geometry.ComputeBoundingSphere(vertices, shipMesh.NumberVertices, shipMesh.VertexFormat, out center);
            shipMesh.UnlockVertexBuffer();
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Heading in the XZ plane: 0 along +Z, positive toward +X.
        /// </summary>
        public float ShipRotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// Roll about the ship's own length.
        /// </summary>
        public float ShipOrientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        /// <summary>
        /// Units per second along ShipDirection, negative for reverse.
        /// </summary>
        public float ShipSpeed
        {
            get { return speed; }
            set { speed = value; }
        }

        /// <summary>
        /// Unit vector of the heading.
        /// </summary>
        public Vector3 ShipDirection
        {
            get { return new Vector3((float)Math.Sin(rotation), 0, (float)Math.Cos(rotation)); }
        }

        public Matrix ShipRotationMatrix
        {
            get { return Matrix.RotationZ(orientation) * Matrix.RotationY(rotation); }
        }

        public float Radius
        {
            get { return radius; }
        }

        public Vector3 Center
        {
            get { return center; }
        }

        public void Update(float elapsedTime)
        {
            position += Vector3.Scale(ShipDirection, speed * elapsedTime);
        }

        /// <summary>
        /// Draws every subset with its material and texture; the world transform must be set.
        /// </summary>
        public void Draw(GameEngine engine)
        {
            Device device = engine.RenderingDevice;
            for (int i = 0; i < meshMaterials.Length; i++)
            {
                device.Material = meshMaterials[i];
                device.SetTexture(0, meshTextures[i]);
                shipMesh.DrawSubset(i);
            }
            engine.numberVerts += shipMesh.NumberVertices;
            engine.numberFaces += shipMesh.NumberFaces;
        }

        public void Dispose()
        {
            // The textures belong to the texture pool.
            if (shipMesh != null)
                shipMesh.Dispose();
            shipMesh = null;
        }
    }
}
