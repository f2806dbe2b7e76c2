/*
 * A Circle-based blast ring. Reset clears it and sets thickness and a speed of 2, and because it
 * zeroes radiusEnd the caller must set radiusEnd afterward. Each Update step raises progress by
 * time × speed, eases radius from 10 toward radiusEnd, drives alpha with C_curve and spins the
 * ring at rotationSpeed. It flags obsolete once progress passes 1, about half a second at speed 2.
 */
using UnityEngine;

namespace JalneRen
{
	public class SquareBlast : Circle
	{
		public float progress;

		public bool obsolete;

		public float radiusEnd;

		private float _baseAlphaFlash = 1f;
		
		public float speed;
		
		public float rotationSpeed;
		
		public SquareBlast() : base("Blank", 0, 4, 4) {}
		
		public void Reset(float blastThickness = 3)
		{
			obsolete = false;
			progress = 0;
			radius = 0;
			radiusEnd = 0;
			thickness = blastThickness;
			speed = 2;
			
		}

		public void Update(float time)
		{
			progress += time * speed;

			alpha = NMMath.C_curve(progress);

			radius = NMMath.Lerp_ease(10, radiusEnd, progress, EaseMethods.easeMethodOutCubic);

			rotation += time * rotationSpeed;
			
			if (progress > 1f) obsolete = true;
		}
	}
}
