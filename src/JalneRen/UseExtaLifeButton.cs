/*
 * Builds a round button showing a red heart with the hearts balance above a localized extra-life
 * caption, both laid out in nested spacers that form the button's content. While on stage it
 * repaints from ThemeManager on each theme switch. Reset refreshes the count and clears the
 * animation, and Update drives it. Nothing here registers Update, so the owner calls it each
 * frame.
 */
using UnityEngine;

namespace JalneRen
{
    public class UseExtaLifeButton : NMButton
    {
        private FSpacer _spacer;

        private FSprite _heart;
        private NMLabel _labelHearts;
        private NMLabel _labelExtraLife;

        private float _rotationProgress;

        public UseExtaLifeButton() : base("Button_Round")
        {
            FSpacer baseSpacer = new FSpacer(FSpacerType.Vertical);

            this._spacer = new FSpacer(FSpacerType.Vertical);
            this._spacer.spacing = Defines.GUI_SPACING * 2;

            FSpacer tempSpacer = new FSpacer(FSpacerType.Horizontal);
            tempSpacer.spacing = Defines.GUI_SPACING * 1;

            this._heart = new FSprite("Heart");
            this._heart.color = Color.red;
            tempSpacer.AddChild(this._heart);

            // The hearts left, filled in by Reset
            this._labelHearts = new NMLabel(Assets.font, "x" + Stats.instance.heartsBalance, Defines.textFontSizeTiny);
            this._labelHearts.shouldDestroyOnRemoveFromStage = false;
            tempSpacer.AddChild(this._labelHearts);

            tempSpacer.UpdatePositions();
            this._spacer.AddChild(tempSpacer);

            string text = TextManager.GetInstance().GetText("EXTRA_LIFE");

            this._labelExtraLife = new NMLabel(Assets.font, text, Defines.buttonFontSizeSmall);
            this._labelExtraLife.shouldDestroyOnRemoveFromStage = false;
            // Shrinks long translations to 70% of the button sprite's width, so a 200-wide sprite
            // allows 140.
            this._labelExtraLife.ScaleToFitWidth(this.sprite.width * 0.7f);
            this._spacer.AddChild(this._labelExtraLife);

            this._spacer.UpdatePositions();
            baseSpacer.AddChild(this._spacer);
            AddChild(baseSpacer);
            this.content = baseSpacer;
        }

        public override void HandleAddedToStage()
        {
            // Paints once now, because the event only fires on later switches.
            this.UpdateColors();

            ThemeManager.instance.ThemeSwitched += UpdateColors;

            base.HandleAddedToStage();
        }

        public override void HandleRemovedFromStage()
        {
            // Pairs with the subscription made on add, so a removed button stops repainting.
            ThemeManager.instance.ThemeSwitched -= UpdateColors;

            base.HandleRemovedFromStage();
        }

        private void UpdateColors()
        {
            this.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);

            this._labelHearts.color = ThemeManager.instance.buttonTextColor;
            this._labelExtraLife.color = ThemeManager.instance.buttonTextColor;
        }

        public void Reset()
        {
            this._labelHearts.text = "x" + Stats.instance.heartsBalance;
            this._rotationProgress = 0;
            this._labelExtraLife.rotation = 0;
            this._heart.scale = 1;
        }

        public void Update()
        {
            this._rotationProgress += 10 * Core.time;

            // Progress gains 10 per second, so its whole part cycles 0 to 9 each second and the
            // caption wobbles only on 6 to 9. At 16.3 it sways up to 5 degrees with a 0.2 s
            // period, and at 12.0 it rests.
            if ((int)this._rotationProgress % 10 > 5)
            {
                this._labelExtraLife.rotation = Mathf.Sin(this._rotationProgress * Mathf.PI * 1) * 5;
            }
            else
            {
                this._labelExtraLife.rotation = 0;
            }

            // The heart pulses between scale 1 and 1.1, and the absolute cosine repeats every 2π
            // progress units, about 0.63 s.
            this._heart.scale = 1 + Mathf.Abs(Mathf.Cos(this._rotationProgress * 0.5f) * 0.1f);
        }
    }
}
