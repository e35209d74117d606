using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchSpecials
{
	readonly ITestOutputHelper o;
	public ScratchSpecials(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void LineButterfly()
	{
		for (int run = 0; run < 150; run++)
		{
		World.Fresh();
		LevelData level = Levels.Level(1, Levels.NoMatchRows());
		level.boardElementsFrequency = new System.Collections.Generic.List<ElementsProbability> { new ElementsProbability { collectionType = TileType.BASIC_ELEMENT, collectionColor = TileColor.NIL, probability = 10 } };
		(Levels.At(level, 4, 4).tileType, Levels.At(level, 4, 4).tileColor) = (TileType.H_LINE_BOMB, TileColor.RED);
		(Levels.At(level, 5, 4).tileType, Levels.At(level, 5, 4).tileColor) = (TileType.BUTTERFLY, TileColor.BLUE);
		using var server = new Server(Levels.Json(level));
		World.Run("load MainScene");
		Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == 1, 10f));
		foreach (string command in new[] { "press FSMManager/LobbyScreenState/PlayAsGuest", "wait 0.5", "press Levels/1/Button", "wait 0.5", "press LevelInfoPopUp/Play", "wait 3" })
			World.Run(command);
		UnityEngine.Random.InitState(run);
		World.Run("drag 4 4 5 4");
		var bm = BoardManager.instance;
		string last = ""; var log = new System.Text.StringBuilder();
		float t0 = Time.time;
		while (bm.IsShifting) { Engine.Frame(); string now = string.Join(" ", bm.tiles.Cast<GameObject>().Select(g => g.GetComponent<Tile>()).Where(t => t.type == TileType.H_LINE_BOMB || t.type == TileType.V_LINE_BOMB || t.type == TileType.BUTTERFLY).Select(t => $"{t.type}@{t.coordX},{t.coordY}")) + " c=" + bm.coroutineCounter + " r4=" + string.Join("", Enumerable.Range(0, 9).Select(x => bm.tiles[x, 4].GetComponent<Tile>().render.sprite == null ? "." : "X")); if (now != last) log.AppendLine((Time.time - t0).ToString("F2") + " " + now); last = now; }
		string r4 = log.ToString();
		bool ok = r4.Contains("r4=.........") || r4.Contains("r4=X........") ;
		o.WriteLine("RUN " + run + "\n" + log);
		}
	}
}
