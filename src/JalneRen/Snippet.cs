/*
 * A plain data holder with no methods. It stores one confetti quad's position and motion, its
 * timing, scale, rotation and colour state, its atlas element half size and UV corners, and its
 * corner offsets before and after rotation.
 */
using UnityEngine;

namespace JalneRen
{
	// One piece of confetti: Confetti fills these values and draws from them.
	public class Snippet
	{
		public float x;
		public float y;
		public float baseX;
		public float gameY;
		public Vector2 velocity;
		public float waggle;
		public float delay;
		public float timeRemaining;

		public float scaleOffset;
		public float scaleX;
		public float scaleY;
		public float rotation;
		public float rotationDeltaPerSecond;
		public bool doesNeedRotationUpdates;

		public Color color;
		public Color colorStart;
		public float colorProgress;
		public float alpha;

		public float elementHalfWidth;
		public float elementHalfHeight;
		public Vector2 uvTopLeft;
		public Vector2 uvTopRight;
		public Vector2 uvBottomRight;
		public Vector2 uvBottomLeft;

		// Corners around the centre before and after rotation
		public Vector2 initialTopLeft;
		public Vector2 initialTopRight;
		public Vector2 initialBottomRight;
		public Vector2 initialBottomLeft;
		/// <summary>
		/// The rotated corners are kept as separate x and y floats, while the unrotated corners are
		/// Vector2 values.
		/// </summary>
		public float resultTopLeftX;
		public float resultTopLeftY;
		public float resultTopRightX;
		public float resultTopRightY;
		public float resultBottomRightX;
		public float resultBottomRightY;
		public float resultBottomLeftX;
		public float resultBottomLeftY;
	}
}
