// The example's entry point (the Unity player): dotnet run --project example -- MainScene|LevelEditor|LevelGenerator|CoroutineTest|TabbedMenu
// Loads the scene, runs frames, then reads commands (see Host) from standard input, one a line, and prints the results.
using System;
using UnityEngine;

// The code's server addresses go to the level server stand-in on this machine (its default port) unless http_proxy says where.
if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("http_proxy")))
	Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:5055");
Host.Init();
Engine.echoLogs = true;
var host = new Host();
Console.Write(host.Run("load " + (args.Length > 0 ? args[0] : GameConstants.MAIN_SCENE)));
Engine.Run(0.1f);
string line;
while (!Engine.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
	Console.Write(host.Run(line));
