/*
 * A sprite that does nothing until Move is called. After an optional delay it then falls under
 * constant downward acceleration while drifting sideways and spinning. It removes itself once it
 * has dropped fully below the bottom of the screen. Its per-frame Update is registered when it is
 * added to the stage.
 */
using UnityEngine;

namespace JalneRen
{
	public class GravitySprite : FSprite
	{
		private float _xSpeed;
		private float _ySpeed;
		private float _rotationSpeed;
		private bool _moving;

		float _moveDelay;

		public float gravity = 500.0f;

		public GravitySprite (string elementName) : base(elementName)
		{
		}

		public float ySpeed
		{
			get
			{
				return _ySpeed;
			}
		}

		public void Move(float xSpeed, float ySpeed, float rotationSpeed, float delay = 0.0f)
		{
			_moving = true;

			_xSpeed = xSpeed;
			_ySpeed = ySpeed;
			_rotationSpeed = rotationSpeed;

			_moveDelay = delay;
		}

		public override void HandleAddedToStage ()
		{
			ListenForUpdate(Update);
			base.HandleAddedToStage ();
		}

		public virtual void Update()
		{
			float time = Core.time;

			if (_moving)
			{
				if (_moveDelay > 0)
				{
					_moveDelay -= time;
				}
				else
				{
					// Speed is updated before position, so each frame's step already includes that
					// frame's gravity.
					_ySpeed -= gravity * time;

					this.x += _xSpeed * time;
					this.y += _ySpeed * time;
					this.rotation += _rotationSpeed * time;
				}

				// This check also runs during the delay, so a sprite that starts below the screen
				// is removed before it ever moves.
				if (this.y < -Futile.screen.halfHeight - height)
				{
					RemoveFromContainer();
				}
			}
		}
	}
}
