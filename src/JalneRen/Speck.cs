/*
 * Plain data record for one particle: position, power, colour, lifetimes, and a horizontal shift
 * between two x values.
 */
using UnityEngine;

namespace JalneRen
{
	public class Speck
	{
		public float x;
		
		public float y;

		public int power;

		public Color color;

		public float timeRemaining;
		
		public float lifeTime;

		public bool shifting;
		
		public float shiftProgress;
		
		public float shiftStartX;
		
		public float shiftEndX;
	}
}
