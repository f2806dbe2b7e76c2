/*
 * A plain set of public, mutable colours for one visual theme, covering backgrounds, menus,
 * dialogs, buttons, text, effects, progress bars and balls. It has no behaviour or defaults, so
 * every field stays the default colour until code assigns it.
 */
using UnityEngine;

namespace JalneRen
{
    public class Theme
    {
        public Color backgroundColor;
        public Color backgroundBottomColor;
        public Color menuColor;
        public Color dialogColor;
        public Color dialogTextColor;
        public Color bottomBarColor;
        public Color textColor;
        public Color effectsColor;
        public Color unlockEffectColor;
        public Color headerColor;
        public Color buttonColor;
        public Color buttonRetryColor;
        public Color buttonTextColor;
        public Color menuButtonBadgeColor;
        public Color tapToStartColor;
        public Color gameOverHightLightColor;
        public Color shadowColor;
        public Color ballTextColor;
        public Color bulletColor;
        public Color selectionColor;
        public Color progressBackColor;
        public Color progressFillColor;
        public Color newBadgeColor;
        /// <summary>
        /// The ball colours are five separate fields rather than an array, so code choosing among
        /// them must select by field name.
        /// </summary>
        public Color ballColor1;
        public Color ballColor2;
        public Color ballColor3;
        public Color ballColor4;
        public Color ballColor5;
    }
}
