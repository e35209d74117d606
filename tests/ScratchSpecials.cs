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
			float t0 = Time.time;
			var seen = new System.Collections.Generic.HashSet<GameObject>();
			bool[,] cleared = new bool[9, 9];
			BoardManager bm = BoardManager.instance;
			while (bm.IsShifting && Time.time - t0 < 30)
			{
				Engine.Frame();
				foreach (Transform t in bm.dummyParent)
					if (seen.Add(t.gameObject) && t.gameObject != AnimationHandler.instance.clickedDummy && t.gameObject != AnimationHandler.instance.swappedDummy)
						for (int x = 0; x < bm.xSize; x++)
							for (int y = 0; y < bm.ySize; y++)
								if (Vector3.Distance(bm.tiles[x, y].transform.position, t.position) < 0.5f)
									cleared[x, y] = true;
			}
			var sb = new System.Text.StringBuilder();
			for (int y = 8; y >= 0; y--) { for (int x = 0; x < 9; x++) sb.Append(cleared[x, y] ? 'X' : '.'); sb.Append('\n'); }
			o.WriteLine(sb.ToString());
			o.WriteLine("done=" + !bm.IsShifting + " t=" + (Time.time - t0));
			o.WriteLine(Host.Board());
			World.Run("wait 1");
			o.WriteLine(Host.Board());
			o.WriteLine("score " + GUIManager.instance.Score + " moves " + GUIManager.instance.MoveCounter + " counter " + BoardManager.instance.coroutineCounter);
		}
		o.WriteLine(string.Join("\n", World.Errors()));
	}

	[Theory]
	[InlineData("H_LINE_BOMB")]
	[InlineData("V_LINE_BOMB")]
	[InlineData("BUBBLE_BOMB_I")]
	[InlineData("BUTTERFLY")]
	[InlineData("CANDY")]
	public void Line(string type)
	{
		string[] rows = Levels.NoMatchRows();
		rows[8] = "RRGRBYOPR";
		LevelData level = Levels.Level(1, rows);
		level.boardElementsFrequency.Clear();
		level.boardElementsFrequency.Add(new ElementsProbability { collectionType = TileType.BASIC_ELEMENT, collectionColor = TileColor.NIL, probability = 10 });
		Set(level, 0, 0, Enum.Parse<TileType>(type), TileColor.RED);
		Play(level, (3, 0, 2, 0));
	}

	[Theory]
	[InlineData("CANDY", "RED", "BASIC_ELEMENT", "BLUE")]
	[InlineData("CANDY", "RED", "PAW", "NIL")]
	[InlineData("CANDY", "RED", "CANDY", "BLUE")]
	[InlineData("CANDY", "RED", "H_LINE_BOMB", "BLUE")]
	[InlineData("CANDY", "RED", "BUBBLE_BOMB_I", "BLUE")]
	[InlineData("CANDY", "RED", "WHIRLPOOL", "NIL")]
	[InlineData("CANDY", "RED", "BUTTERFLY", "BLUE")]
	[InlineData("WHIRLPOOL", "NIL", "BASIC_ELEMENT", "BLUE")]
	[InlineData("WHIRLPOOL", "NIL", "PAW", "NIL")]
	[InlineData("WHIRLPOOL", "NIL", "BUBBLE_BOMB_I", "BLUE")]
	[InlineData("WHIRLPOOL", "NIL", "V_LINE_BOMB", "BLUE")]
	[InlineData("WHIRLPOOL", "NIL", "WHIRLPOOL", "NIL")]
	[InlineData("WHIRLPOOL", "NIL", "BUTTERFLY", "BLUE")]
	[InlineData("BUBBLE_BOMB_I", "RED", "V_LINE_BOMB", "BLUE")]
	[InlineData("BUBBLE_BOMB_I", "RED", "H_LINE_BOMB", "BLUE")]
	[InlineData("H_LINE_BOMB", "RED", "V_LINE_BOMB", "BLUE")]
	[InlineData("H_LINE_BOMB", "RED", "H_LINE_BOMB", "BLUE")]
	[InlineData("BUBBLE_BOMB_I", "RED", "BUBBLE_BOMB_I", "BLUE")]
	[InlineData("BUBBLE_BOMB_I", "RED", "BUTTERFLY", "BLUE")]
	[InlineData("H_LINE_BOMB", "RED", "BUTTERFLY", "BLUE")]
	[InlineData("BUTTERFLY", "RED", "BUTTERFLY", "BLUE")]
	public void Combo(string ta, string ca, string tb, string cb)
	{
		LevelData level = Levels.Level(1, Levels.NoMatchRows());
		level.boardElementsFrequency.Clear();
		level.boardElementsFrequency.Add(new ElementsProbability { collectionType = TileType.BASIC_ELEMENT, collectionColor = TileColor.NIL, probability = 10 });
		Set(level, 4, 4, Enum.Parse<TileType>(ta), Enum.Parse<TileColor>(ca));
		Set(level, 5, 4, Enum.Parse<TileType>(tb), Enum.Parse<TileColor>(cb));
		Play(level, (4, 4, 5, 4));
	}
}
