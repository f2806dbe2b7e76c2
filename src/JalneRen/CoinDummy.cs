/*
 * Animates a collected coin flying from its pickup point to the coin bar; IsDone tells CoinBar
 * when to pool it. After a short delay, progress rises 2 per second. Position eases on a cubic
 * curve from a drifting start point to Core.coinCollectX/Y.
 */
using System;
using UnityEngine;

namespace JalneRen
{
	public class CoinDummy : FContainer
	{
		CoinSprite _coin;
		float _startX, _startY;

		float _delay;

		Vector2 _velocity;

		float _progress;

		float _doneTime;

		float _rotationSpeed;

		public CoinDummy()
		{
			_coin = new CoinSprite();
			AddChild(_coin);
			ListenForUpdate(Update);
		}

		public int coinValue{get{return _coin.coinValue;}}

		public void Reset(float startX, float startY, float startRotation, int coinValue)
		{
			x = startX;
			y = startY;
			_coin.coinValue = coinValue;
			_startX = startX;
			_startY = startY;
			scale = 0.5f;
			isVisible = true;
			// The drift direction comes from the angle between the start and the touch position,
			// with its vertical part doubled and speed scaled by 10–20.
			Vector2 dif = new Vector2(Core.touchPos.x - startX, startY - Core.touchPos.y);
			float radians = RXUtils.GetRadians(dif);
			_velocity = new Vector2(Mathf.Cos(radians), Mathf.Sin(radians) * 2.0f);
			_velocity *= NMRandom.Range(10f, 20f);
			
			_progress = 0;
			_doneTime = 0;

			_delay = 0.04f;

			_coin.rotation = startRotation;
			_rotationSpeed = NMRandom.Range(-100, 100);
		}

		public bool IsDone()
		{
			// At 2 per second this is true 0.04 + 0.5 + 0.25 s after Reset, with the sprite hidden
			// for the last 0.25 s.
			return _doneTime >= 0.25f;
		}

		public void Update()
		{
			if (_delay > 0)
			{
				_delay -= Core.time;
			}
			else
			{
				float prevProgress = _progress;
				_progress += 2f * Core.time;
				if (_progress >= 1f)
				{
					_progress = 1f;
					_doneTime += Core.time;
					if (prevProgress < 1f)
					{
						isVisible = false;
					}
				}

				_velocity.y += 50f * Core.time;
				_startX -= _velocity.x * Core.time;
				_startY -= _velocity.y * Core.time;
				_coin.rotation += _rotationSpeed * Core.time;
			}
			x = NMMath.Lerp_clamp_ease(_startX, Core.coinCollectX, _progress, EaseMethods.easeMethodInCubic);
			y = NMMath.Lerp_clamp_ease(_startY, Core.coinCollectY, _progress, EaseMethods.easeMethodInCubic);
			scale = NMMath.Lerp_clamp_ease(0.6f, 0.25f, _progress, EaseMethods.easeMethodInCirc);
		}
	}
}
