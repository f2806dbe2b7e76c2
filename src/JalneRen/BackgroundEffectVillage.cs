/*
 * Village scene with a sky image pinned to the top of the screen and three wavy smoke columns at x
 * -50, 0 and 50 rising from the background ground line.
 */
using UnityEngine;

namespace JalneRen
{
	public class BackgroundEffectVillage : BackgroundEffect
	{
		private FSprite _sky;
		private FSpriteWavy _smokeLeft;
		private FSpriteWavy _smokeMiddle;
		private FSpriteWavy _smokeRight;

		public BackgroundEffectVillage()
		{
		}

		public override void Init(ThemeInfo themeInfo)
		{
			_sky = new FSprite("Village_Sky");
			AddChild(_sky);

			_smokeLeft = new FSpriteWavy("Village_Smoke", 15);
			AddChild(_smokeLeft);

			_smokeMiddle = new FSpriteWavy("Village_Smoke", 15);
			AddChild(_smokeMiddle);

			_smokeRight = new FSpriteWavy("Village_Smoke", 15);
			AddChild(_smokeRight);

			base.Init(themeInfo);
		}

		public override void Start()
		{
			_sky.width = Core.gameWidth;
			// Copying scaleX keeps the sky's aspect ratio after fitting its width, and the y below
			// aligns its top edge with the screen top.
			_sky.scaleY = _sky.scaleX;
			_sky.MoveToBack();
			_sky.y = Core.gameHalfHeight - (_sky.height * 0.5f);

			_smokeLeft.scale = BallBlastGame.instance.backgroundTopScale * 1.5f;
			_smokeLeft.x = -50;

			_smokeMiddle.scale = BallBlastGame.instance.backgroundTopScale * 1.7f;

			_smokeRight.scale = BallBlastGame.instance.backgroundTopScale * 1.3f;
			_smokeRight.x = 50;

			base.Start();
		}

		public override void Update()
		{
			// The centre is raised by half the height so the column's base follows
			// backgroundGroundY, recomputed every update.
			_smokeLeft.y = BallBlastGame.instance.backgroundGroundY + (_smokeLeft.height * 0.5f);
			_smokeLeft.Update(Core.time * 0.5f);
			
			_smokeMiddle.y = BallBlastGame.instance.backgroundGroundY + (_smokeMiddle.height * 0.5f);
			_smokeMiddle.Update(Core.time * 0.5f);

			// The right column sits 20 higher than the other two.
			_smokeRight.y = BallBlastGame.instance.backgroundGroundY + (_smokeRight.height * 0.5f) + 20.0f;
			_smokeRight.Update(Core.time * 0.5f);

			base.Update();
		}
	}
}
