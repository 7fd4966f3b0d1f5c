using System.Windows.Forms;
using Demo;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;
using Xunit;

public class BulletTests
{
    // The local ship's bullets take their Damage off the AI ship they reach, with the explosion,
    // and five hits destroy it, leaving no enemies.
    [Fact]
    public void BulletsDestroyAnAIShip()
    {
        GameRun.Start(typeof(GameEngine), run =>
        {
            run.Type(Keys.F7);
            Player me = (Player)run["localPlayer"];
            AI ai = ((AIShips)run["aiList"])[0];
            ai.Position = me.Position + Vector3.Scale(me.Direction, 1500);
            run.KeyDown(Keys.Space);
            Assert.True(run.Until(() => ai.Armor < 100, 5));
            Assert.Equal(100 - Bullet.damage, ai.Armor);
            Assert.True(((SecondaryBuffer)GameRun.Get(run["sounds"], "explosionSound")).Playing);
            Assert.True(run.Until(() => (int)run["AICounter"] == 0, 10));
            run.KeyUp(Keys.Space);
            run.Type(Keys.Escape);
        });
    }

    // AI bullets wear the local ship's Armor down until it is dead; the death screen shows in a
    // font of its own, and then the window closes.
    [Fact]
    public void AIBulletsKillTheLocalShip()
    {
        int exitCode = GameRun.Start(typeof(GameEngine), run =>
        {
            run.Type(Keys.F7);
            Player me = (Player)run["localPlayer"];
            Font hudFont = (Font)run["myFont"];
            ((AIShips)run["aiList"])[0].Position = me.Position + new Vector3(1000, 0, 0);
            Assert.True(run.Until(() => (bool)run["amDead"], 30));
            Assert.True(me.Dead);
            Assert.True(me.Armor <= 0);
            Assert.True(run.Until(() => run.Window.IsDisposed, 5));
            Assert.True(hudFont.Disposed);
        });
        Assert.Equal(0, exitCode);
    }
}
