/*
 * A fire-frequency upgrade tab. It follows the same build, price and purchase flow as the other
 * upgrade tabs: CreateContent builds the caption, the value label and an upgrade button in
 * Bullet_Frequency mode, then hands positioning and purchase wiring to Tab.CreateContent. Its
 * price comes from Stats' bullet frequency price, and each purchase adds one to
 * bulletFrequencyUpgradesBought. TabOpened and TabClosed only forward to the base.
 */
using UnityEngine;


namespace JalneRen
{
    public class TabFireFrequency : Tab
    {
        public TabFireFrequency(string tabElementName, float tabX, float pageWidth, float pageHeight, Color tabColor) :
            base(tabElementName, tabX, pageWidth, pageHeight, tabColor)
        {

        }

        public override void CreateContent()
        {
            _infoSpacer = new FSpacer(FSpacerType.Vertical, false);
            _infoSpacer.spacing = Defines.GUI_SPACING * 2;
            // Overwritten by base.CreateContent, which sets the spacer's final y.
            _infoSpacer.y = Core.safeAreaBottom * 0.5f;

            _labelText = new NMLabel(Assets.font, TextManager.GetInstance().GetText("FIRE_FREQUENCE"), Defines.textFontSizeTiny);
            _labelText.shouldDestroyOnRemoveFromStage = false;
            _infoSpacer.AddChild(_labelText);
            _labelValue = new NMLabel(Assets.font, "0m", Defines.textFontSize);
            _labelValue.shouldDestroyOnRemoveFromStage = false;
            _infoSpacer.AddChild(_labelValue);
            _infoSpacer.UpdatePositions();
            AddChild(_infoSpacer);

            _buttonUpgrade = new ButtonUpgrade(ButtonUpgradeModes.Bullet_Frequency, _tabColor);
            AddChild(_buttonUpgrade);

            // Must come after the spacer, the labels and the button exist, since the base method
            // uses them.
            base.CreateContent();
        }

        public override long GetPriceForUpgrade()
        {
            return Stats.instance.CalcCurrentBulletFrequencyPrice();
        }

        public override void UpgradeBought()
        {
            Stats.instance.bulletFrequencyUpgradesBought++;
        }

        public override void UpdateContents()
        {
            _labelText.text = TextManager.GetInstance().GetText("FIRE_FREQUENCE");
            // Unlike the percentage tabs, the value is the plain sum of purchases and the initial
            // frequency, passed as the single argument to a localised format string.
            _labelValue.text = string.Format(TextManager.GetInstance().GetText("FIRE_FREQUENCE_VALUE"), Stats.instance.bulletFrequencyUpgradesBought + Core.initialFireFrequency);

            _infoSpacer.UpdatePositions();
            // Left-aligns both labels four spacings in from the tab's left edge; the text just
            // changed, so the widths are current.
            _labelText.x = -width * 0.5f + _labelText.width * 0.5f + Defines.GUI_SPACING * 4;
            _labelValue.x = -width * 0.5f + _labelValue.width * 0.5f + Defines.GUI_SPACING * 4;

            _buttonUpgrade.UpdateLabels();
            // Right-aligns the button using its width after UpdateLabels has refreshed it.
            _buttonUpgrade.x = width * 0.5f - _buttonUpgrade.width * 0.5f - Defines.GUI_SPACING * 4;

            // The shine shows only when the upgrade is affordable and the tab is enabled.
            _buttonShineAnimation.isVisible = _buttonUpgrade.canAffordUpgrade && _enabled;
        }

        public override void TabOpened()
        {
            base.TabOpened();
        }

        public override void TabClosed()
        {
            base.TabClosed();
        }
    }
}
