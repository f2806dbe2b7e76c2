/*
 * Each Update runs in two passes. First, every live emitter reports how many particles are due;
 * they are started while the total stays under maxParticles, and emitters that report finished are
 * dropped. Then every particle ages; one whose life is over loses its sprite, and the others take
 * gravity and drag into their velocity, move, and have their sprite drawn with the interpolated
 * scale, colour and alpha. Emitters and particles are kept in separate lists, so killing or
 * evicting an emitter leaves its particles running.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
	// Runs up to maxEmitters emitters. Each particle is a sprite of its emitter's element in its
	// emitter's container; it moves, turns, scales and fades, and is taken out when its life is over.
	public class ParticleSystems
	{
		private class Particle
		{
			public ParticleEmitter emitter;
			public FSprite sprite;
			public Vector2 position;
			public Vector2 velocity;
			public float spin;
			public float life;
			public float age;
		}

		private int _maxParticles;
		private int _maxEmitters;
		private List<ParticleEmitter> _emitters = new List<ParticleEmitter>();
		private List<Particle> _particles = new List<Particle>();

		public ParticleSystems(int maxParticles, int maxEmitters)
		{
			_maxParticles = maxParticles;
			_maxEmitters = maxEmitters;
		}

		// With all emitters in use, the oldest one stops emitting.
		public ParticleEmitter AddParticleEmitter(string elementName, FContainer container)
		{
			if (_emitters.Count >= _maxEmitters)
			{
				// The first emitter in the list is the oldest one added. For example, with
				// maxEmitters 3, adding a fourth drops index 0, and the particles it started stay
				// in _particles.
				_emitters.RemoveAt(0);
			}
			ParticleEmitter emitter = new ParticleEmitter(elementName, container);
			_emitters.Add(emitter);
			return emitter;
		}

		// The emitter stops; its particles live on.
		public void KillEmitter(ParticleEmitter emitter)
		{
			_emitters.Remove(emitter);
		}

		// Removes every emitter and particle at once.
		public void Flush()
		{
			foreach (Particle particle in _particles)
			{
				particle.sprite.RemoveFromContainer();
			}
			_particles.Clear();
			_emitters.Clear();
		}

		// The offset moves every particle sprite from its own position.
		public void Update(float time, float offsetX, float offsetY)
		{
			// Walking backwards lets RemoveAt(i) drop a finished emitter without skipping the next
			// one.
			for (int i = _emitters.Count - 1; i >= 0; i--)
			{
				ParticleEmitter emitter = _emitters[i];
				int count = emitter.Emit(time);
				// Particles over the cap are not deferred. Emit has already counted them and
				// advanced its own state, so they are simply lost.
				for (int n = 0; n < count && _particles.Count < _maxParticles; n++)
				{
					_particles.Add(StartParticle(emitter));
				}
				if (emitter.finished)
				{
					_emitters.RemoveAt(i);
				}
			}

			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				Particle p = _particles[i];
				p.age += time;
				// The life check comes first, so a particle whose life has ended is removed
				// without one more move or draw.
				if (p.age >= p.life)
				{
					p.sprite.RemoveFromContainer();
					_particles.RemoveAt(i);
					continue;
				}
				ParticleEmitter e = p.emitter;
				p.velocity += e.gravity * time;
				// Drag scales the speed by 1 - drag * time, clamped at 0. For example, drag 2 at
				// 1/60 s keeps about 96.7% per frame, and drag * time of 1 or more stops the
				// particle.
				p.velocity *= Mathf.Max(0.0f, 1.0f - e.drag * time);
				p.position += p.velocity * time;

				// Progress runs from 0 to 1 over the particle's life. For example, age 0.3 of a
				// life of 0.6 gives 0.5, halfway through the scale, colour and alpha ranges.
				float progress = p.age / p.life;
				// The offset is added only when drawing and is never stored in position, so a
				// changing offset does not build up from frame to frame.
				p.sprite.SetPosition(p.position.x + offsetX, p.position.y + offsetY);
				p.sprite.rotation += p.spin * time;
				p.sprite.scale = NMMath.Lerp(e.scaleStart, e.scaleEnd, progress);
				p.sprite.color = Color.Lerp(e.colorStart, e.colorEnd, progress);
				p.sprite.alpha = NMMath.Lerp(e.alphaStart, e.alphaEnd, progress);
			}
		}

		private Particle StartParticle(ParticleEmitter e)
		{
			Particle p = new Particle();
			p.emitter = e;
			p.life = NMRandom.Range(e.lifeMin, e.lifeMax);
			p.position = e.position + new Vector2(NMRandom.Range(-e.area.x, e.area.x), NMRandom.Range(-e.area.y, e.area.y));
			// The angle gets a random offset of -0.5 to 0.5 times the spread. For example, angle
			// 90 with spread 160 gives directions from 10 to 170 degrees.
			float direction = (e.angle + NMRandom.Range(-0.5f, 0.5f) * e.angleSpread) * Mathf.Deg2Rad;
			float speed = NMRandom.Range(e.speedMin, e.speedMax);
			p.velocity = new Vector2(Mathf.Cos(direction) * speed, Mathf.Sin(direction) * speed);
			p.spin = NMRandom.Range(-e.spin, e.spin);

			p.sprite = new FSprite(e.elementName);
			// With no shader set, the sprite keeps its default shader.
			if (e.shader != null)
			{
				p.sprite.shader = e.shader;
			}
			p.sprite.SetPosition(p.position.x, p.position.y);
			// Only emitters that spin give their particles a random start angle; the rest start at
			// 0.
			p.sprite.rotation = e.spin != 0 ? NMRandom.Float(360.0f) : 0.0f;
			p.sprite.scale = e.scaleStart;
			p.sprite.color = e.colorStart;
			p.sprite.alpha = e.alphaStart;
			e.container.AddChild(p.sprite);
			return p;
		}
	}
}
