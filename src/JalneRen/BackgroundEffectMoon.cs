/*
 * Space scene with a wavy band, an Earth sprite towards the top right and 40 stars that fade in,
 * hold, fade out and respawn elsewhere; Start turns bloom on.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JalneRen
{
	public class BackgroundEffectMoon : BackgroundEffect
	{
		private FSpriteWavy _wave;
		private FSprite _earth;
		
		private List<FSprite> _stars = new List<FSprite>();
		private List<float> _starProgress = new List<float>();
		
		public BackgroundEffectMoon()
		{
		}
		
		public override void Init(ThemeInfo themeInfo)
		{
			base.Init(themeInfo);
			
			for (int i = 0; i < 40; i++)
			{
				FSprite star = new FSprite("Space_Star");
				star.color = RXColor.GetColorFromHex (0x1B5F82);
				star.x = NMRandom.Range(-Core.gameHalfWidth, Core.gameHalfWidth);
				star.y = NMRandom.Range(-Core.gameHalfHeight * 0.5f, Core.gameHalfHeight);
				star.scale = NMRandom.Range(0.15f, 0.3f);
				star.rotation = NMRandom.Float(360.0f);
				AddChild(star);
				
				_stars.Add(star);
				// A random starting phase staggers the star cycles.
				_starProgress.Add(NMRandom.Float(1.0f));
			}
			
			_wave = new FSpriteWavy("Space_Wave", 5);
			_wave.alpha = 0.5f;
			_wave.rotation = 90.0f;
			_wave.scale = Core.gameWidth / _wave.height * 1.1f;
			_wave.y = 30.0f;
			AddChild(_wave);
			
			_earth = new FSprite("Earth");
			_earth.x = Core.gameHalfWidth - _earth.width;
			_earth.y = Core.gameHalfHeight - _earth.height;
			AddChild(_earth);
		}
		
		public override void Start()
		{
			BallBlastMain.instance.SetBloom(true);
			
			base.Start();
		}
		
		public override void Update()
		{
			// Wave
			_wave.Update(Core.time * 0.35f);
			
			// Stars
			for(int i = 0; i < _stars.Count; i++)
			{
				FSprite star = _stars[i];
				_starProgress[i] += Core.time * 0.025f;
				// Progress climbs by 0.025 per unit of Core.time; alpha ramps from 0 to 1 over the
				// first 0.05 (0.05 × 20 = 1), is left unchanged in the middle and ramps back down
				// over the last 0.05.
				if (_starProgress[i] <= 0.05f)
				{
					star.alpha = _starProgress[i] * 20.0f;
				}
				else if (_starProgress[i] >= 0.95f)
				{
					star.alpha = (1.0f - _starProgress[i]) * 20.0f;
				}
				
				// On reaching 1 the star moves to a new random spot and scale and restarts at
				// progress 0, so it reappears fully faded.
				if (_starProgress[i] >= 1.0f)
				{
					star.x = NMRandom.Range(-Core.gameHalfWidth, Core.gameHalfWidth);
					star.y = NMRandom.Range(-Core.gameHalfHeight * 0.5f, Core.gameHalfHeight);
					star.scale = NMRandom.Range(0.15f, 0.3f);
					_starProgress[i] = 0.0f;
				}
			}
			
			base.Update();
		}
	}
}
