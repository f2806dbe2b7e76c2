/*
 * Shows the player's score as a single lazily created board and, when a round ends, a results
 * panel built from the same nodes. ShowGame slides the board in from above, and IncScore updates
 * the displayed score and starts a short scale bump. ShowGameOver chooses one of three layouts:
 * level cleared, level failed, or classic. Each layout schedules its own tweens and sounds after
 * the delay it is given. Update runs every frame while the board is on stage and drives the score
 * colour fade, the pulsing of the record and level labels, and the bump. All resting positions are
 * computed once in the constructor from the sizes laid out there, and Hide moves the board off
 * again.
 */
using UnityEngine;

/// <summary>
/// ScoreBoard.
/// </summary>
namespace JalneRen {
	public class ScoreBoard : FSpacer {

		/// <summary>
		/// Set once in the constructor from Core.gameMode. ShowGameOver branches on this flag,
		/// while ShowGame reads Core.gameMode afresh on every call.
		/// </summary>
		private static bool showLevelProgress = false;
		private static ScoreBoard _instance;
		private ThemeManager _themeManager;
		public ScoreBoardStates scoreBoardState;
		private FSliceSprite _background;
		private FLabel _scoreLabel;
		private FSpacer _recordLabelContainer;
		private NMLabel _recordLabel;
		private float _recordLabelScale = 1.0f;
		private float _hiddenY = 0.0f;
		private float _gameY = 0.0f;
		private float _gameOverY = 0.0f;
		/// <summary>
		/// These flags and counters drive the sine pulse in Update. The progress values only ever
		/// grow; they are not reset.
		/// </summary>
		private bool _colorshiftRecordLabel = false;
		private float _colorShiftProgress = 0.0f;
		private bool _colorshiftLevelLabel = false;
		private float _colorShiftLevelProgress = 0.0f;
		/// <summary>
		/// Kept separately from Stats.scoreGame. ShowGame seeds it from the stats, and afterwards
		/// only IncScore changes it.
		/// </summary>
		private long _displayedScore = 0;
		private bool _bumpingScore = false;
		private float _bumpProgress = 0.0f;
		/// <summary>
		/// Drives the score colour fade in Update. _labelColorCurrent moves toward _labelColorDest
		/// once the delay has run out. A value of 0 means bulletColor and 1 means textColor.
		/// </summary>
		private float _labelColorProgressDelay = 0.0f;
		private float _labelColorProgress = 0.0f;
		private float _labelColorCurrent = 0.0f;
		private float _labelColorDest = 0.0f;
		private Color _labelColor;
        private FSpacer _levelSpacer;
		private LevelProgress _levelProgress;
		private FSpacer _levelLabelContainer;
		private NMLabel _levelLabel;
		private float _levelLabelScale = 1.0f;
        private FSliceSprite _backgroundLevelSpacer;
        /// <summary>
        /// Local y offsets of the level panel inside the board, computed at the end of the
        /// constructor.
        /// </summary>
        private float _levelSpacerGameY = 0.0f;
        private float _levelSpacerLevelFailedY = 0.0f;
        private float _levelSpacerLevelClearedY = 0.0f;
        private FSpacer _coinSpacer;
		private NMLabel _labelCollected;
		private ButtonUpgrade _buttonTripleCoins;
        private FSliceSprite _backgroundCoinSpacer;
        /// <summary>
        /// Allows one use of the triple-coins button per round. ShowGame clears it.
        /// </summary>
        private bool _tripleButtonUsed = false;
        private NMLabel _tapToContinueLabel;

		/// <summary>
		/// The instance.
		/// </summary>
		public static ScoreBoard instance {
			get {
				// The first access runs the constructor, which reads ThemeManager, Menu,
				// TextManager and Core. Those must already be usable at that point.
				if (_instance == null) {
					_instance = new ScoreBoard();
				}
				return _instance;
			}
		}

	/// <summary>
	/// Gets the bottom y.
	/// </summary>
	/// <value>The bottom y.</value>
	public float bottomY {
			get {
				// Lower edge of the background when the board sits at its game-over position. For
				// example, with _gameOverY 100 and a background height of 120, this gives 40.
				return this._gameOverY - this._background.height * 0.5f;
			}
		}

		/// <summary>
		/// Gets the hide y.
		/// </summary>
		/// <value>The hide y.</value>
		public float gameOverY {
			get {
				return this._gameOverY;
			}
		}

		/// <summary>
		/// Fires after a rewarded video. The balance gains twice the round's coins, which matches
		/// the amount that ShowCoinSpacer puts on the button. For example, 10 collected coins add
		/// 20 to the balance while the burst shows 10. The panel then slides off to the right.
		/// </summary>
		private void RewardedVideoComplete() {
			// add the remaining coins from the video
			long amount = Stats.instance.coinsCollectedGame;
			CoinBar.instance.autoUpdateBalance = true;
			Stats.instance.coinsBalance += (amount * 2);
			Stats.instance.Save();
			BallBlastGame.instance.CreateCoinBurst(amount);
			Go.to(this._coinSpacer, 0.5f, new TweenConfig().setDelay(0.5f).floatProp("x", Core.guiWidth).setEaseType(EaseType.BackOut));
			SoundPlayer.instance.PlaySoundDelayed("Woosh", 0.5f);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="JalneRen.ScoreBoard"/> class.
		/// </summary>
		public ScoreBoard () : base(FSpacerType.Vertical, false) {
			// Only the score label and the record row are laid out by the vertical stacking. The
			// background, coin panel, level panel and tap label are added with AddStaticChild, and
			// their positions are set by hand below.
			this._themeManager = ThemeManager.instance;
			this.spacing = Defines.GUI_SPACING * 0;
			this.marginTop = Defines.GUI_SPACING * 2;
			this.marginBottom = Defines.GUI_SPACING * 2;
			this._scoreLabel = new FLabel("Font_Huge", "0");
			this._scoreLabel.scale = 0.35f;
            this.AddChild(this._scoreLabel);
			this._recordLabelContainer = new FSpacer(FSpacerType.Horizontal, false);
			this.AddChild(this._recordLabelContainer);
			this._recordLabel = new NMLabel(Assets.font, string.Empty, Defines.textFontSize);
			this._recordLabel.color = ThemeManager.instance.textColor;
			this._recordLabelContainer.AddChild(this._recordLabel);
			this._recordLabelContainer.UpdatePositions();
            // The layout has to run before the background is made, so that this.height already
            // covers the score and record rows that the background copies.
            this.UpdatePositions();

            this._background = new FSliceSprite("Shadow", this.width + Defines.GUI_SPACING, this.height, 10.0f, 10.0f, 10.0f, 10.0f);
            // The width is fixed at 240, overriding the value passed to the constructor. The board
            // width is then set to match, and the labels use it as their fitting width.
            this._background.width = 240.0f;
            this._background.height = this.height;
            this.AddStaticChild(this._background);
            this._background.MoveToBack();
            this.width = this._background.width;

			this.y = this._hiddenY;
			this._recordLabel.alpha = 0.0f;
			this.scoreBoardState = ScoreBoardStates.Hidden;

			this._coinSpacer = new FSpacer(FSpacerType.Vertical, false);
			this._coinSpacer.spacing = Defines.GUI_SPACING * 1;
			this._coinSpacer.marginTop = Defines.GUI_SPACING * 2;
			this._coinSpacer.marginBottom = Defines.GUI_SPACING * 2;
			this._labelCollected = new NMLabel(Assets.font, TextManager.GetInstance().GetText("BONUS_COINS"), Defines.textFontSizeSmall);
			// Shrinks the bonus text to the background width minus two spacings of padding.
			Effects.ScaleToFitWidth(this._labelCollected, this._background.width - Defines.GUI_SPACING * 2.0f);
			this._labelCollected.shouldDestroyOnRemoveFromStage = false;
            this._coinSpacer.AddChild(this._labelCollected);
			this._buttonTripleCoins = new ButtonUpgrade(ButtonUpgradeModes.Triple_Coins, ThemeManager.instance.buttonColor);
            this._coinSpacer.AddChild(this._buttonTripleCoins);
            this._coinSpacer.UpdatePositions();
            // Starts the coin panel just below the background with a gap of two spacings.
            // ShowCoinSpacer sets its y again each time it is shown.
            this._coinSpacer.y = -this._background.height * 0.5f - this._coinSpacer.height * 0.5f - Defines.GUI_SPACING * 2;
            this.AddStaticChild(this._coinSpacer);
            
			this._backgroundCoinSpacer = new FSliceSprite("Shadow", this.width + Defines.GUI_SPACING, this.height, 10.0f, 10.0f, 10.0f, 10.0f);
            this._backgroundCoinSpacer.width = 240.0f;
            this._backgroundCoinSpacer.height = this._coinSpacer.height;
            this._coinSpacer.AddStaticChild(this._backgroundCoinSpacer);
            this._backgroundCoinSpacer.MoveToBack();

			showLevelProgress = Core.gameMode == GameModes.Levels;
			this._levelSpacer = new FSpacer(FSpacerType.Vertical, false);
			this._levelSpacer.spacing = Defines.GUI_SPACING * 2;
            this._levelSpacer.marginTop = Defines.GUI_SPACING * 2;
            this._levelSpacer.marginBottom = Defines.GUI_SPACING * 2;
            this._levelProgress = new LevelProgress();
			// Uses level 1 as a start value until ShowGame resets the panel to
			// Stats.instance.currentLevel.
			this._levelProgress.Reset(1);
            this._levelLabelContainer = new FSpacer(FSpacerType.Horizontal, false);
            // Placeholder text; ShowLevelProgress replaces it before the label is shown.
            this._levelLabel = new NMLabel(Assets.font, "Level cleared!", Defines.textFontSizeSmall);
            this._levelLabel.color = ThemeManager.instance.textColor;
            this._levelLabelContainer.AddChild(this._levelLabel);
            this._levelLabelContainer.UpdatePositions();
            this._levelSpacer.AddChild(this._levelProgress);
            this._levelSpacer.AddChild(this._levelLabelContainer);
            this._levelSpacer.UpdatePositions();
            this.AddStaticChild(this._levelSpacer);
            
			this._backgroundLevelSpacer = new FSliceSprite("Shadow", this.width + Defines.GUI_SPACING, this.height, 10.0f, 10.0f, 10.0f, 10.0f);
            this._backgroundLevelSpacer.width = 240.0f;
            this._backgroundLevelSpacer.height = this._levelSpacer.height;
            this._levelSpacer.AddStaticChild(this._backgroundLevelSpacer);
            this._backgroundLevelSpacer.MoveToBack();
            
			this._tapToContinueLabel = new NMLabel(Assets.font, TextManager.GetInstance().GetText("TAP_TO_CONTINUE"), Defines.textFontSizeSmall);
			// ShowGame removes this label from its container and ShowTapToContinueLabel adds the
			// same object back, so it is kept across removals rather than rebuilt.
			this._tapToContinueLabel.shouldDestroyOnRemoveFromStage = false;
			this._tapToContinueLabel.alpha = 0;
			this.AddStaticChild(this._tapToContinueLabel);

			this.UpdateColors();

            // _hiddenY puts the board's centre half its height past guiHalfHeight, so the whole
            // board is off the top edge. _gameY pulls it just inside the top, below the safe area.
            // _gameOverY raises the board so the coin panel below it fits. For example, with a
            // background height of 100, a coin panel height of 80 and a spacing of 10, it is 50 +
            // 40 + 10 = 100.
            this._hiddenY = Core.guiHalfHeight + this.height * 0.5f;
            this._gameY = Core.guiHalfHeight - this.height * 0.5f - Core.safeAreaTop;
            this._gameOverY = this._background.height * 0.5f + this._coinSpacer.halfHeight + Defines.GUI_SPACING;
			if (this._levelSpacer != null) {
				// During play the level panel takes the row of the record label, which ShowGame
				// hides.
				this._levelSpacer.y = this._recordLabelContainer.y;
				this._levelSpacerGameY = this._levelSpacer.y;
                // Because the panel is a child of the board and the board stays at _gameY when a
                // level is cleared, this local y puts the panel at half the menu tab height in GUI
                // coordinates.
                this._levelSpacerLevelClearedY = 0 - this._gameY + Menu.instance.tabHeight * 0.5f;
                // Places the level panel directly under the board with a gap of one spacing.
                // ShowLevelFailed uses this position.
                this._levelSpacerLevelFailedY = -this.height * 0.5f - this._levelSpacer.height * 0.5f - Defines.GUI_SPACING;
			}

			// Only the first press in a round counts. If a video is available, the reward arrives
			// through RewardedVideoComplete. Otherwise the panel just slides away. The button is
			// marked used in both cases.
			this._buttonTripleCoins.SignalRelease += delegate {
                if (! _tripleButtonUsed) {
					if (VoodooSauce.IsRewardedVideoAvailable()) {
						AdsManagerInfo.Instance.PlayAdsVideo (RewardedVideoComplete, null);
					} else {
						Go.to(this._coinSpacer, 0.5f, new TweenConfig().setDelay(0.5f).floatProp("x", Core.guiWidth).setEaseType(EaseType.BackOut));
						SoundPlayer.instance.PlaySoundDelayed("Woosh", 0.5f);
					}
                    this._tripleButtonUsed = true;
                }
            };
		}

		private void UpdateColors() {
			this._labelColor = ThemeManager.instance.textColor;
			this._background.color = this._themeManager.menuColor;
			// The score is drawn in bulletColor only while the state is Game. ShowGame calls this
			// before it switches state, so it sets bulletColor itself afterwards.
			this._scoreLabel.color = this.scoreBoardState == ScoreBoardStates.Game ? this._themeManager.bulletColor : this._themeManager.textColor;
			if (this._recordLabel != null) {
				this._recordLabel.color = this._themeManager.textColor;
			}
            this._backgroundCoinSpacer.color = this._themeManager.menuColor;
			if (this._backgroundLevelSpacer != null) {
				this._backgroundLevelSpacer.color = this._themeManager.menuColor;
			}
		}

		/// <summary>
		/// Handles the added to stage.
		/// </summary>
		public override void HandleAddedToStage () {
			base.HandleAddedToStage();
			// Pairs with RemoveListenForUpdate on removal, so Update only runs while the board is
			// on stage.
			this.ListenForUpdate(this.Update);
		}

		/// <summary>
		/// Handles the removed from stage.
		/// </summary>
		public override void HandleRemovedFromStage () {
			this.RemoveListenForUpdate();
			// The record and level labels are dropped here. ShowRecordLabel and ShowLevelProgress
			// rebuild them when they find null.
			if (this._recordLabel != null) {
				this._recordLabel.RemoveFromContainer();
				this._recordLabel = null;
			}
			if (this._levelLabel != null) {
				this._levelLabel.RemoveFromContainer();
				this._levelLabel = null;
			}
			base.HandleRemovedFromStage();
		}

		private void FitRecordLabel() {
			this._recordLabelContainer.UpdatePositions();
			// Stores the scale chosen by the fit, so the pulse in Update swings around it (±2.5%)
			// instead of around 1.
			Effects.ScaleToFitWidth(this._recordLabel, this._background.width - Defines.GUI_SPACING * 2.0f);
			this._recordLabelScale = this._recordLabel.scale;
		}

		private void FitLevelLabel() {
			this._levelLabelContainer.UpdatePositions();
			// This fit scales the container rather than the label, and the level pulse in Update
			// scales the container too.
			Effects.ScaleToFitWidth(this._levelLabelContainer, this._background.width - Defines.GUI_SPACING * 2.0f);
			this._levelLabelScale = this._levelLabelContainer.scale;
		}

        /// <summary>
        /// Show the scoreboard during game play
        /// </summary>
        public void ShowGame () {
			this.UpdateColors();
			// Setting current and destination to the same value turns the colour fade off for the
			// whole round.
			this._labelColorProgress = 0.0f;
			this._labelColorCurrent = 0.0f;
			this._labelColorDest = 0.0f;
			this.isVisible = true;
			if (! this.isOnStage) {
				BallBlastMain.stageGui.AddChild(ScoreBoard.instance);
			}
			this._recordLabelContainer.isVisible = false;
			this._displayedScore = Stats.instance.scoreGame;
			this._scoreLabel.isVisible = true;
			// Scores up to 99,999 are shown in full with group separators, so 12345 becomes
			// "12,345". Larger scores use ToSimpleK.
			if (Stats.instance.scoreGame <= 99999L) {
				this._scoreLabel.text = Stats.instance.scoreGame.ToString("#,##0");
			} else {
				this._scoreLabel.text = Stats.instance.scoreGame.ToSimpleK();
			}
			// 0.25 is the in-game base scale. The bump in Update returns to it, and the game-over
			// layouts grow the label from it to 0.35.
			this._scoreLabel.scale = 0.25f;
			this._scoreLabel.color = ThemeManager.instance.bulletColor;
			this._tapToContinueLabel.RemoveFromContainer();
			this._tapToContinueLabel.color = ThemeManager.instance.tapToStartColor;
			// In level mode the progress bar sits in the score row with its label and background
			// hidden. They only appear at game over.
			if (Core.gameMode == GameModes.Levels) {
				this._levelProgress.Reset(Stats.instance.currentLevel);
				this._levelSpacer.y = this._levelSpacerGameY;
                this._levelSpacer.isVisible = true;
                this._levelLabelContainer.isVisible = false;
				this._backgroundLevelSpacer.isVisible = false;
			} else {
				this._levelSpacer.isVisible = false;
			}
			this._background.isVisible = false;
			// x is reset because Hide shifts the board left by a full GUI width.
			this.x = 0.0f;
			this.y = this._hiddenY;
			Go.to(this, 0.5f, new TweenConfig().floatProp("y", this._gameY).setEaseType(EaseType.BackOut));
			// The coin panel waits off-screen to the left. ShowCoinSpacer slides it to 0, and the
			// button handler and the video reward slide it out to guiWidth.
			this._coinSpacer.x = -Core.guiWidth;
			this._tripleButtonUsed = false;
					
			this.scoreBoardState = ScoreBoardStates.Game;
			return;
		}

		private void AddRays(FSpacer spacer) {
            // Each ray sprite is added behind the spacer's content with a random angle. It fades
            // to 0.2 after 0.5 s, turns for 2.5 s, then fades out from 2.25 s and is removed. The
            // first turns +180° and the second −230°, so they spin apart.
            FSprite rays1 = new FSprite("Particles/Rays");
            rays1.scale = 5.0f;
            rays1.shader = FShader.Additive;
			spacer.AddChild(rays1);
            rays1.MoveToBack();
            rays1.alpha = 0.0f;
            rays1.rotation = NMRandom.Float(360.0f);
			Go.to(rays1, 0.25f, new TweenConfig().setDelay(0.5f).floatProp("alpha", 0.2f));
            Go.to(rays1, 2.5f, new TweenConfig().floatProp("rotation", rays1.rotation + 180.0f));
			Go.to(rays1, 0.25f, new TweenConfig().setDelay(2.25f).floatProp("alpha", 0.0f).removeWhenComplete());
            FSprite rays2 = new FSprite("Particles/Rays");
            rays2.scale = 5.0f;
            rays2.shader = FShader.Additive;
			spacer.AddChild(rays2);
            rays2.MoveToBack();
            rays2.alpha = 0.0f;
            rays2.rotation = NMRandom.Float(360.0f);
			Go.to(rays2, 0.25f, new TweenConfig().setDelay(0.5f).floatProp("alpha", 0.2f));
			Go.to(rays2, 2.5f, new TweenConfig().floatProp("rotation", rays2.rotation - 180.0f - 50.0f));
			Go.to(rays2, 0.25f, new TweenConfig().setDelay(2.25f).floatProp("alpha", 0.0f).removeWhenComplete());
		}

        private void ShowTapToContinueLabel(float yPos) {
            this._tapToContinueLabel.y = yPos;
			this._tapToContinueLabel.text = TextManager.GetInstance().GetText("TAP_TO_CONTINUE");
			this.AddStaticChild(this._tapToContinueLabel);
            this._tapToContinueLabel.alpha = 0;
			// The prompt only fades in after 4 s, so the result animations come first.
			Go.to(this._tapToContinueLabel, 0.5f, new TweenConfig().setDelay(4.0f).floatProp("alpha", 1.0f).setEaseType(EaseType.BackOut));
		}

        private void ShowRecordLabel(float delay) {
            this._labelColorProgress = -delay;
            this._labelColorCurrent = 0.0f;
            // The colour fade waits 0.65 s, then moves the score from bulletColor to textColor.
            this._labelColorProgressDelay = 0.65f;
            this._labelColorDest = 1.0f;
            string text = string.Format(TextManager.GetInstance().GetText("BEST_SCORE"), Stats.instance.scoreRecord);
			this._colorshiftRecordLabel = false;
			// The checks run in order: all-time record, then daily record, then session record.
			// Each needs the previous record to be above 0, so a first ever score is not
			// announced. For example, a last score of 500 against a previous best of 400 gives
			// NEW_RECORD and turns the pulse on.
			if (Stats.instance.scoreLast > Stats.instance.scoreRecordPrevious && Stats.instance.scoreRecordPrevious > 0) {
                text = string.Format(TextManager.GetInstance().GetText("NEW_RECORD"));
				this._colorshiftRecordLabel = true;
			} else if (Stats.instance.scoreLast > Stats.instance.scoreDailyRecordPrevious && Stats.instance.scoreDailyRecordPrevious > 0) {
                text = string.Format(TextManager.GetInstance().GetText("DAILY_RECORD"));
				this._colorshiftRecordLabel = true;
			} else if (Stats.instance.scoreLast > Stats.instance.scoreSessionRecordPrevious && Stats.instance.scoreSessionRecordPrevious > 0) {
                text = string.Format(TextManager.GetInstance().GetText("SESSION_RECORD"));
				this._colorshiftRecordLabel = true;
			} else {
				if (Stats.instance.scoreRecord > 99999L) {
                    text = string.Format(TextManager.GetInstance().GetText("BEST_SCORE"), Stats.instance.scoreRecord.ToSimpleK());
				} else {
                    text = string.Format(TextManager.GetInstance().GetText("BEST_SCORE"), Stats.instance.scoreRecord.ToString("#,##0"));
				}
				this._colorshiftRecordLabel = false;
			}
			// The label is rebuilt with the new text rather than retexted. The fit below then sets
			// _recordLabelScale for the pulse.
			if (this._recordLabel != null) {
				this._recordLabel.RemoveFromContainer();
				this._recordLabel = null;
			}
			if (this._recordLabel == null) {
				this._recordLabel = new NMLabel(Assets.font, text, Defines.textFontSize);
				this._recordLabelContainer.AddChild(this._recordLabel);
			}
			this._recordLabelContainer.isVisible = true;
			this._recordLabelContainer.scale = 1.0f;
			this._recordLabel.color = ThemeManager.instance.textColor;
			this.FitRecordLabel();
			this._recordLabel.alpha = 0;
			Go.to(this._recordLabel, 0.25f, new TweenConfig().setDelay(delay).floatProp("alpha", 1.0f).setEaseType(EaseType.Linear));
        }

        private void ShowLevelProgress(float delay, float yPos, string text) {
            // The label and its background fade in 0.25 s after the slide starts.
            Go.to(this._levelSpacer, 0.5f, new TweenConfig().setDelay(delay).floatProp("y", yPos).setEaseType(EaseType.BackOut));
            if (this._levelLabel == null) {
                this._levelLabel = new NMLabel(Assets.font, string.Empty, Defines.textFontSizeSmall);
                this._levelLabelContainer.AddChild(this._levelLabel);
            }
            this._levelLabelContainer.isVisible = true;
            this._levelLabelContainer.scale = 1.0f;
            this._levelLabel.text = text;
            this._levelLabel.color = ThemeManager.instance.textColor;
            this._levelLabel.alpha = 0;
            this.FitLevelLabel();
            Go.to(this._levelLabel, 0.25f, new TweenConfig().setDelay(delay + 0.25f).floatProp("alpha", 1.0f).setEaseType(EaseType.Linear));
            this._backgroundLevelSpacer.isVisible = true;
            this._backgroundLevelSpacer.alpha = 0;
            Go.to(this._backgroundLevelSpacer, 0.25f, new TweenConfig().setDelay(delay + 0.25f).floatProp("alpha", 1.0f).setEaseType(EaseType.Linear));
        }

        private void ShowCoinSpacer(float yPos) {
            this._coinSpacer.y = yPos;
            this._labelCollected.text = TextManager.GetInstance().GetText("BONUS_COINS");
            this._buttonTripleCoins.UpdateLabels(Stats.instance.coinsCollectedGame * 2);
			// The offer slides in only when the round gave at least 5 coins and a video is ready.
			// Otherwise the panel stays parked off-screen where ShowGame put it.
			if (Stats.instance.coinsCollectedGame >= 5 && VoodooSauce.IsRewardedVideoAvailable()) {
				Go.to(this._coinSpacer, 0.5f, new TweenConfig().setDelay(0.75f).floatProp("x", 0).setEaseType(EaseType.BackOut));
				SoundPlayer.instance.PlaySoundDelayed("Woosh", 0.75f);
			}
        }

        /// <summary>
        /// level was cleared in level mode, show level cleared
        /// </summary>
        /// <param name="delay">Delay.</param>
        private void ShowLevelCleared(float delay) {
            // The board itself does not move here; only the level panel does. No record label or
            // coin offer is shown for a cleared level.
            SoundPlayer.instance.PlaySoundDelayed("Woosh", delay);
            string text = string.Format(TextManager.GetInstance().GetText("LEVEL_CLEARED"), Stats.instance.currentLevel);
            this.ShowLevelProgress(delay, this._levelSpacerLevelClearedY, text);
            this._colorshiftLevelLabel = true;
            // Puts the prompt under the level panel with a gap of four spacings.
            this.ShowTapToContinueLabel(this._levelSpacerLevelClearedY - this._levelSpacer.halfHeight - this._tapToContinueLabel.height * 0.5f - Defines.GUI_SPACING * 4);
            this.AddRays(this._levelSpacer);
        }

        /// <summary>
        /// Level was failed in level mode, show percentage
        /// </summary>
        /// <param name="delay">Delay.</param>
        private void ShowLevelFailed(float delay) {
            string text = string.Format(TextManager.GetInstance().GetText("LEVEL_COMPLETED"), this._levelProgress.percentage);
            // The level panel starts 0.25 s early, so its label and background fade in at delay
            // together with the board.
            this.ShowLevelProgress(delay - 0.25f, this._levelSpacerLevelFailedY, text);
            this._colorshiftLevelLabel = false;
            // Stacks the coin panel under both the background and the level panel with two
            // spacings. For example, a background height of 100, a level panel height of 60 and a
            // coin panel height of 80 give −50 − 60 − 40 − 20 = −170.
            this.ShowCoinSpacer(-this._background.height * 0.5f - this._levelSpacer.height - this._coinSpacer.height * 0.5f - Defines.GUI_SPACING * 2);
            this.ShowTapToContinueLabel(this._coinSpacer.y - this._coinSpacer.halfHeight - this._tapToContinueLabel.height * 0.5f - Defines.GUI_SPACING * 4);
            this.ShowRecordLabel(delay);
            this._scoreLabel.isVisible = true;
            if (Stats.instance.scoreLast <= 99999L) {
                this._scoreLabel.text = Stats.instance.scoreLast.ToString("#,##0");
            } else {
                this._scoreLabel.text = Stats.instance.scoreLast.ToSimpleK();
            }
            // The score grows from the in-game scale of 0.25 to 0.35 while the board moves to
            // _gameOverY.
            Go.to(this._scoreLabel, 0.5f, new TweenConfig().setDelay(delay).floatProp("scale", 0.35f).setEaseType(EaseType.BackOut));
            Go.to(this, 0.5f, new TweenConfig().setDelay(delay).floatProp("y", this._gameOverY).setEaseType(EaseType.BackOut));
            SoundPlayer.instance.PlaySoundDelayed("Woosh", delay);
            this._background.isVisible = true;
            this._background.alpha = 0;
            Go.to(this._background, 0.25f, new TweenConfig().setDelay(delay).floatProp("alpha", 1.0f).setEaseType(EaseType.Linear));
        }

        private void ShowGameOverClassic(float delay) {
            this._labelCollected.text = TextManager.GetInstance().GetText("BONUS_COINS");
			// Without a level panel, the coin offer sits right under the background, as in the
			// constructor.
			this.ShowCoinSpacer((-this._background.height * 0.5f - this._coinSpacer.height * 0.5f - Defines.GUI_SPACING * 2));
			this.ShowTapToContinueLabel(this._coinSpacer.y - this._coinSpacer.halfHeight - this._tapToContinueLabel.height * 0.5f - Defines.GUI_SPACING * 4);
            this.ShowRecordLabel(delay);
            this._scoreLabel.isVisible = true;
            if (Stats.instance.scoreLast <= 99999L) {
                this._scoreLabel.text = Stats.instance.scoreLast.ToString("#,##0");
            } else {
                this._scoreLabel.text = Stats.instance.scoreLast.ToSimpleK();
            }
            Go.to(this._scoreLabel, 0.5f, new TweenConfig().setDelay(delay).floatProp("scale", 0.35f).setEaseType(EaseType.BackOut));
            Go.to(this, 0.5f, new TweenConfig().setDelay(delay).floatProp("y", this._gameOverY).setEaseType(EaseType.BackOut));
            SoundPlayer.instance.PlaySoundDelayed("Woosh", delay);
            this._background.isVisible = true;
            this._background.alpha = 0;
            Go.to(this._background, 0.25f, new TweenConfig().setDelay(delay).floatProp("alpha", 1.0f).setEaseType(EaseType.Linear));
        }

		/// <summary>
		/// Show score board
		/// </summary>
		public void ShowGameOver(float delay = 0.0f) {
			this.UpdateColors();
			if (! this.isOnStage) {
            	BallBlastMain.stageGui.AddChild(ScoreBoard.instance);
			}
            if (showLevelProgress) {
                // Progress is refreshed before isFull is read, so the choice reflects the round
                // that just ended.
                this._levelProgress.UpdateProgress();
				this._levelProgress.Update();
                if (this._levelProgress.isFull) {
                    this.ShowLevelCleared(delay);
                } else {
                    this.ShowLevelFailed(delay);
                }
            } else {
				this.ShowGameOverClassic(delay);
            }
			// The state is set after the layout. The update that the layout's tweens feed into is
			// driven by Update and IncScore checks, which read this state.
			this.scoreBoardState = ScoreBoardStates.Game_Over;
			return;
		}

		/// <summary>
		/// Hide this instance.
		/// </summary>
		public void Hide () {
			if (this._recordLabel != null) {
				this._recordLabel.RemoveFromContainer();
				this._recordLabel = null;
			}
			if (this._levelLabel != null) {
				this._levelLabel.RemoveFromContainer();
				this._levelLabel = null;
			}

			// The shift is relative to the current x. ShowGame puts x back to 0.
			this.x = this.x - Core.guiWidth;
			this.y = this._hiddenY;
			this.scoreBoardState = ScoreBoardStates.Hidden;
			this.isVisible = false;
        }

		/// <summary>
		/// Incs the score.
		/// </summary>
		/// <param name="amount">Amount.</param>
		public void IncScore (int amount) {
			// Points arriving outside the Game state are ignored, so the final number shown comes
			// from the game-over layouts.
			if (this.scoreBoardState == ScoreBoardStates.Game) {
				this._displayedScore += amount;
				if (this._displayedScore <= 99999L) {
                	this._scoreLabel.text = this._displayedScore.ToString("#,##0");
				} else {
                	this._scoreLabel.text = this._displayedScore.ToSimpleK();
				}
				// A bump that is already running is not restarted, so quick hits do not make the
				// label jitter.
				if (! this._bumpingScore && this._displayedScore > 0) {
					this._bumpingScore = true;
					this._bumpProgress = 0.0f;
				}
			}
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		public void Update () {
			if (this.stage == null) {
				return;
			}
			// The fade only runs while current differs from destination. ShowGame sets both to 0,
			// and ShowRecordLabel sets the destination to 1.
			if (this._labelColorCurrent != this._labelColorDest) {
				if (this._labelColorProgressDelay > 0) {
					this._labelColorProgressDelay -= Core.time;
				} else {
					this._labelColorCurrent = NMMath.Merge(this._labelColorCurrent, this._labelColorDest, 2.0f * Core.time);
					this._labelColor = Color.Lerp(ThemeManager.instance.bulletColor, ThemeManager.instance.textColor, this._labelColorCurrent);
					this._scoreLabel.color = this._labelColor;
				}
			}
			if (this._colorshiftRecordLabel && this._recordLabel != null) {
				// The progress advances 5 radians per second, so one pulse lasts about 1.26 s.
				// Color.Lerp clamps t, so during the negative half of the sine the colour rests at
				// _labelColor.
				this._colorShiftProgress += Core.time * 5.0f;
				this._recordLabel.color = Color.Lerp(this._labelColor, ThemeManager.instance.gameOverHightLightColor, Mathf.Sin(this._colorShiftProgress));
				this._recordLabel.scale = _recordLabelScale + Mathf.Sin(this._colorShiftProgress) * _recordLabelScale * 0.025f;
			}
            if (this._colorshiftLevelLabel && this._levelLabel != null) {
                this._colorShiftLevelProgress += Core.time * 5.0f;
                this._levelLabel.color = Color.Lerp(this._labelColor, ThemeManager.instance.gameOverHightLightColor, Mathf.Sin(this._colorShiftLevelProgress));
                this._levelLabelContainer.scale = _levelLabelScale + Mathf.Sin(this._colorShiftLevelProgress) * _levelLabelScale * 0.025f;
            }
			if (this._bumpingScore) {
				this._bumpProgress += Core.time * 5.0f;
				// The progress goes from 0 to 1 in 0.2 s. The sine raises the scale from 0.25 to
				// 0.30 at the halfway point and back, and the last step snaps it to exactly 0.25.
				this._scoreLabel.scale = 0.25f + (Mathf.Sin(this._bumpProgress * Mathf.PI) * 0.05f);
				if (this._bumpProgress >= 1.0f) {
					this._scoreLabel.scale = 0.25f;
					this._bumpingScore = false;
					this._bumpProgress = 0.0f;
				}
			}
		}
	}
}
