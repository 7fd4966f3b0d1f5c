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
}
