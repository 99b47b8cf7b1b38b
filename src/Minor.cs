/*
 * Runs a 2D mining game on the XNA Game loop: the constructor and Initialize fix the screen size
 * and the tile table, LoadContent fills static texture, font, sound and shader slots that other
 * classes read, and newGame, newMine, loadGame or loadTrialGame build the world, player, rope and
 * scenery lists. Each Update turns gamepad or keyboard state into one-frame "Hit" flags and the
 * player's control array, swaps menus when gameState changes, and otherwise runs updateGame for
 * music fades, depth-based dig difficulty, one-shot tutorial screens, elevators, the shop and save
 * points. Draw passes the world through a lantern shader, then draws scenery, player, particles
 * and the HUD, and the HUD's cave-in check sets the shake that the next frame's camera uses. The
 * world, player and lists must exist before GameLoop is updated or drawn, and saveGame and
 * loadGame must write and read fields in exactly the same order.
 */
#region Using Statements
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Miner
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Minor : Microsoft.Xna.Framework.Game
    {
        //----------------------
        //-- Globals
        #region Globals

        public static bool mapChecker = true;

        /// <summary>
        /// World-space pixel positions of up to ten light sources, filled by other classes.
        /// drawGame turns each one into a fraction of the view, (position - camera) / cameraSize,
        /// and uploads the converted copy to the lantern shader every frame, so this array itself
        /// stays in world space.
        /// </summary>
        public static Vector2[] lanternsPos = new Vector2[10]; //mx available
        /// <summary>
        /// Light radius per entry of lanternsPos, in world pixels. drawGame shrinks any entry at or
        /// below 4.5 tiles by one tile per second of draw time while in GameLoop, and once it drops
        /// below zero it is pinned at -1. The value is divided by the screen height before upload.
        /// </summary>
        public static float[] lanternsDist = new float[10];

        /// <summary>
        /// Controller button icons indexed by the ControllerButtons enum cast to int; LoadContent
        /// fills all sixteen slots, and drawString draws them for {key} tokens inside HUD and menu
        /// text.
        /// </summary>
        public static Texture2D[] buttonImages = new Texture2D[16];

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Read only inside LoadContent, so it must be set before content loads; changing it
        /// afterwards leaves the already loaded sounds in place.
        /// </summary>
        public bool clickSounds = false;        // if set, uses click sounds for all the sound effects, otherwise using the normal sfx setup        
        /// <summary>
        /// Ceiling for every music instance's volume. Fades in updateGame move volume by
        /// musicVolume * 2 per second, so a full fade takes half a second: at 0.5 the rate is 1.0
        /// per second and 0 reaches 0.5 after 0.5 s.
        /// </summary>
        private float musicVolume = 0.5f;

        /// <summary>
        /// Shared translucent black for message boxes. drawMessage scales its alpha for one draw
        /// and then restores it, so the static value has to be put back after every temporary
        /// change.
        /// </summary>
        public static Color menuColour = new Color(0, 0, 0, 192);
        public static Color menuTextColour = Color.Black;
        public static Color menuTextSelectedColour = new Color(180, 0, 0, 255);

        /// <summary>
        /// The tile map. It is replaced by newGame and by both load methods, and Rope instances
        /// receive it at construction, so ropes built against an older world are dropped in the
        /// same step.
        /// </summary>
        private World world;
        /// <summary>
        /// Top-left corner of the view in world pixels. drawGame eases it toward a target each
        /// frame, adds shake and clamps it horizontally; updateGame shifts it together with the
        /// player when the player wraps around the world's edge.
        /// </summary>
        private Vector2 camera;
        /// <summary>
        /// Width and height of the view in pixels. Initialize seeds it from the preferred back
        /// buffer, Draw refreshes it from the viewport every frame, and loadGame overwrites it with
        /// the saved size until the next Draw.
        /// </summary>
        private Vector2 cameraSize;

        /// <summary>
        /// Holds the file name given to loadGame or the full path given to loadTrialGame; newGame
        /// sets it to an empty string.
        /// </summary>
        private String gameName;
        /// <summary>
        /// Null until newGame or a load creates it. Update, updateGame, Draw and drawGame all read
        /// its fields during GameLoop and the menus that draw the game behind them.
        /// </summary>
        public Player player = null;
        /// <summary>
        /// Null until newGame or a load; newMine clears it, and updateGame and drawGame walk it
        /// every frame.
        /// </summary>
        private List<Rope> ropes = null;
        private List<Scenery> scenery = null;
        private List<Obj> objectList = null;

        /// <summary>
        /// Shared particle system. newGame, loadGame and loadTrialGame each replace it, which
        /// throws away every particle alive at that moment.
        /// </summary>
        public static ParticleSystem partSys = new ParticleSystem();

        /// <summary>
        /// The state whose menu was last built. Update compares it with gameState each frame and
        /// only copies gameState into it after the old menu's outgoing transition has finished, so
        /// a state change takes effect over several frames.
        /// </summary>
        private GameState previousGameState;
        /// <summary>
        /// Requested state; set only through setGameState, except loadGame, which maps a saved
        /// SaveMenu straight to GameLoop.
        /// </summary>
        private GameState gameState;
        /// <summary>
        /// Turned on by the first updateGame call and off by shutDownGame. Update maps controls to
        /// the player only while it is true, and drawGame draws nothing in GameLoop until it is.
        /// </summary>
        private Boolean gameRunning = false;
        /// <summary>
        /// While non-null, Update hands the frame to this menu and skips gameplay entirely; Update
        /// builds it from gameState, and only the ExitGame and GameLoop states set it back to null.
        /// </summary>
        private MenuBase currentMenu = null;

        /// <summary>
        /// Latch flags, one per control: each is set while the button or key is held and cleared on
        /// the frame it is released. Together with the matching Hit flag they turn a held control
        /// into a single release event.
        /// </summary>
        private Boolean keyUpPressed = false;
        private Boolean keyDownPressed = false;
        private Boolean keyLeftPressed = false;
        private Boolean keyRightPressed = false;
        private Boolean keyEnterPressed = false;
        private Boolean keyEscapePressed = false;
        private Boolean keyInventoryPressed = false;
        private Boolean keyBackPressed = false;
        private Boolean keyBPressed = false;
        private Boolean keyXPressed = false;
        private Boolean keyYPressed = false;
        private Boolean keyTLPressed = false;
        private Boolean keyTRPressed = false;
        private Boolean keyStartPressed = false;

        /// <summary>
        /// Release-edge flags read by menus and gameplay. Each is cleared at the top of its input
        /// block and set only on the frame the latched control comes up: pressed in frame 1, still
        /// held in frame 2 (Hit false), released in frame 3 (Hit true, latch cleared), and false
        /// again in frame 4.
        /// </summary>
        public Boolean keyStartHit = false;
        public Boolean keyTRHit = false;
        public Boolean keyTLHit = false;
        public Boolean keyYHit = false;
        public Boolean keyXHit = false;
        public Boolean keyBHit = false;
        public Boolean keyBackHit = false;
        public Boolean keyInventoryHit = false;
        public Boolean keyEscapeHit = false;
        public Boolean keyEnterHit = false;
        public Boolean keyUpHit = false;
        public Boolean keyDownHit = false;
        public Boolean keyLeftHit = false;
        public Boolean keyRightHit = false;

        /// <summary>
        /// Opacity of the full-screen black overlay drawn at the end of Draw. It climbs 1 per
        /// second while the player is dead, falls 1 per second otherwise in GameLoop and 0.8 per
        /// second outside it; a step can carry it slightly past 0 or 1.
        /// </summary>
        public static float generalFader = 0.0f;
        /// <summary>
        /// When true, the keyboard is read even with a gamepad connected, and the
        /// disconnected-controller screen in Update and Draw is not shown.
        /// </summary>
        public Boolean preferKeyboard = false;
        /// <summary>
        /// Map width in tiles; newGame fixes it at 64 and loads read it from the save. Horizontal
        /// wrap, camera clamps and scenery placement all use it.
        /// </summary>
        public static int worldWidth;
        /// <summary>
        /// Map height in tiles; newGame fixes it at 1500. updateGame divides the player's Y by
        /// worldHeight * tileSize to pick dig difficulty.
        /// </summary>
        public static int worldHeight;
        /// <summary>
        /// Tile row of the ground surface; newGame fixes it at 50. Rows above earthTop + 1 count as
        /// above ground for music, the lantern radius and the HUD depth.
        /// </summary>
        public static int earthTop;
        /// <summary>
        /// Scenery textures indexed by SceneryType cast to int; sized to SceneryType.Count in
        /// LoadContent, and any type not loaded there stays null.
        /// </summary>
        public static Texture2D[] sceneryTextures;
        public static Texture2D whiteTexture;
        public Texture2D dark;
        public Texture2D meter;
        public Texture2D menuTexture;
        private Texture2D skyTexture;
        public Texture2D oil;
        public Texture2D fuel;
        public static Texture2D treeTrunk;
        public static Texture2D treeLeaves;
        public Texture2D fireworkImage;

        /// <summary>
        /// Shake strength in pixels. drawGUI sets it to 0, 1, 3 or 9 from how solid the ground
        /// around the player is, but drawGame applies shake before it calls drawGUI, so each frame
        /// shakes with the previous frame's value.
        /// </summary>
        private float screenShake = 0.0f;
        
        /// <summary>
        /// Running sum of draw milliseconds that feeds the sine used for shake pulses; it is saved
        /// and restored with the game.
        /// </summary>
        public static int totalTimeMS;
        /// <summary>
        /// Vibration strength that updateGame sends to both gamepad motors; drawGame sets it to
        /// screenShake / 15, so the strongest shake of 9 gives 0.6.
        /// </summary>
        public static float rumbleAmount = 0.0f;
        /// <summary>
        /// HUD and font multiplier: the back buffer height divided by 600, so a 720-pixel buffer
        /// gives 1.2. getFontSize and every HUD size in drawGUI multiply by it.
        /// </summary>
        public static float screenScale = 1;
        /// <summary>
        /// Set to 1.5 in the constructor; the spawn position in newGame and loadTrialGame and the
        /// help-screen camera use 5 * gameScale and 8 * gameScale as offsets.
        /// </summary>
        public static float gameScale = 1;
        /// <summary>
        /// Signed-in profile for currentPlayer, looked up by purchaseGameScreen. While it is
        /// non-null, Update and updateGame write its presence mode and value each frame.
        /// </summary>
        public static SignedInGamer gamer = null;

        /// <summary>
        /// Shared random source for scenery placement, music choice and cave-in boulders; newGame
        /// replaces it before placing trees.
        /// </summary>
        public static System.Random rnd = new System.Random();

        private static int counter = 0;
        /// <summary>
        /// Per-tile properties indexed by TILE_TYPE cast to int. setTileProperties builds it once,
        /// and updateGame rewrites the dirt and cobalt maxDamage values and the two barrier
        /// isDrillable flags every frame.
        /// </summary>
        public static TileTypeData[] tileData;
        /// <summary>
        /// Eight fonts from size 10 to 24 in steps of 2; getFontSize returns an index into this
        /// array, so the load order in LoadContent has to stay ascending.
        /// </summary>
        public static SpriteFont[] guiFonts = new SpriteFont[8];
        private SoundEffect aboveMusic;
        /// <summary>
        /// Underground tracks; the array length comes from belowMusicCount, and because a const is
        /// a compile-time value it may be declared after this field.
        /// </summary>
        private SoundEffect[] belowMusic = new SoundEffect[belowMusicCount];
        private const int belowMusicCount = 4;
        public SoundEffectInstance aboveMusicInstance = null;
        public SoundEffect finalMusic = null;
        public SoundEffect introMusic;
        public SoundEffectInstance introMusicInstance;
        /// <summary>
        /// Current underground track, or null between tracks and while above ground; updateGame
        /// replaces it each time a track finishes.
        /// </summary>
        public SoundEffectInstance belowMusicInstance = null;
        /// <summary>
        /// Index of the underground track to play next; each new choice is NextDouble() * length
        /// cast down, which gives 0 to 3 for four tracks.
        /// </summary>
        private int belowCurrentMusic = 0;
        /// <summary>
        /// Number of times the current underground track has played to its end; updateGame picks a
        /// new track once this reaches the per-track limit.
        /// </summary>
        private int belowMusicLoopCount = 0;

        public MediaLibrary mediaLibrary;

        /// <summary>
        /// Sound effects are static so that other classes can play them directly; LoadContent
        /// assigns every one of them, choosing assets by clickSounds.
        /// </summary>
        public static SoundEffect sellSound;
        public static SoundEffect sellAllSound;
        public static SoundEffect clickSound;
        public static SoundEffect errorSound;
        public static SoundEffect affirmSound;
        public static SoundEffect pickSwingSound;
        public static SoundEffect walkGrassSound;
        public static SoundEffect walkDirtSound;
        public static SoundEffect[] digDirtSound;
        public static SoundEffect drillSound;
        public static SoundEffect buySound;
        public static SoundEffect jumpSound;
        public static SoundEffect landingSound;
        public static SoundEffect deathSound;
        public static SoundEffect boulderImpactSound;
        public static SoundEffect launchGrabHookSound;
        public static SoundEffect grabHookMoveSound;
        public static SoundEffect newResourceFoundSound;
        public static SoundEffect resourceFoundSound;
        public static SoundEffect buildSound;
        public static SoundEffect equipItemSound;
        public static SoundEffect teleporterSound;

        /// <summary>
        /// Off-screen target sized to the back buffer. setWideScreen and LoadContent recreate it,
        /// and drawGame binds it before drawing the world and then reads it back as shaderTexture
        /// for the lantern pass.
        /// </summary>
        private RenderTarget2D shaderRenderTarget;
        /// <summary>
        /// Texture drawn at the screen origin through the lantern effect; drawGame replaces it
        /// every frame from shaderRenderTarget.GetTexture().
        /// </summary>
        private Texture2D shaderTexture;

        /// <summary>
        /// Lantern shader; LoadContent caches its parameters below so drawGame can set them every
        /// frame without a name lookup.
        /// </summary>
        private Effect lanternEffect;
        private EffectParameter sizeParam;
        private EffectParameter aspectRatioParam;
        private EffectParameter lanternPositionParam;
        /// <summary>
        /// Takes the ten light positions in view-fraction units; lanternDistancesParam takes the
        /// matching radii divided by the screen height.
        /// </summary>
        private EffectParameter lanternPositionsParam;
        private EffectParameter lanternDistancesParam;

        /// <summary>
        /// Parallax effect and its offset parameter, loaded in LoadContent with a zero offset and
        /// kept static for other classes to use.
        /// </summary>
        public static Effect emptyParallax;
        public static EffectParameter offsetParam;

        /// <summary>
        /// Grass effect; Update adds the frame's elapsed milliseconds to timeParam every frame, so
        /// the value only grows.
        /// </summary>
        public static Effect grassSway;
        public static EffectParameter timeParam;

        
        /// <summary>
        /// Storage device used by saveGame and loadGame; both return false while it is null or
        /// disconnected.
        /// </summary>
        public StorageDevice device = null;
        /// <summary>
        /// Controller index used for every gamepad read, vibration call, marketplace and sign-in
        /// request in this class.
        /// </summary>
        public static PlayerIndex currentPlayer;

        /// <summary>
        /// Set by setWideScreen: true when the aspect ratio is 1.4 or more.
        /// </summary>
        private bool wideScreen;
        /// <summary>
        /// Counts newGame calls so the second call behaves differently from the others (see
        /// newGame); loadGame sets it to 3 so the next newGame goes straight to building a normal
        /// game.
        /// </summary>
        private int startGameInProgress = 0;

        /// <summary>
        /// Shared animated sprite; LoadContent starts its animation and updateGame advances it by
        /// the frame's milliseconds.
        /// </summary>
        public static Sprite swirlSprite;
        public static Animation swirlAnim;
        public static string errorMessage;

        #endregion

        //----------------------
        //-- Constructors
        #region Constructors

        public Minor()
            : base()
        {
            // Switches off simulated trial mode, so Guide.IsTrialMode reports the real licence
            // state checked by newGame and drawGUI.
            Guide.SimulateTrialMode = false;
            // The XNA graphics manager has to be created in the Game constructor, before
            // Initialize creates the device.
            graphics = new GraphicsDeviceManager(this);

            device = null;
            // screenScale comes from whatever preferred height the manager reports at this point;
            // setWideScreen sets the buffer height to 720 later without recomputing it.
            gameScale = 1.5f;
            screenScale = (float)graphics.PreferredBackBufferHeight / 600.0f;
            graphics.ApplyChanges();
            // Builds the tile table before any world exists; it throws if the number of entries it
            // fills differs from TILE_TYPE.Count.
            setTileProperties();

            mediaLibrary = new MediaLibrary();

            // Every Content.Load path in this class is relative to this folder.
            Content.RootDirectory = "Content";

            // Guide, Gamer and presence calls need the gamer services component to be registered.
            Components.Add(new GamerServicesComponent(this));
        }

        #endregion

        public bool getWideScreen()
        {
            return wideScreen;
        }

        public void setWideScreen(float aspectRatio)
        {
            // Anything at or above 1.4 counts as wide: 16:9 (about 1.78) is wide, 4:3 (about 1.33)
            // is not.
            wideScreen = true;
            if (aspectRatio < 1.4)
            {
                wideScreen = false;

            }
            graphics.PreferredBackBufferHeight = 720;
            // Width follows the display's shape at a fixed height of 720: an aspect ratio of 16/9
            // gives 1280, 4/3 gives 960.
            graphics.PreferredBackBufferWidth = (int)((float)graphics.PreferredBackBufferHeight * aspectRatio);
            graphics.SynchronizeWithVerticalRetrace = true;

            // Applying the change resizes the back buffer, so the render target and texture built
            // from the old size must be created again below.
            graphics.ApplyChanges();

            // The shader texture is drawn at the origin at its own size, so it must match the new
            // back buffer or the lit image would not cover the screen.
            shaderRenderTarget = CloneRenderTarget(GraphicsDevice, 1);
            shaderTexture = new Texture2D(GraphicsDevice, shaderRenderTarget.Width, shaderRenderTarget.Height, 1, TextureUsage.None, shaderRenderTarget.Format);
        }

        //-----------------------
        //-- Initialization
        #region Initialization

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Seeds the view size from the preferred buffer before setWideScreen changes it; Draw
            // overwrites it from the viewport every frame anyway.
            cameraSize.X = graphics.PreferredBackBufferWidth;
            cameraSize.Y = graphics.PreferredBackBufferHeight;
            // Uses the display's own aspect ratio, so the back buffer ends up 720 pixels high with
            // a matching width.
            setWideScreen(graphics.GraphicsDevice.DisplayMode.AspectRatio);
            // Update builds the splash menu once it sees this state differ from previousGameState.
            setGameState(GameState.SplashScreen);
            gameRunning = false;

            // Game.Initialize calls LoadContent, so the shaders, fonts and render target are
            // created after setWideScreen has set the final buffer size.
            base.Initialize();
        }

        public static void purchaseGameScreen()
        {
            // The gamer is looked up twice; the marketplace only opens for a profile signed in to
            // Live that may purchase content, and otherwise the method falls through.
            gamer = Gamer.SignedInGamers[currentPlayer];
            if (gamer != null)
            {
                gamer = Gamer.SignedInGamers[currentPlayer];
                if (gamer != null && gamer.IsSignedInToLive && gamer.Privileges.AllowPurchaseContent)
                {
                    Guide.ShowMarketplace(currentPlayer);

                    return;
                }
            }

            // Sign-in is offered only when no profile is signed in and the guide is not already
            // showing; a signed-in profile without Live or purchase rights gets no response.
            if (gamer == null && !Guide.IsVisible)
            {
                // Asks for one sign-in pane with online profiles only.
                Guide.ShowSignIn(1, true);

            }
        }

        public static RenderTarget2D CloneRenderTarget(GraphicsDevice device, int numberLevels)
        {
            // Copies the back buffer's width, height and multisampling and the display's format,
            // so drawing into it matches drawing to the screen.
            return new RenderTarget2D(device, device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight, numberLevels, device.DisplayMode.Format, device.PresentationParameters.MultiSampleType, device.PresentationParameters.MultiSampleQuality);
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            emptyParallax = Content.Load<Effect>("shaders/empty_parallax");

            // Parameters are fetched by name once and cached; a name missing from the compiled
            // shader gives a null parameter here.
            offsetParam = emptyParallax.Parameters["offset"];
            offsetParam.SetValue(new Vector2());

            grassSway = Content.Load<Effect>("shaders/grass_sway");

            timeParam = grassSway.Parameters["time"];
            timeParam.SetValue(0.0f);


            lanternEffect = Content.Load<Effect>("shaders/lantern");

            sizeParam = lanternEffect.Parameters["size"];
            // Starting radius only; drawGame sets the real radius from the lantern and oil level
            // every frame.
            sizeParam.SetValue(0.3f);

            aspectRatioParam = lanternEffect.Parameters["aspectRatio"];
            // Width over height lets the shader measure the light circle in screen-height units on
            // a non-square screen.
            aspectRatioParam.SetValue((float)getScreenWidth() / (float)getScreenHeight());

            lanternPositionParam = lanternEffect.Parameters["lanternPosition"];
            // Screen centre as the starting light position; drawGame replaces it with the player's
            // centre every frame.
            lanternPositionParam.SetValue(new Vector2(0.5f, 0.5f));

            lanternPositionsParam = lanternEffect.Parameters["lanternPositions"];
            // Uploads the still zero-filled light arrays so the shader has values before the first
            // drawGame.
            lanternPositionsParam.SetValue(lanternsPos);
            
            lanternDistancesParam = lanternEffect.Parameters["lanternDistances"];
            lanternDistancesParam.SetValue(lanternsDist);

            // Built again after setWideScreen so it matches the final back buffer size.
            shaderRenderTarget = CloneRenderTarget(GraphicsDevice, 1);
            shaderTexture = new Texture2D(GraphicsDevice, shaderRenderTarget.Width, shaderRenderTarget.Height, 1, TextureUsage.None, shaderRenderTarget.Format);

            // Each icon goes in the slot of its ControllerButtons value, which is the same index
            // drawString uses for its {key} tokens.
            buttonImages[(int)ControllerButtons.BumperLeft] = Content.Load<Texture2D>("Controller Buttons/bumper_left");
            buttonImages[(int)ControllerButtons.BumperRight] = Content.Load<Texture2D>("Controller Buttons/bumper_right");
            buttonImages[(int)ControllerButtons.ButtonA] = Content.Load<Texture2D>("Controller Buttons/button_a");
            buttonImages[(int)ControllerButtons.ButtonB] = Content.Load<Texture2D>("Controller Buttons/button_b");

            buttonImages[(int)ControllerButtons.ButtonBack] = Content.Load<Texture2D>("Controller Buttons/button_back");
            buttonImages[(int)ControllerButtons.ButtonStart] = Content.Load<Texture2D>("Controller Buttons/button_start");
            buttonImages[(int)ControllerButtons.ButtonX] = Content.Load<Texture2D>("Controller Buttons/button_x");
            buttonImages[(int)ControllerButtons.ButtonY] = Content.Load<Texture2D>("Controller Buttons/button_y");

            buttonImages[(int)ControllerButtons.DPadDown] = Content.Load<Texture2D>("Controller Buttons/dpad_down");
            buttonImages[(int)ControllerButtons.DPadLeft] = Content.Load<Texture2D>("Controller Buttons/dpad_left");
            buttonImages[(int)ControllerButtons.DPadRight] = Content.Load<Texture2D>("Controller Buttons/dpad_right");
            buttonImages[(int)ControllerButtons.DPadUp] = Content.Load<Texture2D>("Controller Buttons/dpad_up");

            buttonImages[(int)ControllerButtons.StickLeft] = Content.Load<Texture2D>("Controller Buttons/stick_left");
            buttonImages[(int)ControllerButtons.StickRight] = Content.Load<Texture2D>("Controller Buttons/stick_right");

            buttonImages[(int)ControllerButtons.TriggerLeft] = Content.Load<Texture2D>("Controller Buttons/trigger_left");
            buttonImages[(int)ControllerButtons.TriggerRight] = Content.Load<Texture2D>("Controller Buttons/trigger_right");

            // Ascending order 10, 12, ... 24 is required; getFontSize maps a scaled size to these
            // positions.
            guiFonts[0] = Content.Load<SpriteFont>("fonts/GUI_10");
            guiFonts[1] = Content.Load<SpriteFont>("fonts/GUI_12");
            guiFonts[2] = Content.Load<SpriteFont>("fonts/GUI_14");
            guiFonts[3] = Content.Load<SpriteFont>("fonts/GUI_16");
            guiFonts[4] = Content.Load<SpriteFont>("fonts/GUI_18");
            guiFonts[5] = Content.Load<SpriteFont>("fonts/GUI_20");
            guiFonts[6] = Content.Load<SpriteFont>("fonts/GUI_22");
            guiFonts[7] = Content.Load<SpriteFont>("fonts/GUI_24");

            // Player gets the content manager itself, while World, Item and Rope load their assets
            // through static LoadContent calls.
            Player.Content = Content;
            World.LoadContent(Content);
            Item.LoadContent(Content);
            Rope.LoadContent(Content);
            // Boulder textures indexed by BoulderType; the cave-in code in drawGUI spawns Dirt
            // boulders and updateGame removes Dirt boulders that touch ropes.
            Boulder.textures[(int)BoulderType.Rock] = Content.Load<Texture2D>("tiles/rock");
            Boulder.textures[(int)BoulderType.Dirt] = Content.Load<Texture2D>("tiles/dirt_clump");
            Boulder.textures[(int)BoulderType.Ladder] = Content.Load<Texture2D>("items/ladder");

            dark = Content.Load<Texture2D>("gui/tint");
            menuTexture = Content.Load<Texture2D>("gui/menu");
            meter = Content.Load<Texture2D>("gui/meter");
            oil = Content.Load<Texture2D>("items/oil");
            fuel = Content.Load<Texture2D>("items/fuel");

            whiteTexture = Content.Load<Texture2D>("gui/white");
            skyTexture = Content.Load<Texture2D>("misc/sky");

            fireworkImage = Content.Load<Texture2D>("scenery/spark");

            treeTrunk = Content.Load<Texture2D>("scenery/tree_stump");
            treeLeaves = Content.Load<Texture2D>("scenery/leaves");

            // Sized by the enum count so any scenery type can index it; trees are drawn with
            // treeTrunk and treeLeaves as well.
            sceneryTextures = new Texture2D[(int)SceneryType.Count];
            sceneryTextures[(int)SceneryType.Cloud] = Content.Load<Texture2D>("scenery/cloud_light");
            sceneryTextures[(int)SceneryType.Grass] = Content.Load<Texture2D>("scenery/grass_long");
            sceneryTextures[(int)SceneryType.Shop] = Content.Load<Texture2D>("scenery/shop");
            sceneryTextures[(int)SceneryType.Tree] = Content.Load<Texture2D>("scenery/tree_stump");
            sceneryTextures[(int)SceneryType.SavePoint] = Content.Load<Texture2D>("scenery/savePoint");
            sceneryTextures[(int)SceneryType.Steel] = Content.Load<Texture2D>("scenery/steel");
            sceneryTextures[(int)SceneryType.Light] = Content.Load<Texture2D>("scenery/glow");
            sceneryTextures[(int)SceneryType.Mist] = Content.Load<Texture2D>("scenery/cloud_dark");
            sceneryTextures[(int)SceneryType.Crystal] = Content.Load<Texture2D>("scenery/crystal");
            sceneryTextures[(int)SceneryType.Mountains] = Content.Load<Texture2D>("scenery/mountains");
            sceneryTextures[(int)SceneryType.Hills] = Content.Load<Texture2D>("scenery/hills");


            // The swirl animation is started here once; updateGame advances it each gameplay
            // frame.
            swirlSprite = new Sprite();
            swirlAnim = new Animation(Content.Load<Texture2D>("scenery/swirl"), 80, true, 64);
            swirlSprite.play(swirlAnim);

            // Both branches assign the same set of sound fields, so code elsewhere can play any of
            // them whichever mode is chosen.
            if (clickSounds == true)
            {
                sellSound = Content.Load<SoundEffect>("sound/click");
                sellAllSound = Content.Load<SoundEffect>("sound/click");
                buySound = Content.Load<SoundEffect>("sound/click");
                clickSound = Content.Load<SoundEffect>("sound/click");
                errorSound = Content.Load<SoundEffect>("sound/click");
                affirmSound = Content.Load<SoundEffect>("sound/click");
                pickSwingSound = Content.Load<SoundEffect>("sound/pick_air_swing");
                walkGrassSound = Content.Load<SoundEffect>("sound/Walking Sounds");
                walkDirtSound = Content.Load<SoundEffect>("sound/Walking Sounds");

                // Five dig slots, all the same asset in each branch.
                digDirtSound = new SoundEffect[5];
                digDirtSound[0] = Content.Load<SoundEffect>("sound/click");
                digDirtSound[1] = Content.Load<SoundEffect>("sound/click");
                digDirtSound[2] = Content.Load<SoundEffect>("sound/click");
                digDirtSound[3] = Content.Load<SoundEffect>("sound/click");
                digDirtSound[4] = Content.Load<SoundEffect>("sound/click");

                drillSound = Content.Load<SoundEffect>("sound/click");
                jumpSound = Content.Load<SoundEffect>("sound/click");
                landingSound = Content.Load<SoundEffect>("sound/click");
                deathSound = Content.Load<SoundEffect>("sound/click");
                boulderImpactSound = Content.Load<SoundEffect>("sound/click");
                launchGrabHookSound = Content.Load<SoundEffect>("sound/click");
                grabHookMoveSound = Content.Load<SoundEffect>("sound/click");
                newResourceFoundSound = Content.Load<SoundEffect>("sound/click");
                resourceFoundSound = Content.Load<SoundEffect>("sound/click");
                buildSound = Content.Load<SoundEffect>("sound/click");
                equipItemSound = Content.Load<SoundEffect>("sound/click");
                teleporterSound = Content.Load<SoundEffect>("sound/click");
            }
            else
            {
                sellSound = Content.Load<SoundEffect>("sound/sell single");
                sellAllSound = Content.Load<SoundEffect>("sound/sell all");
                buySound = Content.Load<SoundEffect>("sound/buy single");
                clickSound = Content.Load<SoundEffect>("sound/click");
                errorSound = Content.Load<SoundEffect>("sound/error");
                affirmSound = Content.Load<SoundEffect>("sound/success");
                pickSwingSound = Content.Load<SoundEffect>("sound/pick_air_swing");
                walkGrassSound = Content.Load<SoundEffect>("sound/Walking Sounds");
                walkDirtSound = Content.Load<SoundEffect>("sound/Walking Sounds");

                digDirtSound = new SoundEffect[5];
                digDirtSound[0] = Content.Load<SoundEffect>("sound/pick_hit_5");
                digDirtSound[1] = Content.Load<SoundEffect>("sound/pick_hit_5");
                digDirtSound[2] = Content.Load<SoundEffect>("sound/pick_hit_5");
                digDirtSound[3] = Content.Load<SoundEffect>("sound/pick_hit_5");
                digDirtSound[4] = Content.Load<SoundEffect>("sound/pick_hit_5");

                drillSound = Content.Load<SoundEffect>("sound/click");
                jumpSound = Content.Load<SoundEffect>("sound/jump_3");
                landingSound = Content.Load<SoundEffect>("sound/click");
                deathSound = Content.Load<SoundEffect>("sound/oh_no_2");
                boulderImpactSound = Content.Load<SoundEffect>("sound/fall_thud_3");
                launchGrabHookSound = Content.Load<SoundEffect>("sound/click");
                grabHookMoveSound = Content.Load<SoundEffect>("sound/click");
                newResourceFoundSound = Content.Load<SoundEffect>("sound/woo_who_1");
                resourceFoundSound = Content.Load<SoundEffect>("sound/yay_1");
                buildSound = Content.Load<SoundEffect>("sound/fall_thud_3");
                equipItemSound = Content.Load<SoundEffect>("sound/equipItem");
                teleporterSound = Content.Load<SoundEffect>("sound/teleport sounds");
            }

            // Music is loaded once per run. The order of belowMusic matters because updateGame
            // limits indices 1 and 2 to two plays each and the others to five.
            aboveMusic = Content.Load<SoundEffect>("sound/above_ground_music_0");
            belowMusic[0] = Content.Load<SoundEffect>("sound/music_under_2");
            belowMusic[1] = Content.Load<SoundEffect>("sound/music_under_7");
            belowMusic[2] = Content.Load<SoundEffect>("sound/music_under_4");
            belowMusic[3] = Content.Load<SoundEffect>("sound/music_under_3");
            finalMusic = Content.Load<SoundEffect>("sound/music_final");
            introMusic = Content.Load<SoundEffect>("sound/music_intro");

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        #endregion

        //-----------------------
        //-- Get/Set Methods
        #region Get/Set Methods

        public Vector2 getCamera()
        {
            return camera;
        }

        public Vector2 getCameraSize()
        {
            return cameraSize;
        }

        public bool isCameraAbove()
        {
            // True only when the view's bottom edge is above the top of row earthTop in pixels:
            // with earthTop 50 and a 720-pixel view, camera.Y must be lower than 50 * tileSize -
            // 720.
            if (camera.Y + cameraSize.Y < earthTop * World.tileSize)
            {
                return true;
            }
            return false;
        }
        #endregion

        //-----------------------
        //-- Update Methods
        #region Update Methods

        private bool firstCameraPan = true;

        /// <summary>
        /// Tutorial flags: each becomes true the first time its screen is shown so it never fires
        /// again in this game. newGame and loadGame reset them, and saveGame writes them in the
        /// order of their data versions.
        /// </summary>
        public bool playerUsedDrill = false;
        public bool playerUsedPick = true;
        public bool playerUsedLadder = false;
        public bool playerUsedElevator = false;
        public bool playerUsedGrabHook = false;
        public bool playerUsedTeleporter = false;
        public bool playerFoundBluePrint = false;
        public bool playerCompletedBluePrint1 = false;
        public bool playerCompletedBluePrint2 = false;
        public bool playerFoundBarrier = false;
        public bool playerReachedTeleporter = false;
        public bool playerReachedTeleporterA = false;
        public bool playerReachedTeleporterB = false;
        public bool playerReachedTeleporterC = false;
        public bool playerReachedTeleporterD = false;
        public bool playerFirstDeathPitWarning = false;
        public bool playerNoElevatorWarning = false;
        public bool playerFoundBarrierB = false;
        public bool playerEnterMine = false;
        /// <summary>
        /// Screen number handed to TutorialScreen when Update builds that menu; updateGame sets it
        /// right after requesting the tutorial state, and the menu is built on a later Update, so
        /// the number is ready in time.
        /// </summary>
        public int tutorialScreen = 0;
        bool foundCrystal = false;
        /// <summary>
        /// Chooses between two horizontal camera clamps in drawGame and enables the black edge
        /// strips; saved from data version 7 onward.
        /// </summary>
        public Boolean borderVisibleFix = false;

        public bool FoundCrystal
        {
            get { return foundCrystal; }
            set { foundCrystal = value; }
        }
        
        /// <summary>
        /// Any class can set this; the next updateGame calls elevatorsCall, which marks every rope
        /// as called and clears the flag.
        /// </summary>
        public static bool callElevators = false;

        public void newMine()
        {
            // hasCrystal records whether any crystal survives the sweep, so a replacement is added
            // only when none exists.
            bool hasCrystal = false;
            //delete all scenery
            for (int a = 0; a < scenery.Count; a++)
            {
                if (scenery[a].getSceneryType() == SceneryType.Crystal)
                {
                    hasCrystal = true;
                }
                // Removes scenery whose Y lies strictly below the ground row's top edge, keeping
                // the crystal; sky objects such as clouds, trees, the shop and the save point
                // stay.
                if (scenery[a].position.Y > earthTop * World.tileSize && scenery[a].getSceneryType() != SceneryType.Crystal)
                {
                    scenery.RemoveAt(a);
                    // Steps back after RemoveAt so the item that moved into slot a is checked too;
                    // without this, two underground items in a row would leave the second one
                    // behind.
                    a--;
                }
            }
            if (hasCrystal == false)
            {
                // Same placement as newGame: middle column of the map, 17 rows above the bottom;
                // with a width of 64 that is column 32.
                Scenery crystal = new Scenery(SceneryType.Crystal, true);
                crystal.position.X = (worldWidth / 2) * World.tileSize;
                crystal.position.Y = (worldHeight - 17) * World.tileSize;
                scenery.Add(crystal);
            }
            //delete all ropes
            ropes.Clear();
            //teleport player back to above ground
            player.teleport();
            //make a new world
            world.newMap(scenery);
            // Clearing the flag lets updateGame show the crystal menu again when the player
            // reaches the crystal in the new mine.
            foundCrystal = false;
        }

        public void newGame()
        {
            playerUsedDrill = false;
            playerUsedPick = true;
            playerUsedLadder = false;
            playerUsedElevator = false;
            playerUsedGrabHook = false;
            playerUsedTeleporter = false;
            playerFoundBluePrint = false;
            playerCompletedBluePrint1 = false;
            playerCompletedBluePrint2 = false;
            playerFoundBarrier = false;
            playerReachedTeleporter = false;
            playerReachedTeleporterA = false;
            playerReachedTeleporterB = false;
            playerReachedTeleporterC = false;
            playerReachedTeleporterD = false;
            playerFirstDeathPitWarning = false;
            playerNoElevatorWarning = false;
            playerFoundBarrierB = false;
            playerEnterMine = false;
            foundCrystal = false;
            tutorialScreen = 0;

            // Trace of the counter: the first call makes it 1 and builds a normal game with the
            // intro music left playing; the second makes it 2 and either loads the trial map (in
            // trial mode) or returns without touching the world; later calls stop the intro music
            // and build a fresh game.
            startGameInProgress++;

            #region Trial Mode
            // The trial branch needs Guide.IsTrialMode and a counter of two or more; it loads a
            // fixed map from the title folder and throws if the file is missing or cannot be read.
            if (startGameInProgress >= 2 && Guide.IsTrialMode)
            {

                string savePath = Path.Combine(StorageContainer.TitleLocation, "Resources/trial_map.sav");
                if (File.Exists(savePath))
                {
                    if (loadTrialGame(savePath) == false)
                    {
                        throw new Exception("Could not load save file.");
                    }
                }
                else
                {
                    throw new Exception("Could not load save file.");
                }
                // Returning here keeps the normal game setup below from overwriting the trial map
                // just loaded.
                return;
            }
            #endregion

            // The second call in full mode changes nothing beyond the flags reset above.
            if (startGameInProgress == 2)
            {
                return;
            }

            // Intro music is stopped only from the third call on, and after a load, which sets the
            // counter to 3.
            if (startGameInProgress > 1)
            {
                if (introMusicInstance != null)
                {
                    introMusicInstance.Stop();
                    introMusicInstance = null;
                }
            }
            if (aboveMusicInstance != null)
            {
                aboveMusicInstance.Stop();
                aboveMusicInstance = null;
            }
            if (belowMusicInstance != null)
            {
                belowMusicInstance.Stop();
                belowMusicInstance = null;
            }

            // Fixed map size for a new game: 64 tiles wide, 1500 deep, with the ground surface at
            // row 50.
            worldWidth = 64;
            worldHeight = 1500;
            earthTop = 50;
            partSys = new ParticleSystem();
            world = new World(worldWidth, worldHeight);
            gameName = "";
            scenery = new List<Scenery>();
            // The map generator gets the scenery list, which is still empty at this point.
            world.newMap(scenery);

            player = new Player();
            // Spawn column: worldWidth / 2 is integer 32, 5 * 1.5 is 7.5, 32 - 7.5 = 24.5,
            // truncated to column 24; Y is the top of the ground row plus 12 pixels.
            player.position.X = (int)(worldWidth / 2 - 5 * gameScale) * World.tileSize;
            player.position.Y = earthTop * World.tileSize + 8 * gameScale;
            // Starting kit of a small lantern, an oil refill and a small pick axe, with the pick
            // axe made the active dig tool.
            player.addItem(Items.LanternSmall);
            player.addItem(Items.OilRefill);
            player.addItem(Items.PickAxeSmall);
            player.setCurrentDigItem(player.getItem(Items.PickAxeSmall));

            // Centres the view on the player's top-left corner so the opening pan starts from the
            // spawn point.
            camera = player.position - cameraSize / 2;

            objectList = new List<Obj>();
            ropes = new List<Rope>();
            
            Boolean inFront = false;
            
            Rectangle shopDoor = new Rectangle(World.tileSize * (worldWidth / 3 + 26) - (int)camera.X, World.tileSize * earthTop - (int)camera.Y, World.tileSize * 5, World.tileSize);
            
            //Build some clouds
            for (int i = 0; i < worldWidth / 2; i++)
            {
                Scenery tmpScenery;
                tmpScenery = new Scenery(SceneryType.Cloud, false);
                tmpScenery.position.X = (float)(rnd.NextDouble() * World.tileSize * worldWidth * 2);
                tmpScenery.position.Y = (float)(rnd.NextDouble() * earthTop * World.tileSize);
                tmpScenery.position.Y -= (sceneryTextures[(int)SceneryType.Cloud].Height * Sprite.scale - 1);
                scenery.Add(tmpScenery);
            }

            #region Mountains & Hills

            // Three mountain and three hill sprites at X 0, 845 and 1690, each lifted so its
            // scaled half-height sits above the top of row earthTop + 1.
            Scenery tmpScenery2;
            tmpScenery2 = new Scenery(SceneryType.Mountains, false);
            tmpScenery2.position.X = 0;
            tmpScenery2.position.Y = (earthTop + 1) * World.tileSize;
            tmpScenery2.position.Y -= (sceneryTextures[(int)SceneryType.Mountains].Height * Sprite.scale * 0.5f - 1);
            scenery.Add(tmpScenery2);

            tmpScenery2 = new Scenery(SceneryType.Mountains, false);
            tmpScenery2.position.X = 845;
            tmpScenery2.position.Y = (earthTop + 1) * World.tileSize;
            tmpScenery2.position.Y -= (sceneryTextures[(int)SceneryType.Mountains].Height * Sprite.scale * 0.5f - 1);
            scenery.Add(tmpScenery2);

            tmpScenery2 = new Scenery(SceneryType.Mountains, false);
            tmpScenery2.position.X = 1690;
            tmpScenery2.position.Y = (earthTop + 1) * World.tileSize;
            tmpScenery2.position.Y -= (sceneryTextures[(int)SceneryType.Mountains].Height * Sprite.scale * 0.5f - 1);
            scenery.Add(tmpScenery2);

            Scenery tmpScenery3;
            tmpScenery3 = new Scenery(SceneryType.Hills, false);
            tmpScenery3.position.X = 0;
            tmpScenery3.position.Y = (earthTop + 1) * World.tileSize;
            tmpScenery3.position.Y -= (sceneryTextures[(int)SceneryType.Hills].Height * Sprite.scale * 0.5f - 1);
            scenery.Add(tmpScenery3);

            tmpScenery3 = new Scenery(SceneryType.Hills, false);
            tmpScenery3.position.X = 845;
            tmpScenery3.position.Y = (earthTop + 1) * World.tileSize;
            tmpScenery3.position.Y -= (sceneryTextures[(int)SceneryType.Hills].Height * Sprite.scale * 0.5f - 1);
            scenery.Add(tmpScenery3);

            tmpScenery3 = new Scenery(SceneryType.Hills, false);
            tmpScenery3.position.X = 1690;
            tmpScenery3.position.Y = (earthTop + 1) * World.tileSize;
            tmpScenery3.position.Y -= (sceneryTextures[(int)SceneryType.Hills].Height * Sprite.scale * 0.5f - 1);
            scenery.Add(tmpScenery3);

            #endregion

            // The shop and save point are built now but added to the list after the trees: tree
            // placement tests against them, and being later in the list draws them over the trees
            // in the same layer.
            Scenery tmpShop = new Scenery(SceneryType.Shop, false);
            tmpShop.position.X = 15 * World.tileSize;
            tmpShop.position.Y = (earthTop + 1) * World.tileSize;
            tmpShop.position.Y -= (sceneryTextures[(int)SceneryType.Shop].Height * Sprite.scale * 0.5f - 1);

            Scenery tmpSavePoint = new Scenery(SceneryType.SavePoint, false);
            tmpSavePoint.position.X = 35 * World.tileSize;
            tmpSavePoint.position.Y = (earthTop + 1) * World.tileSize;
            tmpSavePoint.position.Y -= (sceneryTextures[(int)SceneryType.SavePoint].Height * Sprite.scale * 0.5f - 1);


            // worldWidth / 3 gives 21 grass tufts, each with an even chance of drawing in front of
            // the player.
            for (int i = 0; i < worldWidth / 3; i++) //Build some grass
            {
                inFront = false;
                if (rnd.NextDouble() > 0.5) inFront = true;

                Scenery tmpScenery;
                tmpScenery = new Scenery(SceneryType.Grass, inFront);

                tmpScenery.position.X = (float)(rnd.NextDouble() * World.tileSize * worldWidth * 1);
                tmpScenery.position.Y = (earthTop + 1) * World.tileSize;
                tmpScenery.position.Y -= (sceneryTextures[(int)SceneryType.Grass].Height * Sprite.scale - 1);

                // Lowers the tuft by half a tile while testing so the map-overlap check probes the
                // ground just beneath it, and re-rolls X until that test fails.
                tmpScenery.position.Y += World.tileSize / 2;

                while (world.objectMapOverlap(tmpScenery, 1))
                {
                    tmpScenery.position.X = (float)(rnd.NextDouble() * World.tileSize * worldWidth);
                }

                // Undo the temporary half-tile drop once a free spot is found.
                tmpScenery.position.Y -= World.tileSize / 2;

                // A tuft overlapping the spawn point is drawn behind the player.
                if (player.getRectangle().Intersects(tmpScenery.getRectangle()))
                {
                    tmpScenery.setInFront(false);
                }

                scenery.Add(tmpScenery);
            }

            tmpSavePoint.size.X *= 2;

            rnd = new System.Random();
            // Tree count is (int)(64 / 16 + NextDouble() * 3), which is 4, 5 or 6 for the fixed
            // width of 64.
            for (int i = 0, treeCount = (int)(worldWidth / 16 + (rnd.NextDouble() * 3)); i < treeCount; i++) //Build some trees
            {
                inFront = false;
                // About four trees in five start in front of the player.
                if (rnd.NextDouble() > 0.2) inFront = true;

                Scenery tmpScenery;
                tmpScenery = new Scenery(SceneryType.Tree, inFront);

                // X lies within the map width minus four tiles, leaving room at the right edge.
                tmpScenery.position.X = (float)(rnd.NextDouble() * World.tileSize * (worldWidth - 4));
                tmpScenery.position.Y = (earthTop + 1) * World.tileSize;
                tmpScenery.position.Y -= (treeTrunk.Height - 1);

                tmpScenery.position.Y += World.tileSize / 2;
                // Same half-tile probe as the grass; a tree whose base overlaps the map moves
                // behind the player instead of being moved.
                if (world.objectMapOverlap(tmpScenery, 1))
                    tmpScenery.setInFront(false);
                tmpScenery.position.Y -= World.tileSize / 2;

                // Trees covering the shop, the save point or the spawn point move behind the
                // player.
                if (tmpShop.getRectangle().Intersects(tmpScenery.getRectangle()) == true
                    || tmpSavePoint.getRectangle().Intersects(tmpScenery.getRectangle()) == true
                    || player.getRectangle().Intersects(tmpScenery.getRectangle()) == true)
                {
                    tmpScenery.setInFront(false);
                }

                // Each existing tree in the same layer is checked in list order, and the new tree
                // is moved while it overlaps that one, giving up after 65 moves for each.
                int tries = 0;
                for (int x = 0; x < scenery.Count; x++)
                {
                    if (scenery[x].isInFront() == tmpScenery.isInFront()
                        && scenery[x].getSceneryType() == tmpScenery.getSceneryType())
                    {
                        tries = 0;
                        while (tmpScenery.getRectangle().Intersects(scenery[x].getRectangle()))
                        {
                            tmpScenery.position.X = (float)(rnd.NextDouble() * World.tileSize * (worldWidth-4));
                            tries++;

                            if (tries > 64)
                                break;
                        }
                    }
                }

                scenery.Add(tmpScenery);
            }

            // Restores the save point's real width before it enters the list.
            tmpSavePoint.size.X /= 2;
            scenery.Add(tmpShop);
            scenery.Add(tmpSavePoint);


            // Every new game places one crystal in the middle column, 17 rows from the bottom.
            Scenery crystal = new Scenery(SceneryType.Crystal, true);
            crystal.position.X = (worldWidth / 2) * World.tileSize;
            crystal.position.Y = (worldHeight - 17) * World.tileSize;
            scenery.Add(crystal);

        }

        public void shutDownGame()
        {
            // Only clears the running flag: Update stops mapping controls, and drawGame draws
            // nothing while the state stays GameLoop.
            gameRunning = false;
        }

        public void updateScenery(float deltaTime)
        {
            for (int i = 0; i < scenery.Count; i++)
            {
                // Advances every scenery item, both behind and in front of the player.
                scenery[i].update(deltaTime);
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {

            // When the user's own music has the media player, any playing game music is silenced
            // but left running.
            if (!MediaPlayer.GameHasControl)
            {
                if (aboveMusicInstance != null && aboveMusicInstance.State == SoundState.Playing)
                {
                    aboveMusicInstance.Volume = 0;
                }
                if (belowMusicInstance != null && belowMusicInstance.State == SoundState.Playing)
                {
                    belowMusicInstance.Volume = 0;
                }
                if (introMusicInstance != null && introMusicInstance.State == SoundState.Playing)
                {
                    introMusicInstance.Volume = 0;
                }
            }

            // Milliseconds is the millisecond component of the TimeSpan, 0 to 999, not its total;
            // a 16 ms frame gives deltaTime 0.016 seconds.
            float deltaMS = (float)gameTime.ElapsedGameTime.Milliseconds;
            float deltaTime = deltaMS / 1000.0f;

            // While the system guide is open, vibration is stopped and the rest of the frame's
            // logic is skipped.
            if (Guide.IsVisible)
            {
                GamePad.SetVibration(currentPlayer, 0, 0);
            }
            if (Guide.IsVisible == false)
            {

                // The splash screen animates scenery and pins the camera at row 15.
                if (gameState == GameState.SplashScreen && scenery != null)
                {
                    updateScenery(deltaTime);
                    camera.Y = 15 * World.tileSize;
                }

                // A missing controller freezes everything except the splash screen; Draw shows the
                // disconnected message while this holds.
                if (GamePad.GetState(currentPlayer).IsConnected == false && preferKeyboard == false && gameState != GameState.SplashScreen)
                {
                    base.Update(gameTime);
                    return;
                }
                
                #region Game State Control

                // A new menu is built only after the current one reports its outgoing transition
                // over; until then previousGameState keeps differing and this check repeats every
                // frame.
                if (previousGameState != gameState)
                {
                    Boolean allMenusShutDown = true;
                    if (currentMenu != null)
                    {
                        if (currentMenu.isTransitionOver() == false)
                        {
                            allMenusShutDown = false;
                        }
                    }

                    if (allMenusShutDown == true)
                    {
                        // Leaving gameplay for any other state stops vibration.
                        if (gameState != GameState.GameLoop)
                        {
                            GamePad.SetVibration(currentPlayer, 0.0f, 0.0f);
                        }
                        // ExitGame and GameLoop have no menu, so clearing currentMenu lets the
                        // switch below run Exit or updateGame.
                        if (gameState == GameState.ExitGame)
                        {
                            currentMenu = null;
                        }
                        else if (gameState == GameState.GameLoop)
                        {

                            currentMenu = null;
                        }
                        else if (gameState == GameState.InventoryMenu)
                        {
                            currentMenu = new InventoryMenu(this, previousGameState);
                        }
                        else if (gameState == GameState.LoadMenu)
                        {
                            currentMenu = new LoadMenu(this, previousGameState);
                        }
                        else if (gameState == GameState.MainMenu)
                        {
                            currentMenu = new MainMenu(this, previousGameState);
                        }
                        else if (gameState == GameState.OptionsMenu)
                        {
                            currentMenu = new OptionsMenu(this, previousGameState);
                        }
                        else if (gameState == GameState.SaveMenu)
                        {
                            currentMenu = new SaveMenu(this, previousGameState);
                        }
                        else if (gameState == GameState.ShopMenu)
                        {
                            currentMenu = new ShopMenu(this, previousGameState);
                        }
                        else if (gameState == GameState.TutorialScreen)
                        {
                            // The tutorial menu gets the screen number that updateGame stored in
                            // tutorialScreen.
                            currentMenu = new TutorialScreen(this, previousGameState);
                            TutorialScreen tScreen = (TutorialScreen)currentMenu;
                            tScreen.setScreenNumber(tutorialScreen);
                        }
                        else if (gameState == GameState.Credits)
                        {
                            currentMenu = new CreditsScreen(this, previousGameState);
                        }
                        else if (gameState == GameState.SplashScreen)
                        {
                            currentMenu = new SplashScreen(this, previousGameState);
                        }
                        else if (gameState == GameState.HelpScreen)
                        {
                            currentMenu = new HelpScreen(this, previousGameState);
                        }
                        else if (gameState == GameState.PlayerUnconsciousMenu)
                        {
                            currentMenu = new PlayerUnconsciousMenu(this, previousGameState);
                        }
                        else if (gameState == GameState.PlayerResetMenu)
                        {
                            currentMenu = new PlayerResetMenu(this, previousGameState);
                        }
                        else if (gameState == GameState.TeleporterMenu)
                        {
                            currentMenu = new TeleporterMenu(this, previousGameState);
                        }
                        else if (gameState == GameState.FoundCrystalMenu)
                        {
                            currentMenu = new FoundCrystalMenu(this, previousGameState);
                        }
                        // Marks the change as handled so the menu is not built again next frame.
                        previousGameState = gameState;
                    }
                }

                // Outside gameplay the overlay fades out at 0.8 per second, main-menu scenery
                // keeps animating, and the player's sounds are paused once a player exists.
                if (gameState != GameState.GameLoop)
                {
                    GamePad.SetVibration(currentPlayer, 0.0f, 0.0f);

                    if (generalFader > 0)
                    {
                        // A 16 ms frame takes 0.0128 off the fader.
                        generalFader -= ((float)(gameTime.ElapsedGameTime.Milliseconds) / 1000) * 0.8f;
                    }

                    if(gameState == GameState.MainMenu)
                        updateScenery(deltaTime);

                    if (player != null)
                    {
                        pauseAllSounds();
                    }
                }

                // In gameplay the overlay darkens at 1 per second while the player is dead and
                // clears at the same rate otherwise.
                if (gameState == GameState.GameLoop)
                {
                    if (player.isDead)
                    {
                        if (generalFader < 1)
                        {
                            generalFader += ((float)(gameTime.ElapsedGameTime.Milliseconds) / 1000);
                        }
                    }
                    else
                    {
                        if (generalFader > 0)
                        {
                            generalFader -= ((float)(gameTime.ElapsedGameTime.Milliseconds) / 1000);
                        }
                    }
                }


                // Grass time grows by the frame's milliseconds and is never reset here.
                float time = timeParam.GetValueSingle() + deltaMS;
                timeParam.SetValue(time);

                #endregion

                KeyboardState keys = Keyboard.GetState();
                GamePadState gamePad = GamePad.GetState(currentPlayer);

                #region Control Capturing Input

                // Only one device is read per frame: the gamepad when it is connected and
                // preferKeyboard is off, the keyboard otherwise.
                if (gamePad.IsConnected == true && preferKeyboard == false)
                {
                    // Each control follows one pattern: set the latch while held, clear Hit, then
                    // set Hit and clear the latch on the frame the button is up again.
                    if (gamePad.DPad.Up == ButtonState.Pressed)
                    {
                        keyUpPressed = true;
                    }

                    keyUpHit = false;
                    if (keyUpPressed && gamePad.DPad.Up == ButtonState.Released)
                    {
                        keyUpHit = true;
                        keyUpPressed = false;
                    }

                    if (gamePad.DPad.Down == ButtonState.Pressed)
                    {
                        keyDownPressed = true;
                    }
                    keyDownHit = false;
                    if (keyDownPressed && gamePad.DPad.Down == ButtonState.Released)
                    {
                        keyDownHit = true;
                        keyDownPressed = false;
                    }

                    if (gamePad.DPad.Left == ButtonState.Pressed)
                    {
                        keyLeftPressed = true;
                    }
                    keyLeftHit = false;
                    if (keyLeftPressed && gamePad.DPad.Left == ButtonState.Released)
                    {
                        keyLeftHit = true;
                        keyLeftPressed = false;
                    }

                    if (gamePad.DPad.Right == ButtonState.Pressed)
                    {
                        keyRightPressed = true;
                    }
                    keyRightHit = false;
                    if (keyRightPressed && gamePad.DPad.Right == ButtonState.Released)
                    {
                        keyRightHit = true;
                        keyRightPressed = false;
                    }

                    // The A button drives the Enter latch, so menus reading keyEnterHit react to A
                    // on a gamepad.
                    if (gamePad.Buttons.A == ButtonState.Pressed)
                    {
                        keyEnterPressed = true;
                    }
                    keyEnterHit = false;
                    if (keyEnterPressed && gamePad.Buttons.A == ButtonState.Released)
                    {
                        keyEnterHit = true;
                        keyEnterPressed = false;
                    }

                    // Back drives both the Escape and the Back latch, so one release sets
                    // keyEscapeHit and keyBackHit on the same frame.
                    if (gamePad.Buttons.Back == ButtonState.Pressed)
                    {
                        keyEscapePressed = true;
                    }
                    keyEscapeHit = false;
                    if (keyEscapePressed && gamePad.Buttons.Back == ButtonState.Released)
                    {
                        keyEscapeHit = true;
                        keyEscapePressed = false;
                    }

                    // Y drives both the Inventory and the Y latch, so one release sets both hit
                    // flags.
                    if (gamePad.Buttons.Y == ButtonState.Pressed)
                    {
                        keyInventoryPressed = true;
                    }
                    keyInventoryHit = false;
                    if (keyInventoryPressed && gamePad.Buttons.Y == ButtonState.Released)
                    {
                        keyInventoryHit = true;
                        keyInventoryPressed = false;
                    }

                    if (gamePad.Buttons.Start == ButtonState.Pressed)
                    {
                        keyStartPressed = true;
                    }
                    keyStartHit = false;
                    if (keyStartPressed && gamePad.Buttons.Start == ButtonState.Released)
                    {
                        keyStartHit = true;
                        keyStartPressed = false;
                    }

                    // Right shoulder is the TR latch, left shoulder the TL latch; updateGame uses
                    // keyTRHit to put away the current item.
                    if (gamePad.Buttons.RightShoulder == ButtonState.Pressed)
                    {
                        keyTRPressed = true;
                    }
                    keyTRHit = false;
                    if (keyTRPressed && gamePad.Buttons.RightShoulder == ButtonState.Released)
                    {
                        keyTRHit = true;
                        keyTRPressed = false;
                    }

                    if (gamePad.Buttons.LeftShoulder == ButtonState.Pressed)
                    {
                        keyTLPressed = true;
                    }
                    keyTLHit = false;
                    if (keyTLPressed && gamePad.Buttons.LeftShoulder == ButtonState.Released)
                    {
                        keyTLHit = true;
                        keyTLPressed = false;
                    }

                    if (gamePad.Buttons.Y == ButtonState.Pressed)
                    {
                        keyYPressed = true;
                    }
                    keyYHit = false;
                    if (keyYPressed && gamePad.Buttons.Y == ButtonState.Released)
                    {
                        keyYHit = true;
                        keyYPressed = false;
                    }

                    if (gamePad.Buttons.X == ButtonState.Pressed)
                    {
                        keyXPressed = true;
                    }
                    keyXHit = false;
                    if (keyXPressed && gamePad.Buttons.X == ButtonState.Released)
                    {
                        keyXHit = true;
                        keyXPressed = false;
                    }


                    if (gamePad.Buttons.Back == ButtonState.Pressed)
                    {
                        keyBackPressed = true;
                    }
                    keyBackHit = false;
                    if (keyBackPressed && gamePad.Buttons.Back == ButtonState.Released)
                    {
                        keyBackHit = true;
                        keyBackPressed = false;
                    }


                    if (gamePad.Buttons.B == ButtonState.Pressed)
                    {
                        keyBPressed = true;
                    }
                    keyBHit = false;
                    if (keyBPressed && gamePad.Buttons.B == ButtonState.Released)
                    {
                        keyBHit = true;
                        keyBPressed = false;
                    }
                }
                else
                {
                    
                    // The keyboard branch updates only nine controls: arrows, Enter, Escape, V for
                    // inventory, S for start and C for the X action. The B, Y, Back and shoulder
                    // flags are not touched here and keep their last values.
                    if (keys.IsKeyDown(Keys.Up))
                    {
                        keyUpPressed = true;
                    }
                    keyUpHit = false;
                    if (keyUpPressed && keys.IsKeyUp(Keys.Up))
                    {
                        keyUpHit = true;
                        keyUpPressed = false;
                    }

                    if (keys.IsKeyDown(Keys.Down))
                    {
                        keyDownPressed = true;
                    }
                    keyDownHit = false;
                    if (keyDownPressed && keys.IsKeyUp(Keys.Down))
                    {
                        keyDownHit = true;
                        keyDownPressed = false;
                    }

                    if (keys.IsKeyDown(Keys.Left))
                    {
                        keyLeftPressed = true;
                    }
                    keyLeftHit = false;
                    if (keyLeftPressed && keys.IsKeyUp(Keys.Left))
                    {
                        keyLeftHit = true;
                        keyLeftPressed = false;
                    }

                    if (keys.IsKeyDown(Keys.Right))
                    {
                        keyRightPressed = true;
                    }
                    keyRightHit = false;
                    if (keyRightPressed && keys.IsKeyUp(Keys.Right))
                    {
                        keyRightHit = true;
                        keyRightPressed = false;
                    }

                    if (keys.IsKeyDown(Keys.Enter))
                    {
                        keyEnterPressed = true;
                    }
                    keyEnterHit = false;
                    if (keyEnterPressed && keys.IsKeyUp(Keys.Enter))
                    {
                        keyEnterHit = true;
                        keyEnterPressed = false;
                    }

                    if (keys.IsKeyDown(Keys.Escape))
                    {
                        keyEscapePressed = true;
                    }
                    keyEscapeHit = false;
                    if (keyEscapePressed && keys.IsKeyUp(Keys.Escape))
                    {
                        keyEscapeHit = true;
                        keyEscapePressed = false;
                    }

                    if (keys.IsKeyDown(Keys.V))
                    {
                        keyInventoryPressed = true;
                    }
                    keyInventoryHit = false;
                    if (keyInventoryPressed && keys.IsKeyUp(Keys.V))
                    {
                        keyInventoryHit = true;
                        keyInventoryPressed = false;
                    }

                    if (keys.IsKeyDown(Keys.S))
                    {
                        keyStartPressed = true;
                    }
                    keyStartHit = false;
                    if (keyStartPressed && keys.IsKeyUp(Keys.S))
                    {
                        keyStartHit = true;
                        keyStartPressed = false;
                    }

                    // C stands in for the gamepad X button, so shop, save point and teleporter
                    // entry work from the keyboard through keyXHit.
                    if (keys.IsKeyDown(Keys.C))
                    {
                        keyXPressed = true;
                    }
                    keyXHit = false;
                    if (keyXPressed && keys.IsKeyUp(Keys.C))
                    {
                        keyXHit = true;
                        keyXPressed = false;
                    }
                }

                #endregion

                #region Control Game Play

                // Controls go to the player only once gameplay has run and only in GameLoop,
                // InventoryMenu or ShopMenu.
                if (gameRunning == true)
                {
                    if (gameState == GameState.GameLoop || gameState == GameState.InventoryMenu || gameState == GameState.ShopMenu)
                    {
                        // Every control is cleared first so the array reflects only what is held
                        // this frame.
                        for (int i = 0; i < (int)Controls.Count; i++)
                        {
                            player.controls[i] = false;
                        }

                        if (gamePad.IsConnected == true && preferKeyboard == false)
                        {
                            // Stick tilt needed to count as a direction; either stick's vertical
                            // axis can drive up and down.
                            float directionHeldMin = 0.20f;

                            // Up is set when the D-pad is up or either stick's Y is above 0.20;
                            // the empty branch is the not-held case.
                            if (gamePad.DPad.Up != ButtonState.Pressed && gamePad.ThumbSticks.Left.Y <= directionHeldMin && gamePad.ThumbSticks.Right.Y <= directionHeldMin)
                            {
                            }
                            else
                            {
                                player.controls[(int)Controls.Up] = true;
                            }

                            // Down mirrors Up: D-pad down or either stick's Y below -0.20.
                            if (gamePad.DPad.Down != ButtonState.Pressed && gamePad.ThumbSticks.Left.Y >= -directionHeldMin && gamePad.ThumbSticks.Right.Y >= -directionHeldMin)
                            {
                            }
                            else
                            {
                                player.controls[(int)Controls.Down] = true;
                            }

                            // While up or down is held, sideways needs a left-stick tilt past 0.40
                            // instead of 0.20.
                            if (player.controls[(int)Controls.Up] == true || player.controls[(int)Controls.Down] == true)
                            {
                                directionHeldMin = 0.40f;
                            }

                            if (gamePad.DPad.Left != ButtonState.Pressed && gamePad.ThumbSticks.Left.X >= -directionHeldMin)
                            {
                            }
                            else
                            {
                                // horizontalAmount is the left stick's sideways magnitude, so a
                                // stick X of -0.7 gives 0.7; it is 1 when the D-pad is used, and
                                // stick input only reaches here past the threshold.
                                player.horizontalAmount = 1;
                                if (System.Math.Abs(gamePad.ThumbSticks.Left.X) > 0)
                                {
                                    player.horizontalAmount = System.Math.Abs(gamePad.ThumbSticks.Left.X);
                                }
                                if (gamePad.DPad.Left == ButtonState.Pressed)
                                {
                                    player.horizontalAmount = 1;
                                }
                                player.controls[(int)Controls.Left] = true;
                            }
                            if (gamePad.DPad.Right != ButtonState.Pressed && gamePad.ThumbSticks.Left.X <= directionHeldMin)
                            {
                            }
                            else
                            {
                                player.horizontalAmount = 1;
                                if (System.Math.Abs(gamePad.ThumbSticks.Left.X) > 0)
                                {
                                    player.horizontalAmount = System.Math.Abs(gamePad.ThumbSticks.Left.X);
                                }
                                if (gamePad.DPad.Right == ButtonState.Pressed)
                                {
                                    player.horizontalAmount = 1;
                                }
                                player.controls[(int)Controls.Right] = true;
                            }

                            if (gamePad.Buttons.A == ButtonState.Pressed)
                            {
                                player.controls[(int)Controls.Jump] = true;
                            }

                            // Digging on X is blocked while the player stands over the shop or a
                            // save point, where X opens those screens instead.
                            if (gamePad.Buttons.X == ButtonState.Pressed)
                            {
                                if (player.isOverShop == false)
                                {
                                    if (player.isOverSavePoint == false)
                                    {
                                        player.controls[(int)Controls.Drill] = true;
                                    }
                                }
                            }

                            // StopElevator is on only while the left shoulder is held.
                            player.controls[(int)Controls.StopElevator] = false;
                            if (gamePad.Buttons.LeftShoulder == ButtonState.Pressed)
                            {
                                player.controls[(int)Controls.StopElevator] = true;
                            }

                            // Use fires only on the frame B is released, not while it is held.
                            if (keyBHit == true)
                            {
                                player.controls[(int)Controls.Use] = true;
                            }
                        }
                        else
                        {
                            // Keyboard movement always uses full horizontal speed, and movement,
                            // jump and dig follow held keys, not release edges.
                            player.horizontalAmount = 1;

                            if (keys.IsKeyDown(Keys.Left))
                            {
                                player.controls[(int)Controls.Left] = true;
                            }

                            if (keys.IsKeyDown(Keys.Right))
                            {
                                player.controls[(int)Controls.Right] = true;
                            }

                            if (keys.IsKeyDown(Keys.Up))
                            {
                                player.controls[(int)Controls.Up] = true;
                            }

                            if (keys.IsKeyDown(Keys.Down))
                            {
                                player.controls[(int)Controls.Down] = true;
                            }

                            if (keys.IsKeyDown(Keys.Z))
                            {
                                player.controls[(int)Controls.Jump] = true;
                            }

                            if (keys.IsKeyDown(Keys.X))
                            {
                                // On the keyboard, digging is also blocked while the player
                                // touches a teleporter.
                                if (player.isOverShop == false && player.isOverSavePoint == false && player.TouchingTeleporter == false)
                                {
                                    player.controls[(int)Controls.Drill] = true;
                                }
                            }

                            if (keyBHit == true)
                            {
                                player.controls[(int)Controls.Use] = true;
                            }
                        }

                        // Inventory is requested on the release edge of its control; updateGame
                        // turns this into the inventory state.
                        player.controls[(int)Controls.Inventory] = false;
                        if (keyInventoryHit == true)
                        {
                            player.controls[(int)Controls.Inventory] = true;
                        }
                    }
                }

                #endregion

                #region Menu Handling
                // With a menu open the game world is not updated at all; only the menu's update
                // runs this frame.
                if (currentMenu != null)
                {
                    // Presence shows "at menu" for every menu except the inventory.
                    if (gameState != GameState.InventoryMenu)
                    {
                        if (gamer != null)
                        {
                            gamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                            gamer.Presence.PresenceValue = 0;
                        }
                    }

                    GamePad.SetVibration(currentPlayer, 0.0f, 0.0f);
                    currentMenu.update(deltaTime);
                    base.Update(gameTime);
                    return;
                }
                #endregion

                // Menus for every other state were built earlier in this frame, so without a menu
                // only GameLoop and ExitGame are expected here; anything else throws.
                switch (gameState)
                {
                    case (GameState.GameLoop):
                        {
                            updateGame(deltaTime, deltaMS);
                            break;
                        }
                    case (GameState.ExitGame):
                        {
                            Exit();
                            break;
                        }
                    default:
                        {
                            throw new Exception("Game is in a state that has not been handled.");
                        }
                }
            }

            base.Update(gameTime);
        }

        private void updateGame(float deltaTime, float deltaMS)
        {

            // The first gameplay frame marks the game as running, which enables control mapping
            // and drawGame.
            if (gameRunning == false)
            {
                gameRunning = true;
            }

            // If the user's music has taken over, the intro is stopped; a failure to stop is
            // ignored.
            if (!MediaPlayer.GameHasControl)
            {
                if (introMusicInstance != null && introMusicInstance.State == SoundState.Playing)
                {
                    try
                    {
                        introMusicInstance.Stop();
                    }
                    catch (Exception)
                    {
                    }
                }

            }
                     

            // While signed in, presence shows the player's score.
            if (gamer != null)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.Score;
                gamer.Presence.PresenceValue = player.Score;
            }

            // A pending elevator call from another class is carried out here, which clears the
            // flag.
            if (callElevators)
            {
                elevatorsCall();
            }

            swirlSprite.update(deltaMS);

            // Vibration follows rumbleAmount, which drawGame sets from the previous frame's shake.
            GamePad.SetVibration(currentPlayer, rumbleAmount, rumbleAmount);

            #region Music Controlling

            // Above ground means the player's Y is above the top of row earthTop + 1; this sets
            // AboveGround and drives the music crossfade.
            if (player.position.Y < (earthTop + 1) * World.tileSize)
            {
                player.AboveGround = true;
                if (MediaPlayer.GameHasControl)
                {
                    if (aboveMusicInstance == null)
                    {
                        try
                        {
                            // Above-ground music starts silent and looping, then fades in on later
                            // frames.
                            aboveMusicInstance = aboveMusic.Play(0.0f, 0.25f, 0.0f, true);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        // Fades in at musicVolume * 2 per second, capped at musicVolume.
                        aboveMusicInstance.Volume += musicVolume * 2 * deltaTime;
                        if (aboveMusicInstance.Volume > musicVolume)
                        {
                            aboveMusicInstance.Volume = musicVolume;
                        }
                    }

                    if (belowMusicInstance != null)
                    {
                        // Underground music fades out at the same rate; at zero it is stopped and
                        // a new random track is chosen for the next descent, with its play count
                        // reset.
                        belowMusicInstance.Volume -= musicVolume * 2 * deltaTime;
                        if (belowMusicInstance.Volume <= 0.0f)
                        {
                            belowMusicInstance.Stop();
                            belowMusicInstance = null;
                            belowCurrentMusic = (int)(rnd.NextDouble() * belowMusic.Length);
                            // NextDouble is below 1, so the index already stays within 0 to 3;
                            // this guard maps an index equal to the length back to 0.
                            if (belowCurrentMusic == belowMusic.Length)
                            {
                                belowCurrentMusic = 0;
                            }
                            belowMusicLoopCount = 0;
                        }
                    }
                }
            }
            else
            {
                player.AboveGround = false;
                if (MediaPlayer.GameHasControl)
                {
                    if (aboveMusicInstance != null)
                    {
                        // Above-ground music fades out and is dropped once silent.
                        aboveMusicInstance.Volume -= musicVolume * 2 * deltaTime;
                        if (aboveMusicInstance.Volume <= 0.0f)
                        {
                            aboveMusicInstance.Stop();
                            aboveMusicInstance = null;
                        }
                    }

                    if (belowMusicInstance == null)
                    {
                        try
                        {
                            // Underground tracks start silent and do not loop; a finished track is
                            // handled in the branch below.
                            belowMusicInstance = belowMusic[belowCurrentMusic].Play(0.0f, 0.00f, 0.0f, false);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        // Once the fade-in reaches full volume, a track that has stopped counts as
                        // one completed play.
                        belowMusicInstance.Volume += musicVolume * 2 * deltaTime;
                        if (belowMusicInstance.Volume >= musicVolume)
                        {
                            belowMusicInstance.Volume = musicVolume;
                            if (belowMusicInstance.State == SoundState.Stopped)
                            {
                                belowMusicLoopCount++;
                                int maxLoopsInSong = 5;
                                // Tracks 1 and 2 change after two plays, the others after five;
                                // the new pick is random and may be the same track again.
                                if (belowCurrentMusic == 1 || belowCurrentMusic == 2)
                                {
                                    maxLoopsInSong = 2;
                                }
                                if (belowMusicLoopCount >= maxLoopsInSong)
                                {
                                    belowCurrentMusic = (int)(rnd.NextDouble() * belowMusic.Length);
                                    if (belowCurrentMusic == belowMusic.Length)
                                    {
                                        belowCurrentMusic = 0;
                                    }

                                    belowMusicLoopCount = 0;
                                }
                                try
                                {
                                    // The next play starts at full volume with no fade, since the
                                    // previous instance had already reached it.
                                    belowMusicInstance = belowMusic[belowCurrentMusic].Play(musicVolume, 0.0f, 0.0f, false);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                    }
                }
            }

            #endregion

            // Back, Start or Escape released in gameplay opens the main menu.
            if (keyBackHit || keyStartHit || keyEscapeHit)
            {
                setGameState(GameState.MainMenu);
            }

            #region Zero Energy Check
            if (!player.AboveGround)
            {
                // Holding both triggers past 0.1 underground opens the reset menu; the gamepad is
                // read directly here, even when preferKeyboard is on.
                GamePadState gamePad = GamePad.GetState(currentPlayer);
                if (gamePad.Triggers.Left > 0.1f)
                {
                    if (gamePad.Triggers.Right > 0.1f)
                    {
                        setGameState(GameState.PlayerResetMenu);
                    }
                }
            }
            #endregion

            #region Tutorial Elements

            //reset stuff
            tileData[(int)TILE_TYPE.COBALT].maxDamage = 60;

            // Digging effort scales with depth as a fraction of the map's pixel height, measured
            // from the top of the map: with 1500 rows, row 400 gives about 0.27, so weak dirt
            // needs 12, strong dirt 36 and cobalt 60.
            if (player.position.Y / (worldHeight * World.tileSize) < 0.1f)
            {
                // In the top tenth both weak dirt and cobalt drop to their lightest values; cobalt
                // stays at 6 down to the fifth of the map, then returns to 60.
                tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage = 3f;
                tileData[(int)TILE_TYPE.COBALT].maxDamage = 6f;
            }
            else if (player.position.Y / (worldHeight * World.tileSize) < 0.2f)
            {
                tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage = 6f;
                tileData[(int)TILE_TYPE.COBALT].maxDamage = 6f;
            }
            else if (player.position.Y / (worldHeight * World.tileSize) < 0.3f)
            {
                tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage = 12f;
            }
            else if (player.position.Y / (worldHeight * World.tileSize) < 0.4f)
            {
                tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage = 24f;
            }
            else if (player.position.Y / (worldHeight * World.tileSize) < 0.5f)
            {
                tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage = 48f;
            }
            else if (player.position.Y / (worldHeight * World.tileSize) < 0.6f)
            {
                tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage = 100f;
            }
            else if (player.position.Y / (worldHeight * World.tileSize) < 0.7f)
            {
                // Weak dirt is not reset each frame, so at 0.7 of the depth and below it keeps the
                // value it last had.
                tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage = 150f;
            }
            // Strong dirt always takes three times whatever weak dirt needs this frame.
            tileData[(int)TILE_TYPE.DIRT_STRONG].maxDamage = (tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage * 3);

            // Each tutorial below fires once: it requests the tutorial state, stores a screen
            // number and sets its flag. If several fire in one frame, the last number stored is
            // the one shown while all their flags end up set.
            if (playerUsedDrill == false)
            {
                if (gameState == GameState.GameLoop && player.getCurrentDigItem() != null)
                {
                    if (player.getCurrentDigItem().itemType == ItemType.Drill)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 8;
                        playerUsedDrill = true;
                    }
                }
            }

            if (playerUsedLadder == false)
            {
                if (gameState == GameState.GameLoop && player.getCurrentItem() != null)
                {
                    if (player.getCurrentItem().itemType == ItemType.Ladder)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 10;
                        playerUsedLadder = true;
                    }
                }
            }

            if (playerUsedElevator == false)
            {
                if (gameState == GameState.GameLoop && player.getCurrentItem() != null)
                {
                    if (player.getCurrentItem().itemType == ItemType.Elevator)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 11;
                        playerUsedElevator = true;
                    }
                }
            }

            if (playerUsedGrabHook == false)
            {
                if (gameState == GameState.GameLoop && player.getCurrentItem() != null)
                {
                    if (player.getCurrentItem().itemType == ItemType.GrabHook)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 12;
                        playerUsedGrabHook = true;
                    }
                }
            }

            if (playerUsedTeleporter == false)
            {
                if (gameState == GameState.GameLoop && player.getCurrentItem() != null)
                {
                    // The teleporter tutorial checks the item's exact type, while the others check
                    // its item category.
                    if (player.getCurrentItem().type == Items.Teleporter)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 13;
                        playerUsedTeleporter = true;
                    }
                }
            }

            if (playerFoundBluePrint == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    // getItem returns -1 for an absent item, so holding the first piece of either
                    // blueprint triggers screen 14.
                    if (player.getItem(Items.BluePrint_1_1) != -1 || player.getItem(Items.BluePrint_2_1) != -1)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 14;
                        playerFoundBluePrint = true;
                    }
                }
            }

            if (playerCompletedBluePrint1 == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    if (player.getItem(Items.BluePrint_1_5) != -1)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 15;
                        playerCompletedBluePrint1 = true;
                    }
                }
            }

            if (playerCompletedBluePrint2 == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    if (player.getItem(Items.BluePrint_2_5) != -1)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 16;
                        playerCompletedBluePrint2 = true;
                    }
                }
            }

            if (playerFoundBarrier == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    // The barrier tutorials need more than 20% lantern oil and a depth past row
                    // 248 (screen 17) or row 598 (screen 21).
                    if (player.getLanternOilPercent() > 0.2f)
                    {
                        if (player.position.Y > 248 * World.tileSize)
                        {
                            setGameState(GameState.TutorialScreen);
                            tutorialScreen = 17;
                            playerFoundBarrier = true;
                        }
                    }
                }
            }
            if (playerFoundBarrierB == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    if (player.getLanternOilPercent() > 0.2f)
                    {
                        if (player.position.Y > 598 * World.tileSize)
                        {
                            setGameState(GameState.TutorialScreen);
                            tutorialScreen = 21;
                            playerFoundBarrierB = true;
                        }
                    }
                }
            }
            if (playerEnterMine == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    // Screen 22 shows when the player first drops below the top of row earthTop +
                    // 1.
                    if (player.position.Y > (earthTop + 1) * World.tileSize)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 22;
                        playerEnterMine = true;
                    }
                }
            }
            if (playerFirstDeathPitWarning == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    // Row 296 triggers the first pit warning (screen 18); rows 300, 650, 900, 1200
                    // and 1400 each trigger screen 19 once.
                    if (player.position.Y > 296 * World.tileSize)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 18;
                        playerFirstDeathPitWarning = true;
                    }
                }
            }
            if (playerReachedTeleporter == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    if (player.position.Y > 300 * World.tileSize)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 19;
                        playerReachedTeleporter = true;
                    }
                }
            }
            if (playerReachedTeleporterA == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    if (player.position.Y > 650 * World.tileSize)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 19;
                        playerReachedTeleporterA = true;
                    }
                }
            }
            if (playerReachedTeleporterB == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    if (player.position.Y > 900 * World.tileSize)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 19;
                        playerReachedTeleporterB = true;
                    }
                }
            }
            if (playerReachedTeleporterC == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    if (player.position.Y > 1200 * World.tileSize)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 19;
                        playerReachedTeleporterC = true;
                    }
                }
            }
            if (playerReachedTeleporterD == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    if (player.position.Y > 1400 * World.tileSize)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 19;
                        playerReachedTeleporterD = true;
                    }
                }
            }
            if (playerNoElevatorWarning == false)
            {
                if (gameState == GameState.GameLoop)
                {
                    // The elevator warning fires 400 rows above the bottom, row 1100 on a 1500-row
                    // map.
                    if (player.position.Y >= (worldHeight - 400) * World.tileSize)
                    {
                        setGameState(GameState.TutorialScreen);
                        tutorialScreen = 20;
                        playerNoElevatorWarning = true;
                    }
                }
            }
            // Barrier drillability is recomputed every frame: type 1 opens when the player's first
            // pick axe found is level 2 or more.
            tileData[(int)TILE_TYPE.BARRIER_1].isDrillable = false;
            int targetPickItem = player.getItem(ItemType.PickAxe);
            if (targetPickItem > -1)
            {
                int requiredDrillLevel = 2;
                if (player.getItems()[targetPickItem].level >= requiredDrillLevel)
                {
                    tileData[(int)TILE_TYPE.BARRIER_1].isDrillable = true;
                }
            }

            // Type 2 opens only when the active dig tool is a drill of level 2 or more.
            tileData[(int)TILE_TYPE.BARRIER_2].isDrillable = false;

            if (player.getCurrentDigItem() != null
                && player.getCurrentDigItem().itemType == ItemType.Drill)
            {
                int requiredDrillLevel = 2;
                if (player.getCurrentDigItem().level >= requiredDrillLevel)
                {
                    tileData[(int)TILE_TYPE.BARRIER_2].isDrillable = true;
                }
            }
            #endregion

            #region Player Controls

            // An inventory request switches state and clears the control so it does not repeat.
            if (gameState != GameState.InventoryMenu)
            {
                if (player.controls[(int)Controls.Inventory])
                {
                    player.controls[(int)Controls.Inventory] = false;
                    setGameState(GameState.InventoryMenu);
                }
            }

            // X released while touching a teleporter opens the teleporter menu.
            if (keyXHit == true && player.TouchingTeleporter)
            {
                setGameState(GameState.TeleporterMenu);
            }

            // The player moves after controls are set; a death seen here opens the unconscious
            // menu.
            player.update(deltaTime, (int)deltaMS, world);
            if (player.isDead)
            {
                setGameState(GameState.PlayerUnconsciousMenu);
            }

            #endregion

            #region Ropes
            // Ropes are active inside a box three views wide and three high, centred on the view:
            // a 1280 by 720 view gives 3840 by 2160.
            Rectangle cameraRect = new Rectangle((int)(camera.X - cameraSize.X), (int)(camera.Y - cameraSize.Y), (int)(cameraSize.X * 3), (int)(cameraSize.Y * 3));

            // These flags are rebuilt from the ropes every frame.
            player.TouchRope = false;
            player.OnElevator = false;
            Boolean updateRope = false;
            for (int i = 0; i < ropes.Count; i++)
            {
                updateRope = false;
                if (ropes[i].getRectangle().Intersects(cameraRect))
                {
                    updateRope = true;
                }
                else
                {
                    // Ropes outside the box still update while being called, while carrying the
                    // player or while touching the player.
                    if (ropes[i].PlayerCalling || ropes[i].PlayerOn)
                    {
                        updateRope = true;
                    }
                    else if (ropes[i].getRectangle().Intersects(player.getRectangle()))
                    {
                        updateRope = true;
                    }

                }

                if (updateRope == true)
                {
                    if (ropes[i].getRectangle().Intersects(player.getRectangle()))
                    {
                        player.TouchRope = true;
                    }

                    // Grows the player's box by one tile on every side; any rope within it is
                    // marked as called.
                    Rectangle playerBoundsRaised = player.getRectangle();
                    playerBoundsRaised.X -= World.tileSize;
                    playerBoundsRaised.Y -= World.tileSize;
                    playerBoundsRaised.Width += World.tileSize * 2;
                    playerBoundsRaised.Height += World.tileSize * 2;

                    if (ropes[i].getRectangle().Intersects(playerBoundsRaised))
                    {
                        ropes[i].PlayerCalling = true;
                    }

                    ropes[i].TopPlatformExist = false;
                    if (ropes[i].PlayerOn == false)
                    {
                        // The platform is a half-tile strip one tile below the rope's top; a
                        // player touching it lands on it unless the player is riding that rope.
                        Rectangle platformTop = ropes[i].getRectangle();
                        platformTop.Y += World.tileSize;
                        platformTop.Height = World.tileSize / 2;
                        if (player.getRectangle().Intersects(platformTop))
                        {
                            player.position.Y = platformTop.Y - player.size.Y;
                            // If the landing pushes the player into solid map, the player moves to
                            // just inside the platform's left edge.
                            if (world.objectMapSolidOverlap(player))
                            {
                                player.position.X = platformTop.X + 1;
                            }
                            player.touchingFloor = true;
                            // Landing faster than the maximum fall speed kills the player and
                            // calls every elevator.
                            if (player.velocity.Y > Player.maxFallSpeed)
                            {
                                player.DiedByFall = true;
                                player.kill();
                                elevatorsCall();
                            }
                            player.velocity.Y = 0;
                        }
                        ropes[i].TopPlatformExist = true;
                    }
                    ropes[i].move(0.5f);
                    ropes[i].update(deltaTime);
                    if (ropes[i].playerElevatorCollision(player))
                    {
                        player.OnElevator = true;
                    }

                    // Dirt boulders touching an active rope are deleted; j steps back after
                    // RemoveAt so the next boulder is not skipped.
                    for (int j = 0; j < world.getBoulders().Count; j++)
                    {
                        if (world.getBoulders()[j].type == BoulderType.Dirt)
                        {
                            if (ropes[i].getRectangle().Intersects(world.getBoulders()[j].getRectangle()))
                            {
                                world.getBoulders().RemoveAt(j);
                                j--;
                            }
                        }
                    }
                }
            }
            #endregion

            #region Camera Fixes

            // The world wraps horizontally by worldWidth - 1 tiles, and the camera moves by the
            // same amount so the view does not jump: a player at X -5 lands 63 tiles to the right.
            if (player.position.X < 0)
            {
                player.position.X += (worldWidth - 1) * World.tileSize;
                camera.X += (worldWidth - 1) * World.tileSize;
            }
            if (player.position.X > worldWidth * World.tileSize)
            {
                player.position.X -= (worldWidth - 1) * World.tileSize;
                camera.X -= (worldWidth - 1) * World.tileSize;

            }

            #endregion

            #region World Objects

            // Player code requests a rope; it is placed at the tile holding the player's centre,
            // with the requested length.
            if (player.AddRope)
            {
                player.AddRope = false;
                ropes.Add(new Rope((int)(player.position.X + (player.size.X / 2)) / World.tileSize, (int)(player.position.Y + (player.size.Y / 2)) / World.tileSize, player.AddRopeLength, world));
            }

            // Reveals unknown tiles around the player's centre.
            world.uncoverUnknown(new Vector2(player.position.X + (player.size.X / 2), player.position.Y + player.size.Y / 2));

            // Rebuilt in the scenery loop below, which only runs the shop and save checks while
            // above ground.
            player.isOverShop = false;
            player.isOverSavePoint = false;

            for (int i = 0; i < scenery.Count; i++)
            {
                scenery[i].update(deltaTime);
                if (player.AboveGround)
                {
                    if (scenery[i].getSceneryType() == SceneryType.Shop)
                    {
                        if (scenery[i].getRectangle().Intersects(player.getRectangle()))
                        {
                            player.isOverShop = true;
                            if (keyXHit)
                            {
                                // Clears these hits so nothing later in this frame acts on the
                                // same release.
                                keyXHit = false;
                                keyYHit = false;
                                keyBHit = false;
                                setGameState(GameState.ShopMenu);

                                Boolean canGetDrill = false; // has pick axe / next drill axe
                                Boolean alreadyHasDrill = false; // has drill

                                // canGetDrill means the active tool is a drill or a level 2+ pick
                                // axe; alreadyHasDrill means a drill of level 2+ is held.
                                if (player.getCurrentDigItem().itemType == ItemType.Drill
                                    || (player.getCurrentDigItem().itemType == ItemType.PickAxe
                                        && player.getCurrentDigItem().level >= 2))
                                {
                                    canGetDrill = true;
                                    int drillSlot = player.getItem(ItemType.Drill);
                                    if (drillSlot > -1)
                                    {
                                        Item drillItem = player.getItems()[drillSlot];
                                        if (drillItem != null
                                            && drillItem.level >= 2)
                                        {
                                            alreadyHasDrill = true;
                                        }
                                    }
                                }

                                if (canGetDrill == false || alreadyHasDrill == false)
                                {
                                    List<Item> playerItems = player.getItems();
                                    int totalMoneyOnPlayer = 0;
                                    for (int j = 0; j < playerItems.Count; j++)
                                    {
                                        // Sellable items count at half their value, truncated by
                                        // integer division.
                                        if ((playerItems[j].usage & ItemUse.Sellable) > 0)
                                        {
                                            totalMoneyOnPlayer += playerItems[j].value / 2;
                                        }
                                    }
                                    totalMoneyOnPlayer += player.getMoney();

                                    // The reachable worth adds the map's resource value in the
                                    // band the player can dig now: from the surface to the first
                                    // barrier, or between the barriers.
                                    if (canGetDrill == false)
                                    {
                                        totalMoneyOnPlayer += world.getTotalResourceValue(earthTop, World.barrier1Depth);
                                    }
                                    else if (alreadyHasDrill == false)
                                    {
                                        totalMoneyOnPlayer += world.getTotalResourceValue(World.barrier1Depth, World.barrier2Depth);
                                    }
                                    if (canGetDrill == false)
                                    {
                                        // Money is topped up in 200 steps until the worth reaches
                                        // 25,000: a worth of 24,100 takes five steps, adding
                                        // 1,000.
                                        while (totalMoneyOnPlayer < 25000)
                                        {
                                            player.increaseMoney(200);
                                            totalMoneyOnPlayer += 200;
                                        }
                                    }
                                    else if (alreadyHasDrill == false)
                                    {
                                        // Past the first barrier without a level 2 drill, the
                                        // top-up is 5,000 at a time up to 500,000.
                                        while (totalMoneyOnPlayer < 500000)
                                        {
                                            player.increaseMoney(5000);
                                            totalMoneyOnPlayer += 5000;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (scenery[i].getSceneryType() == SceneryType.SavePoint)
                    {
                        Rectangle saveBounds = scenery[i].getRectangle();
                        // Dividing X by 0.96 moves the box right about 4%: X 1000 becomes 1041.
                        saveBounds.X = (int)((float)saveBounds.X / 0.96f);//The width is to large at start
                        if (saveBounds.Intersects(player.getRectangle()))
                        {
                            player.isOverSavePoint = true;
                            if (keyXHit)
                            {
                                keyXHit = false;
                                keyYHit = false;
                                keyBHit = false;
                                setGameState(GameState.SaveMenu);
                            }
                        }
                    }
                }

                if (scenery[i].getSceneryType() == SceneryType.Tree)
                {
                    // Trees are pinned to the ground line every frame.
                    scenery[i].position.Y = (earthTop + 1) * World.tileSize;
                    scenery[i].position.Y -= (treeTrunk.Height - 1);
                }
                else if (scenery[i].getSceneryType() == SceneryType.Crystal)
                {
                    Rectangle cBounds = scenery[i].getRectangle();
                    // Grows the crystal's box by half from the same top-left corner, so it reaches
                    // further right and down: 40 by 60 becomes 60 by 90.
                    cBounds.Width = (int)((float)cBounds.Width * 1.5);
                    cBounds.Height = (int)((float)cBounds.Height * 1.5);
                    // Fires once until newMine or a new game clears foundCrystal.
                    if (cBounds.Intersects(player.getRectangle()) && foundCrystal == false)
                    {
                        foundCrystal = true;
                        setGameState(GameState.FoundCrystalMenu);
                    }
                }
            }

            for (int i = 0; i < objectList.Count; i++)
            {
                objectList[i].update(deltaTime);
            }

            // Checks boulder hits on the player before the world update moves boulders this frame.
            world.isBoulderHittingPlayer(player);

            world.update(deltaTime);

            #endregion

            #region Debug

            KeyboardState keys = Keyboard.GetState();
            // The B key or a right-shoulder release puts the current item away, matching the HUD's
            // put-away prompt; the keyboard is read directly here.
            if (keys.IsKeyDown(Keys.B) || keyTRHit == true)
            {
                player.setCurrentItem(-1);
            }

            #endregion

            partSys.update(deltaTime, world);
        }

        #endregion

        //-----------------------
        //-- Draw Methods
        #region Draw Methods

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The view size is taken from the viewport every frame, overriding any size a save
            // restored.
            cameraSize.X = getScreenWidth();
            cameraSize.Y = getScreenHeight();

            Boolean overrideBaseDraw = false;
            // Same condition Update uses to freeze the game; the controller number is shown
            // 1-based.
            if (GamePad.GetState(currentPlayer).IsConnected == false && preferKeyboard == false && gameState != GameState.SplashScreen)
            {
                graphics.GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin();
                // Draws an empty backing panel 3 screen heights wide and 1 high behind the
                // message.
                drawMessage(spriteBatch, new Vector2(3, 1), "", 1f);
                spriteBatch.DrawString(guiFonts[getFontSize(18)], "Controller " + ((int)currentPlayer + 1).ToString() + " has been disconnected...", new Vector2((getScreenWidth() / 2) - (196 * screenScale), (getScreenHeight() / 2)), Color.White);
                spriteBatch.End();
            }
            else if (currentMenu != null)
            {
                // These menus show the game world behind them once a player exists; for other menu
                // states only the menu's own draw runs here.
                if (gameState == GameState.LoadMenu
                    || gameState == GameState.MainMenu
                    || gameState == GameState.OptionsMenu
                    || gameState == GameState.SaveMenu
                    || gameState == GameState.HelpScreen
                    || gameState == GameState.SplashScreen)
                {
                    if (player != null)
                    {
                        drawGame(gameTime);
                    }
                }
                currentMenu.draw(spriteBatch, gameTime);
            }
            else if (gameState == GameState.GameLoop)
            {
                graphics.GraphicsDevice.Clear(Color.Black);
                drawGame(gameTime);
            }
            else
            {
                // No menu and not in gameplay: base.Draw is skipped for this frame.
                overrideBaseDraw = true;
            }


            if (generalFader > 0)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                if (!player.isDead)
                {
                    // The overlay alpha is 255 * generalFader, so a fader of 0.5 gives 127;
                    // nothing is drawn while the player is dead.
                    spriteBatch.Draw(dark, new Rectangle(0, 0, getScreenWidth(), getScreenHeight()), new Color(255, 255, 255, (byte)(255f * generalFader)));
                }
                spriteBatch.End();
            }

            if (overrideBaseDraw == false)
            {
                base.Draw(gameTime);
            }
        }

        public void drawMessage(SpriteBatch spriteBatch, Vector2 size, String message, float alpha)
        {
            byte oldA = menuColour.A;
            // The shared panel colour is dimmed by alpha for this draw and restored at the end.
            menuColour.A = (byte)(menuColour.A * alpha);
            // Size is in units of screen height, centred: on 1280 by 720, size (3, 1) gives a 2160
            // by 720 panel at X -440, Y 0.
            Rectangle messageBounds = new Rectangle((int)((0.5f * getScreenWidth()) - ((size.X / 2 * getScreenHeight()))), (int)((0.5f - (size.Y / 2)) * getScreenHeight()), (int)(size.X * getScreenHeight()), (int)(size.Y * getScreenHeight()));
            spriteBatch.Draw(menuTexture, messageBounds, menuColour);
            drawString(spriteBatch, 16, message, new Vector2(messageBounds.X, messageBounds.Y), new Color(255, 255, 255, alpha * 255));
            menuColour.A = oldA;
        }

        private void drawGUI(GameTime gameTime)
        {
            // HUD starts 10% in from the left and top edges.
            int xPos = (int)(0.1f * (float)getScreenWidth());
            int yPos = (int)(0.1f * (float)getScreenHeight());
            
            // The HUD is drawn only in GameLoop, so the cave-in check at the end also runs only
            // then.
            if(gameState != GameState.GameLoop)
            {
                return;
            }
            
            Rectangle guiPart;
            guiPart = new Rectangle();

            yPos += (int)(16 * screenScale);            
            Color colour;

            // Meter bars are scaled against the largest item, 600 pixels for the colossal size and
            // 2400 in trial mode.
            float meterWidth = 600;
            if (Guide.IsTrialMode)
            {
                meterWidth = 2400;
            }

            #region Oil Meter
            if (player.getLanternOilMaximum() > 0)
            {
                // The bar's full length is the player's capacity over the colossal capacity times
                // the meter width: a quarter of colossal gives 150 pixels before screenScale.
                float fullWidth = (float)player.getLanternOilMaximum() / (float)Item.getLanternCapacity(Items.LanternColossal) * meterWidth;
                guiPart = new Rectangle(xPos + (int)(32 * screenScale), yPos, (int)(fullWidth * screenScale), (int)(16 * screenScale));
                colour = Color.Black;
                colour.A = 192;
                spriteBatch.Draw(meter, guiPart, colour);
                guiPart.X = xPos + (int)(32 * screenScale);
                guiPart.Y = yPos;
                guiPart.Width = (int)(178 * screenScale);
                guiPart.Height = (int)(16 * screenScale);
                colour = Color.Blue;
                colour.R = 20;
                colour.G = 20;
                // Filled length follows the remaining oil fraction of that full length.
                guiPart.Width = (int)(fullWidth * player.getLanternOilPercent() * screenScale);
                spriteBatch.Draw(meter, guiPart, colour);
                // The icon sits 16 scaled pixels higher than the bar, then yPos moves back down
                // and on by 5% of the screen height.
                yPos -= (int)(16 * screenScale);
                guiPart.X = xPos;
                guiPart.Y = yPos;
                guiPart.Width = (int)(32 * screenScale);
                guiPart.Height = (int)(32 * screenScale);
                colour = Color.White;
                spriteBatch.Draw(oil, guiPart, colour);
                yPos += (int)(16 * screenScale);
                yPos += (int)(0.05f * (float)getScreenHeight());
            }
            #endregion

            #region Fuel Meter
            if (player.getFuelMaximum() > 0)
            {

                // The fuel meter uses the same layout, scaled against the colossal fuel tank.
                float fullWidth = (float)player.getFuelMaximum() / (float)Item.getFuelCapacity(Items.FuelTankColossal) * meterWidth;
                guiPart.X = xPos + (int)(32 * screenScale);
                guiPart.Y = yPos;
                guiPart.Width = (int)(fullWidth * screenScale);
                guiPart.Height = (int)(16 * screenScale);
                colour = Color.Black;
                colour.A = 192;
                spriteBatch.Draw(meter, guiPart, colour);

                guiPart.X = xPos + (int)(32 * screenScale);
                guiPart.Y = yPos;
                guiPart.Width = (int)(210 * screenScale);
                guiPart.Height = (int)(16 * screenScale);
                colour = Color.Green;
                colour.R = 20;
                colour.B = 20;

                guiPart.Width = (int)(fullWidth * player.getFuelPercent() * screenScale);
                spriteBatch.Draw(meter, guiPart, colour);
                yPos -= (int)(16 * screenScale);
                guiPart = new Rectangle(xPos, yPos + (int)(0 * screenScale), (int)(32 * screenScale), (int)(32 * screenScale));
                colour = Color.White;
                spriteBatch.Draw(fuel, guiPart, colour);
                yPos += (int)(16 * screenScale);
                yPos += (int)(0.05f * (float)getScreenHeight());
            }
            #endregion

            #region Depth & Capacity


            int textSize = 16;

            float textHeight = 0.047f;

            // Depth is the player's tile row below earthTop: row 120 gives depth 70; at or above
            // the surface, money is shown instead.
            int currentDepth = (int)(player.position.Y / World.tileSize) - earthTop;
            if (currentDepth <= 0)
            {
                spriteBatch.DrawString(guiFonts[getFontSize(textSize)], "Money: $" + player.getMoney().ToString(), new Vector2(xPos, yPos), Color.White);
                yPos += (int)(textHeight * (float)getScreenHeight());
            }


            if(currentDepth > 0)
            {
                spriteBatch.DrawString(guiFonts[getFontSize(textSize)], "Depth: " + currentDepth.ToString(), new Vector2(xPos, yPos), Color.White);
                yPos += (int)(textHeight * (float)getScreenHeight());
            }
            

            guiPart = new Rectangle(xPos, yPos, (int)(32 * screenScale), (int)(32 * screenScale));
            colour = Color.White;

            // Matches the bag capacity to a known bag to pick an icon; an unmatched capacity falls
            // back to a text label.
            int capacityItemCode = -1;
            if (player.getItemMaximum() == Item.getBagCapacity(Items.BagSmall))
            {
                capacityItemCode = (int)Items.BagSmall;
            }
            else if (player.getItemMaximum() == Item.getBagCapacity(Items.BagMedium))
            {
                capacityItemCode = (int)Items.BagMedium;
            }
            else if (player.getItemMaximum() == Item.getBagCapacity(Items.BagLarge))
            {
                capacityItemCode = (int)Items.BagLarge;
            }
            else if (player.getItemMaximum() == Item.getBagCapacity(Items.BagHuge))
            {
                capacityItemCode = (int)Items.BagHuge;
            }
            else if (player.getItemMaximum() == Item.getBagCapacity(Items.BagGigantic))
            {
                capacityItemCode = (int)Items.BagGigantic;
            }
            else if (player.getItemMaximum() == Item.getBagCapacity(Items.BagColossal))
            {
                capacityItemCode = (int)Items.BagColossal;
            }

            if (capacityItemCode != -1)
            {
                spriteBatch.Draw(Item.itemTextures[capacityItemCode], guiPart, colour);
                spriteBatch.DrawString(guiFonts[getFontSize(textSize)], player.getItemCount().ToString() + " / " + player.getItemMaximum().ToString(), new Vector2((int)((float)xPos + ((float)guiPart.Width * 1.3f)), yPos), Color.White);
            }
            else
            {
                spriteBatch.DrawString(guiFonts[getFontSize(textSize)], "Carrying: " + player.getItemCount().ToString() + " / " + player.getItemMaximum().ToString(), new Vector2(xPos, yPos), Color.White);
            }
            yPos += (int)((textHeight) * (float)getScreenHeight() * 1.1f);
            #endregion

            #region Current Items
            if (player.getCurrentItem() != null)
            {
                guiPart = new Rectangle(xPos, yPos, (int)(32 * screenScale), (int)(32 * screenScale));
                colour = Color.White;
                spriteBatch.Draw(player.getCurrentItem().image, guiPart, colour);
                drawString(spriteBatch, textSize, "{b} Use    {br} Put Away", new Vector2(xPos + (int)(32 * screenScale), yPos), Color.White);
                yPos += (int)((textHeight) * (float)getScreenHeight() * 1.1f);
            }

            if (player.getCurrentDigItem() != null)
            {
                guiPart = new Rectangle(xPos, yPos, (int)(32 * screenScale), (int)(32 * screenScale));
                colour = Color.White;
                spriteBatch.Draw(player.getCurrentDigItem().image, guiPart, colour);
                drawString(spriteBatch, textSize, "{x} Dig", new Vector2(xPos + (int)(32 * screenScale), yPos), Color.White);
                yPos += (int)((textHeight) * (float)getScreenHeight() * 1.1f);
            }
            #endregion

            #region Places Player Can Go

            if (gameState == GameState.GameLoop)
            {
                if (player.isOverShop == true)
                {
                    drawString(spriteBatch, textSize, "{x} Enter Store", new Vector2(xPos + 0.5f * getScreenWidth(), 0.85f * getScreenHeight()), Color.White);
                }
                else if (player.isOverSavePoint == true)
                {
                    drawString(spriteBatch, textSize, "{x} Save Game", new Vector2(xPos + 0.5f * getScreenWidth(), 0.85f * getScreenHeight()), Color.White);
                }

                // A negative value moves the next prompt down: after the teleporter prompt the
                // rope prompt sits at 0.85 + 0.05 = 0.90 of the screen height.
                float helpTextExtraSpacing = 0;
                if (player.TouchingTeleporter)
                {
                    drawString(spriteBatch, textSize, "{x}  Use Teleporter", new Vector2(xPos + 0.5f * getScreenWidth(), (0.85f - helpTextExtraSpacing) * getScreenHeight()), Color.White);
                    helpTextExtraSpacing -= 0.05f;
                }

                if (player.TouchRope && player.OnElevator)
                {
                    drawString(spriteBatch, textSize, "{sr}  Move Up & Down", new Vector2(xPos + 0.5f * getScreenWidth(), (0.85f - helpTextExtraSpacing) * getScreenHeight()), Color.White);
                }

                drawString(spriteBatch, textSize, "{a} Jump", new Vector2(xPos, 0.85f * getScreenHeight()), Color.White);
                drawString(spriteBatch, textSize, "{y} Inventory", new Vector2(xPos + 0.2f * getScreenWidth(), 0.85f * getScreenHeight()), Color.White);
            }
            #endregion

            // Measures how solid a 20 by 20 tile square is, starting 10 tiles up and left of the
            // player's top-left corner.
            float mapSolidPecentage = world.getSolidPercent((int)player.position.X - World.tileSize * 10, (int)player.position.Y - World.tileSize * 10, World.tileSize * 20, World.tileSize * 20);

            screenShake = 0.0f;
            // Shake grows as the ground thins: 0.60 or less gives 1, below 0.56 gives 3, below
            // 0.53 gives 9, so 0.55 gives 3.
            if (mapSolidPecentage <= 0.60f)
            {
                screenShake = 1f;
            }
            if (mapSolidPecentage < 0.56f)
            {
                screenShake = 3f;
            }
            if (mapSolidPecentage < 0.53f)
            {
                screenShake = 9f;
            }

            // Below half solid a warning is drawn and one dirt boulder is dropped per frame.
            if (mapSolidPecentage < 0.50f)
            {
                spriteBatch.DrawString(guiFonts[getFontSize(18)], "Warning: Cave In", new Vector2(0.4f * getScreenWidth(), 0.4f * getScreenHeight()), Color.Red);

                int tries = 0;
                // The loop body runs again after each rejected spot (i is stepped back), stopping
                // after 64 attempts.
                for (int i = 0; i < 1; i++)
                {
                    tries++;
                    if (tries > 64)
                    {
                        break;
                    }

                    float x = player.position.X - World.tileSize * 10;
                    float y = player.position.Y - World.tileSize * 10;

                    x += (float)(rnd.NextDouble() * World.tileSize * 20);
                    y += (float)(rnd.NextDouble() * World.tileSize * 20);

                    x /= World.tileSize;
                    y /= World.tileSize;
                    x *= World.tileSize;
                    y *= World.tileSize;

                    // A spot is taken only if its tile is empty, it is not inside the column from
                    // five tiles above the player down to the player's feet, and it lies below row
                    // earthTop + 2.
                    if (!world.isTileFilled((int)x / World.tileSize, (int)y / World.tileSize)
                        && Collision.rectangleCollision((int)x, (int)y, World.tileSize, World.tileSize, (int)player.position.X, (int)player.position.Y - (World.tileSize * 5), (int)player.size.X, (int)player.size.Y + (World.tileSize * 5)) == false
                        && y > (earthTop + 2) * World.tileSize)
                    {
                        Boulder tmpBoulder = new Boulder(BoulderType.Dirt);

                        Boolean touchesRope = false;
                        for (int j = 0; j < ropes.Count; j++)
                        {
                            if (ropes[j].getRectangle().Intersects(tmpBoulder.getRectangle()))
                            {
                                touchesRope = true;
                            }
                        }
                        // A rope intersection also rejects the spot and retries.
                        if (touchesRope == false)
                        {
                            tmpBoulder.position.X = x;
                            tmpBoulder.position.Y = y;

                            world.addBoulder(tmpBoulder);
                        }
                        else
                        {
                            i--;
                        }
                    }
                    else
                    {
                        i--;
                    }
                }
            }

            yPos += (int)(0.05f * (float)getScreenHeight());
        }

        public void drawGame(GameTime gameTime)
        {
            // Nothing is drawn in gameplay until updateGame has run once.
            if (gameRunning == false && gameState == GameState.GameLoop)
            {
                return;
            }

            float deltaMS = (float)gameTime.ElapsedGameTime.Milliseconds;
            float delta = deltaMS / 1000.0f;

            #region Camera Controlling

            // Offset of the camera from its target; during the first pan the slow speed of 100
            // applies until this Y is above -4 tiles.
            Vector2 cameraOffset = camera - (player.position - cameraSize / 2);
            int speed = 10;
            if (firstCameraPan == true)
            {
                player.AboveGround = true;
                speed = 100;
                if (cameraOffset.Y > -4 * World.tileSize)
                {
                    firstCameraPan = false;
                }
            }
            else
            {
                speed = 7;
            }

            Vector2 newCamera = camera;


            // Target puts the player's top-left corner at the centre of the view.
            newCamera = player.position - cameraSize / 2;

            if (firstCameraPan == false)
            {
                if (player.AboveGround)
                {
                    //make sure camera doesn't look below ground
                    if (newCamera.Y + cameraSize.Y > (earthTop + 6) * World.tileSize)
                    {
                        newCamera.Y = (earthTop + 6) * World.tileSize - cameraSize.Y;
                        speed = 50;
                    }
                }
                else
                {
                    //make sure camera doesn't look above ground
                    if (newCamera.Y < (earthTop - 1) * World.tileSize)
                    {
                        newCamera.Y = (earthTop - 1) * World.tileSize;
                        speed = 50;
                    }
                }
            }

            // Menus frame fixed parts of the surface: each sets Y to a row and moves X by a number
            // of tiles from the target.
            if (gameState == GameState.MainMenu)
            {
                newCamera.Y = (15f) * World.tileSize;
                newCamera.X += (0 * World.tileSize);
            }

            if (gameState == GameState.SaveMenu)
            {
                newCamera.Y = (10) * World.tileSize;
                newCamera.X += (5) * World.tileSize;
            }

            if (gameState == GameState.LoadMenu)
            {
                newCamera.Y = (18) * World.tileSize;
                newCamera.X -= (10) * World.tileSize;
            }

            if (gameState == GameState.OptionsMenu)
            {
                newCamera.Y = (12) * World.tileSize;
                newCamera.X += (20) * World.tileSize;
            }


            // Tutorial screens 0 to 6 pan to set views; higher screen numbers keep following the
            // player.
            if (gameState == GameState.TutorialScreen)
            {
                TutorialScreen menu = (TutorialScreen)currentMenu;
                int screenNumber = menu.getScreenNumber();
                speed = 40;
                if (screenNumber < 7)
                {
                    newCamera.Y = (25) * World.tileSize;
                    newCamera.X += (1) * World.tileSize;
                    if (screenNumber == 2)
                    {
                        newCamera.Y = (38) * World.tileSize;
                        newCamera.X -= (7) * World.tileSize;
                    }
                    if (screenNumber == 3)
                    {
                        newCamera.Y = (38) * World.tileSize;
                        newCamera.X += (13) * World.tileSize;
                    }
                    if (screenNumber == 4)
                    {
                        newCamera.Y = (41) * World.tileSize;
                        newCamera.X += (0) * World.tileSize;
                    }
                    if (screenNumber == 5)
                    {
                        newCamera.Y = (38) * World.tileSize;
                        newCamera.X += (0) * World.tileSize;
                    }
                    if (screenNumber == 6)
                    {
                        newCamera.Y = (42) * World.tileSize;
                        newCamera.X += (25) * World.tileSize;
                    }
                }
            }

            // The help screen frames from the spawn column with the same per-screen offsets; the
            // first Y assigned is overwritten on the next line.
            if (gameState == GameState.HelpScreen
                && currentMenu.getState() == GameState.HelpScreen)
            {
                HelpScreen menu = (HelpScreen)currentMenu;
                int screenNumber = menu.getScreenNumber();
                speed = 40;

                newCamera.X = (int)(worldWidth / 2 - 5 * gameScale) * World.tileSize;
                newCamera.Y = earthTop * World.tileSize + 8 * gameScale;

                newCamera.Y = (25) * World.tileSize;
                newCamera.X -= (9) * World.tileSize;
                if (screenNumber == 2)
                {
                    newCamera.Y = (38) * World.tileSize;
                    newCamera.X -= (7) * World.tileSize;
                }
                if (screenNumber == 3)
                {
                    newCamera.Y = (38) * World.tileSize;
                    newCamera.X += (13) * World.tileSize;
                }
                if (screenNumber == 4)
                {
                    newCamera.Y = (41) * World.tileSize;
                    newCamera.X += (0) * World.tileSize;
                }
                if (screenNumber == 5)
                {
                    newCamera.Y = (38) * World.tileSize;
                    newCamera.X += (0) * World.tileSize;
                }
                if (screenNumber == 6)
                {
                    newCamera.Y = (42) * World.tileSize;
                    newCamera.X += (25) * World.tileSize;
                }
            }

            if (gameState == GameState.Credits)
            {
                newCamera.Y = 7 * World.tileSize;
                newCamera.X -= 10 * World.tileSize;
            }

            if (gameState == GameState.FoundCrystalMenu)
            {
                if (currentMenu != null)
                {
                    // The crystal menu decides when the camera moves to the surface view.
                    FoundCrystalMenu fMenu = (FoundCrystalMenu)currentMenu;
                    if (fMenu.moveCamera())
                    {
                        newCamera.Y = 7 * World.tileSize;
                        newCamera.X -= 10 * World.tileSize;
                    }
                }
            }

            if (Guide.IsVisible == false)
            {
                double x = camera.X;
                double y = camera.Y;
                // Each frame the camera moves 1/speed of the way to its target: at speed 10, from
                // 0 toward 100 it steps 10, then 19, then about 27.1.
                x = (x * (speed - 1)) + newCamera.X;
                x /= speed;
                y = (y * (speed - 1)) + newCamera.Y;
                y /= speed;
                camera += new Vector2((float)(x - camera.X), (float)(y - camera.Y));
            }

            totalTimeMS += (int)deltaMS;
            // The pulse swings between 0 and 2 with a period of about 628 ms, and is zero above
            // ground or outside gameplay.
            float shakePulse = (float)System.Math.Sin((float)totalTimeMS * 0.01f) + 1;
            if (player.position.Y < (earthTop + 1) * World.tileSize || gameState != GameState.GameLoop)
            {
                shakePulse = 0;
            }

            if (shakePulse > 0 && screenShake > 0)
            {
                // Rumble is set from shake only while both are positive.
                rumbleAmount = screenShake / 15;
            }
            // Jitter is uniform in plus or minus pulse * shake / 2: at pulse 2 and shake 9, up to
            // 9 pixels each way; it is applied to the camera itself, and the next ease pulls it
            // back.
            camera.X += ((shakePulse * screenShake * (float)rnd.NextDouble()) - (shakePulse * screenShake / 2));
            camera.Y += ((shakePulse * screenShake * (float)rnd.NextDouble()) - (shakePulse * screenShake / 2));

            // With the fix on, X stays between 24 pixels and 8 pixels short of column worldWidth -
            // 1; otherwise it stays two tiles from each edge.
            if (borderVisibleFix == true)
            {
                if (camera.X < 24)
                {
                    camera.X = 24;
                }
                if (camera.X + cameraSize.X > ((worldWidth - 1) * World.tileSize) - 8)
                {
                    camera.X = ((worldWidth - 1) * World.tileSize) - cameraSize.X - 8;
                }
            }
            else
            {
                if (camera.X < 2 * World.tileSize)
                {
                    camera.X = 2 * World.tileSize;
                }
                if (camera.X + cameraSize.X > ((worldWidth - 2) * World.tileSize))
                {
                    camera.X = ((worldWidth - 2) * World.tileSize) - cameraSize.X;
                }
            }

            // The shader gets converted copies; only the distance decay below writes back to the
            // shared arrays.
            Vector2[] tmpLanternsPos = new Vector2[lanternsPos.Length];
            float[] tmpLanternsDist = new float[lanternsDist.Length];

            for (int i = 0; i < lanternsPos.Length; i++)
            {
                // A light 640 pixels right of the camera on a 1280-wide view gets X 0.5.
                tmpLanternsPos[i] = lanternsPos[i] - camera;
                tmpLanternsPos[i] /= cameraSize;

                if (gameState == GameState.GameLoop)
                {
                    if (lanternsDist[i] <= 4.5f * World.tileSize)
                    {
                        lanternsDist[i] -= delta * World.tileSize;
                        if (lanternsDist[i] < 0)
                        {
                            lanternsDist[i] = -1;
                        }
                    }
                }
                tmpLanternsDist[i] = lanternsDist[i] / getScreenHeight();
            }

            lanternPositionsParam.SetValue(tmpLanternsPos);
            lanternDistancesParam.SetValue(tmpLanternsDist);

            // Player centre in view fractions, the light the size parameter belongs to.
            lanternPositionParam.SetValue(new Vector2((player.position.X + (player.size.X / 2) - camera.X) / cameraSize.X, (player.position.Y + (player.size.Y / 2) - camera.Y) / cameraSize.Y));
            counter++;
            #endregion

            RenderTarget2D bkBuffer = null;
                        
            #region Non Shaded Drawn World Background Parts
            // The current target is saved before binding the off-screen target and restored after
            // the full world layer is drawn.
            bkBuffer = (RenderTarget2D)GraphicsDevice.GetRenderTarget(0);

            GraphicsDevice.SetRenderTarget(0, shaderRenderTarget);
            // This batch stays open through the dirt layer and the lantern pass and is ended at
            // the close of the lantern region.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            world.draw(spriteBatch, camera, cameraSize, DrawLayer.Full);

            GraphicsDevice.SetRenderTarget(0, bkBuffer);
            shaderTexture = shaderRenderTarget.GetTexture();

            world.draw(spriteBatch, camera, cameraSize, DrawLayer.Dirt);
            #endregion

            #region Draw Shaded Portions

            // The radius is in screen-height units: lantern distance times oil fraction in tiles,
            // plus half the player's width; a 5-tile lantern at 50% oil gives 2.5 tiles plus half
            // a width, over the screen height.
            float radius = (player.getLanternDistance() * player.getLanternOilPercent() * World.tileSize + (player.size.X / 2)) / getScreenHeight();
            if (player.position.Y < (earthTop + 1) * World.tileSize)
            {
                radius = 0;//See nothing.
            }

            if (player.getLanternOilPercent() <= 0)
            {
                radius = 0;
            }

            sizeParam.SetValue(radius);
            aspectRatioParam.SetValue((float)getScreenWidth() / (float)getScreenHeight());

            // The lantern shader wraps the draw of the captured world texture at the origin.
            lanternEffect.Begin();
            lanternEffect.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(shaderTexture, Vector2.Zero, Color.White);


            spriteBatch.End();
            lanternEffect.CurrentTechnique.Passes[0].End();
            lanternEffect.End();
            #endregion

            #region Foreground Parts
            // Wrap addressing is set both before and after Begin for the foreground batch.
            spriteBatch.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            spriteBatch.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            spriteBatch.Begin();

            spriteBatch.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            spriteBatch.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            #region Background & Sky
            Rectangle backBounds = new Rectangle();
            backBounds.Y = (int)(-camera.Y);
            backBounds.Height = (earthTop + 1) * World.tileSize;

            // The sky covers the map width from the top down to row earthTop + 1 and is drawn only
            // while that band's bottom is on screen.
            if (backBounds.Y + backBounds.Height >= 0)
            {
                backBounds.X = (int)(-camera.X);
                backBounds.Width = (worldWidth) * World.tileSize;

                spriteBatch.Draw(skyTexture, backBounds, Color.White);
            }
            #endregion

            // Draw order: back scenery, map layers, ropes, player, objects, particles, front
            // scenery, edge strips, HUD; later items cover earlier ones.
            for (int i = 0; i < scenery.Count; i++)
            {
                if (scenery[i].isInFront() == false)
                {
                    scenery[i].draw(spriteBatch, camera, cameraSize);
                }
            }

            world.draw(spriteBatch, camera, cameraSize, DrawLayer.Empty);
            world.draw(spriteBatch, camera, cameraSize, DrawLayer.Objects);

            for (int i = 0; i < ropes.Count; i++)
            {
                // Ropes are drawn inside the same three-view box that updateGame uses.
                Rectangle cameraRect = new Rectangle((int)(camera.X - cameraSize.X), (int)(camera.Y - cameraSize.Y), (int)(cameraSize.X * 3), (int)(cameraSize.Y * 3));
                if (ropes[i].getRectangle().Intersects(cameraRect))
                {
                    ropes[i].draw(spriteBatch, camera, cameraSize);
                }
            }

            spriteBatch.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            spriteBatch.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;


            player.draw(spriteBatch, camera, cameraSize);


            for (int i = 0; i < objectList.Count; i++)
            {
                objectList[i].draw(spriteBatch, camera, cameraSize);
            }

            partSys.draw(spriteBatch, camera, cameraSize);

            for (int i = 0; i < scenery.Count; i++)
            {
                if (scenery[i].isInFront() == true)
                {
                    scenery[i].draw(spriteBatch, camera, cameraSize);
                }
            }

            #region White Fill Bounds Check

            // With the fix on, a black strip covers any part of the view beyond two tiles from
            // either map edge.
            if (borderVisibleFix == true)
            {
                Rectangle edgeCover = new Rectangle();
                edgeCover.Y = -32;
                edgeCover.Height = getScreenHeight() + 32;

                if (camera.X < 2 * World.tileSize)
                {
                    edgeCover.X = 0;
                    edgeCover.Width = (int)Math.Ceiling(Math.Abs(camera.X - (2 * World.tileSize)));
                }
                if (camera.X + cameraSize.X > ((worldWidth - 2) * World.tileSize))
                {
                    edgeCover.Width = (int)Math.Ceiling(Math.Abs((camera.X + cameraSize.X) - ((worldWidth - 2) * World.tileSize)));
                    edgeCover.X = getScreenWidth() - edgeCover.Width;
                }

                spriteBatch.Draw(dark, edgeCover, Color.Black);
            }
            #endregion

            // The HUD is drawn in the same batch, and its cave-in check sets the shake for the
            // next frame.
            drawGUI(gameTime);
            spriteBatch.End();
            #endregion


        }
        #endregion

        //-----------------------
        //-- Set Methods
        #region Set Methods

        public void setGameState(GameState gameState)
        {
            // Only a real change starts the old menu's outgoing transition; Update builds the new
            // menu once that finishes.
            if (this.gameState != gameState)
            {
                if (currentMenu != null)
                {
                    currentMenu.setTransitionOut();
                }
            }


            this.gameState = gameState;
        }

        #endregion

        //-----------------------
        //-- Get Methods
        #region Get Methods

        public GameState getGameState()
        {
            return gameState;
        }

        public Boolean isGameRunning()
        {
            return gameRunning;
        }

        public int getScreenWidth()
        {
            // Width of the current viewport, used for the HUD, the lantern aspect ratio and the
            // view size.
            return graphics.GraphicsDevice.Viewport.Width;
        }

        public int getScreenHeight()
        {
            return graphics.GraphicsDevice.Viewport.Height;
        }

        #endregion

        //-----------------------
        //-- Overridden Methods
        #region Overridden Methods

        /// <summary>
        /// Convert a fontsize into the closest approximation, used because this game is played in various resolutions.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static int getFontSize(int size)
        {
            // Scales the requested size by screenScale, truncates it and picks the font just above
            // it: 16 at 1.2 is 19, which gives index 5, the 20 font; under 10 gives 0, and 22 or
            // more gives 7.
            size = (int)(size * screenScale);
            if (size < 10)
            {
                return 0;
            }

            if (size < 12)
            {
                return 1;
            }

            if (size < 14)
            {
                return 2;
            }

            if (size < 16)
            {
                return 3;
            }

            if (size < 18)
            {
                return 4;
            }

            if (size < 20)
            {
                return 5;
            }

            if (size < 22)
            {
                return 6;
            }
            if (size < 24)
            {
                return 7;
            }
            return 7;

        }

        public static Vector2 stringMeasure(int fontHeight, String text)
        {
            // Measures with the same font drawString would choose for that height.
            return guiFonts[getFontSize(fontHeight)].MeasureString(text);
        }

        public static void drawString(SpriteBatch spriteBatch, int fontHeight, string text, Vector2 position, Color colour)
        {
            string single;
            Vector2 oldPosition = position;

            Color imageColour = Color.White;
            imageColour.A = colour.A;
            Rectangle dest;
            dest = new Rectangle();

            // A line's height is the height of "W" in the chosen font; it also sets the size of
            // the square button icons.
            int lineHeight = (int)guiFonts[getFontSize(fontHeight)].MeasureString("W").Y;
            dest.Width = lineHeight;
            dest.Height = lineHeight;
            dest.X = (int)position.X;
            dest.Y = (int)position.Y;

            for (int i = 0; i < text.Length; i++)
            {
                char chr = text[i];
                single = chr.ToString();

                // A newline returns to the starting X and moves down one line.
                if (chr == '\n')
                {
                    position.X = oldPosition.X;
                    position.Y += lineHeight;
                }
                else if (chr == '{')
                {
                    // A {key} token is read up to the next closing brace, and i is left on that
                    // brace so the loop continues after it.
                    i++;
                    int end = i;

                    while (i < text.Length)
                    {
                        if (text[end] == '}')
                        {
                            break;
                        }
                        end++;
                    }

                    string key = text.Substring(i, end - i);
                    i = end;

                    dest.X = (int)position.X;
                    dest.Y = (int)position.Y;

                    // Keys bl, br, back, a, b, x, y, start, ddown, dleft, dright, dup, sl, sr, tl
                    // and tr draw a square icon at the pen; any other key throws.
                    if (key.CompareTo("bl") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.BumperLeft], dest, Color.White);
                    }
                    else if (key.CompareTo("br") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.BumperRight], dest, Color.White);
                    }
                    else if (key.CompareTo("back") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.ButtonBack], dest, Color.White);
                    }
                    else if (key.CompareTo("a") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.ButtonA], dest, Color.White);
                    }
                    else if (key.CompareTo("b") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.ButtonB], dest, Color.White);
                    }
                    else if (key.CompareTo("x") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.ButtonX], dest, Color.White);
                    }
                    else if (key.CompareTo("y") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.ButtonY], dest, Color.White);
                    }
                    else if (key.CompareTo("start") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.ButtonStart], dest, Color.White);
                    }
                    else if (key.CompareTo("ddown") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.DPadDown], dest, Color.White);
                    }
                    else if (key.CompareTo("dleft") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.DPadLeft], dest, Color.White);
                    }
                    else if (key.CompareTo("dright") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.DPadRight], dest, Color.White);
                    }
                    else if (key.CompareTo("dup") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.DPadUp], dest, Color.White);
                    }
                    else if (key.CompareTo("sl") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.StickLeft], dest, Color.White);
                    }
                    else if (key.CompareTo("sr") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.StickRight], dest, Color.White);
                    }
                    else if (key.CompareTo("tl") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.TriggerLeft], dest, Color.White);
                    }
                    else if (key.CompareTo("tr") == 0)
                    {
                        dest.X = (int)position.X;
                        spriteBatch.Draw(buttonImages[(int)ControllerButtons.TriggerRight], dest, Color.White);
                    }
                    else
                    {
                        throw new Exception("unknown symbol: {" + key + "}");
                    }

                    // After an icon the pen moves right by the brace character's measured height,
                    // about one square.
                    position.X += (int)guiFonts[getFontSize(fontHeight)].MeasureString(single).Y;
                }
                else
                {
                    // Plain characters are drawn one at a time and the pen moves by each one's
                    // width: "{x} Dig" draws the X icon, then a space, D, i and g.
                    spriteBatch.DrawString(guiFonts[getFontSize(fontHeight)], single, position, colour);
                    position.X += (int)guiFonts[getFontSize(fontHeight)].MeasureString(single).X;
                }
            }
        }

        public void pauseAllSounds()
        {
            // Delegates to the player, which holds the sounds that play during gameplay.
            player.pauseAllSounds();
        }

        public void setTileProperties()
        {
            // Shared particle colour for blueprint tiles and weak dirt.
            Color blueprintParticleColor = new Color(106, 53, 0, 255);
            tileData = new TileTypeData[(int)TILE_TYPE.Count];
            TILE_TYPE loc;
            // Counts the entries filled; the check at the end only compares this number with
            // TILE_TYPE.Count.
            Int32 count = 0;

            loc = TILE_TYPE.EMPTY;
            tileData[(int)loc] = new TileTypeData();
            // maxDamage -1 marks tiles that are not dug, such as empty space, grass, ladders, rock
            // and sky.
            tileData[(int)loc].maxDamage = -1;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = false;
            tileData[(int)loc].isDrillable = false;
            count++;

            loc = TILE_TYPE.EMPTY_UNKNOWN;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = -1;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = false;
            tileData[(int)loc].isDrillable = false;
            count++;

            loc = TILE_TYPE.DIRT_STRONG;
            tileData[(int)loc] = new TileTypeData();
            // Starting values for strong dirt, weak dirt and cobalt; updateGame overwrites them
            // each frame by depth.
            tileData[(int)loc].maxDamage = 9.0f;
            tileData[(int)loc].particleColour = new Color(71, 35, 0);
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.DIRT_WEAK;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 3.0f;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GRASS;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = -1;
            tileData[(int)loc].particleColour = Color.LightGreen;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = false;
            count++;

            loc = TILE_TYPE.AURORALITE;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 75.0f;
            tileData[(int)loc].particleColour = new Color(0, 133, 166, 255); //Pastel Ocean Blue
            tileData[(int)loc].itemGiven = Items.AuroraliteOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.COBALT;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 30.0f;
            tileData[(int)loc].particleColour = Color.Purple;
            tileData[(int)loc].itemGiven = Items.CobaltOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.COPPER;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 8.0f;
            tileData[(int)loc].particleColour = Color.Chocolate;
            tileData[(int)loc].itemGiven = Items.CopperOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GEM_DIAMOND;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 70.0f;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.GemDiamond;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GEM_EMERALD;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 9.0f;
            tileData[(int)loc].particleColour = Color.LightGreen;
            tileData[(int)loc].itemGiven = Items.GemEmerald;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GEM_LARGE;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 10.0f;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.GemLarge;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GEM_RUBY;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 60.0f;
            tileData[(int)loc].particleColour = Color.Red;
            tileData[(int)loc].itemGiven = Items.GemRuby;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GEM_SAPHIRE;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 80.0f;
            tileData[(int)loc].particleColour = Color.PowderBlue;
            tileData[(int)loc].itemGiven = Items.GemSaphire;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GEM_SMALL;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 10.0f;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.GemSmall;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GOLD_LARGE;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 60.0f;
            tileData[(int)loc].particleColour = Color.Gold;
            tileData[(int)loc].itemGiven = Items.GoldLarge;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GOLD_SMALL;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 50.0f;
            tileData[(int)loc].particleColour = Color.Gold;
            tileData[(int)loc].itemGiven = Items.GoldSmall;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.GRASS_TALL;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = -1;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = false;
            tileData[(int)loc].isDrillable = false;
            count++;

            loc = TILE_TYPE.INCEDIOLITE;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 125.0f;
            tileData[(int)loc].particleColour = Color.ForestGreen;
            tileData[(int)loc].itemGiven = Items.IncedioliteOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.IRON;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 6.0f;
            tileData[(int)loc].particleColour = Color.Brown;
            tileData[(int)loc].itemGiven = Items.IronOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.LADDER;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = -1;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = false;
            tileData[(int)loc].isDrillable = false;
            count++;

            loc = TILE_TYPE.ROCK;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = -1;
            tileData[(int)loc].particleColour = Color.DarkGoldenrod;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = false;
            count++;

            loc = TILE_TYPE.SILVER;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 45.0f;
            tileData[(int)loc].particleColour = Color.Silver;
            tileData[(int)loc].itemGiven = Items.SilverOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.HORRORLITE;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 70.0f;
            tileData[(int)loc].particleColour = Color.Red;
            tileData[(int)loc].itemGiven = Items.HorrorliteOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.ROYALITE;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 80.0f;
            tileData[(int)loc].particleColour = Color.Blue;
            tileData[(int)loc].itemGiven = Items.RoyaliteOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.MYTHOLITE;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 90.0f;
            tileData[(int)loc].particleColour = Color.Cyan;
            tileData[(int)loc].itemGiven = Items.MytholiteOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.DEATHIUM;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 100.0f;
            tileData[(int)loc].particleColour = new Color(162, 208, 0, 255);
            tileData[(int)loc].itemGiven = Items.SilverOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.TOXIUM;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 110.0f;
            tileData[(int)loc].particleColour = new Color(184, 255, 47, 255);
            tileData[(int)loc].itemGiven = Items.ToxiumOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.INFERNALITE;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 200.0f;
            tileData[(int)loc].particleColour = Color.Cyan;
            tileData[(int)loc].itemGiven = Items.InfernaliteOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.SKY;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = -1;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = false;
            tileData[(int)loc].isDrillable = false;
            count++;

            loc = TILE_TYPE.START;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = -1;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = false;
            tileData[(int)loc].isDrillable = false;
            count++;

            loc = TILE_TYPE.TIN;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 8.0f;
            tileData[(int)loc].particleColour = Color.Silver;
            tileData[(int)loc].itemGiven = Items.TinOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.TITANIUM;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 55.0f;
            tileData[(int)loc].particleColour = Color.Green;
            tileData[(int)loc].itemGiven = Items.TitaniumOre;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_1_1;
            tileData[(int)loc] = new TileTypeData();
            // Blueprint pieces break in one hit and give their blueprint item.
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_1;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_1_2;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_1;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_1_3;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_1;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_1_4;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_1;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_1_5;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_1;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_2_1;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_2;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_2_2;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_2;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_2_3;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_2;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_2_4;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_2;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            loc = TILE_TYPE.BLUE_PRINT_2_5;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = blueprintParticleColor;
            tileData[(int)loc].itemGiven = Items.BluePrint_2;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = true;
            count++;

            // Barriers start undrillable; updateGame turns them drillable each frame when the
            // player's gear qualifies.
            loc = TILE_TYPE.BARRIER_1;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = false;
            count++;



            loc = TILE_TYPE.BARRIER_2;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = 1;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = true;
            tileData[(int)loc].isDrillable = false;
            count++;


            loc = TILE_TYPE.TELEPORTER;
            tileData[(int)loc] = new TileTypeData();
            tileData[(int)loc].maxDamage = -1;
            tileData[(int)loc].particleColour = Color.White;
            tileData[(int)loc].itemGiven = Items.None;
            tileData[(int)loc].isSolid = false;
            tileData[(int)loc].isDrillable = false;
            count++;

            // Throws when the number of types filled above differs from the enum's count.
            if (count != (int)TILE_TYPE.Count)
            {
                throw new Exception("Tile not defined above.");
            }
        }

        public Boolean saveGame(string fileName)
        {
            // Without a connected storage device nothing is written and false is returned.
            if (device == null)
            {
                return false;
            }
            if (device.IsConnected == false)
            {
                return false;
            }

            StorageContainer container = null;
            FileStream file = null;
            try
            {
                container = device.OpenContainer("Minor");

                string savePath = Path.Combine(container.Path, fileName);
                // Open the file, creating it if necessary
                if (File.Exists(savePath))
                {
                    // Any old file is deleted first, so a shorter save leaves no stale bytes.
                    File.Delete(savePath);
                }
                file = File.Open(savePath, FileMode.Create, FileAccess.Write);


                file.Seek(0, System.IO.SeekOrigin.Begin);
                BinaryWriter writer = new BinaryWriter(file);
                // The version comes first; loadGame reads fields gated by it, so new fields must
                // go at the end behind a higher version.
                int dataVersion = 8;
                writer.Write(dataVersion);
                // World, player, rope and scenery data are written through the same stream,
                // between the writer's own fields, so the order here is the file format.
                world.saveData(ref file);
                writer.Write((double)camera.X);
                writer.Write((double)camera.Y);
                writer.Write((double)cameraSize.X);
                writer.Write((double)cameraSize.Y);
                player.saveData(ref file);

                writer.Write(ropes.Count);
                for (int i = 0; i < ropes.Count; i++)
                {
                    ropes[i].saveData(ref file);
                }
                writer.Write(scenery.Count);
                for (int i = 0; i < scenery.Count; i++)
                {
                    scenery[i].saveData(ref file);
                }
                // Game state is saved as an int; loadGame maps a saved SaveMenu back to GameLoop.
                writer.Write((int)gameState);
                writer.Write(gameRunning);
                writer.Write(worldWidth);
                writer.Write(worldHeight);
                writer.Write(earthTop);
                writer.Write((double)screenShake);
                writer.Write(totalTimeMS);

                // With the version fixed at 8, every nested block runs; the nesting mirrors
                // loadGame's reading order.
                if (dataVersion >= 2)
                {
                    writer.Write(playerUsedDrill);
                    writer.Write(playerUsedPick);
                    writer.Write(playerUsedLadder);
                    writer.Write(playerUsedElevator);
                    writer.Write(playerUsedGrabHook);
                    writer.Write(playerUsedTeleporter);
                    writer.Write(playerFoundBluePrint);
                    writer.Write(playerCompletedBluePrint1);
                    writer.Write(playerCompletedBluePrint2);
                    writer.Write(playerFoundBarrier);

                    if (dataVersion >= 3)
                    {
                        writer.Write(playerReachedTeleporter);
                        writer.Write(playerFirstDeathPitWarning);
                        writer.Write(foundCrystal);

                        if (dataVersion >= 4)
                        {
                            writer.Write(playerNoElevatorWarning);

                            if (dataVersion >= 5)
                            {
                                writer.Write(playerReachedTeleporterA);
                                writer.Write(playerReachedTeleporterB);
                                writer.Write(playerReachedTeleporterC);
                                writer.Write(playerReachedTeleporterD);

                                if (dataVersion >= 6)
                                {
                                    writer.Write(playerFoundBarrierB);

                                    if (dataVersion >= 7)
                                    {
                                        writer.Write(borderVisibleFix);

                                        if (dataVersion >= 8)
                                        {
                                            writer.Write(playerEnterMine);

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                file.Close();
                container.Dispose();

                // A floating "Game Saved" text particle rises from the player.
                Particle part = new Particle(new Vector2(player.position.X, player.position.Y), new Vector2(0, -100), new Vector2(0, -100), new Vector2(0, 0), 1500, 1500, PARTICLE_REACTION.NONE, "Game Saved", new Color(255, 255, 255, 190));
                partSys.addParticle(part);
            }
            catch
            {
                // Any failure closes what was opened and returns false; a partly written file may
                // remain.
                if (file != null)
                {
                    file.Close();
                }
                if (container != null)
                {
                    container.Dispose();
                }
                return false;
            }
            return true;
        }

        public Boolean loadGame(string fileName)
        {
            if (device == null)
            {
                return false;
            }
            if (device.IsConnected == false)
            {
                return false;
            }

            // Setting the counter to 3 makes the next newGame build a normal game instead of
            // taking the second-call path.
            startGameInProgress = 3; // To validate the once of loop for the new game conditions not being run

            // Skips the slow opening pan so the camera eases normally to the loaded spot.
            firstCameraPan = false;

            if (introMusicInstance != null)
            {
                introMusicInstance.Stop();
                introMusicInstance = null;
            }
            if (aboveMusicInstance != null)
            {
                aboveMusicInstance.Stop();
                aboveMusicInstance = null;
            }
            if (belowMusicInstance != null)
            {
                belowMusicInstance.Stop();
                belowMusicInstance = null;
            }

            StorageContainer container = null;
            FileStream file = null;
            try
            {
                container = device.OpenContainer("Minor");

                string savePath = Path.Combine(container.Path, fileName);
                gameName = fileName;

                file = File.Open(savePath, FileMode.Open, FileAccess.Read);
                file.Seek(0, System.IO.SeekOrigin.Begin);

                BinaryReader reader = new BinaryReader(file);
                int dataVersion = reader.ReadInt32();


                // Objects are rebuilt from the stream in the order saveGame wrote them.
                world = new World(ref file);
                camera.X = (float)reader.ReadDouble();
                camera.Y = (float)reader.ReadDouble();
                cameraSize.X = (float)reader.ReadDouble();
                cameraSize.Y = (float)reader.ReadDouble();
                player = new Player();
                player.loadData(ref file);

                int ropeCount = reader.ReadInt32();
                ropes = new List<Rope>();
                for (int i = 0; i < ropeCount; i++)
                {
                    // Placeholder ropes are filled from the stream by loadData.
                    Rope rope = new Rope(0, 0, 0, world);
                    rope.loadData(ref file);
                    ropes.Add(rope);
                }

                int sceneryCount = reader.ReadInt32();
                scenery = new List<Scenery>();
                for (int i = 0; i < sceneryCount; i++)
                {
                    scenery.Add(new Scenery(ref file));
                }
                objectList = new List<Obj>();
                partSys = new ParticleSystem();

                // setGameState starts the current menu's outgoing transition; a saved SaveMenu is
                // then set to GameLoop directly.
                setGameState((GameState)reader.ReadInt32());
                if (gameState == GameState.SaveMenu)
                {
                    gameState = GameState.GameLoop;
                }
                gameRunning = reader.ReadBoolean();
                worldWidth = reader.ReadInt32();
                worldHeight = reader.ReadInt32();
                earthTop = reader.ReadInt32();
                screenShake = (float)reader.ReadDouble();
                totalTimeMS = reader.ReadInt32();

                // Flags are reset to new-game values first, so any field a save's version lacks
                // stays at its default.
                playerReachedTeleporter = false;
                playerReachedTeleporterA = false;
                playerReachedTeleporterB = false;
                playerReachedTeleporterC = false;
                playerReachedTeleporterD = false;
                playerFoundBarrierB = false;
                playerEnterMine = false;
                playerUsedDrill = false;
                playerUsedPick = true;
                playerUsedLadder = false;
                playerUsedElevator = false;
                playerUsedGrabHook = false;
                playerUsedTeleporter = false;
                playerFoundBluePrint = false;
                playerCompletedBluePrint1 = false;
                playerCompletedBluePrint2 = false;
                playerFoundBarrier = false;
                playerNoElevatorWarning = false;
                playerReachedTeleporter = false;
                playerFirstDeathPitWarning = false;
                foundCrystal = false;
                borderVisibleFix = false;

                if (dataVersion >= 2)
                {
                    playerUsedDrill = reader.ReadBoolean();
                    playerUsedPick = reader.ReadBoolean();
                    playerUsedLadder = reader.ReadBoolean();
                    playerUsedElevator = reader.ReadBoolean();
                    playerUsedGrabHook = reader.ReadBoolean();
                    playerUsedTeleporter = reader.ReadBoolean();
                    playerFoundBluePrint = reader.ReadBoolean();
                    playerCompletedBluePrint1 = reader.ReadBoolean();
                    playerCompletedBluePrint2 = reader.ReadBoolean();
                    playerFoundBarrier = reader.ReadBoolean();

                    if (dataVersion >= 3)
                    {
                        playerReachedTeleporter = reader.ReadBoolean();
                        playerFirstDeathPitWarning = reader.ReadBoolean();
                        foundCrystal = reader.ReadBoolean();

                        if (dataVersion >= 4)
                        {
                            playerNoElevatorWarning = reader.ReadBoolean();

                            if (dataVersion >= 5)
                            {
                                playerReachedTeleporterA = reader.ReadBoolean();
                                playerReachedTeleporterB = reader.ReadBoolean();
                                playerReachedTeleporterC = reader.ReadBoolean();
                                playerReachedTeleporterD = reader.ReadBoolean();

                                if (dataVersion >= 6)
                                {
                                    playerFoundBarrierB = reader.ReadBoolean();

                                    if (dataVersion >= 7)
                                    {
                                        borderVisibleFix = reader.ReadBoolean();

                                        if (dataVersion >= 8)
                                        {
                                            playerEnterMine = reader.ReadBoolean();

                                        }
                                    }
                                }
                            }
                            else
                            {
                                playerReachedTeleporterA = false;
                                playerReachedTeleporterB = false;
                                playerReachedTeleporterC = false;
                                playerReachedTeleporterD = false;
                            }
                        }
                        else
                        {
                            playerNoElevatorWarning = false;
                        }
                    }
                    else
                    {
                        // Saves older than version 3 mark the teleporter and first pit tutorials
                        // as already seen.
                        playerReachedTeleporter = true;
                        playerFirstDeathPitWarning = true;
                        foundCrystal = false;
                    }
                }
                else
                {
                    playerUsedDrill = false;
                    playerUsedPick = true;
                    playerUsedLadder = false;
                    playerUsedElevator = false;
                    playerUsedGrabHook = false;
                    playerUsedTeleporter = false;
                    playerFoundBluePrint = false;
                    playerCompletedBluePrint1 = false;
                    playerCompletedBluePrint2 = false;
                    playerFoundBarrier = false;
                }

                file.Close();
                container.Dispose();

                Particle part = new Particle(new Vector2(player.position.X, player.position.Y), new Vector2(0, -100), new Vector2(0, 0), new Vector2(0, 0), 1500, 1500, PARTICLE_REACTION.NONE, "Game Loaded", new Color(255, 255, 255, 190));
                partSys.addParticle(part);
            }
            catch
            {
                // On failure the file and container are closed and false is returned; fields
                // assigned before the failure keep their new values.
                if (file != null)
                {
                    file.Close();
                }
                if (container != null)
                {
                    container.Dispose();
                }
                return false;
            }

            #region Check Upgrades

            // Only while the player has no larger pick axe: blueprint 1 pieces on the map plus the
            // piece held must total five.
            if (player.getItem(Items.PickAxeLarge) == -1
                && player.getItem(Items.PickAxeHuge) == -1
                && player.getItem(Items.PickAxeGigantic) == -1
                && player.getItem(Items.PickAxeColossal) == -1)
            {

                int onMapCount = world.getBlueprintCount(1);
                int onPlayerCount = 0;

                // onPlayerCount is the number of the first piece found on the player, from 1 to 5.
                if (player.getItem(Items.BluePrint_1_1) != -1)
                {
                    onPlayerCount = 1;
                }
                else if (player.getItem(Items.BluePrint_1_2) != -1)
                {
                    onPlayerCount = 2;
                }
                else if (player.getItem(Items.BluePrint_1_3) != -1)
                {
                    onPlayerCount = 3;
                }
                else if (player.getItem(Items.BluePrint_1_4) != -1)
                {
                    onPlayerCount = 4;
                }
                else if (player.getItem(Items.BluePrint_1_5) != -1)
                {
                    onPlayerCount = 5;
                }

                // Adds pieces until the total is five: 2 on the map and piece 1_2 held gives 4, so
                // one more piece is added.
                while (onMapCount + onPlayerCount < 5)
                {
                    if (onPlayerCount == 0)
                    {
                        player.addItem(Items.BluePrint_1);
                        onPlayerCount++;
                    }
                    else if (onPlayerCount == 1)
                    {
                        player.addItem(Items.BluePrint_1);
                        onPlayerCount++;
                    }
                    else if (onPlayerCount == 2)
                    {
                        player.addItem(Items.BluePrint_1);
                        onPlayerCount++;
                    }
                    else if (onPlayerCount == 3)
                    {
                        player.addItem(Items.BluePrint_1);
                        onPlayerCount++;
                    }
                    else if (onPlayerCount == 4)
                    {
                        player.addItem(Items.BluePrint_1);
                        onPlayerCount++;
                        break;
                    }
                }
            }

            // The drill blueprint gets the same check when no larger drill is held.
            if (player.getItem(Items.DrillFast) == -1
                && player.getItem(Items.DrillLaser) == -1
                && player.getItem(Items.DrillGigantic) == -1
                && player.getItem(Items.DrillColossal) == -1)
            {

                int onMapCount = world.getBlueprintCount(2);
                int onPlayerCount = 0;


                if (player.getItem(Items.BluePrint_2_1) != -1)
                {
                    onPlayerCount = 1;
                }
                else if (player.getItem(Items.BluePrint_2_2) != -1)
                {
                    onPlayerCount = 2;
                }
                else if (player.getItem(Items.BluePrint_2_3) != -1)
                {
                    onPlayerCount = 3;
                }
                else if (player.getItem(Items.BluePrint_2_4) != -1)
                {
                    onPlayerCount = 4;
                }
                else if (player.getItem(Items.BluePrint_2_5) != -1)
                {
                    onPlayerCount = 5;
                }

                while (onMapCount + onPlayerCount < 5)
                {
                    if (onPlayerCount == 0)
                    {
                        player.addItem(Items.BluePrint_2);
                        onPlayerCount++;
                    }
                    else if (onPlayerCount == 1)
                    {
                        player.addItem(Items.BluePrint_2);
                        onPlayerCount++;
                    }
                    else if (onPlayerCount == 2)
                    {
                        player.addItem(Items.BluePrint_2);
                        onPlayerCount++;
                    }
                    else if (onPlayerCount == 3)
                    {
                        player.addItem(Items.BluePrint_2);
                        onPlayerCount++;
                    }
                    else if (onPlayerCount == 4)
                    {
                        player.addItem(Items.BluePrint_2);
                        onPlayerCount++;
                        break;
                    }
                }
            }
            #endregion

            Boolean hasCrystal = false;

            for (int i = 0; i < scenery.Count; i++)
            {
                if (scenery[i].getSceneryType() == SceneryType.Crystal)
                {
                    hasCrystal = true;
                }
            }
            // A save without a crystal gets one in the usual place.
            if (hasCrystal == false)
            {
                Scenery crystal = new Scenery(SceneryType.Crystal, true);
                crystal.position.X = (worldWidth / 2) * World.tileSize;
                crystal.position.Y = (worldHeight - 17) * World.tileSize;
                scenery.Add(crystal);
            }

            return true;
        }

        public Boolean loadTrialGame(string filenameFull)
        {
            // Loads a map file from a full path without the storage device or the counter change.
            firstCameraPan = false;

            if (introMusicInstance != null)
            {
                introMusicInstance.Stop();
                introMusicInstance = null;
            }
            if (aboveMusicInstance != null)
            {
                aboveMusicInstance.Stop();
                aboveMusicInstance = null;
            }
            if (belowMusicInstance != null)
            {
                belowMusicInstance.Stop();
                belowMusicInstance = null;
            }

            try
            {
                gameName = filenameFull;

                FileStream file = File.Open(filenameFull, FileMode.Open, FileAccess.Read);
                file.Seek(0, System.IO.SeekOrigin.Begin);
                BinaryReader reader = new BinaryReader(file);
                int dataVersion = reader.ReadInt32();
                world = new World(ref file);
                camera.X = (float)reader.ReadDouble();
                camera.Y = (float)reader.ReadDouble();
                cameraSize.X = (float)reader.ReadDouble();
                cameraSize.Y = (float)reader.ReadDouble();

                // The player is rebuilt at the spawn point with the starting kit, using the width,
                // height and surface values held before this file's values are read.
                player = new Player();
                player.position.X = (int)(worldWidth / 2 - 5 * gameScale) * World.tileSize;
                player.position.Y = earthTop * World.tileSize + 8 * gameScale;
                player.addItem(Items.LanternSmall);
                player.addItem(Items.OilRefill);
                player.addItem(Items.PickAxeSmall);
                player.setCurrentDigItem(player.getItem(Items.PickAxeSmall));

                camera = player.position - cameraSize / 2;

                // The saved player is read into a throwaway object only to move the stream past
                // it.
                Player tempPlayer = new Player();
                tempPlayer.loadData(ref file);

                int ropeCount = reader.ReadInt32();
                ropes = new List<Rope>();
                for (int i = 0; i < ropeCount; i++)
                {
                    Rope rope = new Rope(0, 0, 0, world);
                    rope.loadData(ref file);
                    ropes.Add(rope);
                }

                int sceneryCount = reader.ReadInt32();
                scenery = new List<Scenery>();
                for (int i = 0; i < sceneryCount; i++)
                {
                    scenery.Add(new Scenery(ref file));
                }
                objectList = new List<Obj>();
                partSys = new ParticleSystem();

                // The saved game state is read and discarded; the tutorial state is set at the
                // end.
                reader.ReadInt32();
                gameRunning = reader.ReadBoolean();
                worldWidth = reader.ReadInt32();
                worldHeight = reader.ReadInt32();
                earthTop = reader.ReadInt32();
                screenShake = (float)reader.ReadDouble();
                totalTimeMS = reader.ReadInt32();

                if (dataVersion >= 2)
                {
                    playerUsedDrill = reader.ReadBoolean();
                    playerUsedPick = reader.ReadBoolean();
                    playerUsedLadder = reader.ReadBoolean();
                    playerUsedElevator = reader.ReadBoolean();
                    playerUsedGrabHook = reader.ReadBoolean();
                    playerUsedTeleporter = reader.ReadBoolean();
                    playerFoundBluePrint = reader.ReadBoolean();
                    playerCompletedBluePrint1 = reader.ReadBoolean();
                    playerCompletedBluePrint2 = reader.ReadBoolean();
                    playerFoundBarrier = reader.ReadBoolean();

                    if (dataVersion >= 3)
                    {
                        playerReachedTeleporter = reader.ReadBoolean();
                        playerFirstDeathPitWarning = reader.ReadBoolean();
                        foundCrystal = reader.ReadBoolean();

                        if (dataVersion >= 4)
                        {
                            playerNoElevatorWarning = reader.ReadBoolean();

                            if (dataVersion >= 5)
                            {
                                playerReachedTeleporterA = reader.ReadBoolean();
                                playerReachedTeleporterB = reader.ReadBoolean();
                                playerReachedTeleporterC = reader.ReadBoolean();
                                playerReachedTeleporterD = reader.ReadBoolean();

                                if (dataVersion >= 6)
                                {
                                    playerFoundBarrierB = reader.ReadBoolean();

                                    if (dataVersion >= 7)
                                    {
                                        borderVisibleFix = reader.ReadBoolean();

                                        if (dataVersion >= 8)
                                        {
                                            playerEnterMine = reader.ReadBoolean();

                                        }
                                    }
                                }
                            }
                            else
                            {
                                playerReachedTeleporterA = false;
                                playerReachedTeleporterB = false;
                                playerReachedTeleporterC = false;
                                playerReachedTeleporterD = false;
                            }
                        }
                        else
                        {
                            playerNoElevatorWarning = false;
                        }
                    }
                    else
                    {
                        playerReachedTeleporter = true;
                        playerFirstDeathPitWarning = true;
                        foundCrystal = false;
                    }
                }
                else
                {
                    playerUsedDrill = false;
                    playerUsedPick = true;
                    playerUsedLadder = false;
                    playerUsedElevator = false;
                    playerUsedGrabHook = false;
                    playerUsedTeleporter = false;
                    playerFoundBluePrint = false;
                    playerCompletedBluePrint1 = false;
                    playerCompletedBluePrint2 = false;
                    playerFoundBarrier = false;
                }

                file.Close();

                // Most flags are reset after reading, so the trial starts its tutorials fresh;
                // flags not listed here keep their saved values.
                playerUsedDrill = false;
                playerUsedPick = true;
                playerUsedLadder = false;
                playerUsedElevator = false;
                playerUsedGrabHook = false;
                playerUsedTeleporter = false;
                playerFoundBluePrint = false;
                playerCompletedBluePrint1 = false;
                playerCompletedBluePrint2 = false;
                playerFoundBarrier = false;
                playerReachedTeleporterA = false;
                playerReachedTeleporterB = false;
                playerReachedTeleporterC = false;
                playerReachedTeleporterD = false;
                playerFoundBarrierB = false;
                playerEnterMine = false;
                setGameState(GameState.TutorialScreen);

            }
            catch
            {
                // Any failure returns false, and newGame then throws.
                return false;
            }

            return true;
        }

        public void elevatorsCall()
        {
            // Marks every rope as called, then clears the pending flag.
            for (int i = 0; i < ropes.Count; i++)
            {
                ropes[i].PlayerCalling = true;
            }

            callElevators = false;
        }

        #endregion
    }
}
