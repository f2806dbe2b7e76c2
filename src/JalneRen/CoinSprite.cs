/*
 * Draws a coin, gem or power-up icon whose art and tint follow its value and power-up type, and
 * adds a random sparkle to high-value pieces. Setting coinValue repaints at once, so the power-up
 * type has to be set first; setting powerUpType alone does not repaint. Sparkles run from an
 * update listener that exists only while the sprite is on stage.
 */
using System;
using UnityEngine;

namespace JalneRen
{
	public class CoinSprite : FSpacer
	{
		FSprite _coinBase;
		FSprite _coinBorder;
		FSprite _coinBevel;

		int _coinValue;
		PowerUpTypes _powerUpType;

		FSprite _sparkle;
		bool _sparkling;
		float _sparkleProgress;
		float _sparkleRotationSpeed;
		float _sparkleSize;

		public CoinSprite() : base(FSpacerType.Horizontal, false)
		{
			_coinBase = new FSprite("CoinBase");
			AddStaticChild(_coinBase);
			
			_coinBorder = new FSprite("CoinBorder");
			AddStaticChild(_coinBorder);
			
			_coinBevel = new FSprite("CoinBevel");
			AddStaticChild(_coinBevel);

			_sparkle = new FSprite("Particles/Sparkle");
			AddStaticChild(_sparkle);

			// The spacer's size is taken once from the border sprite, so gem and power-up art keep
			// the coin's footprint.
			width = _coinBorder.width;
			height = _coinBorder.height;

			UpdateColors();
		}

		public int coinValue
		{
			get
			{
				return _coinValue;
			}
			set
			{
				_coinValue = value;
				UpdateColors();
			}
		}

		public PowerUpTypes powerUpType
		{
			get
			{
				return _powerUpType;
			}
			set
			{
				_powerUpType = value;
			}
		}

		public override void HandleAddedToStage ()
		{
			base.HandleAddedToStage ();
			ListenForUpdate(Update);
		}

		public override void HandleRemovedFromStage ()
		{
			RemoveListenForUpdate();
			base.HandleRemovedFromStage ();
		}

		public void UpdateColors()
		{
			// resets to the default, and replaces with powerup if needed
			_coinBorder.isVisible = false;
			_coinBevel.isVisible = false;
			_sparkling = false;
			_sparkle.isVisible = false;
			
			// Negative values mean a power-up; a type without a case falls through to the coin and
			// gem rules below.
			if (_coinValue < 0)
			{
				switch (_powerUpType)
				{
					case PowerUpTypes.Shield:
						_coinBase.SetElementByName("Powerup_Shield");
						_coinBase.color = Color.white;
						return;
					case PowerUpTypes.Freeze:
						_coinBase.SetElementByName("Powerup_Freeze");
						_coinBase.color = Color.white;
						return;
					case PowerUpTypes.Split:
						_coinBase.SetElementByName("Powerup_Split");
						_coinBase.color = Color.white;
						return;
				}
			}
			
			// Checks run in order. Single-colour mode turns every value of 50 or more into one gem
			// tint. Otherwise only 1000, 250, 100 and 50 become gems, each with its own tint, so
			// e.g. 75 draws as a default coin.
			if (Core.useSingleColorCoins && coinValue >= 50)
			{
				_coinBase.SetElementByName("Gem");
				_coinBase.color = RXColor.GetColorFromHex(0xFFF20B);
				return;
			}
			
			if (_coinValue == 1000)
			{
				_coinBase.SetElementByName("Gem");
				_coinBase.color = RXColor.GetColorFromHex(0xE556DD);
				return;
			}
			
			if (_coinValue == 250)
			{
				_coinBase.SetElementByName("Gem");
				_coinBase.color = RXColor.GetColorFromHex(0xE54345);
				return;
			}
			
			if (_coinValue == 100)
			{
				_coinBase.SetElementByName("Gem");
				_coinBase.color = RXColor.GetColorFromHex(0x2859E5);
				return;
			}

			if (_coinValue == 50)
			{
				_coinBase.SetElementByName("Gem");
				_coinBase.color = RXColor.GetColorFromHex(0xFFF20B);
				return;
			}
			
			// Plain coins re-show the border and bevel hidden at the top. Values 10, 5 and 2 get
			// their own three-tone tints; any other value gets the default.
			_coinBase.SetElementByName("CoinBase");
			_coinBorder.SetElementByName("CoinBorder");
			_coinBevel.SetElementByName("CoinBevel");
			_coinBorder.isVisible = true;
			_coinBevel.isVisible = true;
			
			if (Core.useSingleColorCoins)
			{
				_coinBase.color = RXColor.GetColorFromHex(0xFFF20B);
				_coinBorder.color = RXColor.GetColorFromHex(0xFFBC00);
				_coinBevel.color = RXColor.GetColorFromHex(0xFF6700);
			}
			else
			{
				if (_coinValue == 10)
				{
					_coinBase.color = RXColor.GetColorFromHex(0xE556DD);
					_coinBorder.color = RXColor.GetColorFromHex(0xFF61F4);
					_coinBevel.color = RXColor.GetColorFromHex(0xCC4EC4);
				}
				else if (_coinValue == 5)
				{
					_coinBase.color = RXColor.GetColorFromHex(0xE54345);
					_coinBorder.color = RXColor.GetColorFromHex(0xFF4A4D);
					_coinBevel.color = RXColor.GetColorFromHex(0xCC3B3E);
				}
				else if (_coinValue == 2)
				{
					_coinBase.color = RXColor.GetColorFromHex(0x2859E5);
					_coinBorder.color = RXColor.GetColorFromHex(0x2B64FF);
					_coinBevel.color = RXColor.GetColorFromHex(0x2350CC);
				}
				else
				{
					_coinBase.color = RXColor.GetColorFromHex(0xFFF20B);
					_coinBorder.color = RXColor.GetColorFromHex(0xFFBC00);
					_coinBevel.color = RXColor.GetColorFromHex(0xFF6700);
				}
			}
		}

		void Sparkle()
		{
			if (_sparkling)
			{
				_sparkleProgress += 2f * Core.time;
				_sparkle.alpha = Mathf.Clamp01(NMMath.C_curve(_sparkleProgress));	
				_sparkle.scale = NMMath.Lerp(0.5f * _sparkleSize, 1f * _sparkleSize, NMMath.C_curve(_sparkleProgress));
				_sparkle.rotation += _sparkleRotationSpeed * Core.time;
				
				if (_sparkleProgress >= 1f)
				{
					_sparkling = false;
					_sparkle.isVisible = false;
				}
			}
			else
			{
				// While idle, each frame has an 8 in 100 chance to start a sparkle, which lasts
				// 0.5 s at 2 progress per second.
				if (NMRandom.Int(100) < 8)
				{
					_sparkling = true;
					_sparkleProgress = 0f;
					_sparkleRotationSpeed = NMRandom.Range(20f, 40f) * NMRandom.PlusMin();
					_sparkleSize = NMRandom.Range(0.8f, 1.2f);
					_sparkle.isVisible = true;
					_sparkle.alpha = 0f;
					_sparkle.y = NMRandom.Range((-_coinBase.width) * 0.35f, (_coinBase.width) * 0.4f);
					// This is the sparkle's vertical position within the base as a fraction. E.g.
					// height 100 and y -35 give 0.15, which becomes the blend factor for the
					// horizontal spread between 0 and 0.4.
					float heightFraction = (_sparkle.y + _coinBase.height * 0.5f) / _coinBase.height;
					float range = NMMath.Lerp(0f, 0.4f, heightFraction);
					_sparkle.x = NMRandom.Range((-_coinBase.width) * range, (_coinBase.width) * range);
				}
			}
		}

		public void Update()
		{
			// Only values above 10, or negative ones (power-ups), sparkle.
			if (_coinValue > 10 || _coinValue < 0)
			{
				Sparkle();
			}
		}
	}
}
