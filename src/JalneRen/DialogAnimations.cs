/*
 * Eight dialog animations, None being 0, then Instant and the slide and grow kinds.
 */
namespace JalneRen
{
	public enum DialogAnimations
	{
		None,
		Instant,
		SlideUp,
		SlideDown,
		SlideLeft,
		SlideRight,
		GrowShrink,
		GrowShrinkAlpha
	}
}
