using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class PowerUpsTests
{
	const string Gui = "FSMManager/MainGamePlayScreenState/GUIManager/";
	readonly ITestOutputHelper o;
	public PowerUpsTests(ITestOutputHelper o) { this.o = o; }

	static void Play(LevelData level, params string[] boosters)
	{
		World.Run("load MainScene");
		Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == 1, 10f));
		foreach (string c in new[] { "press FSMManager/LobbyScreenState/PlayAsGuest", "wait 0.5", "press Levels/1/Button", "wait 0.5" })
			Assert.Equal("", World.Run(c));
		foreach (string b in boosters)
			Assert.Equal("", World.Run("press PopupCanvas/LevelInfoPopUp/" + b));
		Assert.Equal("", World.Run("press LevelInfoPopUp/Play"));
		World.Run("wait 3");
	}

	static string[] OneMoveRows()
	{
		string[] rows = Levels.NoMatchRows();
		rows[8] = "RRGRBYOPR";
		return rows;
	}

	[Fact]
	public void Explore()
	{
		World.Fresh();
		using var server = new Server(Levels.Json(Levels.Level(1, OneMoveRows())));
		Play(Levels.Level(1, OneMoveRows()));
		o.WriteLine(Host.Board());
		o.WriteLine(World.Run("press " + Gui + "HUD/Shovel"));
		o.WriteLine(World.Run("tap 4 4"));
		World.Run("wait 3");
		o.WriteLine(Host.Board());
		o.WriteLine(World.Run("state"));
		o.WriteLine(string.Join("\n", World.Errors()));
		o.WriteLine(World.Run("log"));
	}
}
