/*
 * Represents a numbered bouncing ball as a display container: the constructor builds its sprites
 * and labels once, and Reset re-skins, sizes, scores and places it so the same object can be
 * reused. Each Update refreshes the labels when they are marked dirty, then advances the current
 * state. In Appearing the ball slides in from beyond a side edge; in Normal it falls under
 * gravity, bounces off the floor and reflects off the walls. Update then orbits the label, applies
 * the hit bump and copies the logical _xPos/_yPos to the displayed x/y. Hit lowers the value and
 * starts the bump, while the ground shadow sprite lives in another layer and follows the ball's
 * stage membership.
 */
using System;
using UnityEngine;

namespace JalneRen
{
	public class Ball : FContainer
	{
		protected FSprite _ball;
		private FSprite _highlight;
		private FSprite _spikes;
		protected FLabel _labelShadow;
		protected FLabel _label;
		public static uint[] discColors = {0x674db2, 0xf08e23, 0xffe100, 0x96cc3a, 0xde2230, 0x0098d4, 0xd73890};

		/// <summary>
		/// Vertical offset of the label shadow, multiplied by the ball's scaleY in PositionLabel.
		/// </summary>
		private static float SHADOW_OFFSET_Y = -3;
		private Color _ballTextColor;
		private float _ballTextOffsetY;

		/// <summary>
		/// Child order sets draw order, from the ball at the back through the shadow label, the
		/// label and the highlight to the spikes on top; _ballShadow is kept out of this container
		/// and attached only in HandleAddedToStage.
		/// </summary>
		public Ball()
		{
			_ball = new FSprite("Themes/Ball");
			AddChild(_ball);
			
			FTextParams ftp = new FTextParams();
			ftp.kerningOffset = -10;
				
			_labelShadow = new FLabel("Font_Huge", " ", ftp);
			_labelShadow.color = ThemeManager.instance.shadowColor;
			AddChild(_labelShadow);
				
			_label = new FLabel("Font_Huge", " ", ftp);
			AddChild(_label);

			_highlight = new FSprite("Themes/Shine");
			_highlight.color = Color.white;
			_highlight.alpha = 0.2f;
			AddChild(_highlight);
			
			if (doSpikes)
			{
				_spikes = new FSprite("Themes/Spikes");
				AddChild(_spikes);
			}

			_ballShadow = new FSprite("Blank");
			_ballShadow.height = 2;
			_ballShadow.color = ThemeManager.instance.shadowColor;
		}
		
		public Color color
		{
			get { return _ball.color; }
		}
		
		public float radius
		{ 
			get { return _ball.width * .5f; }
		}
		
		public float width
		{ 
			get { return _ball.width; }
		}
		
		public float height
		{ 
			get { return _ball.height; }
		}
		
		public float value
		{ 
			get { return _value; }
		}
		
		public float originalValue
		{ 
			get { return _originalValue; }
		}
		
		public int size
		{ 
			get { return _size; }
		}

		public float unscaledPosY
		{
			get { return _yPos; }
		}

		/// <summary>
		/// Field initializers run before the constructor body, so this flag reflects
		/// Core.spikesEnabled at construction, and the spikes sprite can only be created then.
		/// </summary>
		public bool doSpikes = Core.spikesEnabled;
		private int _size;
		private long _value;
		private long _originalValue;
		
		private float _baseY;
		private float _velocityX;
		private float _velocityY;
		protected float _rotationSpeed;
		
		public BallStates ballState;
		
		private float _progress;
		private bool _blinking;
		private float _blinkProgress;
		
		protected bool _labelsAreDirty = false;
		protected float _ballRotation;
		private float _bumpSize;
		private bool _bumping;
		protected float _bumpProgress;
		private FSprite _ballShadow;

		protected float _xPos;
		protected float _yPos;

		/// <summary>
		/// Movement multiplier between 0.025 and 1 that eases down while Core.frozen is set and
		/// back up afterwards.
		/// </summary>
		private float _frozenSpeed;

		/// <summary>
		/// Values of zero or below become 1, and _originalValue keeps the starting value while
		/// _value drops with hits.
		/// </summary>
		public virtual void Reset(int size, long value)
		{
			ThemeInfo themeInfo = ThemeData.instance.GetActiveThemeInfo();
			
			_ball.SetElementByName(themeInfo.ballElement);
			if (themeInfo.ballHighlightElement != string.Empty)
			{
				_highlight.isVisible = true;
				_highlight.SetElementByName(themeInfo.ballHighlightElement);
			}
			else
			{
				_highlight.isVisible = false;
			}

			_ballTextOffsetY = themeInfo.ballTextOffsetY;
			
			if (value <= 0)
			{
				value = 1;
			}
			
			_size = size;
			
			_value = value;
			_originalValue = value;
			
			_baseY = Core.baseY;

			scale = 1.0f;
			_frozenSpeed = 1;

			// Size 1 fills one cell, and larger sizes use 0.75 cells per unit, so size 4 gives a
			// ball three cells wide.
			if (size == 1)
            {
                _ball.width = size * Core.cellWidth;
                _ball.height = size * Core.cellHeight;
            }
            else
            {
                _ball.width = ((size * 0.75f) * Core.cellWidth);
                _ball.height = ((size * 0.75f) * Core.cellHeight);
            }
			
			_highlight.width = _ball.width * 0.35f;
			_highlight.height = _ball.height * 0.35f;
			// The shine sits in the upper left: for ball width 100 the highlight is 35 wide and
			// centred at x = -35 + 17.5 = -17.5.
			_highlight.x = -_ball.width * 0.35f + _highlight.width * 0.5f;
			_highlight.y = _ball.height * 0.35f - _highlight.height * 0.5f;

			if (_spikes != null)
			{
				_spikes.scale = _ball.scale * 1.1f;
			}
			
			_labelShadow.scale = 1.0f;
			_label.scale = 1.0f;

			Color shadowColor = ThemeManager.instance.shadowColor;
			shadowColor.a = ThemeManager.instance.ballTextColor.a * 0.18f;
			_labelShadow.color = shadowColor;
			
			UpdateLabels();
			_labelsAreDirty = true; // it needs an extra update
			
			float yScale = 1;
			float xScale = 1;

			// Both label scales were just reset to 1, so the text is shrunk until it covers at
			// most 60% of the ball each way; for ball height 100 and text height 80, yScale is
			// 60/80 = 0.75, and the smaller factor wins.
			if (_label.textRect.height * _label.scale > _ball.height * 0.6f)
			{
				yScale = (_ball.height * 0.6f) / _label.textRect.height;
			}

			if (_label.textRect.width * _label.scale > _ball.width * 0.6f)
			{
				xScale = (_ball.width * 0.6f) / _label.textRect.width;
			}

			_label.scale = Mathf.Min(yScale, xScale);
			_labelShadow.scale = _label.scale;
			
			// The spawn point is just past a random side edge, fully off the play area and at
			// least playAreaHalfHeight above the floor line.
			_xPos = (Core.gameHalfWidth + _ball.width * 0.5f) * NMRandom.PlusMin();
			_yPos = _baseY + Core.playAreaHalfHeight + NMRandom.Range(0, Core.playAreaHalfHeight - Core.cellHeight * 2f);
			
			SyncPos();
			
			// Reads the displayed x set by SyncPos, so the ball heads toward the centre.
			_velocityX = 50 * ( (x < 0) ? 1 : -1);
			_velocityY = 0;
			
			_rotationSpeed = NMRandom.Range(25, 75) * NMRandom.PlusMin();
			
			ballState = BallStates.Appearing;
			
			_progress = 0;
			_blinking = false;
			_blinkProgress = 0;
			
			_label.color = ThemeManager.instance.ballTextColor;
			_ballShadow.color = ThemeManager.instance.shadowColor;
			_ballShadow.width = _ball.width;
			
			_bumping = false;
			_bumpProgress = 0;
			// Bumps grow by a fixed amount in pixels rather than a fixed ratio; width 100 gives
			// 0.02 and a peak scale of 1.03.
			_bumpSize = 2.0f / width;

			_label.isVisible = !Core.hideBallNumbers;
			_labelShadow.isVisible = !Core.hideBallNumbers;

		}

		/// <summary>
		/// The shadow is parented to the foreground background layer so it draws behind all balls
		/// and stays on the floor line.
		/// </summary>
		public override void HandleAddedToStage()
		{
			base.HandleAddedToStage();

			Core.foregroundLayerBackground.AddChild(_ballShadow);
		}

		public override void HandleRemovedFromStage()
		{
			base.HandleRemovedFromStage();

			_ballShadow.RemoveFromContainer();
		}

		/// <summary>
		/// Unlike Split, this leaves the display where it is until the next SyncPos; upward speed
		/// is 100 plus 10% of the height above the floor, so 200 above gives 120.
		/// </summary>
		public void MoveToLocation(float xPos, float yPos, bool left)
		{
			_xPos = xPos;
			_yPos = yPos;
			_velocityX = 50 * (!left ? 1 : -1);
			_velocityY = 100 + ((yPos - Core.baseY) * 0.1f);
			
			ballState = BallStates.Normal;
		}
		
		public void Split(float xPos, float yPos, bool left)
		{
			_xPos = xPos;
			_yPos = yPos;
			
			SyncPos();
			
			_velocityX = 50 * (!left ? 1 : -1);
			_velocityY = 100 + ((yPos - Core.baseY) * 0.1f);
			
			ballState = BallStates.Normal;
		}

		/// <summary>
		/// Comparisons are strict, so 1000 prints as "1000" while 1500 prints "1.5k"; dividing as
		/// decimal keeps large long values exact.
		/// </summary>
		private string ToSimpleK(long val)
		{
			if (val > 1000000000000000000)		// Q
				return ((decimal)val / 1000000000000000000).ToString("0.0") + "Q";
			if (val > 1000000000000000)			// q
				return ((decimal)val / 1000000000000000).ToString("0.0") + "q";
			if (val > 1000000000000)			// t
				return ((decimal)val / 1000000000000).ToString("0.0") + "t";
			if (val > 1000000000)				// b
				return ((decimal)val / 1000000000).ToString("0.0") + "b";
			if (val > 1000000)					// m
				return ((decimal)val / 1000000).ToString("0.0") + "m";
			if (val > 1000)						// k
				return ((decimal)val / 1000).ToString("0.0") + "k";

			return val.ToString();
		}

		/// <summary>
		/// The value's ratio to Core.ballRedValue, clamped to 0..1, picks one of four quarter bands
		/// that blend from ballColor5 to ballColor1; ratio 0.6 lands at (0.6 - 0.5) * 4 = 0.4 of
		/// the way from ballColor3 to ballColor2.
		/// </summary>
		public virtual Color CalcBallColor(float value)
		{
			float progress = Mathf.Clamp01(value / Core.ballRedValue);
			
			if (progress >= 1)
			{
				return ThemeManager.instance.ballColor1;
			}
			else if (progress >= 0.75f)
			{
				progress = (progress - 0.75f) * 4;
				return Color.Lerp(ThemeManager.instance.ballColor2, ThemeManager.instance.ballColor1, progress);
			}
			else if (progress >= 0.5f)
			{
				progress = (progress - 0.5f) * 4;
				return Color.Lerp(ThemeManager.instance.ballColor3, ThemeManager.instance.ballColor2, progress);
			}
			else if (progress >= 0.25f)
			{
				progress = (progress - 0.25f) * 4;
				return Color.Lerp(ThemeManager.instance.ballColor4, ThemeManager.instance.ballColor3, progress);
			}
			else
			{
				progress *= 4;
				return Color.Lerp(ThemeManager.instance.ballColor5, ThemeManager.instance.ballColor4, progress);
			}
		}
		
		/// <summary>
		/// Spikes are tinted to the ball colour halfway to black, and the text takes 85% of the
		/// theme text colour; clearing the dirty flag lets Update skip this work until the next
		/// Hit.
		/// </summary>
		public virtual void UpdateLabels()
		{
			_labelShadow.text = ToSimpleK(_value);
			_label.text = _labelShadow.text;

			_ball.color = CalcBallColor(_value);

			if (doSpikes && _spikes != null)
            {
				_spikes.color = Color.Lerp(_ball.color, Color.black, 0.5f);
			}
			
			_ballTextColor = Color.Lerp(_ball.color, ThemeManager.instance.ballTextColor, 0.85f);
			_label.color = _ballTextColor;
			
			_labelsAreDirty = false;
		}
		
		// Update
		
		protected virtual void UpdateAppearing()
		{
			// Moves only horizontally without gravity, and tests the displayed x, which lags _xPos
			// by one SyncPos, to switch to Normal once the whole ball is inside the walls.
			_xPos += _velocityX * Core.ballAppearSpeed * Core.time;
			
			if (_velocityX > 0 && x - width * .5f > -Core.playAreaHalfWidth)
			{
				ballState = BallStates.Normal;
			}
			if (_velocityX < 0 && x + width * .5f < Core.playAreaHalfWidth)
			{
				ballState = BallStates.Normal;
			}
		}
		
		protected virtual void UpdateNormal()
		{
			float speed = Core.time * 0.6f;
			
			// Freezing slows only balls whose centre is more than 45 above the floor line, and
			// thawing eases back at a fifth of the freezing rate.
			if (Core.frozen && _frozenSpeed > 0 && _yPos > _baseY + 45)
            {
				_frozenSpeed = NMMath.Merge(_frozenSpeed, 0.025f, 5.0f * Core.time);
			}
            else if(!Core.frozen && _frozenSpeed < 1)
            {
				_frozenSpeed = NMMath.Merge(_frozenSpeed, 1, 1 * Core.time);
			}

			_xPos += _velocityX * speed * _frozenSpeed;
			_yPos += _velocityY * speed * _frozenSpeed;
			
			_velocityY += Core.gravity * speed * _frozenSpeed;
			
			// The floor resets the upward speed to a size-based value rather than reflecting it,
			// so bounce height depends on size, with size 3 getting 18 + 2 * 2.3 = 22.6 cell
			// heights; smaller balls thud at a higher pitch.
			if (_yPos - height * 0.5f < _baseY)
			{
				_yPos = _baseY + height * 0.5f;
				_velocityY = (Core.cellHeight * 18) + ((_size - 1) * Core.cellHeight * 2.3f);
				SoundPlayer.instance.PlaySound("Thud", NMMath.Lerp(1.35f, 1.0f, _size / 4.0f) + NMRandom.Range(0, 0.1f), NMMath.Lerp(0.85f, 1.0f, _size / 4.0f));
				BallBlastGame.instance.BallHitFloor(this);
			}
			
			// Walls flip the velocity only while it points outward, so a ball still overlapping a
			// wall is not flipped back and forth.
			if (_xPos + width * 0.5f > Core.playAreaHalfWidth && _velocityX > 0)
			{
				_velocityX *= -1;
			}
			
			if (_xPos - width * 0.5f < -Core.playAreaHalfWidth && _velocityX < 0)
			{
				_velocityX *= -1;
			}
			
			_ballRotation += Core.time * _rotationSpeed * _frozenSpeed;
			
			// Themes with a highlight keep the ball sprite upright so the shine stays in place,
			// while the labels and spikes still spin.
			_ball.rotation = _highlight.isVisible ? 0 : _ballRotation;
			
			if (_spikes != null)
			{
				_spikes.rotation = _ballRotation;
			}
			
			_labelShadow.rotation = _ballRotation;
			_label.rotation = _ballRotation;
		}
		
		/// <summary>
		/// The value floors at 0 and the return is the damage actually dealt, so value 3 hit with
		/// power 5 returns 3; the y nudge lasts only until the next SyncPos.
		/// </summary>
		public virtual int Hit(int bulletPower)
		{
			long oldValue = _value;
			
			if (_value >= bulletPower)
			{
				_value -= bulletPower;
			}
			else
			{
				_value = 0;
			}
		
			y += .5f;
			
			_labelsAreDirty = true;

			if (!_bumping)
			{
				_bumping = true;
				_bumpProgress = 0;
			}

			return (int)(oldValue - _value);
		}
		
		public void Blink()
		{
			_blinking = true;
			_blinkProgress = 0;
		}
		
		protected void SyncPos()
		{
			x = _xPos;
			// Only the height of the ball's bottom above the floor is multiplied by
			// Core.verticalScale, so a resting ball still touches the floor.
			y = Core.baseY + height * 0.5f + ((_yPos - height * 0.5f - Core.baseY) * Core.verticalScale);
			
			_ballShadow.x = x;
			_ballShadow.y = Core.baseY + 1.4f;
			// The shadow fades linearly to transparent as the ball rises 60 units above it.
			_ballShadow.alpha = NMMath.Lerp(1, 0, Mathf.Clamp01(Mathf.Abs(y - _ballShadow.y) / 60f));
		}
		
		protected virtual void Bump()
		{
			if (_bumping)
			{
				// A bump runs for a tenth of a time unit, rising and falling along half a sine
				// wave.
				_bumpProgress += Core.time * 10f;
				scale = 1f + _bumpSize * 0.5f + Mathf.Sin(_bumpProgress * Mathf.PI) * _bumpSize;
				
				if (_bumpProgress >= 1)
				{
					scale = 1;
					_bumping = false;
					_bumpProgress = 0;
				}
			}
		}
		
		/// <summary>
		/// The label orbits the centre at _ballTextOffsetY along with the rotation, and at rotation
		/// 0 the angle is 90 degrees, which places it straight above the centre.
		/// </summary>
		protected void PositionLabel()
		{
			float radius = _ballTextOffsetY * _ball.scaleY;
			float ang = NMMath.DegreesToRadians(-_ballRotation + 90);
			
			_label.x = Mathf.Cos(ang) * radius;
			_label.y = Mathf.Sin(ang) * radius;
				
			_labelShadow.x = _label.x;
			_labelShadow.y = _label.y + SHADOW_OFFSET_Y * _ball.scaleY;
		}
		
		/// <summary>
		/// Movement runs before the label positioning and bump, and SyncPos runs last so the
		/// display reflects this frame's position and scale.
		/// </summary>
		public virtual void Update()
		{
			if (_labelsAreDirty)
			{ 
				UpdateLabels();
			}
			
			switch (ballState)
			{
				case BallStates.Appearing:
					UpdateAppearing();
					break;
					
				case BallStates.Normal:
					UpdateNormal();
					break;
			}

			PositionLabel();
			Bump();
			SyncPos();
		}
		
		/// <summary>
		/// Update does not call this method, so it must be called each frame while blinking; it
		/// lasts two time units and alternates red and the normal text colour every tenth of
		/// progress.
		/// </summary>
		public void UpdateBlink()
		{
			if (_blinking)
			{
				_blinkProgress += Core.time * 0.5f;
				_label.color = ((int)(_blinkProgress * 10) % 2 != 0) ? _ballTextColor : Color.red;
				if (_blinkProgress >= 1)
				{
					_label.color = _ballTextColor;
					_blinking = false;
				}
			}
		}

	}
}
