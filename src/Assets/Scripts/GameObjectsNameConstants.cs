/// <summary>
/// Groups constant object-name strings: the managers group, three manager names, the FSM manager
/// and the board elements parent.
/// </summary>
public class GameObjectsNameConstants
{
    public const string MANAGERS = "[Managers]";
    public const string FILE_MANAGER = "FileManager";
    public const string LEVEL_MANAGER = "LevelManager";
    public const string SERVER_SIDE_MANAGER = "ServerSideManager";

    public const string MAIN_FSM = "FSMManager";

    public const string BOARD_ELEMENTS_PARENT = "GameBoardElements";
}
