namespace Demo
{
	using System;
	using System.Drawing;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using System.Windows.Forms;

	/// <summary>
	/// Defines a button control for this demo. The button has
	/// a keyboard shortcut and a mouse click event.
	/// </summary>
	public class UiButton
	{
		private Microsoft.DirectX.Direct3D.Sprite renderSprite;
		private Microsoft.DirectX.Direct3D.Texture buttonTextureOff;
		private Microsoft.DirectX.Direct3D.Texture buttonTextureOn;
		// sources
		private Rectangle onSource;
		private Rectangle offSource;

		private Vector3 location;
		private bool isButtonOn;
		private Rectangle buttonRect;
		private Keys shortcut;
		private GameEngine parentOwner;
		private bool enabled;

		/// <summary>
		/// Setup the event
		/// </summary>
		public event EventHandler Click;

		/// <summary>
		/// Creates an enabled button drawn with the given sprite at location. Its clickable
		/// rectangle starts at location and has the size of the off texture's source.
		/// </summary>
		public UiButton(Sprite renderer, Texture off, Rectangle offSource, Texture on, Rectangle onSource,
			Vector3 location, GameEngine parent, Keys shortcutKey)
		{
			renderSprite = renderer;
			buttonTextureOff = off;
			this.offSource = offSource;
			buttonTextureOn = on;
			this.onSource = onSource;
			this.location = location;
			buttonRect = new Rectangle((int)location.X, (int)location.Y, offSource.Width, offSource.Height);
			parentOwner = parent;
			shortcut = shortcutKey;
			IsEnabled = true;
		}
        
		/// <summary>
		/// Called to enable or disable this button
		/// </summary>
		private void HookEvents()
		{
			if (enabled)
			{
				// Hook the click and mouse-move events
				parentOwner.MouseClick += new MouseEventHandler(OnMouseClick);
				parentOwner.MouseMove += new MouseEventHandler(OnMouseMove);
				parentOwner.KeyDown+= new KeyEventHandler(OnKeyDown);
			}
			else
			{
				// Removing works with a fresh delegate because delegate equality compares the
				// target and the method, not the instance.
				parentOwner.MouseClick -= new MouseEventHandler(OnMouseClick);
				parentOwner.MouseMove -= new MouseEventHandler(OnMouseMove);
				parentOwner.KeyDown-= new KeyEventHandler(OnKeyDown);
			}
		}

		/// <summary>
		/// Gets or sets the shortcut key for this button
		/// </summary>
		public Keys ShortcutKey
		{
			get { return shortcut; }
			set { shortcut = value; }
		}
		/// <summary>
		/// Gets or sets whether this conrol is enabled
		/// </summary>
		public bool IsEnabled
		{
			get { return enabled; }
			// The events are hooked or unhooked only when the value changes, so each is hooked once.
			set { if (enabled != value) { enabled = value; HookEvents(); } }
		}

		// We've moved - are we over a button?
		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			// Move is enabled
			if (enabled)
				isButtonOn = buttonRect.Contains(e.X, e.Y);
		}

		// We've clicked on the mouse button - is it over a button?
		private void OnMouseClick(object sender, MouseEventArgs e)
		{
			// Move is enabled
			if (enabled)
				if (buttonRect.Contains(e.X, e.Y) && Click != null)
					Click(this, EventArgs.Empty);
		}

		// We've pressed a key - check for the shortcut
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// Move is enabled
			if (enabled && e.KeyCode == ShortcutKey)
					if (Click != null)
						Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Draws the button in its correct state
		/// </summary>
		public void Draw()
		{
			// Should we draw the on or off button?
			if (isButtonOn)
			{
				renderSprite.Draw(buttonTextureOn, onSource, UiScreen.ObjectCenter,
					location, UiScreen.SpriteColor);
			}
			else
			{
				renderSprite.Draw(buttonTextureOff, offSource, UiScreen.ObjectCenter,
					location, UiScreen.SpriteColor);
			}
		}
	}
}
