/*
 * Provides the shared base for the game's dialogs: themed labels, buttons, checkboxes, lines,
 * spacers, backgrounds and a top-right close button, all sized from Defines.GUI_SPACING and
 * coloured from ThemeManager. A subclass builds its layout between StartContent and EndContent,
 * and adds the corner close button only after EndContent, because the button is placed from the
 * dialog background's size. AddScroller, called once the background and close button exist, turns
 * a dialog taller than the GUI into a vertically dragged page. While the dialog is on stage, touch
 * drags feed the RXScroller and each frame UpdateScroller moves the dialog, pins the close button
 * and fades in a header bar.
 */
using UnityEngine;

#pragma warning disable 1591

namespace JalneRen
{
    public class DialogBallBlast : Dialog, FSingleTouchableInterface, FCapturedTouchableInterface
    {
        protected RXScroller _scroller;
        protected float _scrollSpeed;
        protected float _scrollStartX;
        protected float _scrollStartY;
        protected float _scrollPreviousY;

        protected float _boundsMin;
        protected float _boundsMax;
        protected FSprite _headerBar;
        protected NMButton _buttonClose;
        protected float _maxButtonCloseY;
        protected Border _border;

        protected static float _lastScrollPosition = 100000f;

        /// <summary>
        /// The darkener colour is the theme's dialog colour pushed 85% of the way to black, so the
        /// backdrop keeps a hint of the theme tint.
        /// </summary>
        public DialogBallBlast(string dialogId) : base(dialogId)
        {
            _darkenColor = Color.Lerp(ThemeManager.instance.dialogColor, Color.black, 0.85f);
            animationSpeed = 3.5f;
        }

        protected void StartContent()
        {
            // Forwards fixed multiples of GUI_SPACING (3, 4, 4, 2, 2), so every subclass that
            // calls this overload gets the same margins and spacing.
            StartContent(Defines.GUI_SPACING * 3f, Defines.GUI_SPACING * 4f, Defines.GUI_SPACING*4f, Defines.GUI_SPACING*2f, Defines.GUI_SPACING*2f);
        }

        protected void AddHeader(string text)
        {
            AddHeader(Assets.font, Defines.textFontSizeHeader, text, ThemeManager.instance.headerColor,
                float.MaxValue);
        }

        /// <summary>
        /// Needs AddHeader to have run first, since it reads _headerSpacer and _header. The slice
        /// sprite is six spacings wider than the scaled header spacer and four spacings taller than
        /// the header text. It is placed on the spacer and moved behind it, so the header text
        /// draws on top.
        /// </summary>
        protected void AddHeaderBackground()
        {
            _headerBackground = new FSliceSprite("Empty", _headerSpacer.width*_headerSpacer.scale + Defines.GUI_SPACING * 6f, _header.height + Defines.GUI_SPACING * 4f, 0f, 20f, 0f, 20f);
            _headerBackground.x = _headerSpacer.x;
            _headerBackground.y = _headerSpacer.y;
            _content.AddStaticChild(_headerBackground);
            _headerBackground.MoveBehindOtherNode(_headerSpacer);
        }

        /// <summary>
        /// Creates the border four units wider and two units taller than the background.
        /// UpdateDialogColor recolours _border whenever _dialogBackground is set, so a subclass
        /// that builds its background some other way must also set _border.
        /// </summary>
        protected void AddDialogBackground()
        {
            AddDialogBackground("Dialog");
            _border = new Border(_dialogBackground.width + 4f, _dialogBackground.height + 2f);
            _border.animate = false;
        }

        protected NMLabel CreateLabel(string text)
        {
            return new NMLabel(Assets.font, text, Defines.textFontSize)  {color = ThemeManager.instance.textColor };
        }

        protected NMLabel CreateSmallLabel(string text)
        {
            return new NMLabel(Assets.font, text, Defines.textFontSizeSmall) { color = ThemeManager.instance.textColor };
        }

        /// <summary>
        /// Alpha 0 hides the sprite but keeps its height, so it works as an invisible vertical gap
        /// inside a spacer.
        /// </summary>
        protected FSprite CreateDummy(float height)
        {
            return new FSprite("Blank")
            {
                height = height,
                alpha = 0f
            };
        }

        protected FSprite AddLine(float length)
        {
            return AddLine(length, _content);
        }

        /// <summary>
        /// A 4-unit-high bar in the theme text colour. The other overload places it in _content.
        /// </summary>
        protected FSprite AddLine(float length, FSpacer spacer)
        {
            FSprite line = new FSprite("Blank");
            line.height = 4f;
            line.width = length;
            line.color = ThemeManager.instance.textColor;
            spacer.AddChild(line);

            return line;
        }

        protected NMButton CreateButton(string text)
        {
            return NMButton.CreateWithLabel("Button",
                Assets.font, Defines.buttonFontSize, ThemeManager.instance.buttonTextColor, text, Defines.buttonTextOffset,
                true, 10f);
        }

        protected NMButton CreateButtonWithBadge(string text, string badgeElementName)
        {
            return NMButton.CreateWithLabelAndBadge("Button",
                Assets.font, Defines.buttonFontSize, ThemeManager.instance.buttonTextColor, text, badgeElementName,
                Defines.buttonTextOffset, new Vector2(0f, 2f), Defines.GUI_SPACING * 2f);
        }

        /// <summary>
        /// Must run after the dialog background exists, since it uses the background size to set
        /// its position. The sprite is inset by one sprite width and height from the background's
        /// top-right corner. The hit area is expanded by 3 units so the small icon is easier to
        /// tap. The data "Close" is what handlers copy into _lastPressedButtonData.
        /// </summary>
        protected void AddCornerCloseButton()
        {
            _buttonClose = NMButton.Create("Button_Close");
            _buttonClose.SetColors(ThemeManager.instance.headerColor, ThemeManager.instance.gameOverHightLightColor);
            _buttonClose.hitRect = _buttonClose.hitRect.CloneWithExpansion(3f);
            _buttonClose.data = "Close";
            _buttonClose.x = _dialogBackground.width * 0.5f - _buttonClose.sprite.width * 1f;
            _buttonClose.y = _dialogBackground.height * 0.5f - _buttonClose.sprite.height * 1f;
            _content.AddStaticChild(_buttonClose);
        }

        /// <summary>
        /// Lays out the label and then the checkbox in a horizontal row and appends that row to
        /// _content. The checkbox always starts with the "Checkbox_On" sprite. The button is
        /// returned so the caller can subscribe to it and swap its sprite.
        /// </summary>
        protected NMButton CreateCheckBox(string text)
        {
            var spacer = new FSpacer(FSpacerType.Horizontal, false);
            spacer.spacing = Defines.GUI_SPACING*2f;
            var label = CreateLabel(text);
            label.color = ThemeManager.instance.textColor;
            spacer.AddChild(label);
            var button = NMButton.Create("Checkbox_On");
            spacer.AddChild(button);
            spacer.UpdatePositions();
            _content.AddChild(spacer);

            return button;
        }

        /// <summary>
        /// Scrolling and FixedSize both add the background, and FixedSize also fits the dialog to
        /// the screen from the content height. Any other mode, such as Fullscreen, adds no
        /// background here, so _dialogBackground stays null unless the subclass creates one.
        /// </summary>
        protected void EndContent(DialogModes mode)
        {
            EndContent();
            switch(mode)
            {
                case DialogModes.Scrolling:
                    AddDialogBackground();
                    break;
                case DialogModes.FixedSize:
                    AddDialogBackground();
                    FitToScreen(_content.height);
                    break;
            }
        }

        /// <summary>
        /// Needs _dialogBackground, _header, _headerSpacer and _buttonClose to already exist.
        /// Without force, it does nothing for dialogs that fit within Core.guiHeight.
        /// </summary>
        protected void AddScroller(bool force = false)
        {
            if(_dialogBackground.height > Core.guiHeight || force)
            {
                // Example with guiHalfHeight 500, a background 1400 tall and a spacing of 4: max =
                // 500 - 700 - 60 = -260, and min = -500 + 700 + 6 = 206.
                float max = Core.guiHalfHeight - _dialogBackground.height * 0.5f - Defines.GUI_SPACING * 15f;
                float min = -Core.guiHalfHeight + _dialogBackground.height * 0.5f + Defines.GUI_SPACING * 1.5f;
                
                // The clamps keep max at -25 or lower and min at 25 or higher, so the range stays
                // open even when the background barely overflows.
                max = Mathf.Min(-25f, max);
                min = Mathf.Max(25f, min);
                _scroller = new RXScroller(0f, max, min);
                // Starts at min, capped at the scroller's boundsMax.
                float pos = min;
                pos = Mathf.Min(pos, _scroller.boundsMax);
                _scroller.SetPos(pos);

                _headerBar = new FSprite("Blank");
                _headerBar.color = Color.black;
                _headerBar.alpha = 0.5f;
                _headerBar.width = Futile.screen.width * 1.2f;
                _headerBar.height = _header.height + Defines.GUI_SPACING * 4f;
                _headerBar.y = _headerSpacer.y;
                _content.AddStaticChild(_headerBar);
                _headerSpacer.MoveToFront();

                // Stores the close button's resting y from AddCornerCloseButton. UpdateScroller
                // never lets the button rise above this height.
                _maxButtonCloseY = _buttonClose.y;
            }
        }

        #region Scroller
        /// <summary>
        /// Touch and update listeners are only attached when AddScroller actually created a
        /// scroller. HandleRemovedFromStage detaches them under the same condition.
        /// </summary>
        public override void HandleAddedToStage()
        {
            if(_scroller != null)
            {
                EnableSingleTouch();
                ListenForUpdate(UpdateScroller);
            }

            UpdateDialogColor();
            base.HandleAddedToStage();
        }

        public override void HandleRemovedFromStage()
        {
            if(_scroller != null)
            {
                DisableSingleTouch();
                RemoveListenForUpdate();
            }
            base.HandleRemovedFromStage();
        }

        /// <summary>
        /// The darkener may be a plain sprite or a button, so each case recolours the right sprite.
        /// Every part is null-checked, so this can be called before the dialog is fully built.
        /// </summary>
        protected void UpdateDialogColor()
        {
            if(_darkener != null)
            {
                if(_darkener is FSprite)
                {
                    FSprite darkener = (FSprite)_darkener;
                    darkener.color = _darkenColor;
                }
                if(_darkener is FButton)
                {
                    FButton darkenerButton = (FButton)_darkener;
                    darkenerButton.sprite.color = _darkenColor;
                }
            }

            if(_dialogBackground != null)
            {
                _dialogBackground.color = ThemeManager.instance.dialogColor;
                _border.SetColor(ThemeManager.instance.textColor);
            }

            if(_header != null)
            {
                _header.color = ThemeManager.instance.headerColor;
            }

            if(_buttonClose != null)
            {
                _buttonClose.SetColors(ThemeManager.instance.headerColor, ThemeManager.instance.gameOverHightLightColor);
                _buttonClose.SetTextColor(ThemeManager.instance.headerColor);
            }
        }

        /// <summary>
        /// Runs every frame while a scroller exists. The x reset to 0 only happens in Idle, so
        /// slide animations can still move the dialog sideways.
        /// </summary>
        public virtual void UpdateScroller()
        {
            _scroller.Update();
            if(_state == DialogStates.Idle)
            {
                x = 0f;
            }

            // Moves the whole dialog opposite to the scroller position, with a fixed 25-unit
            // offset.
            y = -_scroller.GetPos() - 25f;

            // Converts a screen-top position, below the header and safe area, into local space by
            // undoing the dialog's y. The Min keeps the button from rising above its resting
            // height, so it sticks to the top of the screen only once the page scrolls past it.
            _buttonClose.y = -y + Futile.screen.halfHeight - _header.height - Core.safeAreaTop;
            _buttonClose.y = Mathf.Min(_buttonClose.y, _maxButtonCloseY);
            // Goes from 0 at rest to 1 once the button has been pulled 50 units below its resting
            // y. Example: 25 units below gives 0.5, which puts the header spacer 9 units under the
            // button and the bar's alpha at 0.375.
            float headerAlpha = Mathf.Clamp01((_maxButtonCloseY - _buttonClose.y) / 50f);
            _headerSpacer.y = NMMath.Lerp(_buttonClose.y - 18f, _buttonClose.y, headerAlpha);
            _headerBar.y = _buttonClose.y;
            _headerBar.alpha = NMMath.Lerp(0f, 0.75f, headerAlpha);

            if(_darkener != null)
            {
                // Cancels the dialog's movement so the darkener stays fixed on screen while the
                // content scrolls.
                _darkener.y = -y;
            }
        }

        /// <summary>
        /// Returns true to claim the touch, so the following moved and ended calls come to this
        /// dialog.
        /// </summary>
        public bool HandleSingleTouchBegan(FTouch touch)
        {
            _scroller.BeginDrag(touch.position.y);
            _scrollStartY = touch.position.y;

            return true;
        }

        public void HandleSingleTouchMoved(FTouch touch)
        {
            _scroller.UpdateDrag(touch.position.y);
        }

        public void HandleSingleTouchEnded(FTouch touch)
        {
            _scroller.EndDrag(touch.position.y);
        }

        /// <summary>
        /// A cancelled touch ends the drag in the same way, so the scroller is never left stuck
        /// mid-drag.
        /// </summary>
        public void HandleSingleTouchCanceled(FTouch touch)
        {
            HandleSingleTouchEnded(touch);
        }
        #endregion
    }
}
