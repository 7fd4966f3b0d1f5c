extern alias Demo002;
using System;
using System.Collections;
using System.Windows.Forms;
using Demo;
using Microsoft.DirectX;
using Xunit;

public class WorldTests
{
    // In a hosted game the HUD counts the sky, which F6 takes out and puts back, an AI ship only
    // while it is in view, and a shot's firing effect while its particles live.
    [Fact]
    public void HudCountsWhatIsDrawn()
    {
        GameRun.Start(typeof(GameEngine), run =>
        {
            run.Type(Keys.F7);
            Player me = (Player)run["localPlayer"];
            AIShips ais = (AIShips)run["aiList"];
            System.Func<int> vertices = () => { run.Frames(0); return (int)run["numberVerts"]; };

            // Out of its fire range, the AI ship holds its fire.
            ais[0].Position = me.Position - Vector3.Scale(me.Direction, 6000);
            int alone = vertices();
            ais[0].Position = me.Position + Vector3.Scale(me.Direction, 6000);
            Assert.True(vertices() > alone);
            ais.Clear();
            Assert.Equal(alone, vertices());

            run.Type(Keys.F6);
            int noSky = vertices();
            Assert.True(noSky < alone);
            run.Type(Keys.F6);
            Assert.Equal(alone, vertices());

            run.KeyDown(Keys.Space);
            Assert.True(vertices() > alone + 50);
            run.KeyUp(Keys.Space);
            run.Frames(0.6);
            Assert.True(vertices() < alone + 50);
            run.Type(Keys.Escape);
        });
    }

    // With every enemy down the next level loads, and its one mirror of the other machine stays
    // connected.
    [Theory]
    [InlineData(typeof(GameEngine))]
    [InlineData(typeof(Demo002::Demo.GameEngine))]
    public void NextLevelKeepsTheConnectedMirror(Type engine)
    {
        GameRun.Start(engine, run =>
        {
            run.Type(Keys.F7);
            dynamic mirror = run["remotePlayer"];
            mirror.IsPlayerConnected = true;
            ((dynamic)run["aiList"]).Clear();
            run["AICounter"] = 0;
            Assert.True(run.Until(() => (int)run["CurrentLevel"] == 2 && (bool)run["isWorldLoaded"], 10));
            dynamic next = run["remotePlayer"];
            Assert.NotSame(mirror, next);
            Assert.True(next.IsPlayerConnected);
            Assert.Same(next, Assert.Single((IEnumerable)run["playerList"]));
            run.Type(Keys.Escape);
        });
    }
}
