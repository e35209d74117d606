// J1 (level data at start: from the server and cached, or from the cache with the server down) and the starts the README lists.
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LevelsComeFromTheServerAndAreCachedThenFromTheCacheWithTheServerDown()
	{
		World.Fresh();
		// The cache file sits in the data folder that Fresh just created, so its path stays valid
		// after a later Fresh with keepData.
		string cache = Path.Combine(World.DataPath, GameConstants.LEVEL_DATA_CONFIG_FILE);
		using (new Server(Levels.Json(Levels.Level(1, Levels.NoMatchRows()), Levels.Level(2, Levels.NoMatchRows()), Levels.Level(3, Levels.NoMatchRows()))))
		{
			World.Run("load MainScene");
			// Waiting on the file rather than the count also proves the levels were written to
			// disk before the server goes away.
			Assert.True(Engine.RunUntil(() => File.Exists(cache), 10f));
			Assert.Equal(3, LevelManager.instance.levelDataList.Count);
		}
		// Same data folder, but no Server: http_proxy points at a closed local port, so only the
		// cached file can supply the three levels.
		World.Fresh(keepData: true);
		World.Run("load MainScene");
		Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == 3, 10f));
		Assert.Equal(new[] { 1, 2, 3 }, LevelManager.instance.levelDataList.ConvertAll(l => l.levelNo));
		World.Run("press FSMManager/LobbyScreenState/PlayAsGuest");
		World.Run("wait 1");
		// Pressing the guest button should move the FSM from the lobby to the level map.
		Assert.Equal("LevelMapScreenState", GameObject.Find("FSMManager").GetComponent<FSM>().CurrentState.name);
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void AServerAnsweringWithNoLevelsLeavesTheCachedLevels()
	{
		World.Fresh();
		using (new Server(Levels.Json(Levels.Level(1, Levels.NoMatchRows()))))
		{
			World.Run("load MainScene");
			Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == 1, 10f));
		}
		World.Fresh(keepData: true);
		// An empty JSON array counts as an answer; the level count must still come out as 1, from
		// the cache.
		using (new Server("[]"))
		{
			World.Run("load MainScene");
			Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == 1, 10f));
		}
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void EachStartTheReadmeListsRunsWithoutAnError()
	{
		World.Fresh();
		using (new Server(Levels.Json(Levels.Level(1, Levels.NoMatchRows()))))
			foreach (string scene in new[] { "MainScene", "LevelEditor", "LevelGenerator", "CoroutineTest", "TabbedMenu" })
			{
				World.Run("load " + scene);
				World.Run("wait 6");
				// This confirms that the load actually switched to the requested scene.
				Assert.Equal(scene, Engine.activeSceneName);
				Assert.Empty(World.Errors());
			}
	}
}
