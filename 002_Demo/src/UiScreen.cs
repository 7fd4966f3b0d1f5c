namespace Demo
{
	using System;
	using System.Drawing;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;

	/// <summary>
	/// Defines a basic UI screen structure. The main menu and game interface
	/// are derived from this class.
	/// </summary>
	public abstract partial class UiScreen : IDisposable
	{
		#region UiScreen defintions
		protected Microsoft.DirectX.Direct3D.Sprite renderSprite = null;
		protected Microsoft.DirectX.Direct3D.Texture backgroundTexture = null;
		protected int screenWidth = 0, screenHeight = 0;
		protected Rectangle backgroundSource;
		private bool isCentered = false;
		protected Vector3 centerUpper;

		// Some definitions to make interface programming easier ( we hope ) :)
		public static readonly Vector3 ObjectCenter = new Vector3();

		/// <summary>
		/// All four channels are 1, so the sprite colour is opaque white and Sprite.Draw shows the
		/// textures as they are.
		/// </summary>
		public static readonly int SpriteColor = new Color4(1.0f, 1.0f, 1.0f, 1.0f).ToArgb();
		#endregion

		/// <summary>
		/// Constructor to register events with the device
		/// </summary>
		public UiScreen(Microsoft.DirectX.Direct3D.Device device, int width, int height)
		{
			// Create our reusable sprite object
			renderSprite = new Microsoft.DirectX.Direct3D.Sprite(device);

			// Maintain our screen dimensions
			screenWidth = width;
			screenHeight = height;

			// Hook the device lost/reset event method
			device.DeviceLost += new EventHandler(OnDeviceLost);
			// The sprite is hooked directly to the device's lost/reset events, so it restores
			// itself without GameEngine forwarding those calls.
			device.DeviceReset += new EventHandler(OnDeviceReset);

			// This screen has no background
			StoreTexture(null, width, height, false);
		}

		/// <summary>
		/// Stores the background texture on this screen. This
		/// texture will be stretched to the size of the screen
		/// in the Draw call, so the background texture should be bigger
		/// than the screen size. (e.g. 1024x768 background for 640x480)
		/// </summary>
		protected void StoreTexture(Microsoft.DirectX.Direct3D.Texture background,
			int width, int height, bool centerTexture)
		{
			// Setup the source rect for drawing
			Rectangle rc = Rectangle.Empty;

			// Did we get a background?
			if (background != null)
			{
				// Look up the background texture's surface
				using (Microsoft.DirectX.Direct3D.Surface surface = background.GetSurfaceLevel(0))
				{
					// Get the description
					SurfaceDescription desc = surface.Description;

					// Make sure we cover the entire texture width and height
					rc = new Rectangle(0, 0, desc.Width, desc.Height);
				}
			}

			// Call the main method
			StoreTexture(background, rc, width, height, centerTexture);
		}

		// Called on device losing event.
		private void OnDeviceLost(object sender, EventArgs e)
		{
			renderSprite.OnLostDevice();
		}

		// Called on device reset to restore render states
		private void OnDeviceReset(object sender, EventArgs e)
		{
			renderSprite.OnResetDevice();
		}

		// Called to start drawing with the above sprite
		protected void BeginSprite()
		{
			// AlphaBlend is needed so texture alpha shows through for backgrounds and buttons.
			// Every Begin must be paired with EndSprite.
			renderSprite.Begin(SpriteFlags.AlphaBlend);
		}

		// called to finish drawing with the above sprite
		protected void EndSprite()
		{
		renderSprite.End();
		}

		/// <summary>
		/// Draws the background image if it exists for
		/// this UI screen.
		/// </summary>
		public virtual void Draw()
		{
			// Draw the background if we have one
			if (backgroundTexture != null)
			{
				// Are we drawing the screen centered?
				if (isCentered)
				{
					// Show it...
					renderSprite.Draw(backgroundTexture, backgroundSource,
						ObjectCenter, centerUpper, SpriteColor);
				}
				else
				{
					// set a scaling transform
					renderSprite.Transform = Matrix.Scaling(
						(float)screenWidth / backgroundSource.Width,
						(float)screenHeight / backgroundSource.Height, 0.0f);

					// Draw the background, offset correctly
					renderSprite.Draw(backgroundTexture, backgroundSource,
						ObjectCenter, ObjectCenter, SpriteColor);
	
					// reset the sprite transform
					renderSprite.Transform = Matrix.Identity;
				}
			}
		}

		~UiScreen()
		{
			// The finalizer routes to the same Dispose, so cleanup happens even if no one calls
			// Dispose.
			Dispose();
		}
		
		/// <summary>
		/// SuppressFinalize is called first so an explicit Dispose keeps the finalizer from running
		/// it again. Setting renderSprite to null makes a second call do nothing.
		/// </summary>
		public virtual void Dispose()
		{
			// Clean up sprite resources
			GC.SuppressFinalize(this);

			if (renderSprite != null)
			{
				// Unhook from the device, which outlives this screen
				renderSprite.Device.DeviceLost -= new EventHandler(OnDeviceLost);
				renderSprite.Device.DeviceReset -= new EventHandler(OnDeviceReset);
				renderSprite.Dispose();
			}
			renderSprite = null;
		}
	}
}
