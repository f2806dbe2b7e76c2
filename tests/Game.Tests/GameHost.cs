using System;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the start (host) as its own process on a command script, in a fresh folder with a fresh PlayerPrefs file.</summary>
public class GameHost
{
	public string folder = Path.Combine(Path.GetTempPath(), "game-job-" + Guid.NewGuid().ToString("N"));
	public string output;

	public GameHost()
	{
		Directory.CreateDirectory(folder);
	}

	public string prefsFile { get { return Path.Combine(folder, "PlayerPrefs.json"); } }

	public string prefs { get { return File.Exists(prefsFile) ? File.ReadAllText(prefsFile) : ""; } }

	/// <summary>Runs the script (one command a line) and returns what the start printed.</summary>
	public string Run(string script, string cohort = "")
	{
		File.WriteAllText(Path.Combine(folder, "script.txt"), script.Replace("; ", "\n"));
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" script.txt")
		{
			WorkingDirectory = folder,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		info.Environment["GAME_PREFS"] = prefsFile;
		info.Environment["GAME_COHORT"] = cohort;
		using (Process process = Process.Start(info))
		{
			var error = process.StandardError.ReadToEndAsync();
			output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			output += error.Result;
		}
		return output;
	}
}
