using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
	// A strip of wave sprites side by side that scrolls sideways by speed; a wave leaving one end
	// comes back in at the other.
	public class Waves : FContainer
	{
		public float speed;

		public float waveWidth;
		public float waveHeight;

		private List<FSprite> _waves = new List<FSprite>();
		private float _offset;

		public Waves(int count, Color color)
		{
			for (int i = 0; i < count; i++)
			{
				FSprite wave = new FSprite("Wave");
				wave.color = color;
				AddChild(wave);
				_waves.Add(wave);
			}
			waveWidth = _waves[0].width;
			waveHeight = _waves[0].height;

			Update();
		}

		public float totalWidth
		{
			get { return waveWidth * _waves.Count; }
		}

		// Positive speed moves the waves right, at ten points a second per unit.
		public void Update()
		{
			_offset += speed * 10.0f * Core.time;
			_offset = Mathf.Repeat(_offset, totalWidth);

			for (int i = 0; i < _waves.Count; i++)
			{
				float x = Mathf.Repeat(i * waveWidth + _offset, totalWidth);
				_waves[i].x = x - totalWidth * 0.5f + waveWidth * 0.5f;
			}
		}
	}
}
