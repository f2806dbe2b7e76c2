using UnityEngine;

namespace JalneRen
{
	// Layout spacing in points and NMLabel (TextMesh) font sizes shared by the GUI.
	public class Defines
	{
		public const float GUI_SPACING = 4.0f;

		public const int textFontSizeHeader = 220;
		public const int textFontSize = 150;
		public const int textFontSizeSmall = 120;
		public const int textFontSizeTiny = 100;
		public const int textFontSizeMicro = 80;

		public const int buttonFontSize = 170;
		public const int buttonFontSizeSmall = 130;

		public static readonly Vector2 buttonTextOffset = new Vector2(0.0f, 2.0f);
	}
}
