/// <summary>
/// FSM.ChangeState looks up a child object named exactly like each value.
/// </summary>
public enum FiniteStateList
{
	LobbyScreenState, LevelMapScreenState, MainGamePlayScreenState
}
