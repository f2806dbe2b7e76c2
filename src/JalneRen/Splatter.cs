/*
 * A splat sprite that grows in, drifts by lowering y each frame, and later fades. Reset sets the
 * sizes, alpha 0.7 and a random speed. It also starts lifeTime between -0.25 and 0, so the fades
 * are staggered. The Update registered while on stage scales the sprite from half of startSize up
 * to endSize over half a second. Once lifeTime passes 3 s it drops alpha by 1 per second and sets
 * obsolete at zero for the owner to clear.
 */
using UnityEngine;

namespace JalneRen
{
	public class Splatter : FSprite
	{
		public float startSize;

		public float endSize;

		private float _progress;

		private float lifeTime;

		private float speed;

		public bool obsolete;

		private int _type;

		public int type
		{
			get { return _type; }
			set 
			{ 
				_type = value; 
				// Swaps the texture to the element named Splatter followed by the number, so that
				// element must exist.
				this.SetElementByName("Splatter" + type);
			}
		}
		
		public Splatter(string elementName) : base(elementName) {}

		public void Reset()
		{
			alpha = 0.7f;
			_progress = 0;
			startSize = 2f;
			endSize = 2.2f;
			obsolete = false;
			lifeTime = NMRandom.Range(-0.25f, 0);
			speed = NMRandom.Range(2.5f, 10f);
		}

		/// <summary>
		/// lifeTime is left unchanged, so a finished splat still waits until lifeTime passes 3 s
		/// before fading.
		/// </summary>
		public void Finish()
		{
			_progress = 1f;
			scale = endSize;
		}

		public override void HandleAddedToStage()
		{
			base.HandleAddedToStage();
			ListenForUpdate(Update);
		}
		
		public override void HandleRemovedFromStage()
		{
			RemoveListenForUpdate();
			base.HandleRemovedFromStage();
		}

		public void Update()
		{
			lifeTime += Core.time;
			y -= speed * Core.time;

			_progress += Core.time * 2f;
			_progress = Mathf.Clamp01(_progress);
		
			if (_progress < 0.1f)
			{
				scale = NMMath.Lerp(startSize*0.5f, startSize, _progress * 10);
			}
			else if (_progress < 1)
			{
				scale = NMMath.Lerp(startSize, endSize, _progress);
			}
			else if (lifeTime > 3f)
			{
				alpha -= 1f * Core.time;
			}

			if (alpha <= 0) obsolete = true;
		}
	}
}
