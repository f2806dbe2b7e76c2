/*
 * Calls the JalneRen math helpers directly with small values whose answers can be worked by hand.
 * The ease curves must hit their end points, the geometry tests put touching and near-miss shapes
 * on both sides of their boundary, and colour, merge, wrap and seeded-random cases check exact
 * values.
 */
using JalneRen;
using UnityEngine;
using Xunit;

// Tests share the engine stand-in's static state (frames, PlayerPrefs, the working folder).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MathTests
{
	[Theory]
	[InlineData(EaseMethods.easeMethodInQuad)]
	[InlineData(EaseMethods.easeMethodOutCubic)]
	[InlineData(EaseMethods.easeMethodInOutBack)]
	[InlineData(EaseMethods.easeMethodOutBounce)]
	[InlineData(EaseMethods.easeMethodLinear)]
	public void EaseCurvesRunFromStartToEnd(EaseMethods method)
	{
		// Whatever the curve does between the ends, t=0 must give the start and t=1 the end, to
		// three decimals.
		Assert.Equal(10f, NMMath.Lerp_ease(10, 20, 0, method), 3);
		Assert.Equal(20f, NMMath.Lerp_ease(10, 20, 1, method), 3);
	}

	[Fact]
	public void FixedEaseStaysAtStartAndClampEaseStopsAtEnd()
	{
		Assert.Equal(10f, NMMath.Lerp_ease(10, 20, 0.7f, EaseMethods.easeMethodFixed));
		Assert.Equal(20f, NMMath.Lerp_clamp_ease(10, 20, 1.5f, EaseMethods.easeMethodInQuad), 3);
		// The plain Lerp extrapolates: 10 + (20 - 10) * 1.5 = 25. The clamped ease instead stops
		// at 20.
		Assert.Equal(25f, NMMath.Lerp(10, 20, 1.5f), 3);
	}

	[Fact]
	public void CircleTests()
	{
		// (3, 4) lies exactly at distance 5, so a point on the circle counts as inside. (3, 4.1)
		// lies about 5.08 away and does not.
		Assert.True(NMMath.PointIsInsideCircle(3, 4, 0, 0, 5));
		Assert.False(NMMath.PointIsInsideCircle(3, 4.1f, 0, 0, 5));
		// Centres 10 apart with radii 4 + 6 only touch, which does not count. At 9.9 apart they
		// overlap.
		Assert.False(NMMath.CirclesIntersect(0, 0, 4, 10, 0, 6));
		Assert.True(NMMath.CirclesIntersect(0, 0, 4, 9.9f, 0, 6));
		// A circle at x=12 with radius 2.5 reaches x=9.5, inside the 0..10 square. At x=13 it only
		// reaches 10.5.
		Assert.True(NMMath.RectAndCircleIntersect(new Rect(0, 0, 10, 10), new Vector2(12, 5), 2.5f));
		Assert.False(NMMath.RectAndCircleIntersect(0, 10, 0, 10, 13, 5, 2.5f));
		// All three points lie 2 from (1, 1).
		Vector2 centre = NMMath.CalcCircleCenter(new Vector2(3, 1), new Vector2(1, 3), new Vector2(-1, 1));
		Assert.Equal(1f, centre.x, 3);
		Assert.Equal(1f, centre.y, 3);
	}

	[Fact]
	public void SegmentTests()
	{
		Vector2 hit = Vector2.zero;
		Assert.True(NMMath.LinesIntersect(0, 0, 2, 2, 0, 2, 2, 0, ref hit));
		Assert.Equal(1f, hit.x, 3);
		Assert.Equal(1f, hit.y, 3);
		// The infinite lines would meet at x = 4/3, beyond the first segment's end at 1, so the
		// segments do not cross.
		Assert.False(NMMath.LinesIntersect(new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 2), new Vector2(2, 1.5f)));
		Assert.False(NMMath.LinesIntersect(0, 0, 2, 0, 0, 1, 2, 1));
		// The segment along the x axis passes 1 from the centre (0, 1), inside radius 2. It passes
		// 3 from (0, 3).
		Assert.True(NMMath.LineAndCircleIntersect(new Vector2(-5, 0), new Vector2(5, 0), 0, 1, 2));
		Assert.False(NMMath.LineAndCircleIntersect(new Vector2(-5, 0), new Vector2(5, 0), 0, 3, 2));
	}

	[Fact]
	public void ColourHexRoundTrip()
	{
		Color32 orange = NMMath.HexToColor("#FF8000");
		Assert.Equal("#FF8000", NMMath.ColorToHex(orange));
		// An eight-digit value keeps its alpha through the round trip, and a "0x" prefix is read
		// like "#".
		Assert.Equal("#FF800080", NMMath.ColorToHex(NMMath.HexToColor("0xFF800080")));
		Color fromHex = NMMath.GetColorFromHex(0xFF8000);
		Assert.Equal(1f, fromHex.r, 3);
		Assert.Equal(128 / 255f, fromHex.g, 3);
		Assert.Equal(0f, fromHex.b, 3);
	}

	[Fact]
	public void MergeStepsWithoutOvershootAndWrapStaysInRange()
	{
		// Merge moves at most 0.08 toward the target per call. From 0.92 the next step stops at
		// 0.9 rather than overshooting to 0.84.
		Assert.Equal(0.92f, NMMath.Merge(1.0f, 0.9f, 0.08f), 4);
		Assert.Equal(0.9f, NMMath.Merge(0.92f, 0.9f, 0.08f), 4);
		Assert.Equal(0.5f, NMMath.Merge(0.45f, 0.5f, 0.08f), 4);
		Assert.Equal(9, NMMath.Wrap(-1, 10));
		Assert.Equal(1.5f, NMMath.Wrap(-0.5f, 2f), 3);
		Assert.Equal(3590, NMMath.Wrap(-10, 3600));
		// 720.25 is two full turns plus 0.25.
		Assert.Equal(0.25f, NMMath.Wrap(720.25f, 360f), 3);
	}

	[Fact]
	public void SeededRandomReplaysItsSequence()
	{
		NMSeededRandom first = new NMSeededRandom(42);
		NMSeededRandom second = new NMSeededRandom(42);
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal(first.Range(3, 9), second.Range(3, 9));
			Assert.Equal(first.Float(), second.Float());
		}
		int value = new NMSeededRandom(7).Range(3, 9);
		// The upper bound is exclusive, so Range(3, 9) returns 3 to 8.
		Assert.InRange(value, 3, 8);
	}
}
