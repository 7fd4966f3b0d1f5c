// Stand-in for Managed Direct3D (namespace Microsoft.DirectX.Direct3D): a plain renderer for a
// machine with no Direct3D. The device keeps every state that is set on it and raises DeviceLost
// and DeviceReset; Manager and Caps describe one stand-in adapter. Its back buffer is a bitmap
// that Clear fills and Present copies onto the window; screen-space drawing (Font, Sprite in
// D3DX.cs) paints onto it, while 3D geometry is not rasterised.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public enum Format { Unknown = 0, A8R8G8B8 = 21, X8R8G8B8 = 22, R5G6B5 = 23, X1R5G5B5 = 24, A1R5G5B5 = 25 }
    public enum DeviceType { Hardware = 1, Reference = 2, Software = 3 }
    public enum ResourceType { Surface = 1, Volume = 2, Textures = 3 }
    [Flags] public enum Usage { None = 0, QueryPostPixelShaderBlending = 0x80000 }
    [Flags] public enum CreateFlags { PureDevice = 0x10, SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40 }
    [Flags] public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }
    public enum LightType { Point = 1, Spot = 2, Directional = 3 }
    public enum TextureFilter { None = 0, Point = 1, Linear = 2, Anisotropic = 3 }
    public enum FillMode { Point = 1, WireFrame = 2, Solid = 3 }
    public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }
    public enum Blend { Zero = 1, One = 2, SourceAlpha = 5, InvSourceAlpha = 6 }

    public struct SurfaceDescription
    {
        public Format Format;
        public int Width, Height;
    }

    public struct DisplayMode
    {
        public Format Format;
        public int Width, Height;
    }

    public struct ColorValue
    {
        public float Red, Green, Blue, Alpha;

        public ColorValue(float red, float green, float blue, float alpha) { Red = red; Green = green; Blue = blue; Alpha = alpha; }

        public static ColorValue FromColor(Color color)
        {
            return new ColorValue(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }
    }

    public struct Material
    {
        public ColorValue DiffuseColor, AmbientColor;
    }

    /// <summary>The one stand-in adapter: linear filtering, eight lights, hardware vertex processing.</summary>
    public class Caps
    {
        /// <summary>
        /// Every Caps in this stub reports the same fixed values (adapter 0, hardware device, eight
        /// lights, pure device, linear but not anisotropic filtering) on any machine, whereas
        /// Direct3D's Caps are read from the adapter and its driver.
        /// </summary>
        public int AdapterOrdinal { get { return 0; } }
        public DeviceType DeviceType { get { return DeviceType.Hardware; } }
        public int MaxActiveLights { get { return 8; } }
        public DeviceCapabilities DeviceCaps { get { return new DeviceCapabilities(); } }
        public FilterCaps TextureFilterCaps { get { return new FilterCaps(); } }
    }

    public class DeviceCapabilities
    {
        public bool SupportsPureDevice { get { return true; } }
    }

    public class FilterCaps
    {
        public bool SupportsMagnifyAnisotropic { get { return false; } }
        public bool SupportsMagnifyLinear { get { return true; } }
        public bool SupportsMinifyAnisotropic { get { return false; } }
        public bool SupportsMinifyLinear { get { return true; } }
        public bool SupportsMipMapLinear { get { return true; } }
    }

    public static class Manager
    {
        /// <summary>The stand-in adapter takes the 32-bit formats on adapter 0.</summary>
        public static bool CheckDeviceFormat(int adapter, DeviceType deviceType, Format adapterFormat,
            Usage usage, ResourceType resourceType, Format checkFormat)
        {
            // In this stub deviceType, adapterFormat, usage and resourceType are ignored, whereas
            // Direct3D's CheckDeviceFormat tests the format against each of them on the given
            // adapter, so a check that Direct3D would fail can pass here.
            return adapter == 0 && (checkFormat == Format.X8R8G8B8 || checkFormat == Format.A8R8G8B8);
        }
    }

    public class Transforms
    {
        public Matrix World = Matrix.Identity, View = Matrix.Identity, Projection = Matrix.Identity;
    }

    public class RenderStates
    {
        public FillMode FillMode = FillMode.Solid;
        public Cull CullMode = Cull.CounterClockwise;
        public bool Lighting = true, ZBufferWriteEnable = true, NormalizeNormals, AlphaBlendEnable;
        public Blend SourceBlend = Blend.One, DestinationBlend = Blend.Zero;
    }

    public class Light
    {
        public LightType Type = LightType.Directional;
        public ColorValue DiffuseColor;
        public Vector3 Direction;
        public bool Enabled;
    }

    public class Sampler
    {
        public TextureFilter MagFilter = TextureFilter.Point, MinFilter = TextureFilter.Point, MipFilter = TextureFilter.None;
    }

    /// <summary>A fixed number of numbered states, made on first use.</summary>
    public class StateList<T> where T : new()
    {
        private readonly T[] states;

        internal StateList(int count) { states = new T[count]; }

        public T this[int index]
        {
            get
            {
                if (states[index] == null)
                    states[index] = new T();
                return states[index];
            }
        }
    }

    public class Device : IDisposable
    {
        private readonly Control target;
        private readonly BaseTexture[] textures = new BaseTexture[8];
        internal Bitmap BackBuffer;
        internal Graphics Canvas;

        public readonly Transforms Transform = new Transforms();
        public readonly RenderStates RenderState = new RenderStates();
        public readonly StateList<Light> Lights = new StateList<Light>(8);
        public readonly StateList<Sampler> SamplerState = new StateList<Sampler>(8);
        public Material Material;

        public event EventHandler DeviceLost;
        public event EventHandler DeviceReset;

        internal Device(Control target, int width, int height)
        {
            this.target = target;
            ResizeBackBuffer(width, height);
        }

        public bool Disposed { get; private set; }

        public SurfaceDescription BackBufferDescription
        {
            get
            {
                SurfaceDescription description = new SurfaceDescription();
                description.Format = Format.X8R8G8B8;
                description.Width = BackBuffer.Width;
                description.Height = BackBuffer.Height;
                return description;
            }
        }

        public void SetTexture(int stage, BaseTexture texture) { textures[stage] = texture; }

        public void Clear(ClearFlags flags, int color, float zdepth, int stencil)
        {
            // Only the Target flag does anything in this stub, and it fills with an opaque color;
            // zdepth, stencil and the ZBuffer and Stencil flags are ignored, whereas Direct3D also
            // clears the depth and stencil buffers those flags name.
            if ((flags & ClearFlags.Target) != 0)
                Canvas.Clear(Color.FromArgb(255, Color.FromArgb(color)));
        }

        public void BeginScene() { }

        public void EndScene() { }

        /// <summary>Copies the back buffer onto the window.</summary>
        public void Present()
        {
            if (target.IsDisposed)
                return;
            using (Graphics window = target.CreateGraphics())
                window.DrawImageUnscaled(BackBuffer, 0, 0);
        }

        /// <summary>A reset: DeviceLost, a back buffer of the new size, then DeviceReset.</summary>
        internal void Reset(int width, int height)
        {
            if (DeviceLost != null)
                DeviceLost(this, EventArgs.Empty);
            ResizeBackBuffer(width, height);
            if (DeviceReset != null)
                DeviceReset(this, EventArgs.Empty);
        }

        private void ResizeBackBuffer(int width, int height)
        {
            if (Canvas != null)
            {
                Canvas.Dispose();
                BackBuffer.Dispose();
            }
            BackBuffer = new Bitmap(Math.Max(width, 1), Math.Max(height, 1));
            Canvas = Graphics.FromImage(BackBuffer);
        }

        public void Dispose()
        {
            if (Disposed)
                return;
            Canvas.Dispose();
            BackBuffer.Dispose();
            Disposed = true;
        }
    }
}
