/*
 * Adds a large sun behind the other effect sprites, kept each update 20 below the spot where it
 * would rest on the background ground line.
 */
using UnityEngine;

namespace JalneRen
{
	public class BackgroundEffectWarzone : BackgroundEffect
	{
		private FSprite _sun;

		public BackgroundEffectWarzone()
		{
		}

		public override void Init(ThemeInfo themeInfo)
		{
			_sun = new FSprite("Sun2");
			AddChild(_sun);

			base.Init(themeInfo);
		}

		public override void Start()
		{
			_sun.scale = BallBlastGame.instance.backgroundTopScale * 2.0f;

			_sun.MoveToBack();

			base.Start();
		}

		public override void Update()
		{
			_sun.y = BallBlastGame.instance.backgroundGroundY + (_sun.height * 0.5f) - 20.0f;

			base.Update();
		}
	}
}
