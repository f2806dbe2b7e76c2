/*
 * A lazily created, shared HUD bar that shows the heart balance and slides in from the right edge
 * of the screen. _heartProgress is 1 when the bar is hidden off to the right and 0 when it is
 * fully shown. ShowHearts sets how long the bar stays shown. Each Update eases the progress,
 * counts the displayed number one step toward the balance in Stats, and places the bar. Its
 * vertical position is derived from CoinBar, so CoinBar must already be laid out.
 */
using UnityEngine;

namespace JalneRen
{
	public class HeartBar : FContainer
	{
		private static HeartBar _instance;

		private FSpacer _base;
		private FSliceSprite _background;
		private FSprite _heart;

		private NMLabel _labelHearts;
		
		private long _displayedHeartsBalance;

		private bool _bumpingHeart;
		private float _bumpHeartProgress;

		public float height
		{
			get
			{
				return _base.height;
			}
		}

		public static HeartBar instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new HeartBar();
				}
				
				return _instance;
			}
		}
		
		public HeartBar()
		{
			_base = new FSpacer(FSpacerType.Horizontal, false);
			_base.spacing = 2;
			
			AddChild(_base);

			_background = new FSliceSprite("Shadow", 10, 10, 10, 10, 10, 10);
			_background.x = 60;
			_background.y = 3;
			_base.AddStaticChild(_background);
			
			_heart = new FSprite("Heart");
			_heart.y = 2;
			_base.AddChild(_heart);
			
			_labelHearts = new NMLabel(Assets.font, Stats.instance.heartsBalance.ToSimpleK(), Defines.textFontSizeSmall, -1, -1);
			_labelHearts.shouldDestroyOnRemoveFromStage = false;
			_labelHearts.y = 1;

			_displayedHeartsBalance = Stats.instance.heartsBalance;

			_base.AddChild(_labelHearts);
			
			_base.UpdatePositions();
			
			// Parks the bar far off-screen until the first Update computes its real x.
			x = 10000;
			
			// Starts fully hidden.
			_heartProgress = 1.0f;

			PositionHeartBalance();

			ListenForUpdate(Update);

			UpdateColors();

			ThemeManager.instance.ThemeSwitched += UpdateColors;
		}

		public void UpdateColors()
		{
			_background.color = ThemeManager.instance.menuColor;

			_heart.color = Color.red;

			_labelHearts.color = ThemeManager.instance.textColor;
		}

		public void PositionHeartBalance()
		{
			_base.UpdatePositions();
			
			// The background extends 120 units past the content width, and it is offset right by
			// 60 units in the constructor.
			_background.width = _base.width + Defines.GUI_SPACING * 2 + 120.0f;
			_background.height = _base.height + Defines.GUI_SPACING * 2;
			
			// Resting x keeps the bar's right side one spacing unit inside the right screen edge.
			_heartX = Futile.screen.halfWidth - _base.width * 0.5f - Defines.GUI_SPACING * 1;
			// Places the bar three spacing units below the bottom edge of CoinBar.
			_heartY = CoinBar.instance.y - CoinBar.instance.height * 0.5f - _base.height * 0.5f - Defines.GUI_SPACING * 3;

			y = _heartY;
		}

		public void ShowHearts(float time, float delay)
		{
			// Showing is ignored unless extra lives are on and at least one heart has ever been
			// bought.
			if (Core.extraLivesEnabled && Stats.instance.heartsBoughtTotal > 0)
			{
				_heartProgressShowTime = time;
				_heartProgressShowDelay = delay;
			}
		}

		public void HideHearts()
		{
			_heartProgressShowTime = 0;
			_heartProgressShowDelay = 0;
		}

		private float _heartX;
		private float _heartY;
		private float _heartProgress;
		private float _heartProgressShowTime;
		private float _heartProgressShowDelay;

		public void Update()
		{
			if (_displayedHeartsBalance < Stats.instance.heartsBalance)
			{
				_displayedHeartsBalance += 1;
				_labelHearts.text = _displayedHeartsBalance.ToSimpleK();

				PositionHeartBalance();
			}
			
			// A drop in the balance only counts down while the bar is fully shown, so the player
			// sees the loss happen. A gain counts up at once.
			if (_displayedHeartsBalance > Stats.instance.heartsBalance && _heartProgress <= 0)
			{
				_displayedHeartsBalance -= 1;
				_labelHearts.text = _displayedHeartsBalance.ToSimpleK();

				PositionHeartBalance();
			}
			
			if (_bumpingHeart) {
				_bumpHeartProgress += Core.time * 5;
				// Progress rises 5 per second, so a bump lasts about 0.2 s and peaks at scale 1.15
				// halfway through.
				this.scale = 1 + Mathf.Sin(_bumpHeartProgress * Mathf.PI) * 0.15f;
				
				if (_bumpHeartProgress >= 1) {
					this.scale = 1;
					_bumpingHeart = false;
					_bumpHeartProgress = 0;
				}
			}

			// The delay runs out first. Then the show time counts down while the bar slides in
			// toward progress 0. After that the bar slides back out toward 1.
			if (_heartProgressShowTime > 0)
			{
				if (_heartProgressShowDelay <= 0)
				{
					_heartProgressShowTime -= Core.time;
					_heartProgress = NMMath.Merge(_heartProgress, 0.0f, 3 * Core.time);
				}
				else
				{
					_heartProgressShowDelay -= Core.time;
				}
			}
			else
			{
				_heartProgress = NMMath.Merge(_heartProgress, 1.0f, 3 * Core.time);
			}


			// At progress 1 the bar is pushed right by its content width plus five spacing units.
			// EaseInOutBack gives the slide a slight overshoot.
			x = _heartX + NMMath.EaseInOutBack(_heartProgress) * (_base.width + Defines.GUI_SPACING * 5);
			y = _heartY;

			// Reattaches the content whenever the bar is at least partly on screen but _base has
			// no stage.
			if (_heartProgress < 1 && this._base.stage == null)
			{
				AddChild(_base);
			}
		}
	}
}
