using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo
{
    /// <summary>
    /// The background part of UiScreen, shared by both programs.
    /// </summary>
    public abstract partial class UiScreen
    {
        /// <summary>
        /// Stores the background and its source rectangle, and where its corner goes to centre it
        /// on a width x height screen.
        /// </summary>
        protected void StoreTexture(Texture background, Rectangle source, int width, int height, bool centerTexture)
        {
            backgroundTexture = background;
            backgroundSource = source;
            isCentered = centerTexture;
            centerUpper = new Vector3((width - source.Width) / 2.0f, (height - source.Height) / 2.0f, 0.0f);
        }
    }
}
