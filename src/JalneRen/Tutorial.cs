/*
 * A vertical GUI spacer for the swipe tutorial: a label, a bar sized to the label's scaled width,
 * and a hand sprite that sways across the bar. Colours follow the theme while the spacer is on
 * stage. The label is kept alive through removal until Destroy releases it.
 */
using UnityEngine;

namespace JalneRen
{
	public class Tutorial : FSpacer
	{
		private FSliceSprite _tutorialBar;
		private FSprite _tutorialHand;
		private FSprite _tutorialHandTouch;

		private NMLabel _labelSwipe;
		private float _rotationProgress;

		public Tutorial() : base(FSpacerType.Vertical, false)
		{
			marginTop = Defines.GUI_SPACING * 2;
			marginBottom = Defines.GUI_SPACING * 9;
			marginLeft = Defines.GUI_SPACING;
			marginRight = Defines.GUI_SPACING;
			spacing = Defines.GUI_SPACING * 2;

			_labelSwipe = new NMLabel(Assets.font, TextManager.GetInstance().GetText("SWIPE_TO_SHOOT"), Defines.textFontSize, -1, -1);
			// Stops the label from being destroyed when it leaves the stage. Destroy switches this
			// back on before removing the label itself.
			_labelSwipe.shouldDestroyOnRemoveFromStage = false;
			Effects.ScaleToFitWidth(_labelSwipe, Core.guiWidth - Defines.GUI_SPACING * 10);
			AddChild(_labelSwipe);

			FAtlasElement elem = Futile.atlasManager.GetElementWithName("Swipe_Bar");
			_tutorialBar = new FSliceSprite("Swipe_Bar", _labelSwipe.width * _labelSwipe.scale, elem.sourceRect.height, 0f, 10, 0, 10);
			AddChild(_tutorialBar);

			_tutorialHand = new FSprite("Hand");
			AddStaticChild(_tutorialHand);

			_tutorialHandTouch = new FSprite("Hand_Touch");
			AddStaticChild(_tutorialHandTouch);

			UpdatePositions();
		}

		public void Destroy()
		{
			if (_labelSwipe != null) {
				_labelSwipe.shouldDestroyOnRemoveFromStage = true;
				_labelSwipe.RemoveFromContainer();
				_labelSwipe = null;
			}
		}

		public override void HandleAddedToStage()
		{
			UpdateColors();
			// Subscribed on add and unsubscribed on remove, so the handler is attached only while
			// on stage.
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			base.HandleAddedToStage();
		}

		public override void HandleRemovedFromStage()
		{
			ThemeManager.instance.ThemeSwitched -= UpdateColors;
			base.HandleRemovedFromStage();
		}

		public void UpdateColors()
		{
			if (_labelSwipe != null) {
				_labelSwipe.color = ThemeManager.instance.tapToStartColor;
			}
			_tutorialBar.color = ThemeManager.instance.menuColor;
			_tutorialHandTouch.color = Color.white;
		}

		public override void HandleUpdate()
		{
			base.HandleUpdate();

			Core.tutorialProgress += Core.time * 2;
			// The swing is half of the bar width minus the hand width, so at sin = ±1 the touch
			// sprite stays within the bar's ends.
			_tutorialHand.x = Mathf.Sin(Core.tutorialProgress) * (_tutorialBar.width - _tutorialHandTouch.width) * 0.5f;
			_tutorialHandTouch.x = _tutorialHand.x;

			if (_labelSwipe != null) {
				_rotationProgress += 3 * Core.time;

				// The integer part mod 9 is 7 or 8 for two of every nine units. Only then does the
				// label wobble by up to 5 degrees, making two full swings.
				if ((int)_rotationProgress % 9 > 6) {
					_labelSwipe.rotation = Mathf.Sin(_rotationProgress * Mathf.PI * 2) * 5;
				} else {
					_labelSwipe.rotation = 0;
				}
			}
		}
	}
}
