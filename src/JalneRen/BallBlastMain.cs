/*
 * Boots the game: Start builds shaders, initializes Futile with resolution levels and a bloom
 * camera effect, creates the static stages and sound, then enters Loading. Loading loads assets
 * and derives GUI scale values into Core. The first Update after that switches to Game, which sets
 * safe-area margins, attaches the coin and heart bars and initializes the theme, game and
 * background. Every frame, Update derives the scaled frame time Core.time that the other classes
 * read, and handles two debug keys.
 */
namespace JalneRen {
    using UnityEngine;
    using UnityStandardAssets.ImageEffects;

    public class BallBlastMain : MonoBehaviour {
        /// <summary>
        /// Stages are static so other classes can add children directly; they stay null until
        /// InitGame runs from Start.
        /// </summary>
        public static FStage stageBackground;
        
        public static FStage stageGameGui;
        public static FStage stageGame;
        public static FStage stageGameFixed;
        public static FStage stageGui;
        public static FStage stageTabs;
        public static FStage stageTransition;
        public static FStage stageMessageBar;

        public static FShader transparentSingleColorShader;

        BallBlastMainStates _state;   

        public static BallBlastMain instance;

        /// <summary>
        /// Remembers whether Space was up on the previous frame, so holding the key takes one
        /// screenshot instead of one per frame.
        /// </summary>
        bool spaceReleased = false;
        
        public static int GetMaxTextureSize () {
            return 1024;
        }
        
        void InitFutile() {

            // Created before Futile.Init because its shader is handed to the bloom effect at the
            // end of this method.
            bloomShader = new FShader ("glowShader", Shader.Find ("UI/Default"));

            FutileParams futileParams  = new FutileParams(false, false, true, true);
            futileParams.shouldLerpToNearestResolutionLevel = true;

            futileParams.AddResolutionLevel(320.0f     , 1.0f  , 1.0f    , "_Scale1");
            futileParams.AddResolutionLevel(640.0f     , 2.0f  , 2.0f    , "_Scale2");
            futileParams.AddResolutionLevel(640.0f     , 2.0f  , 2.0f    , "_Scale2");
            futileParams.AddResolutionLevel(750.0f     , 2.0f  , 2.0f    , "_Scale2");
            futileParams.AddResolutionLevel(768.0f     , 2.0f  , 2.0f    , "_Scale2");
            //  NVIDIA SHIELD AND FIRE TVs have MAX TEXTURE SIZE == 2048
            if (
                SystemInfo.deviceModel != "Amazon KFTHWA" && 
                SystemInfo.deviceModel != "Amazon KFTHWI" && 
                SystemInfo.deviceModel != "Amazon KFAPWA" &&
                SystemInfo.deviceModel != "Amazon KFAPWI" &&
                GetMaxTextureSize() >= 4096) {
                futileParams.AddResolutionLevel(1920.0f    , 4.0f  , 4.0f    , "_Scale4");
            }

            Debug.Log("deviceModel: " + SystemInfo.deviceModel);
            Debug.Log("TargetFrameRate: " + futileParams.targetFrameRate);
            Debug.Log("QualityLevel: " + QualitySettings.GetQualityLevel());
            Debug.Log("AntiAliasing: " + QualitySettings.antiAliasing);

            futileParams.resolutionLevelPickMode = FResolutionLevelPickMode.Closest;
            // Picks the level closest to the screen's shorter side; a 720-pixel short side picks
            // 750 (30 away) over 768 (48 away) or 640 (80 away).
            futileParams.resolutionLevelPickDimension = FResolutionLevelPickDimension.Shortest;
            // don't track nodes or we will have memory corruption issues 
            Futile.instance.shouldTrackNodesInRXProfiler = false;
            Futile.instance.Init( futileParams );

            // also add the glow effect
            _bloom = Futile.instance.camera.gameObject.AddComponent<FastMobileBloom>();
            _bloom.threshold = 0.6f;
            _bloom.intensity = 0.4f;
            _bloom.blurSize  = 0.5f * Futile.displayScale;
            _bloom.blurIterations = 3;
            _bloom.fastBloomShader = bloomShader.shader;
        }

        private void Awake() {
            VoodooSauceManager.instance.Init();
        }

        void InitGame() {

            // Stages are added in draw order, background first and message bar last, so later
            // stages render over earlier ones.
            Futile.AddStage (stageBackground = new FStage ("background"));

            Futile.AddStage (stageGameGui = new FStage("stageGameGui"));
            Futile.AddStage (stageGame = new FStage ("game"));
            Futile.AddStage (stageGameFixed = new FStage("stageGameFixed"));

            Futile.AddStage (stageGui = new FStage ("gui"));
            Futile.AddStage (stageTabs = new FStage ("tabs"));
            Futile.AddStage (stageTransition = new FStage ("transition"));            
            Futile.AddStage (stageMessageBar = new FStage("stageMessageBar"));
        }

        void SetupGame() {
            SetupSafeArea();
           
            // add hearts and coins (they are static)
            if (CoinBar.instance.stage == null) {
                stageTabs.AddChild (CoinBar.instance);
            }
            if (HeartBar.instance.stage == null) {
                stageTabs.AddChild (HeartBar.instance);
            }

            Core.gameMode = GameModes.Levels;
            ThemeManager.instance.SwitchToTheme(Settings.instance.activeTheme, false);

            BallBlastGame.instance.Init (stageGame);

            Background.instance.Init (stageBackground);

        }
        
        void Start () {
            instance = this;

            transparentSingleColorShader = new FShader ("TransparentSingleColorShader", Shader.Find ("UI/Default"));

            // Order matters: InitFutile sets up Futile before InitGame adds stages to it and
            // before ScaleGui later reads Futile.screen.
            InitFutile ();
            InitGame ();

            // sound setup
            SoundPlayer.instance.Init ();
            SoundPlayer.instance.SetVolume ("Sound FXs", Settings.instance.soundFxOn == false ? 0 : 1);

            // switch to init state. does the trick.
            SwitchToState(BallBlastMainStates.Loading);
        }

        /// <summary>
        /// Fits the GUI to the screen width using the Logo element as reference, which needs 1.25
        /// times the logo width. With a 400-wide logo (500 needed) on a 400-wide screen, scale is
        /// 0.8, guiScaleInv is 1.25 and guiWidth is 500, so GUI code lays out in an unscaled
        /// 500-unit space. Screens that are wide enough keep scale 1.
        /// </summary>
        void ScaleGui () {
            FAtlasElement atlasElement = Futile.atlasManager.GetElementWithName ("Logo");

            float scale = 1;
            float requiredWidth = atlasElement.sourceRect.width * 1.25f;

            if (requiredWidth > Futile.screen.width) {
                scale = Futile.screen.width / requiredWidth;
            }

            stageGui.scale = scale;
            stageTabs.scale = scale;   

            Core.guiScale = scale;
            Core.guiScaleInv = 1 / Core.guiScale;

            Core.guiWidth = Futile.screen.width * Core.guiScaleInv;
            Core.guiHeight = Futile.screen.height * Core.guiScaleInv;

            Core.guiHalfWidth = Core.guiWidth * 0.5f;
            Core.guiHalfHeight =  Core.guiHeight * 0.5f;
            
            // Dialog width is that same 1.25-times-logo width minus one GUI spacing, in unscaled
            // GUI units.
            Core.baseDialogWidth = (atlasElement.sourceRect.width * 1.25f) - Defines.GUI_SPACING;
        }

        void SwitchToState (BallBlastMainStates state) {
            _state = state;

            switch (_state) {
                case BallBlastMainStates.Loading:
                    Assets.instance.Load();
                    ScaleGui ();
                    break;
                case BallBlastMainStates.Game:
                    SetupGame();
                    break;
            }
        }

        FastMobileBloom _bloom;
        public static FShader bloomShader;
        public void SetBloom (bool enabled) {
            _bloom.enabled = enabled;
        }

        // Update is called once per frame
        void Update () {
            // Core.time is the step every object advances by: smoothed delta time multiplied by
            // the slow-motion factor, so 0.016 × 0.5 = 0.008.
            Core.time = Time.smoothDeltaTime;
            Core.time *= Core.slowmo;

            // slow motion while the up key is held
            if (Input.GetKey (KeyCode.UpArrow)) {
                
                Core.time *= 0.1f;
                Time.timeScale = 0.1f;
            } else {
                Time.timeScale = 1;
            }

            if (_state == BallBlastMainStates.Game) {
                MessageBar.instance.Update(Core.time);    
            }

            if (Input.GetKey (KeyCode.Space)) {
                if (spaceReleased == true) {
                    ScreenCapture.CaptureScreenshot (string.Empty + Time.timeSinceLevelLoad + ".png");
                }        
                spaceReleased = false;
            } else {
                spaceReleased = true;
            }

            switch (_state) {
                case BallBlastMainStates.Loading:
                    SwitchToState(BallBlastMainStates.Game);
                    break;
            }
        }

        void SetupSafeArea() {
            Rect safeArea = Screen.safeArea;
            // Top margin is the pixels above the safe area plus 50, converted by
            // displayScaleInverse. For example, pixel height 2436, safe height 2202 and y 102 give
            // 132 + 50 = 182 pixels before scaling.
            Core.safeAreaTop = ((Futile.screen.pixelHeight - safeArea.height - safeArea.y + 50) * Futile.displayScaleInverse);
            Core.safeAreaBottom = ((safeArea.y + 25) * Futile.displayScaleInverse);
        }

        void OnApplicationFocus(bool focusStatus) {
        }

        void OnApplicationPause(bool pauseStatus) {
            // Only going into pause acts: offline data is saved and the game is asked to pause.
            if (pauseStatus) {
                OfflineManager.instance.Save();
                BallBlastGame.instance.pauseRequested = true;
            }
        }
    }
}
