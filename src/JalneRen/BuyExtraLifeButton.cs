/*
 * Builds a round button that offers an extra life, laid out in a vertical stack: a red heart with
 * "+10", a gap, the one-line EXTRA_LIFE text, a larger gap, and a BUY label on a faint rounded
 * backing. Theme colours are applied and tracked only while the button is on stage. Update
 * animates the wobble of the text and the pulse of the heart.
 */
using UnityEngine;

namespace JalneRen
{
    public class BuyExtraLifeButton : NMButton
    {
        private FSpacer _spacer;

        private FSprite _heart;
        private NMLabel _labelHeart;
        private NMLabel _labelExtraLife;
        private NMLabel _labelBuy;

        private float _rotationProgress;

        public BuyExtraLifeButton() : base("Button_Round")
        {
            FSpacer baseSpacer = new FSpacer(FSpacerType.Vertical);

            this._spacer = new FSpacer(FSpacerType.Vertical);

            FSpacer tempSpacer = new FSpacer(FSpacerType.Horizontal);
            tempSpacer.spacing = Defines.GUI_SPACING * 1;

            this._heart = new FSprite("Heart");
            this._heart.color = Color.red;

            tempSpacer.AddChild(this._heart);

            this._labelHeart = new NMLabel(Assets.font, "+10", Defines.textFontSizeTiny);
            this._labelHeart.shouldDestroyOnRemoveFromStage = false;

            tempSpacer.AddChild(this._labelHeart);

            tempSpacer.UpdatePositions();

            this._spacer.AddChild(tempSpacer);

            FSprite tempEmpty = new FSprite("Empty");

            tempEmpty.height = Defines.GUI_SPACING;

            this._spacer.AddChild(tempEmpty);

            string text = TextManager.GetInstance().GetText("EXTRA_LIFE");

            // Newlines become spaces so the text fits on one line before it is scaled to 70% of
            // the button width.
            text = text.Replace('\n', ' ');

            this._labelExtraLife = new NMLabel(Assets.font, text, Defines.buttonFontSizeSmall);
            this._labelExtraLife.shouldDestroyOnRemoveFromStage = false;

            this._labelExtraLife.ScaleToFitWidth(this.sprite.width * 0.7f);

            this._spacer.AddChild(this._labelExtraLife);

            FSprite empty = new FSprite("Empty");

            empty.height = Defines.GUI_SPACING * 3;

            this._spacer.AddChild(empty);

            FSpacer spacerBuy = new FSpacer(FSpacerType.Horizontal);

            this._labelBuy = new NMLabel(Assets.font, TextManager.GetInstance().GetText("BUY"), Defines.textFontSizeSmall);
            this._labelBuy.shouldDestroyOnRemoveFromStage = false;
            this._labelBuy.ScaleToFitWidth(this.sprite.width - Defines.GUI_SPACING * 4);

            spacerBuy.AddChild(this._labelBuy);

            // Backing sized to the scaled BUY label plus 3 spacing units of width and 2 of height,
            // with a 10-unit slice on the left and right.
            FSliceSprite labelSprite = new FSliceSprite("Shadow", this._labelBuy.width * this._labelBuy.scale + Defines.GUI_SPACING * 3, this._labelBuy.height * this._labelBuy.scale + Defines.GUI_SPACING * 2, 0f, 10f, 0f, 10f);

            labelSprite.color = Color.white;
            labelSprite.alpha = 0.2f;
            spacerBuy.AddStaticChild(labelSprite);
            labelSprite.MoveToBack();

            spacerBuy.UpdatePositions();

            // Placed after UpdatePositions so it centres on the label's laid-out position, raised
            // by 2.
            labelSprite.x = this._labelBuy.x;
            labelSprite.y = this._labelBuy.y + 2;

            this._spacer.AddChild(spacerBuy);

            this._spacer.UpdatePositions();
            baseSpacer.AddChild(this._spacer);
            AddChild(baseSpacer);
            this.content = baseSpacer;

        }

        public override void HandleAddedToStage()
        {
            this.UpdateColors();

            // Paired with the removal in HandleRemovedFromStage, so the handler is attached only
            // while on stage.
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
            this.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);

            this._labelHeart.color = ThemeManager.instance.buttonTextColor;
            this._labelExtraLife.color = ThemeManager.instance.buttonTextColor;
            this._labelBuy.color = ThemeManager.instance.buttonTextColor;
        }

        public void Reset()
        {
        }

        public void Update()
        {
            // Grows 10 units per time unit.
            this._rotationProgress += 10 * Core.time;

            // Whole part mod 10 above 5 means the text wobbles in units 6 to 9, 4 of every 10. The
            // sine over progress × π gives half a cycle per unit, at up to 5.
            if ((int)this._rotationProgress % 10 > 5)
            {
                this._labelExtraLife.rotation = Mathf.Sin(this._rotationProgress * Mathf.PI * 1) * 5;
            }
            else
            {
                this._labelExtraLife.rotation = 0;
            }

            // Absolute cosine keeps the heart scale between 1 and 1.1. At progress 0 it is 1 +
            // |cos 0 × 0.1| = 1.1.
            this._heart.scale = 1 + Mathf.Abs(Mathf.Cos(this._rotationProgress * 0.5f) * 0.1f);


        }

    }


}
