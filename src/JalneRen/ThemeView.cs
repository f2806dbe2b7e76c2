/*
 * Builds one theme's column: the preview sits on top, followed by the name label and, while
 * locked, a progress bar. The lock and the progress fill are added as static children, so they are
 * not stacked. After one layout pass they are moved onto the preview and the bar. Colours come
 * from ThemeManager in UpdateColors, and a badge can be added or removed on the preview's corner.
 */
using UnityEngine;

namespace JalneRen
{
	// One theme in the themes dialogs: its preview, and with showInfo its name, and while locked a
	// lock and the progress towards unlocking it. A "DUMMY" id (an empty place in a row) shows the
	// bare preview frame.
	public class ThemeView : FSpacer
	{
		public string themeId;
		public ThemeInfo themeInfo;
		public bool unlocked;

		private FSprite _preview;
		private NMLabel _labelName;
		private FSprite _lock;
		private FSprite _progressBack;
		private FWipeSprite _progressFill;
		private NewBadge _newBadge;

		/// <summary>
		/// autoUpdate is off, so adding children does not re-lay the column each time. The single
		/// UpdatePositions below places them all at once.
		/// </summary>
		public ThemeView(string themeId, bool showInfo) : base(FSpacerType.Vertical, false)
		{
			this.themeId = themeId;
			themeInfo = ThemeData.instance.GetThemeInfo(themeId);
			// A null themeInfo counts as locked. It gets the generic preview and no name, lock or
			// progress bar.
			unlocked = themeInfo != null && themeInfo.unlocked;
			spacing = Defines.GUI_SPACING;

			_preview = new FSprite(themeInfo != null ? "Themes/Previews/" + themeId : "Themes/Previews/Theme_Preview");
			AddChild(_preview);

			if (showInfo && themeInfo != null)
			{
				_labelName = new NMLabel(Assets.font, TextManager.GetInstance().GetText("SKIN_" + themeId.ToUpper()), Defines.textFontSizeSmall);
				Effects.ScaleToFitWidth(_labelName, _preview.width);
				AddChild(_labelName);

				if (!unlocked)
				{
					_lock = new FSprite("Lock_Small");
					// The lock is kept out of the column layout so that it can sit on top of the
					// preview.
					AddStaticChild(_lock);

					if (themeInfo.unlockValue > 0)
					{
						_progressBack = new FSprite("Progress_Bar");
						// The bar is shrunk to the preview's width but never enlarged. For
						// example, a preview 100 wide and a bar 160 wide give a scale of 0.625.
						_progressBack.scale = Mathf.Min(1.0f, _preview.width / _progressBack.width);
						AddChild(_progressBack);

						_progressFill = new FWipeSprite("Progress_Bar_Fill");
						_progressFill.scale = _progressBack.scale;
						// The fill share is the current value over unlockValue, clamped to 0..1.
						// For example, 30 of 120 gives 0.25. The unlockValue > 0 check above keeps
						// the division defined.
						_progressFill.wipeLeftAmount = Mathf.Clamp01((float)themeInfo.GetCurrentValue() / themeInfo.unlockValue);
						AddStaticChild(_progressFill);
					}
				}
			}

			// The layout must run before the lock and the fill copy the positions of the preview
			// and the bar.
			UpdatePositions();

			if (_lock != null)
			{
				_lock.SetPosition(_preview.GetPosition());
			}
			if (_progressFill != null)
			{
				_progressFill.SetPosition(_progressBack.GetPosition());
			}

			UpdateColors();
		}

		public void AddNewBadge()
		{
			if (_newBadge == null)
			{
				_newBadge = new NewBadge();
				// Centre plus half size puts the badge on the preview's upper right corner.
				_newBadge.x = _preview.x + _preview.width * 0.5f;
				_newBadge.y = _preview.y + _preview.height * 0.5f;
				AddStaticChild(_newBadge);
			}
		}

		public void RemoveNewBadge()
		{
			if (_newBadge != null)
			{
				_newBadge.RemoveFromContainer();
				_newBadge = null;
			}
		}

		/// <summary>
		/// The colours are read from ThemeManager at call time, so calling this again applies the
		/// current theme.
		/// </summary>
		public void UpdateColors()
		{
			// A locked theme shows dimmed
			_preview.color = unlocked ? Color.white : Color.Lerp(Color.white, Color.black, 0.6f);

			if (_labelName != null)
			{
				_labelName.color = ThemeManager.instance.dialogTextColor;
			}
			if (_lock != null)
			{
				_lock.color = ThemeManager.instance.dialogTextColor;
			}
			// _progressFill is made together with _progressBack, so it is set whenever the back
			// is.
			if (_progressBack != null)
			{
				_progressBack.color = ThemeManager.instance.progressBackColor;
				_progressFill.color = ThemeManager.instance.progressFillColor;
			}
			if (_newBadge != null)
			{
				_newBadge.UpdateColors();
			}
		}
	}
}
