/*
 * Sea scene with a ship rocking side to side, waves that follow it and a shark that surfaces now
 * and then. These sprites live in Core.foregroundLayerBackground rather than in this container, so
 * Start adds them there and CleanUp removes them explicitly.
 */
using UnityEngine;

namespace JalneRen
{
	public class BackgroundEffectViking : BackgroundEffect
	{
		private FSprite _ship;
		private Waves _waves;
		private float _shipProgress = 0.0f;
		private Shark _shark;

		public BackgroundEffectViking()
		{
		}

		public override void Init(ThemeInfo themeInfo)
		{
			_ship = new FSprite("Ship");
			_ship.scale = BallBlastGame.instance.backgroundTopScale;

			_waves = new Waves(6, RXColor.GetColorFromHex(0x90B3C6));
			_waves.scale = BallBlastGame.instance.backgroundTopScale;

			_shark = new Shark(RXColor.GetColorFromHex(0xAFD7EB), RXColor.GetColorFromHex(0x92C8E3));
			_shark.scale = BallBlastGame.instance.backgroundTopScale;

			base.Init(themeInfo);
		}

		public override void Start()
		{
			Core.foregroundLayerBackground.AddChild(_ship);
			Core.foregroundLayerBackground.AddChild(_waves);
			Core.foregroundLayerBackground.AddChild(_shark);

			base.Start();
		}

		public override void CleanUp()
		{
			_ship.RemoveFromContainer();
			_waves.RemoveFromContainer();
			_shark.RemoveFromContainer();

			base.CleanUp();
		}

		public override void Update()
		{
			float lastShipX = _ship.x;

			_shipProgress += Core.time * 0.1f;

			_ship.x = Mathf.Sin(_shipProgress) * 50.0f;
			_ship.y = BallBlastGame.instance.backgroundSceneElementsBaseY + 37.0f;

			_waves.x = _ship.x + (_waves.waveWidth * _waves.scale * 0.25f);
			_waves.y = _ship.y - _ship.height * 0.5f + _waves.waveHeight * 0.5f - 1.0f;
			// Wave speed follows the ship's movement this update; e.g. a move from x 10 to 9 gives
			// a speed of 30.
			_waves.speed = (lastShipX - _ship.x) * 30.0f;
			_waves.Update();

			// A new shark shows only while the last one is idle and NMRandom.Int(200) comes out
			// below 1; depth 0 puts it at base Y + 11 at full scale, depth 1 at + 15 at half
			// scale.
			if (_shark.idle && NMRandom.Int(200) < 1)
			{
				float depth = NMRandom.Float(1.0f);
				_shark.x = NMRandom.Range(-Core.gameHalfWidth, Core.gameHalfWidth);
				_shark.y = BallBlastGame.instance.backgroundSceneElementsBaseY + NMMath.Lerp(11.0f, 15.0f, depth);
				_shark.scale = BallBlastGame.instance.backgroundTopScale * NMMath.Lerp(1.0f, 0.5f, depth);
				_shark.Show(depth);
			}

			_shark.Update();

			base.Update();
		}
	}
}
