extern alias Demo002;
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Xunit;

public class StartTests
{
    // Each program opens its window on the main menu with its background shown, the frame stats
    // and the device's texture filters set, keeps it through a close that OnWndProc vetoes, and closes on Escape
    // with exit code 0, releasing the textures.
    [Theory]
    [InlineData(typeof(Demo.GameEngine))]
    [InlineData(typeof(Demo002::Demo.GameEngine))]
    public void StartsOnTheMenuAndEscapeQuits(Type engine)
    {
        Texture menuBackground = null;
        int exitCode = GameRun.Start(engine, run =>
        {
            run.Frames(1.1);
            Assert.Equal("Demo Game Engine", run.Window.Text);
            Assert.True((bool)run["isMainMenuShowing"]);
            Assert.Contains("fps", run.Framework.FrameStats);
            Bitmap screen = (Bitmap)GameRun.Get(run.Framework.Device, "BackBuffer");
            Assert.Equal(Color.FromArgb(40, 40, 40).ToArgb(), screen.GetPixel(600, 400).ToArgb());
            Assert.Equal(TextureFilter.Linear, run.Framework.Device.SamplerState[0].MinFilter);
            menuBackground = (Texture)GameRun.Get(run["mainScreen"], "backgroundTexture");

            run["canClose"] = false;
            run.Window.Close();
            Assert.False(run.Window.IsDisposed);

            run.Type(Keys.Escape);
        });
        Assert.Equal(0, exitCode);
        Assert.True(menuBackground.Disposed);
    }

    // Resizing the window resets the device: the camera's projection takes the new aspect, and a
    // menu screen and an AI ship that were disposed no longer follow the device.
    [Theory]
    [InlineData(typeof(Demo.GameEngine))]
    [InlineData(typeof(Demo002::Demo.GameEngine))]
    public void ResizingResetsTheProjection(Type engine)
    {
        GameRun.Start(engine, run =>
        {
            Device device = run.Framework.Device;
            ((IDisposable)Activator.CreateInstance(engine.Assembly.GetType("Demo.MainUiScreen"),
                device, 640, 480, run.Engine)).Dispose();
            ((IDisposable)Activator.CreateInstance(engine.Assembly.GetType("Demo.AI"),
                device, run.Engine, run.Framework.Window, "AI", false)).Dispose();
            float before = run.Framework.Device.Transform.Projection.M11;
            run.Window.ClientSize = new System.Drawing.Size(960, 480);
            Assert.Equal(960, run.Framework.Device.BackBufferDescription.Width);
            Assert.Equal(before * 640 / 960, run.Framework.Device.Transform.Projection.M11, 4);
            run.Type(Keys.Escape);
        });
    }
}
