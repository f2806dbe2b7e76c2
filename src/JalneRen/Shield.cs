/*
 * Draws a pulsing shield of six shine sprites kept in a private container. Reset starts a
 * 12-second activation and Stop ends it. The Update registered while this is on stage attaches the
 * container when active and detaches it otherwise. It flickers the shield in over the first 2.5
 * seconds, fades it over the last half second, and cycles each sprite's scale, alpha and rotation.
 */
using UnityEngine;

namespace JalneRen
{
	public class Shield : FContainer
	{
		private FSprite[] _shields = new FSprite[6];
		
		private FContainer _container;
		
		private float _pulseProgress;

		private float _shieldTime;

		private float _activeTime;

		private bool _active;

		public bool active
		{
			get { return _active; }
		}

		public Shield()
		{
			_container = new FContainer();

			for (int i = 0; i < _shields.Length; i++)
			{
				_shields[i] = new FSprite("Themes/Shine");
				_shields[i].color = RXColor.GetColorFromHex(0xD5FFFF);
				_container.AddChild(_shields[i]);
			}
			
			_shieldTime = 12f;
		}

		public void Reset()
		{
			// _pulseProgress is not reset here, so the pulse cycle carries on from where it was.
			_activeTime = 0;
			_active = true;
		}

		public void Stop()
		{
			_active = false;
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

		private void Update()
		{
			if (!_active)
			{
				// Only remove if the container is being displayed.
				if (_container.stage != null) _container.RemoveFromContainer();
				return;
			}

			// Only add if the container is not already in use.
			if (_container.stage == null) AddChild(_container);

			_activeTime += Core.time;
			if (_activeTime >= _shieldTime)
			{
				_active = false;
			}
			
			_pulseProgress += Core.time * 0.4f;

			if (_pulseProgress > 1) _pulseProgress -= 1;

			float alpha = 1;
			float timeLeft = _shieldTime - _activeTime;
			
			// At the end of the time, we alpha fade.
			if (timeLeft < 0.50f)
			{
				alpha = timeLeft * 2;
			}
			
			// This applies while activeTime is under 2.5 s and overrides the end fade. Alpha
			// becomes abs(sin(10 × activeTime)), which gives about three flickers per second.
			if (timeLeft > _shieldTime - 2.5f)
			{
				// Flicker in.
				float progress = _activeTime / 2.5f;
				alpha = Mathf.Abs(Mathf.Sin(progress*25));
			}

			for (int i = 0; i < _shields.Length; i++)
			{
				// The 0.25 steps wrap with period four. Sprites 0 and 4, and 1 and 5, therefore
				// share scale and alpha and differ only in their noise-based rotation.
				float progress = _pulseProgress + i * 0.25f;
				while (progress > 1) progress -= 1;

				float scale = NMMath.Lerp(0.1f, 0.4f, NMMath.EaseInSine(progress));

				float shieldAlpha = progress < 0.5f ? NMMath.EaseInOutCubic(progress*2) : 1 - NMMath.EaseInQuad((progress - 0.5f)*2);

				_shields[i].alpha = shieldAlpha * alpha * 0.5f;

				_shields[i].scale = scale;

				_shields[i].rotation = NMMath.noise(i) * 360 + progress * 180;
			}
		}
	}
}
