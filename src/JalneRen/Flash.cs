/*
 * A one-shot additive flash: Reset arms it, each Update grows the sprite from 10 to 15 times size
 * with an out-cubic ease while fading alpha from 0.5 to 0, and obsolete is set once progress
 * passes 1.
 */
using UnityEngine;

namespace JalneRen
{
	////////////////////////////////////////////////////////////////////////////////////////////////
	// Flash
	////////////////////////////////////////////////////////////////////////////////////////////////

	public class Flash : FContainer
	{
		public float progress;
		public bool obsolete;
		public float speed;

		private FSprite _flash;

		public float size;

		private float _baseAlphaBlast = 0.5f;
		private float _baseAlphaHalo = 0.75f;

		public Flash()
		{
			_flash = new FSprite("Particles/Flash");
			_flash.scale = 4;
			_flash.shader = FShader.Additive;
			AddChild(_flash);

			Reset();
		}

		public Color color
		{
			set
			{
				_flash.color = value;
			}
		}

		public void Reset()
		{
			obsolete = false;
			progress = 0;
			size = 1.0f;
			speed = 3;

			_flash.alpha = _baseAlphaBlast;
		}

		public void Update(float time)
		{
			progress += time * speed;
			// With the default speed of 3, progress reaches 1 after about 1/3 of a time unit, e.g.
			// at progress 0.5 alpha is 0.25.
			_flash.alpha = _baseAlphaBlast - progress * _baseAlphaBlast;
			_flash.scale = NMMath.Lerp_ease(10*size, 15*size, progress, EaseMethods.easeMethodOutCubic);

			if (progress > 1.0f)
			{
				obsolete = true;
			}
		}
	}
}
