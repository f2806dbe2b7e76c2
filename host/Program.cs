/*
 * The start: plays Unity's part for the game. It makes the scene's GameObjects (Futile,
 * BallBlastMain, AdsManagerInfo), runs frames at a fixed 1/60 s of game time and turns the
 * commands it reads (standard input, or the script file given as argument) into engine input.
 * Settings come from environment variables (see README.md).
 */
using System;
using System.Globalization;
using System.IO;
using JalneRen;
using UnityEngine;

public static class Program
{
	const int FramesPerSecond = 60;

	public static int Main(string[] args)
	{
		// ApplySettings runs first, so the prefs path, cohort, URL rewrite and screen setup are in
		// place before any component is made or any frame runs.
		ApplySettings();
		new GameObject("Futile").AddComponent<Futile>();
		new GameObject("BallBlastMain").AddComponent<BallBlastMain>();
		new GameObject("AdsManagerInfo").AddComponent<AdsManagerInfo>();
		// This runs one second of frames (60) before any command is read.
		Run(FramesPerSecond);

		// A path argument makes the script file the input; without one, commands come from
		// standard input, one per line.
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		// Reading stops at the end of input or as soon as the quit flag is set.
		while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines whose first word starts with # are skipped.
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			if (!Command(words)) Console.WriteLine("[host] unknown command: " + line.Trim());
		}
		// Prefs are saved once, whether the loop ended by quit or by the end of input.
		PlayerPrefs.Save();
		return 0;
	}

	static void ApplySettings()
	{
		string prefs = Environment.GetEnvironmentVariable("GAME_PREFS");
		if (!string.IsNullOrEmpty(prefs)) PlayerPrefs.filePath = prefs;
		VoodooSauce.cohort = Environment.GetEnvironmentVariable("GAME_COHORT") ?? "";
		WWW.urlRewriteFrom = Environment.GetEnvironmentVariable("GAME_URL_FROM");
		WWW.urlRewriteTo = Environment.GetEnvironmentVariable("GAME_URL_TO");
		// GAME_SCREEN is read as WIDTHxHEIGHT in whole numbers. The defaults are 750x1334 and 326
		// dpi.
		string[] size = (Environment.GetEnvironmentVariable("GAME_SCREEN") ?? "750x1334").Split('x');
		string dpi = Environment.GetEnvironmentVariable("GAME_DPI") ?? "326";
		EngineLoop.Configure(int.Parse(size[0]), int.Parse(size[1]), Number(dpi));
	}

	/// <summary>
	/// This returns false only for an unknown first word. Every input command is followed by at
	/// least one frame, but screen, quit and a wait that rounds to 0 run none.
	/// </summary>
	static bool Command(string[] words)
	{
		switch (words[0])
		{
			case "down": Touch(words, EngineLoop.TouchDown); Run(1); break;
			case "move": Touch(words, EngineLoop.TouchMove); Run(1); break;
			case "up": EngineLoop.TouchUp(); Run(1); break;
			// tap takes two frames: down, one frame, up, one frame.
			case "tap": Touch(words, EngineLoop.TouchDown); Run(1); EngineLoop.TouchUp(); Run(1); break;
			// Seconds become rounded frames; for example, wait 0.5 gives 30 frames.
			case "wait": Run((int)Math.Round(Number(words[1]) * FramesPerSecond)); break;
			case "key": Hold(words[1], 1); break;
			// For example, hold Space 0.2 keeps the key down for 12 frames, then releases it and
			// runs one more frame.
			case "hold": Hold(words[1], (int)Math.Round(Number(words[2]) * FramesPerSecond)); break;
			// The remaining words are rejoined, so a button name can contain spaces.
			case "gui": EngineLoop.PressGuiButton(string.Join(" ", words, 1, words.Length - 1)); Run(1); break;
			case "pause": EngineLoop.ApplicationPause(true); Run(1); break;
			case "resume": EngineLoop.ApplicationPause(false); Run(1); break;
			case "screen": foreach (string line in FScreenListing.Describe()) Console.WriteLine(line); break;
			case "quit": EngineLoop.QuitRequested = true; break;
			default: return false;
		}
		return true;
	}

	static void Touch(string[] words, Action<float, float> touch)
	{
		Vector2 pixel = FScreenListing.PointToPixel(Number(words[1]), Number(words[2]));
		touch(pixel.x, pixel.y);
	}

	static void Hold(string name, int frames)
	{
		// The key name is matched case-insensitively against KeyCode names.
		KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		EngineLoop.KeyDown(key);
		// At least one frame passes, so even a zero-length hold is seen as pressed.
		Run(Math.Max(1, frames));
		EngineLoop.KeyUp(key);
		Run(1);
	}

	static void Run(int frames)
	{
		// A quit raised during the run ends it early.
		for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++)
		{
			EngineLoop.Frame();
		}
	}

	static float Number(string text)
	{
		// The invariant culture makes "0.5" parse the same on any system locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
