/*
 * A fire-power upgrade tab. CreateContent builds a caption, a value label and an upgrade button in
 * Bullet_Power mode, then lets Tab.CreateContent position them and handle purchases. The price
 * comes from Stats' bullet power price, and each purchase adds one to bulletPowerUpgradesBought.
 * UpdateContents shows the fire power as a rounded percentage.
 */
using UnityEngine;


namespace JalneRen
{
    public class TabFirePower : Tab
    {
        public TabFirePower(string tabElementName, float tabX, float pageWidth, float pageHeight, Color tabColor) :
            base(tabElementName, tabX, pageWidth, pageHeight, tabColor)
        {

        }

        public override void CreateContent()
        {
            _infoSpacer = new FSpacer(FSpacerType.Vertical, false);
            _infoSpacer.spacing = Defines.GUI_SPACING * 2;
            // Replaced by base.CreateContent, which sets the spacer's final y.
            _infoSpacer.y = Core.safeAreaBottom * 0.5f;

            _labelText = new NMLabel(Assets.font, TextManager.GetInstance().GetText("FIRE_POWER"), Defines.textFontSizeTiny);
            _labelText.shouldDestroyOnRemoveFromStage = false;
            _infoSpacer.AddChild(_labelText);
            _labelValue = new NMLabel(Assets.font, "0", Defines.textFontSize);
            _labelValue.shouldDestroyOnRemoveFromStage = false;
            _infoSpacer.AddChild(_labelValue);
            _infoSpacer.UpdatePositions();
            AddChild(_infoSpacer);

            _buttonUpgrade = new ButtonUpgrade(ButtonUpgradeModes.Bullet_Power, _tabColor);
            AddChild(_buttonUpgrade);

            // Called last because the base method uses the spacer, the labels and the button.
            base.CreateContent();
        }

        public override long GetPriceForUpgrade()
        {
            return Stats.instance.CalcCurrentBulletPowerPrice();
        }

        public override void UpgradeBought()
        {
            Stats.instance.bulletPowerUpgradesBought++;
        }

        public override void UpdateContents()
        {
            _labelText.text = TextManager.GetInstance().GetText("FIRE_POWER");
            // Power is (initial + bought × per-upgrade) × 100, rounded to an int; with an initial
            // value of 1.0 and 0.25 per upgrade, 2 purchases show 150%.
            int multiplier = Mathf.RoundToInt((Core.initialFirePower + (Stats.instance.bulletPowerUpgradesBought * Core.additionalFirePowerPerUpgrade)) * 100.0f);
            _labelValue.text = string.Format("{0}%", multiplier);

            _infoSpacer.UpdatePositions();
            // Left-aligns each label four spacings in from the tab container's left edge.
            _labelText.x = -width * 0.5f + _labelText.width * 0.5f + Defines.GUI_SPACING * 4;
            _labelValue.x = -width * 0.5f + _labelValue.width * 0.5f + Defines.GUI_SPACING * 4;

            _buttonUpgrade.UpdateLabels();
            // Right-aligns the button four spacings in, after UpdateLabels may have resized it.
            _buttonUpgrade.x = width * 0.5f - _buttonUpgrade.width * 0.5f - Defines.GUI_SPACING * 4;

            _buttonShineAnimation.isVisible = _buttonUpgrade.canAffordUpgrade && _enabled;
        }
    }
}
