/*
 * Saves game singletons to a temporary PlayerPrefs file, changes them in memory, loads them back,
 * and checks that the saved values return.
 */
using System;
using System.IO;
using JalneRen;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SaveLoadTests : IDisposable
{
	readonly string file = Path.GetTempFileName();

	public SaveLoadTests()
	{
		// GetTempFileName creates the file, so it is deleted to start each test with no saved
		// prefs.
		File.Delete(file);
		PlayerPrefs.filePath = file;
	}

	public void Dispose()
	{
		File.Delete(file);
	}

	[Fact]
	public void SettingsSurviveSaveAndLoad()
	{
		Settings.instance.language = "German";
		Settings.instance.soundFxOn = false;
		Settings.instance.Save();
		Settings.instance.language = "English";
		Settings.instance.soundFxOn = true;

		Settings.instance.Load();

		Assert.Equal("German", Settings.instance.language);
		Assert.False(Settings.instance.soundFxOn);
	}

	[Fact]
	public void SettingsResetStoresTheDefaults()
	{
		Settings.instance.soundFxOn = false;
		Settings.instance.Save();

		// Reset stores the defaults, so the Load that follows reads soundFxOn as true.
		Settings.instance.Reset();
		Settings.instance.Load();

		Assert.True(Settings.instance.soundFxOn);
	}

	[Fact]
	public void OfflineManagerKeepsItsPayoutTimeThroughTheDateConverter()
	{
		DateTime payout = new DateTime(2021, 3, 4, 5, 6, 7);
		OfflineManager.instance.lastPayoutTime = payout;
		OfflineManager.instance.Save();
		// The payout time is saved as separate fields, hh among them, rather than as one value.
		Assert.Contains("\"hh\":5", SavedData.Load("Offline").decryptedData);
		OfflineManager.instance.lastPayoutTime = DateTime.Now;

		OfflineManager.instance.Load();

		Assert.Equal(payout, OfflineManager.instance.lastPayoutTime);
	}
}
