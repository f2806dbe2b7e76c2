/*
 * Volcano scene that emits smoke particles from the top of the background and occasionally shows a
 * shark. The particle container is a child of the effect, but the shark lives in
 * Core.foregroundLayerBackground, so it is added in Start and removed in CleanUp.
 */
using UnityEngine;

namespace JalneRen
{
	public class BackgroundEffectVolcano : BackgroundEffect
	{
		private ParticleSystems _particleSystem;
		private FContainer _particleContainer;

		private Shark _shark;

		public BackgroundEffectVolcano()
		{
		}

		public override void Init(ThemeInfo themeInfo)
		{
			_particleContainer = new FContainer();
			AddChild(_particleContainer);

			_particleSystem = new ParticleSystems(256, 32);
			ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Particles/Dust", _particleContainer);
			Effects.InitEmitter_Volcano_Smoke(emitter, 0.0f, -5.0f);

			_shark = new Shark(RXColor.GetColorFromHex(0x82C1E6), RXColor.GetColorFromHex(0xE9F8DB));
			_shark.scale = BallBlastGame.instance.backgroundTopScale;

			base.Init(themeInfo);
		}

		public override void Start()
		{
			Core.foregroundLayerBackground.AddChild(_shark);

			base.Start();
		}

		public override void CleanUp()
		{
			_shark.RemoveFromContainer();

			base.CleanUp();
		}

		public override void Update()
		{
			// The emitter follows backgroundTopY every update, and particles advance at a quarter
			// of Core.time.
			_particleContainer.SetPosition(0.0f, BallBlastGame.instance.backgroundTopY);
			_particleSystem.Update(Core.time * 0.25f, 0, 0);

			// Threshold 2 against Int(200), where the Viking scene uses 1; depth spans y offsets 8
			// to 23 and scale 1.2 down to 0.4.
			if (_shark.idle && NMRandom.Int(200) < 2)
			{
				float depth = NMRandom.Float(1.0f);
				_shark.x = NMRandom.Range(-Core.gameHalfWidth, Core.gameHalfWidth);
				_shark.y = BallBlastGame.instance.backgroundSceneElementsBaseY + NMMath.Lerp(8.0f, 23.0f, depth);
				_shark.scale = BallBlastGame.instance.backgroundTopScale * NMMath.Lerp(1.2f, 0.4f, depth);
				_shark.Show(depth);
			}

			_shark.Update();

			base.Update();
		}
	}
}
