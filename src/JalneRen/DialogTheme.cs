/*
 * Shows the details of one theme (skin) as a dialog: its preview, an unlock requirement text, a
 * progress bar toward that requirement and an OK button. In Unlock mode it also adds a particle
 * burst, two spinning ray sprites and a delayed sound around the preview. The constructor builds
 * everything between StartContent and EndContent. Sprites that must line up with laid-out ones are
 * positioned only after the layout pass. While the dialog is on stage, Update animates the lock,
 * the rays and the particles, and the button handler closes it with a slide or grow-shrink
 * animation chosen by mode.
 */
using System;

using UnityEngine;

namespace JalneRen
{
	////////////////////////////////////////////////////////////////////////////////////////////////
	// Dialog theme
	////////////////////////////////////////////////////////////////////////////////////////////////

	public class DialogTheme : DialogBallBlast
	{
		private ThemeInfo _themeInfo;
		private ThemeView _themeView;
		/// <summary>
		/// Created only when the theme is still locked; UpdateColors and Update test it for null to
		/// skip the lock entirely.
		/// </summary>
		private FSprite _lock;
		private NMLabel _labelUnlock;
		private NMLabel _labelProgress;
		private NMButton _buttonOk;

		/// <summary>
		/// Countdown in Core.time units until the lock image next swaps; starting at zero makes the
		/// first Update swap at once.
		/// </summary>
		private float _lockAnimationProgress;
		/// <summary>
		/// Which lock image is showing; the first swap sets it true and shows the closed image, the
		/// same one the sprite was built with.
		/// </summary>
		private bool _lockAnimationLocked;

		private FSprite _progressBarBottom;
		private FWipeSprite _progressBarTop;

		private DialogThemeModes _mode;

		// For unlocking
		private FSprite _rays1;
		/// <summary>
		/// The rays, particle system and particle layer exist only in Unlock mode, so Update checks
		/// _rays1 and _particleSystem for null before using them.
		/// </summary>
		private FSprite _rays2;
		private ParticleSystems _particleSystem;
		private FContainer _particleLayer;

		/////////////////////////////////////////////////////////////////////////////////////
		// Constructor / Destructor
		/////////////////////////////////////////////////////////////////////////////////////

		// CONSTRUCTOR
		public DialogTheme(ThemeInfo themeInfo, DialogThemeModes mode)
			: base("DialogTheme")
		{
			_themeInfo = themeInfo;
			_mode = mode;

			// Add content
			StartContent();

			// If unlocked, add animation
			if (mode == DialogThemeModes.Unlock)
			{
				// Unlock mode adds a particle layer with a burst emitter and a spray emitter of
				// specks, plus two additive ray sprites at scale 2, all tinted with the theme's
				// unlock colour.
				_particleSystem = new ParticleSystems(32, 8);
				_particleLayer = new FContainer();
				_content.AddStaticChild(_particleLayer);

				// Add special effect
				ParticleEmitter emitter;
				emitter = _particleSystem.AddParticleEmitter("Particles/Speck", _particleLayer);
				Effects.InitEmitter_Theme_Unlocked_Sparkle_Blast(emitter,
					Vector2.zero, 100, ThemeManager.instance.unlockEffectColor);

				emitter = _particleSystem.AddParticleEmitter("Particles/Speck", _particleLayer);
				Effects.InitEmitter_Theme_Unlocked_Sparkle_Spray(emitter,
					Vector2.zero, ThemeManager.instance.unlockEffectColor);

				// Add rays
				_rays1 = new FSprite("Particles/Rays");
				_rays1.color = ThemeManager.instance.unlockEffectColor;
				_rays1.shader = FShader.Additive;
				_rays1.scale = 2.0f;
				_content.AddStaticChild(_rays1);

				_rays2 = new FSprite("Particles/Rays");
				_rays2.color = ThemeManager.instance.unlockEffectColor;
				_rays2.shader = FShader.Additive;
				_rays2.scale = 2.0f;
				_content.AddStaticChild(_rays2);

				// The unlock sound is queued with a 0.25 delay rather than played immediately.
				SoundPlayer.instance.PlaySoundDelayed("Unlock", 0.25f);
			}

			// Header
			if (_mode == DialogThemeModes.Unlock)
			{
				AddHeader(TextManager.GetInstance().GetText("NEW"));
			}

			// Theme view
			_themeView = new ThemeView(themeInfo.themeId, false);
			_content.AddChild(_themeView);

			// Lock
			FSpacer spacer;
			spacer = new FSpacer(FSpacerType.Horizontal);
			spacer.spacing = Defines.GUI_SPACING;

			// The lock icon sits left of the requirement text only for locked themes.
			if (!_themeInfo.unlocked)
			{
				_lock = new FSprite("Lock_Small");
				_lock.y = 3.0f;
				spacer.AddChild(_lock);
			}

			float maxLabelWidth = 150;

			// The theme's textId, upper-cased, is the text key; string.Format fills any {0} in the
			// localised text with unlockValue, and the label is wrapped to at most 150 units wide.
			string name = themeInfo.textId;
			name = name.ToUpper();
			_labelUnlock = CreateSmallLabel(string.Format(
				TextManager.GetInstance().GetText(name),
				themeInfo.unlockValue));
			Effects.WrapToFitWidth(_labelUnlock, maxLabelWidth);

			spacer.AddChild(_labelUnlock);

			spacer.UpdatePositions();
			_content.AddChild(spacer);

			// The progress row is built only for a positive unlockValue, which also keeps the fill
			// ratio below from dividing by zero.
			if (themeInfo.unlockValue > 0)
			{
				AddDummy(5.0f);

				// Progress bar
				spacer = new FSpacer(FSpacerType.Vertical);
				spacer.spacing = Defines.GUI_SPACING * 0.5f;

				long value = themeInfo.GetCurrentValue();

				string progressText = string.Format("{0}/{1}",
					value, themeInfo.unlockValue);
				// Large counts switch both numbers to the ToSimpleK form; below 100000 the raw
				// numbers show, e.g. value 2500 with unlockValue 10000 gives "2500/10000".
				if (value >= 100000)
				{
					progressText = string.Format("{0}/{1}",
						value.ToSimpleK(), themeInfo.unlockValue.ToSimpleK());
				}
				_labelProgress = CreateSmallLabel(progressText);
				spacer.AddChild(_labelProgress);

				_progressBarBottom = new FSprite("Progress_Bar");
				spacer.AddChild(_progressBarBottom);

				_progressBarTop = new FWipeSprite("Progress_Bar_Fill");
				// Fill fraction is current over target, e.g. 2500 / 10000 wipes 0.25 of the bar.
				_progressBarTop.wipeLeftAmount =
					(float)value / (float)themeInfo.unlockValue;
				// The fill is added with AddStaticChild, and after UpdatePositions it is moved
				// onto the background bar's position so it overlays the bar.
				spacer.AddStaticChild(_progressBarTop);

				spacer.UpdatePositions();
				_content.AddChild(spacer);

				_progressBarTop.x = _progressBarBottom.x;
				_progressBarTop.y = _progressBarBottom.y;
			}

			// Ok button
			spacer = new FSpacer(FSpacerType.Horizontal);
			spacer.spacing = Defines.GUI_SPACING;

			_buttonOk = CreateButton(TextManager.GetInstance().GetText("OK"));
			spacer.AddChild(_buttonOk);

			spacer.UpdatePositions();
			_content.AddChild(spacer);

			// End content
			EndContent(DialogModes.FixedSize);

			// Done after EndContent so the rays and particle layer take the theme view's position
			// as it stands once content is finished, centring the effects on the preview.
			if (_mode == DialogThemeModes.Unlock)
			{
				_rays1.x = _themeView.x;
				_rays1.y = _themeView.y;
				_rays2.x = _rays1.x;
				_rays2.y = _rays1.y;

				_particleLayer.x = _rays1.x;
				_particleLayer.y = _rays1.y;
			}

			UpdateColors();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		// Update colors
		/////////////////////////////////////////////////////////////////////////////////////

		private void UpdateColors()
		{
			// Applies the current ThemeManager colours; the lock and progress row are optional,
			// and a non-null _labelProgress means both bar sprites exist as well.
			if (_lock != null)
			{
				_lock.color = ThemeManager.instance.dialogTextColor;
			}
			_labelUnlock.color = ThemeManager.instance.dialogTextColor;

			if (_labelProgress != null)
			{
				_labelProgress.color = ThemeManager.instance.dialogTextColor;
				_progressBarBottom.color = ThemeManager.instance.progressBackColor;
				_progressBarTop.color = ThemeManager.instance.progressFillColor;
			}

			_buttonOk.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
			_buttonOk.SetTextColor(ThemeManager.instance.buttonTextColor);
		}

		/////////////////////////////////////////////////////////////////////////////////////
		// On added to stage
		/////////////////////////////////////////////////////////////////////////////////////

		public override void HandleAddedToStage()
		{
			// Undone in HandleRemovedFromStage, so the dialog reacts to the button and receives
			// updates only while it is on stage.
			_buttonOk.SignalRelease += HandleButtonRelease;

			ListenForUpdate(Update);

			base.HandleAddedToStage();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		// On removed from stage
		/////////////////////////////////////////////////////////////////////////////////////

		public override void HandleRemovedFromStage()
		{
			_buttonOk.SignalRelease -= HandleButtonRelease;

			RemoveListenForUpdate();

			base.HandleRemovedFromStage();
		}

		/////////////////////////////////////////////////////////////////////////////////////
		// Handle EVENTS
		/////////////////////////////////////////////////////////////////////////////////////

		private void HandleButtonRelease(FButton button)
		{
			// The released button's data is stored in the base's _lastPressedButtonData first,
			// whichever branch follows.
			_lastPressedButtonData = button.data;

			if (button == _buttonOk)
			{
				// Normal mode slides up; any other mode, such as Unlock, closes with GrowShrink.
				if (_mode == DialogThemeModes.Normal)
				{
					Hide(DialogAnimations.SlideUp);
				}
				else
				{
					Hide(DialogAnimations.GrowShrink);
				}

				// The close button is unhooked too, so it no longer reaches this handler while the
				// dialog hides.
				if (_buttonClose != null)
				{
					_buttonClose.SignalRelease -= HandleButtonRelease;
				}
			}
			else
			{
				// Change language
				string language = (string)button.data;
				// Any other button's data is cast to a language string; settings are saved and
				// texts reloaded only when it differs from the current language.
				if (!TextManager.GetInstance().language.Equals(language))
				{
					Settings.instance.language = language;
					Settings.instance.Save();
					TextManager.GetInstance().LoadLanguage(Settings.instance.language);
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		// Update
		/////////////////////////////////////////////////////////////////////////////////////

		private void Update()
		{
			// The lock blinks: every 0.5 units of Core.time it swaps between the closed and open
			// images.
			if (_lock != null)
			{
				_lockAnimationProgress -= Core.time;
				if (_lockAnimationProgress < 0)
				{
					_lockAnimationLocked = !_lockAnimationLocked;
					if (_lockAnimationLocked)
					{
						_lock.SetElementByName("Lock_Small");
					}
					else
					{
						_lock.SetElementByName("Lock_Small_Open");
					}
					_lockAnimationProgress = 0.5f;
				}
			}

			// The two ray sprites turn in opposite directions, one at 20 and one at 50 degrees per
			// time unit.
			if (_rays1 != null)
			{
				_rays1.rotation += 20.0f * Core.time;
				_rays2.rotation -= 50.0f * Core.time;
			}

			if (_particleSystem != null)
			{
				// This dialog steps its own particle system with Core.time each update.
				_particleSystem.Update(Core.time, 0, 0);
			}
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
