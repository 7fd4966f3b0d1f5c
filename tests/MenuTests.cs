extern alias Demo002;
using System;
using System.Windows.Forms;
using Xunit;

public class MenuTests
{
    // Host chosen by a click in one program and by its shortcut key in the other loads the world
    // and leaves the menu; in the game the menu's keys choose nothing again.
    [Theory]
    [InlineData(typeof(Demo.GameEngine), true)]
    [InlineData(typeof(Demo002::Demo.GameEngine), false)]
    public void HostLoadsTheWorld(Type engine, bool click)
    {
        int exitCode = GameRun.Start(engine, run =>
        {
            if (click)
                run.Click(300, 220);
            else
                run.Type(Keys.F7);
            Assert.False((bool)run["isMainMenuShowing"]);
            Assert.True((bool)run["isWorldLoaded"]);
            Assert.True((bool)run["amHosting"]);

            run.Type(Keys.F9);
            Assert.False(run.Window.IsDisposed);
            run.Type(Keys.Escape);
        });
        Assert.Equal(0, exitCode);
    }

    // The host name takes letters and digits, and Back deletes the last character.
    [Fact]
    public void TypesTheHostName()
    {
        GameRun.Start(typeof(Demo.GameEngine), run =>
        {
            run.Type(Keys.H, Keys.O, Keys.S, Keys.T, Keys.D2, Keys.Space, Keys.D3, Keys.Back, Keys.D7);
            Assert.Equal("HOST27", ((Demo.MainUiScreen)run["mainScreen"]).HostName);
            run.Type(Keys.Escape);
        });
    }

    // Quit clicked closes the window, and its button raises Click once though it is enabled again.
    [Fact]
    public void QuitClosesTheWindow()
    {
        int clicks = 0;
        int exitCode = GameRun.Start(typeof(Demo.GameEngine), run =>
        {
            Demo.UiButton quit = (Demo.UiButton)GameRun.Get(run["mainScreen"], "quitButton");
            quit.IsEnabled = true;
            quit.Click += delegate { clicks++; };
            run.Click(300, 320);
        });
        Assert.Equal(0, exitCode);
        Assert.Equal(1, clicks);
    }
}
