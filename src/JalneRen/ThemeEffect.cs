/*
 * Plays the burst effect for a ball: spikes, an expanding blast ring, a white flash and a dust
 * emitter, all at one point in the front effects layer. Flashes and blasts come from two pools of
 * 50 and are returned to them by Update once obsolete, or all at once by CleanUp. One spike
 * renderer is shared by every instance and is made on the first Start, so Start must run before
 * the first BallBlastAt.
 */
using UnityEngine;
using System;

namespace JalneRen
{
	public class ThemeEffect
	{
		/// <summary>
		/// Static, so it is shared by all ThemeEffect instances and created only once.
		/// </summary>
		private static Spikes _spikes;
		protected ParticleSystems _particleSystem = null;
		private ObjectPool<Flash> _flashes = new ObjectPool<Flash>(() => { return new Flash(); }, 50);
		private ObjectPool<Blast> _blasts = new ObjectPool<Blast>(() => { return new Blast(); }, 50);
		
		public ThemeEffect() {
		}
		
		public virtual void Init(ParticleSystems particleSystem) {
			_particleSystem = particleSystem;
		}
		
		public virtual void Start() {
			if (_spikes==null) {
				_spikes = new Spikes("Particles/Spike");
				Core.effectsLayerFront.AddChild(_spikes);
			}
		}
		
		public virtual void CleanUp() {
			// The loop ends only because PutObject takes each object out of the objects list.
			while(_flashes.objects.Count>0) {
				Flash obj = _flashes.objects[0];
				obj.Reset();
				obj.RemoveFromContainer();
				_flashes.PutObject(obj);
			}
			while(_blasts.objects.Count>0) {
				Blast obj = _blasts.objects[0];
				obj.RemoveFromContainer();
				_blasts.PutObject(obj);
			}
		}

		protected void AddSpikes(float x, float y, int amount, Color col, float size=1f) {
			for (int i=0; i<amount; i++) {
				// Each spike runs from the centre to a point at a random angle and distance; with
				// rot 0 and dist 50 it ends at (x+50, y).
				float rot = NMRandom.Float(2f*Mathf.PI);
				float dist = NMRandom.Range(40,60);
				_spikes.AddSpikeOn(x, y, x+Mathf.Cos(rot)*dist, y+Mathf.Sin(rot)*dist, size, col);
			}
		}

		public void AddFlash(float x, float y, Color color, float size, float speed) {
			Flash flash = _flashes.GetObject();
			flash.x = x;
			flash.y = y;
			flash.color = color;
			flash.size = size;
			flash.speed = speed;
			Core.effectsLayerFront.AddChild(flash);
		}

		public void AddBlast(float x, float y, Color color, float radiusEnd, float speed, float thickness=3f, float delay=0f) {
			Blast blast = _blasts.GetObject();
			// Calling Reset first sets this blast's thickness, since recycled blasts come back set
			// to 3.
			blast.Reset(thickness);
			blast.x = x;
			blast.y = y;
			blast.color = color;
			blast.speed = speed;
			blast.radiusEnd = radiusEnd;
			blast.delay = delay;
			Core.effectsLayerFront.AddChild(blast);
		}

		public virtual void BallBlastAt(float x, float y, float size) {
			this.AddSpikes(x, y, 10, ThemeManager.instance.effectsColor, 1f);
			// The blast radius scales with size: a size of 2 gives an end radius of 30, a flash of
			// 0.2 and a dust value of 24.
			this.AddBlast(x, y, ThemeManager.instance.effectsColor, size*15f, 2f, 1f, 0f);
			this.AddFlash(x, y, Color.white, size*0.1f, 3f);
			ParticleEmitter dust = _particleSystem.AddParticleEmitter("Particles/Dust", Core.effectsLayerFront);
			Effects.initEmitter_Blast_Dust(dust, new Vector2(x,y), 12f*size, new Color(0.8f,0.8f,0.8f));
		}
		
		public virtual void Update() {
			if (_spikes!=null) {
				_spikes.Update(Core.time);
			}
			int count = _flashes.objects.Count;
			// The lists are walked backwards so that objects handed back to the pool do not make
			// the loop skip the next one.
			for (int i=count-1; i>=0; i--) {
				Flash flash = _flashes.objects[i];
				flash.Update(Core.time);
				if (flash.obsolete) {
					flash.Reset();
					flash.RemoveFromContainer();
					_flashes.PutObject(flash);
				}
			}
			count = _blasts.objects.Count;
			for (int i=count-1; i>=0; i--) {
				Blast blast = _blasts.objects[i];
				blast.Update(Core.time);
				if (blast.obsolete) {
					blast.Reset(3f);
					blast.RemoveFromContainer();
					_blasts.PutObject(blast);
				}
			}
		}
	}
}
