/*
 * Adds a wavy orange sun that sits on the background ground line and is animated every update.
 */
using UnityEngine;

namespace JalneRen
{
	public class BackgroundEffectEgypt : BackgroundEffect
	{
		private FSpriteWavy _sun;

		public BackgroundEffectEgypt()
		{
		}

		public override void Init(ThemeInfo themeInfo)
		{
			_sun = new FSpriteWavy("Sun", 15);
			_sun.color = RXColor.GetColorFromHex(0xFA872E);
			AddChild(_sun);

			base.Init(themeInfo);
		}

		public override void Start()
		{
			_sun.scale = BallBlastGame.instance.backgroundTopScale * 2.0f;

			// Moved back before base.Start, whose backdrop is then moved behind the sun.
			_sun.MoveToBack();

			base.Start();
		}

		public override void Update()
		{
			_sun.y = BallBlastGame.instance.backgroundGroundY + (_sun.height * 0.5f);
			_sun.Update(Core.time * 0.5f);

			base.Update();
		}
	}
}
