using System;
using System.Reflection;

namespace JalneRen
{
	public class ThemeInfo
	{
		// Definition, set from the bundled data by ThemeData.Init
		public string themeId;
		public string textId;
		public string unlockStat;
		public int unlockValue;
		public string backgroundTopElement;
		public string backgroundBottomElement;
		public string backgroundTileElement;
		public string backgroundStretchedElement;
		public string cloudElement;
		public string ballElement;
		public string ballHighlightElement;
		public float ballTextOffsetY;
		public float backgroundOffsetY;

		// Progress, kept in the saved data
		public bool unlocked;
		public bool selected;
		public int used;
		public bool unlockAnimationDone;

		public ThemeInfo()
		{
		}

		// The value of the Stats field or property named by unlockStat, 0 when Stats has none.
		public long GetCurrentValue()
		{
			if (string.IsNullOrEmpty(unlockStat))
			{
				return 0;
			}
			object value = null;
			FieldInfo field = typeof(Stats).GetField(unlockStat);
			if (field != null)
			{
				value = field.GetValue(Stats.instance);
			}
			else
			{
				PropertyInfo property = typeof(Stats).GetProperty(unlockStat);
				if (property != null)
				{
					value = property.GetValue(Stats.instance, null);
				}
			}
			return value != null ? Convert.ToInt64(value) : 0;
		}
	}
}
