// Test helpers: a fresh engine world with its own data folder and the example's scenes, and the level server
// stand-in started in this process, reached through http_proxy as the runs do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class World
{
	public static string DataPath;
	public static readonly Host Host = new Host();

	// keepData: the same data folder as before (a restart of the game on the same device).
	public static void Fresh(bool keepData = false)
	{
		Host.Init();
		Engine.Reset();
		Engine.echoLogs = false;
		if (!keepData)
			DataPath = Path.Combine(Path.GetTempPath(), "jungle-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		// Passed through the environment so the cache file lands in DataPath, where the tests look
		// for it.
		Environment.SetEnvironmentVariable("JUNGLE_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("JUNGLE_PING_ADDRESS", "127.0.0.1");
		// no server yet: the code's fixed addresses go to a closed port of this machine (a Server points them at itself)
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		// Static data from an earlier world is cleared so it cannot stand in for a fresh load.
		LevelData.Instance = null;
		UserProfileData.Instance = null;
		InventoryData.Instance = null;
		GameConstants.PREVIOUS_LEVEL_DATA = "";
	}

	public static string Run(string command) => Host.Run(command);

	// The code's own status lines that it logs at error level; they are not faults.
	static readonly string[] statusLines = { "net Available", "no net Available", "Inside LoadMapscene", "Inside OpenLevelMapScene",
		"Inside ApplicationQuit", "Calling Application Quit", "Setting the Button as interactable...." };

	// What was logged as an error or exception, but the status lines above.
	public static List<string> Errors() => Engine.Errors().Where(e => !statusLines.Contains(e)).ToList();

	/// <summary>
	/// Matches a substring of any message in Engine.logs.
	/// </summary>
	public static bool Logged(string text) => Engine.logs.Any(l => l.message.Contains(text));
}
