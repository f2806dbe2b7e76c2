using UnityEngine;

namespace JalneRen
{
	// A hand that keeps tapping the upgrade button at the given position, until the first upgrade
	// is bought.
	public class UpgradeTutorial : FContainer
	{
		private FSprite _hand;
		private FSprite _handTouch;
		private Vector2 _position;
		private float _progress;

		public UpgradeTutorial(Vector2 position)
		{
			_position = position;

			_handTouch = new FSprite("Hand_Touch");
			_handTouch.SetPosition(position);
			AddChild(_handTouch);

			_hand = new FSprite("Hand");
			AddChild(_hand);

			Update();
		}

		public override void HandleAddedToStage()
		{
			ListenForUpdate(Update);

			base.HandleAddedToStage();
		}

		public override void HandleRemovedFromStage()
		{
			RemoveListenForUpdate();

			base.HandleRemovedFromStage();
		}

		public void Update()
		{
			_progress += Core.time * 1.5f;

			// The hand comes down on the button, rests, and lifts again
			float press = Mathf.Clamp01(Mathf.Sin(_progress * Mathf.PI * 2) * 2);
			_hand.x = _position.x;
			_hand.y = _position.y - _hand.height * 0.5f - (1 - press) * Defines.GUI_SPACING * 3;
			_hand.scale = NMMath.Lerp(1.1f, 1.0f, press);
			_handTouch.isVisible = press >= 1;
		}
	}
}
