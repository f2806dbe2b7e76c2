/*
 * Draws a rectangular frame from eight sprites: four corners, two horizontal edges and two
 * vertical edges, centered on the container origin. The constructor and SetDimensions apply the
 * same layout, so a change to one needs the same change in the other. While the border is on stage
 * and animating, Update plays a short scale pulse after Bump and blends the color toward a
 * flashing red while SetWarning is on.
 */
namespace JalneRen {
	using UnityEngine;
	using Ease = JalneRen.EaseMethods;

	public class Border : FContainer {
		FSprite _borderTL;
		FSprite _borderTR;
		FSprite _borderTop;
		FSprite _borderBL;
		FSprite _borderBR;
		FSprite _borderBottom;
		FSprite _borderLeft;
		FSprite _borderRight;
		
		float _width;
		float _height;

		public bool animate = true;

		bool _bumping;
		float _bumpProgress;

		float _warningVisibleProgress;
		float _warningVisibleProgressDest;
		float _warningProgress;

		public Border (float borderWidth, float borderHeight) {
			_width = borderWidth;
			_height = borderHeight;

			float halfWidth = borderWidth * 0.5f;
			float halfHeight = borderHeight * 0.5f;

			_borderTL = new FSprite("Border_TL");
			// Anchoring at the left edge puts the corner's outer side exactly at -halfWidth; the
			// right corners use anchor 1 for the same reason.
			_borderTL.anchorX = 0;
			_borderTL.x = -halfWidth;
			_borderTL.y = halfHeight;
			AddChild(_borderTL);

			_borderTR = new FSprite("Border_TR");
			_borderTR.anchorX = 1;
			_borderTR.x = halfWidth;
			_borderTR.y = halfHeight;
			AddChild(_borderTR);

			_borderTop = new FSprite("Border_H");
			_borderTop.y = halfHeight;
			_borderTop.width = borderWidth - _borderTL.width - _borderTR.width;
			AddChild(_borderTop);

			// Half the height difference between corner and edge sprites; moving the top corners
			// down by it lines their top up with the edge's top. For example, corner height 20 and
			// edge height 8 give diff 6.
			float diff = (_borderTL.height - _borderTop.height) * 0.5f;
			_borderTL.y -= diff;
			_borderTR.y -= diff;

			_borderBL = new FSprite("Border_BL");
			_borderBL.anchorX = 0;
			_borderBL.x = -halfWidth;
			_borderBL.y = -halfHeight;
			AddChild(_borderBL);

			_borderBR = new FSprite("Border_BR");
			_borderBR.anchorX = 1;
			_borderBR.x = halfWidth;
			_borderBR.y = -halfHeight;
			AddChild(_borderBR);

			_borderBottom = new FSprite("Border_H");
			_borderBottom.y = -halfHeight;
			_borderBottom.width = _borderTop.width;
			AddChild(_borderBottom);

			_borderBL.y += diff;
			_borderBR.y += diff;

			_borderLeft = new FSprite("Border_V");
			// Vertical edges sit diff/2 + 1 in from the outer side, and their height spans the gap
			// between corners plus 2×diff + 2, so they overlap the corners slightly.
			_borderLeft.x = -halfWidth + (diff * 0.5f) + 1.0f;
			_borderLeft.height = borderHeight - _borderTL.height - _borderBL.height + diff * 2 + 2;
			AddChild(_borderLeft);

			_borderRight = new FSprite("Border_V");
			_borderRight.x = halfWidth - (diff * 0.5f) - 1.0f;
			_borderRight.height = _borderLeft.height;
			AddChild(_borderRight);
		}

		public float width {
			get {
				return _width;
			}
		}

		public float height {
			get {
				return _height;
			}
		}

		public float borderThickness {
			get {
				return _borderLeft.width;
			}
		}

		// Change color of border
		public void SetColor (Color c) {
			_borderTL.color = c;
			_borderTR.color = c;
			_borderTop.color = c;

			_borderBL.color = c;
			_borderBR.color = c;
			_borderBottom.color = c;

			_borderLeft.color = c;
			_borderRight.color = c;
		}

		// Resize border 
		public void SetDimensions (float newWidth, float newHeight) {
			float halfWidth = newWidth * 0.5f;
			float halfHeight = newHeight * 0.5f;
			
			_borderTL.anchorX = 0;
			_borderTL.x = -halfWidth;
			_borderTL.y = halfHeight;

			_borderTR.anchorX = 1;
			_borderTR.x = halfWidth;
			_borderTR.y = halfHeight;
			
			_borderTop.y = halfHeight;
			_borderTop.width = newWidth - _borderTL.width - _borderTR.width;
			
			float diff = (_borderTL.height - _borderTop.height) * 0.5f;
			_borderTL.y -= diff;
			_borderTR.y -= diff;
			
			_borderBL.anchorX = 0;
			_borderBL.x = -halfWidth;
			_borderBL.y = -halfHeight;
			
			_borderBR.anchorX = 1;
			_borderBR.x = halfWidth;
			_borderBR.y = -halfHeight;

			_borderBottom.y = -halfHeight;
			_borderBottom.width = _borderTop.width;
			
			_borderBL.y += diff;
			_borderBR.y += diff;
			
			_borderLeft.x = -halfWidth + (diff * 0.5f) + 1.0f;
			_borderLeft.height = newHeight - _borderTL.height - _borderBL.height + diff * 2 + 2;

			_borderRight.x = halfWidth - (diff * 0.5f) - 1.0f;
			_borderRight.height = _borderLeft.height;
		}

		/// <summary>
		/// animate is read on both add and remove, so it should stay unchanged while the border is
		/// on stage to keep the update listener paired.
		/// </summary>
		public override void HandleAddedToStage () {
			base.HandleAddedToStage ();
			if (animate) ListenForUpdate(Update);
		}

		public override void HandleRemovedFromStage() {
			if (animate) RemoveListenForUpdate();
			base.HandleRemovedFromStage();
		}

		public void Bump () {
			// Calls made while a bump is running are ignored rather than restarting it.
			if (!_bumping) {
				_bumping = true;
				_bumpProgress = 0;
			}
		}

		public void SetWarning (bool warningOn) {
			_warningVisibleProgressDest = warningOn ? 1 : 0;
		}

		public void Update () {
			// Bump animation
			if (_bumping) {
				_bumpProgress += Core.time * 5;
				// Progress grows 5 per second, so a bump lasts 0.2 s; scale peaks at 1.025 at
				// progress 0.5 and is reset to exactly 1 at the end.
				scale = 1 + (Mathf.Sin(_bumpProgress * Mathf.PI) * 0.025f);

				if (_bumpProgress >= 1) {
					scale = 1;
					_bumping = false;
					_bumpProgress = 0;
				}
			}

			// Warning animation
			float prevWarningVisibleProgress = _warningVisibleProgress;

			// Fade in/out into/from warning state
			if (_warningVisibleProgress != _warningVisibleProgressDest) {
				_warningVisibleProgress = NMMath.Merge(_warningVisibleProgress, _warningVisibleProgressDest, 10 * Core.time);
			}

			// Back to normal state
			if (prevWarningVisibleProgress > 0 && _warningVisibleProgress <= 0) {
				SetColor(ThemeManager.instance.textColor);
			}

			// Animate the panic state
			if (_warningVisibleProgress > 0) {
				_warningProgress += Core.time * 2;

				Color warningColor = Color.white;

				// The sine weight ranges from -0.5 to 0.5 with a 0.5 s period; Color.Lerp clamps
				// negative weights to 0, so the color pulses toward red on only half of each
				// cycle.
				warningColor = Color.Lerp(ThemeManager.instance.textColor, Color.red, Mathf.Sin(_warningProgress * Mathf.PI * 2) * 0.5f); 

				// The pulse is blended in by the fade progress, so the warning eases in and out.
				SetColor(Color.Lerp(ThemeManager.instance.textColor, warningColor, _warningVisibleProgress));
			}
		}
	}
}
