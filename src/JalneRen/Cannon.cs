/*
 * The player's cannon, drawn as a stack of sprites: a back layer holding the shield, then the
 * muzzle flash, shadow, cannon body and two wheels, then a front layer. Reset loads a CannonInfo's
 * sprite names and offsets, clears the state of the last run and attaches a per-cannon
 * CannonEffect. Update follows the touch, clamps the cannon to the play area, turns the wheels in
 * step with x, and plays the recoil and the invincibility flicker. UpdateBlink and UpdateEffects
 * run the damage blink, the muzzle fade and the current effect, so callers must run all three each
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalneRen
{
	public class Cannon : FContainer
	{
		/// <summary>
		/// Holds one effect per cannonId, so going back to a cannon reuses its effect and does not
		/// create or Init it again.
		/// </summary>
		private Dictionary<string, CannonEffect> _cannonEffects = new Dictionary<string, CannonEffect>();

		/// <summary>
		/// Added as the first child, so the shield and any effect sprites placed in it draw behind
		/// the cannon sprites.
		/// </summary>
		private FContainer _backLayer;
		private Shield _shield;

		private FSprite _muzzle;
		private FSprite _shadow;

		private FSprite _cannon;
		private FSprite _wheelLeft;
		private FSprite _wheelRight;

		/// <summary>
		/// Added as the last child, so effect sprites placed here draw over the cannon and wheels.
		/// </summary>
		private FContainer _frontLayer;
		private FSprite _block;
		private FSprite _turret;

		private float _speedX;
		/// <summary>
		/// Rest heights that the recoil offsets from; Reset takes them again after it moves the
		/// cannon sprite.
		/// </summary>
		private float _turretBaseY, _cannonBaseY;

		private bool _turretBouncing;
		private float _turretBounceProgress;

		private bool _blinking;
		private float _blinkProgress;

		/// <summary>
		/// Pi times half the wheel width; Update multiplies it by x to get the wheel angle in
		/// degrees, so a 10-wide wheel turns about 15.7 degrees per unit moved.
		/// </summary>
		private float _wheelLength;
		/// <summary>
		/// Seconds of invincibility left; any value above zero counts as invincible and drives the
		/// alpha flicker in Update.
		/// </summary>
		private float _invincibleTime;
		private bool _rotateWheels;

		/// <summary>
		/// Phase of the tutorial sway, advanced at twice the frame time.
		/// </summary>
		private float _tutorialTime;
		private bool _preview;

		private CannonEffect _currentCannonEffect;

		/// <summary>
		/// While set, touches no longer move the cannon, though clamping still runs; Reset clears
		/// it.
		/// </summary>
		public bool	gameOver;

		/// <summary>
		/// The clamping bounds come from _block: 0.75 of a cell wide and 0.55 of a cell high.
		/// </summary>
		public float width
		{
			get { return _block.width; }
		}

		public float height
		{
			get { return _block.height; }
		}

		public bool isInvincible
		{
			get { return _invincibleTime > 0.0f; }
		}

		public Cannon()
		{
			_backLayer = new FContainer();
			this.AddChild(_backLayer);

			_shield = new Shield();
			_shield.y = 5.0f;
			_backLayer.AddChild(_shield);

			_block = new FSprite("Blank");
			_block.width = Core.cellWidth * 0.75f;
			// 0.55 of a cell, so the block and the 0.2-cell turret stacked on it (its centre is
			// half the block plus half the turret above) total 0.75 of a cell.
			_block.height = Core.cellHeight * 0.75f - Core.cellHeight * 0.2f;

			_turret = new FSprite("Blank");
			_turret.width = Core.cellWidth * 0.2f;
			_turret.height = Core.cellHeight * 0.2f;
			_turret.y = _block.height * 0.5f + _turret.height * 0.5f;
			_turretBaseY = _turret.y;

			_muzzle = new FSprite("Muzzle");
			_muzzle.shader = FShader.Additive;
			_muzzle.alpha = 0.0f;
			// The anchor sits below the centre, so the flash reaches upward from the barrel tip,
			// where UpdateEffects places it.
			_muzzle.anchorY = 0.25f;
			this.AddChild(_muzzle);
			
			_shadow = new FSprite("Blank");
			_shadow.color = ThemeManager.instance.shadowColor;
			this.AddChild(_shadow);

			_cannon = new FSprite("Cannons/Space/Cannon");
			_cannon.scale = 0.5f;
			_cannon.y = 3;
			this.AddChild(_cannon);
			_cannonBaseY = _cannon.y;

			_wheelLeft = new FSprite("Cannons/Space/Wheel");
			_wheelLeft.scale = 0.5f;
			_wheelLeft.x = -7.0f;
			_wheelLeft.y = -4.0f;
			this.AddChild(_wheelLeft);

			_wheelRight = new FSprite("Cannons/Space/Wheel");
			_wheelRight.scale = 0.5f;
			_wheelRight.x = 7.0f;
			_wheelRight.y = -4.0f;
			this.AddChild(_wheelRight);

			_frontLayer = new FContainer();
			this.AddChild(_frontLayer);

			_wheelLength = Mathf.PI * _wheelLeft.width * 0.5f;

			// Rests the cannon on Core.baseY with the bottom of the block 2.5 units above it.
			this.y = Core.baseY + _block.height * 0.5f + 2.5f;
			_shadow.width = _cannon.width + 4.0f;
			_shadow.height = 2.0f;
			_shadow.y = -5.5f;
			_rotateWheels = false;

			UpdateColors();

			// Reruns UpdateColors on each theme switch, so the block and turret follow the theme's
			// text colour.
			ThemeManager.instance.ThemeSwitched += UpdateColors;

			_block.MoveToFront();
		}

		void UpdateColors()
		{
			_block.color = ThemeManager.instance.textColor;
			_turret.color = ThemeManager.instance.textColor;
			_cannon.color = UnityEngine.Color.white;
			_wheelLeft.color = UnityEngine.Color.white;
			_wheelRight.color = UnityEngine.Color.white;
		}

		/// <summary>
		/// Prepares the cannon for a new run or a preview. It also undoes SetToPreviewMode: the
		/// shader goes back to Basic and UpdateColors makes the body white again.
		/// </summary>
		public void Reset(CannonInfo cannonInfo)
		{
			_cannon.SetElementByName(cannonInfo.cannonElement);
			_cannon.y = cannonInfo.cannonY;
			
			_wheelLeft.SetElementByName(cannonInfo.wheelElement);
			_wheelLeft.x = cannonInfo.wheelLeftX;
			_wheelLeft.y = cannonInfo.wheelsY;

			_wheelRight.SetElementByName(cannonInfo.wheelElement);
			_wheelRight.x = cannonInfo.wheelRightX;
			_wheelRight.y = cannonInfo.wheelsY;

			_rotateWheels = cannonInfo.rotateWheels;

			_shadow.width = cannonInfo.shadowWidth;

			// The recoil base heights are taken from the new layout, so the bounce is measured
			// from the new rest position.
			_cannonBaseY = _cannon.y;
			_turretBaseY = _turret.y;

			_cannon.shader = FShader.Basic;
			_wheelLeft.shader = FShader.Basic;
			_wheelRight.shader = FShader.Basic;

			this.x = 0.0f;
			_speedX = 0.0f;

			_blinking = false;
			_blinkProgress = 0.0f;
			UpdateColors();

			_invincibleTime = 0.0f;
			this.alpha = 1.0f;
			_wheelLeft.rotation = 0.0f;
			_wheelRight.rotation = 0.0f;

			_preview = false;
			gameOver = false;

            // The old effect is cleaned up even when the same one is about to restart, because
            // Start adds its sprites or emitters again.
            if (_currentCannonEffect != null)
            {
                _currentCannonEffect.CleanUp();
                _currentCannonEffect = null;
            }

            if (_cannonEffects.ContainsKey(cannonInfo.cannonId))
            {
                _currentCannonEffect = _cannonEffects[cannonInfo.cannonId];
            }
            else
            {
                // The effect class is found by name, so cannonId "Tank" creates CannonEffectTank.
                // An id with no matching class gets no effect and is not cached, so the lookup
                // runs again on the next Reset.
                CannonEffect effect = Assembly.GetExecutingAssembly().CreateInstance("JalneRen.CannonEffect" + cannonInfo.cannonId) as CannonEffect;
                if (effect != null)
                {
                    effect.Init(_frontLayer, _backLayer);
                    _cannonEffects[cannonInfo.cannonId] = effect;
                    _currentCannonEffect = effect;
                }
            }

            if (_currentCannonEffect != null)
            {
                _currentCannonEffect.Start();
            }
		}

		public void ActivateShield()
		{
			_shield.Reset();
		}

		public void StopShield()
		{
			_shield.Stop();
		}

		public bool IsShieldActive()
		{
			return _shield.active;
		}

		/// <summary>
		/// Raises the cannon to a fixed preview height and hides the shadow. With darken, the body
		/// and wheels become one flat colour, the button colour moved 25% toward black, and show as
		/// a silhouette.
		/// </summary>
		public void SetToPreviewMode(bool darken)
		{
			_preview = true;
			this.y = -17.0f + _block.height * 0.5f + 2.5f;
			_shadow.width = 0;
			if (darken)
			{
                _cannon.color = Color.Lerp(ThemeManager.instance.buttonColor, Color.black, 0.25f);
                _wheelLeft.color = _cannon.color;
                _wheelRight.color = _cannon.color;
				_cannon.shader = FShader.SolidColored;
				_wheelLeft.shader = FShader.SolidColored;
				_wheelRight.shader = FShader.SolidColored;
			}
		}

		/// <summary>
		/// A recoil starts only when none is running, so rapid fire does not restart it. A new
		/// flash, with a random size from 0.25 to 0.75 and a random mirror, starts only after the
		/// last one has faded to zero.
		/// </summary>
		public void Fire()
		{
            if (!_turretBouncing)
            {
                _turretBouncing = true;
                _turretBounceProgress = 0;
            }

            if (_muzzle.alpha <= 0.0f)
            {
                _muzzle.scale = NMRandom.Range(0.25f, 0.75f);
                _muzzle.scaleX *= NMRandom.PlusMin();
                _muzzle.alpha = 1.0f;
            }
		}

		public void Blink()
		{
			_blinking = true;
			_blinkProgress = 0.0f;
		}

		/// <summary>
		/// Gives five seconds and cancels any damage blink with its colours, so only the alpha
		/// flicker shows.
		/// </summary>
		public void MakeInvincible()
		{
			_invincibleTime = 5.0f;
			_blinking = false;
			_block.color = ThemeManager.instance.textColor;
			_turret.color = _block.color;
			_cannon.color = Color.white;
		}

        /// <summary>
        /// The angle comes straight from x and is not added up frame by frame, so the wheels are
        /// back at 0 when x is 0. The effect gets the value even when the wheel sprites do not
        /// turn.
        /// </summary>
        void UpdateWheels()
        {
            if (_rotateWheels)
            {
                _wheelLeft.rotation = this.x * _wheelLength;
                _wheelRight.rotation = _wheelLeft.rotation;
            }
            if (_currentCannonEffect != null)
            {
                _currentCannonEffect.wheelRotation = this.x * _wheelLength;
            }
        }

        public void UpdateTutorial()
        {
            _tutorialTime += Core.time * 2.0f;
            // Sways between -7 and 7 on a sine, smoothed by SmoothDamp with a 0.1 s smooth time
            // and a top speed of 500.
            this.x = Mathf.SmoothDamp(this.x, Mathf.Sin(_tutorialTime) * 7.0f, ref _speedX, 0.1f, 500.0f, Core.time);

            UpdateWheels();
        }

		public void Update()
		{
            if (Core.touched && !gameOver)
            {
                this.x = Mathf.SmoothDamp(this.x, Core.touchPos.x, ref _speedX, 0.1f, 500.0f, Core.time);
            }

            // Keeps the whole block inside ±playAreaHalfWidth; for example, a half width of 100
            // and a block width of 30 limit x to ±85.
            if (this.x + this.width * 0.5f > Core.playAreaHalfWidth)
            {
                this.x = Core.playAreaHalfWidth - this.width * 0.5f;
            }
            if (this.x - this.width * 0.5f < -Core.playAreaHalfWidth)
            {
                this.x = -Core.playAreaHalfWidth + this.width * 0.5f;
            }

            UpdateWheels();

			if (_turretBouncing)
			{
				// Progress rises by 10 per second, so a recoil lasts about 0.1 s. The turret dips
				// by up to half its height and the cannon by up to a tenth of its height, both
				// shaped by NMMath.C_curve.
				_turretBounceProgress += Core.time * 10.0f;
				_turretBounceProgress = Mathf.Clamp01(_turretBounceProgress);

				_turret.y = _turretBaseY + NMMath.Lerp(0, -_turret.height * 0.5f, NMMath.C_curve(_turretBounceProgress));
				_cannon.y = _cannonBaseY + NMMath.Lerp(0, -_cannon.height * 0.1f, NMMath.C_curve(_turretBounceProgress));
				if (_turretBounceProgress >= 1.0f)
				{
					_turretBounceProgress = 0.0f;
					_turretBouncing = false;
				}
			}

			if (_invincibleTime > 0.0f)
			{
				_invincibleTime -= Core.time;
				// Alpha toggles every tenth of a second: 4.95 s left gives 49, which is odd, so
				// the cannon is hidden; 4.85 s gives 48, so it shows. When time runs out, alpha is
				// forced back to 1.
				this.alpha = (((int)(_invincibleTime * 10.0f)) % 2 == 0) ? 1.0f : 0.0f;
				if (_invincibleTime <= 0.0f)
				{
                    this.alpha = 1.0f;
				}
			}
		}

		/// <summary>
		/// Progress rises by 0.5 per second, so the blink lasts 2 s and switches between red and
		/// white every 0.2 s. At the end the theme colours come back.
		/// </summary>
		public void UpdateBlink()
		{
			if (_blinking)
			{
				_blinkProgress += Core.time * 0.5f;
				_block.color = ((int)(_blinkProgress * 10.0f)) % 2 == 0 ? UnityEngine.Color.red : UnityEngine.Color.white;
				_turret.color = _block.color;
				_cannon.color = _block.color;
				if (_blinkProgress >= 1.0f)
				{
					_block.color = ThemeManager.instance.textColor;
					_turret.color = _block.color;
					_cannon.color = UnityEngine.Color.white;
					_blinking = false;
				}
			}
		}

        public void UpdateEffects()
        {
            if (_muzzle.alpha > 0.0f)
            {
                // While the flash is visible, it follows the top of the cannon sprite, so it moves
                // with the recoil.
                _muzzle.y = _cannon.y + _cannon.height * 0.5f;
                // NMMath.Merge steps alpha toward zero at a rate of 250 times the frame time.
                _muzzle.alpha = NMMath.Merge(_muzzle.alpha, 0.0f, 250.0f * Core.time);
            }

            if (_currentCannonEffect != null)
            {
                _currentCannonEffect.Update();
            }
        }
	}
}
