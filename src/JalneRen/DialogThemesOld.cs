/*
 * Provides an older grid form of the skin picker: themes are laid out three per row in a scrolling
 * dialog, with a Selector outline on the active theme's view. Taps are resolved in
 * HandleSingleTouchEnded by hit-testing every ThemeView's bounds. Tapping an unlocked theme
 * selects it, saves ThemeData and switches to it. Tapping the already selected theme, or any
 * locked one, opens a DialogTheme with its details. The close button and the random-theme checkbox
 * are wired up while on stage, and ThemeSwitched drives recolouring.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace JalneRen
{

	////////////////////////////////////////////////////////////////////////////////////////////////
	// Dialog themes
	////////////////////////////////////////////////////////////////////////////////////////////////

	public class DialogThemesOld : DialogBallBlast, FSingleTouchableInterface, FCapturedTouchableInterface
	{
		/// <summary>
		/// Holds every view, including invisible DUMMY placeholders that fill short rows.
		/// </summary>
		List<ThemeView> _themeViews = new List<ThemeView>();
		NMLabel _labelUnlocked;
		FSprite _unlockedBadge;
		FButton _buttonRandom;
		NMLabel _labelRandom;
		/// <summary>
		/// One shared outline, reparented by UpdateThemeSelector onto whichever view matches the
		/// active theme.
		/// </summary>
		Selector _themeSelector;
		float _themeSelectorProgress;
		/// <summary>
		/// The view that currently holds the selector; the touch handler compares against it to
		/// detect a second tap on the same theme.
		/// </summary>
		ThemeView _selectedThemeView = null;

		/////////////////////////////////////////////////////////////////////////////////////
		/// INITALIZE
		/////////////////////////////////////////////////////////////////////////////////////

		public DialogThemesOld()
			: base("DialogThemes")
		{
			_darkenConsumesClicks = false;

			// Add content
			StartContent();

			// Header
			AddHeader(" ");

			FSpacer spacer;
			spacer = new FSpacer(FSpacerType.Horizontal);
			spacer.spacing = Defines.GUI_SPACING;

			_unlockedBadge = new FSprite("Lock_Tiny_Open");
			_unlockedBadge.y = 3.0f;
			_unlockedBadge.color = ThemeManager.instance.dialogTextColor;
			spacer.AddChild(_unlockedBadge);

			string unlockedText = string.Format("{0}/{1}",
				ThemeData.instance.CountUnlockedThemes(),
				ThemeData.instance.GetThemeCount());
			_labelUnlocked = new NMLabel(Assets.font, unlockedText,
				Defines.textFontSize);
			_labelUnlocked.color = ThemeManager.instance.dialogTextColor;
			spacer.AddChild(_labelUnlocked);

			_content.AddChild(spacer);
			spacer.UpdatePositions();

			// Random
			spacer = new FSpacer(FSpacerType.Horizontal);
			spacer.spacing = Defines.GUI_SPACING * 2.0f;

			NMLabel label = new NMLabel(Assets.font,
				TextManager.GetInstance().GetText("RANDOM"), Defines.textFontSize);
			label.scale = 0.8f;
			label.color = ThemeManager.instance.dialogTextColor;
			spacer.AddChild(label);
			// Kept so UpdateColors can recolour the label later.
			_labelRandom = label;

			_buttonRandom = new FButton("Checkbox_On");
			_buttonRandom.sprite.color = ThemeManager.instance.dialogTextColor;
			spacer.AddChild(_buttonRandom);

			UpdateRandomButton();

			spacer.UpdatePositions();
			_content.AddChild(spacer);

			// Theme layout
			FSpacer verticalSpacer = new FSpacer(FSpacerType.Vertical);
			verticalSpacer.spacing = Defines.GUI_SPACING;
			_content.AddChild(verticalSpacer);

			// Steps by three, e.g. 7 themes give rows for 0-2, 3-5 and 6-8; in the last row, any
			// lookup that yields null becomes an invisible DUMMY view.
			for (int i = 0; i < ThemeData.instance.GetThemeCount(); i += 3)
			{
				AddRow(verticalSpacer,
					ThemeData.instance.GetThemeInfo(i+0),
					ThemeData.instance.GetThemeInfo(i+1),
					ThemeData.instance.GetThemeInfo(i+2));
			}

			verticalSpacer.UpdatePositions();

			// The real header text is set once the rows exist; the scaling check at the end of the
			// constructor reads its width.
			_header.text = TextManager.GetInstance().GetText("SKINS");

			// End content
			EndContent(DialogModes.Scrolling);

			// Close button, header background and scroller are added after EndContent, then
			// brought forward so header, close button and border draw above the scrolled content.
			AddCornerCloseButton();
			_buttonClose.x -= Defines.GUI_SPACING;

			AddHeaderBackground();
			AddScroller(true);
			if (_headerBar != null)
			{
				_headerBar.MoveToFront();
			}
			_headerSpacer.MoveToFront();
			_buttonClose.MoveToFront();
			_border.MoveInFrontOfOtherNode(_dialogBackground);
			
			
			// The selector takes the theme's selection colour and is placed on the active view
			// straight away.
			_themeSelector = new Selector();
			_themeSelector.color = ThemeManager.instance.selectionColor;
			UpdateThemeSelector();

			// Keeps the centred header clear of the close button: if half its width passes the
			// limit (button x minus 0.6 of its width), it is scaled to twice that limit, e.g. x
			// 300 and width 100 give a limit of 240, so a 600-wide header is scaled by 480 / 600 =
			// 0.8.
			if (_header.width*0.5f > _buttonClose.x - _buttonClose.sprite.width*0.6f)
			{
				float maxHeaderWidth = (_buttonClose.x - _buttonClose.sprite.width*0.6f) * 2;
				_header.scale = maxHeaderWidth / _header.width;
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// ADD ROW
		/////////////////////////////////////////////////////////////////////////////////////

		private void AddRow(FSpacer spacer, params ThemeInfo[] themeInfos)
		{
			// Builds one horizontal row; every slot gets a ThemeView so the columns stay aligned.
			FSpacer rowSpacer = new FSpacer(FSpacerType.Horizontal);
			rowSpacer.spacing = Defines.GUI_SPACING;

			for (int i = 0; i < themeInfos.Length; i++)
			{
				// A null info becomes a view with id "DUMMY" that is hidden but still takes its
				// slot.
				string themeId = "DUMMY";
				if (themeInfos[i] != null)
				{
					themeId = themeInfos[i].themeId;
				}

				ThemeView tv = new ThemeView(themeId, true);
				rowSpacer.AddChild(tv);
				_themeViews.Add(tv);
				if (themeId == "DUMMY")
				{
					tv.isVisible = false;
				}

				// NEW?
				if (themeInfos[i] != null && themeInfos[i].unlocked &&
					!themeInfos[i].selected && themeInfos[i].used <= 0)
				{
					// NEW marks a theme that is unlocked, not selected and has used at zero or
					// below.
					tv.AddNewBadge();
				}
			}

			spacer.AddChild(rowSpacer);
			rowSpacer.UpdatePositions();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// ON ADDED TO STAGE
		/////////////////////////////////////////////////////////////////////////////////////

		public override void HandleAddedToStage()
		{
			// Subscribed here and removed in HandleRemovedFromStage; UpdateColors runs once so the
			// dialog matches the current theme.
			_buttonClose.SignalRelease += HandleButtonRelease;

			_buttonRandom.SignalRelease += HandleButtonRelease;

			ThemeManager.instance.ThemeSwitched += UpdateColors;
			UpdateColors();

			base.HandleAddedToStage();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// ON REMOVED FROM STAGE
		/////////////////////////////////////////////////////////////////////////////////////

		public override void HandleRemovedFromStage()
		{
			_buttonClose.SignalRelease -= HandleButtonRelease;

			_buttonRandom.SignalRelease -= HandleButtonRelease;

			ThemeManager.instance.ThemeSwitched -= UpdateColors;

			RemoveListenForUpdate();

			base.HandleRemovedFromStage();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// UPDATE COLORS
		/////////////////////////////////////////////////////////////////////////////////////

		private void UpdateColors()
		{
			// Recolours the header texts, the checkbox, the selector and every theme view, then
			// the dialog body.
			_unlockedBadge.color = ThemeManager.instance.dialogTextColor;
			_labelUnlocked.color = ThemeManager.instance.dialogTextColor;
			_labelRandom.color = ThemeManager.instance.dialogTextColor;
			_buttonRandom.sprite.color = ThemeManager.instance.dialogTextColor;

			_themeSelector.color = ThemeManager.instance.selectionColor;

			foreach (ThemeView tv in _themeViews)
			{
				tv.UpdateColors();
			}

			UpdateDialogColor();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// UPDATE THEME SELECTOR
		/////////////////////////////////////////////////////////////////////////////////////

		public void UpdateThemeSelector()
		{
			// Detaches the selector, then attaches it to the first view matching the active theme
			// id, clearing that view's NEW badge; if none matches, the selector stays detached and
			// _selectedThemeView keeps its old value.
			_themeSelector.RemoveFromContainer();
			foreach (ThemeView tv in _themeViews)
			{
				if (tv.themeId.Equals(ThemeData.instance.GetActiveThemeId()))
				{
					tv.RemoveNewBadge();
					tv.AddStaticChild(_themeSelector);
					_selectedThemeView = tv;
					break;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// HANDLE BUTTON RELEASE
		/////////////////////////////////////////////////////////////////////////////////////

		private void HandleButtonRelease(FButton button)
		{
			// Close slides right and unhooks the close button so it is not handled twice.
			if (button == _buttonClose)
			{
				Hide(DialogAnimations.SlideRight);
				_lastPressedButtonData = button.data;
				if (_buttonClose != null)
				{
					_buttonClose.SignalRelease -= HandleButtonRelease;
				}
			}

			// A separate if, not else: the random checkbox toggles and saves the setting and
			// refreshes its image.
			if (button == _buttonRandom)
			{
				Settings.instance.randomizeTheme = !Settings.instance.randomizeTheme;
				Settings.instance.Save();

				UpdateRandomButton();
				SoundPlayer.instance.PlaySound("Button");
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// UPDATE RANDOM BUTTON
		/////////////////////////////////////////////////////////////////////////////////////

		private void UpdateRandomButton()
		{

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
			// Both callers pass a non-null info; the child dialog removes itself from its
			// container when closed.
			Dialog dialog = new DialogTheme(themeInfo, DialogThemeModes.Normal);
			dialog.Show(DialogAnimations.SlideDown);
			BallBlastMain.stageTabs.AddChild(dialog);
			dialog.DialogClosed += delegate(Dialog d)
			{
				d.RemoveFromContainer();
			};
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// SINGLE TOUCH ENDED
		/////////////////////////////////////////////////////////////////////////////////////

		public void HandleSingleTouchEnded(FTouch touch)
		{
			Vector2 point = touch.position;
			
			// Treated as a tap only if the touch ended within 10 units vertically of where
			// scrolling started, so a drag does not select.
			if (Mathf.Abs(_scrollStartY - touch.position.y) < 10)
			{

				foreach (ThemeView tv in _themeViews)
				{
					// Hit-tests the view's bounds in local space, assuming the view is centred on
					// its origin.
					if (tv.GlobalToLocal(point).x > -tv.width*0.5f)
					{
						if (tv.GlobalToLocal(point).x < tv.width * 0.5f)
						{
							if (tv.GlobalToLocal(point).y > -tv.height * 0.5f)
							{
								if (tv.GlobalToLocal(point).y < tv.height * 0.5f)
								{

									// Views whose id has no ThemeInfo are skipped and the search
									// goes on; the loop stops only after a view with info is
									// handled.
									ThemeInfo themeInfo = ThemeData.instance.GetThemeInfo(tv.themeId);
									if (themeInfo != null)
									{
										if (tv.unlocked)
										{
											// Select
											if (themeInfo != null)
											{
												// A second tap on the already selected theme opens
												// its details instead of reselecting it.
												if (_selectedThemeView != null && _selectedThemeView.themeId.Equals(tv.themeId) &&
													!_selectedThemeView.themeId.Equals("DUMMY"))
												{
													OpenThemeDialog(themeInfo);
												}
												else
												{
													// Marks the theme selected and saves ThemeData
													// before switching, then moves the selector onto the
													// tapped view.
													themeInfo.selected = true;
													ThemeData.instance.Save();
													ThemeManager.instance.SwitchToTheme(tv.themeId, true);
													UpdateThemeSelector();
												}
											}
										}
										else
										{
											// Open dialog
											OpenThemeDialog(themeInfo);
										}

										break;
									}
								}
							}
						}
					}
				}
			}

			// The base handler runs for every touch end, tap or not.
			base.HandleSingleTouchEnded(touch);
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
