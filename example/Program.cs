// The example's entry point (the Unity player): dotnet run --project example -- MainScene|Game|LevelEditor
// Loads the scene, runs frames, then reads commands (see Host) from standard input, one a line, and prints the results.
using System;
using UnityEngine;

Host.Init();
Engine.echoLogs = true;
var host = new Host();
Console.Write(host.Run("load " + (args.Length > 0 ? args[0] : GameConstants.MAIN_SCENE)));
Engine.Run(0.1f);
string line;
while (!Engine.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
	Console.Write(host.Run(line));
