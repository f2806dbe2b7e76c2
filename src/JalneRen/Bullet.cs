/*
 * Projectile drawn as a sprite with a thin colored band under it. Reset places it, sets its
 * velocity from an angle and styles it by power and theme. Update optionally eases x from a start
 * to an end position, moves the bullet and flags it obsolete after it passes the top.
 */
namespace JalneRen {
	using UnityEngine;

	public class Bullet : FContainer {
		FSprite _bullet;
		FSprite _band;

		float _speedX;
		float _speedY;
		int _power;
		float _lifeTime;

		bool _shifting;
		float _shiftProgress;
		float _shiftStartX;
		float _shiftEndX;

		public bool obsolete;

	   public Bullet () {
	      _bullet = new FSprite ("Bullet");
	      _bullet.color = Color.black;
	      AddChild (_bullet);
					
				_band = new FSprite("Blank");
				_band.width = _bullet.width;
				_band.height = 1;
				// Places the 1-unit band directly under the bottom edge of the bullet sprite.
				_band.y = (-_bullet.height * 0.5f) - (_band.height * 0.5f);
				AddChild(_band);
				_band.color = Color.white;
	   }

		public int power {
			get {
				return _power;
			}
		}

	   public void Reset (float xPosStart, float xPosEnd, float yPos, int power, float angle) {
	      x = xPosStart;

			_shifting = false;
			if (xPosStart != xPosEnd) {
				_shifting = true;
				_shiftProgress = 0;
				_shiftStartX = xPosStart;
				_shiftEndX = xPosEnd;
			}

	      y = yPos;

	      if (angle != 0) {
	         float angleInRadians = NMMath.DegreesToRadians(angle);

	         // Angle is in degrees from straight up: 30 gives an x speed of 0.5 and a y speed of
	         // about 0.87 times bulletSpeed.
	         _speedX = Mathf.Sin(angleInRadians) * Core.bulletSpeed;
	         _speedY = Mathf.Cos(angleInRadians) * Core.bulletSpeed;

					 rotation = angle;
	      } else {
	         _speedX = 0;
	         _speedY = Core.bulletSpeed;

					 rotation = 0;
	      }

	      _power = power;

	      obsolete = false;
	      _lifeTime = 0;

				// use special bullet?
				if (Core.useSpecialBullets) {
					_bullet.SetElementByName("Cannons/Space/Bullet");
					_bullet.scaleX = 0.5f;
					// Special bullets stretch with power: power 1 gives a scaleY of 0.3, and power
					// 5 or more gives 1.0.
					_bullet.scaleY = NMMath.Lerp(0.25f, 2, Mathf.Clamp01(power / 5.0f)) * 0.5f;

					_bullet.color = Color.white;
					_band.isVisible = false;
					_bullet.shader = FShader.Additive;
				} else {
					_bullet.SetElementByName("Bullet");
					_bullet.scaleX = 1;
					_bullet.scaleY = 1;

					_bullet.color = ThemeManager.instance.bulletColor;
					_band.isVisible = true;
					_bullet.shader = FShader.Basic;
				}

				if (_power <= 1) {
					_band.color = ThemeManager.instance.textColor;
				} else {
					// Hue steps 0.1 per power and wraps, so power 2 gives 0.4 and power 8 wraps to
					// 0; colors repeat every 10 power levels.
					_band.color = RXColor.ColorFromHSL(RXMath.Mod(0.2f + _power * 0.1f, 1), 0.7f, 0.5f);
				}		
	   }
		
		public void Update () {
			if (_shifting) {
				// The shift lasts 0.1 s and snaps to the end x; velocity x is still added on top
				// while it runs.
				_shiftProgress += Core.time * 10;
				x = NMMath.Lerp_ease(_shiftStartX, _shiftEndX, _shiftProgress, EaseMethods.easeMethodInCirc);

				if (_shiftProgress >= 1) {
					_shifting = false;
					x = _shiftEndX;
				}
			}

	      x += _speedX * Core.time;
	      y += _speedY * Core.time;

	      _lifeTime += Core.time;

	      // The 0.5 s minimum lifetime keeps a bullet spawned above the top from being dropped at
	      // once.
	      if (y > Core.gameHalfHeight && _lifeTime > 0.5f) {
	         obsolete = true;
	      }
	   }
	}
}
