/*
 * Holds shared game settings as statics: mutable board size, server-time dictionary and previous
 * scene and level data, plus constants for server URLs, local data file names, scene names, and
 * keys for timestamps and player preferences.
 */
using System.Collections.Generic;

public class GameConstants {
    /// <summary>
    /// Mutable static dictionary that starts empty and is shared by every reader and writer in the
    /// process.
    /// </summary>
    public static Dictionary<string, string> TIME_ON_SERVER = new Dictionary<string, string>();

    /// <summary>
    /// These two are mutable statics, unlike the const 9x9 width and height at the end of the
    /// class.
    /// </summary>
    public static int GAMEPLAY_MAX_TILE_ROW = 9;
    public static int GAMEPLAY_MAX_TILE_COLUMN = 9;
    /// <summary>
    /// Both start as empty strings and can be reassigned at runtime.
    /// </summary>
    public static string PREVIOUS_LOADED_SCENE = "";
    public static string PREVIOUS_LEVEL_DATA = "";

    public const string SERVER_TIME_URL = "http://staging.levelserver.example/servertime";
    public const string SERVER_FETCH_GENERAL_CONFIG_DATA_URL = "http://levelserver.example/get_object_list/6/33/";
    /// <summary>
    /// The staging and production entries hold identical strings, so either choice reaches the same
    /// endpoint.
    /// </summary>
    public const string SERVER_FETCH_LEVEL_DATA_URL_STAGING = "http://203.0.113.10/retrieve_level_json/1";
    public const string SERVER_SEND_LEVEL_DATA_URL_STAGING = "http://203.0.113.10/update_level_json_by_level_id/1";
    public const string SERVER_FETCH_LEVEL_DATA_URL_PRODUCTION = "http://203.0.113.10/retrieve_level_json/1";
    public const string SERVER_SEND_LEVEL_DATA_URL_PRODUCTION = "http://203.0.113.10/update_level_json_by_level_id/1";
    /// <summary>
    /// Unlike the fetch and send URLs above, this one ends with a slash.
    /// </summary>
    public const string SERVER_DELETE_LEVEL_DATA_URL_PRODUCTION = "http://203.0.113.10/delete_level_json_by_level_id/1/";

    public const string CONFIGDATA_SERVER_CODE = "46";
    public const string MAGIC_STRING = "YOUR_MAGIC_STRING";

    public const string LEVEL_DATA_CONFIG_FILE = "jungle010285667351.json";
    public const string USERPROFILE_DATA_FILE = "jungle012377626282.json";
    public const string GAMEPLAY_CONFIG_DATA_FILE = "jungle272373739237.json";
    public const string INVENTORY_DATA_FILE = "jungle272373739200.json";


    public const string MAIN_SCENE = "MainScene";
    public const string GAME_SCENE = "Game";
    public const string LEVEL_EDITOR_SCENE = "LevelEditor";

    public const string LEVEL_DATA_FILE_TIMESTAMP_KEY = "timestamp_lvl_data";
    public const string GAMEPLAY_CONFIG_FILE_TIMESTAMP_KEY = "timestamp_gameplay_config";

    public const string PREFS_LAST_PLAYED_TIME_KEY = "lastPlayedTime";

    public const string PREFS_IS_MUSIC_ON_KEY = "isMusicON";
    public const string PREFS_IS_SOUND_ON_KEY = "isSoundON";


    public const int GAMEPLAY_MAX_TILE_WIDTH = 9;
    public const int GAMEPLAY_MAX_TILE_HEIGHT = 9;

}
