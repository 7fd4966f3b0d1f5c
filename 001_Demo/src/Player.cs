/*
 * Holds one ship and turns held keys into its motion and firing. A local player hooks the engine's
 * KeyDown and KeyUp events, and SetKey records each arrow key and Space as a flag. Each frame,
 * Update reads those flags to set the ship's heading and speed, moves the ship, and raises Fired
 * when the gun cooldown allows. Draw and DrawPlayerName build the world transform from the ship's
 * rotation, position and mesh centre, while the name font and sprite follow the device's lost and
 * reset events until Dispose undoes the constructor's hooks.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo
{
    /// <summary>
    /// A player's ship. The local player flies by the arrow keys and fires with Space; a remote
    /// player stands for the other side of the session and takes no keys.
    /// </summary>
    public class Player : IDisposable, IMoveableObject
    {
        Ship myShip = null;
        GameEngine parent = null;
        bool isLocal = false;
        bool isPlayerConnected = false;
        bool dead = false;
        int armor = 100;
        string playerName = string.Empty;
        Microsoft.DirectX.Direct3D.Font playerFont = null;
        Sprite playerFontSprite = null;

        // Keys held down
        bool turnLeft, turnRight, moveForward, moveBack, firing;
        /// <summary>
        /// Starting one cooldown in the past lets the first shot go at once: at totalTime 0, 0 -
        /// (-0.3) = 0.3 passes the &gt;= test.
        /// </summary>
        float lastFiredTime = -GunCoolDown;
        float totalTime = 0;
        /// <summary>
        /// Ship speed in units per second; with a 0.02 second frame the ship moves 16 units.
        /// </summary>
        const float MaximumMovementSpeed = 800;
        /// <summary>
        /// Radians per second, since Ship turns its heading into a direction with Sin and Cos;
        /// about 66 degrees a second.
        /// </summary>
        const float MaximumRotationSpeed = 1.15f;
        const float GunCoolDown = 0.3f;

        public event EventHandler Fired;

        public Player(Device device, GameEngine parent, IntPtr parentHandle, string name, bool isLocal, string meshFile, Color myColor)
        {
            myShip = new Ship(device, meshFile, myColor);
            this.parent = parent;
            this.isLocal = isLocal;
            playerName = name;

            playerFont = new Microsoft.DirectX.Direct3D.Font(device,
                                    new System.Drawing.Font("Arial", 36.0f, FontStyle.Bold | FontStyle.Italic));
            playerFontSprite = new Sprite(device);
            // Dispose removes these through the sprite's Device, which is this same device.
            device.DeviceLost += new EventHandler(this.OnDeviceLost);
            device.DeviceReset += new EventHandler(this.OnDeviceReset);

            if (isLocal)
            {
                // Only a local player takes keys; Dispose unhooks them under the same isLocal
                // test.
                parent.KeyDown += new KeyEventHandler(this.OnKeyDown);
                parent.KeyUp += new KeyEventHandler(this.OnKeyUp);
            }
        }

        #region Class Accessors
        public int Armor
        {
            get { return armor; }
            set { armor = value; }
        }

        public bool Dead
        {
            get { return dead; }
            set { dead = value; }
        }

        /// <summary>
        /// Whether the other side of the session is there; set by the network handlers.
        /// </summary>
        public bool IsPlayerConnected
        {
            get { return isPlayerConnected; }
            set { isPlayerConnected = value; }
        }

        public Vector3 Position
        {
            get { return myShip.Position; }
            set { myShip.Position = value; }
        }

        public Vector3 Direction
        {
            get { return myShip.ShipDirection; }
        }

        public float Rotation
        {
            get { return myShip.ShipRotation; }
            set { myShip.ShipRotation = value; }
        }

        public float Radius
        {
            get { return myShip.Radius; }
        }

        public string Name
        {
            get { return playerName; }
            set { playerName = value; }
        }
        #endregion

        // Arrow keys and Space act while they are held.
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            SetKey(e.KeyCode, true);
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            SetKey(e.KeyCode, false);
        }

        private void SetKey(Keys key, bool down)
        {
            // Any other key leaves the flags alone.
            switch (key)
            {
                case Keys.Left: turnLeft = down; break;
                case Keys.Right: turnRight = down; break;
                case Keys.Up: moveForward = down; break;
                case Keys.Down: moveBack = down; break;
                case Keys.Space: firing = down; break;
            }
        }

        /// <summary>
        /// Turns and moves by the keys held, and fires while Space is held once the gun has cooled.
        /// </summary>
        public void Update(float elapsedTime)
        {
            totalTime += elapsedTime;
            // Left lowers the heading angle and Right raises it, so holding both cancels out.
            if (turnLeft)
                myShip.ShipRotation -= MaximumRotationSpeed * elapsedTime;
            if (turnRight)
                myShip.ShipRotation += MaximumRotationSpeed * elapsedTime;
            // Forward wins when Up and Down are both held; with neither held the speed is 0, so
            // the ship stops at once rather than coasting.
            myShip.ShipSpeed = moveForward ? MaximumMovementSpeed : moveBack ? -MaximumMovementSpeed : 0;
            myShip.Update(elapsedTime);

            if (firing && totalTime - lastFiredTime >= GunCoolDown)
            {
                // The time of this frame is stored, not lastFiredTime + GunCoolDown, so time
                // beyond the cooldown is lost: with 0.25 second frames, shots come at 0.25, 0.75
                // and 1.25, every 0.5 seconds rather than every 0.3.
                lastFiredTime = totalTime;
                // Fired only signals the shot; Update creates no bullet, FireRound does.
                if (Fired != null)
                    Fired(this, EventArgs.Empty);
            }
        }

        public void Draw(GameEngine engine, Camera c)
        {
            // The ship is drawn only when the camera reports this player inside its frustum.
            if (myShip != null && c.ObjectInFrustum(this))
            {
                // Rotation comes first so the ship turns about its own origin; the result is then
                // moved to Position and shifted by the mesh's bounding sphere centre.
                engine.SetWorldTransform(myShip.ShipRotationMatrix *
                                       Matrix.Translation(Position) * Matrix.Translation(myShip.Center));
                myShip.Draw(engine);
            }
        }

        public void DrawPlayerName(GameEngine engine)
        {
            Vector3 v = Position;
            // The name floats Radius / 1.75 above the ship's position; for a radius of 70 that is
            // 40 units.
            v.Y += Radius / 1.75f;
            // Same transform chain as Draw, plus a half turn about X applied first.
            engine.SetWorldTransform(Matrix.RotationX((float)Math.PI) * myShip.ShipRotationMatrix *
                                    Matrix.Translation(v) * Matrix.Translation(myShip.Center));
            playerFontSprite.Begin(SpriteFlags.AlphaBlend | SpriteFlags.Billboard);
            // An empty rectangle with NoClip places the text at the origin of the transform just
            // set.
            playerFont.DrawText(playerFontSprite, playerName,
                                Rectangle.Empty, DrawTextFormat.NoClip, Color.CornflowerBlue);
            playerFontSprite.End();
        }

        /// <summary>
        /// A bullet starts 100 units ahead of the ship and flies along the heading.
        /// </summary>
        public void GetBulletStartLocation(out Vector3 bulletStart, out Vector3 bulletVelocity)
        {
            bulletStart = myShip.Position;
            bulletStart.Add(Vector3.Scale(myShip.ShipDirection, 100.0f));
            // Velocity is the unit heading times Bullet.BulletStrenth; the ship's own speed is not
            // added.
            bulletVelocity = Vector3.Scale(myShip.ShipDirection, Bullet.BulletStrenth);
        }

        public void FireRound(Device device, Bullets list)
        {
            Vector3 startLocation, velocity;
            GetBulletStartLocation(out startLocation, out velocity);
            list.Add(new Bullet(device, startLocation, velocity, this));
        }

        private void OnDeviceLost(object sender, EventArgs e)
        {
            // A disposed font is skipped here; the reset handler below makes no such check.
            if ((playerFont != null) && (!playerFont.Disposed))
            {
                playerFont.OnLostDevice();
                playerFontSprite.OnLostDevice();
            }
        }

        private void OnDeviceReset(object sender, EventArgs e)
        {
            if (playerFont != null)
            {
                playerFont.OnResetDevice();
                playerFontSprite.OnResetDevice();
            }
        }

        public void Dispose()
        {
            // Removing a freshly made delegate works because delegates compare equal by target and
            // method.
            if (isLocal)
            {
                parent.KeyDown -= new KeyEventHandler(this.OnKeyDown);
                parent.KeyUp -= new KeyEventHandler(this.OnKeyUp);
            }
            if (playerFontSprite != null)
            {
                playerFontSprite.Device.DeviceLost -= new EventHandler(this.OnDeviceLost);
                playerFontSprite.Device.DeviceReset -= new EventHandler(this.OnDeviceReset);
                playerFontSprite.Dispose();
                playerFont.Dispose();
            }
            if (myShip != null)
                myShip.Dispose();
        }
    }
}
