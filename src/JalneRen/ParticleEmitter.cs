using UnityEngine;

namespace JalneRen
{
	// Where and how particles start and change; Effects fills it in, ParticleSystems runs it.
	public class ParticleEmitter
	{
		public string elementName;
		public FContainer container;

		public Vector2 position;
		// Half the size of the box around position the particles start in
		public Vector2 area;

		// Particles emitted at once, then per second for duration seconds (below 0: until killed)
		public int burst;
		public float rate;
		public float duration;

		public float lifeMin = 1.0f;
		public float lifeMax = 1.0f;

		// Direction in degrees counter-clockwise from the right, and the width of the cone around it
		public float angle;
		public float angleSpread = 360.0f;
		public float speedMin;
		public float speedMax;
		public Vector2 gravity;
		// Share of the speed lost per second
		public float drag;
		// Degrees per second, either way
		public float spin;

		public float scaleStart = 1.0f;
		public float scaleEnd = 1.0f;
		public float alphaStart = 1.0f;
		public float alphaEnd = 0.0f;
		public Color colorStart = Color.white;
		public Color colorEnd = Color.white;
		public FShader shader;

		private bool _started;
		private float _age;
		private float _pending;

		public ParticleEmitter(string elementName, FContainer container)
		{
			this.elementName = elementName;
			this.container = container;
		}

		public bool finished
		{
			get { return _started && duration >= 0 && _age >= duration; }
		}

		// How many particles to start in this step of time.
		public int Emit(float time)
		{
			int count = 0;
			if (!_started)
			{
				_started = true;
				count = burst;
			}
			if (duration < 0 || _age < duration)
			{
				_pending += rate * time;
				count += (int)_pending;
				_pending -= (int)_pending;
			}
			_age += time;
			return count;
		}
	}
}
