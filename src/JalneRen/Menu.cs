/*
 * Singleton menu screen that holds a tilted logo with record and level stats, a tutorial, a top
 * button bar and four upgrade tabs, and slides them on and off screen. The tab spacer is added to
 * BallBlastMain.stageTabs, apart from the menu, which goes on stageGui, so the two are shown and
 * hidden separately. Open and Close either snap each piece into place or start Go tweens and set
 * menuState. Update advances Opening or Closing to its end state after 0.3 seconds of Core.time
 * and hides everything on Closed. Stats, theme and language changes only set _labelsAreDirty, and
 * Update rebuilds the labels at most once per frame.
 */
using System;
using UnityEngine;

namespace JalneRen
{
	public class Menu:FContainer
	{
		#region Singleton

		/// <summary>
		/// Created on first access to instance; Open adds this same object to the stage.
		/// </summary>
		private static Menu _instance = null;

		#endregion

		#region Private Varaibles

		private FContainer _logoContainer;
		private FSliceSprite _logoBackground;
		private FSprite _logoShadow;
		private FSprite _logo;
		/// <summary>
		/// Logo tween targets: open is on screen, close is above the top edge.
		/// </summary>
		private float _logoOpenY, _logoCloseY;

		private FSpacer _statContainer;

		private FSpacer _recordSpacer;
		private FSprite _recordBadge;
		private FLabel _recordLabel;

		private FSpacer _levelSpacer;
		private NMLabel _levelLabel;
		/// <summary>
		/// Seconds accumulated while in Levels mode; drives the record and level crossfade in
		/// Update.
		/// </summary>
		private float _statsProgress = 0f;


		private TabManager _tabManager;
		private FSpacer _tabSpacer;
		private Tab _tabFireFrequency, _tabFirePower, _tabCoins, _tabOffline;
		/// <summary>
		/// Tween targets for _tabSpacer; closed lies below open by the full tab height.
		/// </summary>
		private float _tabsOpenY, _tabsClosedY;

		public MenuStates menuState = MenuStates.Closed;

		/// <summary>
		/// Seconds since the last Open or Close started; compared against 0.3 in Update.
		/// </summary>
		private float _progress = 0f;

		private Tutorial _tutorial;

		private ButtonBar _buttonBar;
		private float _buttonBarOpenY;
		private float _buttonBarCloseY;

		private UpgradeTutorial _upgradeTutorial;

		private ProgressIndicator _progressIndicator;

		/// <summary>
		/// Set by events and by Open; Update calls UpdateLabels once and clears it, so several
		/// changes in one frame cause one rebuild.
		/// </summary>
		private bool _labelsAreDirty = false;

		/// <summary>
		/// Starts at -1 so the first Update always sees a change and refreshes the tab contents.
		/// </summary>
		private long _lastCheckedCoinBalance = -1L;

		#endregion

		#region Public Variables

		/// <summary>
		/// True while a dialog started from the button bar is shown; cleared by each dialog's close
		/// handler or by OnSettingsClosed.
		/// </summary>
		public bool dialogOpen;

		#endregion

		public Menu():base()
		{
			_logoContainer = new FContainer();

			// The shadow is a second copy of the logo, offset 3 down and 3 right, and added first
			// so it draws behind the logo.
			_logoShadow = new FSprite("Logo");
			_logoShadow.color = ThemeManager.instance.shadowColor;
			_logoShadow.x = 3f;
			_logoShadow.y = -3f;
			_logoContainer.AddChild(_logoShadow);
			_logo = new FSprite("Logo");
			_logoContainer.AddChild(_logo);
			_logoContainer.rotation = -10f;

			_statContainer = new FSpacer(FSpacerType.Horizontal, false);

			_recordSpacer = new FSpacer(FSpacerType.Horizontal, false);
			_recordSpacer.marginTop = Defines.GUI_SPACING;
			_recordSpacer.spacing = Defines.GUI_SPACING;

			_recordBadge = new FSprite("Crown");
			_recordSpacer.AddChild(_recordBadge);

			_recordLabel = new FLabel("Font_Big", "0");
			_recordLabel.y = -3f;
			_recordSpacer.AddChild(_recordLabel);
			_recordSpacer.UpdatePositions();
			_statContainer.AddChild(_recordSpacer);

			_statContainer.UpdatePositions();
			_logoContainer.AddChild(_statContainer);
			_statContainer.x = 0;
			// Places the stats row under the logo: half the logo height, half the record row
			// height and one spacing below the logo centre.
			_statContainer.y = -_logo.height * 0.5f - _recordSpacer.halfHeight - Defines.GUI_SPACING;

			_levelSpacer = new FSpacer(FSpacerType.Horizontal, false);
			_levelLabel = new NMLabel(Assets.font, "Level 1", Defines.textFontSize);

			_levelSpacer.AddChild(_levelLabel);
			_statContainer.AddChild(_levelSpacer);


			_logoBackground = new FSliceSprite("Shadow", 0, 0, 10, 10, 10, 10);
			_logoBackground.width = 240;
			_logoBackground.height = 90;
			_logoBackground.y = 0;
			_logoBackground.alpha = 0f;

			_logoContainer.AddChild(_logoBackground);
			_logoBackground.MoveToBack();

			AddChild(_logoContainer);
			// With guiHalfHeight 480, for example, the logo rests at 264 and starts or ends at
			// 570, above the screen.
			_logoContainer.y = Core.guiHalfHeight * 0.55f;
			_logoOpenY = _logoContainer.y;
			_logoCloseY = Core.guiHalfHeight + 90;

			// Tutorial, button bar and tabs are built in this order, so later children draw above
			// earlier ones.
			CreateTutorial();

			CreateButtonBar();

			CreateTabs();

			UpdateColors();

			// UpdateColors does nothing while off stage, so Open calls it again after adding the
			// menu.
			ThemeManager.instance.ThemeSwitched += UpdateColors;

			ListenForUpdate(Update);

			Stats.instance.StatsUpdated += () =>
			{
				_labelsAreDirty = true;
			};

			// After any completed purchase, the purchase buttons go if the player is now premium,
			// and the extra-lives product also refills and shows the hearts. The progress
			// indicator is hidden in every case.
			VoodooSauceManager.instance.PurchaseEnded += (productId) =>
			{
				if (VoodooSauce.IsPremium())
                {
                    _buttonBar.RemovePurchaseButtons();
                }

                if (productId == VoodooSauceManager.extraLivesProductId)
                {
                    HeartBar.instance.ShowHearts(5f, 0f);
                    BallBlastGame.instance.CreateHeartsBurst();
                }

                HideProgressIndicator();
			};
            
            VoodooSauceManager.instance.PurchaseFailed += (productId) =>
            {
                if (VoodooSauce.IsPremium())
                {
                    _buttonBar.RemovePurchaseButtons();
                }
                
                HideProgressIndicator();
            };

            
            // If purchasing cannot start at all, the purchase buttons are removed regardless of
            // premium state.
            VoodooSauceManager.instance.InitializeFailure += (errorMessage) =>
            {
                _buttonBar.RemovePurchaseButtons();
            };
            
		}

		#region Properties

		/// <summary>
		/// The first access runs the constructor, which reads ThemeManager, Core, Stats and other
		/// singletons, so they must be ready by then.
		/// </summary>
		public static Menu instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Menu();
				}
				return _instance;
			}
		}

		public float tabHeight
		{
			get
			{
				// Full height of a tab: its content area plus the strip holding the tab button.
				return _tabFireFrequency.height + _tabFireFrequency.tabHeight;
			}
		}

		#endregion

		public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
		{
			base.Redraw(shouldForceDirty, shouldUpdateDepth);
		}

		private void CreateTabs()
		{
			// The safe area at the bottom is added so the tab contents clear it.
			float tabsHeight = 100f + Core.safeAreaBottom;

			_tabSpacer = new FSpacer(FSpacerType.Horizontal, false);		

			// Each tab's button sits to the right of the previous one, at the previous tabX plus
			// half its tabWidth. Only this first tab starts enabled; CheckTabUnlocks enables the
			// rest.
			_tabFireFrequency = new TabFireFrequency("Button_Speed", -Core.guiHalfWidth + (Defines.GUI_SPACING), Core.guiWidth, tabsHeight, RXColor.GetColorFromHex(0xFF5A00));
			_tabFireFrequency.CreateContent();
			_tabSpacer.AddChild(_tabFireFrequency);

			_tabFirePower = new TabFirePower("Button_Power", _tabFireFrequency.tabX + _tabFireFrequency.tabWidth * 0.5f, Core.guiWidth, tabsHeight, RXColor.GetColorFromHex(0xCA07E8));
			_tabFirePower.CreateContent();
			_tabFirePower.SetEnabled(false);
			_tabSpacer.AddChild(_tabFirePower);

			_tabCoins = new TabCoins("Button_Coins", _tabFirePower.tabX + _tabFirePower.tabWidth * 0.5f, Core.guiWidth, tabsHeight, RXColor.GetColorFromHex(0x097AFF));
			_tabCoins.CreateContent();
			_tabCoins.SetEnabled(false);
			_tabSpacer.AddChild(_tabCoins);

			_tabOffline = new TabOffline("Button_Offline", _tabCoins.tabX + _tabCoins.tabWidth * 0.5f, Core.guiWidth, tabsHeight, RXColor.GetColorFromHex(0xFFDC03));
			_tabOffline.CreateContent();
			_tabOffline.SetEnabled(false);
			_tabSpacer.AddChild(_tabOffline);

			_tabManager = new TabManager();
			_tabManager.AddTab(_tabFireFrequency);
			_tabManager.AddTab(_tabFirePower);
			_tabManager.AddTab(_tabCoins);
			_tabManager.AddTab(_tabOffline);

			// Stats take the same colour as the first tab, which is the one shown at start.
			SetStatsColor(RXColor.GetColorFromHex(0xFF5A00));

			_tabFireFrequency.MoveToFront();

			// Aligns the spacer's bottom with the screen bottom. The closed position is lower by
			// the content height plus the tab strip, which moves the whole tab below the screen.
			_tabSpacer.y = (0f - Core.guiHalfHeight) + _tabFireFrequency.height * 0.5f;
			_tabsOpenY = _tabSpacer.y;
			_tabsClosedY = (_tabSpacer.y - tabsHeight - _tabFireFrequency.tabHeight);
		}

		private void CreateButtonBar()
		{
			_buttonBar = new ButtonBar();

			AddChild(_buttonBar);

			// Left edge plus half a button and one spacing; vertically below the top safe area
			// with two spacings of margin.
			_buttonBar.x = ((-Core.guiHalfWidth) + ( _buttonBar.buttonHeight * 0.5f) + Defines.GUI_SPACING);
			_buttonBar.y = (Core.guiHalfHeight - (_buttonBar.buttonHeight * 0.5f) - Core.safeAreaTop) - (Defines.GUI_SPACING * 2);

			_buttonBarOpenY = _buttonBar.y;
			// One button height above the top edge, so the bar is fully hidden when closed.
			_buttonBarCloseY = Core.guiHalfHeight + _buttonBar.buttonHeight;


			if (_buttonBar.themesButton != null)
			{				
				// Pressing queues an interstitial ad without waiting for it, then shows the themes
				// dialog on stageTabs. Coin and heart bars are moved to the front so they stay
				// above the dialog.
				_buttonBar.themesButton.SignalPress += (button) =>
				{
					AdsManagerInfo.Instance.AddInsertScreenAds(() =>
                    {
                        // Don't wait for the ad here
                    });
                    
					Dialog dialog = new DialogThemes();
					dialog.Show(DialogAnimations.SlideDown);
					BallBlastMain.stageTabs.AddChild(dialog);
					dialogOpen = true;
					CoinBar.instance.MoveToFront();
					HeartBar.instance.MoveToFront();

					// On close the dialog removes itself and the new-themes badge is refreshed, as
					// a theme may have been viewed.
					dialog.DialogClosed += (d) => {
						dialogOpen = false;
						d.RemoveFromContainer();
						_buttonBar.UpdateNewThemesBadge();
					};
				};
			}


			if (_buttonBar.cannonsButton != null)
			{
				_buttonBar.cannonsButton.SignalPress += (button) =>
				{
					AdsManagerInfo.Instance.AddInsertScreenAds(() =>
					{
                        // Don't wait for the ad here
                    });
                    
					Dialog dialog = new DialogCannons();
					dialog.Show(DialogAnimations.SlideDown);
					BallBlastMain.stageTabs.AddChild(dialog);
					dialogOpen = true;
					CoinBar.instance.MoveToFront();
					HeartBar.instance.MoveToFront();

					dialog.DialogClosed += (d) => {
						dialogOpen = false;
						d.RemoveFromContainer();
						_buttonBar.UpdateNewCannonsBadge();
					};
				};
            }


			if (_buttonBar.buttonSound != null)
			{
				_buttonBar.UpdateSoundButton();
				
				// Toggles sound effects, saves the setting and sets the "Sound FXs" volume to 0 or
				// 1 to match it.
				_buttonBar.buttonSound.SignalRelease += (FButton button) => {
					Settings.instance.soundFxOn = !Settings.instance.soundFxOn;
					Settings.instance.Save();
					SoundPlayer.instance.SetVolume("Sound FXs", (Settings.instance.soundFxOn == false) ? 0.0f : 1.0f);
					_buttonBar.UpdateSoundButton();
				};				
			}


			// Unlike the other buttons this one has no null check, so ButtonBar must always create
			// buttonLanguage.
			_buttonBar.buttonLanguage.SignalRelease += (FButton button) => {
				_buttonBar.Close(false);

				Dialog dialog = new DialogLanguage();
				dialog.Show(DialogAnimations.SlideDown);
				BallBlastMain.stageTabs.AddChild(dialog);
				dialogOpen = true;
				dialog.DialogClosed += (d) => {
					dialogOpen = false;
					d.RemoveFromContainer();
					// The language dialog's close handler rebuilds the text that depends on the
					// current language.
					UpdateLanguage();
				};
			};


		}

		public void OnSettingsClosed()
		{
			dialogOpen = false;
		}

		/// <summary>
		/// Only refreshes tab contents; positions and menuState are left unchanged.
		/// </summary>
		public void Reset()
		{
			_tabManager.UpdateContents();
		}

		public void SwitchToFirstTab()
		{
			_tabManager.SwitchToTab(_tabFireFrequency);
		}

		private void CreateTutorial()
		{
			_tutorial = new Tutorial();
			_tutorial.y = -10;

			AddChild(_tutorial);
		}

		/// <summary>
		/// Refreshes the button bar's progress and both new-item badges; Open calls it each time
		/// the menu opens.
		/// </summary>
		public void UpdateProgress()
		{
			_buttonBar.UpdateProgress();
			_buttonBar.UpdateNewThemesBadge();
			_buttonBar.UpdateNewCannonsBadge();
		}

		private void UpdateColors()
		{
			// Only updates while the menu is on stage.
			if (_isOnStage)
			{
				_buttonBar.UpdateColors();
				_logoShadow.color = ThemeManager.instance.shadowColor;
				_logoBackground.color = ThemeManager.instance.menuColor;
				_labelsAreDirty = true;
			}
		}

		private void UpdateLanguage()
		{
			if (_tutorial != null)
			{
				// The tutorial is destroyed and rebuilt so its text is created again in the new
				// language; the new one starts at x 0.
				_tutorial.Destroy();
				_tutorial.RemoveFromContainer();
				_tutorial = null;
			}

			CreateTutorial();

			_tabManager.UpdateContents();


			_labelsAreDirty = true;
		}

		public void SetStatsColor(Color col)
		{
			_recordBadge.color = col;
			_recordLabel.color = col;

			if (_levelLabel != null)
            {
                _levelLabel.color = col;
            }
		}

		/// <summary>
		/// Unlocks form a chain: one fire-frequency upgrade enables fire power, one fire-power
		/// upgrade enables coins, and one coin upgrade enables offline. Tabs are only ever enabled
		/// here, never disabled.
		/// </summary>
		public void CheckTabUnlocks()
		{
			if (Stats.instance.bulletFrequencyUpgradesBought >= 1)
			{
				_tabFirePower.SetEnabled(true);
			}

            if (Stats.instance.bulletPowerUpgradesBought >= 1)
			{
				_tabCoins.SetEnabled(true);
			}
            
            if (Stats.instance.coinUpgradesBought >= 1)
			{
				_tabOffline.SetEnabled(true);
			}
		}

		private void UpdateRecord()
		{
			// The record row is hidden until a record above 0 exists; 1234567 shows as "1,234,567"
			// with the culture's group separator.
			_recordSpacer.isVisible = Stats.instance.scoreRecord > 0;
			_recordLabel.text = string.Empty + Stats.instance.scoreRecord.ToString("#,##0");
			_recordSpacer.UpdatePositions();
			_recordSpacer.alpha = 1;

			// The "LEVEL" text is a format string whose {0} receives the current level.
			_levelLabel.text = string.Format(TextManager.GetInstance().GetText("LEVEL"),
			                                 Stats.instance.currentLevel);

			// Resets the crossfade to show the record; Update fades towards the level later.
			_levelLabel.alpha = 0;
		}

		public void UpdateLabels()
		{
			UpdateRecord();
			_tabManager.UpdateContents();
		}

		public void OpenTabs()
		{
			// The tabs always start from below the screen. They slide up, after a 0.5 s delay and
			// over 0.25 s, only once the player has played and has coins or has bought a frequency
			// upgrade; otherwise they stay below the screen though visible.
			_tabSpacer.y = _tabsClosedY;
			_tabSpacer.isVisible = true;


			if ((Stats.instance.gamesPlayed > 0 && Stats.instance.coinsBalance > 0)
			                || Stats.instance.bulletFrequencyUpgradesBought > 0)
			{
				CheckTabUnlocks();
				Go.to(_tabSpacer, 0.25f, new TweenConfig().setDelay(0.5f).floatProp("y", _tabsOpenY).setEaseType(EaseType.SineOut));
			}

			_progress = 0;
			menuState = MenuStates.Opening;

			// A free upgrade is checked before the labels refresh, so any resulting change shows
			// at once.
			Stats.instance.CheckForFreeUpgrade();

			_labelsAreDirty = true;
			UpdateLabels();
			UpdateColors();
			UpdateProgress();
		}

		/// <summary>
		/// With instant set, the tabs snap closed and are hidden now; otherwise Update hides them
		/// after 0.3 seconds in Closing.
		/// </summary>
		public void CloseTabs(bool instant = false)
		{
			if (instant)
			{
				_tabSpacer.y = _tabsClosedY;
				_tabSpacer.isVisible = false;
				menuState = MenuStates.Closed;
			}
			else
			{
				// The same condition as in OpenTabs: tabs that never slid up are not tweened down.
				if ((Stats.instance.gamesPlayed > 0 && Stats.instance.coinsBalance > 0)
					|| Stats.instance.bulletFrequencyUpgradesBought > 0)
				{
					_tabSpacer.y = _tabsOpenY;
					Go.to(_tabSpacer, 0.25f, new TweenConfig().floatProp("y", _tabsClosedY).setEaseType(EaseType.SineOut));
				}
				_progress = 0;
				menuState = MenuStates.Closing;
			}
		}

		public void Open(bool instant = false)
		{
			isVisible = true;
			_tabSpacer.isVisible = true;

			// On the first open, and after any removal, the menu goes on stageGui and the tabs on
			// stageTabs.
			if (!this.isOnStage)
			{
				BallBlastMain.stageGui.AddChild(_instance);
				BallBlastMain.stageTabs.AddChild(_tabSpacer);
			}

			_buttonBar.Close(true);

			if (instant)
			{
				_logoContainer.y = _logoOpenY;
				_buttonBar.y = _buttonBarOpenY;

				_tutorial.x = 0;

				_tabSpacer.y = _tabsOpenY;

				menuState = MenuStates.Open;
			}
			else
			{
				// Animated open: the logo drops in over 0.5 s, the button bar follows after a 0.5
				// s delay, and the tutorial enters from the left edge after 0.25 s.
				_logoContainer.y = _logoCloseY;
				Go.to(_logoContainer, 0.5f, new TweenConfig().floatProp("y", _logoOpenY).setEaseType(EaseType.BackOut));

				_buttonBar.y = _buttonBarCloseY;
				Go.to(_buttonBar, 0.5f, new TweenConfig().setDelay(0.5f).floatProp("y", _buttonBarOpenY).setEaseType(EaseType.BackOut));

				_tutorial.x = (0 - Core.guiHalfWidth - _tutorial.width);

				Go.to(_tutorial, 0.5f, new TweenConfig().setDelay(0.25f).floatProp("x", 0).setEaseType(EaseType.BackOut));

				OpenTabs();

				_progress = 0;
				menuState = MenuStates.Opening;
			}

			Stats.instance.CheckForFreeUpgrade();

			ShowTutorial();

			_labelsAreDirty = true;
			UpdateColors();
			UpdateProgress();

			// A player with more than two games, some coins and no frequency upgrade gets an
			// upgrade tutorial pointing at the first tab's upgrade button. The general tutorial is
			// hidden while it shows, and Update removes it once the upgrade is bought.
			if (Stats.instance.gamesPlayed > 2
                    && Stats.instance.coinsBalance > 0 && Stats.instance.bulletFrequencyUpgradesBought <= 0)
			{
				_upgradeTutorial = new UpgradeTutorial(_tabFireFrequency.upgradeButtonPos);
				AddChild(_upgradeTutorial);
				// The upgrade tutorial and logo go to the back, and coin and heart bars to the
				// front, to set the draw order.
				_upgradeTutorial.MoveToBack();
				CoinBar.instance.MoveToFront();
				HeartBar.instance.MoveToFront();
				_logoContainer.MoveToBack();
				
				HideTutorial();
			}
		}

		public void Close(bool instant = false)
		{
			_buttonBar.Close(false);

			if (instant)
			{
				_logoContainer.y = _logoCloseY;
				_buttonBar.y = _buttonBarCloseY;

				_tutorial.x = 0;

				_tabSpacer.y = _tabsClosedY;

				menuState = MenuStates.Closed;
				isVisible = false;
				_tabSpacer.isVisible = false;
			}
			else
			{
				_logoContainer.y = _logoOpenY;
				Go.to(_logoContainer, 0.5f, new TweenConfig().floatProp("y", _logoCloseY).setEaseType(EaseType.BackOut));

				_buttonBar.y = _buttonBarOpenY;
				Go.to(_buttonBar, 0.5f, new TweenConfig().floatProp("y", _buttonBarCloseY).setEaseType(EaseType.BackOut));

				_tutorial.x = 0;

				// Animated close sends the tutorial off the right edge, while Open brings it in
				// from the left.
				Go.to(_tutorial, 0.5f, new TweenConfig().floatProp("x", Core.guiHalfWidth + _tutorial.width).setEaseType(EaseType.BackOut));

				CloseTabs();

				_progress = 0;
				menuState = MenuStates.Closing;
			}
		}

		public void HideTutorial()
		{
			_tutorial.isVisible = false;
		}

		public void ShowTutorial()
		{
			_tutorial.isVisible = true;
		}

		private void Update()
		{
			// Skips all work when off stage, or when both the menu and the tabs are hidden.
			if (_stage == null || ((isVisible == false) && (_tabSpacer.isVisible == false)))
				return;


			if ((_levelLabel.text != string.Empty) && Core.gameMode == GameModes.Levels)
            {
				_statsProgress += Core.time;

				// PingPong(t, 2) rises from 0 to 2 and back over 4 seconds. At t 0.5 or 3.5 ping
				// is 0.5 and the record shows; at t 1.5 or 2.5 ping is 1.5 and the level shows, so
				// each shows for about 2 s.
				float ping = Mathf.PingPong(_statsProgress, 2);

				if (ping < 1)
                {
					// Merge is called with 10 * Core.time, so the fade towards each target follows
					// frame time.
					_levelLabel.alpha = NMMath.Merge(_levelLabel.alpha, 0, 10 * Core.time);
					_recordSpacer.alpha = NMMath.Merge(_recordSpacer.alpha, 1, 10 * Core.time);
                }
				else
                {
					_levelLabel.alpha = NMMath.Merge(_levelLabel.alpha, 1, 10 * Core.time);
					_recordSpacer.alpha = NMMath.Merge(_recordSpacer.alpha, 0, 10 * Core.time);
                }
            }


			// Tab contents depend on the coin balance, so they are refreshed whenever the balance
			// differs from the last frame.
			if (Stats.instance.coinsBalance != _lastCheckedCoinBalance)
			{
				_lastCheckedCoinBalance = Stats.instance.coinsBalance;
				_tabManager.UpdateContents();
			}

			if (_labelsAreDirty)
			{
				UpdateLabels();
				_labelsAreDirty = false;
			}

			switch (menuState)
			{
				case MenuStates.Opening:
					_progress += Core.time;
					// Opening and Closing last 0.3 seconds of accumulated Core.time, whatever the
					// length of the tweens.
					if (_progress > 0.3f)
					{
						menuState = MenuStates.Open;
					}

					break;

				case MenuStates.Closing:
					_progress += Core.time;
					if (_progress > 0.3f)
					{
						menuState = MenuStates.Closed;
						isVisible = false;
						_tabSpacer.isVisible = false;
					}

					break;
			}


			// Once a frequency upgrade exists, the upgrade tutorial is removed and the general
			// tutorial shown again.
			if (_upgradeTutorial != null && Stats.instance.bulletFrequencyUpgradesBought > 0)
			{
				_upgradeTutorial.RemoveFromContainer();
				_upgradeTutorial = null;
				ShowTutorial();
			}
		}

		#region Progress Indicator

		private void CreateProgressIndicator()
		{
			_progressIndicator = new ProgressIndicator();
			// Placed on stageTransition, a layer apart from the menu, and created fresh on each
			// Show.
			BallBlastMain.stageTransition.AddChild(_progressIndicator);
		}
		
		public void ShowProgressIndicator()
		{
			CreateProgressIndicator();
			Go.to(_progressIndicator, 0.3f, new TweenConfig().floatProp("alpha", 1f));
		}
		
		private void HideProgressIndicator()
		{
			if (_progressIndicator != null)
			{
				// Fades out over 0.3 s and removes itself when done; clearing the field makes a
				// second call do nothing.
				Go.to(_progressIndicator, 0.3f, new TweenConfig().floatProp("alpha", 0f).removeWhenComplete());
				_progressIndicator = null;
			}
		}

		#endregion
    }
}
