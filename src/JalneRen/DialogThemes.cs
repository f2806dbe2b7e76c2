/*
 * Shows the full-screen skin picker: a header with the unlocked count and a random-theme checkbox,
 * a horizontal scroll list with one ThemeView per theme, and Info and OK buttons. Tapping a view
 * in the list, or pressing Info, opens a DialogTheme for that theme on stageTabs. When the dialog
 * goes on stage, it subscribes its buttons and ThemeSwitched and preselects the active theme's
 * view. OK switches to the selected theme if it is unlocked and hides the dialog. The checkbox
 * toggles and saves Settings.randomizeTheme.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace JalneRen
{

	////////////////////////////////////////////////////////////////////////////////////////////////
	// Dialog themes
	////////////////////////////////////////////////////////////////////////////////////////////////

	public class DialogThemes : DialogBallBlast
	{
		/// <summary>
		/// Typed as FSpacer so it can be handed to HorizontalScrollList; only ThemeView entries are
		/// added, and the tap and selection code casts back after a type check.
		/// </summary>
		List<FSpacer> _themeViews = new List<FSpacer>();
		NMLabel _labelUnlocked;
		FSprite _unlockedBadge;
		FButton _buttonRandom;
		HorizontalScrollList _scrollList;
		NMButton _buttonInfo;
		NMButton _buttonOk;

		/////////////////////////////////////////////////////////////////////////////////////
		/// INITALIZE
		/////////////////////////////////////////////////////////////////////////////////////

		public DialogThemes()
			: base("DialogThemes")
		{
			// The backdrop takes the theme's dialog colour at 0.9 alpha.
			_darkenColor = ThemeManager.instance.dialogColor;
			_darkenAlpha = 0.9f;

			// Add content
			StartContent();

			// Header
			AddHeader(TextManager.GetInstance().GetText("SKINS"));
			// Spacing inside the header spacer, between the header text and the rows added below.
			AddDummy(10.0f, _headerSpacer);

			FSpacer spacer;
			spacer = new FSpacer(FSpacerType.Horizontal);
			spacer.spacing = Defines.GUI_SPACING;

			_unlockedBadge = new FSprite("Lock_Tiny_Open");
			_unlockedBadge.y = 3.0f;
			_unlockedBadge.color = ThemeManager.instance.dialogTextColor;
			spacer.AddChild(_unlockedBadge);

			// Unlocked over total, e.g. "5/12".
			string unlockedText = string.Format("{0}/{1}",
				ThemeData.instance.CountUnlockedThemes(),
				ThemeData.instance.GetThemeCount());
			_labelUnlocked = new NMLabel(Assets.font, unlockedText,
				Defines.textFontSize);
			_labelUnlocked.color = ThemeManager.instance.dialogTextColor;
			spacer.AddChild(_labelUnlocked);

			_headerSpacer.AddChild(spacer);
			spacer.UpdatePositions();

			// Random
			spacer = new FSpacer(FSpacerType.Horizontal);
			spacer.spacing = Defines.GUI_SPACING * 1.0f;

			NMLabel label = new NMLabel(Assets.font,
				TextManager.GetInstance().GetText("RANDOM"), Defines.textFontSize);
			label.scale = 0.80f;
			label.color = ThemeManager.instance.dialogTextColor;
			spacer.AddChild(label);

			// Built with the On image; UpdateRandomButton then shows the image that matches the
			// saved setting.
			_buttonRandom = new FButton("Checkbox_On");
			_buttonRandom.sprite.color = ThemeManager.instance.dialogTextColor;
			spacer.AddChild(_buttonRandom);

			UpdateRandomButton();

			spacer.UpdatePositions();
			_headerSpacer.AddChild(spacer);

			_headerSpacer.UpdatePositions();


			// Theme layout
			Color scrollViewColor = Color.Lerp(ThemeManager.instance.dialogColor,
				ThemeManager.instance.buttonColor, 0.25f);
			Color scrollViewEdgeColor = Color.Lerp(ThemeManager.instance.dialogColor,
				ThemeManager.instance.buttonColor, 0.5f);


			// Theme view
			for (int i = 0; i < ThemeData.instance.GetThemeCount(); i++)
			{
				// Null infos are skipped, so the list can hold fewer views than GetThemeCount.
				ThemeInfo ti = ThemeData.instance.GetThemeInfo(i);
				if (ti != null)
				{
					ThemeView tv = new ThemeView(ti.themeId, true);
					_themeViews.Add(tv);

					// NEW?
					if (ti.unlocked && !ti.selected && ti.used <= 0)
					{
						// NEW marks a theme that is unlocked, not selected and has used at zero or
						// below.
						tv.AddNewBadge();
					}
				}
			}

			_scrollList = new HorizontalScrollList(_themeViews,
				scrollViewColor, scrollViewEdgeColor);

			// Buttons
			_buttonInfo = NMButton.Create("Button");
			FSprite badge = _buttonInfo.AddBadge("Button_Info");
			badge.color = ThemeManager.instance.buttonTextColor;

			_buttonOk = NMButton.CreateWithLabel("Button", Assets.font,
				Defines.buttonFontSize,
				ThemeManager.instance.buttonTextColor,
				TextManager.GetInstance().GetText("OK"),
				Defines.buttonTextOffset);


			// Splits the height left after the list and the OK button into quarters, less 75, e.g.
			// (1136 - 400 - 100) / 4 - 75 = 84; it is negative when that leftover is under 300.
			float sizeOfStrip = Core.guiHeight - _scrollList.height - _buttonOk.sprite.height;
			sizeOfStrip /= 4.0f;
			sizeOfStrip -= 75.0f;


			// The same gap goes above and below the scroll list.
			AddDummy(sizeOfStrip);

			_content.AddChild(_scrollList);

			AddDummy(sizeOfStrip);

			spacer = new FSpacer(FSpacerType.Horizontal);
			spacer.spacing = Defines.GUI_SPACING * 2.0f;

			if (_buttonInfo != null)
			{
				spacer.AddChild(_buttonInfo);
			}

			if (_buttonOk != null)
			{
				spacer.AddChild(_buttonOk);
			}

			spacer.UpdatePositions();
			_content.AddChild(spacer);

			EndContent(DialogModes.Fullscreen);

			// Registered in the constructor, so the scroll list is updated from construction on,
			// not only while on stage.
			ListenForUpdate(Update);

			// Offsets the whole dialog by 20 units vertically after layout.
			this.y = 20;

			// Only taps on ThemeView entries open the detail dialog; other spacers are ignored.
			_scrollList.SpacerTapped += delegate(FSpacer tappedSpacer)
			{
				if (tappedSpacer != null && tappedSpacer is ThemeView)
				{
					ThemeView tv = tappedSpacer as ThemeView;
					OpenThemeDialog(tv.themeInfo);
				}
			};
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// ON ADDED TO STAGE
		/////////////////////////////////////////////////////////////////////////////////////

		public override void HandleAddedToStage()
		{
			if (_buttonInfo != null)
			{
				_buttonInfo.SignalRelease += HandleButtonRelease;
			}

			if (_buttonOk != null)
			{
				_buttonOk.SignalRelease += HandleButtonRelease;
			}

			if (_buttonRandom != null)
			{
				_buttonRandom.SignalRelease += HandleButtonRelease;
			}

			// Subscribes first and then recolours once, so the dialog matches the current theme
			// and follows later switches until it is removed.
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			UpdateColors();

			// Select current theme
			ThemeView selectSpacer = null;
			// Preselects the view whose themeId equals Settings.activeTheme; if none matches, the
			// list keeps its own selection.
			foreach (ThemeView tv in _themeViews)
			{
				if (tv.themeId == Settings.instance.activeTheme)
				{
					selectSpacer = tv;
					break;
				}
			}

			if (selectSpacer != null)
			{
				_scrollList.SelectSpacer(selectSpacer);
				// Runs one scroll list update right away so the preselection is applied.
				_scrollList.Update();
			}

			base.HandleAddedToStage();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// ON REMOVED FROM STAGE
		/////////////////////////////////////////////////////////////////////////////////////

		public override void HandleRemovedFromStage()
		{
			if (_buttonInfo != null)
			{
				_buttonInfo.SignalRelease -= HandleButtonRelease;
			}

			if (_buttonOk != null)
			{
				_buttonOk.SignalRelease -= HandleButtonRelease;
			}

			if (_buttonRandom != null)
			{
				_buttonRandom.SignalRelease -= HandleButtonRelease;
			}

			// Mirrors HandleAddedToStage so theme switches no longer call UpdateColors once the
			// dialog is off stage.
			ThemeManager.instance.ThemeSwitched -= UpdateColors;

			base.HandleRemovedFromStage();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// SWITCH TO SELECTED THEME
		/////////////////////////////////////////////////////////////////////////////////////

		private void SwitchToSelectedTheme()
		{
			// Switches only if the selected entry is an unlocked ThemeView; a locked selection
			// leaves the current theme as it is.
			FSpacer spacer = _scrollList.selectedSpacer;
			if (spacer != null && spacer is ThemeView)
			{
				ThemeView tv = spacer as ThemeView;
				if (tv != null && tv.unlocked)
				{
					ThemeManager.instance.SwitchToTheme(tv.themeId, false);
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// UPDATE COLORS
		/////////////////////////////////////////////////////////////////////////////////////

		private void UpdateColors()
		{
			// Recolours the header pieces, both buttons and every theme view, then the dialog
			// body.
			_unlockedBadge.color = ThemeManager.instance.dialogTextColor;
			_labelUnlocked.color = ThemeManager.instance.dialogTextColor;

			if (_buttonInfo != null)
			{
				_buttonInfo.SetColors(
					ThemeManager.instance.buttonColor,
					ThemeManager.instance.buttonColor);
			}
			if (_buttonOk != null)
			{
				_buttonOk.SetColors(
					ThemeManager.instance.buttonColor,
					ThemeManager.instance.buttonColor);
			}

			foreach (FSpacer spacer in _themeViews)
			{
				if (spacer is ThemeView)
				{
					(spacer as ThemeView).UpdateColors();
				}
			}

			UpdateDialogColor();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// HANDLE BUTTON RELEASE
		/////////////////////////////////////////////////////////////////////////////////////

		private void HandleButtonRelease(FButton button)
		{
			// OK shows the interstitial hook with an empty callback, then applies the selected
			// theme before hiding.
			if (button == _buttonOk)
			{
				AdsManagerInfo.Instance.AddInsertScreenAds(delegate{});
				SwitchToSelectedTheme();
				Hide(DialogAnimations.SlideUp);
				_lastPressedButtonData = button.data;
				if (_buttonClose != null)
				{
					_buttonClose.SignalRelease -= HandleButtonRelease;
				}
			}
			else if (button == _buttonInfo)
			{
				// Info opens details for whatever view is selected in the list, locked or not.
				FSpacer spacer = _scrollList.selectedSpacer;
				if (spacer != null && spacer is ThemeView)
				{
					ThemeView tv = spacer as ThemeView;
					OpenThemeDialog(tv.themeInfo);
				}
			}
			else if (button == _buttonRandom)
			{
				// Toggles and saves the random-theme setting, then refreshes the checkbox image.
				Settings.instance.randomizeTheme = !Settings.instance.randomizeTheme;
				Settings.instance.Save();

				UpdateRandomButton();
				SoundPlayer.instance.PlaySound("Button");
			}
			else if (button == _buttonClose)
			{
				// Close hides without switching theme.
				Hide(DialogAnimations.SlideUp);
				_lastPressedButtonData = button.data;
				if (_buttonClose != null)
				{
					_buttonClose.SignalRelease -= HandleButtonRelease;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// UPDATE RANDOM BUTTON
		/////////////////////////////////////////////////////////////////////////////////////

		private void UpdateRandomButton()
		{
			// Only the sprite element changes; the checkbox colour is left alone.
			if (Settings.instance.randomizeTheme)
			{
				_buttonRandom.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_On");
			}
			else
			{
				_buttonRandom.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_Off");
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// OPEN THEME DIALOG
		/////////////////////////////////////////////////////////////////////////////////////

		private void OpenThemeDialog(ThemeInfo themeInfo)
		{
			// The child dialog is added to stageTabs and removes itself from its container when
			// closed.
			if (themeInfo != null)
			{
				Dialog dialog = new DialogTheme(themeInfo, DialogThemeModes.Normal);
				dialog.Show(DialogAnimations.SlideDown);
				BallBlastMain.stageTabs.AddChild(dialog);
				dialog.DialogClosed += delegate(Dialog d)
				{
					d.RemoveFromContainer();
				};
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		// Update
		/////////////////////////////////////////////////////////////////////////////////////

		private void Update()
		{
			// Drives the scroll list each frame.
			_scrollList.Update();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// GAME LOOP
		/////////////////////////////////////////////////////////////////////////////////////

		public override void HandleUpdate()
		{
			// Base
			base.HandleUpdate();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// END OF CLASS
		/////////////////////////////////////////////////////////////////////////////////////
	}
}
