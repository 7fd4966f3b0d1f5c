extern alias Demo002;
using System;
using System.Windows.Forms;
using Demo;
using Xunit;

public class SessionTests
{
    // One program hosts and the other joins LOCALHOST: each one's remote ship turns connected, and
    // the host's turns disconnected when the joining program closes.
    [Fact]
    public void JoinsTheHostByName()
    {
        GameRun.Start(typeof(GameEngine), host =>
        {
            host.Type(Keys.F7);
            Player hostsRemote = (Player)host["remotePlayer"];

            GameRun.Start(typeof(Demo002::Demo.GameEngine), guest =>
            {
                guest.Type(Keys.L, Keys.O, Keys.C, Keys.A, Keys.L, Keys.H, Keys.O, Keys.S, Keys.T);
                guest.Click(300, 270);
                dynamic guestsRemote = guest["remotePlayer"];
                Assert.True(guest.Until(() => guestsRemote.IsPlayerConnected && hostsRemote.IsPlayerConnected, 5));
                guest.Type(Keys.Escape);
            });

            Assert.True(host.Until(() => !hostsRemote.IsPlayerConnected, 5));
            host.Type(Keys.Escape);
        });
    }

    // Join with no host name starts the game alone, and the joining ship fires.
    [Theory]
    [InlineData(typeof(GameEngine))]
    [InlineData(typeof(Demo002::Demo.GameEngine))]
    public void JoinWithNoHostNamePlaysAlone(Type engine)
    {
        GameRun.Start(engine, run =>
        {
            run.Type(Keys.F8);
            run.Frames(1);
            Assert.True((bool)run["isWorldLoaded"]);
            Assert.False(((dynamic)run["remotePlayer"]).IsPlayerConnected);
            run.Hold(Keys.Space, 0.1);
            Assert.Equal(1, ((dynamic)run["allBullets"]).Count);
            run.Type(Keys.Escape);
        });
    }
}
