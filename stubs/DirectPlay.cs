// Stand-in for Managed DirectPlay (namespace Microsoft.DirectX.DirectPlay): only the player event
// types that the game names; the game's own NetworkEngine raises them.
using System;

namespace Microsoft.DirectX.DirectPlay
{
    public class PlayerCreatedEventArgs : EventArgs { }

    public class PlayerDestroyedEventArgs : EventArgs { }

    public delegate void PlayerCreatedEventHandler(object sender, PlayerCreatedEventArgs e);

    public delegate void PlayerDestroyedEventHandler(object sender, PlayerDestroyedEventArgs e);
}
