/*
 * Lays out a bar with a settings button, a stack of sub-buttons (language and sound) that slide
 * out below it, and themes and cannons buttons to its right. Releasing settings flips _openDest
 * between 0 and 1. Update then eases _openProgress toward that target each frame and calls
 * PositionButtons, which places the sub-buttons and their shadow using that progress. Public
 * Update methods refresh wipe progress, "new" badges, colours and the sound icon from the shared
 * game data, and they are meant to be called after that data changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
    public class ButtonBar : FContainer
    {
        /// <summary>
        /// Buttons that move with the open animation. Settings, themes and cannons are not in this
        /// list.
        /// </summary>
        private List<NMButton> _subButtons = new List<NMButton>();
        private FSliceSprite _subButtonBackground;
        public NMButton buttonSettings;
        private FSprite _buttonSettingsBadge;

        public NMButton buttonSound;
        private FSprite _buttonSoundBadge;

        public NMButton buttonLanguage;
        private FSprite _buttonLanguageBadge;

        private FSpacer _themesSpacer;
        public NMButton themesButton;
        private FWipeSprite _themesButtonProgress;
        private FSprite _themesButtonBadge;
        private NewBadge _newThemesBadge;

        private FSpacer _cannonsSpacer;
        public NMButton cannonsButton;
        private FWipeSprite _cannonsButtonProgress;
        private FSprite _cannonsButtonBadge;
        private NewBadge _newCannonsBadge;

        private float _buttonSpacing;

        /// <summary>
        /// Current open amount, moved toward _openDest by Update. 0 is closed.
        /// </summary>
        private float _openProgress;
        /// <summary>
        /// Target open amount, either 0 or 1.
        /// </summary>
        private float _openDest;

        private ThemeManager _themeManager;

        private NewBadge _newBadge;

        public ButtonBar()
        {
            // Cached theme source used for the settings, sound and language colours.
            this._themeManager = ThemeManager.instance;

            this.buttonLanguage = NMButton.Create("Button_Round_Small");
            this._buttonLanguageBadge = this.buttonLanguage.AddBadge("Button_Language");

            this._subButtons.Add(this.buttonLanguage);
            AddChild(this.buttonLanguage);

            // Kept in the layout list while fully transparent, so it still takes a slot in the
            // stack.
            this.buttonLanguage.alpha = 0f;

            this.buttonSound = NMButton.Create("Button_Round_Small");
            this._buttonSoundBadge = this.buttonSound.AddBadge("Button_Sound_On");

            this._subButtons.Add(this.buttonSound);
            AddChild(this.buttonSound);

            this.buttonSettings = NMButton.Create("Button_Round_Small");
            this._buttonSettingsBadge = this.buttonSettings.AddBadge("Button_Settings");
            AddChild(this.buttonSettings);

            CreateThemesButton();
            CreateCannonsButton();

            // Shadow behind the stack. Its width follows the settings sprite, and its height is
            // set by PositionButtons.
            this._subButtonBackground = new FSliceSprite("Shadow", this.buttonSettings.sprite.width, 0f, 5f, 5f, 5f, 5f);

            AddChild(this._subButtonBackground);
            // With anchorY 0 the shadow's edge sits at its y, which PositionButtons puts at the
            // settings button.
            this._subButtonBackground.anchorY = 0;
            this._subButtonBackground.MoveToBack();

            // Horizontal step between bar buttons, and the base of the vertical step for
            // sub-buttons.
            this._buttonSpacing = this.buttonSettings.sprite.width + Defines.GUI_SPACING * 2;

            this.UpdateColors();
            this.PositionButtons();

            // A short press toggles the stack open or closed. A press held longer than 10 downTime
            // units opens a SecretPopUp on a new GameObject instead, and the stack stays as it is.
            this.buttonSettings.SignalRelease += delegate(FButton button)
            {
                float heldDownFor = (button as NMButton).downTime;

                const float neededToHold = 10;
                if (heldDownFor > neededToHold)
                {
                    GameObject secretPopUpObject = new GameObject();
                    secretPopUpObject.AddComponent<SecretPopUp>();
                }
                else
                {
                    this._openDest = (this._openDest > 0) ? 0 : 1;
                }

                // Brought to the front so that the opened stack draws over later siblings.
                this.MoveToFront();
            };

            // Update runs every frame for the life of the bar, whether open or not.
            this.ListenForUpdate(this.Update);
        }

        public float buttonWidth
        {
            get { return this.buttonSettings.sprite.width; }
        }

        public float buttonHeight
        {
            get { return this.buttonSettings.sprite.height; }
        }

        /// <summary>
        /// Builds the themes button inside a vertical spacer, with a wipe sprite over it that shows
        /// how many themes are still locked.
        /// </summary>
        private void CreateThemesButton()
        {
            this._themesSpacer = new FSpacer(FSpacerType.Vertical);
            this._themesSpacer.spacing = Defines.GUI_SPACING * 2;

            this.themesButton = NMButton.Create("Button_Round_Small");
            this._themesButtonBadge = this.themesButton.AddBadge("Button_Theme");
            this._themesButtonBadge.scale = 0.75f;

            this._themesButtonProgress = new FWipeSprite("Button_Round_Small");
            // Locked fraction: 3 of 12 unlocked gives 1 - 0.25 = 0.75. The float cast keeps the
            // division fractional.
            this._themesButtonProgress.wipeTopAmount =
                1f - (ThemeData.instance.CountUnlockedThemes() / (float)ThemeData.instance.GetThemeCount());

            this.themesButton.AddChild(this._themesButtonProgress);
            this.themesButton.content.AddStaticChild(this._themesButtonProgress);

            // Keeps the icon above the wipe sprite that was added after it.
            this._themesButtonBadge.MoveToFront();

            this._themesSpacer.AddChild(this.themesButton);
            this._themesSpacer.UpdatePositions();
            AddChild(this._themesSpacer);
        }


        /// <summary>
        /// Same layout as the themes button, with the wipe sprite driven by cannon unlock counts.
        /// </summary>
        private void CreateCannonsButton()
        {
            this._cannonsSpacer = new FSpacer(FSpacerType.Vertical);
            this._cannonsSpacer.spacing = Defines.GUI_SPACING * 2;

            this.cannonsButton = NMButton.Create("Button_Round_Small");
            this._cannonsButtonBadge = this.cannonsButton.AddBadge("Button_Cannons");
            this._cannonsButtonBadge.scale = 0.75f;

            this._cannonsButtonProgress = new FWipeSprite("Button_Round_Small");
            this._cannonsButtonProgress.wipeTopAmount =
                1f - (CannonData.instance.CountUnlockedCannons() / (float)CannonData.instance.GetCannonCount());

            this.cannonsButton.AddChild(this._cannonsButtonProgress);
            this.cannonsButton.content.AddStaticChild(this._cannonsButtonProgress);

            this._cannonsButtonBadge.MoveToFront();

            this._cannonsSpacer.AddChild(this.cannonsButton);
            this._cannonsSpacer.UpdatePositions();
            AddChild(this._cannonsSpacer);
        }

        public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
        {
            base.Redraw(shouldForceDirty, shouldUpdateDepth);
        }

        /// <summary>
        /// Recomputes both wipe amounts with the same formula as the constructor. Call it after
        /// themes or cannons unlock.
        /// </summary>
        public void UpdateProgress()
        {
            this._themesButtonProgress.wipeTopAmount =
                1f - (ThemeData.instance.CountUnlockedThemes() / (float)ThemeData.instance.GetThemeCount());
            this._cannonsButtonProgress.wipeTopAmount =
                1f - (CannonData.instance.CountUnlockedCannons() / (float)CannonData.instance.GetCannonCount());
        }

        /// <summary>
        /// Adds a NewBadge at the button's upper right (45% of width and height from centre) when
        /// unselected unlocked themes exist, and shrinks it away when none remain.
        /// </summary>
        public void UpdateNewThemesBadge()
        {
            var needDisplay = ThemeData.instance.HasUnselectedUnlockedThemes();
            if (needDisplay && this._newThemesBadge == null)
            {
                this._newThemesBadge = new NewBadge();

                this._newThemesBadge.x = this.themesButton.sprite.width * 0.45f;
                this._newThemesBadge.y = this.themesButton.sprite.height * 0.45f;

                this.themesButton.content.AddChild(this._newThemesBadge);
            }

            if (needDisplay == false && this._newThemesBadge != null)
            {
                Go.to(
                    this._newThemesBadge,
                    0.2f,
                    new TweenConfig().floatProp("scale", 0f, false).removeWhenComplete());
                // Cleared straight away while the tween still shrinks the old badge, so a later
                // call can create a fresh one.
                this._newThemesBadge = null;
            }
        }

        public void UpdateNewCannonsBadge()
        {
            // Shown only while cannons remain to unlock and the balance covers the current cannon
            // price; price 100 with balance 100 shows it.
            bool needDisplay = (CannonData.instance.CountCannonsLeftToUnlock() > 0
                && !(Stats.instance.CalcCurrentCannonPrice() > Stats.instance.coinsBalance));

            if (needDisplay && this._newCannonsBadge == null)
            {
                this._newCannonsBadge = new NewBadge();

                this._newCannonsBadge.x = this.cannonsButton.sprite.width * 0.45f;
                this._newCannonsBadge.y = this.cannonsButton.sprite.height * 0.45f;

                this.cannonsButton.content.AddChild(this._newCannonsBadge);
            }

            if (needDisplay == false && this._newCannonsBadge != null)
            {
                Go.to(
                    this._newCannonsBadge,
                    0.2f,
                    new TweenConfig().floatProp("scale", 0f, false).removeWhenComplete());
                this._newCannonsBadge = null;
            }
        }

        /// <summary>
        /// Does nothing while the bar is off stage, so call it again once the bar has been added.
        /// </summary>
        public void UpdateColors()
        {
            if (this.stage != null)
            {
                this.buttonSettings.SetColors(this._themeManager.buttonColor, this._themeManager.buttonColor);
                this._buttonSettingsBadge.color = this._themeManager.menuButtonBadgeColor;

                if (this.buttonSound != null)
                {
                    this.buttonSound.SetColors(this._themeManager.buttonColor, this._themeManager.buttonColor);
                    this._buttonSoundBadge.color = this._themeManager.menuButtonBadgeColor;
                }

                this.buttonLanguage.SetColors(this._themeManager.buttonColor, this._themeManager.buttonColor);
                this._buttonLanguageBadge.color = this._themeManager.menuButtonBadgeColor;

                if (this._newBadge != null)
                {
                    this._newBadge.UpdateColors();
                }

                this._subButtonBackground.color = this._themeManager.menuColor;

                this.themesButton.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
                this._themesButtonBadge.color = ThemeManager.instance.menuButtonBadgeColor;
                // Progress overlay is 65% of the way from black to the button colour, a darker
                // tint of the button.
                this._themesButtonProgress.color = Color.Lerp(Color.black, ThemeManager.instance.buttonColor, 0.65f);

                this.cannonsButton.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
                this._cannonsButtonBadge.color = ThemeManager.instance.menuButtonBadgeColor;
                this._cannonsButtonProgress.color =
                    Color.Lerp(Color.black, ThemeManager.instance.buttonColor, 0.65f);
            }
        }

        /// <summary>
        /// Instant close snaps progress to 0 and repositions at once. Otherwise Update animates
        /// back to closed.
        /// </summary>
        public void Close(bool instant)
        {
            if (instant)
            {
                this._openProgress = 0;
            }

            this._openDest = 0;
            this.PositionButtons();
        }

        /// <summary>
        /// Places settings at x = 0 and stacks each visible sub-button below it, scaled by the
        /// eased open progress, then puts the themes and cannons spacers one and two button steps
        /// to the right.
        /// </summary>
        private void PositionButtons()
        {
            float posX = 0;

            this.buttonSettings.x = posX;
            posX += this._buttonSpacing;

            // Vertical step per sub-button: one button step plus 5.
            float moveY = this._buttonSpacing + 5;

            float posY = this.buttonSettings.y - moveY;

            // Start value above any real position, so the first visible button sets the minimum.
            float lowestSubButtonY = 100000;

            foreach (NMButton button in this._subButtons)
            {
                if (button.isVisible)
                {
                    // Sent behind the settings button so the stack appears to slide out from under
                    // it.
                    button.MoveToBack();

                    button.x = this.buttonSettings.x;
                    // With settings at y 0 and ease factor e, the first button lands at -moveY*e.
                    // The next step lowers posY by another moveY*e, so the second lands at
                    // -2*moveY*e.
                    button.y = this.buttonSettings.y + posY * NMMath.EaseOutBack(this._openProgress);

                    lowestSubButtonY = Mathf.Min(lowestSubButtonY, button.y);

                    posY -= moveY * NMMath.EaseOutBack(this._openProgress);
                }
            }

            //subButton shadow

            this._subButtonBackground.y = this.buttonSettings.y;
            // Spans from the settings button down to the lowest sub-button. The value is negative
            // when they sit below it.
            this._subButtonBackground.height = lowestSubButtonY - this.buttonSettings.y;
            this._subButtonBackground.MoveToBack();

            this._themesSpacer.x = posX;
            posX += this._buttonSpacing;

            this._cannonsSpacer.x = posX;
            posX += this._buttonSpacing;

        }

        /// <summary>
        /// Closes the stack with animation if it is open at all, even partly.
        /// </summary>
        public void RemovePurchaseButtons()
        {
            if (this._openProgress > 0)
            {
                this.Close(false);
            }
        }

        /// <summary>
        /// Eases open progress toward the target at a rate of 3.5 × Core.time, and sets sub-button
        /// scale and shadow width to match the closed or open state.
        /// </summary>
        public void Update()
        {
            if (this._openProgress != this._openDest)
            {
                this._openProgress = NMMath.Merge(this._openProgress, this._openDest, 3.5f * Core.time);
                this.PositionButtons();
            }

            // Closed: sub-buttons shrink to half size and the shadow narrows by 10. The scale
            // check on the first button makes this run once per close.
            if (this._openProgress <= 0 && this._subButtons.Count > 0 && this._subButtons[0].scale >= 1)
            {
                foreach (NMButton button in this._subButtons)
                {
                    button.scale = 0.5f;
                }

                this._subButtonBackground.width = this.buttonSettings.sprite.width - 10;
            }

            // Any open progress brings the sub-buttons back to full size and the shadow to full
            // width.
            if (this._openProgress > 0 && this._subButtons.Count > 0 && this._subButtons[0].scale <= 1)
            {
                foreach (NMButton button in this._subButtons)
                {
                    button.scale = 1.0f;
                }

                this._subButtonBackground.width = this.buttonSettings.sprite.width;
            }
        }

        /// <summary>
        /// Swaps the badge icon to match the current sound effects setting.
        /// </summary>
        public void UpdateSoundButton()
        {
            if (this._buttonSoundBadge != null)
            {
                if (Settings.instance.soundFxOn)
                {
                    this._buttonSoundBadge.SetElementByName("Button_Sound_On");
                }
                else
                {
                    this._buttonSoundBadge.SetElementByName("Button_Sound_Off");
                }
            }
        }

        public void UpdateVibrationButton()
        {
        }
    }
}
