/*
 * Shows the coins earned while the player was away, with a collect button and a button that
 * doubles the payout after a rewarded video. Collect adds the amount to the coin balance, marks
 * the payout done and plays a coin burst. Double plays a rewarded video, and its completion
 * callback adds twice the amount and does the same. When no video is available, the double button
 * is greyed and its availability is checked again every 0.25 units of Core.time from HandleUpdate.
 * Release handlers are attached in Opened and removed again when a payout is made.
 */
using UnityEngine;

#pragma warning disable 1591

namespace JalneRen
{
    public class DialogOfflinePayout : DialogBallBlast
    {
        NMLabel _text;
        NMButton _buttonTake;
        NMButton _buttonTakeX2;
        float _timer;

        long _coinsEarned;
        bool _checkForAvailableAd;

        public DialogOfflinePayout(long coinsEarned) : base("DialogOfflinePayout")
        {
            StartContent();

            _coinsEarned = coinsEarned;

            _text = CreateLabel(TextManager.GetInstance().GetText("EARNED_WHILE_AWAY"));
            _text.color = ThemeManager.instance.dialogTextColor;
            // Wraps the message to the screen width minus eight spacings.
            _text.FitToWidth(Futile.screen.width - Defines.GUI_SPACING * 8f, -1);
            _content.AddChild(_text);

            var scoreSpacer = new FSpacer(FSpacerType.Vertical, false);
            scoreSpacer.marginTop = Defines.GUI_SPACING * 2f;
            scoreSpacer.marginBottom = Defines.GUI_SPACING * 2f;
            scoreSpacer.marginLeft = Defines.GUI_SPACING * 2f;
            scoreSpacer.marginRight = Defines.GUI_SPACING * 2f;
            scoreSpacer.spacing = Defines.GUI_SPACING * 2f;
            var scoreLabel = CreateSmallLabel(TextManager.GetInstance().GetText("YOU_EARNED"));
            scoreLabel.color = ThemeManager.instance.dialogTextColor;
            scoreSpacer.AddChild(scoreLabel);

            var coinSpacer = new FSpacer(FSpacerType.Horizontal, false);
            coinSpacer.spacing = Defines.GUI_SPACING;
            coinSpacer.AddChild(new Coin(0.25f)
            {
                scale = 2.5f,
                y = 2f
            });
            // ToSimpleK formats the amount for the label. The label is marked not to be destroyed
            // when it is removed from the stage.
            coinSpacer.AddChild(new NMLabel(Assets.font, _coinsEarned.ToSimpleK(), Defines.textFontSize)
            {
                color = ThemeManager.instance.dialogTextColor,
                shouldDestroyOnRemoveFromStage = false
            });
            coinSpacer.UpdatePositions();
            scoreSpacer.AddChild(coinSpacer);

            scoreSpacer.UpdatePositions();
            _content.AddChild(scoreSpacer);

            var buttonSpacer = new FSpacer(FSpacerType.Vertical, false);
            buttonSpacer.spacing = Defines.GUI_SPACING;
            _content.AddChild(buttonSpacer);

            _buttonTake = NMButton.CreateWithLabel("Button",
                Assets.font, Defines.buttonFontSize, ThemeManager.instance.buttonTextColor, TextManager.GetInstance().GetText("COLLECT"), Vector2.zero,
            true, 10f);
            _buttonTake.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
            buttonSpacer.AddChild(_buttonTake);

            _buttonTakeX2 = NMButton.CreateWithLabelAndBadge("Button",
                Assets.font, Defines.buttonFontSize, ThemeManager.instance.buttonTextColor, TextManager.GetInstance().GetText("DOUBLE"), "Watch",
                Vector2.zero, new Vector2(0f, 2f), Defines.GUI_SPACING);
            _buttonTakeX2.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
            _buttonTakeX2.badge.color = ThemeManager.instance.buttonTextColor;
            buttonSpacer.AddChild(_buttonTakeX2);

            buttonSpacer.UpdatePositions();

            EndContent(DialogModes.FixedSize);

            // Added after EndContent so the score spacer has its final size. The panel is the
            // dialog colour darkened 25% toward black and moved to the back, behind the earned
            // amount.
            var scoreIndent = new FSprite("Blank");
            scoreIndent.width = scoreSpacer.width;
            scoreIndent.height = scoreSpacer.height;
            scoreIndent.color = Color.Lerp(ThemeManager.instance.dialogColor, Color.black, 0.25f);
            scoreSpacer.AddStaticChild(scoreIndent);
            scoreIndent.MoveToBack();

            // Scales the dialog down to fit the GUI width and the area above the screen middle
            // below the safe area, and never scales it up. Example: a 750-wide GUI with 900-wide
            // content gives 0.833, and (667 - 44) / 500 gives 1.246, so the scale becomes 0.833.
            float sx = Core.guiWidth / _content.width;
            float sy = (Core.guiHalfHeight - Core.safeAreaTop) / _content.height;
            float s = Mathf.Min(sx, sy);
            if(s < 1f)
            {
                scale = s;
            }
            // Lifts the dialog by half of its scaled content height.
            y = (_content.halfHeight) * scale;

            UpdateX2Button();
        }

        /// <summary>
        /// When a video is available, the button keeps the theme colour and polling stops.
        /// Otherwise it is greyed, 85% of the way to gray, and HandleUpdate keeps checking. The
        /// button still reacts to presses while grey.
        /// </summary>
        void UpdateX2Button()
        {
            Color color = ThemeManager.instance.buttonColor;
            if(VoodooSauce.IsRewardedVideoAvailable())
            {
                _checkForAvailableAd = false;
            }
            else 
            {
                color = Color.Lerp(color, Color.gray, 0.85f);
                _checkForAvailableAd = true;
            }
            _buttonTakeX2.SetColors(color, color);
        }

        private void HandleButtonRelease(FButton button)
        {
            // Detaching the handler before paying out keeps another release of the collect button
            // from paying out again.
            if(_buttonTake != null && button == _buttonTake)
            {
                _buttonTake.SignalRelease -= HandleButtonRelease;
            }
            if(_buttonTakeX2 != null && button == _buttonTake)
            {
                _buttonTakeX2.SignalRelease -= HandleButtonRelease;
            }

            if(button == _buttonTake)
            {
                Hide(DialogAnimations.SlideUp);
                _lastPressedButtonData = button.data;
                Stats.instance.coinsBalance += _coinsEarned;
                Stats.instance.Save();
                OfflineManager.instance.PayoutDone();
                BallBlastGame.instance.CreateCoinBurst(_coinsEarned);
            }
            // The dialog stays open during the video. Only RewardedVideoComplete credits the coins
            // and hides it.
            if(button == _buttonTakeX2)
            {
                AdsManagerInfo.Instance.PlayAdsVideo(RewardedVideoComplete, null);
            }
        }

        /// <summary>
        /// Detaches both handlers first so neither button can pay again. Then it credits twice the
        /// earned amount, for example 1500 becomes 3000, saves, hides the dialog and marks the
        /// payout done.
        /// </summary>
        private void RewardedVideoComplete()
        {
            _buttonTake.SignalRelease -= HandleButtonRelease;
            _buttonTakeX2.SignalRelease -= HandleButtonRelease;
            Stats.instance.coinsBalance += (_coinsEarned * 2);
            Stats.instance.Save();
            Hide(DialogAnimations.SlideUp);
            OfflineManager.instance.PayoutDone();
            BallBlastGame.instance.CreateCoinBurst(_coinsEarned);
        }

        public override void Closed()
        {
            VoodooSauce.HideCrossPromo();
            base.Closed();
        }

        /// <summary>
        /// Subscribing here pairs with the unsubscriptions made when a payout completes.
        /// </summary>
        public override void Opened()
        {
            if(_buttonTake != null)
            {
                _buttonTake.SignalRelease += HandleButtonRelease;
            }
            if(_buttonTakeX2 != null)
            {
                _buttonTakeX2.SignalRelease += HandleButtonRelease;
            }
            base.Opened();
        }

        /// <summary>
        /// Counts _timer down by Core.time only while polling. Because _timer starts at 0, the
        /// first check happens on the next update, and later checks follow every 0.25.
        /// </summary>
        public override void HandleUpdate()
        {
            if(_checkForAvailableAd)
            {
                _timer -= Core.time;
                if(_timer <= 0f)
                {
                    UpdateX2Button();
                    _timer = 0.25f;
                }
            }
            base.HandleUpdate();
        }
    }
}
