using Microsoft.DirectX;

namespace Demo {
    /// <summary>
    /// Anything that moves through the world: what the camera tracks and culls, and what bullets
    /// and AI ships test against.
    /// </summary>
    public interface IMoveableObject
    {
        Vector3 Position { get; }
        Vector3 Direction { get; }
        float Radius { get; }
    }
}
