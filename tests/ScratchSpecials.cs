using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchSpecials
{
	readonly ITestOutputHelper o;
	public ScratchSpecials(ITestOutputHelper o) { this.o = o; }

	static void Set(LevelData l, int x, int y, TileType t, TileColor c) { Levels.At(l, x, y).tileType = t; Levels.At(l, x, y).tileColor = c; }

	void Play(LevelData level, params (int, int, int, int)[] drags)
	{
		World.Fresh();
		using var server = new Server(Levels.Json(level));
		World.Run("load MainScene");
		Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == 1, 10f));
		foreach (string command in new[] { "press FSMManager/LobbyScreenState/PlayAsGuest", "wait 0.5", "press Levels/1/Button", "wait 0.5", "press LevelInfoPopUp/Play", "wait 0.4", "wait 2.5" })
			World.Run(command);
		o.WriteLine(Host.Board());
		foreach (var (a, b, c, d) in drags)
		{
			World.Run($"drag {a} {b} {c} {d}");
			bool done = Engine.RunUntil(() => !BoardManager.instance.IsShifting, 15f);
			o.WriteLine("done=" + done + " t=" );
			o.WriteLine(Host.Board());
			World.Run("wait 0.5");
			o.WriteLine(Host.Board());
			o.WriteLine("score " + GUIManager.instance.Score + " moves " + GUIManager.instance.MoveCounter);
		}
		o.WriteLine(Host.Log(40, true));
	}

	[Theory]
	[InlineData("H_LINE_BOMB")]
	[InlineData("V_LINE_BOMB")]
	[InlineData("BUBBLE_BOMB_I")]
	public void Line(string type)
	{
		string[] rows = Levels.NoMatchRows();
		rows[8] = "RRGRBYOPR";
		LevelData level = Levels.Level(1, rows);
		Set(level, 0, 0, Enum.Parse<TileType>(type), TileColor.RED);
		Play(level, (3, 0, 2, 0));
	}
}
