/*
 * Animates a floating text label through a small state machine: Appearing (elastic pop-in),
 * Floating (until its lifetime runs out or collection starts), then Disappearing or Collecting,
 * ending in Done. Reset returns it to Appearing with the theme's colours, so an instance can be
 * reused. Kill and Collect push it into the exit states. The owner must call Update each frame and
 * check state for Done. The label keeps drifting and wobbling in every state.
 */
using UnityEngine;

namespace JalneRen
{
	////////////////////////////////////////////////////////////////////////////////////////////////
	// Floater
	////////////////////////////////////////////////////////////////////////////////////////////////

	public class Floater : FLabel
	{
		private FloaterStates _state;
		private float _progress;
		public float baseScale;
		private float _lifeTime;
		private bool _collectable;
		private float _collectDelay;
		private float _velocity;
		public uint multiplier = 1;
		/// <summary>
		/// These initial colours are replaced by theme colours in Reset, which the constructor
		/// calls.
		/// </summary>
		private Color _color1 = RXColor.GetColorFromHex(0xd92e3b);
		private Color _color2 = RXColor.GetColorFromHex(0xff7a03);

		/////////////////////////////////////////////////////////////////////////////////////
		/// PROPERTIES
		/////////////////////////////////////////////////////////////////////////////////////

		public FloaterStates state
		{
			get { return _state; }
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// PROGRESS
		/////////////////////////////////////////////////////////////////////////////////////

		public float progress
		{
			get { return _progress; }
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// INIT
		/////////////////////////////////////////////////////////////////////////////////////

		public Floater()
			: base("Font_Big", "+1")
		{
			// Default lifetime of 10 time units in the Floating state.
			Reset(10f, 1);
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// RESET
		/////////////////////////////////////////////////////////////////////////////////////

		public void Reset(float lifeTime, float baseScale)
		{
			this.baseScale = baseScale;
			_progress = 0;
			baseScale = 1.25f;
			scale = baseScale;
			alpha = 1;
			_lifeTime = lifeTime;
			_collectable = false;
			_collectDelay = 0;
			_state = FloaterStates.Appearing;
			// Text colours come from the current theme on every Reset.
			_color1 = ThemeManager.instance.textColor;
			_color2 = ThemeManager.instance.gameOverHightLightColor;

		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// KILL
		/////////////////////////////////////////////////////////////////////////////////////

		public void Kill()
		{
			// During Appearing, zeroing the lifetime makes the first Floating update go straight
			// to Disappearing; Floating fades out now; Collecting, Disappearing and Done are left
			// alone.
			if (_state == FloaterStates.Appearing)
			{
				_lifeTime = 0;
			}
			else if (_state == FloaterStates.Floating)
			{
				_state = FloaterStates.Disappearing;
				_progress = 0;
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// COLLECT
		/////////////////////////////////////////////////////////////////////////////////////

		public void Collect(float delay)
		{
			// Starts with a negative velocity so the collect motion first backs off slightly
			// before accelerating; the move starts once the delay has run down while Floating.
			_velocity = -5;
			_collectable = true;
			_collectDelay = delay;
		}

		/////////////////////////////////////////////////////////////////////////////////////
		/// UPDATE METHOD
		/////////////////////////////////////////////////////////////////////////////////////

		public void Update(float time)
		{
			// Drifts 50 units per time unit along y and rocks about ±10 degrees, whatever the
			// state.
			y += time * 50;
			rotation = Mathf.Cos(Time.timeSinceLevelLoad * 5) * 10;
			// Colour cycles between the two theme colours twice per unit of progress, restarting
			// at each state change since progress is reset.
			color = Color.Lerp(_color1, _color2, RXMath.Mod(_progress * 2, 1));

			switch (_state)
			{
				case FloaterStates.Done:
					break;

				case FloaterStates.Appearing:
					// Takes 0.5 time units to pop in.
					_progress += time * 2;
					scale = baseScale * NMMath.EaseOutElastic(_progress);
					if (_progress >= 1)
					{
						_progress = 0;
						_state = FloaterStates.Floating;
					}
					break;

				case FloaterStates.Floating:
					_progress += time;
					if (_collectable)
					{
						_collectDelay -= time;
						if (_collectDelay <= 0)
						{
							_progress = 0;
							_state = FloaterStates.Collecting;
						}
					}

					// The lifetime check runs even after a collect starts in the same update, so
					// on that update it can still switch the state to Disappearing.
					if (_progress >= _lifeTime)
					{
						_progress = 0;
						_state = FloaterStates.Disappearing;
					}
					break;

				case FloaterStates.Disappearing:
					// Fades over 0.25 time units while scale shrinks by 6 per time unit, clamped
					// to 0..1.
					_progress += time * 4;
					alpha = 1 - _progress;
					scale -= time * 6f;
					scale = Mathf.Clamp01(scale);

					if (_progress >= 1)
					{
						_progress = 0;
						_state = FloaterStates.Done;
					}
					break;

				case FloaterStates.Collecting:
					// Velocity rises by 35 per unit of Core.time up to 5. Each frame, x and y ease
					// from their current values toward 0 and -Core.offset.y, so the label homes in
					// and reaches the target when progress hits 1.
					_velocity += 35 * Core.time;
					_velocity = Mathf.Min(_velocity, 5);
					_progress += _velocity * Core.time;
					x = NMMath.Lerp_ease(x, 0, _progress, EaseMethods.easeMethodInCubic);
					y = NMMath.Lerp_ease(y, 0 - Core.offset.y, _progress, EaseMethods.easeMethodInCubic);

					if (_progress >= 1)
					{
						_state = FloaterStates.Done;
					}
					break;
			}
		}

	}
}
