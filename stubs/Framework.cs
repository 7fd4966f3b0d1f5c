// Stand-in for the DirectX sample framework (namespace Microsoft.Samples.DirectX.UtilityToolkit):
// a small working replacement. It opens a WinForms window, makes a stand-in Direct3D device for it
// once the IDeviceCreation callback accepts it, runs frames with measured elapsed time until the
// window closes, passes the window's messages, keys and mouse to the game's callbacks, and resets
// the device when the window is resized.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace Microsoft.Samples.DirectX.UtilityToolkit
{
    public interface IFrameworkCallback
    {
        void OnFrameMove(Device device, double totalTime, float elapsedTime);
        void OnFrameRender(Device device, double totalTime, float elapsedTime);
    }

    public interface IDeviceCreation
    {
        bool IsDeviceAcceptable(Caps caps, Format adapterFormat, Format backBufferFormat, bool isWindowed);
        void ModifyDeviceSettings(DeviceSettings settings, Caps caps);
    }

    public class DeviceSettings
    {
        public int AdapterOrdinal;
        public DeviceType DeviceType = DeviceType.Hardware;
        public CreateFlags BehaviorFlags = CreateFlags.HardwareVertexProcessing;
    }

    public class DeviceEventArgs : EventArgs
    {
        public readonly Device Device;
        public readonly SurfaceDescription BackBufferDescription;

        public DeviceEventArgs(Device device)
        {
            Device = device;
            BackBufferDescription = device.BackBufferDescription;
        }
    }

    public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);
    public delegate void KeyboardCallback(Keys key, bool isKeyDown, bool isAltDown);
    public delegate void MouseCallback(bool isLeftButtonDown, bool isRightButtonDown, bool isMiddleButtonDown,
        bool isSideButton1Down, bool isSideButton2Down, int wheelDelta, int x, int y);
    public delegate IntPtr WndProcCallback(IntPtr hWnd, NativeMethods.WindowMessage msg, IntPtr wParam,
        IntPtr lParam, ref bool noFurtherProcessing);

    public static class NativeMethods
    {
        public enum WindowMessage { Close = 0x0010 }
    }

    public class Framework : IDisposable
    {
        public static readonly IntPtr TrueIntPtr = new IntPtr(1);

        private GameWindow window;
        private Device device;
        private Caps caps = new Caps();
        private DeviceSettings settings = new DeviceSettings();
        private IFrameworkCallback callback;
        private KeyboardCallback keyboard;
        private MouseCallback mouse;
        private WndProcCallback wndProc;
        private readonly Stopwatch clock = new Stopwatch();
        private double lastFrameTime, statsTime;
        private int statsFrames;
        private string frameStats = string.Empty;

        public event EventHandler Disposing;
        public event EventHandler DeviceLost;
        public event DeviceEventHandler DeviceCreated;
        public event DeviceEventHandler DeviceReset;

        public bool IsNotifiedOnMouseMove { get; set; }
        public int ExitCode { get; private set; }
        public Device Device { get { return device; } }
        public Caps DeviceCaps { get { return caps; } }
        public IntPtr Window { get { return window.Handle; } }
        public string FrameStats { get { return frameStats; } }

        public string DeviceStats
        {
            get { return settings.DeviceType + " (stand-in): " + settings.BehaviorFlags; }
        }

        public void SetCallbackInterface(IFrameworkCallback callback) { this.callback = callback; }
        public void SetKeyboardCallback(KeyboardCallback callback) { keyboard = callback; }
        public void SetMouseCallback(MouseCallback callback) { mouse = callback; }
        public void SetWndProcCallback(WndProcCallback callback) { wndProc = callback; }

        /// <summary>Cursor settings apply to full screen only; the stand-in runs windowed.</summary>
        public void SetCursorSettings(bool showCursorWhenFullScreen, bool clipCursorWhenFullScreen) { }

        /// <summary>No command line, hotkeys or message boxes: errors go to standard error.</summary>
        public void Initialize(bool parseCommandLine, bool handleDefaultHotkeys, bool showMsgBoxOnError) { }

        public void CreateWindow(string windowTitle)
        {
            window = new GameWindow(this);
            window.Text = windowTitle;
        }

        /// <summary>
        /// Asks the callback whether the stand-in adapter will do, lets it change the settings,
        /// then raises DeviceCreated and DeviceReset.
        /// </summary>
        public void CreateDevice(int adapterOrdinal, bool windowed, int suggestedWidth, int suggestedHeight,
            IDeviceCreation callback)
        {
            settings.AdapterOrdinal = adapterOrdinal;
            // The windowed argument is only passed on to IsDeviceAcceptable here: the device is
            // always made for the window at the suggested size, whereas the sample framework can
            // also create a full-screen device and picks among the adapters and modes it
            // enumerates.
            if (!callback.IsDeviceAcceptable(caps, Format.X8R8G8B8, Format.X8R8G8B8, windowed))
                throw new NotSupportedException("No acceptable Direct3D device was found.");
            // The settings changed by ModifyDeviceSettings are kept only for DeviceStats in this
            // stub and do not change the device that is made next, whereas the sample framework
            // creates the device with the adapter, device type and behavior flags they name.
            callback.ModifyDeviceSettings(settings, caps);
            window.ClientSize = new Size(suggestedWidth, suggestedHeight);
            device = new Device(window, suggestedWidth, suggestedHeight);
            if (DeviceCreated != null)
                DeviceCreated(this, new DeviceEventArgs(device));
            if (DeviceReset != null)
                DeviceReset(this, new DeviceEventArgs(device));
        }

        /// <summary>Runs frames until the window closes, then loses and disposes the device.</summary>
        public void MainLoop()
        {
            window.Show();
            while (!window.IsDisposed)
            {
                Application.DoEvents();
                if (!window.IsDisposed)
                    Render3DEnvironment();
            }
            if (DeviceLost != null)
                DeviceLost(this, EventArgs.Empty);
            if (Disposing != null)
                Disposing(this, EventArgs.Empty);
        }

        /// <summary>One frame: move, render and present, timed by the frame clock.</summary>
        public void Render3DEnvironment()
        {
            clock.Start();
            double time = clock.Elapsed.TotalSeconds;
            float elapsed = (float)(time - lastFrameTime);
            lastFrameTime = time;
            callback.OnFrameMove(device, time, elapsed);
            callback.OnFrameRender(device, time, elapsed);
            device.Present();

            statsFrames++;
            if (time - statsTime >= 1.0)
            {
                frameStats = string.Format("{0:F2} fps ({1}x{2}), {3}", statsFrames / (time - statsTime),
                    device.BackBufferDescription.Width, device.BackBufferDescription.Height, Format.X8R8G8B8);
                statsTime = time;
                statsFrames = 0;
            }
        }

        public void CloseWindow() { window.Close(); }

        public void DisplayErrorMessage(Exception e)
        {
            Console.Error.WriteLine(e);
            ExitCode = 1;
        }

        public void Dispose()
        {
            if (window != null)
                window.Dispose();
            if (device != null)
                device.Dispose();
        }

        private void OnResize()
        {
            Size size = window.ClientSize;
            if (device == null || size.Width == 0 || size.Height == 0 ||
                size == new Size(device.BackBufferDescription.Width, device.BackBufferDescription.Height))
                return;
            if (DeviceLost != null)
                DeviceLost(this, EventArgs.Empty);
            device.Reset(size.Width, size.Height);
            if (DeviceReset != null)
                DeviceReset(this, new DeviceEventArgs(device));
        }

        /// <summary>The window: its messages, keys and mouse go to the framework's callbacks.</summary>
        private class GameWindow : Form
        {
            private readonly Framework framework;
            private MouseButtons buttons;

            public GameWindow(Framework framework)
            {
                this.framework = framework;
            }

            protected override void WndProc(ref Message m)
            {
                bool noFurtherProcessing = false;
                if (framework.wndProc != null)
                {
                    IntPtr result = framework.wndProc(m.HWnd, (NativeMethods.WindowMessage)m.Msg, m.WParam,
                        m.LParam, ref noFurtherProcessing);
                    if (noFurtherProcessing)
                    {
                        m.Result = result;
                        return;
                    }
                }
                base.WndProc(ref m);
            }

            protected override bool IsInputKey(Keys keyData) { return true; }

            protected override bool ProcessDialogKey(Keys keyData) { return false; }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                if (framework.keyboard != null)
                    framework.keyboard(e.KeyCode, true, e.Alt);
            }

            protected override void OnKeyUp(KeyEventArgs e)
            {
                if (framework.keyboard != null)
                    framework.keyboard(e.KeyCode, false, e.Alt);
            }

            protected override void OnMouseDown(MouseEventArgs e) { buttons |= e.Button; Notify(e); }
            protected override void OnMouseUp(MouseEventArgs e) { buttons &= ~e.Button; Notify(e); }
            protected override void OnMouseWheel(MouseEventArgs e) { Notify(e); }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                if (framework.IsNotifiedOnMouseMove)
                    Notify(e);
            }

            private void Notify(MouseEventArgs e)
            {
                if (framework.mouse != null)
                    framework.mouse((buttons & MouseButtons.Left) != 0, (buttons & MouseButtons.Right) != 0,
                        (buttons & MouseButtons.Middle) != 0, (buttons & MouseButtons.XButton1) != 0,
                        (buttons & MouseButtons.XButton2) != 0, e.Delta, e.X, e.Y);
            }

            protected override void OnClientSizeChanged(EventArgs e)
            {
                base.OnClientSizeChanged(e);
                framework.OnResize();
            }

            /// <summary>The frames paint the window; no background is painted between them.</summary>
            protected override void OnPaintBackground(PaintEventArgs e) { }
        }
    }
}
