/*
 * An AI-controlled ship that wraps a Ship for its pose and drawing, and adds targeting, steering
 * and timed firing. Each frame the caller runs Update to advance the clock and the ship. It may
 * then test ScanForTarget, store a target with SetTarget and call Intercept, which steers toward
 * the target and, inside fire range, asks RaiseFireEvent to raise Fired once the cooldown has
 * passed. FireRound, called separately, adds an AIBullet owned by this ship to an AIBullets list.
 * The name label uses a font and sprite that follow the device's lost and reset events until
 * Dispose unhooks them.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Demo
{
    public class AI : IDisposable, IMoveableObject
    {
        /// <summary>
        /// Only PATROL is ever assigned in this class: every constructor starts there, and
        /// Intercept does not change the state.
        /// </summary>
        public enum AI_STATE
        {
            PATROL,
            ATTACK
        }
        Ship myShip = null;
        IMoveableObject target = null;

        /// <summary>
        /// Starts one cooldown before zero so the first RaiseFireEvent passes even at totalTime 0,
        /// because 0 - (-0.9) = 0.9 &gt;= 0.9.
        /// </summary>
        float lastFiredTime=-GunCoolDown;
        /// <summary>
        /// Seconds summed by Update. The gun cooldown is measured against this clock, so it only
        /// moves while Update is being called.
        /// </summary>
        float totalTime = 0;
        string playerName = string.Empty;		// the player's name
        Microsoft.DirectX.Direct3D.Font playerFont = null;
        Sprite playerFontSprite = null;
        /// <summary>
        /// Starts at 100, and the Armor setter stores any value without clamping.
        /// </summary>
        int armor = 100;
        /// <summary>
        /// Units per second along the ship direction in Intercept, scaled by frame time; for
        /// example, 600 x 0.02 s = 12.
        /// </summary>
        const float MaximumMovementSpeed = 600;
        const float MaximumRotationSpeed = 1.15f;
        const float MaximumClimbSpeed = 1.15f;
        /// <summary>
        /// Minimum seconds between two raised Fired events.
        /// </summary>
        const float GunCoolDown = 0.9f;
        Random random = new Random();

        /// <summary>
        /// ScanForTarget detects anything strictly closer than this distance.
        /// </summary>
        const float scanRange = 60000;
        const float approachRange = 1000;
        /// <summary>
        /// Inside this range Intercept fires and slows down. Inside approachRange it drops to
        /// quarter speed, and within 400 units it stops closing in.
        /// </summary>
        const float fireRange = 5000;
        /// <summary>
        /// Largest random offset added to the bullet velocity on X and Z. Random.Next's upper bound
        /// is exclusive, so each offset falls in -500..499.
        /// </summary>
        const int bullError = 500;
        #region Class Specific Events

        public event EventHandler Fired;
        #endregion


        #region Class Accessors

        /// <summary>
        /// A player's damage
        /// </summary>
        public int Armor
        {
            get
            {
                return armor;
            }
            set
            {
                armor = value;
            }
        }

        public AI_STATE CurrentState
        {
            get
            {
                return ai_state;
            }
            set
            {
                ai_state = value;
            }
        }
        /// <summary>
        /// A player's position
        /// </summary>
        public Vector3 Position
        {
            get
            {
                // Pose properties forward to the wrapped Ship, so myShip must exist; every
                // constructor creates it first.
                return myShip.Position;
            }
            set
            {
                myShip.Position = value;
            }
        }


        /// <summary>
        /// A player's direction vector
        /// </summary>
        public Vector3 Direction
        {
            get
            {
                return myShip.ShipDirection;
            }
        }

        /// <summary>
        /// Gets and sets the player's orientation
        /// </summary>
        public float Orientation
        {
            get
            {
                return myShip.ShipOrientation;
            }
            set
            {
                myShip.ShipOrientation = value;
            }
        }

        /// <summary>
        /// Gets or sets the player's rotation
        /// </summary>
        public float Rotation
        {
            get
            {
                return myShip.ShipRotation;
            }
            set
            {
                myShip.ShipRotation = value;
            }
        }

        /// <summary>
        /// Gets the player's radius
        /// </summary>
        public float Radius
        {
            get
            {
                return myShip.Radius;
            }
        }

        /// <summary>
        /// Gets or sets the player's name
        /// </summary>
        public string Name
        {
            get
            {
                return playerName;
            }
            set
            {
                playerName = value;
            }
        }
        #endregion
        AI_STATE ai_state;
        /// <summary>
        /// Builds a default Ship, then a 36-point bold italic Arial label font and its sprite. The
        /// lost and reset handlers hooked here stay attached to the device until Dispose removes
        /// them.
        /// </summary>
        public AI(Device device, GameEngine parent, IntPtr parentHandle, string name, bool isLocal)
        {
            myShip = new Ship(device);

            playerName = name;
            float fontScale = 36.0f;	// scale the player's name a bit.
            // create the font for text
            playerFont = new Microsoft.DirectX.Direct3D.Font(device,
                                    new System.Drawing.Font("Arial", fontScale, FontStyle.Bold | FontStyle.Italic));
            playerFontSprite = new Sprite(device);
            device.DeviceLost += new EventHandler(this.OnDeviceLost);
            device.DeviceReset += new EventHandler(this.OnDeviceReset);

            ai_state = AI_STATE.PATROL;
        }

        /// <summary>
        /// Our player constructor
        /// </summary>
        /// <param name="device">The active device</param>
        /// <param name="parent"></param>
        /// <param name="parentHandle"></param>
        /// <param name="name"></param>
        /// <param name="isLocal"></param>
        public AI(Device device, GameEngine parent, IntPtr parentHandle, string name, bool isLocal, string MeshFile)
        {
            // Same as the first constructor, except the ship is loaded from MeshFile.
            myShip = new Ship(device, MeshFile);

            playerName = name;

            float fontScale = 36.0f;	// scale the player's name a bit.
            // create the font for text
            playerFont = new Microsoft.DirectX.Direct3D.Font(device,
                                    new System.Drawing.Font("Arial", fontScale, FontStyle.Bold | FontStyle.Italic));
            playerFontSprite = new Sprite(device);

            device.DeviceLost += new EventHandler(this.OnDeviceLost);
            device.DeviceReset += new EventHandler(this.OnDeviceReset);

            ai_state = AI_STATE.PATROL;
        }

        public AI(Device device, GameEngine parent, IntPtr parentHandle, string name, bool isLocal, string MeshFile, Color myColor)
        {
            // Same again, also passing myColor to the Ship.
            myShip = new Ship(device, MeshFile, myColor);

            playerName = name;

            float fontScale = 36.0f;	// scale the player's name a bit.
            // create the font for text
            playerFont = new Microsoft.DirectX.Direct3D.Font(device,
                                    new System.Drawing.Font("Arial", fontScale, FontStyle.Bold | FontStyle.Italic));
            playerFontSprite = new Sprite(device);

            device.DeviceLost += new EventHandler(this.OnDeviceLost);
            device.DeviceReset += new EventHandler(this.OnDeviceReset);

            ai_state = AI_STATE.PATROL;
        }


        /// <summary>
        /// Draw the ship
        /// </summary>
        public void Draw(GameEngine engine, Camera c)
        {
            // draw our craft.
            if (myShip != null && c.ObjectInFrustum(this))
            {
                // Drawn only when the Position/Radius sphere passes the camera frustum test. The
                // rotation comes before the translations, so the ship turns about its own origin
                // and myShip.Center is added unrotated.
                engine.SetWorldTransform(myShip.ShipRotationMatrix *
                                       Matrix.Translation(Position) * Matrix.Translation(myShip.Center));
                myShip.Draw(engine);
            }
        }
        /// <summary>
        /// Update a player's position
        /// </summary>
        /// <param name="elapsedTime">How much time has past since the last update</param>
        public void Update(float elapsedTime)
        {
            Debug.Assert(myShip != null, "Ship object cannot be null.");
            // Advances the clock that RaiseFireEvent uses for the cooldown.
            totalTime += elapsedTime;

            myShip.Update(elapsedTime);
        }

        /// <summary>
        /// Test if the ship detects the target
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool ScanForTarget(IMoveableObject obj)
        {
            // Uses full 3D distance, Y included, so an object exactly 60000 away is not detected.
            return ((this.Position - obj.Position).Length() < scanRange);
        }

        /// <summary>
        /// set target
        /// </summary>
        public void SetTarget(IMoveableObject obj)
        {
            // Null is accepted here, but Intercept dereferences target, so a target must be set
            // before Intercept runs.
            target = obj;
        }

        /// <summary>
        /// Whose the target
        /// </summary>
        /// <returns>Target</returns>
        public IMoveableObject GetTarget()
        {
            return target;
        }

        /// <summary>
        /// ai intercept decision making
        /// </summary>
        /// <param name="elapsedTime"></param>
        /// <returns>true if got target</returns>
        public bool Intercept(float elapsedTime)
        {
            // Works in bands of distance d. If d < 5000, the ship faces the target, fires if the
            // cooldown allows and returns true; it moves at full speed when d > 1000, quarter
            // speed when 400 < d <= 1000, and not at all otherwise. If d >= 5000, it turns, moves
            // at full speed and returns false. For example, d = 700 with elapsedTime 0.02 scales
            // the direction by 600/4 x 0.02 = 3.
            Vector3 dis = this.Position - target.Position;
            if (dis.Length() < fireRange)
            {
                // The heading is assigned outright rather than turned toward gradually, so the
                // ship snaps to face the target on every call.
                float neededRotation = GetBearing(this.Position, target.Position);
                myShip.ShipRotation = neededRotation;
                if (dis.Length() > approachRange)
                {
                    Vector3 direction = myShip.ShipDirection;
                    direction.Scale(elapsedTime * MaximumMovementSpeed);
                    myShip.Position += direction;
                }
                else if (dis.Length() > 400)
                {
                    Vector3 direction = myShip.ShipDirection;
                    direction.Scale(elapsedTime * MaximumMovementSpeed/4);
                    myShip.Position += direction;
                }
                // Returns true whenever the target is in fire range, whether or not the cooldown
                // let a shot go.
                RaiseFireEvent();
                return true;
            }
            else
            {
                float neededRotation = GetBearing(this.Position, target.Position);
                myShip.ShipRotation = neededRotation;
                Vector3 direction = myShip.ShipDirection;
                direction.Scale(elapsedTime * MaximumMovementSpeed);
                myShip.Position += direction;
                return false;
            }
        }

        /// <summary>
        /// Heading from self to other in the XZ plane, measured from +Z toward +X; Y is ignored.
        /// When |X| &lt;= 0.1, the result is 0 if Z &gt; 0 and π otherwise. For example, (1,0,1)
        /// gives atan(1) = π/4, (-1,0,-1) gives π + π/4 = 5π/4, and (1,0,-1) gives -π - π/4 =
        /// -5π/4.
        /// </summary>
        float GetBearing(Vector3 self, Vector3 other)
        {
            float ret = 0.0f;

            Vector3 sub = other - self;
            if (Math.Abs(sub.X) > 0.1f)
            {
                // If Z is exactly 0 while |X| > 0.1, X/Z becomes ±infinity and Atan returns ±π/2.
                if (sub.X >= 0 && sub.Z >= 0)
                    ret = (float) Math.Atan(sub.X / sub.Z);
                else if (sub.X < 0 && sub.Z >= 0)
                    ret = (float) Math.Atan(sub.X / sub.Z);
                else if (sub.X >= 0 && sub.Z < 0)
                    ret = -(float)Math.PI + (float) Math.Atan(sub.X / sub.Z);
                else if (sub.X < 0 && sub.Z < 0)
                    ret = (float)Math.PI + (float) Math.Atan(sub.X / sub.Z);
            }
            else
            {
                if (sub.Z > 0)
                    ret = 0;
                else
                    ret = (float)Math.PI;
            }

            return ret;

        }
     

        /// <summary>
        /// Draw the name of the player
        /// </summary>
        /// <param name="engine"></param>
        public void DrawPlayerName(GameEngine engine)
        {
            // Lifts the label by Radius/1.75 above the ship's position; for example, a radius of
            // 70 lifts it 40 units.
            Vector3 v = Position;
            v.Y += Radius / 1.75f;
            // draw our craft.
            engine.SetWorldTransform(Matrix.RotationX((float)Math.PI) * myShip.ShipRotationMatrix *
                                    Matrix.Translation(v) * Matrix.Translation(myShip.Center));
            // Begin and End bracket the DrawText call. The sprite draws with alpha blending and as
            // a billboard, under the world transform set above, which first flips by π about X.
            playerFontSprite.Begin(SpriteFlags.AlphaBlend | SpriteFlags.Billboard);
            // Rectangle.Empty together with NoClip leaves the name unclipped.
            playerFont.DrawText(playerFontSprite, playerName,
                                Rectangle.Empty, DrawTextFormat.NoClip, Color.CornflowerBlue);
            playerFontSprite.End();
        }


        /// <summary>
        /// Computes where a bullet starts and how fast it moves
        /// </summary>
        /// <param name="bulletStart"></param>
        /// <param name="bulletVelocity"></param>
        public void GetBulletStartLocation(
            out Vector3 bulletStart, out Vector3 bulletVelocity)
        {
            // The bullet starts at 100 x ShipDirection ahead of the ship and moves at
            // ShipDirection x 1800 plus a random X/Z error, with no error on Y. For example,
            // direction (0,0,1) gives velocity (ex, 0, 1800 + ez), with ex and ez each in
            // -500..499.
            bulletStart = myShip.Position;
            bulletStart.Add(Vector3.Scale(myShip.ShipDirection, 100.0f));
            bulletVelocity = Vector3.Scale(myShip.ShipDirection, AIBullet.BulletStrenth);
            Vector3 error = new Vector3(random.Next(-bullError, bullError), 0,
                                        random.Next(-bullError, bullError));
            bulletVelocity = bulletVelocity + error;
        }

        public bool RaiseFireEvent()
        {
            // For example, a shot at totalTime 2.0 blocks further shots until totalTime reaches
            // 2.9.
            if (totalTime - lastFiredTime >= GunCoolDown)
            {
                if (Fired != null)
                {
                    Debug.WriteLine("AI fired");
                    Fired(this, EventArgs.Empty);
                }
                // The cooldown restarts even when Fired has no subscribers, so a shot with no
                // listener still uses up the 0.9 s.
                lastFiredTime = totalTime;
                Debug.WriteLine("AI Raised Fired Event true" + totalTime.ToString() + " " + lastFiredTime.ToString());
                // True means the cooldown had passed, not that any handler ran.
                return true;
            }
            else
                return false;

        }


        public void FireRound(Device device, AIBullets list)
        {
            Vector3 startLocation, direction;
            // The bullet's owner is this ship, and AIBullet's hit test skips its owner, so a ship
            // cannot hit itself.
            GetBulletStartLocation(out startLocation, out direction);
            Debug.WriteLine("AI Raised Fired with velocity of :   " + direction.ToString());
            list.Add(new AIBullet(device, startLocation, direction, this));
        }

		// Our device lost event handler
		private void OnDeviceLost(object sender, EventArgs e) {
			// Releases the device-dependent resources of the font and sprite; the Disposed check
			// skips a font that is already gone.
			if ((playerFont != null) && (!playerFont.Disposed))
			{
				playerFont.OnLostDevice();
				playerFontSprite.OnLostDevice();
			}
		}

		// Our device reset event handler
		private void OnDeviceReset(object sender, EventArgs e) {
			// Recreates the font and sprite resources released in OnDeviceLost.
			if (playerFont != null)
			{
				playerFont.OnResetDevice();
				playerFontSprite.OnResetDevice();
			}
		}

		/// <summary>
		/// Canned dispose pattern implementation
		/// </summary>
		public void Dispose() {
			// clean up our sprite and font
			if (playerFontSprite != null)
			{
				// Every constructor creates both together, so the sprite check covers the font as
				// well.
				// The device outlives this ship, so its lost/reset events are unhooked.
				playerFontSprite.Device.DeviceLost -= new EventHandler(this.OnDeviceLost);
				playerFontSprite.Device.DeviceReset -= new EventHandler(this.OnDeviceReset);
				playerFontSprite.Dispose();
				playerFont.Dispose();
			}

			// Dispose of our ship
			if (myShip != null)
				myShip.Dispose();
		}
    }
}
