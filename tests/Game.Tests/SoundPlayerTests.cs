/*
 * Puts sound files into a scratch folder made the current directory, then runs engine frames until
 * SoundPlayer's background load has replaced the matching audio items' clips.
 */
using System;
using System.IO;
using System.Threading;
using JalneRen;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SoundPlayerTests
{
	[Fact]
	public void SoundFilesInTheScanFolderReplaceAudioItemsByName()
	{
		string dir = Path.Combine(Path.GetTempPath(), "sp_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		File.WriteAllBytes(Path.Combine(dir, "Ball_Hit_2.wav"), new byte[44]);
		File.WriteAllBytes(Path.Combine(dir, "Thud.wav"), new byte[44]);
		AudioItem ballHit = AudioController.GetAudioItem("Ball_Hit"), thud = AudioController.GetAudioItem("Thud");
		string previous = Directory.GetCurrentDirectory();
		// SoundPlayer scans the current directory, so it is switched here and restored in finally.
		Directory.SetCurrentDirectory(dir);
		try
		{
			SoundPlayer.instance.Init();
			// The files are read on a task: run frames until both clips are in place or a few seconds pass.
			for (int i = 0; i < 300 && (ballHit.subItems[2].Clip == null || thud.subItems[0].Clip == null); i++)
			{
				EngineLoop.Frame();
				Thread.Sleep(10);
			}
		}
		finally
		{
			Directory.SetCurrentDirectory(previous);
			Directory.Delete(dir, true);
		}

		// The name suffix picks the sub-item: Ball_Hit_2 fills subItems[2], while the plain name
		// Thud fills subItems[0].
		Assert.Equal("Ball_Hit_2", ballHit.subItems[2].Clip.name);
		Assert.Null(ballHit.subItems[0].Clip);
		Assert.Equal("Thud", thud.subItems[0].Clip.name);
	}
}
