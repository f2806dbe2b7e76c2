/*
 * A tab page in a menu: a coloured page with a clickable tab sprite above its top edge, plus a
 * badge, a shine animation and an upgrade button. The constructor builds the fixed visuals. Each
 * subclass's CreateContent builds the labels and the upgrade button, then calls this
 * CreateContent, which positions them and wires up the purchase handler. Pressing the tab
 * refreshes the contents, brings the page to the front and raises TabPressed. A purchase checks
 * the price against Stats.instance, plays an ad first when the price is zero, then UpgradeDone
 * deducts the coins, saves and refreshes the menu.
 */
using UnityEngine;


namespace JalneRen
{
    public class Tab : FSpacer
    {
        public delegate void TabEventHandler(Tab tab);
        /// <summary>
        /// Raised only from TabButtonPressed while the tab is enabled, after the contents are
        /// refreshed and the page is moved to the front; TabManager subscribes to close the other
        /// tabs.
        /// </summary>
        public event TabEventHandler TabPressed;

        /// <summary>
        /// Set by SetEnabled; it gates TabButtonPressed, and subclasses use it to hide the shine
        /// animation.
        /// </summary>
        protected bool _enabled = true;

        private FSprite _tabBackground;
        private FSprite _tab;
        private FSprite _badge;

        private FSprite _background;

        protected ButtonShineAnimation _buttonShineAnimation;

        private FButton _pageButton;
  
        protected FButton _tabButton;
        
        protected FSpacer _infoSpacer;

        protected NMLabel _labelText;
        protected NMLabel _labelValue;

        protected ButtonUpgrade _buttonUpgrade;

        /// <summary>
        /// Kept so SetEnabled(true) can restore the tab's own colour after it has been greyed out.
        /// </summary>
        protected Color _tabColor;

        /// <summary>
        /// Stored when the upgrade button is released and read later by UpgradeDone, which may run
        /// only after an ad callback; the amount deducted is the price seen at the press.
        /// </summary>
        protected long _price;

        private ParticleSystems _particleSystem;

        /// <summary>
        /// Seconds since level load of the last accepted upgrade press; with _upgradeCombo it
        /// counts presses less than 0.25 s apart, which raises the sound pitch.
        /// </summary>
        private double _lastUpgradeTime;
        private int _upgradeCombo;

        public bool enabled
        {
            get { return _enabled; }
        }

        public float tabX
        {
            get { return _tab.x; }
        }

        public float tabWidth
        {
            get { return _tab.width; }
        }

        public float tabHeight
        {
            get { return _tab.height; }
        }

        public Vector2 upgradeButtonPos
        {
            // Adds this tab's own offset to the button's local position, giving the button's
            // position in the tab's parent space.
            get { return new Vector2(_buttonUpgrade.x + x, _buttonUpgrade.y + y); }
        }

        /// <summary>
        /// tabX is where the tab sprite starts along the page's top edge; pageWidth and pageHeight
        /// size the page, which is centred on this container's origin.
        /// </summary>
        public Tab(string tabElementName, float tabX, float pageWidth, float pageHeight, Color tabColor) : base(FSpacerType.Horizontal, false)
        {

            _tabColor = tabColor;

            _background = new FSprite("Blank");
            _background.width = pageWidth;
            _background.height = pageHeight;
            _background.color = tabColor;

            AddChild(_background);
            UpdatePositions();

            // bottom plate
            FSprite backgroundBottom = new FSprite("Blank");
            // A copy of the page moved 5 units down and lightened 75% toward white shows as a lip
            // under the page.
            backgroundBottom.y = -5;
            backgroundBottom.width = pageWidth;
            backgroundBottom.height = pageHeight;
            backgroundBottom.color = Color.Lerp(tabColor, Color.white, 0.75f);
            
            AddStaticChild(backgroundBottom);

            _pageButton = new FButton("Empty");
            _pageButton.sprite.width = _background.width;
            _pageButton.sprite.height = _background.height;
            _pageButton.x = _background.x;
            _pageButton.y = _background.y;
            AddStaticChild(_pageButton);

            // tab
            _tab = new FSprite("Tab");
            _tab.color = tabColor;
            // Half the tab's height above the page's half height puts the tab's bottom edge on the
            // page's top edge. With tabX 0 and a tab 100 wide, x is 55, while the darker back copy
            // below sits at 50, so the back copy shows 5 units to the left.
            _tab.x = tabX + _tab.width * 0.5f + 5;
            _tab.y = pageHeight * 0.5f + _tab.height * 0.5f;
            AddStaticChild(_tab);

            _tabBackground = new FSprite("Tab");
            _tabBackground.color = Color.Lerp(tabColor, Color.black, 0.25f);
            _tabBackground.x = tabX + _tab.width * 0.5f;
            _tabBackground.y = pageHeight * 0.5f + _tab.height * 0.5f;
            AddStaticChild(_tabBackground);
            // Sent to the back so the darker copy shows only as an offset edge behind the tab and
            // the page.
            _tabBackground.MoveToBack();
            
            _badge = new FSprite(tabElementName);
            _badge.x = _tab.x;
            _badge.y = _tab.y;
            _badge.color = ThemeManager.instance.textColor;
            AddStaticChild(_badge);

            // Centred on the tab; subclasses show it only when the upgrade is affordable and the
            // tab is enabled.
            _buttonShineAnimation = new ButtonShineAnimation("Tab_Shine_", 8);
            AddStaticChild(_buttonShineAnimation);
            _buttonShineAnimation.x = _tab.x;
            _buttonShineAnimation.y = _tab.y;

            // A hit area the size of the tab sprite; releasing it calls TabButtonPressed.
            _tabButton = new FButton("Empty");
            _tabButton.sprite.width = _tab.width;
            _tabButton.sprite.height = _tab.height;
            _tabButton.x = _tab.x;
            _tabButton.y = _tab.y;
            AddStaticChild(_tabButton);

            // Particles are added by AddParticleBlast and advanced by Update.
            _particleSystem = new ParticleSystems(16, 16);

            _tabButton.SignalRelease += TabButtonPressed;

            UpdateColors();

            // Keeps the label colours in step with theme switches after construction.
            ThemeManager.instance.ThemeSwitched += UpdateColors;
        }

        public void UpdateColors()
        {
            // The labels exist only after a subclass's CreateContent, so this guard lets the
            // constructor call the method before that; _labelValue is assumed to be created
            // together with _labelText.
            if (_labelText != null)
            {
                _labelText.color = ThemeManager.instance.buttonTextColor;
                _labelValue.color = ThemeManager.instance.buttonTextColor;
            }
        }

        /// <summary>
        /// Spawns a sparkle burst at a point in this tab's local coordinates; the emitter is
        /// parented to this tab.
        /// </summary>
        public void AddParticleBlast(float xPos, float yPos)
        {
            ParticleEmitter medalAddBlast = _particleSystem.AddParticleEmitter("Particles/Sparkle", this);
            Effects.InitEmitter_Medal_Star_Blast(medalAddBlast, new Vector2(xPos, yPos), 25f);
        }

        public override void HandleAddedToStage()
        {
            base.HandleAddedToStage();

            // Update is registered only while the tab is on stage, so particles advance only then;
            // removal unregisters it before the base handler runs.
            ListenForUpdate(Update);
        }

        public override void HandleRemovedFromStage()
        {
            RemoveListenForUpdate();

            base.HandleRemovedFromStage();
        }

        /// <summary>
        /// Precondition: the subclass must assign _infoSpacer, _buttonUpgrade, _labelText and
        /// _labelValue before calling this. Both the spacer and the button get y = pageHeight/2 −
        /// spacerHeight/2 − 3 spacings, so they share a centre line near the top of the page.
        /// </summary>
        public virtual void CreateContent()
        {
            _infoSpacer.y = _background.height * 0.5f - _infoSpacer.height * 0.5f - Defines.GUI_SPACING * 3;
            _buttonUpgrade.y = _background.height * 0.5f - _infoSpacer.height * 0.5f - Defines.GUI_SPACING * 3;

            UpdateColors();

            // A new handler is attached each time this method runs.
            _buttonUpgrade.SignalRelease += delegate (FButton a)
            {
                // Recomputed on each press so the price reflects the current upgrade count.
                _price = GetPriceForUpgrade();
                // Both the button's own affordability flag and the real balance must agree; a
                // price of 0 passes the balance check at any non-negative balance.
                if (_buttonUpgrade.canAffordUpgrade && Stats.instance.coinsBalance >= _price)
                {
                    SoundPlayer.instance.PlaySound("Button");

                    // A press within 0.25 s of the last accepted one extends the combo; a slower
                    // press resets it to 0.
                    if (Time.timeSinceLevelLoad - _lastUpgradeTime < 0.25f)
                    {
                        _upgradeCombo++;
                    }
                    else
                    {
                        _upgradeCombo = 0;
                    }
                    _lastUpgradeTime = Time.timeSinceLevelLoad;

                    // For example, combo 5 gives Clamp01(0.5) = 0.5 and a pitch of 1.15; a combo
                    // of 10 or more is capped at 1.3.
                    float pitch = NMMath.Lerp(1.0f, 1.3f, Mathf.Clamp01(_upgradeCombo / 10.0f));
                    SoundPlayer.instance.PlaySound("Upgrade", pitch);

                    // A zero price is the free upgrade: the availability flag is cleared at once,
                    // but the upgrade is completed only in the ad callback.
                    if (_price == 0)
                    {
                        Stats.instance.currentFreeUpgradeAvailable = 0;
                        AdsManagerInfo.Instance.PlayAdsVideo(() => { UpgradeDone(); }, null);
                    }
                    else
                    {
                        UpgradeDone();
                    }
                }
            };
        }



        /// <summary>
        /// UpgradeBought runs first so the upgrade count is raised before the coins are deducted (0
        /// for a free upgrade), the stats are saved and the labels and menu recompute from it.
        /// </summary>
        private void UpgradeDone()
        {
            UpgradeBought();
            Stats.instance.coinsBalance -= _price;

            if (_price == 0)
            {
                // we get a free upgrade add state back to playing mode
                Stats.instance.playTimeWithNoFreeUpgrade = 0;
            }

            Stats.instance.Save();
            // Label positions are relative to the spacer, so the spacer offset is added to place
            // the burst on the value label in tab coordinates.
            AddParticleBlast(_infoSpacer.x + _labelValue.x, _infoSpacer.y + _labelValue.y);

            Core.UpdateFireStatsNormal();

            _buttonUpgrade.UpdateLabels();
            Menu.instance.CheckTabUnlocks();
            Menu.instance.UpdateLabels();
            Menu.instance.UpdateProgress();

            BallBlastGame.instance.CheckForNewThemeUnlock();
        }

        public virtual void UpdateContents()
        {
            // override me
        }

        /// <summary>
        /// A subclass that doesn't override this returns 0, which the purchase handler treats as a
        /// free upgrade that needs an ad.
        /// </summary>
        public virtual long GetPriceForUpgrade()
        {
            // override me
            return 0;
        }

        public virtual void UpgradeBought()
        {
            // override me
        }

        public virtual void TabOpened()
        {
            // Reached only through TabButtonPressed while enabled, so _tab.color is the tab's own
            // colour here, not grey.
            Menu.instance.SetStatsColor(_tab.color);
        }

        public virtual void TabClosed()
        {
            // override me
        }

        /// <summary>
        /// The button argument is ignored, which is why SwitchToTab can pass null. A disabled tab
        /// does nothing, and the sound and the event fire only when there is a subscriber.
        /// </summary>
        public void TabButtonPressed(FButton button)
        {
            if (_enabled)
            {
                UpdateContents();
                MoveToFront();
                TabOpened();
                // notify our handlers, our tab was pressed
                if (TabPressed != null)
                {
                    SoundPlayer.instance.PlaySound("Button");
                    TabPressed(this);
                }
            }
        }

        /// <summary>
        /// Disabled greys the tab and its back copy and fades the badge to 5% alpha; enabled
        /// restores the colours. Shine visibility isn't changed here, since subclasses recompute it
        /// in UpdateContents.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            _enabled = enabled;

            if (_enabled)
            {
                _tab.color = _tabColor;
                _tabBackground.color = Color.Lerp(_tabColor, Color.black, 0.25f);
                _badge.alpha = 1.0f;
            }
            else
            {
                _tab.color = Color.grey;
                _tabBackground.color = Color.Lerp(Color.grey, Color.black, 0.25f);
                _badge.alpha = 0.05f;
            }
        }

        public void Update()
        {
            // Advances the particles using Core.time.
            _particleSystem.Update(Core.time, 0, 0);
        }
    }
}
