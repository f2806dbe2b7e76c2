/*
 * Simulates one pickup bouncing in the play area. A Reset variant places it, sets its value or
 * power-up type and throws it toward the centre at random speed. Update, called each frame by the
 * owner, applies gravity, floor bounces, wall reflection and ground friction. A ten-second
 * lifetime ends in blinking and the public obsolete flag, which the owner checks to retire the
 * coin.
 */
using System;
using UnityEngine;

namespace JalneRen
{
	public class Coin : FSpacer
	{
		CoinSprite coin;

		public bool obsolete;

		bool _landed;
		int _coinValue;
		PowerUpTypes _powerType;
		float _lifeTime;

		float _baseY;

		float _velocityX;
		float _velocityY;

		public Coin(float coinScale = 0.25f) : base(FSpacerType.Horizontal, false)
		{
			coin = new CoinSprite();
			coin.scale = coinScale;
			AddChild(coin);
			UpdatePositions();
		}

		public int coinValue {get{return _coinValue;}}

		public PowerUpTypes powerUpType {get{return _powerType;}}

		public void Reset(float xPos, float yPos, int coinValue)
		{
			x = xPos;
			y = yPos;
			_coinValue = coinValue;
			coin.coinValue = coinValue;
			_landed = false;
			coin.isVisible = true;
			_lifeTime = 10f;
			obsolete = false;
			_baseY = Core.baseY + 1.4f;

			// Horizontal speed is 25–75, with its sign pointing toward x = 0, so a coin at x = -3
			// moves right.
			_velocityX = NMRandom.Range(25, 75) * (x < 0 ? 1 : -1);
			_velocityY = NMRandom.Range(25, 150);
		}

		public void ResetForPowerUp(float xPos, float yPos, int coinValue)
		{
			x = xPos;
			y = yPos;
			_coinValue = coinValue;
			coin.coinValue = coinValue;
			_landed = false;
			coin.isVisible = true;
			_lifeTime = 10f;
			obsolete = false;
			_baseY = Core.baseY + 1.4f;

			_velocityX = NMRandom.Range(25, 75) * (x < 0 ? 1 : -1);
			_velocityY = NMRandom.Range(-25, 0);
		}

		//powerup overload
		public void Reset(float xPos, float yPos, PowerUpTypes powerUpType)
		{
			x = xPos;
			y = yPos;
			_coinValue = -1;
			_powerType = powerUpType;
			// The type is stored before coinValue because the sprite's value setter repaints and
			// must already see the type; -1 selects power-up art.
			coin.powerUpType = powerUpType;
			coin.coinValue = coinValue;
			_landed = false;
			coin.isVisible = true;
			_lifeTime = 10f;
			obsolete = false;
			_baseY = Core.baseY + 1.4f;
			
			_velocityX = NMRandom.Range(25, 75) * (x < 0 ? 1 : -1);
			_velocityY = NMRandom.Range(-25, 0);
		}

		public void Update()
		{
			// Motion runs at 75% of frame time, while the lifetime below drains at the full rate.
			float dt = Core.time * 0.75f;
			x += _velocityX * dt;
			y += _velocityY * dt;
			
			if (!_landed)
			{
				_velocityY += Core.gravity * dt;
			}

			if (y - height * 0.5f < _baseY)
			{
				y = _baseY + height * 0.5f;
				// Each floor hit reverses the vertical speed and keeps 40% of it; e.g. landing at
				// -20 leaves 8, at most 10, so the coin settles.
				_velocityY *= -0.4f;
				if (Mathf.Abs(_velocityY) <= 10f)
				{
					_velocityY = 0;
					_landed = true;
				}
			}

			if (_landed)
			{
				_velocityX *= 0.97f;
				if (Mathf.Abs(_velocityX) < 0.2f) _velocityX = 0;
			}

			if (x + width * 0.5f > Core.playAreaHalfWidth && _velocityX > 0)
			{
				x = Core.playAreaHalfWidth - width * 0.5f;
				_velocityX *= -1f;
			}

			if (x - width * 0.5f < -Core.playAreaHalfWidth && _velocityX < 0)
			{
				x = -Core.playAreaHalfWidth + width * 0.5f;
				_velocityX *= -1f;
			}

			_lifeTime -= Core.time;
			if (_lifeTime < 2f)
			{
				// The integer part of lifetime×10 changes parity every 0.1 s, so the last two
				// seconds blink.
				coin.isVisible = ((int)(_lifeTime * 10f)) % 2 == 0;
				if (_lifeTime <= 0)
				{
					obsolete = true;
				}
			}
		}
	}
}
