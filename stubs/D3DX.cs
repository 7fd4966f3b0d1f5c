// Stand-in for the D3DX part of Managed Direct3D: textures, meshes, fonts and sprites, for a
// machine with no Direct3D. Textures are images read with System.Drawing; meshes are vertex and
// face lists, read from text .x files or built as spheres and boxes, and are not rasterised.
// Fonts and sprites paint screen-space drawing onto the device's back buffer; text and sprites
// drawn as 3D billboards are not painted.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.DirectX.Direct3D
{
    [Flags] public enum SpriteFlags { None = 0, Billboard = 0x8, AlphaBlend = 0x10 }
    [Flags] public enum DrawTextFormat { None = 0, Center = 0x1, NoClip = 0x100 }
    [Flags] public enum MeshFlags { Managed = 0x220 }
    [Flags] public enum LockFlags { None = 0, ReadOnly = 0x10 }
    [Flags] public enum VertexFormats { None = 0, Position = 0x2, Normal = 0x10 }

    public class BaseTexture : IDisposable
    {
        public bool Disposed { get; private set; }

        public virtual void Dispose() { Disposed = true; }
    }

    public class Texture : BaseTexture
    {
        internal readonly Bitmap Image;

        internal Texture(Bitmap image) { Image = image; }

        public Surface GetSurfaceLevel(int level)
        {
            SurfaceDescription description = new SurfaceDescription();
            // Always reports A8R8G8B8, whatever the image's own pixel format, unlike Direct3D,
            // which gives the surface's real format.
            description.Format = Format.A8R8G8B8;
            description.Width = Image.Width >> level;
            description.Height = Image.Height >> level;
            return new Surface(description);
        }

        public override void Dispose()
        {
            Image.Dispose();
            base.Dispose();
        }
    }

    public class Surface : IDisposable
    {
        public readonly SurfaceDescription Description;

        internal Surface(SurfaceDescription description) { Description = description; }

        public void Dispose() { }
    }

    public static class TextureLoader
    {
        public static Texture FromFile(Device device, string srcFile)
        {
            // The device is ignored and the file becomes a Bitmap in system memory; the real
            // loader creates a texture on the device.
            return new Texture(new Bitmap(srcFile));
        }
    }

    public struct ExtendedMaterial
    {
        public Material Material3D;
        public string TextureFilename;
    }

    public class Mesh : IDisposable
    {
        private static readonly Regex Number = new Regex(@"-?\d+(\.\d+)?([eE][-+]?\d+)?");
        private static readonly Regex MaterialBlock = new Regex(
            @"\bMaterial\b[^{]*\{\s*([^;]+);([^;]+);([^;]+);([^;]+);;(?:[^{}]*TextureFilename[^{]*\{\s*""([^""]*)"")?");

        private readonly Vector3[] positions;
        private readonly int faces;

        private Mesh(Vector3[] positions, int faces)
        {
            this.positions = positions;
            this.faces = faces;
        }

        public int NumberVertices { get { return positions.Length; } }
        public int NumberFaces { get { return faces; } }
        /// <summary>
        /// A fixed format, unlike D3DX, which reports the format of the loaded or built mesh.
        /// </summary>
        public VertexFormats VertexFormat { get { return VertexFormats.Position | VertexFormats.Normal; } }
        public bool Disposed { get; private set; }

        /// <summary>
        /// Reads a text .x file: the first vertex list and face list after "Mesh" (a face of n
        /// corners makes n - 2 triangles) and the diffuse colour and texture of each Material.
        /// </summary>
        public static Mesh FromFile(string filename, MeshFlags options, Device device, out ExtendedMaterial[] materials)
        {
            string text = File.ReadAllText(filename);
            int body = text.IndexOf('{', text.IndexOf("Mesh", StringComparison.Ordinal));
            MatchCollection numbers = Number.Matches(text, body);
            int next = 0;
            Vector3[] positions = new Vector3[(int)Read(numbers, ref next)];
            for (int i = 0; i < positions.Length; i++)
                positions[i] = new Vector3(Read(numbers, ref next), Read(numbers, ref next), Read(numbers, ref next));
            int faceCount = (int)Read(numbers, ref next), triangles = 0;
            for (int i = 0; i < faceCount; i++)
            {
                int corners = (int)Read(numbers, ref next);
                next += corners;
                triangles += corners - 2;
            }

            List<ExtendedMaterial> found = new List<ExtendedMaterial>();
            foreach (Match m in MaterialBlock.Matches(text, body))
            {
                ExtendedMaterial material = new ExtendedMaterial();
                // Only the diffuse colour of each Material is kept; its power, specular and
                // emissive values are left zero, unlike D3DX.
                material.Material3D.DiffuseColor = new ColorValue(Parse(m.Groups[1].Value), Parse(m.Groups[2].Value),
                    Parse(m.Groups[3].Value), Parse(m.Groups[4].Value));
                material.TextureFilename = m.Groups[5].Success ? m.Groups[5].Value : null;
                found.Add(material);
            }
            materials = found.ToArray();
            return new Mesh(positions, triangles);
        }

        private static float Read(MatchCollection numbers, ref int next)
        {
            return Parse(numbers[next++].Value);
        }

        private static float Parse(string number)
        {
            return float.Parse(number.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>A pole at each end and stacks - 1 rings of slices vertices between.</summary>
        public static Mesh Sphere(Device device, float radius, int slices, int stacks)
        {
            List<Vector3> points = new List<Vector3>();
            points.Add(new Vector3(0, 0, radius));
            for (int stack = 1; stack < stacks; stack++)
            {
                double polar = Math.PI * stack / stacks;
                for (int slice = 0; slice < slices; slice++)
                {
                    double azimuth = 2 * Math.PI * slice / slices;
                    points.Add(new Vector3((float)(radius * Math.Sin(polar) * Math.Cos(azimuth)),
                        (float)(radius * Math.Sin(polar) * Math.Sin(azimuth)), (float)(radius * Math.Cos(polar))));
                }
            }
            points.Add(new Vector3(0, 0, -radius));
            return new Mesh(points.ToArray(), 2 * slices * (stacks - 1));
        }

        /// <summary>Four vertices on each of the six sides, two triangles a side.</summary>
        public static Mesh Box(Device device, float width, float height, float depth)
        {
            List<Vector3> points = new List<Vector3>();
            for (int axis = 0; axis < 3; axis++)
                for (int side = -1; side <= 1; side += 2)
                    for (int corner = 0; corner < 4; corner++)
                    {
                        float[] p = { side, corner < 2 ? -1 : 1, corner % 2 == 0 ? -1 : 1 };
                        points.Add(new Vector3(p[(3 - axis) % 3] * width / 2, p[(4 - axis) % 3] * height / 2,
                            p[(5 - axis) % 3] * depth / 2));
                    }
            return new Mesh(points.ToArray(), 12);
        }

        public GraphicsStream LockVertexBuffer(LockFlags flags) { return new GraphicsStream(positions); }

        public void UnlockVertexBuffer() { }

        /// <summary>
        /// Draws nothing, unlike Direct3D, which renders the faces of that subset.
        /// </summary>
        public void DrawSubset(int attributeID) { }

        public void Dispose() { Disposed = true; }
    }

    public static class Geometry
    {
        /// <summary>The centre is the mean of the vertices; returns the largest distance from it.</summary>
        public static float ComputeBoundingSphere(GraphicsStream pointsFvf, int numVertices, VertexFormats vertexFormat, out Vector3 center)
        {
            center = new Vector3();
            for (int i = 0; i < numVertices; i++)
                center += pointsFvf.Positions[i];
            center = center * (1.0f / numVertices);
            float radius = 0;
            for (int i = 0; i < numVertices; i++)
                radius = Math.Max(radius, (pointsFvf.Positions[i] - center).Length());
            return radius;
        }
    }

    public class Sprite : IDisposable
    {
        private readonly Device device;
        internal SpriteFlags Flags;

        public Matrix Transform = Matrix.Identity;

        public Sprite(Device device) { this.device = device; }

        public Device Device { get { return device; } }

        public bool Disposed { get; private set; }

        public void Begin(SpriteFlags flags) { Flags = flags; }

        public void End() { }

        /// <summary>
        /// Paints the source rectangle of the texture with its centre point at position, through
        /// the scaling and translation of Transform, each channel modulated by color's.
        /// </summary>
        public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, int color)
        {
            if ((Flags & SpriteFlags.Billboard) != 0)
                return;
            Vector3 corner = position - center;
            RectangleF destination = new RectangleF(corner.X * Transform.M11 + Transform.M41,
                corner.Y * Transform.M22 + Transform.M42, srcRectangle.Width * Transform.M11,
                srcRectangle.Height * Transform.M22);
            Color modulation = Color.FromArgb(color);
            ColorMatrix matrix = new ColorMatrix();
            matrix.Matrix00 = modulation.R / 255f;
            matrix.Matrix11 = modulation.G / 255f;
            matrix.Matrix22 = modulation.B / 255f;
            matrix.Matrix33 = modulation.A / 255f;
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix);
                device.Canvas.DrawImage(srcTexture.Image, Rectangle.Round(destination), srcRectangle.X, srcRectangle.Y,
                    srcRectangle.Width, srcRectangle.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>
        /// Only checks for disposal; the real sprite releases its device resources here and
        /// recreates them in OnResetDevice.
        /// </summary>
        public void OnLostDevice() { if (Disposed) throw new ObjectDisposedException("Sprite"); }

        public void OnResetDevice() { if (Disposed) throw new ObjectDisposedException("Sprite"); }

        public void Dispose() { Disposed = true; }
    }

    public class Font : IDisposable
    {
        private readonly Device device;
        private readonly System.Drawing.Font font;

        public Font(Device device, System.Drawing.Font font)
        {
            this.device = device;
            this.font = font;
        }

        public bool Disposed { get; private set; }

        /// <summary>Paints the text at the rectangle's corner; returns the height painted.</summary>
        public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, int color)
        {
            // The format and the rectangle's size are ignored, so Center has no effect here,
            // unlike D3DX, which centres the text in the rectangle.
            if (sprite != null && (sprite.Flags & SpriteFlags.Billboard) != 0)
                return 0;
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(color)))
                device.Canvas.DrawString(text, font, brush, rect.X, rect.Y);
            return (int)device.Canvas.MeasureString(text, font).Height;
        }

        public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
        {
            return DrawText(sprite, text, rect, format, color.ToArgb());
        }

        public void OnLostDevice() { if (Disposed) throw new ObjectDisposedException("Font"); }

        public void OnResetDevice() { if (Disposed) throw new ObjectDisposedException("Font"); }

        public void Dispose()
        {
            font.Dispose();
            Disposed = true;
        }
    }
}
