// The scene "Game" (GameConstants.GAME_SCENE): the gameplay screen alone, where the level editor plays the level in
// LevelData.Instance; its way out leads back to the editor (UIManager.backToLevelEditor).
using UnityEngine;
using static Build;

public static class GameScene
{
	public static void Build()
	{
		MainScene.Camera();
		PowerUpHandler pu = MainScene.Managers();
		UIManager ui = Obj("UIManager").Add<UIManager>();
		GameObject fsm = Obj("FSMManager");
		fsm.Add<FSM>();
		MainScene.Gameplay(Obj("MainGamePlayScreenState", fsm), ui, pu, true);
		MainScene.Popups(ui, pu, false);
	}
}
