/*
 * Round watch-ad button with an icon, a label and a progress ring that empties over five seconds.
 * Reset arms the timer and StartCountDown starts it; the owning popup then calls Update each
 * frame, and when time runs out TimeOut fires once and counting stops. While counting, the label
 * wobbles in short bursts. Theme colours are applied on each stage add and again on theme switches
 * while the button is on stage.
 */
using UnityEngine;

namespace JalneRen
{
    public class SecondChanceButton : NMButton
    {
        private FSpacer _spacer;

        private FSprite _badge;

        private NMLabel _labelExtraLife;
        /// <summary>
        /// The ring's fill is _timeLeft / 5, so it runs from full to empty during the countdown;
        /// before the first Reset it shows empty.
        /// </summary>
        private FRadialWipeSprite _progressRing;

        private float _timeLeft;
        private bool _countingDown;

        public delegate void SecondChanceSignalDelegate(SecondChanceButton button);
        public event SecondChanceSignalDelegate TimeOut;

        private float _rotationProgress;

        public SecondChanceButton() : base("Button_Round")
        {

            FSpacer rootSpacer = new FSpacer(FSpacerType.Vertical);
            _progressRing = new FRadialWipeSprite("Button_Second_Chance_Progress", false, 0f, 1f);
            _progressRing.color = Color.white;
            _progressRing.alpha = 0.5f;
            rootSpacer.AddChild(_progressRing);

            _spacer = new FSpacer(FSpacerType.Vertical);
            _spacer.spacing = Defines.GUI_SPACING * 2;

            _badge = new FSprite("Watch");
            _badge.color = ThemeManager.instance.buttonTextColor;
            _spacer.AddChild(_badge);

            _labelExtraLife = new NMLabel(Assets.font, TextManager.GetInstance().GetText("EXTRA_LIFE"), Defines.buttonFontSizeSmall);
            _labelExtraLife.color = ThemeManager.instance.buttonTextColor;
            _labelExtraLife.shouldDestroyOnRemoveFromStage = false;
            // The label is shrunk to fit 70% of the button sprite's width.
            Effects.ScaleToFitWidth(_labelExtraLife, sprite.width * 0.7f);
            _spacer.AddChild(_labelExtraLife);

            _spacer.UpdatePositions();

            rootSpacer.AddStaticChild(_spacer);

            AddChild(rootSpacer);

            content = rootSpacer;
        }

        public override void HandleAddedToStage()
        {
            UpdateColors();

            // The theme subscription exists only while the button is on stage;
            // HandleRemovedFromStage removes it, so handlers don't pile up across stage visits.
            ThemeManager.instance.ThemeSwitched += UpdateColors;

            base.HandleAddedToStage();
        }

        public override void HandleRemovedFromStage()
        {
            ThemeManager.instance.ThemeSwitched -= UpdateColors;

            base.HandleRemovedFromStage();
        }

        private void UpdateColors()
        {
            SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);

            _progressRing.color = Color.white;
            _progressRing.alpha = 0.5f;

            _badge.color = ThemeManager.instance.buttonTextColor;
            _labelExtraLife.color = ThemeManager.instance.buttonTextColor;
        }


        /// <summary>
        /// Arms five seconds without starting; the ring shows full on the next Update.
        /// </summary>
        public void Reset()
        { 
            _timeLeft = 5f;
            _countingDown = false;
        }

        public void StartCountDown()
        { 
            _countingDown = true;
        }


        public void Update()
        {
            if (_countingDown == true)
            {
                _rotationProgress += 10.0f * Core.time;

                // _rotationProgress grows by 10 per second, so its integer part cycles through 0
                // to 9 each second, and parts 6 to 9 wobble for 0.4 s. Example: at 7.5, sin(7.5π)
                // = -1 gives a rotation of -5 degrees.
                if ((int)_rotationProgress % 10 > 5)
                {
                    _labelExtraLife.rotation = Mathf.Sin(_rotationProgress * Mathf.PI * 1f) * 5.0f;
                }
                else
                {
                    _labelExtraLife.rotation = 0;
                }


                _timeLeft -= Core.time;

                // The timer is clamped to 0 and counting stops before TimeOut fires, so the event
                // is raised only once per countdown.
                if (_timeLeft <= 0)
                {
                    _timeLeft = 0;
                    _countingDown = false;

                    if (TimeOut != null)
                    {
                        TimeOut(this);
                    }
                }
            }
                
            else
            {
                if (_labelExtraLife.rotation != 0)
                {
                    _labelExtraLife.rotation = 0;
                }
            }

            // Example: with 2.5 s left the ring is at 0.5.
            _progressRing.percentage = _timeLeft / 5f;
        }
    }
}
