/*
 * Expanding ring effect. After an optional delay, Update advances progress by speed per second,
 * fading alpha and easing the radius from 10 toward radiusEnd. Once progress passes 1 the ring is
 * flagged obsolete, so speed 2 finishes in about half a second.
 */
namespace JalneRen {
	using UnityEngine;

	public class Blast : Circle {
		public float progress;
		public bool obsolete;
		public float radiusEnd;
		public float speed;
		public float delay;

		float _baseAlphaFlash = 1;

		public Blast () : base ("Blank", 0, 3, 50) {
		}

		public void Reset (float blastThickness = 3) {
			obsolete = false;
			progress = 0;
			radius = 0;
			radiusEnd = 0;

			thickness = blastThickness;

			speed = 2;
			delay = 0;
		}


		public void Update (float time) {
			if (delay > 0) {
				delay -= time * speed;
			} else {
				progress += time * speed;
			}

			alpha = NMMath.C_curve(progress);
			radius = NMMath.Lerp_ease (10, radiusEnd, progress, EaseMethods.easeMethodOutCubic);

			if (progress > 1) {
				obsolete = true;
			}
		}
	}
}
