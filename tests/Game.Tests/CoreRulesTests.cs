/*
 * Checks single rules of the game's core classes on the stub engine: state-machine dispatch,
 * shuffle-bag rounds, pool reuse, saved-data round trips, short number text, offline minutes,
 * spacer layout and label fitting. Each test builds its own objects. Two tests touch process-wide
 * state. The saved-data test writes to the static PlayerPrefs under a GUID key and deletes that
 * key at its end. The number test switches the thread's current culture and restores it in a
 * finally block. The Engine collection keeps these tests from running in parallel with the other
 * tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JalneRen;
using Xunit;

[Collection("Engine")]
public class CoreRulesTests
{
	[Fact]
	public void StateMachineRunsOnlyTheHandlerOfTheCurrentState()
	{
		var machine = new StateMachine(GameStates.MAX, EventTypes.MAX);
		int runs = 0;
		machine.AddEventHandler(EventTypes.Touch, GameStates.Payout, () => runs++);

		// A Touch in Playing must not reach the handler added for Payout. Once the state is
		// switched to Payout, the same event must run that handler exactly once.
		machine.state = GameStates.Playing;
		machine.HandleEvent(EventTypes.Touch);
		Assert.Equal(0, runs);

		machine.state = GameStates.Payout;
		machine.HandleEvent(EventTypes.Touch);
		Assert.Equal(1, runs);
	}

	[Fact]
	public void ShuffleBagDrawsEachValueItsCountPerRound()
	{
		var bag = new ShuffleBag<string>();
		bag.Add("a", 3);
		bag.Add("b", 1);
		Assert.Equal(4, bag.Size());

		// Each group of four draws, sorted, must be exactly a, a, a, b, and this holds for three
		// groups in a row. So the bag must hand out every count once per round instead of drawing
		// each value independently at random.
		for (int round = 0; round < 3; round++)
		{
			var drawn = Enumerable.Range(0, 4).Select(i => bag.Next()).OrderBy(s => s);
			Assert.Equal(new[] { "a", "a", "a", "b" }, drawn);
		}

		bag.Clear();
		Assert.Equal(0, bag.Size());
	}

	[Fact]
	public void ObjectPoolReusesAReturnedObject()
	{
		int made = 0;
		var pool = new ObjectPool<object>(() => { made++; return new object(); }, 1);
		object first = pool.GetObject();
		object second = pool.GetObject();
		Assert.Equal(2, made);
		// objects lists the instances currently handed out, in the order they were given.
		Assert.Equal(new[] { first, second }, pool.objects);

		// Returning first removes it from objects. The next GetObject must give back that same
		// instance without calling the factory, so made stays 2.
		pool.PutObject(first);
		Assert.Equal(new[] { second }, pool.objects);
		Assert.Same(first, pool.GetObject());
		Assert.Equal(2, made);
	}

	[Fact]
	public void SavedDataIsNullForAnAbsentKeyAndKeepsTheJson()
	{
		// The GUID makes the key surely absent at first, so Load must give null, and it keeps this
		// test apart from other keys.
		string key = "CoreRulesTests." + Guid.NewGuid();
		Assert.Null(SavedData.Load(key));

		SavedData.Save("{\"a\":1}", key);
		Assert.Equal("{\"a\":1}", SavedData.Load(key).decryptedData);

		// Save also takes an object. The dictionary must come back as compact JSON, {"b":2},
		// replacing the earlier value under the same key.
		SavedData.Save(new Dictionary<string, int> { { "b", 2 } }, key);
		Assert.Equal("{\"b\":2}", SavedData.Load(key).decryptedData);
		UnityEngine.PlayerPrefs.DeleteKey(key);
	}

	/// <summary>
	/// 1000 stays 1000 while 1500 gives 1.5k, so shortening starts above 1000. 3000000001 gives
	/// 3.0b, so one decimal is kept even when it is zero.
	/// </summary>
	[Theory]
	[InlineData(999L, "999")]
	[InlineData(1000L, "1000")]
	[InlineData(1500L, "1.5k")]
	[InlineData(2500000L, "2.5m")]
	[InlineData(3000000001L, "3.0b")]
	[InlineData(4200000000000L, "4.2t")]
	public void ToSimpleKShortensAboveEachThreshold(long value, string text)
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The expected texts use '.' as the decimal point, so the invariant culture is set for the
		// call. The finally block restores the old culture because the setting belongs to the
		// whole thread.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			Assert.Equal(text, value.ToSimpleK());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void OfflineMinutesCountFromTheLastPayout()
	{
		var manager = new OfflineManager { lastPayoutTime = DateTime.Now.AddMinutes(-10) };
		// The range allows for the time that passes between setting lastPayoutTime and the call.
		Assert.InRange(manager.GetMinutesSinceLastPayout(), 9.9, 10.1);
	}

	static FSpacer Box(float width, float height)
	{
		return new FSpacer(FSpacerType.Vertical, false) { width = width, height = height };
	}

	[Fact]
	public void VerticalSpacerStacksChildrenWithSpacingAndMargins()
	{
		// Worked numbers: width 46 is the widest child, 40, plus margins 3 and 3. Height 51 is 10
		// + 5 + 30 plus margins 4 and 2. The top edge is at +25.5; minus marginTop 4 and half of
		// a's 10 gives a.y 16.5. b.y is 21.5 - 10 - 5 - 15 = -8.5. The equal side margins leave
		// a.x at 0. The static child, 500 by 500, adds nothing to the size and stays at y 0.
		var spacer = new FSpacer(FSpacerType.Vertical, false) { spacing = 5, marginTop = 4, marginBottom = 2, marginLeft = 3, marginRight = 3 };
		FSpacer a = Box(20, 10), b = Box(40, 30), fixedChild = Box(500, 500);
		spacer.AddChild(a);
		spacer.AddChild(b);
		spacer.AddStaticChild(fixedChild);
		// This spacer gets false in its constructor, and the test calls UpdatePositions itself.
		// The horizontal test leaves the argument out and expects layout on each AddChild.
		spacer.UpdatePositions();

		Assert.Equal(46, spacer.width);
		Assert.Equal(51, spacer.height);
		Assert.Equal(25.5f, spacer.halfHeight);
		Assert.Equal(16.5f, a.y);
		Assert.Equal(-8.5f, b.y);
		Assert.Equal(0, a.x);
		Assert.Equal(0, fixedChild.y);
	}

	[Fact]
	public void HorizontalSpacerLaysOutScaledChildrenOnAddWhenAutoUpdating()
	{
		var spacer = new FSpacer(FSpacerType.Horizontal) { spacing = 10 };
		FSpacer a = Box(20, 10), b = Box(40, 30);
		// Scaled by 0.5, b counts as 20 by 15. Width is 20 + 10 + 20 = 50 and height is the taller
		// 15. The left edge is -25, so a.x is -25 + 10 = -15. b.x is -25 + 20 + 10 + 10 = 15.
		b.scale = 0.5f;
		spacer.AddChild(a);
		spacer.AddChild(b);

		Assert.Equal(50, spacer.width);
		Assert.Equal(15, spacer.height);
		Assert.Equal(-15, a.x);
		Assert.Equal(15, b.x);
	}

	[Fact]
	public void LabelWrappingCutsAWideWordAndKeepsToMaxLines()
	{
		// Each glyph of size 20 is 1.1 units wide.
		var label = new NMLabel(new UnityEngine.Font(), "abcdefghij", 20);
		// Four glyphs take 4.4 units and five take 5.5, so only abcd fits within 5.
		label.TruncateToWidth(5);
		Assert.Equal("abcd", label.text);

		label.text = "ab cd ef";
		// ab cd would take 5.5 units, so the line breaks after ab. With at most one line, cd and
		// ef are dropped.
		label.FitToWidth(5, 1);
		Assert.Equal("ab", label.text);
	}
}
