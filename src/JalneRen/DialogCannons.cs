/*
 * Shows a full-screen cannon picker: a header with an unlocked/total count and a "random cannon"
 * toggle, a horizontal scroll list with one CannonView per cannon, and a buy button and an OK
 * button. Buying takes the current cannon price from the coin balance, marks a random locked
 * cannon unlocked, saves both, and scrolls the list to that cannon. The per-frame Update waits at
 * least 0.5 units of Core.time and for the list to stop, then plays the view's unlock effect. OK
 * makes the selected cannon active if it is unlocked. Button and theme listeners are attached in
 * HandleAddedToStage and removed in HandleRemovedFromStage.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 1591

namespace JalneRen
{
    public class DialogCannons : DialogBallBlast
    {
        List<FSpacer> _cannonViews = new List<FSpacer>();
        NMLabel _labelUnlocked;
        FSprite _unlockedBadge;
        FButton _buttonRandom;
        HorizontalScrollList _scrollList;
        FSpacer _buttonSpacer;
        ButtonUpgrade _buttonUnlock;
        NMButton _buttonOk;

        public DialogCannons() : base("DialogCannons")
        {
            // Unlike the base dialog's darker backdrop, the backdrop here is the dialog colour
            // itself at 0.9 alpha, so the game behind it is almost hidden.
            _darkenColor = ThemeManager.instance.dialogColor;
            _darkenAlpha = 0.9f;
            StartContent();

            AddHeader(TextManager.GetInstance().GetText("CANONS"));
            AddDummy(10f, _headerSpacer);

            var unlockedSpacer = new FSpacer(FSpacerType.Horizontal, false);
            unlockedSpacer.spacing = Defines.GUI_SPACING * 1f;
            _unlockedBadge = new FSprite("Lock_Tiny_Open");
            _unlockedBadge.y = 3f;
            _unlockedBadge.color = ThemeManager.instance.dialogTextColor;
            unlockedSpacer.AddChild(_unlockedBadge);
            // For example, "3/12" when three of twelve cannons are unlocked. The buy handler
            // rewrites this text the same way after each purchase.
            string labelText = string.Format("{0}/{1}", CannonData.instance.CountUnlockedCannons(), CannonData.instance.GetCannonCount());
            _labelUnlocked = new NMLabel(Assets.font, labelText, Defines.textFontSize);
            _labelUnlocked.color = ThemeManager.instance.dialogTextColor;
            unlockedSpacer.AddChild(_labelUnlocked);
            _headerSpacer.AddChild(unlockedSpacer);
            unlockedSpacer.UpdatePositions();

            var randomSpacer = new FSpacer(FSpacerType.Horizontal, false);
            randomSpacer.spacing = Defines.GUI_SPACING * 1f;
            randomSpacer.AddChild(new NMLabel(Assets.font, TextManager.GetInstance().GetText("RANDOM"), Defines.textFontSize)
            {
                scale = 0.8f,
                color = ThemeManager.instance.dialogTextColor
            });
            _buttonRandom = new FButton("Checkbox_On");
            _buttonRandom.sprite.color = ThemeManager.instance.dialogTextColor;
            randomSpacer.AddChild(_buttonRandom);
            // Sets the checkbox sprite from the saved setting before the row is laid out.
            UpdateRandomButton();
            randomSpacer.UpdatePositions();
            _headerSpacer.AddChild(randomSpacer);

            _headerSpacer.UpdatePositions();

            // Unselected list cells are tinted 25% of the way from the dialog colour to the button
            // colour, and the selected cell 50%.
            Color bgColor = Color.Lerp(ThemeManager.instance.dialogColor, ThemeManager.instance.buttonColor, 0.25f);
            Color selectedColor = Color.Lerp(ThemeManager.instance.dialogColor, ThemeManager.instance.buttonColor, 0.50f);
            // Indices that return no info are skipped, so _cannonViews can hold fewer views than
            // GetCannonCount. Views are matched by cannonId, never by index.
            for(int i = 0;i < CannonData.instance.GetCannonCount();i++)
            {
                CannonInfo info = CannonData.instance.GetCannonInfo(i);
                if(info != null)
                {
                    var cannonView = new CannonView(info.cannonId); 
                    _cannonViews.Add(cannonView); 
                }
            }

            _scrollList = new HorizontalScrollList(_cannonViews, bgColor, selectedColor);
            _buttonUnlock = new ButtonUpgrade(ButtonUpgradeModes.Buy_Cannon, ThemeManager.instance.buttonColor);
            _buttonOk = NMButton.CreateWithLabel("Button",
                Assets.font, Defines.buttonFontSize, ThemeManager.instance.buttonTextColor, TextManager.GetInstance().GetText("OK"), Defines.buttonTextOffset,
            true, 10f);

            // Splits the leftover height into quarters and subtracts 75, then puts that gap above
            // and below the list. Example: guiHeight 1334, list 400 and button 100 give (834 / 4)
            // - 75 = 133.5.
            float dummyHeight = Core.guiHeight - _scrollList.height - _buttonOk.sprite.height;
            dummyHeight /= 4f;
            dummyHeight -= 75f;
            AddDummy(dummyHeight);
            _content.AddChild(_scrollList);
            AddDummy(dummyHeight);

            _buttonSpacer = new FSpacer(FSpacerType.Horizontal, false);
            _buttonSpacer.spacing = Defines.GUI_SPACING * 2f;
            if(_buttonUnlock != null)
            {
                _buttonSpacer.AddChild(_buttonUnlock);
            }
            if(_buttonOk != null)
            {
                _buttonSpacer.AddChild(_buttonOk);
            }
            _buttonSpacer.UpdatePositions();
            _content.AddChild(_buttonSpacer);

            // Fullscreen mode adds no dialog background in EndContent(mode), and no scroller is
            // added. The base scroll and touch handling therefore stays off for this dialog.
            EndContent(DialogModes.Fullscreen);

            ListenForUpdate(Update);

            y = 20f;

            _scrollList.SpacerTapped += delegate(FSpacer tappedSpacer) 
            {
            };
            // Two checks must both pass: the button's own affordability flag and the current price
            // against the coin balance. While _unlocking is set, further presses do nothing until
            // Update finishes the unlock effect. Coins are only taken when a locked cannon exists
            // and its view is found, so nothing is charged once every cannon is unlocked.
            _buttonUnlock.SignalRelease += delegate(FButton button) 
            {
                if(_buttonUnlock.canAffordUpgrade && Stats.instance.CalcCurrentCannonPrice() <= Stats.instance.coinsBalance)
                {
                    if(!_unlocking)
                    {
                        var randomCannonInfo = CannonData.instance.GetRandomLockedCannonInfo();
                        if(randomCannonInfo != null)
                        {
                            var cannonView = FindCannonView(randomCannonInfo.cannonId);
                            if(cannonView != null)
                            {
                                // The price is read again before the cannon is flagged unlocked,
                                // so the amount taken is the same value checked above. Coins and
                                // cannon data are each saved right away.
                                Stats.instance.coinsBalance -= Stats.instance.CalcCurrentCannonPrice();
                                Stats.instance.Save();

                                randomCannonInfo.unlocked = true;
                                CannonData.instance.Save();

                                _buttonUnlock.UpdateLabels();
                                _labelUnlocked.text = string.Format("{0}/{1}", CannonData.instance.CountUnlockedCannons(), CannonData.instance.GetCannonCount());
                                // Scrolls the list to the new cannon. Update waits for this
                                // movement to end before playing the unlock effect.
                                _scrollList.MoveToSpacer(cannonView);
                                _unlocking = true;
                                _unlockProgress = 0f;

                                Menu.instance.UpdateProgress();
                                Menu.instance.UpdateLabels();
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Linear search by cannonId. Returns null when no view has that id.
        /// </summary>
        CannonView FindCannonView(string cannonId)
        {
            foreach(CannonView cannonView in _cannonViews)
            {
                if(cannonView.cannonId == cannonId)
                {
                    return cannonView;
                }
            }

            return null;
        }

        #region Unlocking
        bool _unlocking;
        float _unlockProgress;
        #endregion

        #region Init
        /// <summary>
        /// The ThemeSwitched subscription here is undone in HandleRemovedFromStage, so each stay on
        /// stage adds exactly one handler. UpdateColors runs at once so a theme change made while
        /// the dialog was hidden is applied.
        /// </summary>
        public override void HandleAddedToStage()
        {
            if(_buttonOk != null)
            {
                _buttonOk.SignalRelease += HandleButtonRelease;
            }

            if(_buttonRandom != null)
            {
                _buttonRandom.SignalRelease += HandleButtonRelease;
            }

            ThemeManager.instance.ThemeSwitched += UpdateColors;
            UpdateColors();


            //find out which element is the active cannon
            CannonView activeCannonView = null;
            foreach(CannonView cannonView in _cannonViews)
            {
                if(cannonView.cannonId == Settings.instance.activeCannon)
                {
                    activeCannonView = cannonView;
                    break;
                }
            }
            if(activeCannonView != null)
            {
                // Opens the list on the currently active cannon. Calling Update right away applies
                // the selection before the first frame is drawn. If the saved id matches no view,
                // the list keeps its default selection.
                _scrollList.SelectSpacer(activeCannonView);
                _scrollList.Update();
            }

            base.HandleAddedToStage();
        }

        public override void HandleRemovedFromStage()
        {
            if(_buttonOk != null)
            {
                _buttonOk.SignalRelease -= HandleButtonRelease;
            }

            if(_buttonRandom != null)
            {
                _buttonRandom.SignalRelease -= HandleButtonRelease;
            }

            ThemeManager.instance.ThemeSwitched -= UpdateColors;

            base.HandleRemovedFromStage();
        }
        #endregion

        /// <summary>
        /// Only an unlocked cannon can become active, so confirming while a locked cannon is
        /// selected leaves the active cannon unchanged. The setting is saved before the game is
        /// told to rebuild its cannon.
        /// </summary>
        void SwitchToSelectedCannon()
        {
            var spacer = _scrollList.selectedSpacer;
            if(spacer != null)
            {
                if(spacer is CannonView)
                {
                    var cannonView = spacer as CannonView;
                    if(cannonView != null)
                    {
                        if(cannonView.unlocked)
                        {
                            Settings.instance.activeCannon = cannonView.cannonId;
                            Settings.instance.Save();

                            BallBlastGame.instance.UpdateCannon();
                        }
                    }
                }
            }
        }
                
        /// <summary>
        /// Recolours the header parts, the OK button and every cannon view, then lets the base
        /// class recolour the darkener and header.
        /// </summary>
        private void UpdateColors()
        {
            _unlockedBadge.color = ThemeManager.instance.dialogTextColor;
            _labelUnlocked.color = ThemeManager.instance.dialogTextColor;

            if(_buttonOk != null)
            {
                _buttonOk.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
            }

            foreach(FSpacer element in _cannonViews)
            {
                if(element is CannonView)
                {
                    (element as CannonView).UpdateColors();
                }
            }

            UpdateDialogColor();
        }

        /// <summary>
        /// OK queues an interstitial ad with an empty completion callback, applies the selected
        /// cannon, and closes the dialog. The random toggle flips and saves the setting, then
        /// updates its sprite and plays the button sound.
        /// </summary>
        private void HandleButtonRelease(FButton button)
        {
            if(button == _buttonOk)
            {
                AdsManagerInfo.Instance.AddInsertScreenAds(delegate {});
                SwitchToSelectedCannon();

                Hide(DialogAnimations.SlideUp);
                _lastPressedButtonData = button.data;

                if(_buttonClose != null)
                {
                    _buttonClose.SignalRelease -= HandleButtonRelease;
                }
            }
            else if(button == _buttonRandom)
            {
                Settings.instance.randomizeCannon = !Settings.instance.randomizeCannon;
                Settings.instance.Save();
                UpdateRandomButton();
                SoundPlayer.instance.PlaySound("Button");
            }
            else if(button == _buttonClose)
            {
                Hide(DialogAnimations.SlideUp);
                _lastPressedButtonData = button.data;

                if(_buttonClose != null)
                {
                    _buttonClose.SignalRelease -= HandleButtonRelease;
                }
            }
        }   
                
        /// <summary>
        /// The two sprite names match the toggle's on and off states.
        /// </summary>
        void UpdateRandomButton()
        {
            if(Settings.instance.randomizeCannon)
            {
                _buttonRandom.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_On");
            }
            else
            {
                _buttonRandom.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_Off");
            }
        }
                
        /// <summary>
        /// The scroll list is updated every frame. The rest only runs while a purchase is pending.
        /// Once 0.5 units of Core.time have passed, it keeps waiting until the list stops moving,
        /// then unlocks the selected view.
        /// </summary>
        private void Update()
        {
            _scrollList.Update();
            if(!_unlocking)
            {
                return;
            }

            _unlockProgress += Core.time;
            if(_unlockProgress >= 0.5f)
            {
                if(_scrollList.isMoving == false)
                {
                    var spacer = _scrollList.selectedSpacer;
                    if(spacer is CannonView)
                    {
                        var cannonView = spacer as CannonView;
                        if(cannonView != null)
                        {
                            var cannonInfo = CannonData.instance.GetCannonInfo(cannonView.cannonId);
                            if(cannonInfo != null)
                            {
                                cannonView.Unlock();
                            }
                        }
                    }
                    // The buy button labels can change width, so the button row is laid out again.
                    _buttonUnlock.UpdateLabels();
                    _unlocking = false;
                    _buttonSpacer.UpdatePositions();
                }
            }
        }

        public override void HandleUpdate()
        {
            base.HandleUpdate();
        }
    }
}
