/*
 * Each ball blast picks one of four fixed colours at random and draws everything in that colour at
 * the blast point: spikes, three stacked blasts, a flash and a dust emitter.
 */
using UnityEngine;

namespace JalneRen
{
	public class ThemeEffectMoon : ThemeEffect
	{
		private static Color[] colors = {
			RXColor.GetColorFromHex(0xff5a00),
			RXColor.GetColorFromHex(0xca07e8),
			RXColor.GetColorFromHex(0x097aff),
			RXColor.GetColorFromHex(0xffdc03)
		};

		public ThemeEffectMoon() : base()
		{

		}

		public override void BallBlastAt(float x, float y, float size)
		{
			Color color = colors[NMRandom.Int(colors.Length)];
			float startBigSize = size * 15;

			AddSpikes(x, y, 15, color, 1.75f);

			// The three blasts differ only in the fourth and last arguments. For size 1 the fourth
			// argument is 15, 35 and 55, and the last is 0.4, 0.2 and 0.
			AddBlast(x, y, color, startBigSize, 2, 1.5f, 0.4f);
			AddBlast(x, y, color, startBigSize + (1 * 20), 2, 1.5f, 0.2f);
			AddBlast(x, y, color, startBigSize + (2 * 20), 2, 1.5f, 0f);

			AddFlash(x, y, color, size * 0.2f, 1);
			// Dust emitter

			ParticleEmitter emitter;

			emitter = _particleSystem.AddParticleEmitter("Particles/Particle", Core.effectsLayerFront);
			Effects.initEmitter_Blast_Dust(emitter, new Vector2(x, y), 24 * size, color);
		}
	}
}
