/*
 * Shows a fixed-size dialog with one button per entry in TextManager.languages, arranged in rows
 * of two and widened to a common width. Pressing a language button saves and loads that language
 * and refreshes the header. Pressing the corner close button hides the dialog. Button handlers are
 * attached when the dialog is added to the stage and removed when it is taken off.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 1591

namespace JalneRen
{
    public class DialogLanguage : DialogBallBlast
    {
        List<NMButton> _buttons = new List<NMButton>();
        float _maxWidth;
        FSpacer _buttonSpacer;

        public DialogLanguage() : base("DialogLanguage")
        {
            StartContent ();

            AddHeader(TextManager.GetInstance().GetText("LANGUAGE"));

            _buttonSpacer = new FSpacer(FSpacerType.Vertical, false);
            _buttonSpacer.spacing = Defines.GUI_SPACING * 1f;
            _content.AddChild(_buttonSpacer);

            // The buttons are created before EndContent so their size counts toward the dialog
            // background. The corner close button comes after it because its position depends on
            // that background.
            CreateLanguageButtons();

            _buttonSpacer.UpdatePositions();

            EndContent(DialogModes.FixedSize);
            AddCornerCloseButton();

            UpdateColors();
        }

        private void UpdateColors()
        {
            foreach(NMButton button in _buttons)
            {
                button.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
                button.SetTextColor(ThemeManager.instance.buttonTextColor);
            }
        }

        /// <summary>
        /// The base call runs first. The close button and every language button then get the same
        /// release handler.
        /// </summary>
        public override void HandleAddedToStage()
        {
            base.HandleAddedToStage();
            _buttonClose.SignalRelease += HandleButtonRelease;
            foreach(NMButton button in _buttons)
            {
                button.SignalRelease += HandleButtonRelease;
            }
        }

        public override void HandleRemovedFromStage()
        {
            _buttonClose.SignalRelease -= HandleButtonRelease;
            foreach(NMButton button in _buttons)
            {
                button.SignalRelease -= HandleButtonRelease;
            }
            base.HandleRemovedFromStage();
        }

        /// <summary>
        /// Starts a new row after every second button, but only if more languages follow, so no
        /// empty row is added at the end. For example, five languages give rows of 2, 2 and 1.
        /// </summary>
        void CreateLanguageButtons()
        {
            _maxWidth = 0f;
            float maxHeight = 10f;

            var buttonSpacers = new List<FSpacer>();
            int pairsCounter = 0;

            var pairSpacer = new FSpacer(FSpacerType.Horizontal, false);
            pairSpacer.spacing = Defines.GUI_SPACING * 2f;
            buttonSpacers.Add(pairSpacer);

            _buttonSpacer.AddChild(pairSpacer);

            for(int i = 0;i < TextManager.languages.Length;i++)
            {
                var button = NMButton.CreateWithLabel("Button", Assets.font, Defines.buttonFontSize, ThemeManager.instance.buttonTextColor, TextManager.languageNames[i], Defines.buttonTextOffset, true, 4f);
                button.data = TextManager.languages[i];

                _maxWidth = Mathf.Max(_maxWidth, button.sprite.width);
                pairSpacer.AddChild(button);

                _buttons.Add(button);

                maxHeight = button.sprite.height;

                pairsCounter++;
                if(pairsCounter >= 2)
                {
                    if(i < TextManager.languages.Length - 1)
                    {
                        pairsCounter = 0;

                        pairSpacer = new FSpacer(FSpacerType.Horizontal, false);
                        pairSpacer.spacing = Defines.GUI_SPACING * 2f;
                        buttonSpacers.Add(pairSpacer);

                        _buttonSpacer.AddChild(pairSpacer);
                    }
                }
            }

            _buttonSpacer.UpdatePositions();

            // Every button gets the width of the widest one, so the columns line up. Each row is
            // then laid out again because the button widths changed.
            foreach(NMButton button in _buttons)
            {
                button.UpdateWidth(_maxWidth);
            }

            foreach(FSpacer spacer in buttonSpacers)
            {
                spacer.UpdatePositions();
            }
        }

        /// <summary>
        /// The translated header can change width, so the header is laid out again and the close
        /// button is moved back to the background's top-right corner.
        /// </summary>
        void RefreshLanguage()
        {
            _header.text = TextManager.GetInstance().GetText("LANGUAGE");
            _headerSpacer.UpdatePositions();
            _buttonClose.x = _dialogBackground.width * 0.5f - _buttonClose.sprite.width * 1f;
        }

        private void HandleButtonRelease(FButton button)
        {
            
            // Close returns early. Every other button carries its language code in data.
            if(button == _buttonClose)
            {
                Hide(DialogAnimations.SlideUp);
                _lastPressedButtonData = button.data;

                if(_buttonClose != null)
                {
                    _buttonClose.SignalRelease -= HandleButtonRelease;
                }

                return;
            }

            string language = (string)button.data;
            // Choosing the current language does nothing. Otherwise the code is saved before the
            // language is loaded.
            if(!TextManager.GetInstance().language.Equals(language))
            {
                Settings.instance.language = language;
                Settings.instance.Save();
                TextManager.GetInstance().LoadLanguage(Settings.instance.language);

                RefreshLanguage();
            }
        }
    }
}
