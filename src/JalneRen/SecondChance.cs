/*
 * Runs the continue offer as a singleton vertical spacer. On Show it builds its buttons once, then
 * picks which of the watch-ad, use-life and buy-life buttons to display from rewarded-video
 * availability, the extra-lives flag and the heart balance, and animates them in. Each frame,
 * Update drives a phase machine (Closed, Opening, Open, Closing) and a delayed pop-in of the skip
 * button. Taps count only in Open; each sets secondChanceResult and calls Hide. When Closing
 * finishes, Update raises SecondChanceRequested for an ad or extra life and SecondChanceDeclined
 * for anything else, then goes idle until the next Show.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace JalneRen
{
    public class SecondChance : FSpacer
    {
        /// <summary>
        /// Shared signature of both outcome events; listeners get no arguments and read
        /// secondChanceResult to tell an ad from an extra life.
        /// </summary>
        public delegate void SecondChanceEventHandler();

        /// <summary>
        /// Raised at the end of the Closing phase, not at the tap, when the result is Watch_Ad or
        /// Extra_Life.
        /// </summary>
        public event SecondChanceEventHandler SecondChanceRequested;
        /// <summary>
        /// Raised at the end of the Closing phase for any other result: a timeout without extra
        /// lives, no-thanks, skip, or a buy tap while the shop is not initialised.
        /// </summary>
        public event SecondChanceEventHandler SecondChanceDeclined;

        /// <summary>
        /// Created by the instance getter and never cleared here, so every Show reuses the same
        /// object and the buttons Init built for it.
        /// </summary>
        private static SecondChance _instance;

        private SecondChanceButton _secondChanceButton;
        private BuyExtraLifeButton _buyExtraLifeButton;
        private UseExtaLifeButton _useExtraLifeButton;

        private FButton _buttonNoThanks;
        private NMButton _buttonSkip;

        /// <summary>
        /// X offsets used when two option buttons share the row; Init computes them once from the
        /// button widths.
        /// </summary>
        private float _buttonLeftX;
        private float _buttonRightX;

        /// <summary>
        /// Seconds left before the skip button starts growing; Show sets 1.5, and Hide sets 0 so
        /// the shrink starts at once.
        /// </summary>
        private float _skipButtonDelay;

        /// <summary>
        /// Current and target values for the skip button's scale animation, 0 hidden and 1 shown;
        /// Update moves the first toward the second.
        /// </summary>
        private float _skipButtonProgress;
        private float _skipButtonProgressDest;

        /// <summary>
        /// Button handlers act only in Open, so taps during the opening and closing animations are
        /// ignored and a second Hide cannot start while closing.
        /// </summary>
        private SecondChanceStates _secondChanceState;
        /// <summary>
        /// Timer from 0 to 1 for the current Opening or Closing phase; it is set to 0 on every
        /// phase change.
        /// </summary>
        private float _progress;

        /// <summary>
        /// Outcome chosen by the last tap or timeout; Show sets it to Unknown, and listeners read
        /// it when an outcome event fires.
        /// </summary>
        private SecondChanceResult _secondChanceResult;
        public SecondChanceResult secondChanceResult { get { return _secondChanceResult; } }

        /// <summary>
        /// Set by Show only when the buy button is offered, so that Update watches for hearts
        /// arriving and swaps in the use button once.
        /// </summary>
        private bool _checkIfBuyButtonNeedsToBeReplaced;

        /// <summary>
        /// No children are created here; Init runs on the first Show.
        /// </summary>
        public SecondChance() : base(FSpacerType.Vertical, false)
        {

        }

        /// <summary>
        /// Lazy singleton; the first access constructs an empty popup whose buttons are built later
        /// by Show.
        /// </summary>
        public static SecondChance instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SecondChance();
                }

                return _instance;
            }
        }

        public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
        {
            base.Redraw(shouldForceDirty, shouldUpdateDepth);
        }

        /// <summary>
        /// Update is registered with the per-frame update list only while the popup is on stage;
        /// HandleRemovedFromStage removes it.
        /// </summary>
        public override void HandleAddedToStage()
        {
            base.HandleAddedToStage();
            ListenForUpdate(Update);
        }

        public override void HandleRemovedFromStage()
        {
            RemoveListenForUpdate();
            base.HandleRemovedFromStage();
        }

        /// <summary>
        /// Builds all children and attaches every handler. It must run only once, since a second
        /// run would attach each handler again; Show guarantees this by calling it only while
        /// _secondChanceButton is null.
        /// </summary>
        private void Init()
        {
            spacing = Defines.GUI_SPACING * 6;

            // Button with the Empty sprite, sized to the whole GUI area; a release on it while
            // Open counts as a decline, the same as the skip button.
            _buttonNoThanks = new FButton("Empty");
            _buttonNoThanks.sprite.width = Core.guiWidth;
            _buttonNoThanks.sprite.height = Core.guiHeight;
            AddStaticChild(_buttonNoThanks);

            _secondChanceButton = new SecondChanceButton();
            AddChild(_secondChanceButton);

            _buyExtraLifeButton = new BuyExtraLifeButton();
            AddStaticChild(_buyExtraLifeButton);

            _useExtraLifeButton = new UseExtaLifeButton();
            AddStaticChild(_useExtraLifeButton);

            // Example: with 200-wide buttons and GUI_SPACING 10, left = -100 - 20 = -120 and right
            // = 100 + 20 = 120, leaving a 40 gap between the buttons' edges. The left offset uses
            // the ad button's width and the right one uses the buy button's width.
            _buttonLeftX = -_secondChanceButton.sprite.width * 0.5f - Defines.GUI_SPACING * 2;
            _buttonRightX = _buyExtraLifeButton.sprite.width * 0.5f + Defines.GUI_SPACING * 2;

            _buttonSkip = NMButton.CreateWithLabelAndBadge("Button", Assets.font, Defines.buttonFontSizeSmall, ThemeManager.instance.buttonTextColor, TextManager.GetInstance().GetText("RETRY"), "Button_Retry", new Vector2(0, 0), new Vector2(0, 1), Defines.GUI_SPACING);
            _buttonSkip.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
            _buttonSkip.label.color = ThemeManager.instance.buttonTextColor;
            _buttonSkip.badge.color = ThemeManager.instance.buttonTextColor;
            AddChild(_buttonSkip);

            UpdatePositions();

            _secondChanceState = SecondChanceStates.Closed;

            // No ad is started here; the popup only records Watch_Ad and closes, and the result
            // reaches listeners through SecondChanceRequested.
            _secondChanceButton.SignalRelease += (a) =>
            {
                if (_secondChanceState == SecondChanceStates.Open)
                {
                    _secondChanceResult = SecondChanceResult.Watch_Ad;
                    Hide();
                }
            };

            // Fires when the ad button's five-second countdown runs out. With extra lives enabled,
            // only the ad button leaves and the popup stays open for the life options; otherwise
            // the timeout counts as a decline.
            _secondChanceButton.TimeOut += (a) =>
            {
                if (Core.extraLivesEnabled == true)
                {
                    RemoveSecondChanceButton();
                }
                else
                {
                    _secondChanceResult = SecondChanceResult.Declined;
                    Hide();
                }
            };

            _buttonNoThanks.SignalRelease += (a) =>
            {
                if (_secondChanceState == SecondChanceStates.Open)
                {
                    _secondChanceResult = SecondChanceResult.Declined;
                    _buttonNoThanks.scale = 0;
                    Hide();
                }
            };

            _useExtraLifeButton.SignalRelease += (a) =>
            {
                if (_secondChanceState == SecondChanceStates.Open)
                {
                    UseExtraLife();
                }
            };

            // When the purchase manager is initialised, the tap only shows a progress indicator
            // and starts the purchase; the popup stays open, and a completed purchase is picked up
            // by the heart-balance check in Update. If the manager is not initialised, the tap is
            // treated as a decline.
            _buyExtraLifeButton.SignalRelease += (a) =>
            {
                if (_secondChanceState == SecondChanceStates.Open)
                {
                    if (VoodooSauceManager.instance.initializeSucces == true)
                    {
                        Menu.instance.ShowProgressIndicator();
                        VoodooSauceManager.instance.StartPurchase(VoodooSauceManager.extraLivesProductId);
                    }
                    else
                    {
                        _secondChanceResult = SecondChanceResult.Declined;
                        _buttonNoThanks.scale = 0;
                        Hide();

                    }
                }
            };

            _buttonSkip.SignalRelease += (a) =>
            {
                if (_secondChanceState == SecondChanceStates.Open)
                {
                    _secondChanceResult = SecondChanceResult.Declined;
                    _buttonNoThanks.scale = 0;
                    Hide();
                }
            };

            // Only the skip button's colours are updated on a theme switch here;
            // SecondChanceButton subscribes on its own. This subscription is made once, in Init,
            // and is not removed.
            ThemeManager.instance.ThemeSwitched += delegate ()
            {
                _buttonSkip.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
                _buttonSkip.label.color = ThemeManager.instance.buttonTextColor;
            };
        }

        /// <summary>
        /// Returns true when a rewarded video is ready, or when extra lives are enabled and the
        /// heart balance is above zero.
        /// </summary>
        public bool SecondChanceAvailable()
        {
            bool available = false;
            if (VoodooSauce.IsRewardedVideoAvailable() == true)
            {
                available = true;
            }
            if (Core.extraLivesEnabled == true)
            {
                if (Stats.instance.heartsBalance > 0)
                {
                    available = true;
                }
                else
                {
                    if (VoodooSauceManager.instance.initializeSucces == true)
                    {
                        available = (available == true) ? true : false;
                    }
                }
            }
            return available;
        }

        public void Show()
        {
            if (_secondChanceButton == null)
            {
                Init();
            }

            if (Core.extraLivesEnabled == false)
            {
                //If player have extra lives, but have no lives it might not be enabled, force it to enable in that case
                if (Stats.instance.heartsBalance > 0)
                {
                    Core.extraLivesEnabled = true;
                }
            }

            _isVisible = true;

            // The popup is added to the stage GUI only when it is not already there, so repeated
            // Shows don't add it twice.
            if (!isOnStage)
            {
                BallBlastMain.stageGui.AddChild(instance);
            }

            _secondChanceResult = SecondChanceResult.Unknown;
            _checkIfBuyButtonNeedsToBeReplaced = false;

            // Reset sets the ad countdown back to five seconds and stops it; the countdown
            // restarts only when the Opening phase completes.
            _secondChanceButton.Reset();
            _buyExtraLifeButton.Reset();
            _useExtraLifeButton.Reset();

            _secondChanceButton.isVisible = false;
            _buyExtraLifeButton.isVisible = false;
            _useExtraLifeButton.isVisible = false;

            // Every option button starts hidden and parked at x 10000, far off screen, so any
            // button left out of this Show stays out of view. The buy and use buttons share the ad
            // button's row.
            _secondChanceButton.x = 10000;
            _buyExtraLifeButton.x = 10000;
            _buyExtraLifeButton.y = _secondChanceButton.y;
            _useExtraLifeButton.x = 10000;
            _useExtraLifeButton.y = _secondChanceButton.y;


            // The order of additions sets placement: when the ad button is present it is always
            // first, so it takes the left slot.
            List<NMButton> buttons = new List<NMButton>();
            if (VoodooSauce.IsRewardedVideoAvailable() == true)
            {
                _secondChanceButton.isVisible = true;
                buttons.Add(_secondChanceButton);
            }
            if (Core.extraLivesEnabled == true)
            {

                if (Stats.instance.heartsBalance > 0)
                {
                    _useExtraLifeButton.isVisible = true;
                    buttons.Add(_useExtraLifeButton);
                }
                else
                {

                    if (VoodooSauceManager.instance.initializeSucces == true)
                    {
                        _buyExtraLifeButton.isVisible = true;

                        //Extra lives can become available while this ex. popup is open due to rtb job befing done
                        //Therefore we need to check every update if the option of buying extra lives has changed to option of using extra lives
                        _checkIfBuyButtonNeedsToBeReplaced = true;

                        buttons.Add(_buyExtraLifeButton);
                    }
                    else
                    {
                        //Extra live option not available because of offline shop
                        //Stop trying to get a new extra live to shop, otherwise she will just say Shop is offline
                    }
                }
            }

            //Position buttons with new available options
            if (buttons.Count == 1)
            {
                // A single option is centred and two options get the left and right slots; with
                // none, only the no-thanks and skip buttons appear.
                buttons[0].x = 0;
            }
            else if (buttons.Count == 2)
            {
                buttons[0].x = _buttonLeftX;
                buttons[1].x = _buttonRightX;
            }

            _buttonSkip.isVisible = true;

            // All buttons start at scale 0 so the tweens below grow them in. No-thanks grows after
            // a 0.5 s delay, and skip grows once Update's 1.5 s delay runs out.
            _secondChanceButton.scale = 0;
            _buttonNoThanks.scale = 0;
            _buttonSkip.scale = 0;

            _skipButtonProgress = 0f;
            _skipButtonProgressDest = 1f;

            _skipButtonDelay = 1.5f;

            if (_secondChanceButton.isVisible == true)
            {
                _secondChanceButton.scale = 0;
                Go.to(_secondChanceButton, 0.3f, new TweenConfig().setDelay(0.0f).floatProp("scale", 1, false).setEaseType(EaseType.BackOut));
            }

            if (_buyExtraLifeButton.isVisible == true)
            {
                _buyExtraLifeButton.scale = 0;
                Go.to(_buyExtraLifeButton, 0.3f, new TweenConfig().setDelay(0.0f).floatProp("scale", 1, false).setEaseType(EaseType.BackOut));
            }

            if (_useExtraLifeButton.isVisible == true)
            {
                _useExtraLifeButton.scale = 0;
                Go.to(_useExtraLifeButton, 0.3f, new TweenConfig().setDelay(0.0f).floatProp("scale", 1, false).setEaseType(EaseType.BackOut));
            }

            Go.to(_buttonNoThanks, 0.3f, new TweenConfig().setDelay(0.5f).floatProp("scale", 1, false).setEaseType(EaseType.BackOut));

            // Opening lasts about a third of a second; taps are ignored until the phase reaches
            // Open.
            _secondChanceState = SecondChanceStates.Opening;
            _progress = 0;
        }

        /// <summary>
        /// Shrinks the visible option buttons and the no-thanks button over 0.3 s, sends the skip
        /// button toward scale 0 with no delay, and enters Closing; the outcome event fires about
        /// 0.5 s later from Update. It uses the buttons Init built, so Show must have run at least
        /// once.
        /// </summary>
        public void Hide()
        {
            if (_secondChanceButton.isVisible == true)
            {
                Go.to(_secondChanceButton, 0.3f, new TweenConfig().setDelay(0.0f).floatProp("scale", 0, false).setEaseType(EaseType.BackIn));
            }

            if (_useExtraLifeButton.isVisible == true)
            {
                Go.to(_useExtraLifeButton, 0.3f, new TweenConfig().floatProp("scale", 0, false).setEaseType(EaseType.BackIn));
            }

            if (_buyExtraLifeButton.isVisible == true)
            {
                Go.to(_buyExtraLifeButton, 0.3f, new TweenConfig().floatProp("scale", 0, false).setEaseType(EaseType.BackIn));
            }

            Go.to(_buttonNoThanks, 0.3f, new TweenConfig().floatProp("scale", 0, false).setEaseType(EaseType.BackIn));

            _skipButtonDelay = 0;

            _skipButtonProgressDest = 0f;

            _secondChanceState = SecondChanceStates.Closing;
            _progress = 0;

        }

        /// <summary>
        /// Used on timeout when extra lives are enabled: shrinks the ad button and, after 0.25 s,
        /// slides whichever life button is visible to x 0, the centre slot.
        /// </summary>
        private void RemoveSecondChanceButton()
        {
            Go.to(_secondChanceButton, 0.3f, new TweenConfig().setDelay(0.0f).floatProp("scale", 0, false).setEaseType(EaseType.BackIn));

            if (_buyExtraLifeButton.isVisible == true)
            {
                Go.to(_buyExtraLifeButton, 0.3f, new TweenConfig().setDelay(0.25f).floatProp("x", 0, false).setEaseType(EaseType.BackInOut));
            }
            if (_useExtraLifeButton.isVisible == true)
            {
                Go.to(_useExtraLifeButton, 0.3f, new TweenConfig().setDelay(0.25f).floatProp("x", 0, false).setEaseType(EaseType.BackInOut));
            }
        }

        /// <summary>
        /// Spends one heart without letting the balance drop below 0, saves stats, updates the
        /// heart bar, then closes with Extra_Life.
        /// </summary>
        private void UseExtraLife()
        {
            Stats.instance.heartsBalance--;
            if (Stats.instance.heartsBalance < 0)
            {
                Stats.instance.heartsBalance = 0;
            }
            Stats.instance.Save();

            HeartBar.instance.ShowHearts(1, 0);

            _secondChanceResult = SecondChanceResult.Extra_Life;
            Hide();
        }


        public void Update()
        {
            // _isVisible is cleared at the end of Closing, so after the outcome event nothing
            // below runs until the next Show sets it again.
            if (_isVisible == false)
            {
                return;
            }

            //Section for second chance button
            //Progress bar should not continue to decrease after user have clicked on watch ad until she is gone
            //So if she is dead it will not be replaced by ad. This caused user to get more than one ad.
            if (!VoodooSauceManager.instance.buying)
            {
                _secondChanceButton.Update();
            }
                
            _buyExtraLifeButton.Update();
            _useExtraLifeButton.Update();

            //If player purchase extra lives from another source while the second chance popup is open we will try to replace the option of
            //buying another life with the option of using the lives players just bought
            if (_checkIfBuyButtonNeedsToBeReplaced == true)
            {
                if (_buyExtraLifeButton.isVisible == true)
                {
                    if (_secondChanceState == SecondChanceStates.Open)
                    {
                        if (Stats.instance.heartsBalance > 0)
                        {
                            // Swaps the options in place: the buy button shrinks, and the use
                            // button takes its x and grows in. The flag is then cleared so the
                            // swap happens only once. The buy button keeps isVisible true, so Hide
                            // still tweens it to 0.
                            Go.to(_buyExtraLifeButton, 0.3f, new TweenConfig().floatProp("scale", 0, false).setEaseType(EaseType.BackIn));

                            _useExtraLifeButton.x = _buyExtraLifeButton.x;
                            _useExtraLifeButton.scale = 0;
                            _useExtraLifeButton.isVisible = true;

                            Go.to(_useExtraLifeButton, 0.3f, new TweenConfig().setDelay(0).floatProp("scale", 1, false).setEaseType(EaseType.BackOut));

                            _checkIfBuyButtonNeedsToBeReplaced = false;
                        }
                    }
                }
            }

            //Section for skip skip button
            if (_skipButtonDelay > 0)
            {
                // Core.time is used as the frame's elapsed time throughout this method.
                _skipButtonDelay -= Core.time;
            }
            else
            {
                if (_skipButtonProgress != _skipButtonProgressDest)
                {
                    // Each frame moves the progress toward the target with a factor of 8 × frame
                    // time, about 0.13 at 60 fps. The scale is eased from that progress, and it is
                    // written only while the two values differ.
                    _skipButtonProgress = NMMath.Merge(_skipButtonProgress, _skipButtonProgressDest, 8.0f * Core.time);
                    _buttonSkip.scale = NMMath.EaseOutBack(_skipButtonProgress);
                }
            }

            //Section for this
            switch (_secondChanceState)
            {
                case SecondChanceStates.Closed:
                    break;

                case SecondChanceStates.Open:
                    break;

                case SecondChanceStates.Opening:
                    // At 60 fps progress gains 3 × 1/60 = 0.05 per frame and reaches 1 after 20
                    // frames, about 0.33 s. Only then does the ad countdown start and taps begin
                    // to count.
                    _progress += Core.time * 3f;

                    if (_progress >= 1f)
                    {

                        _secondChanceButton.StartCountDown();
                        _progress = 0;
                        _secondChanceState = SecondChanceStates.Open;
                    }

                    break;
                case SecondChanceStates.Closing:

                    // At 2 × frame time, Closing takes about 0.5 s, longer than the 0.3 s shrink
                    // tweens, so the buttons are gone before the outcome event fires.
                    _progress += Core.time * 2f;

                    if (_progress >= 1f)
                    {
                        if (_secondChanceResult == SecondChanceResult.Watch_Ad || _secondChanceResult == SecondChanceResult.Extra_Life)
                        {
                            if (SecondChanceRequested != null)
                            {
                                SecondChanceRequested();
                            }
                        }
                        else
                        {
                            if (SecondChanceDeclined != null)
                            {
                                SecondChanceDeclined();
                            }
                        }

                        // The phase stays Closing after this; the next Show moves it to Opening.
                        _isVisible = false;
                    }

                    break;

            }
        }
    }
}
