/*
 * A "New" badge with an exclamation mark on top; it updates only while on stage, staying still
 * most of the time and wiggling briefly.
 */
using UnityEngine;

namespace JalneRen
{
    public class NewBadge: FContainer
    {
		private float _progress = 0f;
		private FSprite _badge;
		private FSprite _exclamation;

		public NewBadge()
		{
			_badge = new FSprite("New");
			AddChild(_badge);

			_exclamation = new FSprite("New_Exclamation");
			AddChild(_exclamation);

			UpdateColors();
		}

		public override void HandleAddedToStage()
		{
			ListenForUpdate(Update);

			base.HandleAddedToStage();
		}

		public override void HandleRemovedFromStage()
		{
			RemoveListenForUpdate();

			base.HandleRemovedFromStage();
		}

		public void UpdateColors()
		{
			_badge.color = ThemeManager.instance.newBadgeColor;
			_exclamation.color = ThemeManager.instance.textColor;
		}

		public void Update()
		{
			_progress += 6f * Core.time;

			// _progress grows by 6 per second, so a 9-unit cycle takes 1.5 s. Only units 7 and 8
			// wiggle, for one third of a second and ±10 degrees, two full sine swings.
			if ((int)_progress % 9 > 6)
			{
				rotation = Mathf.Sin(_progress * Mathf.PI * 2) * 10;
			}
			else
			{
				rotation = 0;
			}
		}
    }
}
