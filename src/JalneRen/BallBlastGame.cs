/*
 * Runs the main loop of a cannon-versus-balls game as a singleton container: it builds the draw
 * layers, scales the game to the screen, and drives a state machine through idle, offline payout,
 * playing, pause, second chance, fade-out and fade-in. Update runs every frame and, depending on
 * the state, spawns balls, bosses, power-ups and bullets, resolves bullet, coin and cannon
 * collisions, and sends events back into the state machine; PreUpdate applies camera offset and
 * shake. The touch callbacks write Core.touched and Core.touchPos, which Update reads to fire
 * bullets and to trigger transitions. Balls, bullets, floaters and play coins come from object
 * pools and go back when they finish, while bosses live in a plain list. Game-wide values such as
 * scale, fire power and the freeze and split timers are kept in Core and Stats, which the rest of
 * the program shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;


namespace JalneRen
{
	/// <summary>
	/// The touch interfaces let Init register this object as a single-touch target; the Handle
	/// methods at the end of the class receive those touches.
	/// </summary>
	public class BallBlastGame : FContainer, FSingleTouchableInterface, FCapturedTouchableInterface
	{
		// Singleton.
		
		private static BallBlastGame _instance;

		// Layers.

		private FContainer _backLayer;
		/// <summary>
		/// The constructor adds these containers to this object in a set order, which decides their
		/// stacking; the border containers live on the GUI stage instead.
		/// </summary>
		private FContainer _effectsLayerBack;
		private FContainer _bulletsLayer;
		private FContainer _bulletsSubLayer;
		private FContainer _ballsLayer1;
		private FContainer _ballsLayer2;
		private FContainer _ballsLayer3;
		private FContainer _ballsLayer4;
		private FContainer _powerUpLayer;
		private FContainer _playerLayer;
		private FContainer _coinsLayer;
		private FContainer _particleLayer;
		private FContainer _floaterLayer;
		private FContainer _effectsLayerFront;
		private FContainer _borderContainer;
		private FContainer _borderSubContainer;

		// Border.

		private FSubSprite _borderTop;
		private FSubSprite _borderBottom;
		private FSubSprite _borderLeft;
		private FSubSprite _borderRight;
		private FSubSprite _borderTopLeft;
		private FSubSprite _borderTopRight;
		private FSubSprite _borderBottomLeft;
		private FSubSprite _borderBottomRight;
		/// <summary>
		/// Tint for the freeze border; it is applied with an alpha of 0.35, which pulses during the
		/// last second of a freeze.
		/// </summary>
		private Color _borderFreezeColor = RXColor.GetColorFromHex(0x294242);
		/// <summary>
		/// _borderProgress drives the freeze-border pulse, and _splitProgress drives the blinking
		/// of the split bullets in the last 2 s of a split.
		/// </summary>
		private float _borderProgress;
		private float _splitProgress;

		// Stages.

		private FStage _gameStage;
		/// <summary>
		/// Stage references taken from BallBlastMain; ScaleGame scales them and PreUpdate moves
		/// them for offset and shake.
		/// </summary>
		private FStage _gameStageFixed;
		private FStage _guiStage;
		private FStage _gameGuiStage;

		// Effects.

		private ParticleSystems _particleSystem;
		private ThemeEffect _currentThemeEffect;

		// Objects and variables.

		private StateMachine _stateMachine;
		/// <summary>
		/// Each pool is built from a factory and a starting count; its objects list holds the
		/// entries in use, which is what the update and clean-up loops walk.
		/// </summary>
		private ObjectPool<Floater> _floaters = new ObjectPool<Floater> (() => { return new Floater (); },
			                                       2);
		private Dictionary<string,ThemeEffect> _themeEffects = new Dictionary<string, ThemeEffect>();
		private ObjectPool<Ball> _balls = new ObjectPool<Ball> (() => { return new Ball (); },
			                                  100);
		private List<Boss> _bosses = new List<Boss>();
		private ObjectPool<Bullet> _bulletPool = new ObjectPool<Bullet> (() => { return new Bullet (); },
			                                         200);
		private ObjectPool<Coin> _coins = new ObjectPool<Coin> (() => { return new Coin (0.25f); },
			                                  50);
		/// <summary>
		/// Per-state timer: SetState zeroes it, FadingOut counts it in seconds, FadingIn counts it
		/// at double speed, and FirstTouch uses it to delay the tutorial.
		/// </summary>
		private float _progress;
		/// <summary>
		/// Spaces out the removal of leftover bosses during FadingOut after a win, one every 0.35
		/// s.
		/// </summary>
		private float _bossPopTimer;
		/// <summary>
		/// StartNewGame rebuilds these bags for the current mode; each Add gives a value and the
		/// number of times it goes in.
		/// </summary>
		private ShuffleBag<float> _shuffleBagBallValueMultipliers = new ShuffleBag<float> ();
		private ShuffleBag<int> _shuffleBagBallSizes = new ShuffleBag<int> ();
		private PowerUpContainer _powerUpContainer;
		private ShuffleBag<PowerUpTypes> _shuffleBagPowerUpTypes = new ShuffleBag<PowerUpTypes> ();
		/// <summary>
		/// Seconds until the next timed ball spawn; it is reset to a random 2.5 to 5 s after each
		/// spawn attempt.
		/// </summary>
		private float _spawnTimer;
		/// <summary>
		/// Counts down Core.fireInterval between volleys while the screen is held.
		/// </summary>
		private float _fireTimer;
		private float _baseY;
		private Cannon _cannon;
		/// <summary>
		/// Lower and upper bounds for the weighted ball count from CountPotentialNrOfBalls; both
		/// grow with playing time.
		/// </summary>
		private float _minNrOfBalls;
		private float _maxNrOfBalls;
		/// <summary>
		/// While above zero, balls blink but do not move; it is set to 2 s when the cannon is hit.
		/// </summary>
		private float _ballsPauseTime;
		/// <summary>
		/// Balls spawned in this game; the spawn methods key the first ball's size, the value ramp
		/// and the every-third-ball rule on it.
		/// </summary>
		private int _nrOfSpawnedBalls;
		/// <summary>
		/// Bullets fired since the game started, compared against the number that the hold time
		/// asks for.
		/// </summary>
		private int _nrOfSpawnedBullets;
		/// <summary>
		/// Sum, in smallest-ball units, of the balls spawned in Levels mode; it is checked against
		/// the level's ball quota.
		/// </summary>
		private int _nrOfSpawnedSmallBallsTotal;
		/// <summary>
		/// Running totals that turn a fractional Core.firePower into whole bullet powers without
		/// losing the remainder.
		/// </summary>
		private double _totalBulletPowerNeeded;
		private double _totalBulletPowerCreated;
		/// <summary>
		/// The same running-total scheme, used for coin values in SpawnCoin.
		/// </summary>
		private double _totalCoinsNeeded;
		private double _totalCoinsCreated;
		/// <summary>
		/// Seconds the screen has been held during play; multiplied by bulletsPerSecond it gives
		/// the number of bullets owed.
		/// </summary>
		private double _touchedTime;
		/// <summary>
		/// Multiplies coin value in SpawnCoin; it rises by Stats.coinMultiplier each time
		/// _coinMultiplierTimer runs out.
		/// </summary>
		private float _coinMultiplier;
		private float _coinMultiplierTimer;
		private bool _showingInterstitial;
		/// <summary>
		/// Set when a theme unlock dialog opens, so that the next RandomizeTheme leaves the theme
		/// alone.
		/// </summary>
		private bool _skipNextThemeRandomize;
		private LevelResult _levelResult;
		/// <summary>
		/// Set at the fade-in midpoint after a won level; FinishFadingIn then goes to FirstTouch
		/// instead of Idle.
		/// </summary>
		private bool _goToNextLevel;
		/// <summary>
		/// Seconds spent in Playing in the current game; it gates the first spawn and the value of
		/// balls in the first second.
		/// </summary>
		private float _playTimeInLevel;
		private float _shakeAmount = 5.0f;
		/// <summary>
		/// Vertical positions of this container: _playingY during play and _idleY while the menu is
		/// open, both computed in ScaleGame.
		/// </summary>
		private float _playingY;
		private float _idleY;
		private float _payoutTimer;
		/// <summary>
		/// Dialog currently opened by this class; while it is set, DoOfflinePayoutCheck does
		/// nothing.
		/// </summary>
		private Dialog _dialog;
		private bool _shaking;
		private float _shakeTime;
		/// <summary>
		/// Black full-screen sprite shared by the pause overlay and the fade-in; it is created once
		/// and reused.
		/// </summary>
		private FSprite _cover;
		
		// Background.
		
		private FSpacer _backgroundSpacer;
		private FSprite _backgroundTop;
		private FSprite _backgroundBottom;
		private FSprite _bottomBar;
		
		// Effects.
		
		private Confetti _confetti;
		private Confetti _confettiBack;
		private ShuffleBag<Color> _confettiColors;
		
		// Tutorial.
		
		private Tutorial _tutorial;
		
		// Pause.
		
		private NMButton _buttonPause;
		private FSprite _buttonPauseBadge;
		private float _buttonPauseOpenY;
		private float _buttonPauseCloseY;
		private FSpacer _pauseSpacer;
		private NMLabel _labelPaused;
		private NMLabel _labelTapToContinue;
		/// <summary>
		/// Slow-motion target for this frame. Update eases Core.slowmo toward it and then resets it
		/// to 1, so Playing has to ask for 0.65 again on every frame that needs it.
		/// </summary>
		private float _slowmoDest;
		/// <summary>
		/// Set from outside through pauseRequested; it is acted on in Playing when pause is
		/// enabled, and any new touch clears it.
		/// </summary>
		private bool _pauseRequested;
		
		public float backgroundTopY
		{
			// Top edge of the top background sprite in the parent's space: this container's y plus
			// the spacer and sprite offsets plus half the sprite height.
			get { return y + _backgroundSpacer.y + _backgroundTop.y + _backgroundTop.height * 0.5f; }
		}
		
		public float backgroundGroundY
		{
			// Bottom edge of the top background sprite, in the parent's space.
			get { return y + _backgroundSpacer.y + _backgroundTop.y - _backgroundTop.height * 0.5f; }
		}
		
		public float backgroundSceneElementsBaseY
		{
			// Same edge as backgroundGroundY, but in this container's own space because y is not
			// added.
			get { return _backgroundSpacer.y + _backgroundTop.y - _backgroundTop.height * 0.5f; }
		}
		
		public float backgroundTopScale
		{
			get { return _backgroundTop.scale; }
		}
		
		public bool pauseRequested
		{
			get { return _pauseRequested; }
			set {_pauseRequested = value;}
		}

		// Properties.

		public int state
		{
			// Raw integer of the current GameStates value.
			get { return _stateMachine.state; }
		}

		public int nrOfActiveBalls
		{
			// Counts active pooled balls only; bosses are kept in _bosses and counted separately.
			get { return _balls.objects.Count; }
		}

		public int nrOfActiveBosses
		{
			get { return _bosses.Count; }
		}

		public static BallBlastGame instance
		{
			get
			{
				// Builds the game on first access. The constructor reads BallBlastMain stages and
				// other singletons, so those must exist by then.
				if (_instance == null)
				{
					_instance = new BallBlastGame();
				}

				return _instance;
			}
		}
		
		// Methods.
		
		public BallBlastGame()
		{
			// The stage references are read first because ScaleGame scales them.
			_gameStage = BallBlastMain.stageGame;
			_gameStageFixed = BallBlastMain.stageGameFixed;
			_guiStage = BallBlastMain.stageGameGui;
			_gameGuiStage = BallBlastMain.stageGameGui;

			// Layers go from back to front. Balls are placed on layers 4 to 1 by size, so larger
			// balls sit behind smaller ones.
			AddChild(_effectsLayerBack = new FContainer());
			AddChild(_backLayer = new FContainer());
			AddChild(_bulletsLayer = new FContainer());
			AddChild(_bulletsSubLayer = new FContainer());
			AddChild(_ballsLayer4 = new FContainer());
			AddChild(_ballsLayer3 = new FContainer());
			AddChild(_ballsLayer2 = new FContainer());
			AddChild(_ballsLayer1 = new FContainer());
			AddChild(_playerLayer = new FContainer());
			AddChild(_coinsLayer = new FContainer());
			AddChild(_powerUpLayer = new FContainer());
			AddChild(_floaterLayer = new FContainer());
			AddChild(_effectsLayerFront = new FContainer());
			AddChild(_particleLayer = new FContainer());
			// The border goes on the GUI stage, not in this container, so this container's y does
			// not move it; its sub-container is attached only while a freeze is shown.
			BallBlastMain.stageGui.AddChild(_borderContainer = new FContainer());
			_borderSubContainer = new FContainer();
			CreateBorder();

			// These three layers are shared through Core so that other classes can add sprites to
			// them.
			Core.foregroundLayerBackground = _backLayer;
			Core.effectsLayerBack = _effectsLayerBack;
			Core.effectsLayerFront = _effectsLayerFront;
			
			_particleSystem = new ParticleSystems(256, 32);

			// ScaleGame has to run before anything reads Core.gameWidth or the play-area sizes,
			// which includes StartNewGame and the background set-up below.
			ScaleGame();
			StartNewGame();
			// The state machine starts in Idle; the first Update sends Continue, which runs
			// StartPayout.
			InitStateMachine();

			Core.pauseEnabled = true;
			Core.slowmoEnabled = true;
			
			// Player-cohort checks turn optional features on through Core flags; extra lives can
			// also be switched on for everyone through Stats.
			if (VoodooSauce.GetPlayerCohort() == "ExtraLives"
				|| Stats.instance.enableExtraLivesForAll)
			{
				Core.extraLivesEnabled = true;
			}
			
			if (VoodooSauce.GetPlayerCohort() == "PositiveDeath")
			{
				Core.positiveDeath = true;
			}
			
			if (VoodooSauce.GetPlayerCohort() == "PowerUps")
			{
				Core.powerUpsEnabled = true;
			}
			
			_backgroundSpacer = new FSpacer(FSpacerType.Vertical, false);
			
			_backgroundTop = new FSprite("Themes/Egypt/Background_Top");
			// Background sprites are scaled to 110% of the game width, reaching 5% past each side.
			_backgroundTop.scale = Core.gameWidth / _backgroundTop.width * 1.1f;
			_backgroundSpacer.AddChild(_backgroundTop);
			
			_backgroundBottom = new FSprite("Themes/Egypt/Background_Bottom");
			_backgroundBottom.scale = Core.gameWidth / _backgroundBottom.width * 1.1f;
			_backgroundSpacer.AddChild(_backgroundBottom);
			
			_backgroundSpacer.UpdatePositions();
			_backLayer.AddChild(_backgroundSpacer);
			
			// This puts the spacer's lower edge at the play-area floor minus the bottom sprite's
			// height, raised by 3 units, so the bottom sprite hangs below the floor.
			_backgroundSpacer.y = -Core.playAreaHalfHeight + _backgroundSpacer.height * 0.5f - _backgroundBottom.height + 3.0f;
			
			// The bar hangs from the spacer's lower edge (anchorY 1) and is half the game height
			// tall, filling the space below the background.
			_bottomBar = new FSprite("Blank");
			_bottomBar.width = Core.gameWidth * 1.1f;
			_bottomBar.height = Core.gameHalfHeight;
			_bottomBar.anchorY = 1;
			_bottomBar.y = _backgroundSpacer.y - _backgroundSpacer.height * 0.5f;
			_backLayer.AddChild(_bottomBar);
			
			Border border = new Border(Core.playAreaWidth + 2, Core.playAreaHeight * 2);
			border.y = Core.playAreaHeight * 0.5f - 1;
			
			Menu.instance.Open(false);

			// Only returning players, with a score record above zero, get the coin bar at start,
			// plus the hearts when extra lives are on.
			if (Stats.instance.scoreRecord > 0)
			{
				CoinBar.instance.ShowCoin(100000, 0);

				if (Core.extraLivesEnabled)
				{
					HeartBar.instance.ShowHearts(100000, 0);
				}
			}
			
			_buttonPause = NMButton.Create("Button_Round_Small");
			_buttonPauseBadge = _buttonPause.AddBadge("Button_Pause");
			_buttonPause.x = -Core.guiHalfWidth + _buttonPause.sprite.width * 0.5f + Defines.GUI_SPACING;
			_buttonPause.y = Core.guiHalfHeight - _buttonPause.sprite.height * 0.5f - Core.safeAreaTop - Defines.GUI_SPACING * 2;
			BallBlastMain.stageGui.AddChild(_buttonPause);
			
			// The open position is the top-left spot computed above, below the safe area; the
			// closed position is a full button height above the GUI top, off screen.
			_buttonPauseOpenY = _buttonPause.y;
			_buttonPauseCloseY = Core.guiHalfHeight + _buttonPause.sprite.height;
			// Starts hidden; ShowPauseButton slides it in when play begins.
			HidePauseButton(true);
			
			// A tap queues an interstitial and sends Pause, which the state machine acts on only
			// in Playing.
			_buttonPause.SignalRelease += delegate(FButton a) {
				AdsManagerInfo.Instance.AddInsertScreenAds(delegate {});
				_stateMachine.HandleEvent((int)EventTypes.Pause);
			};

			// UpdateColors colours the pause button and its badge, so it runs after they exist;
			// ListenToMessages then makes it run again on every theme switch.
			UpdateColors();
			ListenToMessages();
			
			// Confetti palette: four colours, each blended 75% from the theme's bottom background
			// colour toward a fixed colour, each added twice.
			_confettiColors = new ShuffleBag<Color> ();
			_confettiColors.Add(Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xFF5A00), 0.75f), 2);
			_confettiColors.Add(Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xCA07E8), 0.75f), 2);
			_confettiColors.Add(Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0x097AFF), 0.75f), 2);
			_confettiColors.Add(Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xFFDC03), 0.75f), 2);

			// The banner callback hides the banner again for premium users.
			if (!Core.adsDisabledFromSecretPopup)
			{
				VoodooSauce.ShowBanner(BannerDisplayed);
			}
		}
		
		private void SetBorderColor(Color color, float alpha)
		{
			// Applies one colour and alpha to all eight border pieces; it does nothing before
			// CreateBorder has made them.
			if (_borderTop != null)
			{
				_borderTop.color = color;
				_borderTop.alpha = alpha;
				_borderBottom.color = color;
				_borderBottom.alpha = alpha;
				_borderLeft.color = color;
				_borderLeft.alpha = alpha;
				_borderRight.color = color;
				_borderRight.alpha = alpha;
				
				_borderTopLeft.color = color;
				_borderTopLeft.alpha = alpha;
				_borderTopRight.color = color;
				_borderTopRight.alpha = alpha;
				_borderBottomLeft.color = color;
				_borderBottomLeft.alpha = alpha;
				_borderBottomRight.color = color;
				_borderBottomRight.alpha = alpha;
			}
		}
		
		private void CreateBorder()
		{
			// Builds a nine-slice frame from the Border texture: edges and corners are 20% of the
			// screen width thick, and each piece samples a slice that is 0.1 of the texture in
			// normalized coordinates.
			float widthWide = Futile.screen.width * 0.2f;
			float widthNarrow = 0.1f;
			
			FAtlasElement elem = Futile.atlasManager.GetElementWithName("Border");
			var width = elem.sourceRect.width;
			var height = elem.sourceRect.height;
			var normWidth = width * widthNarrow / width;
			var normHeight = height * widthNarrow / height;
			
			// The top edge samples the middle strip of the texture's top band and spans the width
			// between the two corners.
			_borderTop = new FSubSprite("Border", new Rect(normWidth, 1.0f - normHeight, 1.0f - normWidth * 2, normHeight));
			_borderTop.width = Futile.screen.width - widthWide * 2;
			_borderTop.height = widthWide;
			_borderTop.anchorY = 1.0f;
			_borderTop.y = Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderTop);
			
			_borderBottom = new FSubSprite("Border", new Rect(normWidth, 0.0f, 1.0f - normWidth * 2, normHeight));
			_borderBottom.width = Futile.screen.width - widthWide * 2;
			_borderBottom.height = widthWide;
			_borderBottom.anchorY = 0.0f;
			_borderBottom.y = -Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderBottom);
			
			_borderLeft = new FSubSprite("Border", new Rect(0.0f, normHeight, normWidth, 1.0f - normHeight * 2));
			_borderLeft.width = widthWide;
			// Side edges fill the height that is left between the top and bottom edges.
			_borderLeft.height = Futile.screen.height - _borderTop.height - _borderBottom.height;
			_borderLeft.anchorX = 0.0f;
			_borderLeft.x = -Futile.screen.halfWidth;
			_borderSubContainer.AddChild(_borderLeft);
			
			_borderRight = new FSubSprite("Border", new Rect(1.0f - normWidth, normHeight, normWidth, 1 - normHeight * 2));
			_borderRight.width = widthWide;
			_borderRight.height = Futile.screen.height - _borderTop.height - _borderBottom.height;
			_borderRight.anchorX = 1.0f;
			_borderRight.x = Futile.screen.halfWidth;
			_borderSubContainer.AddChild(_borderRight);
			
			_borderTopLeft = new FSubSprite("Border", new Rect(0.0f, 1.0f - normHeight, normWidth, normHeight));
			_borderTopLeft.width = widthWide;
			_borderTopLeft.height = widthWide;
			_borderTopLeft.anchorX = 0.0f;
			_borderTopLeft.anchorY = 1.0f;
			_borderTopLeft.x = -Futile.screen.halfWidth;
			_borderTopLeft.y = Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderTopLeft);
			
			_borderTopRight = new FSubSprite("Border", new Rect(1.0f - normWidth, 1.0f - normHeight, normWidth, normHeight));
			_borderTopRight.width = widthWide;
			_borderTopRight.height = widthWide;
			_borderTopRight.anchorX = 1.0f;
			_borderTopRight.anchorY = 1.0f;
			_borderTopRight.x = Futile.screen.halfWidth;
			_borderTopRight.y = Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderTopRight);
			
			_borderBottomLeft = new FSubSprite("Border", new Rect(0.0f, 0.0f, normWidth, normHeight));
			_borderBottomLeft.width = widthWide;
			_borderBottomLeft.height = widthWide;
			_borderBottomLeft.anchorX = 0.0f;
			_borderBottomLeft.anchorY = 0.0f;
			_borderBottomLeft.x = -Futile.screen.halfWidth;
			_borderBottomLeft.y = -Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderBottomLeft);
			
			_borderBottomRight = new FSubSprite("Border", new Rect(1.0f - normWidth, 0.0f, normWidth, normHeight));
			_borderBottomRight.width = widthWide;
			_borderBottomRight.height = widthWide;
			_borderBottomRight.anchorX = 1.0f;
			_borderBottomRight.anchorY = 0.0f;
			_borderBottomRight.x = Futile.screen.halfWidth;
			_borderBottomRight.y = -Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderBottomRight);
			
			// Sets the resting look once; the frame is not attached until ShowBorder.
			SetBorderColor(_borderFreezeColor, 0.35f);
		}
		
		public void ShowBorder()
		{
			// Resets the pulse and attaches the frame; collecting a freeze power-up calls this.
			_borderProgress = 0.0f;
			SetBorderColor(_borderFreezeColor, 0.35f);
			
			_borderContainer.AddChild(_borderSubContainer);
		}
		
		public void HideBorder()
		{
			// Detaches the frame; StartNewGame and the end of a freeze call this.
			_borderSubContainer.RemoveFromContainer();
		}
		
		private void ShowPauseButton()
		{
			// Does nothing if the button is already at the open position, so repeated calls do not
			// restart the slide; otherwise it snaps off screen and slides in after a 1 s delay.
			if (Core.pauseEnabled && _buttonPause.y != _buttonPauseOpenY)
			{
				_buttonPause.y = _buttonPauseCloseY;
				Go.to(_buttonPause, 0.5f, new TweenConfig().setDelay(1.0f).floatProp("y", _buttonPauseOpenY).setEaseType(EaseType.BackOut));
			}
		}
		
		private void HidePauseButton(bool instant = false)
		{
			// Snaps instead of tweening when asked to, or when pause is disabled.
			if (instant || !Core.pauseEnabled)
			{
				_buttonPause.y = _buttonPauseCloseY;
			}
			else
			{
				Go.to(_buttonPause, 0.5f, new TweenConfig().floatProp("y", _buttonPauseCloseY).setEaseType(EaseType.BackOut));
			}
		}

		private void BannerDisplayed(float bannerHeight)
		{
			// Banner callback: premium users have the banner hidden straight away.
			if (VoodooSauce.IsPremium())
			{
				VoodooSauce.HideBanner();
			}
		}

		private void ListenToMessages()
		{
			// Theme switches repaint the scene; second-chance answers become state-machine events,
			// which are handled only in WaitForSecondChance.
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			SecondChance.instance.SecondChanceRequested += delegate { _stateMachine.HandleEvent((int)EventTypes.SecondChanceRequested); };
			SecondChance.instance.SecondChanceDeclined += delegate { _stateMachine.HandleEvent((int)EventTypes.SecondChanceDeclined); };
		}
		
		public void SwitchToPlainBackground()
		{
			// Swaps in an empty top and a fixed bottom element, re-stacks the spacer with the same
			// placement as the constructor, and hides the bar below it.
			_backgroundTop.SetElementByName("Empty");
			_backgroundBottom.SetElementByName("Themes/Neon/Background_Bottom");
			
			_backgroundSpacer.UpdatePositions();
			_backgroundSpacer.y = -Core.playAreaHalfHeight + _backgroundSpacer.height * 0.5f - _backgroundBottom.height + 3.0f;
			
			_bottomBar.isVisible = false;
		}

		private void UpdateColors()
		{
			// Repaints the scene for the active theme and swaps its particle theme effect.
			ThemeInfo themeInfo = ThemeData.instance.GetActiveThemeInfo();

			if (!Core.usePlainBackground) {
				// Scale is reset to 1 before the element swap so that width reads the new
				// element's own size; the scale is then set to 110% of the game width.
				_backgroundTop.scale = 1.0f;
				_backgroundTop.SetElementByName(themeInfo.backgroundTopElement);
				_backgroundTop.scale = Core.gameWidth / _backgroundTop.width * 1.1f;
				
				_backgroundBottom.scale = 1.0f;
				_backgroundBottom.SetElementByName(themeInfo.backgroundBottomElement);
				_backgroundBottom.scale = Core.gameWidth / _backgroundBottom.width * 1.1f;
			}
			
			_backgroundBottom.color = ThemeManager.instance.backgroundBottomColor;
			
			if (!Core.usePlainBackground) {
				_backgroundSpacer.UpdatePositions();
				// Same placement as the constructor, but using the theme's own Y offset instead of
				// 3.
				_backgroundSpacer.y = -Core.playAreaHalfHeight + _backgroundSpacer.height * 0.5f - _backgroundBottom.height + themeInfo.backgroundOffsetY;
			}

			if (!Core.usePlainBackground) {
				_bottomBar.color = ThemeManager.instance.bottomBarColor;
				_bottomBar.y = _backgroundSpacer.y - _backgroundSpacer.height * 0.5f;
				// The bar is shown only if its alpha is above zero.
				_bottomBar.isVisible = _bottomBar.alpha > 0.0f;
			}

			// The previous effect is cleaned up before another starts; effects are cached, so the
			// same object may be started again later.
			if (_currentThemeEffect != null)
			{
				_currentThemeEffect.CleanUp();
				_currentThemeEffect = null;
			}

			if (_themeEffects.ContainsKey(themeInfo.themeId))
			{
				_currentThemeEffect = _themeEffects[themeInfo.themeId];
			}
			else
			{
				// Theme effects are found by class name, namespace plus ThemeEffect plus the theme
				// id (for example JalneRen.ThemeEffectMoon). Each is made once per theme and
				// cached, and a theme without such a class gets a base ThemeEffect.
				Assembly assembly = Assembly.GetExecutingAssembly();
				ThemeEffect themeEffect = assembly.CreateInstance("JalneRen.ThemeEffect" + themeInfo.themeId) as ThemeEffect;
				
				if (themeEffect != null)
				{
					themeEffect.Init(_particleSystem);
					_themeEffects[themeInfo.themeId] = themeEffect;
					_currentThemeEffect = themeEffect;
				}
				else
				{
					ThemeEffect defaultEffect = new ThemeEffect();
					defaultEffect.Init(_particleSystem);
					_themeEffects[themeInfo.themeId] = defaultEffect;
					_currentThemeEffect = defaultEffect;
				}
			}

			if (_currentThemeEffect != null)
			{
				_currentThemeEffect.Start();
			}

			_buttonPause.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
			_buttonPauseBadge.color = ThemeManager.instance.menuButtonBadgeColor;
		}
		
		private void ScaleGame()
		{
			// Get cell size.
			FAtlasElement cell = Futile.atlasManager.GetElementWithName("Cell");
			// The Cell sprite size sets the grid unit; the play area is cellsWide by cellsHigh
			// cells.
			Core.cellWidth = cell.sourceRect.width;
			Core.cellHeight = cell.sourceRect.height;

			float neededWidth = Core.cellWidth * Core.cellsWide;
			
			// The scale comes from width alone. For example, 10 cells of 64 units on a 1280-pixel
			// screen need 640 units, so gameScale is 2. Game height then follows from the screen's
			// aspect ratio.
			float reqScaleW = Futile.screen.width / neededWidth;
			
			Core.gameScale = reqScaleW;
			Core.gameScaleInv = 1.0f / Core.gameScale;
			
			Core.gameWidth = Futile.screen.width * Core.gameScaleInv;
			Core.gameHeight = Futile.screen.height * Core.gameScaleInv;
			Core.gameHalfWidth = Core.gameWidth * 0.5f;
			Core.gameHalfHeight = Core.gameHeight * 0.5f;
			Core.playAreaWidth = Core.cellWidth * Core.cellsWide;
			Core.playAreaHeight = Core.cellHeight * Core.cellsHigh;
			Core.playAreaHalfWidth = Core.playAreaWidth * 0.5f;
			Core.playAreaHalfHeight = Core.playAreaHeight * 0.5f;
			// Floor of the play area in this container's space.
			Core.baseY = -Core.playAreaHalfHeight;
			
			_gameStage.scale = Core.gameScale;
			_gameStageFixed.scale = Core.gameScale;
			_guiStage.scale = Core.gameScale;
			_gameGuiStage.scale = Core.gameScale;
			BallBlastMain.stageBackground.scale = Core.gameScale;
			
			// Playing position: the play-area floor sits 120 screen pixels plus the bottom safe
			// area above the screen's bottom, converted to game units by gameScaleInv.
			y = -Core.gameHalfHeight + Core.playAreaHalfHeight + (120 + Core.safeAreaBottom) * Core.gameScaleInv;
			
			// Room from the floor up to the top of the screen; a play area taller than that makes
			// verticalScale drop below 1, and the value is capped at 1.
			float availableHeight = Core.gameHalfHeight - Core.baseY - y;
			Core.verticalScale = availableHeight / Core.playAreaHeight;
			Core.verticalScale = Mathf.Min(Core.verticalScale, 1.0f);

			_playingY = y;
			// The idle position raises the floor above the menu tabs plus 20 pixels; the container
			// starts there.
			_idleY = -Core.gameHalfHeight + Core.playAreaHalfHeight + (Menu.instance.tabHeight * Core.guiScale + 20) * Core.gameScaleInv;
			y = _idleY;
		}
		
		private void InitStateMachine()
		{
			// Each handler pairs an event with the state it applies in. Flow: Idle, then Payout on
			// Continue, then Playing on Touch; Playing goes to WaitForSecondChance or FadingOut on
			// CannonDestroyed; FadingOut goes to FadingIn on Continue or Touch; FadingIn goes to
			// FirstTouch or Idle on Continue; Playing and Paused switch on Pause and Continue.
			_stateMachine = new StateMachine((int)GameStates.MAX, (int)EventTypes.MAX);
			_stateMachine.state = (int)GameStates.Idle;
			
			_stateMachine.AddEventHandler((int)EventTypes.Continue, (int)GameStates.Idle, StartPayout);
			_stateMachine.AddEventHandler((int)EventTypes.Touch, (int)GameStates.Payout, StartPlaying);
			_stateMachine.AddEventHandler((int)EventTypes.CannonDestroyed, (int)GameStates.Playing, HandleCannonDestroyed);
			_stateMachine.AddEventHandler((int)EventTypes.Continue, (int)GameStates.FadingOut, StartFadingIn);
			_stateMachine.AddEventHandler((int)EventTypes.Touch, (int)GameStates.FadingOut, StartFadingIn);
			_stateMachine.AddEventHandler((int)EventTypes.Continue, (int)GameStates.FadingIn, FinishFadingIn);
			_stateMachine.AddEventHandler((int)EventTypes.SecondChanceRequested, (int)GameStates.WaitForSecondChance, HandleSecondChanceRequested);
			_stateMachine.AddEventHandler((int)EventTypes.SecondChanceDeclined, (int)GameStates.WaitForSecondChance, HandleSecondChanceDeclined);
			_stateMachine.AddEventHandler((int)EventTypes.SecondChanceFailed, (int)GameStates.WaitForSecondChance, HandleSecondChanceFailed);
			_stateMachine.AddEventHandler((int)EventTypes.SecondChanceSuccessfull, (int)GameStates.WaitForSecondChance, HandleSecondChanceSuccessful);
			_stateMachine.AddEventHandler((int)EventTypes.Touch, (int)GameStates.FirstTouch, HandleFirstTouch);
			_stateMachine.AddEventHandler((int)EventTypes.Pause, (int)GameStates.Playing, PauseGame);
			_stateMachine.AddEventHandler((int)EventTypes.Continue, (int)GameStates.Paused, ResumeGame);
		}

		private void SetState(int newState)
		{
			// Every transition made through here zeroes _progress and _bossPopTimer, so each state
			// times itself from 0; code that assigns _stateMachine.state directly skips this
			// reset.
			_progress = 0.0f;
			_bossPopTimer = 0.0f;
			_stateMachine.state = newState;
		}

		public void CreateHeartsBurst()
		{
			// Hearts.
			for (int i = 0; i < 12; i++)
			{
				// Twelve hearts fly to random GUI positions in 0.15 to 0.35 s, hold for 0.4 to 0.7
				// s, then shrink to zero and are removed by the tween.
				FSprite heart = new FSprite("Heart");
				heart.scale = 2.0f;
				heart.color = Color.red;
				heart.rotation = NMRandom.Range(-40, 40);

				float time = NMRandom.Range(0.15f, 0.35f);
				Go.to(heart, time, new TweenConfig().floatProp("x", NMRandom.Range(-Core.guiHalfWidth, Core.guiHalfWidth)).setEaseType(EaseType.CubicOut));
				Go.to(heart, time, new TweenConfig().floatProp("y", NMRandom.Range(-Core.guiHalfHeight, Core.guiHalfHeight)).setEaseType(EaseType.CubicOut));
				Go.to(heart, 0.25f, new TweenConfig().setDelay(time + NMRandom.Range(0.4f, 0.7f)).floatProp( "scale", 0).setEaseType(EaseType.BackIn).removeWhenComplete());

				BallBlastMain.stageTabs.AddChild(heart);
			}
		}

		public void CreateCoinBurst(long coinsEarned)
		{
			// Coins.
			for (int i = 0; coinsEarned > 0 && i < 75; i++)
			{
				// Each coin takes the largest denomination allowed by what remains, and the loop
				// stops after 75 coins even if value is left. For example, 37 gives three 5s (down
				// to 22), seven 2s (down to 8), then eight 1s, 18 coins in all.
				int coinValue = 1;

				if (coinsEarned >= 3000)
				{
					coinValue = 1000;
				}
				else if (coinsEarned >= 1000)
				{
					coinValue = 250;
				}
				else if (coinsEarned >= 500)
				{
					coinValue = 100;
				}
				else if (coinsEarned >= 250)
				{
					coinValue = 50;
				}
				else if (coinsEarned >= 100)
				{
					coinValue = 10;
				}
				else if (coinsEarned >= 25)
				{
					coinValue = 5;
				}
				else if (coinsEarned >= 10)
				{
					coinValue = 2;
				}

				coinsEarned -= coinValue;				
				
				// These coins are built directly, not taken from _coins, and their shrink tween
				// removes them.
				Coin coin = new Coin(0.25f);
				coin.scale = 3.0f;
				coin.rotation = NMRandom.Range(-40, 40);
				
				float time = NMRandom.Range(0.15f, 0.35f);
				coin.Reset(0, 0, coinValue);
				
				Go.to(coin, time, new TweenConfig().floatProp("x", NMRandom.Range(-Core.guiHalfWidth, Core.guiHalfWidth)).setEaseType(EaseType.CubicOut));
				Go.to(coin, time, new TweenConfig().floatProp("y", NMRandom.Range(-Core.guiHalfHeight, Core.guiHalfHeight)).setEaseType(EaseType.CubicOut));
				Go.to(coin, 0.25f, new TweenConfig().setDelay(time + NMRandom.Range(0.4f, 0.7f)).floatProp("scale", 0).setEaseType(EaseType.BackIn).removeWhenComplete());
				
				BallBlastMain.stageTabs.AddChild(coin);
			}
		}

		public void DoOfflinePayoutCheck()
		{
			// Bails out while any dialog opened by this class is still showing.
			if (_dialog != null)
			{
				return;
			}

			double minutes = OfflineManager.instance.GetMinutesSinceLastPayout();

			if (OfflineManager.instance.payoutNeeded && minutes >= 5)
			{
				if (minutes > Stats.instance.maxOfflinePayoutMinutes)
				{
					minutes = Stats.instance.maxOfflinePayoutMinutes;
				}
				
				// Coins = minutes × offlineSpeed × coins per hour / 60, with minutes first capped
				// at maxOfflinePayoutMinutes. For example, 120 minutes at speed 1 and 600 per hour
				// gives 1200.
				long coinsEarned = (long)(minutes * Core.offlineSpeed * (Stats.instance.baseCoinsPerHour / 60.0f));

				// Hide offline payout first time players.
				if (coinsEarned < 10 || Stats.instance.bulletFrequencyUpgradesBought < 1)
				{
					// Small amounts, or players with no fire-rate upgrade yet, are credited and
					// saved without a dialog.
					Stats.instance.coinsBalance += coinsEarned;
					Stats.instance.Save();
				}
				else
				{
					// Otherwise a dialog shows the amount; HandleDialogClosed clears _dialog when
					// it closes.
					_dialog = new DialogOfflinePayout(coinsEarned);
					BallBlastMain.stageTabs.AddChild(_dialog);
					_dialog.Show(DialogAnimations.SlideDown);
					_dialog.DialogClosed += HandleDialogClosed;
				}

				// PayoutDone runs in both branches, including when fewer than 5 minutes have
				// passed.
				OfflineManager.instance.PayoutDone();
				Menu.instance.UpdateLabels();
			}
			else
			{
				OfflineManager.instance.PayoutDone();
			}
		}
		
		// Handle Event and State Changes.

		private void StartPayout()
		{
			// Idle's Continue: check offline earnings, then wait in Payout for a touch.
			DoOfflinePayoutCheck();
			SetState((int)GameStates.Payout);
		}

		private void StartPlaying()
		{
			// Payout's Touch: closes the menu, shows the game HUD, slides this container down to
			// _playingY over 0.5 s and enters Playing.
			Menu.instance.Close(false);
			ShowPauseButton();
			ScoreBoard.instance.ShowGame();
			// The coin bar stops following the balance during play; the fade-in back to the menu
			// turns this on again.
			CoinBar.instance.autoUpdateBalance = false;

			if (Stats.instance.scoreRecord > 0)
			{
				CoinBar.instance.ShowCoin(1.0f, 0.0f);
				
				if (Core.extraLivesEnabled)
				{
					HeartBar.instance.ShowHearts(1.0f, 0.0f);
				}
			}
			
			VoodooSauce.OnGameStarted();
			_showingInterstitial = false;
			
			Go.to(this, 0.5f, new TweenConfig().floatProp("y", _playingY).setEaseType(EaseType.BackInOut));

			// Special bullets are used only with the Moon theme and the Space or Spaceship cannon;
			// FinishFadingIn repeats this check for the next level.
			Core.useSpecialBullets = Settings.instance.activeTheme == "Moon" && (Settings.instance.activeCannon == "Space" || Settings.instance.activeCannon == "Spaceship");

			SetState((int)GameStates.Playing);
		}

		private void HandleCannonDestroyed()
		{
			// CannonDestroyed also marks a finished level: Update sends it when a Levels game is
			// won and no balls remain, and this branch then ends the game as a win.
			if (Core.gameMode == GameModes.Levels && _levelResult == LevelResult.Won)
			{
				GameOver();

				// Check for unlocked themes.
				ThemeInfo themeInfo = ThemeData.instance.FindFirstUnlockedButUnAnimatedTheme();

				if (themeInfo != null)
				{
					OpenThemeUnlockDialog(themeInfo);
				}
			}
			else
			{
				// On a real hit, balls freeze for 2 s, the screen shakes for 0.75 s, and the
				// device vibrates if that setting is on.
				_ballsPauseTime = 2.0f;
				Shake(0.75f, 6.0f);

				if (Settings.instance.vibrationOn)
				{
					Handheld.Vibrate();
				}

				// A second chance is offered at most once per run, tracked by
				// Core.secondChanceUsed; the state is set directly here, so _progress is zeroed by
				// hand.
				if (!Core.secondChanceUsed && SecondChance.instance.SecondChanceAvailable())
				{
					SecondChance.instance.Show();
					_stateMachine.state = (int)GameStates.WaitForSecondChance;
					_progress = 0.0f;
				}
				else
				{
					GameOver();
				}
			}
		}

		private void StartFadingIn()
		{
			// Ignored until FadingOut has run for 1 s of _progress. Then it hides pause, lays a
			// transparent black cover on the GUI and enters FadingIn, where Update raises the
			// cover's alpha.
			if (_progress >= 1.0f)
			{
				HidePauseButton(false);

				if (_cover == null)
				{
					_cover = new FSprite("Blank");
					_cover.width = Futile.screen.width * 1.5f;
					_cover.height = Futile.screen.height * 1.5f;
				}
				
				_cover.color = Color.black;
				_cover.alpha = 0.0f;
				
				BallBlastMain.stageGui.AddChild(_cover);
				
				SetState((int)GameStates.FadingIn);
			}
		}

		private void FinishFadingIn()
		{
			// FadingIn's Continue is sent once _progress reaches 1 with the menu open or a level
			// pending; this removes the cover and picks the next state.
			_cover.RemoveFromContainer();

			// After a level was complete and the player decides to continue - go to next level.
			if (Core.gameMode == GameModes.Levels && _goToNextLevel)
			{
				Debug.Log("state: GameStates.Playing");

				// The next level starts in FirstTouch and waits for a tap; the new game was
				// already set up at the fade-in midpoint.
				_goToNextLevel = false;
				Menu.instance.CloseTabs(false);

				Core.useSpecialBullets = Settings.instance.activeTheme == "Moon" && (Settings.instance.activeCannon == "Space" || Settings.instance.activeCannon == "Spaceship");
				SetState((int)GameStates.FirstTouch);
			}
			else
			{
				// Back to the menu: the second chance is available again, and a pending theme
				// unlock takes priority over the rating prompt. Idle then sends Continue on the
				// next Update.
				Core.secondChanceUsed = false;

				// Check for unlocked themes.
				ThemeInfo themeInfo = ThemeData.instance.FindFirstUnlockedButUnAnimatedTheme();

				if (themeInfo != null)
				{
					OpenThemeUnlockDialog(themeInfo);
				}
				else
				{
					VoodooSauce.TryToShowAppRater();
				}

				Debug.Log("state: GameStates.Payout");
				
				SetState((int)GameStates.Idle);
			}
		}

		private void HandleSecondChanceRequested()
		{
			// Acts on the player's choice from the second-chance screen.
			switch (SecondChance.instance.secondChanceResult)
			{
			case SecondChanceResult.Watch_Ad:
				// For Watch_Ad, skipNextSessionReset stays true while the ad plays and
				// RewardedVideoComplete clears it; the second callback ends the game. If no ad is
				// ready, the game ends.
				if (VoodooSauce.IsRewardedVideoAvailable())
				{
					Stats.instance.skipNextSessionReset = true;
					AdsManagerInfo.Instance.PlayAdsVideo(RewardedVideoComplete, GameOver);
				}
				else
				{
					GameOver();
				}

				break;
			case SecondChanceResult.Extra_Life:
				// The state is still WaitForSecondChance, so this event goes straight to
				// HandleSecondChanceSuccessful.
				_stateMachine.HandleEvent((int)EventTypes.SecondChanceSuccessfull);
				break;
			default:
				GameOver();
				break;
			}
		}

		private void HandleSecondChanceDeclined()
		{
			GameOver();
		}

		private void RewardedVideoComplete()
		{
			// When the ad finishes, the Successful event reaches HandleSecondChanceSuccessful if
			// the state is still WaitForSecondChance.
			Stats.instance.skipNextSessionReset = false;
			_stateMachine.HandleEvent((int)EventTypes.SecondChanceSuccessfull);
		}

		private void HandleSecondChanceFailed()
		{
			GameOver();
		}
		
		private void HandleSecondChanceSuccessful()
		{
			// Marks the run's second chance as spent before reviving.
			Core.secondChanceUsed = true;
			GiveSecondChance();
		}

		private void HandleFirstTouch()
		{
			// If the tutorial is showing, it slides off to the right and the reference is dropped;
			// the tween removes it.
			if (_tutorial != null)
			{
				_tutorial.Destroy();
				Go.to(_tutorial, 0.5f, new TweenConfig().floatProp("x", Core.guiHalfWidth + _tutorial.width).setEaseType(EaseType.BackOut).removeWhenComplete());
				_tutorial = null;
			}

			ShowPauseButton();

			SetState((int)GameStates.Playing);
		}
		
		private void PauseGame()
		{
			// Playing's Pause: fades the shared cover to half alpha and shows the paused labels; a
			// touch then sends Continue from HandleSingleTouchBegan.
			if (_cover == null)
			{
				_cover = new FSprite("Blank");
				_cover.width = Futile.screen.width * 1.5f;
				_cover.height = Futile.screen.height * 1.5f;
			}
			
			_cover.color = Color.black;
			_cover.alpha = 0.0f;
			
			Go.to(_cover, 0.5f, new TweenConfig().floatProp("alpha", 0.5f));
			
			BallBlastMain.stageGui.AddChild(_cover);
			
			// Labels are built once. shouldDestroyOnRemoveFromStage is false so they stay usable
			// after ResumeGame's tween removes the spacer, and their text and colour are refreshed
			// on every pause.
			if (_pauseSpacer == null)
			{
				_pauseSpacer = new FSpacer(FSpacerType.Vertical, false);
				_pauseSpacer.spacing = Defines.GUI_SPACING * 2;
				
				_labelPaused = new NMLabel(Assets.font, TextManager.GetInstance().GetText("PAUSED"), Defines.textFontSize);
				_labelPaused.shouldDestroyOnRemoveFromStage = false;
				_pauseSpacer.AddChild(_labelPaused);
				
				_labelTapToContinue = new NMLabel(Assets.font, TextManager.GetInstance().GetText("TAP_TO_CONTINUE"), Defines.textFontSizeTiny);
				_labelTapToContinue.shouldDestroyOnRemoveFromStage = false;
				_pauseSpacer.AddChild(_labelTapToContinue);
			}
			
			// Localization.
			_labelPaused.text = TextManager.GetInstance().GetText("PAUSED");
			_labelPaused.color = ThemeManager.instance.textColor;
			
			_labelTapToContinue.text = TextManager.GetInstance().GetText("TAP_TO_CONTINUE");
			_labelTapToContinue.color = ThemeManager.instance.textColor;
			
			_pauseSpacer.UpdatePositions();
			_pauseSpacer.alpha = 1.0f;
			BallBlastMain.stageGui.AddChild(_pauseSpacer);
			
			// The labels start invisible and fade in after 0.25 s while the cover darkens.
			_labelPaused.alpha = 0;
			Go.to(_labelPaused, 0.3f, new TweenConfig().setDelay(0.25f).floatProp("alpha", 1));

			_labelTapToContinue.alpha = 0;
			Go.to(_labelTapToContinue, 0.3f, new TweenConfig().setDelay(0.25f).floatProp("alpha", 1));
			
			AdsManagerInfo.Instance.AddInsertScreenAds(delegate {});
			
			Debug.Log("state: GameStates.Paused");
			SetState((int)GameStates.Paused);
		}
		
		private void ResumeGame()
		{
			Debug.Log("state: GameStates.Playing");
			
			// Fades out and detaches the cover and the spacer. Core.slowmo is set to 0, and Update
			// eases it back toward 1, so play starts again slowly.
			Go.to(_cover, 0.5f, new TweenConfig().floatProp("alpha", 0).removeWhenComplete());
			Go.to(_pauseSpacer, 0.5f, new TweenConfig().floatProp("alpha", 0).removeWhenComplete());
			Go.to(_labelPaused, 0.5f, new TweenConfig().floatProp("alpha", 0));
			Go.to(_labelTapToContinue, 0.5f, new TweenConfig().floatProp("alpha", 0));
			
			Core.slowmo = 0.0f;
			
			SetState((int)GameStates.Playing);
		}

		// Theme system stuff.

		private void OpenThemeUnlockDialog(ThemeInfo themeInfo)
		{
			// Marks the theme's unlock animation as done and saves before the dialog shows, so
			// FindFirstUnlockedButUnAnimatedTheme moves on to the next theme.
			AdsManagerInfo.Instance.AddInsertScreenAds(delegate {});
			themeInfo.unlockAnimationDone = true;
			ThemeData.instance.Save();
			
			_dialog = new DialogTheme(themeInfo, DialogThemeModes.Unlock);
			_dialog.Show(DialogAnimations.GrowShrink);
			BallBlastMain.stageTabs.AddChild(_dialog);
			_dialog.DialogClosed += HandleDialogClosed;
				
			// Skip random theme after a unlocking dialog - else new theme is applied before new unlocked dialog is shown.
			_skipNextThemeRandomize = true;
		}

		private void HandleDialogClosed(Dialog dialog)
		{
			// Unsubscribes through _dialog, the dialog this class opened last, then clears it so
			// DoOfflinePayoutCheck can run again. After a theme dialog the next pending unlock
			// opens, which chains one dialog per theme.
			_dialog.DialogClosed -= HandleDialogClosed;
			_dialog.RemoveFromContainer();
			_dialog = null;
			Menu.instance.UpdateLabels();
			Menu.instance.UpdateProgress();

			if (dialog.dialogId.Equals("DialogTheme"))
			{
				// Check for unlocked themes.
				ThemeInfo themeInfo = ThemeData.instance.FindFirstUnlockedButUnAnimatedTheme();
				
				if (themeInfo != null)
				{
					OpenThemeUnlockDialog(themeInfo);
				}
			}
		}

		private void GiveSecondChance()
		{
			// Revives the same run: clears gameOver, makes the cannon invincible, which
			// CheckBallAndCannonCollisions honours, and sets Playing directly, so _progress keeps
			// its value.
			_cannon.gameOver = false;
			_cannon.MakeInvincible();
			_stateMachine.state = (int)GameStates.Playing;
			ShowPauseButton();
		}

		private void GameOver()
		{
			// Records the run: scoreLast moves into scorePrevious and scoreGame into scoreLast,
			// records are updated and saved, theme use is counted and unlocks are checked, and
			// then the state becomes FadingOut.
			AdsManagerInfo.Instance.AddInsertScreenAds(delegate {});
			Stats.instance.gamesPlayed += 1;
			Stats.instance.scorePrevious = Stats.instance.scoreLast;
			Stats.instance.scoreLast = Stats.instance.scoreGame;
			Stats.instance.UpdateRecords();
			Stats.instance.Save();
			ThemeData.instance.IncCurrentThemeUse();
			ThemeData.instance.UpdateUsedThemes();
			ThemeData.instance.CheckForThemesToUnlock();
			
			CoinBar.instance.ShowCoin(10000, 1);

			ScoreBoard.instance.ShowGameOver();
			HidePauseButton(false);

			// A won level lifts the container back to _idleY and opens the menu tabs, with the
			// scoreboard confetti unless positiveDeath is on; positiveDeath adds full-screen
			// confetti whatever the result.
			if (Core.gameMode == GameModes.Levels && _levelResult == LevelResult.Won)
			{
				Go.to(this, 0.5f, new TweenConfig().setDelay(0.25f).floatProp("y", _idleY).setEaseType(EaseType.BackInOut));
				Menu.instance.OpenTabs();

				if (!Core.positiveDeath)
				{
					Futile.instance.StartDelayedCallback(AddConfettiOld, 0.5f);
				}
			}

			// Confetti?
			if (Core.positiveDeath)
			{
				Futile.instance.StartDelayedCallback(AddConfetti , 0.5f);
			}
			
			SetState((int)GameStates.FadingOut);
		}
		
		public void Init(FStage stage)
		{
			// Adds the object held in _instance, so it expects to be called on the object obtained
			// through instance; it then hooks the per-frame callbacks and single-touch input.
			stage.AddChild(_instance);
			ListenForUpdate(Update);
			ListenForPreUpdate(PreUpdate);
			Futile.touchManager.AddSingleTouchTarget(this);
		}

		private void ResetPosition()
		{
			// Clears the camera offset, its target and its velocity, puts the game stage at the
			// origin and stops any shake.
			Core.offset = Vector2.zero;
			Core.offsetDest = Vector2.zero;
			Core.offsetVelocity = Vector2.zero;
			_gameStage.x = 0.0f;
			_gameStage.y = 0.0f;

			_shaking = false;
			_shakeTime = 0.0f;
			_shakeAmount = 4.0f;
		}

		/// <summary>
		/// Returns every active pooled object and drops all bosses. Each loop takes index 0 until
		/// the list is empty, so it ends only because PutObject or Remove shrinks that list.
		/// </summary>
		public void CleanUp()
		{
			// Move floaters back into pool.
			while (_floaters.objects.Count > 0)
			{
				Floater floater = _floaters.objects[0];
				floater.RemoveFromContainer();
				_floaters.PutObject(floater);
			}

			// Move balls back into pool.
			while (_balls.objects.Count > 0)
			{
				Ball ball = _balls.objects[0];
				ball.RemoveFromContainer();
				_balls.PutObject(ball);
			}

			while (_bosses.Count > 0)
			{
				Boss boss = _bosses[0];
				boss.RemoveFromContainer();
				_bosses.Remove(boss);
			}
			
			// Move bullets back into pool.
			while (_bulletPool.objects.Count > 0)
			{
				Bullet bullet = _bulletPool.objects[0];
				bullet.RemoveFromContainer();
				_bulletPool.PutObject(bullet);
			}

			// Move coins back into pool.
			while (_coins.objects.Count > 0)
			{
				Coin coin = _coins.objects[0];
				coin.RemoveFromContainer();
				_coins.PutObject(coin);
			}

			// The power-up container is kept for reuse and only detached.
			if (_powerUpContainer != null && _powerUpContainer.stage != null)
			{
				_powerUpContainer.RemoveFromContainer();
			}
		}

		// Player.

		private void InitPlayer()
		{
			_cannon = new Cannon();
			_playerLayer.AddChild(_cannon);
		}

		public void UpdateCannon()
		{
			// Rebuilds the cannon from the active cannon's data; RandomizeCannon also calls this
			// after changing the setting.
			string cannonId = CannonData.instance.GetActiveCannonId();
			CannonInfo cannonInfo = CannonData.instance.GetCannonInfo(cannonId);
			_cannon.Reset(cannonInfo);
		}

		public void StartNewGame()
		{
			// Resets the run: pools are emptied, the camera is reset, the cannon is created once
			// and refreshed, counters and timers are zeroed, and freeze and split end; then the
			// mode-specific fire stats, stat resets and spawn bags are set.
			CleanUp();
			ResetPosition();

			if (_cannon == null)
			{
				InitPlayer();
			}

			UpdateCannon();

			_spawnTimer = 0.0f;
			_minNrOfBalls = 1.0f;
			_maxNrOfBalls = 2.0f;
			_ballsPauseTime = 0.0f;
			_nrOfSpawnedBalls = 0;
			_nrOfSpawnedSmallBallsTotal = 0;
			_nrOfSpawnedBullets = 0;
			_touchedTime = 0;
			_totalBulletPowerCreated = 0;
			_totalBulletPowerNeeded = 0;
			_totalCoinsNeeded = 0;
			_totalCoinsCreated = 0;
			_coinMultiplier = 1.0f;
			_coinMultiplierTimer = Stats.instance.coinMultiplierTime;
			_levelResult = LevelResult.Unknown;
			_playTimeInLevel = 0.0f;
			Core.slowmo = 1.0f;
			_slowmoDest = 1.0f;
			Core.frozen = false;
			Core.frozenTimer = 0.0f;
			Core.split = false;
			Core.splitTimer = 0.0f;
			_pauseRequested = false;
			
			_cannon.StopShield();
			HideBorder();
			
			_bulletsSubLayer.isVisible = true;

			_shuffleBagBallValueMultipliers.Clear();
			_shuffleBagBallSizes.Clear();

			// Normal and Easy reset the whole game's stats and the second chance. Levels resets
			// only per-level stats and leaves secondChanceUsed alone, so one second chance covers
			// a run of levels.
			switch (Core.gameMode)
			{
			case GameModes.Normal:
				Core.UpdateFireStatsNormal();
				Core.secondChanceUsed = false;
				Stats.instance.ResetForNewGame();
				// Value multipliers of 0.03 to 0.12 are added 10, 4, 2 and 1 times, so low values
				// come up most; sizes 1 to 4 are added 2, 4, 4 and 2 times.
				_shuffleBagBallValueMultipliers.Add(0.03f, 10);
				_shuffleBagBallValueMultipliers.Add(0.06f, 4);
				_shuffleBagBallValueMultipliers.Add(0.09f, 2);
				_shuffleBagBallValueMultipliers.Add(0.12f, 1);
				_shuffleBagBallSizes.Add(1, 2);
				_shuffleBagBallSizes.Add(2, 4);
				_shuffleBagBallSizes.Add(3, 4);
				_shuffleBagBallSizes.Add(4, 2);
				break;
			case GameModes.Easy:
				Core.UpdateFireStatsEasy();
				Core.secondChanceUsed = false;
				Stats.instance.ResetForNewGame();
				// Easy uses the same pattern with each multiplier 0.01 lower.
				_shuffleBagBallValueMultipliers.Add(0.02f, 10);
				_shuffleBagBallValueMultipliers.Add(0.05f, 4);
				_shuffleBagBallValueMultipliers.Add(0.08f, 2);
				_shuffleBagBallValueMultipliers.Add(0.11f, 1);
				_shuffleBagBallSizes.Add(1, 2);
				_shuffleBagBallSizes.Add(2, 4);
				_shuffleBagBallSizes.Add(3, 4);
				_shuffleBagBallSizes.Add(4, 2);
				break;
			case GameModes.Levels:
				Core.UpdateFireStatsLevels();
				Stats.instance.ResetForNewLevel();
				// The ball ceiling starts higher on later levels: 2 + level × 0.01, capped at 5,
				// so level 150 gives 3.5.
				_maxNrOfBalls = 2.0f + Stats.instance.currentLevel * 0.01f;
				_maxNrOfBalls = Mathf.Min(_maxNrOfBalls, 5.0f);
				_shuffleBagBallValueMultipliers.Add(0.02f, 10);
				_shuffleBagBallValueMultipliers.Add(0.05f, 4);
				_shuffleBagBallValueMultipliers.Add(0.08f, 2);
				_shuffleBagBallValueMultipliers.Add(0.11f, 1);
				_shuffleBagBallSizes.Add(1, 2);
				_shuffleBagBallSizes.Add(2, 4);
				_shuffleBagBallSizes.Add(3, 4);
				_shuffleBagBallSizes.Add(4, 2);
				// Quota of smallest-ball pops needed to win the level.
				Stats.instance.ballsNeededInCurrentLevel = CalcBallsNeededForLevel(Stats.instance.currentLevel);
				break;
			}

			if (Stats.instance.IsBossLevel())
			{
				// Boss health is (scoreLevel + level × 5) × 10 × firePowerAtStartOfLevel. For
				// example, scoreLevel 200 at level 10 gives 250 × 10 = 2500, or 3000 at fire power
				// 1.2. Hits so far start at 0.
				long boostedScore = Stats.instance.scoreLevel + Stats.instance.currentLevel * 5;
				int bossPower = (int)(boostedScore * 10);
				bossPower = (int)(bossPower * Core.firePowerAtStartOfLevel);
				Stats.instance.bossPowerHitsInCurrentLevel = 0;
				Stats.instance.bossPowerInCurrentLevel = bossPower;
			}
		}

		private int CalcBallsNeededForLevel(int levelNr)
		{
			// Starts at 20 and adds a shrinking growth once for each level after the first; each
			// band lowers growth by its own step down to its own floor. Level 1 gives 20, level 2
			// gives 22, level 3 gives 23 (23.9 truncated) and level 4 gives 25 (25.7 truncated).
			float ballsPerLevel = 20.0f;
			float growth = 2.0f;

			for (int i = 0; i < levelNr - 1; i++)
			{
				ballsPerLevel += growth;
				
				if (ballsPerLevel < 25.0f)
				{
					growth -= 0.1f;
					growth = Mathf.Max(growth, 1.0f);
				}
				else if (ballsPerLevel < 50.0f)
				{
					growth -= 0.1f;
					growth = Mathf.Max(growth, 0.25f);
				}
				else if (ballsPerLevel < 75.0f)
				{
					growth -= 0.025f;
					growth = Mathf.Max(growth, 0.1f);
				}
				else if (ballsPerLevel < 100.0f)
				{
					growth -= 0.0125f;
					growth = Mathf.Max(growth, 0.05f);
				}
				else
				{
					growth -= 0.00625f;
					growth = Mathf.Max(growth, 0.025f);
				}
			}

			return (int)ballsPerLevel;
		}

		public void AddFloater(float x, float y, string text, float baseScale)
		{
			// Takes a pooled floater, places it and updates it with zero time so it is laid out
			// before it draws; UpdateEffects returns it to the pool when it reaches Done.
			Floater floater = _floaters.GetObject();
			floater.Reset(0.5f, baseScale);
			floater.x = x;
			floater.y = y;
			floater.text = text;
			floater.Update(0);
			_floaterLayer.AddChild(floater);
		}
		
		public void AddFloater(float x, float y, int value, float baseScale)
		{
			// The integer overload shows the value with a dollar sign.
			AddFloater(x, y, "$" + value, baseScale);
		}
		
		public void Shake(float shakeTime, float shakeAmount)
		{
			// Replaces any shake in progress rather than adding to it; PreUpdate decays the amount
			// toward 0.
			_shaking = true;
			_shakeTime = shakeTime;
			_shakeAmount = shakeAmount;
		}

		public void PreUpdate()
		{
			// While _shakeTime lasts, a random offset up to ±_shakeAmount is picked each frame,
			// and the amount eases toward 0 at rate 7 × time in any case. The game stage gets
			// Core.offset plus the shake, while the other stages get only the shake. topY and
			// bottomY give the visible vertical range in game units.
			float shakeX = 0;
			float shakeY = 0;

			if (_shaking)
			{
				if (_shakeTime > 0.0f)
				{
					_shakeTime -= Core.time;
					
					shakeX = NMRandom.Range(-_shakeAmount, _shakeAmount);
					shakeY = NMRandom.Range(-_shakeAmount, _shakeAmount);
				}
				else
				{
					_shaking = false;
				}
			}
			
			_shakeAmount = NMMath.Merge(_shakeAmount, 0.0f, 7.0f * Core.time);
			
			_gameStage.x = Core.offset.x + shakeX;
			_gameStage.y = Core.offset.y + shakeY;

			_gameStageFixed.x = shakeX;
			_gameStageFixed.y = shakeY;

			_guiStage.x = shakeX;
			_guiStage.y = shakeY;
			
			BallBlastMain.stageBackground.x = shakeX;
			BallBlastMain.stageBackground.y = shakeY;

			Core.topY = -Core.offset.y * Core.gameScaleInv + Core.gameHalfHeight;
			Core.bottomY = -Core.offset.y * Core.gameScaleInv - Core.gameHalfHeight;
		}

		public void AddPowerUp()
		{
			// Reuses a single container; its bullet count is half of bulletsPerSecond but at least
			// 5, so 14 gives 7 and 6 gives 5.
			if (_powerUpContainer == null)
			{
				_powerUpContainer = new PowerUpContainer();
			}

			var nrOfBullets = Stats.instance.bulletsPerSecond / 2;
			nrOfBullets = Math.Max(5, nrOfBullets);
			_powerUpLayer.AddChild(_powerUpContainer);
			_powerUpContainer.Reset(nrOfBullets);
		}

		public void CheckForNewThemeUnlock()
		{
			ThemeData.instance.CheckForThemesToUnlock();

			// Check for unlocked themes.
			ThemeInfo themeInfo = ThemeData.instance.FindFirstUnlockedButUnAnimatedTheme();
			
			if (themeInfo != null)
			{
				OpenThemeUnlockDialog(themeInfo);
			}
		}

		private void UpdateEffects(float time)
		{
			_particleSystem.Update(Core.time, 0, 0);

			// Pools are walked backward so that returning the current entry does not skip the next
			// one.
			for (int i = _floaters.objects.Count - 1; i >= 0; i--)
			{
				Floater floater = _floaters.objects[i];
				floater.Update(time);

				if (floater.state == FloaterStates.Done)
				{
					floater.RemoveFromContainer();
					_floaters.PutObject(floater);
				}
			}

			for (int i = _bulletPool.objects.Count - 1; i >= 0; i--)
			{
				Bullet bullet = _bulletPool.objects[i];
				bullet.Update();

				if (bullet.obsolete)
				{
					bullet.RemoveFromContainer();
					_bulletPool.PutObject(bullet);
				}
			}

			if (_currentThemeEffect != null)
			{
				_currentThemeEffect.Update();
			}

			if (_powerUpContainer != null && _powerUpContainer.stage != null)
			{
				_powerUpContainer.Update();

				// A finished power-up is detached but kept for reuse.
				if (_powerUpContainer.powerUpState == PowerUpStates.Done)
				{
					_powerUpContainer.RemoveFromContainer();
				}
			}
		}

		public void SpawnCoin(float xPos, float yPos)
		{
			// Adds coinSpeed × _coinMultiplier to the amount owed and pays the unpaid whole part
			// in up to three coins of falling denominations. With more than 2 coin upgrades, a pop
			// pays only 80% of the time, and a missed pop still adds to the amount owed. For
			// example, 37 owed pays 10, 10 and 10, and the 7 left waits for the next pop.
			_totalCoinsNeeded += Core.coinSpeed * _coinMultiplier;
			int coinValue = (int)(_totalCoinsNeeded - _totalCoinsCreated);

			int nrOfCoinUpgrades = Stats.instance.coinUpgradesBought;
			int chance = nrOfCoinUpgrades <= 2 ? 100 : 80;

			if (NMRandom.Int(100) < chance)
			{
				for (int i = 0; coinValue > 0 && i < 3; i++)
				{
					int smallCoinValue = 1;
					
					if (coinValue >= 1000)
					{
						smallCoinValue = 1000;
					}
					else if (coinValue >= 250)
					{
						smallCoinValue = 250;
					}
					else if (coinValue >= 100)
					{
						smallCoinValue = 100;
					}
					else if (coinValue >= 50)
					{
						smallCoinValue = 50;
					}
					else if (coinValue >= 10)
					{
						smallCoinValue = 10;
					}
					else if (coinValue >= 5)
					{
						smallCoinValue = 5;
					}
					else if (coinValue >= 2)
					{
						smallCoinValue = 2;
					}	

					Coin coin = _coins.GetObject();
					_totalCoinsCreated += smallCoinValue;
					coin.Reset(xPos, yPos, smallCoinValue);
					_coinsLayer.AddChild(coin);
					coinValue -= smallCoinValue;
				}
			}
		}
		
		public void SpawnPowerUpCoins(float xPos, float yPos, float multiplier = 1.0f)
		{
			// The value follows the economy: the mean of the four next upgrade prices × a random
			// 15 to 25% × the multiplier, paid in up to 15 coins, with nothing carried over. For
			// example, a mean of 1000 at 20% gives 200, paid as two 100 coins.
			long sum = Stats.instance.CalcCurrentBulletFrequencyPrice()
				+ Stats.instance.CalcCurrentBulletPowerPrice()
					+ Stats.instance.CalcCurrentCoinUpgradePrice()
					+ Stats.instance.CalcCurrentOfflineUpgradePrice();

			long avg = sum / 4; // Div by four, because there's 4 upgrades.
			long coinValue = (long)(avg * NMRandom.Range(0.15f, 0.25f)); // 15% to 25% of the avg price of all upgrades.
			coinValue = (int)(coinValue * multiplier);

			for (int i = 0; coinValue > 0 && i < 15; i++)
			{
				int smallCoinValue = 1;
				
				if (coinValue >= 1000)
				{
					smallCoinValue = 1000;
				}
				else if (coinValue >= 250)
				{
					smallCoinValue = 250;
				}
				else if (coinValue >= 100)
				{
					smallCoinValue = 100;
				}
				else if (coinValue >= 50)
				{
					smallCoinValue = 50;
				}
				else if (coinValue >= 10)
				{
					smallCoinValue = 10;
				}
				else if (coinValue >= 5)
				{
					smallCoinValue = 5;
				}
				else if (coinValue >= 2)
				{
					smallCoinValue = 2;
				}

				Coin coin = _coins.GetObject();
				coin.ResetForPowerUp(xPos, yPos, smallCoinValue);
				_coinsLayer.AddChild(coin);
				coinValue -= smallCoinValue;
			}
		}

		private void AddBall(Ball ball)
		{
			// Puts a ball on the layer for its size; sizes other than 2 to 4 go on layer 1, and
			// bosses are placed the same way.
			switch (ball.size)
			{
			case 2:
				_ballsLayer2.AddChild(ball);
				break;
			case 3:
				_ballsLayer3.AddChild(ball);
				break;
			case 4:
				_ballsLayer4.AddChild(ball);
				break;
			default:
				_ballsLayer1.AddChild(ball);
				break;
			}
		}

		public void SpawnBallEasy()
		{
			// The value floor bulletsInGame is the total number of upgrades, scaled from 10% at
			// the first ball to 100% at the sixth and never below 2; with 20 upgrades it is 2 for
			// ball 0 and 20 by ball 5.
			int bulletsInGame = Stats.instance.bulletFrequencyUpgradesBought + Stats.instance.bulletPowerUpgradesBought;
			
			// Less powerful balls pops in the beginning of the round,
			// and more powerful balls after a few seconds.
			bulletsInGame = (int)(bulletsInGame * NMMath.Lerp(0.1f, 1.0f, _nrOfSpawnedBalls / 5.0f));
			bulletsInGame = Math.Max(2, bulletsInGame);

			// The first ball is size 2; later balls take their size from the bag.
			int ballSize = 2;

			if (_nrOfSpawnedBalls != 0)
			{
				ballSize = _shuffleBagBallSizes.Next();
			}

			int minValue = 1;
			float multiplier = _shuffleBagBallValueMultipliers.Next();
			long score = Stats.instance.scoreGame;

			// Every third ball is polished a bit - dont be more then 4 times stronger then the current highscore.
			if ((_nrOfSpawnedBalls % 3) == 0)
			{
				// Balls 0, 3, 6 and so on use a quarter of the score, at least one more than
				// bulletsInGame; a score of 400 becomes 100.
				score /= 4;
				score = Math.Max(score, bulletsInGame + 1);
				multiplier = Mathf.Min(multiplier, 0.9f);
			}

			// Cap = max(bulletsInGame, score × multiplier) × firePower. A score of 400 × 0.06
			// gives 24, so with a floor of 5 and fire power 1 the value is drawn between 1 and 24.
			int ballValue = (int)(score * multiplier);
			ballValue = Math.Max(bulletsInGame, ballValue);
			ballValue = (int)(ballValue * Core.firePower);
			int value = NMRandom.Range(minValue, ballValue);

			// Limit max value of a ball - dont want one-upgrade players to get a super strong ball.
			for (int i = 0; i < 10; i++)
			{
				// Re-rolls up to 10 times while the value is above Core.maxBallValue; after that
				// the last roll stands.
				if (value > Core.maxBallValue)
				{
					value = NMRandom.Range(minValue, ballValue);
				}
				else
				{
					break;
				}
			}

			// Random size ball at start of level is too easy to be true.
			if (_nrOfSpawnedBalls == 2)
			{
				// The third ball (index 2) gets bulletsInGame added to its value.
				value += bulletsInGame;
			}
			
			Ball ball = _balls.GetObject();
			ball.Reset(ballSize, value);
			AddBall(ball);
			
			_nrOfSpawnedBalls++;
		}

		/// <summary>
		/// Works like SpawnBallEasy, except that the quarter-score rule applies to every ball while
		/// Core.recordMode is set instead of to every third ball.
		/// </summary>
		public void SpawnBallNormal()
		{
			int bulletsInGame = Stats.instance.bulletFrequencyUpgradesBought + Stats.instance.bulletPowerUpgradesBought;
			bulletsInGame = (int)(bulletsInGame * NMMath.Lerp(0.1f, 1.0f, _nrOfSpawnedBalls / 5.0f));
			bulletsInGame = Math.Max(2, bulletsInGame);

			int ballSize = 2;

			if (_nrOfSpawnedBalls != 0)
			{
				ballSize = _shuffleBagBallSizes.Next();
			}

			int minValue = 1;
			float multiplier = _shuffleBagBallValueMultipliers.Next();
			long score = Stats.instance.scoreGame;

			if (Core.recordMode)
			{
				score /= 4;
				score = Math.Max(score, bulletsInGame + 1);
				multiplier = Mathf.Min(multiplier, 0.9f);
			}

			int ballValue = (int)(score * multiplier);
			ballValue = Math.Max(bulletsInGame, ballValue);
			ballValue = (int)(ballValue * Core.firePower);
			int value = NMRandom.Range(minValue, ballValue);

			// Limit max value of a ball - dont want one-upgrade players to get a super strong ball.
			for (int i = 0; i < 10; i++)
			{
				if (value > Core.maxBallValue)
				{
					value = NMRandom.Range(minValue, ballValue);
				}
				else
				{
					break;
				}
			}

			// Random size ball at start of level is too easy to be true.
			if (_nrOfSpawnedBalls == 2)
			{
				value += bulletsInGame;
			}
			
			Ball ball = _balls.GetObject();
			ball.Reset(ballSize, value);
			AddBall(ball);
			
			_nrOfSpawnedBalls++;
		}

		public void SpawnBallLevels()
		{
			// Spawns nothing once the spawned balls cover the level's quota in smallest-ball
			// units.
			if (_nrOfSpawnedSmallBallsTotal >= Stats.instance.ballsNeededInCurrentLevel)
			{
				return;
			}

			int bulletsInGame = Stats.instance.bulletFrequencyUpgradesBought + Stats.instance.bulletPowerUpgradesBought;
			
			// Less powerful balls pops in the beginning of the round,
			// and more powerful balls after a few seconds.
			bulletsInGame = (int)(bulletsInGame * NMMath.Lerp(0.1f, 1.0f, _nrOfSpawnedBalls / 5.0f));
			bulletsInGame = Math.Max(2, bulletsInGame);
			
			int ballSize = 2;
			
			if (_nrOfSpawnedBalls != 0)
			{
				ballSize = _shuffleBagBallSizes.Next();
			}
			
			// Units still to spawn; the empty loop below lowers the size until the ball's
			// contained count fits, and the size never goes below 1.
			int ballsNeededToNextLevel = Stats.instance.ballsNeededInCurrentLevel - _nrOfSpawnedSmallBallsTotal;
			
			// Do not spawn balls that is larger than what is needed to pass the level.
			for (; Core.CalcNrOfContainedBallsForSize(ballSize) > ballsNeededToNextLevel; --ballSize)
			{
			}
			
			ballSize = Mathf.Max(ballSize, 1);
			
			// Old ball values (as clean levels).
			int minValue = Stats.instance.currentLevel;
			float multiplier = _shuffleBagBallValueMultipliers.Next();
			// Values start at the level number; the score adds level × 10 to the level score, and
			// the cap uses fire power from the start of the level.
			long score = Stats.instance.scoreLevel + Stats.instance.currentLevel * 10;
			
			// Every third ball is polished a bit - dont be more then 4 times stronger then the current highscore.
			if ((_nrOfSpawnedBalls % 3) == 0)
			{
				score /= 4;
				score = Math.Max(score, bulletsInGame + 1);
				multiplier = Mathf.Min(multiplier, 0.9f);
			}

			int maxValue = (int)(score * multiplier);
			maxValue = Math.Max(bulletsInGame, maxValue);
			maxValue = (int)(maxValue * Core.firePowerAtStartOfLevel);
			
			// Keeps the range non-empty: at level 30 with a cap of 12, the cap becomes 31.
			if (minValue >= maxValue)
			{
				maxValue = minValue + 1;
			}
			
			int value = NMRandom.Range(minValue, maxValue);
			
			// Limit max value of a ball - dont want one-upgrade players to get a super strong ball.
			for (int i = 0; i < 10; i++)
			{
				if (value > Core.maxBallValue)
				{
					Debug.Log("Huh?");
					value = NMRandom.Range(minValue, maxValue);
				}
				else
				{
					break;
				}
			}

			// Limit max value of the super power-up balls - dont want one-upgrade players to get a super strong balls.
			value = Mathf.Min(value, Core.maxBallValue * 2);

			// After the re-rolls the value is capped at twice maxBallValue; in the first second of
			// play it is simply the level number.
			if (_playTimeInLevel <= 1)
			{
				value = Stats.instance.currentLevel;
			}

			int nrOfContainedBalls = Core.CalcNrOfContainedBallsForSize(ballSize);

			// The ball that completes the quota drops to a quarter of its value, at least 1.
			if (_nrOfSpawnedSmallBallsTotal + nrOfContainedBalls >= Stats.instance.ballsNeededInCurrentLevel)
			{
				value /= 4;
				value = Mathf.Max(value, 1);
			}

			Ball ball = _balls.GetObject();
			ball.Reset(ballSize, value);
			AddBall(ball);
			
			_nrOfSpawnedSmallBallsTotal += nrOfContainedBalls;
			_nrOfSpawnedBalls++;
		}

		/// <summary>
		/// Adds a mini boss at the given point, moving left or right at random; it joins _bosses,
		/// so regular spawns stop while it lives.
		/// </summary>
		public void SpawnBossBall(float xPos, float yPos)
		{
			Boss boss = new BossMini();
			boss.MoveToLocation(xPos, yPos, NMRandom.Neg() < 0);
			AddBall(boss);
			_bosses.Add(boss);
		}

		private void SpawnBall()
		{
			// Give the player some time before attacked by a ball at the start of a level.
			if (_playTimeInLevel < 0.5f)
			{
				// Nothing spawns in the first 0.5 s. On a boss level with no boss alive, BossEight
				// spawns with the level's boss power and its message shows; because regular balls
				// spawn only when no boss is present, that call adds no ball.
				return;
			}

			// Only spawn if there's no boss in the game - boss should battle alone!
			if (Stats.instance.IsBossLevel() && _bosses.Count <= 0)
			{
				Boss boss = new BossEight(Stats.instance.bossPowerInCurrentLevel);
				AddBall(boss);
				_bosses.Add(boss);
				BossMessage.instance.Show();
			}

			// Only spawn if there's no boss in the game - boss should battle alone!
			if (_bosses.Count <= 0)
			{
				switch (Core.gameMode)
				{
				case GameModes.Easy:
					SpawnBallEasy();
					break;
				case GameModes.Normal:
					SpawnBallNormal();
					break;
				case GameModes.Levels:
					SpawnBallLevels();
					break;
				}
			}
		}

		private bool IsBossAppearing()
		{
			// True on a boss level while any boss is still in its Appearing state.
			if (Stats.instance.IsBossLevel() && _bosses.Count > 0)
			{
				foreach (Boss boss in _bosses)
				{
					if (boss.ballState == BallStates.Appearing)
					{
						return true;
					}
				}
			}

			return false;
		}

		private void SpawnBullets()
		{
			// Bullets from cannon dont damage boss when it appears at the start of the level.
			if (IsBossAppearing())
			{
				// While a boss appears, no bullets fire and the hold time goes back to zero.
				_touchedTime = 0;
				return;
			}
			
			// Bullets owed = hold time × bulletsPerSecond minus bullets already fired, at least 1
			// per volley; 1.2 s at 10 per second with 9 fired gives 3.
			int desiredBullets = (int)(_touchedTime * Core.bulletsPerSecond);
			int nrOfBulletsToCreate = desiredBullets - _nrOfSpawnedBullets;
			nrOfBulletsToCreate = Math.Max(nrOfBulletsToCreate, 1);
			float cannonPosX = _cannon.x;
			float cannonPosY = _cannon.y + _cannon.height * 1.5f;

			// Bullets sit 3 units apart, centred on the cannon: 3 bullets get offsets -3, 0 and 3.
			float halfRow = (nrOfBulletsToCreate - 1) * 3 * 0.5f;

			for (int i = 0; i < nrOfBulletsToCreate; i++)
			{
				// Power builds up fractionally: at firePower 1.5 the bullets get 1, 2, 1, 2, and
				// no remainder is lost.
				_totalBulletPowerNeeded += Core.firePower;
				int value = (int)(_totalBulletPowerNeeded - _totalBulletPowerCreated);
				_totalBulletPowerCreated += value;

				float bulletPosX = _cannon.x - halfRow + (i * 3);
				Bullet bullet = _bulletPool.GetObject();
				bullet.Reset(cannonPosX, bulletPosX, cannonPosY, value, 0);
				_bulletsLayer.AddChild(bullet);

				_nrOfSpawnedBullets++;
			}

			// Split adds two bullets at ±20 on the sub-layer, which blinks in the split's last 2
			// s; their power is firePower truncated.
			if (Core.split)
			{
				Bullet bullet2 = _bulletPool.GetObject();
				bullet2.Reset(_cannon.x, _cannon.x, cannonPosY, (int)Core.firePower, 20.0f);
				_bulletsSubLayer.AddChild(bullet2);
				
				Bullet bullet3 = _bulletPool.GetObject();
				bullet3.Reset(_cannon.x, _cannon.x, cannonPosY, (int)Core.firePower, -20.0f);
				_bulletsSubLayer.AddChild(bullet3);
			}

			if (nrOfBulletsToCreate > 0)
			{
				SoundPlayer.instance.PlaySound("Fire");
				_cannon.Fire();
			}
		}

		public void BallHitFloor(Ball b)
		{
			// Dust at the ball's bottom edge and a shake, both scaled by ball size.
			ParticleEmitter pe = _particleSystem.AddParticleEmitter("Particles/Dust", _particleLayer);
			Effects.InitEmitter_Land_Dust(pe, new Vector2(b.x, b.y - b.height * 0.5f), 7.0f * b.size);
			Shake(0.25f, 1.0f * b.size);
		}

		// bullets - power-ups.
		private void CheckPowerUpAndBulletCollisions()
		{
			// Only a power-up that is on stage and in its Normal state can be hit; a cheap
			// vertical band test comes before the exact circle test.
			if (_powerUpContainer == null || _powerUpContainer.stage == null || _powerUpContainer.powerUpState != PowerUpStates.Normal)
			{
				return;
			}

			for (int i = 0; i < _bulletPool.objects.Count; i++)
			{
				Bullet bullet = _bulletPool.objects[i];

				if (bullet.obsolete)
				{
					continue;
				}

				// Optimized.
				if (bullet.y >= _powerUpContainer.y - _powerUpContainer.containerHeight * 0.5f 
				    && bullet.y <= _powerUpContainer.y + _powerUpContainer.containerHeight * 0.5f
				    && NMMath.PointIsInsideCircle(bullet.GetPosition(), _powerUpContainer.x, _powerUpContainer.y, _powerUpContainer.containerRadius))
				{
					// A bullet that hits the power-up is used up and deals one hit, whatever its
					// power.
					bullet.obsolete = true;

					SoundPlayer.instance.PlaySound("Ball_Hit");
					Vector2 vector = new Vector2(bullet.x - _powerUpContainer.x, bullet.y  - _powerUpContainer.y);
					ParticleEmitter hitEmitter = _particleSystem.AddParticleEmitter("Blank2", _particleLayer);
					Effects.initEmitter_Bullet_Hit(hitEmitter, bullet.GetPosition(), 15.0f, 0.5f, RXColor.GetColorFromHex(0x5D5DFF), -RXUtils.GetAngle(vector));

					_powerUpContainer.Hit(1);
					Shake(0.25f, 2.0f);
				}
			}
		}

		// Also manage floaters and scoreboard here.
		private void CheckBallAndBulletCollisions()
		{
			// oneBulletHitBall decides whether the removal passes below run; ballSplits ends the
			// bullet loop for this frame after any split.
			bool oneBulletHitBall = false;
			bool ballSplits = false;

			for (int i = 0; i < _bulletPool.objects.Count; i++)
			{
				Bullet bullet = _bulletPool.objects[i];
					
				// Check bosses first.
				for (int j = 0; j < _bosses.Count; j++)
				{
					// Each bullet is tested against bosses first and stops at the first boss it
					// hits. Only the main boss takes damage, so a hit on a mini boss uses up the
					// bullet without hurting it.
					Boss boss = _bosses[j];

					if (bullet.obsolete || !boss.CollidesWith(bullet))
					{
						continue;
					}

					bullet.obsolete = true;

					SoundPlayer.instance.PlaySound("Ball_Hit");
					Vector2 vector = new Vector2(bullet.x - boss.x, bullet.y  - boss.y);
					ParticleEmitter hitEmitter = _particleSystem.AddParticleEmitter("Blank2", _particleLayer);
					Effects.initEmitter_Bullet_Hit(hitEmitter, bullet.GetPosition(), 15.0f, 0.5f, boss.color, -RXUtils.GetAngle(vector));

					if (boss.isMainBoss)
					{
						// Hit returns the value knocked off, which is added to the game, level and
						// boss-damage totals; boss damage is capped at the boss's power.
						int explodeValue = boss.Hit(bullet.power);

						Stats.instance.scoreGame += explodeValue;
						Stats.instance.scoreLevel += explodeValue;
						ScoreBoard.instance.IncScore(explodeValue);
						Stats.instance.bossPowerHitsInCurrentLevel += explodeValue;

						if (Stats.instance.bossPowerHitsInCurrentLevel > Stats.instance.bossPowerInCurrentLevel)
						{
							Stats.instance.bossPowerHitsInCurrentLevel = Stats.instance.bossPowerInCurrentLevel;
						}

						// A destroyed boss is marked Obsolete for removal below and drops coins
						// worth three times a normal power-up; in Levels mode it wins the level
						// once damage has reached the boss's power.
						if (boss.value <= 0)
						{
							if (_currentThemeEffect != null)
							{
								_currentThemeEffect.BallBlastAt(boss.x, boss.y, boss.size);
							}

							boss.ballState = BallStates.Obsolete;
							Shake(0.25f, 2.0f);

							if (!Core.disableCoins)
							{
								SpawnPowerUpCoins(boss.x, boss.y, 3.0f);
							}

							if (Core.gameMode == GameModes.Levels && Stats.instance.bossPowerHitsInCurrentLevel >= Stats.instance.bossPowerInCurrentLevel)
							{
								_levelResult = LevelResult.Won;
							}
						}
					}

					oneBulletHitBall = true;
					break;
				}

				for (int j = _balls.objects.Count - 1; j >= 0; j--)
				{
					// Balls are walked backward, and the vertical band test skips the circle test
					// for most pairs.
					Ball ball = _balls.objects[j];

					if (bullet.obsolete)
					{
						continue;
					}

					// Optimized.
					if (bullet.y >= ball.y - ball.height * 0.5f 
					    && bullet.y <= ball.y + ball.height * 0.5f
					    && NMMath.PointIsInsideCircle(bullet.GetPosition(), ball.x, ball.y, ball.radius))
					{
						bullet.obsolete = true;

						SoundPlayer.instance.PlaySound("Ball_Hit");
						Vector2 vector = new Vector2(bullet.x - ball.x, bullet.y  - ball.y);
						ParticleEmitter hitEmitter = _particleSystem.AddParticleEmitter("Blank2", _particleLayer);
						Effects.initEmitter_Bullet_Hit(hitEmitter, bullet.GetPosition(), 15.0f, 0.5f, ball.color, -RXUtils.GetAngle(vector));
						int explodeValue = ball.Hit(bullet.power);

						Stats.instance.scoreGame += explodeValue;
						Stats.instance.scoreLevel += explodeValue;
						ScoreBoard.instance.IncScore(explodeValue);

						if (ball.value <= 0)
						{
							Stats.instance.ballsBlastedTotal += 1;
							SoundPlayer.instance.PlaySound("Break", NMRandom.Range(1.0f, 1.2f));

							// A destroyed ball of size 2 or more splits into two balls one size
							// smaller, each with half the original value truncated, so 25 becomes
							// two 12s.
							if (ball.size > 1)
							{
								Ball ball1 = _balls.GetObject();
								ball1.Reset(ball.size - 1, (int)(ball.originalValue / 2.0f));
								ball1.Split(ball.x - (ball.width - ball1.width) * 0.5f, ball.unscaledPosY, true);
								this.AddChild(ball1);

								Ball ball2 = _balls.GetObject();
								ball2.Reset(ball.size - 1, (int)(ball.originalValue / 2.0f));
								ball2.Split(ball.x + (ball.width - ball1.width) * 0.5f, ball.unscaledPosY, false);
								this.AddChild(ball2);
								ballSplits = true;
							}
							else
							{
								// Size-1 pops count toward the level quota, drop coins, and win a
								// Levels game once the quota is reached.
								Stats.instance.ballsPoppedInCurrentLevel += 1;
								
								if (!Core.disableCoins) {
									SpawnCoin(ball.x, ball.y);
								}

								if (Core.gameMode == GameModes.Levels && Stats.instance.ballsPoppedInCurrentLevel >= Stats.instance.ballsNeededInCurrentLevel)
								{
									_levelResult = LevelResult.Won;
								}
							}

							if (_currentThemeEffect != null)
							{
								_currentThemeEffect.BallBlastAt(ball.x, ball.y, ball.size);
							}

							Shake(0.25f, 2.0f);
							oneBulletHitBall = true;
							// Destroyed balls are only marked here; the bullet is used up, so the
							// loop moves on to the next bullet.
							ball.ballState = BallStates.Obsolete;
							break;
						}
					}
				}
				
				if (ballSplits)
				{
					break;
				}
			}

			// The removal passes run only after a ball was destroyed or a boss was hit; balls that
			// were only damaged stay.
			if (!oneBulletHitBall)
			{
				return;
			}

			// Destroy balls.

			for (int i = _balls.objects.Count - 1; i >= 0; i--)
			{
				Ball ball = _balls.objects[i];

				if (ball.ballState == BallStates.Obsolete)
				{
					ball.RemoveFromContainer();
					_balls.PutObject(ball);
				}
			}

			// Destroy bosses.

			for (int i = _bosses.Count - 1; i >= 0; i--)
			{
				Boss boss = _bosses[i];
				
				if (boss.ballState == BallStates.Obsolete)
				{
					boss.RemoveFromContainer();
					_bosses.Remove(boss);
				}
			}
		}

		private bool CheckBallAndCannonCollisions()
		{
			// No collision is possible while the cannon is invincible or shielded.
			if (_cannon.isInvincible || _cannon.IsShieldActive())
			{
				return false;
			}
			
			// Only the cannon's two top corners are tested against each ball and boss circle; the
			// first contact sets gameOver and Lost and returns true.
			Vector2 cannonTopLeft = new Vector2(_cannon.x - _cannon.width * 0.5f, _cannon.y + _cannon.height * 0.5f);
			Vector2 cannonTopRight = new Vector2(_cannon.x + _cannon.width * 0.5f, _cannon.y + _cannon.height * 0.5f);

			foreach (Ball ball in _balls.objects)
			{
				if (NMMath.PointIsInsideCircle(cannonTopLeft, ball.x, ball.y, ball.radius)
				    || NMMath.PointIsInsideCircle(cannonTopRight, ball.x, ball.y, ball.radius))
				{
					ball.Blink();
					_cannon.Blink();
					_cannon.gameOver = true;
					_levelResult = LevelResult.Lost;
					return true;
				}
			}

			foreach (Boss boss in _bosses)
			{
				if (NMMath.PointIsInsideCircle(cannonTopLeft, boss.x, boss.y, boss.radius)
				    || NMMath.PointIsInsideCircle(cannonTopRight, boss.x, boss.y, boss.radius))
				{
					boss.Blink();
					_cannon.Blink();
					_cannon.gameOver = true;
					_levelResult = LevelResult.Lost;
					return true;
				}
			}
			
			return false;
		}

		private int CountPotentialNrOfBalls()
		{
			// Counts each ball as the number of size-1 balls it splits into: 1, 2, 4, 8 or 16 for
			// sizes 1 to 5. Other sizes and bosses add nothing.
			int ballCount = 0;

			foreach (Ball ball in _balls.objects)
			{
				switch (ball.size)
				{
				case 1:
					ballCount += 1;
					break;
				case 2:
					ballCount += 2;
					break;
				case 3:
					ballCount += 4;
					break;
				case 4:
					ballCount += 8;
					break;
				case 5:
					ballCount += 16;
					break;
				}
			}

			return ballCount;
		}
		
		private int CountNormalBalls()
		{
			// Counts balls whose state is Normal; Update uses this to set how fast balls appear.
			int ballCount = 0;
			
			foreach (Ball ball in _balls.objects)
			{
				if (ball.ballState == BallStates.Normal)
				{
					ballCount += 1;
				}
			}
			
			return ballCount;
		}
		
		private void UpdateBalls()
		{
			// Blink always updates. Movement waits out _ballsPauseTime, and that countdown runs
			// even in WaitForSecondChance; after it, balls still stay still during a second chance
			// or pause.
			foreach (Ball ball in _balls.objects)
			{
				ball.UpdateBlink();
			}

			if (_ballsPauseTime > 0.0f)
			{
				_ballsPauseTime -= Core.time;
			}
			else
			{
				// Dont move balls when in negative death. 
				if (_stateMachine.state == (int)GameStates.WaitForSecondChance || _stateMachine.state == (int)GameStates.Paused)
				{
					return;
				}
				
				foreach (Ball ball in _balls.objects)
				{
					ball.Update();
				}

				for (int i = _bosses.Count - 1; i >= 0; i--)
				{
					_bosses[i].Update();
				}
			}
		}

		private void UpdateCoins()
		{
			// Coins stay still while paused; they are walked backward because collected coins go
			// back to the pool.
			if (_stateMachine.state == (int)GameStates.Paused)
			{
				return;
			}
			
			// Go through the coins backwards due to the coins leaving the list if they die.
			for (int i = _coins.objects.Count - 1; i >= 0 ; i--)
			{
				Coin coin = _coins.objects[i];
				coin.Update();

				// A coin is collected when its squared distance to the cannon is below four times
				// the two widths added together. A negative coinValue marks a power-up coin:
				// Shield starts the cannon shield, Freeze sets Core.frozen for 10 s with side
				// emitters and the border, and Split lasts 15 s.
				if (NMMath.calcSquaredDistance(coin.x, coin.y, _cannon.x, _cannon.y) < (coin.width + _cannon.width) * 4.0f)
				{
					if (coin.coinValue < 0)
					{
						switch (coin.powerUpType)
						{
						case PowerUpTypes.Shield:
							AddFloater(coin.x, coin.y, TextManager.GetInstance().GetText("SHIELD"), 0.35f);
							_cannon.ActivateShield();
							break;
						case PowerUpTypes.Freeze:
							AddFloater(coin.x, coin.y, TextManager.GetInstance().GetText("FREEZE"), 0.35f);
							Core.frozenTimer = 10.0f;
							Core.frozen = true;
							ParticleEmitter peLeft = _particleSystem.AddParticleEmitter("Particles/Freeze", _particleLayer);
							Effects.InitEmitter_Freeze(peLeft, -Core.gameHalfWidth);
							ParticleEmitter peRight = _particleSystem.AddParticleEmitter("Particles/Freeze", _particleLayer);
							Effects.InitEmitter_Freeze(peRight, Core.gameHalfWidth);
							ShowBorder();
							break;
						case PowerUpTypes.Split:
							AddFloater(coin.x, coin.y, TextManager.GetInstance().GetText("SPLIT"), 0.35f);
							Core.split = true;
							Core.splitTimer = 15.0f;
							break;
						}
					}
					else
					{
						if (!Core.hideFloaters)
						{
							AddFloater(coin.x, coin.y, coin.coinValue, 0.35f);
						}

						SoundPlayer.instance.PlaySound("Coin");
						// Coins fly to the coin bar; the second argument is 3 in Playing and
						// 100000 otherwise.
						CoinBar.instance.CoinCollected(coin, _stateMachine.state == (int)GameStates.Playing ? 3 : 100000);
					}
					
					coin.RemoveFromContainer();
					_coins.PutObject(coin);
				}
				else if (coin.obsolete)
				{
					coin.RemoveFromContainer();
					_coins.PutObject(coin);
				}
			}
		}

		private void RandomizeTheme()
		{
			// Picks and saves a random unlocked theme when the setting is on, unless an unlock
			// dialog has just asked to skip; the skip flag is cleared on every call.
			if (Settings.instance.randomizeTheme && !_skipNextThemeRandomize)
			{
				ThemeInfo themeInfo = ThemeData.instance.GetRandomUnlockedThemeInfo();

				if (themeInfo != null)
				{
					themeInfo.selected = true;
					ThemeData.instance.Save();
					ThemeManager.instance.SwitchToTheme(themeInfo.themeId);
				}
			}

			_skipNextThemeRandomize = false;
		}
		
		private void RandomizeCannon()
		{
			// Same idea for the cannon: saves a random unlocked cannon and rebuilds it.
			if (Settings.instance.randomizeCannon)
			{
				CannonInfo cannonInfo = CannonData.instance.GetRandomUnlockedCannonInfo();

				if (cannonInfo != null)
				{
					Settings.instance.activeCannon = cannonInfo.cannonId;
					Settings.instance.Save();
					UpdateCannon();
				}
			}
		}

		public void ResetBalls()
		{
			_balls = new ObjectPool<Ball> (() => { return new Ball (); }, 100);
		}

		public void AddPowerUpOnSpot(float x, float y)
		{
			// The bag is rebuilt on each call with Coins plus each effect that is not already
			// running, so an active shield, freeze or split is not rolled again. Coins pay out at
			// once; the other types drop a power-up coin that UpdateCoins collects.
			_shuffleBagPowerUpTypes.Clear();
			_shuffleBagPowerUpTypes.Add(PowerUpTypes.Coins, 1);

			if (!_cannon.IsShieldActive())
			{
				 _shuffleBagPowerUpTypes.Add(PowerUpTypes.Shield, 1);
			}

			if (!Core.frozen)
			{
				_shuffleBagPowerUpTypes.Add(PowerUpTypes.Freeze, 1);
			}

			if (!Core.split)
			{
				_shuffleBagPowerUpTypes.Add(PowerUpTypes.Split, 1);
			}
			
			if (_shuffleBagPowerUpTypes.Size() > 0)
			{
				PowerUpTypes powerUpType = _shuffleBagPowerUpTypes.Next();
				
				switch (powerUpType)
				{
				case PowerUpTypes.Coins:
					SpawnPowerUpCoins(x, y);
					break;
				case PowerUpTypes.Shield:
				case PowerUpTypes.Freeze:
				case PowerUpTypes.Split:
					Coin coin = _coins.GetObject();
					coin.Reset(x, y, powerUpType);
					_coinsLayer.AddChild(coin);
					break;
				}
			}
		}

		public void AddConfettiOnSpot(float x, float y, float speedX)
		{
			// The back confetti is created once on the power-up layer and moved behind its
			// siblings; each call throws 20 pieces with a sideways speed of -50 to 50 plus speedX
			// and a vertical speed of -25 to 0.
			if (_confettiBack == null)
			{
				_confettiBack = new Confetti(100);
				_powerUpLayer.AddChild(_confettiBack);
				_confettiBack.MoveToBack();
			}

			FAtlasElement square = Futile.atlasManager.GetElementWithName("Blank");
			
			for (int i = 0; i < 20; i++)
			{
				float vx = NMRandom.Range(-50, 50) + speedX;
				float vy = NMRandom.Range(-25, 0);
				_confettiBack.AddConfetti(x, y, vx, vy, square, _confettiColors.Next(), 0.5f);
			}
		}

		public void AddConfetti()
		{
			// Shares _confetti with AddConfettiOld, so whichever runs first fixes its capacity
			// (100 here, 40 there). Scatters 60 squares over the screen, then sends 25 sparkles in
			// from just left of the screen moving right, each mirrored from just right of it
			// moving left.
			if (_confetti == null)
			{
				_confetti = new Confetti(100);
				AddChild(_confetti);
			}
			
			_confetti.Reset();

			FAtlasElement square = Futile.atlasManager.GetElementWithName("Blank");
			
			for (int i = 0; i < 60; i++)
			{
				float posX = NMRandom.Range(-Core.gameHalfWidth, Core.gameHalfWidth);
				float posY = NMRandom.Range(-Core.gameHalfHeight, Core.gameHalfHeight);
				
				_confetti.AddConfetti(posX, posY, square, _confettiColors.Next(), 1.0f);
			}

			square = Futile.atlasManager.GetElementWithName("Particles/Sparkle");
			
			for (int i = 0; i < 25; i++)
			{
				float posX = -Core.gameHalfWidth + NMRandom.Range(-20, 0);
				float posY = NMRandom.Range(-Core.gameHalfHeight, Core.gameHalfHeight);
				float speedX = NMRandom.Range(50, 150);
				float speedY = NMRandom.Range(-25, 150);
				
				_confetti.AddConfetti(posX, posY, speedX, speedY, square, _confettiColors.Next(), 0.5f);
				_confetti.AddConfetti(posX + Core.gameWidth + 20, posY, -speedX, speedY, square, _confettiColors.Next(), 0.5f);
			}
		}

		public void AddConfettiOld()
		{
			// Places 40 squares around the scoreboard's game-over position, within its half width
			// and up to one height above or below.
			if (_confetti == null)
			{
				_confetti = new Confetti(40);
				AddChild(_confetti);
			}
			
			_confetti.Reset();
			
			FAtlasElement square = Futile.atlasManager.GetElementWithName("Blank");
			
			for (int i = 0; i < 40; i++)
			{
				float posX = NMRandom.Range(-ScoreBoard.instance.halfWidth, ScoreBoard.instance.halfWidth);
				float posY = NMRandom.Range(-ScoreBoard.instance.height, ScoreBoard.instance.height);
				
				Color c = _confettiColors.Next();
				
				_confetti.AddConfetti(posX, ScoreBoard.instance.gameOverY + posY, square, c, 1.0f);
			}
		}

		public void Update()
		{
			// Update is skipped entirely while an interstitial or a menu dialog is showing.
			if (_showingInterstitial || Menu.instance.dialogOpen)
			{
				return;
			}

			// Slow motion eases toward _slowmoDest, which is reset to 1 straight away; Playing
			// lowers it to 0.65 on each frame the screen is not held.
			Core.slowmo = NMMath.Merge(Core.slowmo, _slowmoDest, 1.0f * Time.smoothDeltaTime);
			_slowmoDest = 1.0f;

			UpdateEffects(Core.time);
			UpdateBalls();
			UpdateCoins();
			_cannon.UpdateEffects();

			// Freeze counts down; in its last second the border alpha pulses at 0.35 ± 0.15 four
			// times a second, and at zero the border goes away.
			if (Core.frozen)
			{
				Core.frozenTimer -= Core.time;
				
				if (Core.frozenTimer < 1.0f)
				{
					_borderProgress += Core.time * 4.0f;
					SetBorderColor(_borderFreezeColor, Mathf.Cos(_borderProgress * (float)(Math.PI) * 2.0f) * 0.15f + 0.35f);
				}
				
				if (Core.frozenTimer <= 0.0f)
				{
					Core.frozen = false;
					HideBorder();
				}
			}
			
			// Split counts down; in its last 2 s the split bullets' layer toggles every 0.2 s, and
			// at zero it is shown again and split ends.
			if (Core.split)
			{
				Core.splitTimer -= Core.time;
				
				if (Core.splitTimer < 2.0f)
				{
					_splitProgress += Core.time * 5.0f;
					_bulletsSubLayer.isVisible = (int)_splitProgress % 2 == 0;
				}
				
				if (Core.splitTimer <= 0.0f)
				{
					_bulletsSubLayer.isVisible = true;
					Core.split = false;
				}
			}

			if (_confetti != null)
			{
				_confetti.Update(Core.time * 0.7f, 0.0f);
			}
			
			if (_confettiBack != null)
			{
				_confettiBack.Update(Core.time * 0.7f, 0.0f);
			}
			
			switch (_stateMachine.state)
			{
			case (int)GameStates.Paused:
				break;
			case (int)GameStates.Idle:
				// Idle lasts one frame: Continue runs StartPayout.
				_stateMachine.HandleEvent((int)EventTypes.Continue);
				break;
			case (int)GameStates.Payout:
				// A touch in the lower half of the game stage starts play; meanwhile offline
				// earnings are checked again once a second.
				if (Core.touched && Core.touchPos.y < 0)
				{
					_stateMachine.HandleEvent((int)EventTypes.Touch);
				}
				
				_cannon.UpdateTutorial();

				// Give offline coins once every second.
				_payoutTimer += Core.time;

				if (_payoutTimer >= 1.0f)
				{
					DoOfflinePayoutCheck();
					_payoutTimer = 0.0f;
				}
				break;
			case (int)GameStates.FirstTouch:
			{
				_progress += Core.time;
				
				// After 3 s without a tap, the tutorial slides in from the left.
				if (_progress > 3.0f && _tutorial == null)
				{
					_tutorial = new Tutorial();
					_tutorial.x = -Core.gameWidth;
					_tutorial.x = -Core.guiHalfWidth - _tutorial.width;
					BallBlastMain.stageGui.AddChild(_tutorial);
					Go.to(_tutorial, 0.5f, new TweenConfig().setDelay(0.25f).floatProp("x", 0).setEaseType(EaseType.BackOut));
				}
			}
			break;
			case (int)GameStates.Playing:
			{
				// Not holding the screen slows the game to 0.65.
				if (!Core.touched && Core.slowmoEnabled) {
					_slowmoDest = 0.65f;
				}
				
				if (Core.pauseEnabled && _pauseRequested)
				{
					_pauseRequested = false;
					_stateMachine.HandleEvent((int)EventTypes.Pause);
				}
				
				Stats.instance.playTimeWithNoFreeUpgrade += Core.time;
				_playTimeInLevel += Core.time;
				
				_coinMultiplierTimer -= Core.time;
				
				// The coin multiplier rises by coinMultiplier every coinMultiplierTime seconds;
				// adding to the timer keeps any overshoot.
				if (_coinMultiplierTimer <= 0.0f)
				{
					_coinMultiplier += Stats.instance.coinMultiplier;
					_coinMultiplierTimer += Stats.instance.coinMultiplierTime;
				}
				
				_cannon.Update();
				int nrBalls = CountPotentialNrOfBalls();

				// In Easy and Levels the ball bounds rise by 0.04 and 0.08 per second up to 4 and
				// 8, so starting from 1 and 2 they reach 2 and 4 after 25 s. Normal rises faster,
				// by 0.07 and 0.12, with no cap.
				if (Core.gameMode == GameModes.Easy)
				{
					_minNrOfBalls += 0.04f * Core.time;
					_maxNrOfBalls += 0.08f * Core.time;
					_minNrOfBalls = Mathf.Min(_minNrOfBalls, 4.0f);
					_maxNrOfBalls = Mathf.Min(_maxNrOfBalls, 8.0f);
				}
				else if (Core.gameMode == GameModes.Levels)
				{
					_minNrOfBalls += 0.04f * Core.time;
					_maxNrOfBalls += 0.08f * Core.time;
					_minNrOfBalls = Mathf.Min(_minNrOfBalls, 4.0f);
					_maxNrOfBalls = Mathf.Min(_maxNrOfBalls, 8.0f);
				}
				else
				{
					_minNrOfBalls += 0.07f * Core.time;
					_maxNrOfBalls += 0.12f * Core.time;
				}

				// Change spawn speed of balls as a function of how many normal balls there is in game.
				if (CountNormalBalls() == 0)
				{
					// Balls appear faster, with ballAppearSpeed moving toward 1, when no ball is
					// in Normal state, and toward 0.5 otherwise.
					Core.ballAppearSpeed = NMMath.Merge(Core.ballAppearSpeed, 1.0f, 10.0f * Core.time);
				}
				else
				{
					Core.ballAppearSpeed = NMMath.Merge(Core.ballAppearSpeed, 0.5f, 10.0f * Core.time);
				}

				_spawnTimer -= Core.time;
				
				// A spawn happens when the timer runs out or the weighted count falls below the
				// minimum, but not at or above the maximum; the timer resets only when a spawn is
				// tried.
				if (_spawnTimer <= 0.0f || nrBalls < _minNrOfBalls)
				{
					if (nrBalls < _maxNrOfBalls)
					{
						SpawnBall();
						
						// Power-ups have a 7% chance per spawn when enabled, but not on boss
						// levels, not while one is on screen, and not once the level quota is
						// reached.
						if (Core.powerUpsEnabled && !Stats.instance.IsBossLevel())
						{
							if (_powerUpContainer == null || _powerUpContainer.stage == null)
							{
								// 7% chance for powerups to spawn.
								if (NMRandom.Int(100) < 7
								    && _nrOfSpawnedSmallBallsTotal < Stats.instance.ballsNeededInCurrentLevel)
								{
									AddPowerUp();
								}
							}
						}
						
						_spawnTimer = NMRandom.Range(2.5f, 5.0f);
					}
				}
				
				// Holding adds to the bullets owed, and a volley fires every fireInterval.
				if (Core.touched)
				{
					_touchedTime += Core.time;
					
					_fireTimer -= Core.time;
					
					if (_fireTimer <= 0.0f)
					{
						SpawnBullets();
						_fireTimer = Core.fireInterval;
					}
				}
				
				// Collision order: bullets against balls, then bullets against the power-up, then
				// balls against the cannon.
				CheckBallAndBulletCollisions();
				CheckPowerUpAndBulletCollisions();

				if (CheckBallAndCannonCollisions())
				{
					SoundPlayer.instance.PlaySound("Hit");
					_stateMachine.HandleEvent((int)EventTypes.CannonDestroyed);
				}
				
				// A won Levels game ends once the last ball is gone, through the same
				// CannonDestroyed event.
				if (Core.gameMode == GameModes.Levels && _levelResult == LevelResult.Won && _balls.objects.Count <= 0)
				{
					_stateMachine.HandleEvent((int)EventTypes.CannonDestroyed);
				}
			}
			break;
			case (int)GameStates.WaitForSecondChance:
				// While waiting for a second chance, the cannon keeps updating and blinking while
				// the balls stay still.
				_cannon.Update();
				_cannon.UpdateBlink();
				break;
			case (int)GameStates.FadingOut:
				_cannon.UpdateBlink();
			
				// FadingOut counts seconds. Levels clamps the count to 10, so the automatic
				// Continue at 30 s fires only in other modes, and a Levels game moves on after a
				// tap.
				_progress += Core.time;

				if (Core.gameMode == GameModes.Levels)
				{
					if (_levelResult == LevelResult.Won)
					{
						_cannon.Update();
					}

					_progress = Mathf.Min(10.0f, _progress);
				}

				// After a win, leftover bosses burst and are removed one every 0.35 s.
				if (_bosses.Count > 0 && _levelResult == LevelResult.Won)
				{
					_bossPopTimer += Core.time;

					if (_bossPopTimer > 0.35f)
					{
						Boss boss = _bosses[0];
						
						if (_currentThemeEffect != null)
						{
							_currentThemeEffect.BallBlastAt(boss.x, boss.y, boss.size);
						}

						boss.RemoveFromContainer();
						_bosses.Remove(boss);
						_bossPopTimer = 0.0f;
					}
				}

				if (_progress > 30.0f)
				{
					_stateMachine.HandleEvent((int)EventTypes.Continue);
				}
				break;
			case (int)GameStates.FadingIn:
			{
				float previousProgress = _progress;

				// FadingIn runs at double speed, so the cover darkens over 0.5 s along C_curve.
				_progress += Core.time * 2.0f;
				
				_cover.alpha = NMMath.Lerp(0.0f, 1.0f, NMMath.C_curve(_progress)); 
				
				// When _progress crosses 0.5, the scene is rebuilt behind the cover: particles are
				// flushed, theme and cannon may be randomized, the next level is saved or the menu
				// restored, and then StartNewGame runs.
				if (previousProgress < 0.5f && _progress >= 0.5f)
				{
					_particleSystem.Flush();

					if (Core.gameMode != GameModes.Levels 
					    || (Core.gameMode == GameModes.Levels && _levelResult == LevelResult.Won)) {
						RandomizeTheme();
						RandomizeCannon();
					}
					
					// A won level is saved here, before any later dialog, together with the
					// upgrade counts at the start of the level.
					if (Core.gameMode == GameModes.Levels && _levelResult == LevelResult.Won)
					{
						// Save stats here to give the player back his achievement even if app is terminated
						// in 'post'-dialog - which includes playtime bonus dialog etc.
						Stats.instance.currentLevel += 1;
						
						Stats.instance.bulletFrequencyUpgradesBoughtAtLevelStart = Stats.instance.bulletFrequencyUpgradesBought;
						Stats.instance.bulletPowerUpgradesBoughtAtLevelStart = Stats.instance.bulletPowerUpgradesBought;
						Stats.instance.Save();
						_goToNextLevel = true;

						Go.to(this, 0.5f, new TweenConfig().floatProp("y", _playingY).setEaseType(EaseType.BackInOut));
						ScoreBoard.instance.ShowGame();
					}
					else
					{
						// Otherwise the game returns to the menu: the container goes to _idleY,
						// the coin bar follows the balance again, and stats are reset.
						Menu.instance.Open(false);
						Background.instance.UpdateColors();
						ScoreBoard.instance.Hide();
						CoinBar.instance.autoUpdateBalance = true;
						
						if (Core.extraLivesEnabled)
						{
							HeartBar.instance.ShowHearts(10000, 0.0f);
						}

						this.y = _idleY;
						Stats.instance.ResetForNewGame();
					}
					
					StartNewGame();
				}
				
				// Continue goes to FinishFadingIn once the cover is full and either the menu is
				// open or a next level is pending.
				if (Menu.instance.menuState == MenuStates.Open || _goToNextLevel)
				{
					if (_progress >= 1.0f)
					{
						_stateMachine.HandleEvent((int)EventTypes.Continue);
					}
				}
			}
			break;
			}
		}

		public bool HandleSingleTouchBegan(FTouch touch)
		{
			// Stores the touch in game-stage coordinates and claims it by returning true; any
			// touch cancels a pending pause request. FirstTouch gets Touch and Paused gets
			// Continue, and after 2 s of FadingOut the cannon's gameOver is set.
			Core.touched = true;
			Core.touchPos = _gameStage.OtherToLocal(BallBlastMain.stageTransition, touch.position);
			Core.touchTime = Time.timeSinceLevelLoad;
			_pauseRequested = false;

			if (_stateMachine.state == (int)GameStates.FirstTouch)
			{
				_stateMachine.HandleEvent((int)EventTypes.Touch);
			}

			if (_stateMachine.state == (int)GameStates.FadingOut && _progress > 2.0f)
			{
				_cannon.gameOver = true;
			}

			if (_stateMachine.state == (int)GameStates.Paused)
			{
				_stateMachine.HandleEvent((int)EventTypes.Continue);
			}

			return true;
		}

		public void HandleSingleTouchMoved(FTouch touch)
		{
			Core.touchPos = _gameStage.OtherToLocal(BallBlastMain.stageTransition, touch.position);
		}

		public void HandleSingleTouchEnded(FTouch touch)
		{
			// A quick tap, shorter than 0.2 s, after 1.5 s of FadingOut sends Continue, which
			// StartFadingIn accepts because _progress is already past 1.
			if (_stateMachine.state == (int)GameStates.FadingOut && _progress > 1.5f && Time.timeSinceLevelLoad - Core.touchTime < 0.2f)
			{
				_stateMachine.HandleEvent((int)EventTypes.Continue);
			}

			Core.touched = false;
		}

		public void HandleSingleTouchCanceled(FTouch touch)
		{
			// A cancelled touch just ends the hold.
			Core.touched = false;
		}
	}
}
