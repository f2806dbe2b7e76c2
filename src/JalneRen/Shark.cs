/*
 * Animates one pass of a shark through a strip of waves. Show starts a pass only while idle,
 * picking a random direction and, three times in four, tinting and revealing the shark. Update,
 * which the owner calls every frame, advances progress from 0 to 1, slides and bobs the shark, and
 * fades the waves in and out. At the end it hides both and sets idle again.
 */
using UnityEngine;

namespace JalneRen
{
	public class Shark : FContainer
	{
		private FWipeSprite _shark;
		
		private float _sharkWidth;
		
		private Waves _waves;

		public bool idle = true;
		
		private float _progress;

		private int dir = 1;
		
		private Color _sharkColor = RXColor.GetColorFromHex(0x555658);

		private Color _hazeColor;

		public Shark(Color waveColor, Color hazeColor)
		{
			_hazeColor = hazeColor;
			
			_shark = new FWipeSprite("Shark");
			AddChild(_shark);
			
			_sharkWidth = _shark.width;

			_waves = new Waves(5, waveColor);
			AddChild(_waves);
			
			_waves.isVisible = false;
			_shark.isVisible = false;
		}

		public void Show(float depth)
		{
			if (idle)
			{
				_progress = 0;
				idle = false;
			
				// The cast value sets both the wave scroll speed and the sprite's scaleX, so the
				// shark is mirrored to face along the wave motion.
				dir = (int)NMRandom.PlusMin();
			
				_waves.speed = dir;

				_shark.scaleX = dir;
			
				// 25% of the time, sharks should be hidden from view. Just waves.
				_waves.isVisible = true;
				if (NMRandom.Int(100) < 75)
				{
					_shark.isVisible = true;
					// Depth 0 keeps the base grey, and depth 1 mixes it halfway toward the haze
					// colour.
					_shark.color = Color.Lerp(_sharkColor, _hazeColor, depth * 0.50f);
				}
			}
		}

		public void Update()
		{
			_waves.Update();

			if (!idle)
			{
				// At 0.3 per second a pass lasts about 3.3 seconds. The fades cover its first and
				// last 5%, about 0.17 s each.
				_progress += Core.time * 0.3f;
			
				float alpha = 0;
				if (_progress < 0.05f)
				{
					alpha = NMMath.Lerp(0, 1, _progress * 20);
				}
				else if (_progress > 0.95f)
				{
					alpha = NMMath.Lerp(1, 0, (_progress - 0.95f) * 20);
				}
				else alpha = 1;

				// Position of the shark on the waves.
				float offsetX = dir <= 0 ? 1 - _progress : _progress;
				
				// We lerp between points on the canvas there the shark should be hidden (i.e. the waves)
				_shark.x = NMMath.Lerp(_waves.totalWidth * 0.5f - _sharkWidth * 0.5f, -_waves.totalWidth * 0.5f + _sharkWidth * 0.5f, offsetX);

				// This is what makes the shark swim up and down within the waves.
				float yOff = (alpha - 0.025f) + Mathf.Cos(_progress * 25) * 0.05f;

				_shark.y = (1 - yOff) * -_shark.height - _waves.waveHeight * 0.50f + _shark.height * 0.5f;
			
				_shark.wipeTopAmount = yOff;

				_waves.alpha = alpha;

				if (_progress >= 1)
				{
					_waves.isVisible = false;
					_shark.isVisible = false;
					idle = true;
				}
			}
		}
	}
}
