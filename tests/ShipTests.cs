extern alias Demo002;
using System;
using System.Windows.Forms;
using Demo;
using Microsoft.DirectX;
using Xunit;

public class ShipTests
{
    // After Host, Up moves the local ship along its heading, Left and Right turn it and Space fires.
    [Fact]
    public void LocalShipFliesAndFires()
    {
        GameRun.Start(typeof(GameEngine), run =>
        {
            run.Type(Keys.F7);
            Player me = (Player)run["localPlayer"];
            Vector3 start = me.Position, heading = me.Direction;
            run.Hold(Keys.Up, 0.5);
            Vector3 moved = me.Position - start;
            Assert.True(moved.Length() > 100);
            Assert.Equal(1, Vector3.Dot(Vector3.Normalize(moved), heading), 3);

            float rotation = me.Rotation;
            run.Hold(Keys.Left, 0.2);
            Assert.True(me.Rotation < rotation);
            run.Hold(Keys.Right, 0.4);
            Assert.True(me.Rotation > rotation);
            Assert.Equal((float)Math.Sin(me.Rotation), me.Direction.X, 4);

            run.Hold(Keys.Space, 0.1);
            Assert.Equal(1, ((Bullets)run["allBullets"]).Count);
            run.Type(Keys.Escape);
        });
    }

    // In each program an AI ship turns toward the local ship, closes in and fires at it.
    [Theory]
    [InlineData(typeof(GameEngine))]
    [InlineData(typeof(Demo002::Demo.GameEngine))]
    public void AIShipsChaseAndShoot(Type engine)
    {
        GameRun.Start(engine, run =>
        {
            run.Type(Keys.F7);
            dynamic me = run["localPlayer"];
            dynamic ai = ((dynamic)run["aiList"])[0];
            ai.Position = me.Position + new Vector3(2000, 0, 0);
            run.Frames(0.2);
            Assert.Equal(-1, ai.Direction.X, 2);
            Assert.True((ai.Position - me.Position).Length() < 2000);
            Assert.True(run.Until(() => me.Armor < 100, 20));
            run.Type(Keys.Escape);
        });
    }
}
