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

	public static void Fresh()
	{
		Host.Init();
		Engine.Reset();
		Engine.echoLogs = false;
		DataPath = Path.Combine(Path.GetTempPath(), "jungle-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("JUNGLE_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("JUNGLE_PING_ADDRESS", "127.0.0.1");
		LevelData.Instance = null;
		UserProfileData.Instance = null;
		InventoryData.Instance = null;
		GameConstants.PREVIOUS_LEVEL_DATA = "";
	}

	public static string Run(string command) => Host.Run(command);

	public static List<string> Errors() => Engine.Errors();

	public static bool Logged(string text) => Engine.logs.Any(l => l.message.Contains(text));
}
