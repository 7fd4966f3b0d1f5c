/*
 * Runs a two-player DirectX space shooter: it plugs into the sample Framework as frame and device
 * callback, builds the world, advances and draws it each frame, and walks through menu, play,
 * level-end, death and win screens. Main wires the device, input and window handlers before the
 * device exists, so OnCreateDevice and OnResetDevice run during CreateDevice. OnFrameMove updates
 * ships, AI targeting and both bullet lists. OnFrameRender picks one screen per frame from the
 * shared flags. LoadWorld rebuilds players and AI each level. Bullet lists are locked wherever
 * fire handlers, update or drawing touch them.
 */
using System;
using System.IO;  // Stream
using System.Windows.Forms; // Control
using System.Threading;
using System.Drawing; // Color structure / Font
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectPlay;

using Microsoft.Samples.DirectX.UtilityToolkit;

namespace Demo
{
    public class GameEngine: IFrameworkCallback, IDeviceCreation
    {
        /// <summary>
        /// Owns the device and window; every device access in this class goes through it.
        /// </summary>
        Framework sF = null;

        public const String GameName = "Space Game";

        // Media folder
        public static readonly String MediaPath = @"Media";
        /// <summary>
        /// Assigned to the device before the scene is drawn so lit models have a material.
        /// </summary>
        public static Microsoft.DirectX.Direct3D.Material WhiteMaterial;

        // Direction of the 'up' side of the map
        public static readonly Vector3 UpDirection = new Vector3(0.0f, 1.0f, 0.0f);

        // Event handler stuff
        public event KeyEventHandler KeyDown;
        /// <summary>
        /// Raised on key release, together with KeyPress.
        /// </summary>
        public event KeyEventHandler KeyUp;
        /// <summary>
        /// Raised on key release with the key code cast straight to a char.
        /// </summary>
        public event KeyPressEventHandler KeyPress;
        /// <summary>
        /// Raised on every mouse callback, moved or not.
        /// </summary>
        public event MouseEventHandler MouseMove;
        /// <summary>
        /// Raised on each mouse callback while the left button is held, so a held button repeats
        /// it.
        /// </summary>
        public event MouseEventHandler MouseClick;


        // Game scene...
        public int NUM_AI_PLAYERS = 1; // also, numer of total enemies in the game
        /// <summary>
        /// One generator for the whole game, used to scatter AI spawn positions.
        /// </summary>
        private System.Random random = new System.Random();
        /// <summary>
        /// While true, OnFrameRender draws only the main menu; host or join clears it.
        /// </summary>
        private bool isMainMenuShowing = true;
        /// <summary>
        /// Created in OnCreateDevice, so it is null until the device exists.
        /// </summary>
        private MainUiScreen mainScreen = null;
        /// <summary>
        /// Set to the AI count at each load and lowered per destroyed AI; zero is what ends a level
        /// in OnFrameRender.
        /// </summary>
        private int AICounter = 0; // for level increase logic
        /// <summary>
        /// Scales NUM_AI_PLAYERS in LoadWorld and picks the end screen in OnFrameRender.
        /// </summary>
        private int CurrentLevel = 1; // keeping track of levels
        /// <summary>
        /// Set when AI fire takes the local armor to zero; it stops AI bullet hits on the local
        /// ship.
        /// </summary>
        private bool amDead = false; // for local datastructres to render death screen rather than the player
        private bool doneLost = false; // the death screen is shown: the next frame closes the window
        /// <summary>
        /// Created in the constructor so its join and leave events are hooked before any game is
        /// hosted or joined.
        /// </summary>
        private NetworkEngine network = null;
        private float networkTime = 0f;
        private float minNetworkTime = 0.01f;

        // Scene rendering
        private Camera sceneCamera = new Camera();

        // Players
        private Player localPlayer = null;
        /// <summary>
        /// Mirror of the other machine's ship; its IsPlayerConnected flag gates its update, hits
        /// and drawing.
        /// </summary>
        private Player remotePlayer = null;
        /// <summary>
        /// Holds the remote mirror only; the local ship is handled apart from this list.
        /// </summary>
        private Players playerList = new Players();

        // Sounds
        private SoundEngine sounds = null;

        // sky
        private Skybox worldSky = null;
        /// <summary>
        /// Flipped by F6; RenderGameScene skips the skybox when false.
        /// </summary>
        private bool sky = true; // don't really need this info but for testing 
       
        // ai
        private AIShips aiList = new AIShips();
        /// <summary>
        /// Local player shots, shared by the fire handler, OnFrameMove and RenderGameScene under a
        /// lock on this list.
        /// </summary>
        private Bullets allBullets = new Bullets();
        /// <summary>
        /// AI shots, kept apart from player shots so AI rounds can hit the local ship but never AI
        /// ships.
        /// </summary>
        private AIBullets AIbullets = new AIBullets();

        // World/audio settings
        private bool isWorldLoaded = false;
        /// <summary>
        /// Remembered so a reload started from OnFrameRender rebuilds the same side as the first
        /// load.
        /// </summary>
        private bool amHosting = false;
        private SpecialEffects particleEffects = null;


        // Misc settings
        private bool canClose = true;
        /// <summary>
        /// Shared by both bullet passes; reset per bullet and set after a hit removes that bullet.
        /// </summary>
        private bool skip = false;
        /// <summary>
        /// Replaced by a 22-point font on the death and level-end screens, and kept at that size
        /// after.
        /// </summary>
        Microsoft.DirectX.Direct3D.Font myFont = null; // font for getting the user info
        Microsoft.DirectX.Direct3D.Font debugFont = null; // font for getting the user info
        /// <summary>
        /// Takes the framework before any device exists; device resources are built later in
        /// OnCreateDevice.
        /// </summary>
        public GameEngine( Framework f )
        {
            sF = f;
            network = new NetworkEngine();
            // Both handlers only flip the connected flag on the remote mirror built by LoadWorld.
            network.DestroyedPlayer += new PlayerDestroyedEventHandler( OnRemoveRemotePlayer );
            network.NewPlayer += new PlayerCreatedEventHandler( OnCreateRemotePlayer );

        }

        #region IFrameworkCallback
        /// <summary>
        /// Rejects a device that cannot blend after the pixel shader on textures in the back-buffer
        /// format, or that has no lights at all; OnResetDevice drives light 0.
        /// </summary>
        public bool IsDeviceAcceptable(Microsoft.DirectX.Direct3D.Caps caps, Microsoft.DirectX.Direct3D.Format adapterFormat, Microsoft.DirectX.Direct3D.Format backBufferFormat, bool windowed)
        {
            if (!Microsoft.DirectX.Direct3D.Manager.CheckDeviceFormat(caps.AdapterOrdinal, 
                caps.DeviceType, adapterFormat, Microsoft.DirectX.Direct3D.Usage.QueryPostPixelShaderBlending, 
                Microsoft.DirectX.Direct3D.ResourceType.Textures,backBufferFormat))
                return false;
            if (caps.MaxActiveLights == 0)
                return false;

            // Return ok to run app...
            return true;

        }
        
        /// <summary>
        /// A pure device is asked for only when hardware vertex processing is already chosen, since
        /// it is added to those flags.
        /// </summary>
        public void ModifyDeviceSettings(DeviceSettings settings, Caps caps)
        {
            // If available, we'll provide a pure device...
            if (caps.DeviceCaps.SupportsPureDevice && ( (settings.BehaviorFlags &
                Microsoft.DirectX.Direct3D.CreateFlags.HardwareVertexProcessing) != 0))
                    settings.BehaviorFlags |= Microsoft.DirectX.Direct3D.CreateFlags.PureDevice;

        }
    #endregion

        #region Event handlers
        /// <summary>
        /// Runs once per created device: builds both fonts and the main menu sized to the back
        /// buffer.
        /// </summary>
        private void OnCreateDevice( object sender, DeviceEventArgs e )
        {
            SurfaceDescription bbdesc = e.BackBufferDescription;
             
            // Create the debug font
            debugFont = new Microsoft.DirectX.Direct3D.Font(e.Device, 
                             new System.Drawing.Font("Arial", 12));

            myFont = new Microsoft.DirectX.Direct3D.Font(e.Device, 
                new System.Drawing.Font("Arial", 12)); // setup font that is global to use

            // Passing this lets the menu draw through the engine's device and fonts.
            mainScreen = new MainUiScreen(e.Device, bbdesc.Width, bbdesc.Height, this);
            // Host and join switch the game out of the menu; Quit closes the window.
            mainScreen.HostGame += new EventHandler(this.OnHostGame);
            mainScreen.JoinGame += new EventHandler(this.OnJoinGame);
            mainScreen.Quit += new EventHandler(this.OnMainQuit);
        }

        /// <summary>
        /// Runs after every device reset, since reset drops projection, lights, render and sampler
        /// states.
        /// </summary>
        private void OnResetDevice( object sender, DeviceEventArgs e )
        {
            SurfaceDescription bbdesc = e.BackBufferDescription;

            // Setup our camera...
            sceneCamera.SetProjParameters( (float)(Math.PI/3), ((float)bbdesc.Width / bbdesc.Height), 1f, 200000f );
            // A 60-degree field with the back-buffer aspect, near 1 and far 200000; a 640x480
            // buffer gives 1.333. The device view stays identity because SetWorldTransform folds
            // the camera view into each world matrix.
            e.Device.Transform.Projection = sceneCamera.ProjectionMatrix;

            // Setup default render states...
        
            // Since we're doing our own view transform...
            e.Device.Transform.View = Microsoft.DirectX.Matrix.Identity;

            // Turn on normalized normals...
            e.Device.RenderState.NormalizeNormals = true;

            // Setup our lights
            e.Device.Lights[0].Type = Microsoft.DirectX.Direct3D.LightType.Directional;
            // One white directional light pointing straight down the Y axis, matching UpDirection.
            e.Device.Lights[0].DiffuseColor = new Microsoft.DirectX.Direct3D.ColorValue( 1.0f, 1.0f, 1.0f, 1.0f );
            e.Device.Lights[0].Direction    = new Vector3( 0f, -2f, 0f );
            e.Device.Lights[0].Enabled      = true;


            // Reset the fonts
            debugFont.OnResetDevice();
            // Fonts must be told of the reset to rebuild what OnLostDevice released.
            myFont.OnResetDevice();
            
            // Set Texture filters
            Microsoft.DirectX.Direct3D.Caps caps = sF.DeviceCaps;
            // Each filter takes the best mode the card reports, anisotropic then linear; with
            // neither, the device default stays.
            if( caps.TextureFilterCaps.SupportsMagnifyAnisotropic )
                e.Device.SamplerState[0].MagFilter = TextureFilter.Anisotropic;
            else if( caps.TextureFilterCaps.SupportsMagnifyLinear )
                e.Device.SamplerState[0].MagFilter = TextureFilter.Linear;

            if( caps.TextureFilterCaps.SupportsMinifyAnisotropic )
                e.Device.SamplerState[0].MinFilter = TextureFilter.Anisotropic;
            else if( caps.TextureFilterCaps.SupportsMinifyLinear )
                e.Device.SamplerState[0].MinFilter = TextureFilter.Linear;

            if( caps.TextureFilterCaps.SupportsMipMapLinear )
                e.Device.SamplerState[0].MipFilter = TextureFilter.Linear;
          
        }

        /// <summary>
        /// Lost can arrive before the fonts exist or after OnDestroyDevice, hence the null and
        /// disposed checks.
        /// </summary>
        private void OnLostDevice( object sender, EventArgs e)
        {
            if( debugFont != null && debugFont.Disposed == false)
                debugFont.OnLostDevice();
            if( myFont != null && myFont.Disposed == false)
                myFont.OnLostDevice();
        }

        // Keyboard 
        private void OnKeyEvent( System.Windows.Forms.Keys key, bool keyDown, bool altDown )
        {
            // KeyDown is raised before the built-in keys, so listeners see Escape and X as well.
            if( keyDown )
            {
                // Fire the key down event
                if( KeyDown != null )
                    KeyDown( this, new KeyEventArgs( key ) );
                
                // Escape & X = exit
                if( (key == Keys.Escape) || (key == Keys.X) )
                    OnMainQuit( this, EventArgs.Empty );
                else if( key == Keys.F1 )
                    sF.Device.RenderState.FillMode = FillMode.WireFrame;
                else if( key == Keys.F2 )
                    sF.Device.RenderState.FillMode = FillMode.Point;
                else if( key == Keys.F3 )
                     sF.Device.RenderState.FillMode = FillMode.Solid;
                else if( key == Keys.F4 )
                {
                    // F4 and F5 switch fixed-function lighting for the whole device, not one
                    // model.
                    sF.Device.RenderState.Lighting = false;
                    System.Diagnostics.Debug.WriteLine("lights off");
                }
                else if( key == Keys.F5 )
                {
                    sF.Device.RenderState.Lighting = true;
                    System.Diagnostics.Debug.WriteLine("lights on");
                }
                 else if( key == Keys.F6 )
                {
                    // F6 flips the skybox flag read by RenderGameScene.
                    if(sky)
                        sky = false;
                    else 
                        sky = true;
            
                }
            }
            else
            {
                // Fire the key up event
                if( KeyUp != null )
                    KeyUp( this, new KeyEventArgs( key ) );
                
                // KeyPress fires on release here, with the Keys value cast straight to a char.
                if( KeyPress != null )
                    KeyPress( this, new KeyPressEventArgs( (char)key ) );
                    
            }
        }

        /// <summary>
        /// Called for every mouse change, movement included, since Main turns on move notification.
        /// </summary>
        private void OnMouseEvent( bool leftDown, bool rightDown, bool middleDown, 
            bool side1Down, bool side2Down, int wheel, int x, int y )
        {
            // Button state is dropped: listeners get None and only the position and wheel.
            if( MouseMove != null )
                MouseMove( this, new MouseEventArgs( MouseButtons.None, 0, x, y, wheel ) );

            if( leftDown && MouseClick != null )
                MouseClick( this, new MouseEventArgs( MouseButtons.None, 0, x, y, wheel ) );
        }
        #endregion

        /// <summary>
        /// Exposes the framework's current device to models and screens that draw through this
        /// engine.
        /// </summary>
        public Microsoft.DirectX.Direct3D.Device RenderingDevice
        {
            get { return sF.Device;  }
        }


        /// <summary>
        /// Builds one level: skybox, both ships, the AI wave and particle effects, then marks the
        /// world loaded. It runs on first host or join, and again from OnFrameRender after each
        /// cleared level.
        /// </summary>
        private void LoadWorld( bool isHost )
        {
            // The calling thread pauses two seconds before building anything.
            System.Threading.Thread.Sleep(2000);
            // A reload releases the previous sky and players; the previous mirror leaves the
            // player list and hands on whether the other machine is connected.
            if (worldSky != null)
                worldSky.Dispose();
            worldSky = new Skybox(sF.Device);
            bool peerConnected = false;
            if (remotePlayer != null)
            {
                // The flag is read before the old mirror goes, so it can be copied to the new one
                // below.
                peerConnected = remotePlayer.IsPlayerConnected;
                playerList.Remove(remotePlayer);
                // Only reached on a reload, once a previous load has built both ships.
                localPlayer.Dispose();
                remotePlayer.Dispose();
            }

            // Host and joiner mirror each other: the host's own ship (raider.x at 500,0,500) is
            // the joiner's remote, and the joiner's own ship (viper4.x at -200,0,-500) is the
            // host's remote, so both screens place the same ships alike.
            if( isHost ){
                localPlayer = new Player(sF.Device, this, sF.Window,
                    Environment.UserName, true, "raider.x", Color.DarkSlateBlue);
                localPlayer.Position = new Vector3(500.0f, 0.0f, 500.0f );
                localPlayer.Rotation = (float)Math.PI;
                // Only the local ship feeds OnPlayerFire; the remote mirror never adds bullets
                // here.
                localPlayer.Fired +=new EventHandler(OnPlayerFire);

                remotePlayer = new Player(sF.Device, this, sF.Window,
                    "Remote", false, "viper4.x", Color.PaleVioletRed);
                remotePlayer.Position = new Vector3(-200.0f, 0.0f, -500.0f );
                remotePlayer.Rotation = (float)Math.PI;
                playerList.Add(remotePlayer);
            } else{
                remotePlayer = new Player(sF.Device, this, sF.Window,
                    "Remote", false, "raider.x", Color.Cyan);
                remotePlayer.Position = new Vector3(500.0f, 0.0f, 500.0f );
                remotePlayer.Rotation = (float)Math.PI;
                playerList.Add(remotePlayer);

                localPlayer = new Player(sF.Device, this, sF.Window,
                    Environment.UserName, true, "viper4.x", Color.PaleVioletRed);
                localPlayer.Position = new Vector3(-200.0f, 0.0f, -500.0f );
                localPlayer.Rotation = (float)Math.PI;
                localPlayer.Fired +=new EventHandler(OnPlayerFire);
            }
            // Restores the connection state saved above, or false on a first load.
            remotePlayer.IsPlayerConnected = peerConnected;

            
            // The count is multiplied in place and never reset, so the factors stack: level 1 has
            // 1 AI, level 2 has 1x2 = 2, level 3 has 2x4 = 8.
            switch (CurrentLevel)
            {
                case 1:
                    break;
                case 2:
                    NUM_AI_PLAYERS *= 2;
                    break;
                case 3:
                    NUM_AI_PLAYERS *= 4;
                    break;
            }
            // The level ends in OnFrameRender when this drops to zero.
            this.AICounter = NUM_AI_PLAYERS;

            // init the ai ships
            for (int i = 0; i < NUM_AI_PLAYERS; i++)
            {
                AI newAI = new AI(sF.Device, this, 
                    sF.Window, "AI " + i.ToString(), false, "raider.x",
                    Color.PaleVioletRed);

                // Next(-20,20) yields -20 to 19, so ships land on a 1000-unit grid from -20000 to
                // 19000 on X and Z.
                newAI.Position = new Vector3( random.Next(-20,20)*1000.0f, 0.0f, random.Next(-20,20)*1000.0f );
                newAI.Rotation = (float)Math.PI;
                // AI shots go to AIbullets through OnAIFire, never into the player bullet list.
                newAI.Fired +=new EventHandler(OnAIFire);
                this.aiList.Add(newAI);
            }

            particleEffects = new SpecialEffects( sF.Device );
            // Set last, so OnFrameMove and OnFrameRender only treat the world as ready once every
            // part exists.
            isWorldLoaded = true;
        }


        
        #region Standard steps during the main loop
        /// <summary>
        /// Advances one frame: ships and AI only once a world is loaded, then both bullet lists
        /// every frame.
        /// </summary>
        public void OnFrameMove( Microsoft.DirectX.Direct3D.Device device, double appTime, float elapsedTime )
        {
            // The counters restart each frame; OnFrameRender prints them.
            numberVerts = 0;
            numberFaces = 0;
            

            if (isWorldLoaded)
            {
                // update particles
                if (particleEffects != null)
                    particleEffects.Update(elapsedTime);

                // PLAYER USER - input
                localPlayer.Update(elapsedTime);


                // PLAYER REMOTE - input
                foreach (Player player in playerList)
                {
                    // The remote mirror moves only while the network reports the other player
                    // connected.
                    if (player.IsPlayerConnected)
                        player.Update(elapsedTime);
                }


                // AI - Logic/Compuations for state
                /* So, we will first have our Ai searching for the local player,
                 * then for the other players, and chase the one found
                 */

                foreach (AI ai in aiList)
                {
                    // A patrolling AI checks the local ship first and then the list; with no
                    // break, the last list player found wins.
                    if (ai.CurrentState == AI.AI_STATE.PATROL)
                    {
                        // A dead local ship is never picked up, and the list scan is skipped too.
                        if (!localPlayer.Dead)
                        {
                            if (ai.ScanForTarget(localPlayer))
                            {
                                ai.SetTarget(localPlayer);
                                ai.CurrentState = AI.AI_STATE.ATTACK;
                            }
                            else
                            {
                                foreach (Player player in playerList)
                                {
                                    if (ai.ScanForTarget(player))
                                    {
                                        ai.SetTarget(player);
                                        ai.CurrentState = AI.AI_STATE.ATTACK;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any state other than PATROL is treated as having a target; it is cast to
                        // Player, which SetTarget always received here.
                        IMoveableObject target = ai.GetTarget();
                        Player theplayer = (Player)target;
                        if (theplayer.Dead)
                        {
                            // Going back to PATROL lets the next frame's scan choose a new target.
                            ai.CurrentState = AI.AI_STATE.PATROL;
                            break;
                        }
                        if (ai.Intercept(elapsedTime))
                        {
                        }
                    }


                    // Lots of moves/ switch ship states done here
                    ai.Update(elapsedTime);

                }
            } // End world loaded computation/updates

            // update bullets
            lock (allBullets)
            {
                // Walking from the end means removing index i never shifts a bullet still to be
                // visited.
                for (int i = allBullets.Count - 1; i >= 0; i--)
                {
                    skip = false;
                    // update bullet, test if its alive and move it 
                    if (allBullets[i].IsAlive)
                    {


                        if (allBullets[i].HitTest(localPlayer))
                        {
                        }

                        // Player shots damage only connected players in the list.
                        foreach(Player player in playerList){
                            if (player.IsPlayerConnected){

                                if (allBullets[i].HitTest(player))
                                {
                                    sounds.Explosion();
                                    player.Armor -= allBullets[i].Damage;


                                    // The bullet is removed before skip ends the pass, so a spent
                                    // bullet never hits twice.
                                    allBullets.Remove(allBullets[i]);
                                    skip = true;//break outer 'for' loop
                                    break;
                                }
                                if (skip) break;
                            }
                        }
                        // After a hit the whole bullet pass stops for this frame; lower-index
                        // bullets are tested and moved on the next one.
                        if (skip) break;
                        // UPDATE FOR THE AI as player list
                        foreach (AI ai in aiList)
                        {
                            // Player shots damage AI ships; an AI at zero armor or below is
                            // removed and counted off.
                            if (allBullets[i].HitTest(ai))
                            {
                                sounds.Explosion(); // generic because when enemy is hit
                                ai.Armor -= allBullets[i].Damage;

                                // Delete the AI if dead
                                if (ai.Armor <= 0)
                                {
                                    // The break right after this removal means the loop never
                                    // steps on after aiList changes.
                                    aiList.Remove(ai);
                                    // Each kill brings the level end nearer; OnFrameRender checks
                                    // this for zero.
                                    AICounter--;
                                }

                                // Delete the bullet that hit
                                allBullets.Remove(allBullets[i]);
                                skip = true;//break outer 'for' loop
                                break;
                            }
                            if (skip) break;
                        }
                        if (skip) break;

                        
                        // A bullet moves only on a frame it hit nothing.
                        allBullets[i].Update(elapsedTime);
                    }
                    else
                        allBullets.Remove(allBullets[i]);
                }
            }
            
            // AI bullets

            lock (AIbullets)
            {
                // Same backwards walk as the player bullets, for the same reason.
                for (int i = AIbullets.Count - 1; i >= 0; i--)
                {
                    skip = false;
                    if (AIbullets[i].IsAlive)
                    {
                        // Cannot shoot self or a dead player, but can hit remotePlayer

                        // Player being shot
                        if (!amDead)
                        {
                            // The local ship is tested only while alive; a lethal hit sets both
                            // death flags that OnFrameRender and the AI read.
                            if (AIbullets[i].HitTest(localPlayer))
                            {
                                sounds.Explosion();
                                localPlayer.Armor -= AIbullets[i].Damage;
                                if (localPlayer.Armor <= 0)
                                {
                                    // Dead render screen up
                                    amDead = true;
                                    localPlayer.Dead = true;
                                }

                                // Delete the bullet
                                AIbullets.Remove(AIbullets[i]);
                                skip = true;//break outer 'for' loop
                                break;
                            }
                            if (skip) break;
                        }
                        foreach(Player player in playerList){
                            if (player.IsPlayerConnected){

                                // AI shots also damage connected remote mirrors, but never other
                                // AI ships.
                                if (AIbullets[i].HitTest(player))
                                {
                                    sounds.Explosion();
                                    player.Armor -= AIbullets[i].Damage;

                                    // Delete the bullet
                                    AIbullets.Remove(AIbullets[i]);
                                    skip = true;//break outer 'for' loop
                                    break;
                                }
                                if (skip) break;
                            }
                        }
                        if (skip) break;
                        

                        // As with player shots, movement happens only when no hit ended this
                        // bullet.
                        AIbullets[i].Update(elapsedTime);
                    }
                    else
                        AIbullets.Remove(AIbullets[i]);
                }
            }

        }

        /// <summary>
        /// Draws one frame of the world in order: sky, camera, ships, names, bullets, particles.
        /// </summary>
        private void RenderGameScene(Microsoft.DirectX.Direct3D.Device device)
        {
            // The skybox is drawn first so everything after covers it.
            if( sky == true )
                worldSky.Draw(this, device);


            // Setup our camera... Track function
            sceneCamera.Track(localPlayer);
            
          
            // The camera tracks the local ship before anything else draws, so each
            // SetWorldTransform uses this frame's view.
            localPlayer.Draw(this, sceneCamera);
            localPlayer.DrawPlayerName(this);

            // The mirror is drawn only while connected, the same gate used for updates and hits.
            if( remotePlayer.IsPlayerConnected ){
                remotePlayer.Draw( this, sceneCamera);
                remotePlayer.DrawPlayerName(this);
            }

            // Each AI is drawn with its name over it.
            foreach (AI ai in aiList)
            {
                ai.Draw(this, sceneCamera);
                ai.DrawPlayerName(this);
            }
          

            // Draw all the bullets 
            lock (allBullets)
            {
                // Bullet states are set once around the loop instead of per bullet; the lock keeps
                // fire handlers from adding bullets mid-draw.
                Bullet.SetBulletRenderStates(this);
                foreach (Bullet bullet in allBullets )
                    bullet.Draw(this, sceneCamera);

                Bullet.EndBulletRenderStates(this);

            }

            // AI bullet
            lock (AIbullets)
            {
                // AI bullets get their own state setup, kept the same way as player bullets.
                AIBullet.SetBulletRenderStates(this);
                foreach (AIBullet bullet in AIbullets)
                    bullet.Draw(this, sceneCamera);

                AIBullet.EndBulletRenderStates(this);

            }

            // Draw any particle effects
            particleEffects.Draw(this);
        }

        /// <summary>
        /// Chooses one screen per frame from the flags in priority order: menu, closing, death, not
        /// loaded, play, level end. Frame stats are drawn over whichever is picked.
        /// </summary>
        public void OnFrameRender( Microsoft.DirectX.Direct3D.Device device, double appTime, float elapsedTime )
        {
            bool didBeginScene = false;
            // Set only on a level-end frame; the reload waits until the scene has ended.
            bool levelDone = false; // level up render screeen

            // Clear the backbuffers and the zbuffer
            device.Clear( ClearFlags.Target | ClearFlags.ZBuffer, 0, 1.0f, 0 );


            // Render the scene
            try
            {
                // didBeginScene is set only after BeginScene succeeds, so the finally ends only a
                // scene that began.
                device.BeginScene();
                didBeginScene = true;

                // Check to first render UI or 3D render, draw 2D UI at start
                if (isMainMenuShowing)
                {
                    // The menu stays on until host or join clears the flag.
                    mainScreen.Draw(this); //  Draw the main menu again
                }
                else if (doneLost) // quit game
                {
                    // We Lost The Game
                    System.Threading.Thread.Sleep(1000);
                    // Reached on the frame after the death screen, giving it one frame on screen
                    // plus this second's pause.
                    sF.CloseWindow();
                }
                else if (amDead)
                {
                    // The death screen draws once, then sets doneLost so the next frame closes the
                    // window.
                    System.Threading.Thread.Sleep(300);
                    myFont.Dispose();
                    myFont = new Microsoft.DirectX.Direct3D.Font(device,
                        new System.Drawing.Font("Arial", 22));

                    // Death screen -- Escape is quit
                    myFont.DrawText(null, string.Format("YOU ARE DEAD!!!!"),
                        new System.Drawing.Rectangle(640, 360, 0, 0), Microsoft.DirectX.Direct3D.DrawTextFormat.NoClip,
                        System.Drawing.Color.White.ToArgb());
                    myFont.DrawText(null, string.Format("Press Escape to Exit"),
                        new System.Drawing.Rectangle(640, 600, 0, 0), Microsoft.DirectX.Direct3D.DrawTextFormat.NoClip,
                        unchecked((int)0xFF0FFFFF));
                    // Checked ahead of amDead, so the window closes on the following frame.
                    doneLost = true;
                }
                else if( CurrentLevel == 4) // end of game won
                {
                    System.Threading.Thread.Sleep(300);
                }
                else if (!isWorldLoaded) // load game?
                {
                    // A world dropped after a cleared level is rebuilt here, inside the begun
                    // scene, for the remembered side.
                    LoadWorld(amHosting);
                }
                else if (AICounter > 0)  // no need for other states until a level is done or world is loaded
                {
                    
                    // The material is set before any model draws, since lighting needs one.
                    device.Material = WhiteMaterial; // For lights, required to setup from Model class
                    // Render the scene, cleaned up to clearly see layers
                    RenderGameScene(device); // All elements to render to screen in scene

                    // UI for game progress IS PLAYER SPECIFIC
                    myFont.DrawText(null, string.Format("\r\n" +
                        "Remaining Enemies: {0}\r\n" +
                        "Armor: {1}",
                        this.AICounter,localPlayer.Armor),
                        new System.Drawing.Rectangle(0, 0, 0, 0), Microsoft.DirectX.Direct3D.DrawTextFormat.NoClip,
                        System.Drawing.Color.White.ToArgb());

                    // Debug rendering
                    debugFont.DrawText( null, string.Format(
                        "\r\nPosition: {0}\r\n" +
                        "Direction: {1}",
                        localPlayer.Position,localPlayer.Direction),
                        new System.Drawing.Rectangle( 2, 60, 0, 0 ), DrawTextFormat.NoClip,
                        System.Drawing.Color.White.ToArgb() );

                }
                else if( AICounter == 0 ) // AICounter is 0 so end of level logic HERE
                {
                    // Levels 1 and 2 move on; when the third is cleared CurrentLevel stays at 3
                    // and the win text shows each frame.
                    if (CurrentLevel < 3)
                    {
                        myFont.Dispose();
                        myFont = new Microsoft.DirectX.Direct3D.Font(device,
                            new System.Drawing.Font("Arial", 22));
                        myFont.DrawText(null, string.Format("ALL ENEMIES DEFEATED"),
                            new System.Drawing.Rectangle(640, 360, 0, 0), Microsoft.DirectX.Direct3D.DrawTextFormat.NoClip,
                            System.Drawing.Color.Magenta.ToArgb());
                        myFont.DrawText(null, string.Format("Loading next level "),
                            new System.Drawing.Rectangle(640, 600, 0, 0), Microsoft.DirectX.Direct3D.DrawTextFormat.NoClip,
                            unchecked((int)0xFFFFFF0F));

                        // Change level to next, although for the 2 player server idea 
                        // the server would dictate the number of ai from the two
                        CurrentLevel++;
                        levelDone = true;

                        // Debug output only; it has no effect on play.
                        System.Diagnostics.Debug.WriteLine("Rendering the dead stuff screen");
                    }
                    else
                    {
                        // This stays up each frame until Escape or X closes the window.
                        myFont.DrawText(null, string.Format("YOU HAVE WON THE GAME!!!"),
                            new System.Drawing.Rectangle(640, 360, 0, 0), Microsoft.DirectX.Direct3D.DrawTextFormat.NoClip,
                            unchecked((int)0xFFFFFFF0));
                        myFont.DrawText(null, string.Format("Press Escape to Exit"),
                            new System.Drawing.Rectangle(640, 600, 0, 0), Microsoft.DirectX.Direct3D.DrawTextFormat.NoClip,
                            unchecked((int)0xFFF0FFFF));
                    }
                }


                // Render stats and help text... keep 
                debugFont.DrawText( null, sF.FrameStats, new System.Drawing.Rectangle( 2, 0, 0, 0 ), DrawTextFormat.NoClip, System.Drawing.Color.Yellow.ToArgb() );
                // Frame and device stats sit at y 0 and 15, and the vertex and face counts at y
                // 30, on every screen.
                debugFont.DrawText( null, sF.DeviceStats, new System.Drawing.Rectangle( 2, 15, 0, 0 ), DrawTextFormat.NoClip, System.Drawing.Color.Yellow.ToArgb() );
                // Add these elements to the draw frame method
                debugFont.DrawText( null, string.Format("\r\nNumber Of Vertices Rendered: {0}\r\n" +
                    "Number of Faces Rendered: {1}",
                    this.numberVerts, this.numberFaces),
                    new System.Drawing.Rectangle( 2, 30, 0, 0 ), DrawTextFormat.NoClip,
                    System.Drawing.Color.White.ToArgb() );

                
            }
            finally
            {
                // End the scene
                if( didBeginScene )
                    device.EndScene();
            }

            // If level one is done, load next scene. Do it here or else logic will run twice.
            if (levelDone)
            {
                // Clearing the flag after EndScene stops the level-end branch from running twice
                // and lets the next frame call LoadWorld.
                this.isWorldLoaded = false;
                return;
            }
        }

        /// <summary>
        /// Swallows the window Close message while canClose is false; every other message passes
        /// on.
        /// </summary>
        private IntPtr OnWndProc( IntPtr hWnd, Microsoft.Samples.DirectX.UtilityToolkit.NativeMethods.WindowMessage msg, IntPtr wParam, IntPtr lParam, ref bool noFurtherProcessing )
        {
            if( ((msg == Microsoft.Samples.DirectX.UtilityToolkit.NativeMethods.WindowMessage.Close) && (canClose == false) ) )
            {
                noFurtherProcessing = true;
                // Returning TrueIntPtr with noFurtherProcessing set keeps the framework from
                // handling Close itself.
                return Framework.TrueIntPtr;
            }

            // Zero with the flag untouched lets the framework handle the message as usual.
            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Models pass their own world matrix; the camera view is multiplied in here because the
        /// device view stays identity.
        /// </summary>
        public void SetWorldTransform( Microsoft.DirectX.Matrix worldTransform )
        {
            sF.Device.Transform.World = worldTransform * sceneCamera.ViewMatrix;
        }

        // DESTROY
        private void OnDestroyDevice(object sender, EventArgs e)
        {
            // Releases fonts, pooled textures and the skybox when the framework goes away; any
            // failure is logged, not thrown.
            try
            {
                // Debug Font For FPS stats
                debugFont.Dispose();
                myFont.Dispose();

                // Remove textures from the pool that are not used. And memory
                TexturePool.ReleaseAllTextures();

                if (worldSky != null)
                    worldSky.Dispose();
                
            }
            catch
            {
                System.Diagnostics.Debugger.Log(0, GameName, "Error during cleanup." );
            }
        }



        /// <summary>
        /// Entry point: wires every handler into the framework before the device is made, then runs
        /// the loop until the window closes.
        /// </summary>
        static int Main()
        {
            using ( Framework framework = new Framework() )
            {
                GameEngine run = new GameEngine( framework );


                // Make event handlers !
                framework.Disposing += new EventHandler( run.OnDestroyDevice );
                framework.DeviceLost += new EventHandler( run.OnLostDevice );
                framework.DeviceCreated += new DeviceEventHandler( run.OnCreateDevice );
                framework.DeviceReset += new DeviceEventHandler( run.OnResetDevice );
                framework.SetKeyboardCallback(new KeyboardCallback(run.OnKeyEvent));
                framework.IsNotifiedOnMouseMove = true;
                framework.SetMouseCallback(new MouseCallback(run.OnMouseEvent));
                // Passing run makes this engine the frame callback for OnFrameMove and
                // OnFrameRender.
                framework.SetCallbackInterface(run); // this class
                framework.SetWndProcCallback(new WndProcCallback(run.OnWndProc));

                try
                {
                    // Set this flag here for cursor clipping and hiding to work when the fullscreen
                    // default changes from false to true.  This can be called anytime if the
                    // fullscreen default is false.
                    framework.SetCursorSettings( true, true );
                   
                    framework.Initialize( false, false, true );

                    // Settup the Windows and then Directx
                    framework.CreateWindow( "Demo Game Engine" );
                    // Asks for a windowed 640x480 device and passes run so IsDeviceAcceptable and
                    // ModifyDeviceSettings are used; sounds are made after it and before the loop,
                    // as bullet hits call them.
                    framework.CreateDevice(0, true, 640, 480, run);

                    // Sound
                    run.sounds = new SoundEngine(framework.Window);

                    // this is the 'basic rendering loop' part of frame work
                    framework.MainLoop(); // minor loop inside, called after window, device is running
                }
                catch( Exception ex )
                {
                    framework.DisplayErrorMessage( ex );
                    // A failure never reports success: an exit code of 0 is turned into 1.
                    return (framework.ExitCode == 0 ? 1 : framework.ExitCode);
                }

                return framework.ExitCode;
            }
        }


        /// <summary>
        /// Reset at the start of each frame and printed by OnFrameRender.
        /// </summary>
        public int numberVerts = 0;
        public int numberFaces = 0;

        /// <summary>
        /// Local ship fire handler: adds the round under the bullet lock, then a 50-particle muzzle
        /// effect at the bullet's start.
        /// </summary>
        private void OnPlayerFire(object sender, EventArgs e)
        {

            Player theShip = sender as Player;

            Vector3 bulletStart, bulletVelocity;

            // The lock matches OnFrameMove and RenderGameScene, which walk the same list.
            lock (allBullets)
            {
                theShip.FireRound(sF.Device, allBullets); // PLAYER BULLET
            }

            // Add a particle effect
            if (particleEffects != null)
            {
                theShip.GetBulletStartLocation(out bulletStart, out bulletVelocity);
                particleEffects.AddFiringEffect(50, bulletStart, bulletVelocity);
            }
        }

        /// <summary>
        /// AI fire handler, matching OnPlayerFire but filling AIbullets under its own lock.
        /// </summary>
        private void OnAIFire(object sender, EventArgs e)
        {
            AI theAI = sender as AI;
            Vector3 bulletStart, bulletVelocity;
            lock (AIbullets)
            {
                theAI.FireRound(sF.Device, AIbullets); // AI BULLET
                System.Diagnostics.Debug.WriteLine("AI round is fired");
            }

            // Add a particle effect
            if (particleEffects != null)
            {
                theAI.GetBulletStartLocation(out bulletStart, out bulletVelocity);
                particleEffects.AddFiringEffect(50, bulletStart, bulletVelocity);
            }
        }


        // NETWORK EVENT HANDLER METHOTS FOR 2 PLAYER GAME
        private void OnRemoveRemotePlayer(Object sender, PlayerDestroyedEventArgs e)
        {
            // Both network handlers lock the mirror, so connect and disconnect flags are set one
            // at a time; LoadWorld runs before Host or Join so the mirror exists.
            lock (remotePlayer)
            {
                remotePlayer.IsPlayerConnected = false;
            }   
        }

        // NETWORK EVENT HANDLER METHOTS FOR 2 PLAYER GAME
        private void OnCreateRemotePlayer(Object sender, PlayerCreatedEventArgs e)
        {
            lock (remotePlayer)
            {
                remotePlayer.IsPlayerConnected = true;
            }
        }


        // MAIN MENU EVENTS
        private void OnHostGame(object sender, EventArgs e)
        {
            // Host: world first, then network, so the join event finds a remote mirror to lock.
            sF.Render3DEnvironment(); // cannot bit load and start game AND read user input, so start
            // game

            amHosting = true;
            
            // amHosting is set first so later reloads rebuild the host side.
            LoadWorld(true);
            network.Host();

            // Cleared last, so OnFrameRender leaves the menu only once the world and network are
            // up.
            isMainMenuShowing = false;
        }
        private void OnJoinGame(object sender, EventArgs e)
        {
            // The menu is the sender and supplies the host name to join.
            MainUiScreen theScreen = sender as MainUiScreen;

            sF.Render3DEnvironment();

            
            // The joiner builds the mirrored world with amHosting left false, so reloads keep the
            // joiner side.
            LoadWorld(false);
            network.Join(theScreen.HostName);

            isMainMenuShowing = false;
        }
        private void OnMainQuit(object sender, EventArgs e)
        {
            // Clearing the close guard lets OnWndProc pass the Close message on.
            canClose = true;
            sF.CloseWindow();
        }
        // MAIN MENU EVENTS END   
    }
}
