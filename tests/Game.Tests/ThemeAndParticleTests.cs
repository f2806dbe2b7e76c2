/*
 * Uses reflection to drive the theme data and manager through unlocking and switching, restoring
 * the shared singletons afterwards. The particle emitter's sprites are counted in a plain
 * container.
 */
using System;
using System.IO;
using System.Reflection;
using JalneRen;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ThemeAndParticleTests : IDisposable
{
	readonly string file = Path.GetTempFileName();

	public ThemeAndParticleTests()
	{
		File.Delete(file);
		PlayerPrefs.filePath = file;
	}

	static void LoadThemes()
	{
		ThemeData.instance.Load();
		ThemeManager.instance.Init();
	}

	public void Dispose()
	{
		File.Delete(file);
	}

	[Fact]
	public void ThemeUnlocksWhenItsStatReachesTheValue()
	{
		LoadThemes();
		ThemeInfo info = null;
		// Needs a theme whose unlock stat is a public Stats field and whose value is above 1, so
		// value - 1 is still a real, lower count.
		for (int i = 0; i < ThemeData.instance.GetThemeCount() && info == null; i++)
		{
			ThemeInfo candidate = ThemeData.instance.GetThemeInfo(i);
			if (candidate.unlockValue > 1 && typeof(Stats).GetField(candidate.unlockStat) != null)
			{
				info = candidate;
			}
		}
		Assert.NotNull(info);
		FieldInfo stat = typeof(Stats).GetField(info.unlockStat);
		object before = stat.GetValue(Stats.instance);
		try
		{
			info.unlocked = false;
			// Convert.ChangeType matches the stat field's own numeric type, since SetValue needs
			// that exact type.
			stat.SetValue(Stats.instance, Convert.ChangeType(info.unlockValue - 1, stat.FieldType));
			Assert.Equal(info.unlockValue - 1, info.GetCurrentValue());
			ThemeData.instance.CheckForThemesToUnlock();
			Assert.False(info.unlocked);

			stat.SetValue(Stats.instance, Convert.ChangeType(info.unlockValue, stat.FieldType));
			ThemeData.instance.CheckForThemesToUnlock();
			Assert.True(info.unlocked);
		}
		finally
		{
			stat.SetValue(Stats.instance, before);
		}
	}

	[Fact]
	public void SwitchToThemeMakesItActiveAndTellsListeners()
	{
		LoadThemes();
		// Picks the first theme that is not Egypt, so the switch is always to a different theme.
		string other = ThemeData.instance.GetThemeInfo(0).themeId == "Egypt" ? ThemeData.instance.GetThemeInfo(1).themeId : ThemeData.instance.GetThemeInfo(0).themeId;
		ThemeManager.instance.SwitchToTheme("Egypt", true);
		Color egyptBackground = ThemeManager.instance.backgroundColor;
		int calls = 0;
		ThemeManager.ThemeEventHandler count = delegate { calls++; };
		ThemeManager.instance.ThemeSwitched += count;
		try
		{
			ThemeManager.instance.SwitchToTheme(other, false);
			Assert.Equal(other, Settings.instance.activeTheme);
			Assert.Equal(other, ThemeData.instance.GetActiveThemeId());
			Assert.Equal(1, calls);
			Assert.NotEqual(egyptBackground, ThemeManager.instance.backgroundColor);
		}
		finally
		{
			ThemeManager.instance.ThemeSwitched -= count;
			// Switching back to Egypt keeps later tests on the same starting theme.
			ThemeManager.instance.SwitchToTheme("Egypt", true);
		}
	}

	[Fact]
	public void ParticlesLeaveTheirContainerAfterTheirLife()
	{
		FContainer container = new FContainer();
		ParticleSystems particles = new ParticleSystems(32, 4);
		ParticleEmitter emitter = particles.AddParticleEmitter("Futile_White", container);
		Effects.initEmitter_Blast_Dust(emitter, new Vector2(10, 20), 12f, Color.white);

		// A short first step spawns the whole burst, each particle as a sprite in the container.
		particles.Update(0.1f, 0, 0);
		Assert.Equal(emitter.burst, container.GetChildCount());
		Assert.IsType<FSprite>(container.GetChildAt(0));

		// The two steps add up to exactly lifeMax, by which point every particle has been removed.
		particles.Update(emitter.lifeMax - 0.1f, 0, 0);
		Assert.Equal(0, container.GetChildCount());
	}
}
