/*
 * Shows an upgrade or purchase button whose label, price and affordability come from the shared
 * game stats for one mode. UpdateLabels reads the price and the limit for that mode, sets
 * canAffordUpgrade, rebuilds the price row as a coin with amount, FREE, MAX or the watch badge,
 * then relayouts and recolours. Update wobbles and pulses the button only while the upgrade is
 * affordable, and colours follow theme switches through the ThemeSwitched event.
 */
using UnityEngine;

namespace JalneRen
{
    public class ButtonUpgrade : FButtonScale
    {
        private FSpacer _mainSpacer;
        private FSpacer _upgradeSpacer;
        private FSpacer _priceSpacer;

        private NMLabel _upgradeLabel;
        private NMLabel _priceLabel;

        private Coin _coin;

        private FSprite _badge;

        /// <summary>
        /// Chooses the label text, the price source and whether the price row shows a coin or the
        /// watch badge.
        /// </summary>
        private ButtonUpgradeModes _mode;

        /// <summary>
        /// Set by UpdateLabels. It drives the enabled colours and the wobble and pulse in Update.
        /// </summary>
        public bool canAffordUpgrade;

        /// <summary>
        /// Grows by 3 per time unit. Its whole part picks the wobble window, and its fraction picks
        /// the wobble angle.
        /// </summary>
        private float _rotationProgress;

        private Color _buttonColor;

        public ButtonUpgrade(ButtonUpgradeModes mode, Color buttonColor) : base("Button", 10)
        {
            this._mode = mode;
            this._buttonColor = buttonColor;

            this._mainSpacer = new FSpacer(FSpacerType.Horizontal);
            this._mainSpacer.spacing = Defines.GUI_SPACING * 1;

            this._upgradeSpacer = new FSpacer(FSpacerType.Vertical);
            this._upgradeSpacer.marginLeft = Defines.GUI_SPACING * 2;
            this._upgradeSpacer.marginRight = Defines.GUI_SPACING * 1;
            this._upgradeSpacer.spacing = 3;

            string labelText = TextManager.GetInstance().GetText("UPGRADE");

            // Triple_Coins says CLAIM and Buy_Cannon says UNLOCK. Every other mode keeps UPGRADE.
            switch (mode)
            {
                case ButtonUpgradeModes.Triple_Coins:
                    labelText = TextManager.GetInstance().GetText("CLAIM");
                    break;

                case ButtonUpgradeModes.Buy_Cannon:
                    labelText = TextManager.GetInstance().GetText("UNLOCK");
                    break;
            }

            this._upgradeLabel = new NMLabel(Assets.font, labelText, Defines.textFontSizeMicro);
            this._upgradeLabel.shouldDestroyOnRemoveFromStage = false;

            this._upgradeSpacer.AddChild(this._upgradeLabel);

            this._badge = new FSprite("Watch");

            this._priceSpacer = new FSpacer(FSpacerType.Horizontal);
            this._priceSpacer.spacing = Defines.GUI_SPACING * 1;

            // Triple_Coins never creates a coin, so _coin stays null for that mode, and
            // UpdateLabels takes its badge branch.
            if (mode == ButtonUpgradeModes.Triple_Coins)
            {
                this._priceSpacer.AddChild(this._badge);
            }
            else
            {
                this._coin = new Coin(0.9f);
                this._priceSpacer.AddChild(this._coin);
            }

            this._priceLabel = new NMLabel(Assets.font, "-", Defines.buttonFontSize);
            this._priceLabel.shouldDestroyOnRemoveFromStage = false;

            this._priceLabel.y = -2;
            this._priceSpacer.AddChild(this._priceLabel);

            this._priceSpacer.UpdatePositions();
            this._upgradeSpacer.AddChild(this._priceSpacer);
            this._upgradeSpacer.UpdatePositions();

            this._mainSpacer.AddChild(this._upgradeSpacer);

            this._mainSpacer.UpdatePositions();
            this._mainSpacer.y = -2;

            AddChild(this._mainSpacer);

            // The spacer becomes the button's content, so it moves with the press effect of
            // FButtonScale.
            content = this._mainSpacer;

            this.UpdateWidth(this._mainSpacer.width);

            this.UpdateLabels();
            this.UpdateColors();

            // Subscribed for the life of the object. Nothing shown here removes the handler.
            ThemeManager.instance.ThemeSwitched += this.UpdateColors;
        }

        public float width
        {
            get { return this.sprite.width; }
        }

        public float height
        {
            get { return this.sprite.height; }
        }

        public override void HandleAddedToStage()
        {
            base.HandleAddedToStage();

            this.ListenForUpdate(this.Update);
        }

        public override void HandleRemovedFromStage()
        {
            this.RemoveListenForUpdate();

            base.HandleRemovedFromStage();
        }

        /// <summary>
        /// Affordable buttons use the given colour. Otherwise the colour is 85% of the way toward
        /// grey, which reads as disabled.
        /// </summary>
        public void UpdateColors()
        {
            if (this.canAffordUpgrade)
            {
                this.SetColors(this._buttonColor, this._buttonColor);
            }
            else
            {
                Color disabledColor = Color.Lerp(this._buttonColor, Color.gray, 0.85f);

                this.SetColors(disabledColor, disabledColor);
            }

            if (this._badge != null)
            {
                this._badge.color = ThemeManager.instance.buttonTextColor;
            }

            this._upgradeLabel.color = ThemeManager.instance.buttonTextColor;
            this._priceLabel.color = ThemeManager.instance.buttonTextColor;
        }

        /// <summary>
        /// Rebuilds the label, price row, width and colours from current stats. Call it after a
        /// purchase or a balance change.
        /// </summary>
        public void UpdateLabels()
        {
            string labelText = TextManager.GetInstance().GetText("UPGRADE");

            if (this._mode == ButtonUpgradeModes.Triple_Coins)
            {
                labelText = TextManager.GetInstance().GetText("CLAIM");
            }
            else if (this._mode == ButtonUpgradeModes.Buy_Cannon)
            {
                labelText = TextManager.GetInstance().GetText("UNLOCK");
            }

            this._upgradeLabel.text = labelText;

            long price = 0;
            bool isMax = false;

            // Triple_Coins has no case, so its price stays 0 and isMax stays false.
            switch (this._mode)
            {
                case ButtonUpgradeModes.Bullet_Frequency:
                    price = Stats.instance.CalcCurrentBulletFrequencyPrice();
                    isMax = (Stats.instance.bulletFrequencyUpgradesBought >= Core.maxBulletFrequencyUpgrades);
                    break;

                case ButtonUpgradeModes.Bullet_Power:
                    price = Stats.instance.CalcCurrentBulletPowerPrice();
                    // Power, coin and offline upgrades stop at 190 purchases. Bullet frequency
                    // uses Core.maxBulletFrequencyUpgrades, and cannons stop when all are
                    // unlocked.
                    isMax = (Stats.instance.bulletPowerUpgradesBought >= 190);
                    break;

                case ButtonUpgradeModes.Coins:
                    price = Stats.instance.CalcCurrentCoinUpgradePrice();
                    isMax = (Stats.instance.coinUpgradesBought >= 190);
                    break;

                case ButtonUpgradeModes.Offline:
                    price = Stats.instance.CalcCurrentOfflineUpgradePrice();
                    isMax = (Stats.instance.offlineUpgradesBought >= 190);
                    break;

                case ButtonUpgradeModes.Buy_Cannon:
                    price = Stats.instance.CalcCurrentCannonPrice();
                    isMax = CannonData.instance.CountUnlockedCannons() >= CannonData.instance.GetCannonCount();
                    break;
            }

            // Affordability needs both enough coins and room to upgrade; a balance of 500 against
            // price 500 passes unless the mode is maxed.
            this.canAffordUpgrade = (Stats.instance.coinsBalance >= price && isMax == false);

            // Cleared first so each branch below adds the row's pieces in the order it needs.
            this._priceSpacer.RemoveAllChildren();

            if (this._coin != null)
            {
                // Maxed: the row shows only MAX, and the coin is hidden by scale 0.
                if (isMax)
                {
                    this._priceSpacer.AddChild(this._priceLabel);
                    this._priceLabel.text = TextManager.GetInstance().GetText("MAX");
                    this._coin.scale = 0;
                }
                else if (price == 0)
                {
                    this._priceSpacer.AddChild(this._badge);
                    this._priceSpacer.AddChild(this._priceLabel);

                    this._priceLabel.text = TextManager.GetInstance().GetText("FREE");
                    this._coin.scale = 0;
                }
                else
                {
                    this._priceSpacer.AddChild(this._coin);
                    this._priceSpacer.AddChild(this._priceLabel);

                    // Normal case: a coin plus the price in short form.
                    this._priceLabel.text = price.ToSimpleK();
                    this._coin.scale = 0.7f;
                }
            }
            else
            {
                this._priceSpacer.AddChild(this._badge);
                this._priceSpacer.AddChild(this._priceLabel);
            }

            if (this._badge != null)
            {
                this._badge.scale = 0.9f;
            }

            this._priceSpacer.UpdatePositions();
            this._upgradeSpacer.UpdatePositions();

            this._mainSpacer.UpdatePositions();

            // Nudges the label up after layout when the row shows only MAX.
            if (isMax)
                this._upgradeLabel.y += 3;

            this.UpdateWidth(this._mainSpacer.width - 20);

            this.UpdateColors();
        }

        /// <summary>
        /// Lays out with the given price, then runs the full UpdateLabels, which recomputes the
        /// text, affordability and colours from Stats.
        /// </summary>
        public void UpdateLabels(long price)
        {
            this._priceLabel.text = price.ToSimpleK();

            if (this._coin != null)
            {
                this._coin.scale = 0.7f;
            }

            this._priceSpacer.UpdatePositions();
            this._upgradeSpacer.UpdatePositions();

            this._mainSpacer.UpdatePositions();

            this.UpdateWidth(this._mainSpacer.width - 20);
            this.UpdateColors();

            this.UpdateLabels();
        }

        public void Update()
        {
            this._rotationProgress += 3 * Core.time;

            // Wobbles while the whole part mod 9 is 7 or 8, which is 2 of every 9 units, about
            // 0.67 of every 3 time units. The angle does one sine cycle per unit at up to 5; at
            // progress 7.25 it is sin(π/2) × 5 = 5.
            if ((int)this._rotationProgress % 9 > 6 && this.canAffordUpgrade)
            {
                this.rotation = Mathf.Sin(this._rotationProgress * Mathf.PI * 2) * 5;
            }
            else
            {
                this.rotation = 0;
            }

            // The pulse scaling of FButtonScale runs only while the upgrade is affordable.
            if (this.canAffordUpgrade)
                this.HandleUpdateScale();
        }
    }
}
