/*
 * A progress bar between two level-number markers, filled by balls popped out of balls needed or,
 * on boss levels, by boss hits out of boss power. Reset lays out the markers for a given level.
 * When bosses are enabled it swaps a skull badge in for whichever label is a multiple of five.
 * While on stage, Update polls Stats every frame and eases the fill upward, but a drop shows at
 * once.
 */
using UnityEngine;

namespace JalneRen
{
	public class LevelProgress : FSpacer
	{
		private FSprite _progressBack;
		private FWipeSprite _progressFill;

		private FSliceSprite _levelStart;
		private FSliceSprite _levelEnd;

		private FLabel _labelStart;
		private FLabel _labelEnd;

		private FSprite _bossBadge;

		private float _wipeAmountDest;

		public string percentage
		{
			get
			{
				// Formats the target fill as a whole percent, so 0.456 becomes "46".
				return (_wipeAmountDest * 100).ToString("N0");
			}
		}

		public bool isFull
		{
			get
			{
				return _wipeAmountDest >= 1;
			}
		}

		public LevelProgress () : base(FSpacerType.Horizontal, false)
		{
			_progressBack = new FSprite("Blank");
			AddStaticChild(_progressBack);

			_progressFill = new FWipeSprite("Blank");
			AddStaticChild(_progressFill);

			_levelStart = new FSliceSprite("ScoreMarker", 20, 20, 10, 10, 10, 10);
			AddStaticChild(_levelStart);

			_levelEnd = new FSliceSprite("ScoreMarker", 20, 20, 10, 10, 10, 10);
			AddStaticChild(_levelEnd);

			_labelStart = new FLabel("Font_Score", "0");
			_labelStart.scale = 0.7f;
			_labelStart.y = -2;
			AddStaticChild(_labelStart);

			_labelEnd = new FLabel("Font_Score", "0");
			_labelEnd.scale = 0.7f;
			_labelEnd.y = -2;
			AddStaticChild(_labelEnd);

			_bossBadge = new FSprite("Skull_Small");
			_bossBadge.isVisible = false;
			AddStaticChild(_bossBadge);

			// The width must be set before Reset, because every layout position there is derived
			// from it.
			width = Core.guiHalfWidth * 0.7f;

			Reset (1);
		}

		public override void HandleAddedToStage ()
		{
			base.HandleAddedToStage ();
			
			UpdateColors();
			
			ListenForUpdate(Update);
		}

		public override void HandleRemovedFromStage ()
		{
			RemoveListenForUpdate();
			
			base.HandleRemovedFromStage ();
		}

		public void UpdateColors()
		{
			_progressBack.color = ThemeManager.instance.dialogColor;
			_progressBack.alpha = 0.5f;
			
			_progressFill.color = Color.Lerp(ThemeManager.instance.buttonColor, Color.white, 0.25f);

			_levelStart.color = ThemeManager.instance.buttonColor;
			_levelEnd.color = ThemeManager.instance.buttonColor;
			
			_labelStart.color = ThemeManager.instance.buttonTextColor;
			_labelEnd.color = ThemeManager.instance.buttonTextColor;
			
			_bossBadge.color = ThemeManager.instance.buttonTextColor;
		}

		public void Reset (int levelStart)
		{
			_labelStart.isVisible = true;
			_labelEnd.isVisible = true;
			_bossBadge.isVisible = false;
			
			_labelStart.text = levelStart.ToString();
			_labelEnd.text = (levelStart + 1).ToString();

			// Both markers share one size: wide enough for the wider label plus spacing, and never
			// narrower than they are tall.
			float widestLabelWidth = Mathf.Max(_labelStart.textRect.width, _labelEnd.textRect.width);

			_levelStart.height = _labelStart.textRect.height * _labelStart.scale;
			_levelEnd.height = _levelStart.height;

			_levelStart.width = Mathf.Max(widestLabelWidth + Defines.GUI_SPACING, _levelStart.height);
			_levelEnd.width = _levelStart.width;

			// The markers sit just outside the two ends of the bar.
			_levelStart.x = -width * 0.5f - _levelStart.width * 0.5f;
			_levelEnd.x = width * 0.5f + _levelEnd.width * 0.5f;

			_labelStart.x = _levelStart.x;
			_labelEnd.x = _levelEnd.x;

			height = _levelStart.height;

			_progressBack.width = width;
			// The bar is half as tall as the scaled label text.
			_progressBack.height = _labelStart.textRect.height * _labelStart.scale * 0.5f;

			_progressFill.width = width;
			_progressFill.height = _progressBack.height;

			if (Core.bossesEnabled)
			{
				// For example, levelStart 5 puts the skull on the start marker, and levelStart 4
				// puts it on the end marker for level 5. Two numbers one apart can never both be
				// multiples of five, so one badge is enough.
				if (levelStart % 5 == 0)
				{
					_labelStart.isVisible = false;
					_bossBadge.isVisible = true;
					_bossBadge.x = _labelStart.x;
					_bossBadge.y = _labelStart.y + 2;
				}
				
				if ((levelStart + 1) % 5 == 0)
				{
					_labelEnd.isVisible = false;
					_bossBadge.isVisible = true;
					_bossBadge.x = _labelEnd.x;
					_bossBadge.y = _labelEnd.y + 2;
				}
			}

			// Clears the old target before UpdateProgress reads the new level's counts from Stats.
			_wipeAmountDest = 0;

			UpdateProgress();
		}

		public void UpdateProgress()
		{
			if (Stats.instance.IsBossLevel())
			{
				_wipeAmountDest = (float)Stats.instance.bossPowerHitsInCurrentLevel / (float)Stats.instance.bossPowerInCurrentLevel;
				// Clamped so hits beyond the required amount still show a full bar.
				_wipeAmountDest = Mathf.Clamp01(_wipeAmountDest);
			}
			else
			{
				_wipeAmountDest = (float)Stats.instance.ballsPoppedInCurrentLevel / (float)Stats.instance.ballsNeededInCurrentLevel;
				_wipeAmountDest = Mathf.Clamp01(_wipeAmountDest);
			}
		}

		public void Update()
		{
			base.HandleUpdate();
			
			UpdateProgress();

			// Increases ease in through NMMath.Merge at a rate of 0.25 * Core.time. A lower
			// target, such as after a level reset, is applied at once.
			if (_wipeAmountDest > _progressFill.wipeLeftAmount) {
				_progressFill.wipeLeftAmount = NMMath.Merge(_progressFill.wipeLeftAmount, _wipeAmountDest, 0.25f * Core.time);
			}
			else if (_wipeAmountDest < _progressFill.wipeLeftAmount) {
				_progressFill.wipeLeftAmount = _wipeAmountDest;
			}
		}
	}
}
