using UnityEngine;

namespace JalneRen
{
	// Set-ups of the particle emitters, and helpers that fit labels into a width.
	public static class Effects
	{
		// Dust puffing sideways where a ball lands; size grows with the ball.
		public static void InitEmitter_Land_Dust(ParticleEmitter pe, Vector2 position, float size)
		{
			pe.position = position;
			pe.area = new Vector2(size * 2.0f, 0.0f);
			pe.burst = 8;
			pe.lifeMin = 0.3f;
			pe.lifeMax = 0.7f;
			pe.angle = 90.0f;
			pe.angleSpread = 160.0f;
			pe.speedMin = size * 2.0f;
			pe.speedMax = size * 6.0f;
			pe.gravity = new Vector2(0.0f, -size * 4.0f);
			pe.drag = 2.0f;
			pe.scaleStart = size * 0.04f;
			pe.scaleEnd = size * 0.1f;
			pe.alphaStart = 0.6f;
			pe.colorStart = pe.colorEnd = new Color(0.9f, 0.9f, 0.9f);
		}

		// Sparks flying off where a bullet hits, in the direction angle (degrees).
		public static void initEmitter_Bullet_Hit(ParticleEmitter pe, Vector2 position, float size, float scale, Color color, float angle)
		{
			pe.position = position;
			pe.burst = 6;
			pe.lifeMin = 0.15f;
			pe.lifeMax = 0.35f;
			pe.angle = angle;
			pe.angleSpread = 90.0f;
			pe.speedMin = size * 4.0f;
			pe.speedMax = size * 12.0f;
			pe.drag = 4.0f;
			pe.spin = 360.0f;
			pe.scaleStart = scale;
			pe.scaleEnd = scale * 0.2f;
			pe.colorStart = pe.colorEnd = color;
		}

		// Ice blowing in from the screen edge at x over the whole height.
		public static void InitEmitter_Freeze(ParticleEmitter pe, float x)
		{
			pe.position = new Vector2(x, 0.0f);
			pe.area = new Vector2(0.0f, Core.gameHalfHeight);
			pe.burst = 30;
			pe.lifeMin = 0.8f;
			pe.lifeMax = 1.6f;
			pe.angle = x < 0 ? 0.0f : 180.0f;
			pe.angleSpread = 30.0f;
			pe.speedMin = 40.0f;
			pe.speedMax = 160.0f;
			pe.drag = 1.0f;
			pe.spin = 90.0f;
			pe.scaleStart = 0.5f;
			pe.scaleEnd = 1.2f;
			pe.colorStart = Color.white;
			pe.colorEnd = new Color(0.6f, 0.85f, 1.0f);
		}

		// Smoke rising from the volcano top at (x, y) for as long as the emitter runs.
		public static void InitEmitter_Volcano_Smoke(ParticleEmitter pe, float x, float y)
		{
			pe.position = new Vector2(x, y);
			pe.area = new Vector2(4.0f, 0.0f);
			pe.rate = 6.0f;
			pe.duration = -1.0f;
			pe.lifeMin = 3.0f;
			pe.lifeMax = 5.0f;
			pe.angle = 90.0f;
			pe.angleSpread = 30.0f;
			pe.speedMin = 10.0f;
			pe.speedMax = 20.0f;
			pe.gravity = new Vector2(3.0f, 2.0f);
			pe.spin = 30.0f;
			pe.scaleStart = 0.5f;
			pe.scaleEnd = 2.5f;
			pe.alphaStart = 0.5f;
			pe.colorStart = new Color(0.35f, 0.35f, 0.35f);
			pe.colorEnd = new Color(0.65f, 0.65f, 0.65f);
		}

		// Stars bursting out of a medal; size sets how far they fly.
		public static void InitEmitter_Medal_Star_Blast(ParticleEmitter pe, Vector2 position, float size)
		{
			pe.position = position;
			pe.burst = 12;
			pe.lifeMin = 0.5f;
			pe.lifeMax = 1.0f;
			pe.speedMin = size * 2.0f;
			pe.speedMax = size * 6.0f;
			pe.gravity = new Vector2(0.0f, -size * 6.0f);
			pe.drag = 1.0f;
			pe.spin = 180.0f;
			pe.scaleEnd = 0.2f;
			pe.colorStart = new Color(1.0f, 0.84f, 0.3f);
			pe.colorEnd = Color.white;
			pe.shader = FShader.Additive;
		}

		// Sparkles bursting around an unlocked theme; size sets how far they fly.
		public static void InitEmitter_Theme_Unlocked_Sparkle_Blast(ParticleEmitter pe, Vector2 position, float size, Color color)
		{
			pe.position = position;
			pe.burst = 16;
			pe.lifeMin = 0.6f;
			pe.lifeMax = 1.2f;
			pe.speedMin = size;
			pe.speedMax = size * 3.0f;
			pe.drag = 2.0f;
			pe.spin = 180.0f;
			pe.scaleStart = 1.5f;
			pe.scaleEnd = 0.3f;
			pe.colorStart = Color.white;
			pe.colorEnd = color;
			pe.shader = FShader.Additive;
		}

		// Sparkles rising and falling around an unlocked theme while the dialog is open.
		public static void InitEmitter_Theme_Unlocked_Sparkle_Spray(ParticleEmitter pe, Vector2 position, Color color)
		{
			pe.position = position;
			pe.area = new Vector2(60.0f, 20.0f);
			pe.rate = 10.0f;
			pe.duration = -1.0f;
			pe.lifeMin = 1.0f;
			pe.lifeMax = 1.5f;
			pe.angle = 90.0f;
			pe.angleSpread = 60.0f;
			pe.speedMin = 80.0f;
			pe.speedMax = 160.0f;
			pe.gravity = new Vector2(0.0f, -150.0f);
			pe.spin = 180.0f;
			pe.scaleEnd = 0.3f;
			pe.colorStart = color;
			pe.colorEnd = Color.white;
			pe.shader = FShader.Additive;
		}

		// Exhaust streaming down from a spaceship engine until the emitter is killed.
		public static void InitEmitter_Spaceship_Engine(ParticleEmitter pe, Vector2 position, Color color)
		{
			pe.position = position;
			pe.rate = 16.0f;
			pe.duration = -1.0f;
			pe.lifeMin = 0.15f;
			pe.lifeMax = 0.25f;
			pe.angle = -90.0f;
			pe.angleSpread = 20.0f;
			pe.speedMin = 40.0f;
			pe.speedMax = 60.0f;
			pe.scaleStart = 0.6f;
			pe.scaleEnd = 0.1f;
			pe.colorStart = pe.colorEnd = color;
			pe.shader = FShader.Additive;
		}

		// Dust blown out all around a ball that bursts; size grows with the ball.
		public static void initEmitter_Blast_Dust(ParticleEmitter pe, Vector2 position, float size, Color color)
		{
			pe.position = position;
			pe.burst = 10;
			pe.lifeMin = 0.4f;
			pe.lifeMax = 0.8f;
			pe.speedMin = size * 2.0f;
			pe.speedMax = size * 5.0f;
			pe.drag = 3.0f;
			pe.spin = 90.0f;
			pe.scaleStart = size * 0.04f;
			pe.scaleEnd = size * 0.12f;
			pe.alphaStart = 0.8f;
			pe.colorStart = pe.colorEnd = color;
		}

		// Shrinks a label that is wider than width until it fits.
		public static void ScaleToFitWidth(this NMLabel label, float width)
		{
			label.scale = label.width > width ? width / label.width : 1.0f;
		}

		public static void ScaleToFitWidth(this FSpacer spacer, float width)
		{
			spacer.scale = spacer.width > width ? width / spacer.width : 1.0f;
		}

		// Breaks a label's text into lines no wider than width.
		public static void WrapToFitWidth(NMLabel label, float width)
		{
			label.FitToWidth(width);
		}
	}
}
