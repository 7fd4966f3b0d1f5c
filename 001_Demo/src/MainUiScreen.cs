using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo
{
    /// <summary>
    /// The main menu: Host, Join and Quit buttons, and the host name to join, typed in letters and
    /// digits (Back deletes).
    /// </summary>
    public class MainUiScreen : UiScreen
    {
        const string BackgroundFile = "menu.png";
        const string ButtonOffFile = "button_off.png";
        const string ButtonOnFile = "button_on.png";
        // Keys that neither the engine nor the ship nor the host name uses.
        const Keys HostKey = Keys.F7, JoinKey = Keys.F8, QuitKey = Keys.F9;

        GameEngine parent = null;
        UiButton hostButton = null;
        UiButton joinButton = null;
        UiButton quitButton = null;
        Microsoft.DirectX.Direct3D.Font hostNameFont = null;
        Rectangle hostNameRect;
        string hostName = string.Empty;

        public event EventHandler HostGame;
        public event EventHandler JoinGame;
        public event EventHandler Quit;

        public MainUiScreen(Device device, int width, int height, GameEngine parent)
            : base(device, width, height)
        {
            this.parent = parent;
            StoreTexture(TexturePool.LoadTexture(device, BackgroundFile), width, height, false);

            Texture off = TexturePool.LoadTexture(device, ButtonOffFile);
            Texture on = TexturePool.LoadTexture(device, ButtonOnFile);
            Rectangle source;
            using (Surface surface = off.GetSurfaceLevel(0))
                source = new Rectangle(0, 0, surface.Description.Width, surface.Description.Height);

            // The buttons stand one above the other in the middle of the screen.
            float x = (width - source.Width) / 2.0f, y = height / 2.0f - source.Height;
            hostButton = new UiButton(renderSprite, off, source, on, source, new Vector3(x, y, 0), parent, HostKey);
            joinButton = new UiButton(renderSprite, off, source, on, source, new Vector3(x, y + source.Height * 1.5f, 0), parent, JoinKey);
            quitButton = new UiButton(renderSprite, off, source, on, source, new Vector3(x, y + source.Height * 3.0f, 0), parent, QuitKey);
            hostButton.Click += new EventHandler(OnHostClick);
            joinButton.Click += new EventHandler(OnJoinClick);
            quitButton.Click += new EventHandler(OnQuitClick);

            hostNameFont = new Microsoft.DirectX.Direct3D.Font(device, new System.Drawing.Font("Arial", 14));
            hostNameRect = new Rectangle((int)x, (int)y - 2 * source.Height, 0, 0);
            parent.KeyPress += new KeyPressEventHandler(OnKeyPress);
        }

        /// <summary>
        /// The name of the host to join.
        /// </summary>
        public string HostName
        {
            get { return hostName; }
        }

        // KeyPress carries the key code as a char: letters come upper case.
        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            if (c == (char)Keys.Back)
            {
                if (hostName.Length > 0)
                    hostName = hostName.Substring(0, hostName.Length - 1);
            }
            else if ((c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                hostName += c;
        }

        private void OnHostClick(object sender, EventArgs e)
        {
            StartGame(HostGame);
        }

        private void OnJoinClick(object sender, EventArgs e)
        {
            StartGame(JoinGame);
        }

        private void OnQuitClick(object sender, EventArgs e)
        {
            if (Quit != null)
                Quit(this, EventArgs.Empty);
        }

        // Once a game starts the menu stops listening, so keys and clicks in the game choose nothing.
        private void StartGame(EventHandler start)
        {
            hostButton.IsEnabled = false;
            joinButton.IsEnabled = false;
            quitButton.IsEnabled = false;
            parent.KeyPress -= new KeyPressEventHandler(OnKeyPress);
            if (start != null)
                start(this, EventArgs.Empty);
        }

        public void Draw(GameEngine engine)
        {
            BeginSprite();
            Draw();
            hostButton.Draw();
            joinButton.Draw();
            quitButton.Draw();
            hostNameFont.DrawText(renderSprite, hostName, hostNameRect, DrawTextFormat.NoClip, Color.White);
            EndSprite();
        }
    }
}
