/*
 * Small boss spawned by the main boss: a ball with a skull and spikes but no value label. It moves
 * through the base ball update, and its skull and spikes turn with it.
 */
namespace JalneRen {
	using UnityEngine;

	public class BossMini : Boss {
		FSprite _skull;
		FSprite _spikes;
		
		public BossMini () {
			_skull = new FSprite("Skull");
			AddChild(_skull);

			_spikes = new FSprite("Themes/Spikes");
			AddChild(_spikes);

			isMainBoss = false;

			// Called after the sprites exist because the Reset override sizes them.
			Reset(1, 0);
		}
		
		public override void Reset (int size, long value) {
			base.Reset(size, value);

			_ball.SetElementByName("Themes/Ball");
			_label.isVisible = false;
			_labelShadow.isVisible = false;

			_skull.width = _ball.width * 0.65f;
			_skull.height = _ball.height * 0.65f;

			_spikes.scale = _ball.scale * 1.1f;
		}

		public override bool CollidesWith (Bullet bullet) {
			// Uses the same vertical band check before the circle test as the main boss.
			if (bullet.y >= y - height * 0.5f && bullet.y <= y + height * 0.5f) {
				return NMMath.PointIsInsideCircle(bullet.GetPosition(), x, y, radius);
			}

			return false;
		}

		public override Color CalcBallColor (float value) {
			return RXColor.GetColorFromHex(0x222222);
		}

		public override void UpdateLabels () {
			base.UpdateLabels();
			_skull.color = Color.white;
			
			_spikes.color = Color.Lerp(_ball.color, Color.black, 0.5f);
		}

		public override void Update () {
			base.Update();

			_spikes.rotation = _ballRotation;
			_skull.rotation = _ballRotation;
		}
	}
}
