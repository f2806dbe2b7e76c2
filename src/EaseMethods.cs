/*
 * The easing curves NMMath.Lerp_ease can apply. easeMethodLinear has no case in its switch, so it
 * leaves t as it is. The game names the enum both as JalneRen.EaseMethods (Border) and from the
 * global namespace (NMMath), so the alias below makes the one enum visible there too.
 */
global using EaseMethods = JalneRen.EaseMethods;

namespace JalneRen
{
	public enum EaseMethods
	{
		easeMethodLinear,
		easeMethodFixed,
		easeMethodInQuad,
		easeMethodOutQuad,
		easeMethodInOutQuad,
		easeMethodInCubic,
		easeMethodOutCubic,
		easeMethodInOutCubic,
		easeMethodInQuart,
		easeMethodOutQuart,
		easeMethodInOutQuart,
		easeMethodInQuint,
		easeMethodOutQuint,
		easeMethodInOutQuint,
		easeMethodInSine,
		easeMethodOutSine,
		easeMethodInOutSine,
		easeMethodInExpo,
		easeMethodOutExpo,
		easeMethodInOutExpo,
		easeMethodInCirc,
		easeMethodOutCirc,
		easeMethodInOutCirc,
		easeMethodInElastic,
		easeMethodOutElastic,
		easeMethodInBack,
		easeMethodOutBack,
		easeMethodInOutBack,
		easeMethodOutBounce
	}
}
