/*
 * Spawns short-lived spike sprites from a pool and animates them. AddSpikeOn takes a spike, aims
 * it from source to destination, hides it and adds it as a child. Update, stepped by the owner,
 * counts down each spike's random delay, then moves it along a sigmoid curve while fading and
 * narrowing it. Finally it detaches the spike and returns it to the pool.
 */
using UnityEngine;

namespace JalneRen
{
	public class Spikes : FContainer
	{
		private ObjectPool<Spike> _spikes;

		public Spikes(string elementName)
		{
			_spikes = new ObjectPool<Spike>(()=>new Spike(elementName), 0);

			// Creating and returning 30 spikes up front lets early bursts reuse instances.
			for (int i = 0; i < 30; i++)
			{
				Spike spike = _spikes.GetObject();
				_spikes.PutObject(spike);
			}	
		}
		
		public void AddSpikeOn(float sourceX, float sourceY, float destX, float destY, float size, Color color)
		{
			Spike spike = _spikes.GetObject();
			spike.x = sourceX;
			spike.y = sourceY;
			spike.startPos.x = sourceX;
			spike.startPos.y = sourceY;
			spike.endPos.x = destX;
			spike.endPos.y = destY;
			spike.dir.x = destX - sourceX;
			spike.dir.y = destY - sourceY;
			spike.dir.Normalize();
			spike.size = size;
			spike.rotation = RXUtils.GetAngle(spike.dir);
			spike.alpha = 0;
			spike.scaleX = 0;
			spike.delay = NMRandom.Range(0f, 0.1f);
			spike.progress = 0;
			spike.color = color;

			AddChild(spike);
		}
		
		public void Update(float time)
		{
			var count = _spikes.objects.Count;
			
			// Allow for removal of objects
			for (var i = count - 1; i >= 0; i--)
			{
				var spike = _spikes.objects[i];

				if (spike.delay > 0)
				{
					spike.delay -= time;
				}
                else
                {
					if (spike.progress <= 1)
					{
						// At 2 per second the move takes about half a second after the 0–0.1 s
						// delay, while scaleX shrinks from size toward 0.
						spike.progress += time * 2;

						float moveProgress = NMMath.Sig_curve(spike.progress);
						
						spike.x = NMMath.Lerp(spike.startPos.x, spike.endPos.x, moveProgress);
						spike.y = NMMath.Lerp(spike.startPos.y, spike.endPos.y, moveProgress);

						spike.alpha = NMMath.C_curve(spike.progress);

						spike.scaleX = (1 - spike.progress) * spike.size;
					}
					else
					{
						spike.RemoveFromContainer();
						_spikes.PutObject(spike);
					}
				}
			}
		}
	}
}
