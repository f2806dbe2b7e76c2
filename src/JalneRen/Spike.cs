/*
 * A pooled sprite carrying its own path, direction, size, start delay and progress for Spikes to
 * animate.
 */
using UnityEngine;

namespace JalneRen
{
	public class Spike : FSprite
	{
		public Vector2 startPos;
		public Vector2 endPos;
		public Vector2 dir;
		public float size;
		public float delay;
		public float progress;
		
		public Spike(string elementName) : base(elementName){}
	}
}
