using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo
{
    /// <summary>
    /// Summary description for UiScreen.
    /// </summary>
    public abstract partial class UiScreen: IDisposable
    {
        #region from net
        protected Sprite renderSprite = null;
        protected Texture backgroundTexture = null;
        protected int screenWidth = 0;
        protected int screenHeight = 0;

        //used in drawing calculation
        public static readonly Vector3 ObjectCenter = new Vector3(0f, 0f, 0f);
        public static readonly int SpriteColor = Color.White.ToArgb();
        protected Rectangle backgroundSource;
        private bool isCentered = false;
        protected Vector3 centerUpper;

        /// <summary>
        /// Creates the screen's sprite and hooks it to the device's lost and reset events, so the
        /// sprite follows the device through resets.
        /// </summary>
        public UiScreen(Device device, int width, int height )
        {
            // Create our sprite
            this.renderSprite = new Sprite(device);

            screenWidth = width;
            screenHeight = height;

            device.DeviceLost += new System.EventHandler(this.OnDeviceLost);
            device.DeviceReset += new System.EventHandler(this.OnDeviceReset);

            // Starts with no background, so the source rectangle is empty until a subclass stores
            // a texture.
            StoreTexture(null, width, height, false);
        }

        protected void StoreTexture(Texture background, int width, int height, bool centerTexture)
        {
            Rectangle backgroundRect = Rectangle.Empty;
            // The source rectangle covers the whole top mip level of the texture.
            if (background != null)
            {
                using (Surface backgroundSurface = background.GetSurfaceLevel(0))
                {
                    SurfaceDescription backgroundDesc = backgroundSurface.Description;
                    backgroundRect = new Rectangle(0, 0, backgroundDesc.Width, backgroundDesc.Height);
                }
            }
            this.StoreTexture(background, backgroundRect, width, height, centerTexture);
        }

        // Event-handler for the device's OnLost event
        private void OnDeviceLost(object sender, EventArgs e)
        {
            // Perform the standard device Lost code on the sprite...
            this.renderSprite.OnLostDevice();
        }

        // Event-handler for the device's OnReset event
        private void OnDeviceReset(object sender, EventArgs e)
        {
            // Perform the standard device Reset code on the sprite...
            this.renderSprite.OnResetDevice();
        }

        protected void BeginSprite()
        {
            // Begin drawing the sprite...
            this.renderSprite.Begin(SpriteFlags.AlphaBlend);
        }

        protected void EndSprite()
        {
            // Stop drawing the sprite...
            this.renderSprite.End();
        }

        public virtual void Draw()
        {

            // Check to see if there's a texture, and center it if wanted
            if (this.backgroundTexture != null)
            {
                if (this.isCentered)
                {
                    renderSprite.Draw(backgroundTexture, backgroundSource,
                                    ObjectCenter,//This will center the object
                                    this.centerUpper,//This will center it on the screen
                                    UiScreen.SpriteColor);
                }
                else
                {
                    // Stretches the background to fill the screen. For example, a 1024x512 texture
                    // on a 640x480 screen scales by 0.625 and 0.9375.
                    renderSprite.Transform = Matrix.Scaling(((float)screenWidth/backgroundSource.Width), ((float)screenHeight/backgroundSource.Height), 0);
                    renderSprite.Draw(backgroundTexture, backgroundSource, 
                                UiScreen.ObjectCenter,
                                UiScreen.ObjectCenter,//This will center the object
                                UiScreen.SpriteColor);
                    // Reset so that later draws with this sprite are not stretched.
                    renderSprite.Transform = Matrix.Identity;
                }
            }
        }
        #endregion
        ~UiScreen()
        {
            // The finalizer only reaches this when Dispose was never called, because Dispose
            // suppresses finalization.
            Dispose();
        }

        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
            // Nulling the sprite after disposal makes repeated Dispose calls harmless.
            if (renderSprite != null)
            {
                // The device outlives this screen: stop its lost/reset events reaching it
                renderSprite.Device.DeviceLost -= new System.EventHandler(this.OnDeviceLost);
                renderSprite.Device.DeviceReset -= new System.EventHandler(this.OnDeviceReset);
                renderSprite.Dispose();
            }
            renderSprite = null;
        }
    }
}
