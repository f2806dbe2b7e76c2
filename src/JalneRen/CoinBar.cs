/*
 * Keeps one lazily built balance widget in the top-right GUI that slides in when coins are
 * collected. CoinCollected credits Stats at once and launches a pooled CoinDummy from the coin's
 * stage position. Update, registered in the constructor, retires finished dummies and adds their
 * value to the displayed balance. It also steps the display toward the stored balance, plays a
 * bump and slide animation, and publishes the coin icon's position to Core so dummies know where
 * to fly.
 */
using UnityEngine;

namespace JalneRen
{
	public class CoinBar : FContainer
	{
		static CoinBar _instance;

		FSpacer _base;
		FSliceSprite _background;
		CoinSprite _coin;
		NMLabel _labelCoins;

		/// <summary>
		/// The pool starts empty; dummies are created on demand and reused once they arrive.
		/// </summary>
		ObjectPool<CoinDummy> _coinDummies = new ObjectPool<CoinDummy>(() => new CoinDummy(), 0);

		/// <summary>
		/// The balance shown on the label, which lags Stats.instance.coinsBalance and is stepped
		/// toward it in Update.
		/// </summary>
		long _displayedCoinBalance;

		bool _bumpingCoin;
		float _bumpCoinProgress;
		float _coinX;
		float _coinY;
		/// <summary>
		/// 0 means fully slid in; 1 means pushed right by the bar's width plus five spacings.
		/// </summary>
		float _coinProgress;
		float _coinProgressShowTime;
		float _coinProgressShowDelay;

		double _lastCoinCollectedTime;
		int _collectCombo;

		public bool autoUpdateBalance = true;

		CoinBar()
		{
			_base = new FSpacer(FSpacerType.Horizontal, false);
			_base.spacing = 2f;
			AddChild(_base);

			_background = new FSliceSprite("Shadow", 10f, 10f, 10f, 10f, 10f, 10f);
			_background.x = 60;
			_background.y = 3f;
			_base.AddStaticChild(_background);

			_coin = new CoinSprite();
			_coin.y = 2f;
			_coin.scale = 0.5f;
			_base.AddChild(_coin);

			_labelCoins = new NMLabel(Assets.font, Stats.instance.coinsBalance.ToSimpleK(), Defines.textFontSizeSmall, -1, -1);
			_labelCoins.shouldDestroyOnRemoveFromStage = false;
			_labelCoins.y = 1f;

			_displayedCoinBalance = Stats.instance.coinsBalance;

			_base.AddChild(_labelCoins);

			_base.UpdatePositions();

			// The first Update replaces this with the eased slide position.
			x = 10000f; //start far away

			_coinProgress = 1f;

			PositionCoinBalance();

			ListenForUpdate(Update);
			UpdateColors();

			ThemeManager.instance.ThemeSwitched += UpdateColors;
		}

		public float height
		{
			get
			{
				return _base.height;
			}
		}

		public static CoinBar instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new CoinBar();
				}
				return _instance;
			}
		}

		public void UpdateColors()
		{
			_background.color = ThemeManager.instance.menuColor;
			_labelCoins.color = ThemeManager.instance.textColor;
			_coin.UpdateColors();
		}

		public void CoinCollected(Coin coin, float time)
		{
			ShowCoin(time, 0f);
			Stats.instance.coinsBalance += coin.coinValue;
			Stats.instance.coinsCollectedGame += coin.coinValue;
			Stats.instance.coinsCollectedTotal += coin.coinValue;
			CoinDummy coinDummy = _coinDummies.GetObject();
			Vector2 posOther = coin.container.LocalToOther(coin.GetPosition(), stage);
			coinDummy.Reset(posOther.x, posOther.y, 0f, coin.coinValue);
			BallBlastMain.stageGui.AddChild(coinDummy);
			// Collections less than 2 seconds apart raise the combo count; a longer gap resets it
			// to 0.
			if (Time.timeSinceLevelLoad - _lastCoinCollectedTime < 2)
			{
				_collectCombo++;
			}
			else
			{
				_collectCombo = 0;
			}
			_lastCoinCollectedTime = Time.timeSinceLevelLoad;
		}

		void PositionCoinBalance()
		{
			_base.UpdatePositions();

			_background.width = _base.width + (Defines.GUI_SPACING * 2f) + 120f;
			_background.height = _base.height + (Defines.GUI_SPACING * 2f);

			_coinX = Core.guiHalfWidth - (_base.width * 0.5f) - (Defines.GUI_SPACING * 1f);
			_coinY = Core.guiHalfHeight - _base.height * 0.5f - (Defines.GUI_SPACING * 4f) - Core.safeAreaTop;
			y = _coinY;
		}

		public void ShowCoin(float time, float delay)
		{
			_coinProgressShowTime = time;
			_coinProgressShowDelay = delay;
		}

		public void HideCoin()
		{
			_coinProgressShowTime = 0f;
			_coinProgressShowDelay = 0f;
		}

		public void Update()
		{
			// Walks backward so indices stay valid if returning a dummy to the pool shrinks the
			// objects list.
			for (int i = _coinDummies.objects.Count - 1; i >= 0; i--)
			{
				CoinDummy cd = _coinDummies.objects[i];
				if (cd.IsDone())
				{
					cd.RemoveFromContainer();
					_coinDummies.PutObject(cd);
					_displayedCoinBalance += cd.coinValue;
					_labelCoins.text = _displayedCoinBalance.ToSimpleK();
					PositionCoinBalance();

					if (!_bumpingCoin)
					{
						_bumpingCoin = true;
						_bumpCoinProgress = 0f;
					}
				}
			}

			if (autoUpdateBalance && _displayedCoinBalance < Stats.instance.coinsBalance)
			{
				// The step scales with the gap. More than 100 behind adds 5% of the gap (1000
				// behind adds 50); more than 5 behind adds 5; otherwise it adds 1.
				if (_displayedCoinBalance < Stats.instance.coinsBalance - 100)
				{
					_displayedCoinBalance += (long)(Mathf.Abs(Stats.instance.coinsBalance - _displayedCoinBalance) * 0.05f);
				}
				else if (_displayedCoinBalance < Stats.instance.coinsBalance - 5)
				{
					_displayedCoinBalance += 5;
				}
				else
				{
					_displayedCoinBalance += 1;
				}
				_labelCoins.text = _displayedCoinBalance.ToSimpleK();
				PositionCoinBalance();
			}

			// Counting down waits until the bar is fully slid in. The display can run above the
			// stored balance when finished dummies add their value after it has already caught up.
			if (_displayedCoinBalance > Stats.instance.coinsBalance && _coinProgress <= 0)
			{
				if (_displayedCoinBalance > Stats.instance.coinsBalance + 100)
				{
					_displayedCoinBalance -= (long)(Mathf.Abs(Stats.instance.coinsBalance - _displayedCoinBalance) * 0.05f);
				}
				else if (_displayedCoinBalance > Stats.instance.coinsBalance + 5)
				{
					_displayedCoinBalance -= 5;
				}
				else
				{
					_displayedCoinBalance -= 1;
				}
				_labelCoins.text = _displayedCoinBalance.ToSimpleK();
				PositionCoinBalance();
			}

			if (_bumpingCoin)
			{
				_bumpCoinProgress += Core.time * 5f;
				// Progress rises 5 per second, so the pulse lasts 0.2 s and peaks at scale 1.15
				// halfway.
				scale = 1f + Mathf.Sin(_bumpCoinProgress * Mathf.PI) * 0.15f;
				if (_bumpCoinProgress >= 1f)
				{
					scale = 1f;
					_bumpingCoin = false;
					_bumpCoinProgress = 0f;
				}
			}

			// ShowCoin's delay counts down first, then its show time while progress eases to 0;
			// once the time is used up, progress eases back to 1.
			if (_coinProgressShowTime > 0)
			{
				if (_coinProgressShowDelay <= 0)
				{
					_coinProgressShowTime -= Core.time;
					_coinProgress = NMMath.Merge(_coinProgress, 0f, 3f * Core.time);
				}
				else
				{
					_coinProgressShowDelay -= Core.time;
				}
			}
			else
			{
				_coinProgress = NMMath.Merge(_coinProgress, 1f, 3f * Core.time);
			}

			x = _coinX + NMMath.EaseInOutBack(_coinProgress) * (_base.width + Defines.GUI_SPACING * 5f);
			y = _coinY;

			// Re-attaches the row if it has left the stage while the bar is at least partly shown.
			if (_coinProgress < 1 && _base.stage == null)
			{
				AddChild(_base);
			}

			Core.coinCollectX = _coinX + _coin.x;
			Core.coinCollectY = _coinY + _coin.y;
		}
	}
}
