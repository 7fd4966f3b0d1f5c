namespace Demo
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using Microsoft.Samples.DirectX.UtilityToolkit;
	using Microsoft.DirectX.DirectPlay;
	
	/// <summary>
	/// 13.Game Tutorial: Tanks
	/// </summary>
	public class GameEngine : IFrameworkCallback, IDeviceCreation
	{
		#region GameEngine defines
		// Constants for the media file locations
		public const string GameName = "Space Game";
		public static readonly string MediaPath =
			"assignments/Project_EvveLin_PelvaVio_SolleDor/diverse_game_sample_starter/Media/";

		public static Microsoft.DirectX.Direct3D.Material WhiteMaterial;
		public static readonly Vector3 UpDirection = new Vector3(0.0f, 1.0f, 0.0f);

		public int NUM_AI_PLAYERS = 1;
		
		// Window message processing support.
		// Used to override close to facilitate multi-threading
		private System.Windows.Forms.KeyEventHandler keyDownDel;
		private System.Windows.Forms.KeyEventHandler keyUpDel;
		private System.Windows.Forms.KeyPressEventHandler keyPressDel;
		private System.Windows.Forms.MouseEventHandler mouseMoveDel;
		private System.Windows.Forms.MouseEventHandler mouseClickDel;

		// Delegates allowing mouse and keyboard events to be
		// sent out via the engine.
		public event System.Windows.Forms.KeyEventHandler KeyDown
		{
			add { keyDownDel += value; }
			remove { keyDownDel -= value; }
		}
		public event System.Windows.Forms.KeyEventHandler KeyUp
		{
            add { keyUpDel += value; }
			remove { keyUpDel -= value; }
		}
		public event System.Windows.Forms.KeyPressEventHandler KeyPress
		{
            add { keyPressDel += value; }
			remove { keyPressDel -= value; }
		}
		public event System.Windows.Forms.MouseEventHandler MouseMove
		{
			add { mouseMoveDel += value; }
			remove { mouseMoveDel -= value; }
		}
		public event System.Windows.Forms.MouseEventHandler MouseClick
		{
            add { mouseClickDel += value; }
			remove { mouseClickDel -= value; }
		}
		#endregion

		#region GameEngine members
		private Framework sF = null; // starter Framework framework

		private Random random = new Random(); // random number object

		private bool isMainMenuShowing = true; // is the main menu showing?
		private Skybox worldSky;				// Sky box :)
		
		private MainUiScreen mainScreen = null; // MainUiScreen of this demo

		private int AICounter = 0; // The count of AI players in the level, zero if they are all dead

		private int CurrentLevel = 1; // The current level

		private bool amHosting; // Are we hosting the game?

		// This object facilitates network connectivity
		private NetworkEngine network = null;

		// Track update times across network
		private float networkTime = 0.0f;
		private float minNetworkTime = 0.01f;
		
		// The 3D scene camera. Keeps track of where the player sees in the world
		private Camera sceneCamera = new Camera();

		// The game objects associated with this demo - AI maintains its own list.
		// This variable will change with the MP Logic
		private Player localPlayer = null;


		private Player remotePlayer = null;
		private Players playerList = new Players();

		// The sound engine object to track sounds
		private SoundEngine sounds = null;

		private bool sky = true; // Is the sky box drawn?
		private bool skip = false; // Skip updating the current bullet

		// Tank 'list' management.
		private AIShips aiList = new AIShips();
		private Bullets allBullets = new Bullets();
		private AIBullets AIbullets = new AIBullets();

		private bool isWorldLoaded = false; // Is the world loaded right now?

		// Special effects
		private SpecialEffects particleEffects = null;

		// Main application loop can go away at any time: quickly trap the
		// close command at the engine level.
		private bool canClose = true;

		// Font object to display performance and network statistics
		private Microsoft.DirectX.Direct3D.Font debugFont = null;

		// These are the number of vertices and faces rendered in each frame
		// This essentially shows the number of traingles increasing or in the case
		// of back culling, decreasing in the environment
		public int numberVerts = 0;
		public int numberFaces = 0;
		#endregion

		public GameEngine(Framework f)
		{
			// Maintain our framework for future use
			sF = f;

			// Create the network engine. This object manages the DirectPlay
			// connections between machines.
			network = new NetworkEngine();
			network.DestroyedPlayer += new PlayerDestroyedEventHandler(OnRemoveRemotePlayer);
			network.NewPlayer += new PlayerCreatedEventHandler(OnCreateRemotePlayer);
		}

		#region Framework callback methods
		// Called during device initialization, this code checks the device for some 
		// minimum set of capabilities
		public bool IsDeviceAcceptable(Caps caps, Format adapterFormat,
			Format backBufferFormat, bool windowed)
		{
			// Skip back buffer formats that don't support blending on textures
            if (!Manager.CheckDeviceFormat(
                caps.AdapterOrdinal, 
                caps.DeviceType, 
                adapterFormat, 
                Usage.QueryPostPixelShaderBlending, 
                ResourceType.Textures, 
                backBufferFormat))
                return false;
			
			// We need at least one light support in hardware
			if (caps.MaxActiveLights == 0)
				return false;

			return true;
		}

		public void ModifyDeviceSettings(DeviceSettings settings, Caps caps)
		{
			// If the device uses hardware vertex processing and supports a pure
			// device, then switch to a pure device.
			if (caps.DeviceCaps.SupportsPureDevice &&
				(settings.BehaviorFlags & CreateFlags.HardwareVertexProcessing) != 0)
				settings.BehaviorFlags |= CreateFlags.PureDevice;
		}

		// This event will be called if the Framework choose a device that will call your
		// code here to validate the device and store away device capabilities and 
		// behaviors. This is called ONLY ONCE per device since the device cannot change
		// once it's been created.
		private void OnCreateDevice(object sender, DeviceEventArgs e)
		{
			SurfaceDescription desc = e.BackBufferDescription;
			debugFont = new Microsoft.DirectX.Direct3D.Font(e.Device,
				new System.Drawing.Font("Arial", 12));
			
			mainScreen = new MainUiScreen(e.Device, desc.Width, desc.Height, this);
			mainScreen.HostGame += new EventHandler(OnHostGame);
			mainScreen.JoinGame += new EventHandler(OnJoinGame);
			mainScreen.Quit += new EventHandler(OnMainQuit);
		}

		// This event will be called if the Framework has choosen a new device
		// or after your app has requested its OWN reset during windowed mode/
		// fullscreen mode transitions. It is your chance to setup any device
		// render states.
		private void OnResetDevice(object sender, DeviceEventArgs e)
		{
			SurfaceDescription desc = e.BackBufferDescription;

			// Make sure we have an aspect that we can live with . DX Default is 45 degrees.
			sceneCamera.SetProjParameters((float)Math.PI / 3,
				(float)desc.Width / desc.Height, 1.0f, 200000.0f);

			// Set our projection model
			e.Device.Transform.Projection = sceneCamera.ProjectionMatrix;
			// The view stays identity: SetWorldTransform folds the camera view into each world
			// matrix.
			e.Device.Transform.View = Matrix.Identity;

			// Turn on state that normalizes normal (our normals are not native) and 
			// turn on simple white light (diffuse and ambient only). 
			e.Device.RenderState.NormalizeNormals = true;
			e.Device.Lights[0].Type = LightType.Directional;
			e.Device.Lights[0].DiffuseColor = new ColorValue(1.0f, 1.0f, 1.0f, 1.0f);
			// The light points straight down (-Y), so the tops of ships on the Y=0 plane are lit.
			e.Device.Lights[0].Direction = new Vector3(0.0f, -2.0f, 0.0f);
			e.Device.Lights[0].Enabled = true;
			
			// Restore the font device state
			debugFont.OnResetDevice();

			// Depending on the capabilities of this device, we may need to perform
			// some non-default texture filtering (this allows it to work on a 
			// Savage4/SuperSavage).
			Caps caps = sF.DeviceCaps;
			if (caps.TextureFilterCaps.SupportsMagnifyAnisotropic)
				e.Device.SamplerState[0].MagFilter = TextureFilter.Anisotropic;
			else if (caps.TextureFilterCaps.SupportsMagnifyLinear)
				e.Device.SamplerState[0].MagFilter = TextureFilter.Linear;

			if (caps.TextureFilterCaps.SupportsMinifyAnisotropic)
				e.Device.SamplerState[0].MinFilter = TextureFilter.Anisotropic;
			else if (caps.TextureFilterCaps.SupportsMinifyLinear)
				e.Device.SamplerState[0].MinFilter = TextureFilter.Linear;

			if (caps.TextureFilterCaps.SupportsMipMapLinear)
				e.Device.SamplerState[0].MipFilter = TextureFilter.Linear;
		}

		// This event will be called if the Framework is about to reset the device
		// or is releasing it (destroying it). You should free any default pool 
		// resources here.
		private void OnLostDevice(object sender, EventArgs e)
		{
			if ((debugFont != null) && (!debugFont.Disposed))
				debugFont.OnLostDevice();
		}
		
		// This event gets called when a key is pressed/lifted.
		private void OnKeyEvent(Keys key, bool keyDown, bool altDown)
		{
			if (keyDown)
			{
				// Pass it on!
				if (keyDownDel != null)
					keyDownDel(this, new KeyEventArgs(key));	
				// Check for ESC or X key
				if (key == System.Windows.Forms.Keys.Escape ||
					key == System.Windows.Forms.Keys.X)
				{
					OnMainQuit(this, EventArgs.Empty);
				}
				else if (key == Keys.F1)
				{
					// Change the fill mode
					sF.Device.RenderState.FillMode = FillMode.WireFrame;

				}
				else if (key == Keys.F2)
				{
					// Change the fill mode
					sF.Device.RenderState.FillMode = FillMode.Solid;

				}
				else if (key == Keys.F3)
				{
					// Change the fill mode
					sF.Device.RenderState.FillMode = FillMode.Point;

				}
				else if (key == Keys.F4)
				{
					sF.Device.RenderState.Lighting = false;
					Debug.WriteLine("lights off");

				}
				else if (key == Keys.F5)
				{
					sF.Device.RenderState.Lighting = true;
					Debug.WriteLine("lights on");
				}
				else if (key == Keys.F6)
				{
					sky = !sky;

				}
			}
			else
			{
				// Pass it on
				if (keyUpDel != null)
					keyUpDel(this, new KeyEventArgs(key));

				// This delegate method is special - it captures the KeyDown/KeyUp and
				// passes a more standard struct describing functionality. In this case
				// we only want the key, so that's all we pass. 
				if (keyPressDel != null)
					keyPressDel(this, new KeyPressEventArgs((char)key));
			}
		}

		// This event gets called when a mouse event is generated
		private void OnMouseEvent(bool leftDown, bool rightDown, bool middleDown,
			bool side1Down, bool side2Down, int wheel, int x, int y)
		{
			// Pass it on :) to any UiScreen regardless of main menu or game environment
			if (mouseMoveDel != null)
				mouseMoveDel(this, new MouseEventArgs(MouseButtons.None, 0, x, y, wheel));

			// If this was a click - pass on as well
			if (leftDown && mouseClickDel != null)
				mouseClickDel(this, new MouseEventArgs(
					MouseButtons.None, 0, x, y, wheel));
		}

		/// <summary>
		/// Used to retrieve our main rendering device
		/// </summary>
		public Microsoft.DirectX.Direct3D.Device RenderingDevice
		{
			get { return sF.Device; }
		}
		
		/// <summary>
		/// Builds the local and remote players, the AI ships and the effects for the current level.
		/// isWorldLoaded is set last so OnFrameMove and the render path never see a half-built
		/// world.
		/// </summary>
		private void LoadWorld(bool isHost)
		{
			// Wait 2 seconds - to give remote client time to catch up
			// after hitting 'join' and retrieve host information.
			Thread.Sleep(2000);
			
			//Skybox
			// A reload releases the previous one first
			if (worldSky != null)
				worldSky.Dispose();
			worldSky = new Skybox(sF.Device);

			// A reload also releases the previous players, and the previous mirror leaves the
			// player list, handing on whether the other machine is connected.
			bool peerConnected = false;
			if (remotePlayer != null)
			{
				peerConnected = remotePlayer.IsPlayerConnected;
				playerList.Remove(remotePlayer);
				localPlayer.Dispose();
				remotePlayer.Dispose();
			}

			// The host and the guest swap models and start spots, so each machine's local ship
			// matches the other machine's remote mirror: the host is at (500,0,500) and the guest
			// at (-200,0,-500).
			if (isHost)
			{
				// Setup a player object
				localPlayer = new Player(sF.Device, this, sF.Window, System.Environment.UserName, true, "raider.x", System.Drawing.Color.Cyan);
				localPlayer.Position = new Vector3(500, 0, 500);
				localPlayer.Rotation = (float)Math.PI;

				// capture the fire event
				localPlayer.Fired +=new EventHandler(OnPlayerFire);
				
				// And remote - network mirror ;)
				remotePlayer = new Player(sF.Device, this, sF.Window, "Remote", false, "viper4.x", System.Drawing.Color.PaleVioletRed);
				remotePlayer.Position = new Vector3(-200, 0, -500);
				remotePlayer.Rotation = (float)Math.PI;

				// remote will be updated in UDP pipeline
				playerList.Add(remotePlayer);

			}
			else
			{
				// in this case, we're the guest - switch up the variables
				remotePlayer = new Player(sF.Device, this, sF.Window, "Remote", false, "raider.x", System.Drawing.Color.Cyan);
				remotePlayer.Position =  new Vector3(500, 0, 500);
				remotePlayer.Rotation = (float)Math.PI;

				// remote will be updated in UDP pipeline
				playerList.Add(remotePlayer);

				// Setup a player object
				localPlayer = new Player(sF.Device, this, sF.Window, System.Environment.UserName, true, "viper4.x", System.Drawing.Color.PaleVioletRed);
				localPlayer.Position = new Vector3(-200, 0, -500);
				localPlayer.Rotation = (float)Math.PI;
				// Wire event
				localPlayer.Fired +=new EventHandler(OnPlayerFire);
			}
			remotePlayer.IsPlayerConnected = peerConnected;

			// more AI players on the higher levels
			switch (CurrentLevel)
			{
				case 1:
					break;
				case 2:
					// NUM_AI_PLAYERS is a field that keeps its value across reloads, so the
					// multipliers compound: starting from 1, level 2 spawns 2 ships and level 3
					// spawns 2 * 4 = 8.
					NUM_AI_PLAYERS *= 2;
					break;
				case 3:
					NUM_AI_PLAYERS *= 4;
					break;
			}
			// AICounter starts equal to the number of ships spawned and drops by one per kill;
			// OnFrameRender treats zero as "level cleared".
			AICounter = NUM_AI_PLAYERS;

			//create AI list of players
			for(int i = 0; i <NUM_AI_PLAYERS; i++)
			{
				AI m_AI = new AI(sF.Device, this, sF.Window, "AI " + i.ToString(), false, "raider.x");
				// Next(-20, 20) returns -20..19, so each coordinate is a multiple of 1000 from
				// -20000 to 19000. Y stays 0, keeping AI ships on the same plane as the players.
				m_AI.Position = new Vector3(random.Next(-20, 20) * 1000.0f , 0.0f , random.Next(-20, 20) * 1000.0f); // get some far random value
				m_AI.Rotation = (float)Math.PI;

				// capture fire event
				m_AI.Fired +=new EventHandler(OnAIFire);

				//add to the AI List
				aiList.Add(m_AI);
			}

			// Setup special effects
			particleEffects = new SpecialEffects(sF.Device);
							
			// Show rest of the world :)
			isWorldLoaded = true;
		}
		/// <summary>
		/// Called once per frame, the call is the entry point for 3d
		/// rendering. This function sets up render states, clears the
		/// viewport, and renders the scene.
		/// </summary>
		public void OnFrameMove(Device device, double appTime, float elapsedTime)
		{
			// Reset the stats
			numberVerts = 0;
			numberFaces = 0;

			// Only update the world if needed
			if (isWorldLoaded)
			{
				//Update player and particle effects
				if (particleEffects != null)
					particleEffects.Update(elapsedTime);

				// These objects will send out any objects they create
				// events which we'll respond to (Tank Fired)
				
				localPlayer.Update(elapsedTime);

				// Remote players are skipped until the network marks them connected, so a mirror
				// with no peer never moves.
				foreach(Player p in playerList)
					if (p.IsPlayerConnected)
						p.Update(elapsedTime);
				foreach(AI m_AI in aiList)
				{
					// Patrolling ships scan only for the local player. Once a ship locks on, it
					// switches to ATTACK and intercepts from then on, because nothing here returns
					// it to PATROL.
					if(m_AI.CurrentState == AI.AI_STATE.PATROL)
					{
						if(m_AI.ScanForTarget(localPlayer))
						{
							m_AI.SetTarget(localPlayer);
							m_AI.CurrentState = AI.AI_STATE.ATTACK;
						}
					}
					else
					{
						if(m_AI.Intercept(elapsedTime))
						{
						}	

					}

					m_AI.Update(elapsedTime);
					
				}
				
				
			}

			// Update all bullets in the scene. Simply removing
			// them from the parent array lets the garbage collector
			// free all associated resources.
            lock (allBullets)
            {
	            // Iterates backwards because bullets are removed from the list inside the loop;
	            // going forward would skip the element after each removal.
	            for (int i = allBullets.Count - 1; i >= 0; i--)
	            {
					// skip is a shared field and must be reset for every bullet, or one hit would
					// also skip the next bullet.
					skip = false;
					// first checks that the below things are done for each frame.... just for bullets
		            if (allBullets[i].IsAlive)
		            {
			            // Did we hit the local player ?
			            if (allBullets[i].HitTest(localPlayer))
			            {
			            }

			            // Did we hit any of the other players?
			            foreach(Player p in playerList)
				            if (p.IsPlayerConnected)
				            {
					            if (allBullets[i].HitTest(p))
					            {
						            // Hit, Remove bullet, but not the explosion effect, take away armor from player
						            sounds.Explosion();
						            p.Armor -= allBullets[i].Damage;
						            allBullets.Remove(allBullets[i]);

						            // Skip updating this removed bullet
						            skip = true;
						            // Leave the player loop at once: the bullet at index i is
						            // gone, and testing it again would read a different bullet or
						            // run past the end.
						            break;
					            }
						
				            }
							
						// skip if the bullet hit a player
						if (skip)
							continue;
						// AI ship nearby?
						foreach(AI p in aiList)
						{
							if (allBullets[i].HitTest(p))
							{
								// Hit, Remove bullet, but not the explosion effect, take away armor from player
								sounds.Explosion();
								p.Armor -= allBullets[i].Damage;


								// get the AI ship destroyed
								if(p.Armor <=0)
								{
									aiList.Remove(p);
									AICounter--;
								}

								// The bullet is removed after the armour check so Damage is read
								// while the bullet is still at index i.
								allBullets.Remove(allBullets[i]);
								// Skip updating this removed bullet
								skip = true;
								break;
							}

						}

						// skip over bullet launching  - if the bullet hits the ship, it be destroyed to
						if (skip)
							continue;
						// No hit, update path
						allBullets[i].Update(elapsedTime);
					}
		            else
			            allBullets.Remove(allBullets[i]);
	            }
            }
			//AI Bullets
			lock(AIbullets)
			{
				// Same backwards removal pattern as the player bullets: AI shots hit only players,
				// never other AI ships.
				for(int i = AIbullets.Count-1; i >=0; i--)
				{
					skip = false;
					if(AIbullets[i].IsAlive)
					{
						//does AI shot the local player?
						if(AIbullets[i].HitTest(localPlayer))
						{
							// Hit, Remove bullet, but not the explosion effect, take away armor from player
							sounds.Explosion();
							localPlayer.Armor -= AIbullets[i].Damage;
							AIbullets.Remove(AIbullets[i]);
									
							// Skip updating this removed bullet
							skip = true;
							// Hitting the local player ends this bullet's work right away, so the
							// remote players are not tested against a removed index.
							continue;
						}
						
						//did AI shot one of the remote players?
						foreach(Player p in playerList)
						if (p.IsPlayerConnected)
						{
							if (AIbullets[i].HitTest(p))
							{
								// Hit, Remove bullet, but not the explosion effect, take away armor from player
								sounds.Explosion();
								p.Armor -= AIbullets[i].Damage;
								AIbullets.Remove(AIbullets[i]);

								// Skip updating this removed bullet
								skip = true;
								break;
							}
						
						}
						
						// proceed furhter if nothing shot
						if (skip)
							continue;
						// No hit, update path
						AIbullets[i].Update(elapsedTime);
					}
					else
						AIbullets.Remove(AIbullets[i]);
				}
			}
		}

		// Called to render the contents of the 3D scene.
		private void RenderGameScene(Device device)
		{
			//Render sky
			if (sky == true)
				worldSky.Draw(this, device);

			// Track the local player in the scene
			sceneCamera.Track(localPlayer);

			localPlayer.Draw(this, sceneCamera);
			localPlayer.DrawPlayerName(this);

			// The remote mirror is drawn only after the network has reported the peer as joined.
			if (remotePlayer.IsPlayerConnected)
			{
				remotePlayer.Draw(this, sceneCamera);
				remotePlayer.DrawPlayerName(this);
			}

			//draw AI
			foreach(AI m_AI in aiList)
			{
				m_AI.Draw(this, sceneCamera);
				m_AI.DrawPlayerName(this);
			}

			// Render all bullets in the scene
			lock (allBullets)
			{
				// The shared bullet render states are set once around the whole batch, not per
				// bullet, and are restored before the effects draw.
				Bullet.SetBulletRenderStates(this);
				foreach(Bullet b in allBullets)
					b.Draw(this, sceneCamera);
				Bullet.EndBulletRenderStates(this);
			}

			// Render all AI bullets in the scene
			lock (AIbullets)
			{
				AIBullet.SetBulletRenderStates(this);
				foreach(AIBullet b in AIbullets)
					b.Draw(this, sceneCamera);
				AIBullet.EndBulletRenderStates(this);
			}

			// Render special effects
			particleEffects.Draw(this);
		}

		/// <summary>
		/// This is the entry point for rendering. Your job is to set up
		/// a scene and draw 3D polygons. You're handed the time since the
		/// last call as a paramater. The 2D image is in the back buffer
		/// when this call exits. Present is called automatically afterwards.
		/// </summary>
		public void OnFrameRender(Device device, double appTime, float elapsedTime)
		{
			bool sceneBegin = false;
			bool restartLevel = false;

			// Clear the back buffer
			device.Clear(ClearFlags.ZBuffer | ClearFlags.Target, 0, 1.0f, 0);
			// The try/finally makes sure EndScene pairs with a successful BeginScene even if
			// drawing throws; if BeginScene itself throws, sceneBegin stays false and EndScene is
			// skipped.
			try
			{
				// Try to begin the scene
				device.BeginScene();
				sceneBegin = true;

				// Render either the main menu screen or our game scene.
				if (isMainMenuShowing)
				{
					// Render the main UI screen
					mainScreen.Draw(this);
				}
				else if(CurrentLevel == 4)
				{
					// Level 4 is unreachable while the level cap below stays at 3. The sleep only
					// keeps the loop from spinning.
					Thread.Sleep(300);
				}
				else if(!isWorldLoaded)
				{
					//delayed load for the world
					LoadWorld(amHosting);
				}
				else if (AICounter > 0)
				{
					// Set a default material
					device.Material = WhiteMaterial;

					// Render the scene
					RenderGameScene(device);

					// Player print out the position
					debugFont.DrawText(null, string.Format("\r\nPosition: {0}\r\nDirection: {1}",
						localPlayer.Position, localPlayer.Direction), new System.Drawing.Rectangle(2, 60, 0, 0),
						DrawTextFormat.NoClip, System.Drawing.Color.White.ToArgb());
				}
				else if(AICounter == 0)
				{
					
					// Levels 1 and 2 advance. Clearing level 3 shows the win text and stays there,
					// because AICounter stays 0 and CurrentLevel is not raised.
					if (CurrentLevel < 3)
					{ 
						debugFont.DrawText(null, string.Format("ALL ENEMIES DEFEATED"), 
							new System.Drawing.Rectangle(250, 200, 0, 0),
							DrawTextFormat.NoClip, System.Drawing.Color.White.ToArgb());
						debugFont.DrawText(null, string.Format("Loading next level "), 
							new System.Drawing.Rectangle(250, 250, 0, 0),
							DrawTextFormat.NoClip, System.Drawing.Color.White.ToArgb());

						// CurrentLevel changes here so that the next LoadWorld picks up the larger
						// wave count.
						CurrentLevel++;
						restartLevel = true;

						Debug.WriteLine("Rendering the dead stuff screen");
						
					}
					else
					{
						debugFont.DrawText(null, string.Format("YOU HAVE WON THE GAME!!!"), 
							new System.Drawing.Rectangle(250, 200, 0, 0),
							DrawTextFormat.NoClip, System.Drawing.Color.White.ToArgb());
						debugFont.DrawText(null, string.Format("Press Escape to Exit"), 
							new System.Drawing.Rectangle(250, 250, 0, 0),
							DrawTextFormat.NoClip, System.Drawing.Color.White.ToArgb());
					}
				}
				// Render Debug Font Stats
				debugFont.DrawText(null, sF.FrameStats, new System.Drawing.Rectangle(2, 0, 0, 0),
					DrawTextFormat.NoClip, System.Drawing.Color.Yellow.ToArgb());
				debugFont.DrawText(null, sF.DeviceStats, new System.Drawing.Rectangle(2, 15, 0, 0),
					DrawTextFormat.NoClip, System.Drawing.Color.Yellow.ToArgb());

				// Output the number of faces and vertices being rendered
				debugFont.DrawText(null, string.Format("\r\nNumber Of Vertices Rendered: {0}"
					+ "\r\nNumber of Faces Rendered: {1}",
					numberVerts, numberFaces), new System.Drawing.Rectangle(2, 30, 0, 0),
					DrawTextFormat.NoClip, System.Drawing.Color.White.ToArgb());
			}
			finally
			{
				// End the scene
				if (sceneBegin)
					device.EndScene();

			}

			// Clearing isWorldLoaded after EndScene makes the next frame call LoadWorld. The
			// cleared text is therefore drawn for this one frame only.
			if (restartLevel)
			{
				isWorldLoaded = false;
			}
		}

		// This callback lets us intercept DestroyWindow/Quit too quickly for the engine
		// to catch with anything besides a message. This lets us stop worrying about
		// window close in a much more multi-thread safe way.
		private IntPtr OnWndProc(IntPtr hWnd, NativeMethods.WindowMessage msg,
			IntPtr wParam, IntPtr lParam, ref bool noFurtherProcessing)
		{
			// While canClose is false, WM_CLOSE is swallowed by returning true with
			// noFurtherProcessing set. OnMainQuit sets canClose before closing so its own request
			// goes through.
			if (msg == NativeMethods.WindowMessage.Close &&
				!canClose)
			{
				noFurtherProcessing = true;
				return Framework.TrueIntPtr;
			}

			return IntPtr.Zero;
		}

		// This method sets the world transformation matrix. To make the scene render
		// from an egocentric perspective we use the negated camera transformation
		// matrix
		public void SetWorldTransform(Matrix worldTransform)
		{
			// Combine with our view matrix
			sF.Device.Transform.World = worldTransform * sceneCamera.ViewMatrix;
		}
		#endregion

		private void OnDestroyDevice(object sender, EventArgs e)
		{
			//Final cleanup

			try
			{
				debugFont.Dispose();
				
				// The font is disposed first and everything sits inside one try, so if an earlier
				// step throws, the later releases are skipped and only the log entry is written.
				TexturePool.ReleaseAllTextures();

				// free the sky box
				if(worldSky != null)
					worldSky.Dispose();
					
			}
			catch
			{
				Debugger.Log(0, GameName, "Error during cleanup.");
			}
		}

		/// <summary>
		/// This is our main application entry point
		/// </summary>
		static int Main()
		{
			// Create our framework
			using (Framework f = new Framework())
			{
				GameEngine gE = new GameEngine(f);

				// Wire our device events up. We perform standard device tasks (clearing,
				// presenting, and some render states). Then we call events back with policy
				// based questions. This lets the Framework handle most typical cases.
				f.Disposing += new EventHandler(gE.OnDestroyDevice);
				f.DeviceLost += new EventHandler(gE.OnLostDevice);
				f.DeviceCreated += new DeviceEventHandler(gE.OnCreateDevice);
				f.DeviceReset += new DeviceEventHandler(gE.OnResetDevice);

				// Indicate we want keyboard input
				f.SetKeyboardCallback(new KeyboardCallback(gE.OnKeyEvent));
					// Indicate we want mouse input
				f.IsNotifiedOnMouseMove = true;
				f.SetMouseCallback(new MouseCallback(gE.OnMouseEvent));

				// Wire up our callbacks - this facilitates the IDeviceCreation and 
				// IFramework notifications
				f.SetCallbackInterface(gE);
				f.SetWndProcCallback(new WndProcCallback(gE.OnWndProc));

                try
                {
                    // NOTE: we at least have a title bar so the user doesn't just 'assume'
                    // that the app is hung.
                    f.SetCursorSettings(true, true);
                    f.Initialize(false, false, true);
                    f.CreateWindow("Demo Game Engine");
                    // The window is 640x480; the MainUiScreen size comes from this back buffer in
                    // OnCreateDevice.
                    f.CreateDevice(0, true, 640, 480, gE);

                    // Create the sound object and pass it out to everyone else
                    gE.sounds = new SoundEngine(f.Window);

                    // Enter the message pump
                    f.MainLoop();
                }
                catch (Exception ex)
                {
                    f.DisplayErrorMessage(ex);
                    // An exception never returns 0, so callers always see the startup as failed.
                    return (f.ExitCode == 0) ? 1 : f.ExitCode;
                }
                return f.ExitCode;
			}
		}

		#region Game Event Handlers

		// This event gets called when a player's tank decides to fire.
		// We create bullet objects in the allBullets list
		private void OnPlayerFire(object sender, EventArgs e)
		{
			Player p = sender as Player;
			Vector3 bulletStart, bulletVelocity;

			// add bullet to allBullets list, will use this to check
			// if the AI is shot
			lock (allBullets)
			{
				// The lock keeps FireRound's append from racing with the removal loop in
				// OnFrameMove and the draw loop.
				p.FireRound(sF.Device, allBullets);
			}
			
			// Create some nice effects
			if (particleEffects != null)
			{
				p.GetBulletStartLocation(out bulletStart, out bulletVelocity);
				particleEffects.AddFiringEffect(50, bulletStart, bulletVelocity);
			}
		}

		// This event gets called when the AI ship decides to fire
		private void OnAIFire(object sender, EventArgs e)
		{
			AI m_AI = sender as AI;
			Vector3 bulletStart, bulletVelocity;

			// add bullet to AIBullets list
			// this will be used to check whether the local player or remote player is shot by the AI ship
			lock (AIbullets)
			{
				m_AI.FireRound(sF.Device, AIbullets);
				Debug.WriteLine("AI round is fired");
			}
			
			// Create some nice effects
			if (particleEffects != null)
			{
				m_AI.GetBulletStartLocation(out bulletStart, out bulletVelocity);
				particleEffects.AddFiringEffect(50, bulletStart, bulletVelocity);
			}
		}

		// This event gets called when the player leaves the game
		private void OnRemoveRemotePlayer(object sender, PlayerDestroyedEventArgs e)
		{
			// remotePlayer is null until LoadWorld runs, so these network callbacks rely on the
			// world being loaded before any peer event arrives.
			lock (remotePlayer)
			{
				// Mark not connected
				remotePlayer.IsPlayerConnected = false;
			}
		}

		// This event gets called when the player joins the game
		private void OnCreateRemotePlayer(object sender, PlayerCreatedEventArgs e)
		{
			lock (remotePlayer)
			{
				// Mark as connected
				remotePlayer.IsPlayerConnected = true;
			}
		}

		// Host a new game
		private void OnHostGame(object sender, EventArgs e)
		{
			// Render3DEnvironment is called before LoadWorld, so the device is live for the meshes
			// and textures LoadWorld creates.
			sF.Render3DEnvironment();
			
			amHosting = true;
			// Loading here sets isWorldLoaded, so the delayed LoadWorld path in OnFrameRender is
			// skipped for the first level. amHosting is set first so later level reloads keep the
			// host role.
			LoadWorld(true); // First the host will load the world

			
			// Create the session on the networking thread
			network.Host();
			
			// Hide the main menu
			isMainMenuShowing = false;
		}

		// Join a game
		private void OnJoinGame(object sender, EventArgs e)
		{
			MainUiScreen mUI = sender as MainUiScreen;

			sF.Render3DEnvironment();
			// amHosting stays false on the guest, so reloads at later levels rebuild the guest
			// layout.
			LoadWorld(false); // Then the client will load their world (doens't matter which is loaded first)

			// Join the session on the networking thread on the machine named
			// in this text field.
			network.Join(mUI.HostName);

			// Hide the main menu
			isMainMenuShowing = false;
		}

		// Exit
		private void OnMainQuit(object sender, EventArgs e)
		{
			canClose = true;	// permit the close
			sF.CloseWindow();
		}
		
		#endregion
	}
}
