// The command interpreter of the example (the Unity player's part): registers the scenes and turns typed commands
// into input, frames and printed state. Program.cs reads the commands from standard input; tests call Run directly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
	static bool registered;

	// Registers the scenes "MainScene", "Game", "LevelEditor", "LevelGenerator", "CoroutineTest" and "TabbedMenu" and the prefabs loaded by path.
	public static void Init()
	{
		if (registered)
			return;
		registered = true;
		Build.RegisterEffects();
		Register(GameConstants.MAIN_SCENE, MainScene.Build);
		Register(GameConstants.GAME_SCENE, GameScene.Build);
		Register(GameConstants.LEVEL_EDITOR_SCENE, LevelEditorScene.Build);
		// the Game scene with the level generator (a developer's tool: its sample level goes to LevelManager)
		Register("LevelGenerator", () =>
		{
			GameScene.Build();
			Build.Obj("LevelGenerator").Add<LevelGenerator>();
		});
		// a developer's test scene: CroutineTest on a dummy tile sets its animator flags, 10 s later logs and clears them
		Register("CoroutineTest", () =>
		{
			MainScene.Camera();
			GameObject tile = Build.Obj("DummyTile");
			tile.Add<SpriteRenderer>().sprite = Build.Spr("BASIC_ELEMENT_RED");
			Engine.AddAnimatorParameters(tile.Add<Animator>(), AnimatorControllerParameterType.Bool, Build.ElementBools);
			Build.Obj("CroutineTest").Add<CroutineTest>().dummyTile = tile.transform;
		});
		// two tabs, each a Toggle with TabbedMenuScript showing its "Background" image hilight while on, normal while off
		Register("TabbedMenu", () =>
		{
			MainScene.Camera();
			GameObject menu = Build.Obj("TabbedMenu");
			for (int i = 1; i <= 2; i++)
			{
				Toggle tab = Build.Tgl("Tab" + i, menu, i == 1);
				TabbedMenuScript script = tab.gameObject.Add<TabbedMenuScript>();
				script.targetSprite = Build.Img("Background", tab.gameObject).gameObject;
				script.parent = menu;
				script.normal = Build.Spr("TabNormal");
				script.hilight = Build.Spr("TabHilight");
			}
		});
	}

	static void Register(string name, Action build) => Engine.RegisterScene(name, () =>
	{
		Build.roots.Clear();
		build();
	});

	// Runs one command line and returns what it prints ("" for an input command that went through).
	public string Run(string commandLine)
	{
		string[] a = commandLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0)
			return "";
		try
		{
			switch (a[0])
			{
				case "press": return Press(Rest(commandLine, 1));
				case "drag": return Drag(Cell(a[1], a[2]), Cell(a[3], a[4]), 5);
				case "tap": return Drag(Cell(a[1], a[2]), Cell(a[1], a[2]), 0);
				case "click": return Drag(Px(a[1], a[2]), Px(a[1], a[2]), 0);
				case "type": return Type(a[1], Rest(commandLine, 2));
				case "key":
					Engine.PressKey(Enum.Parse<KeyCode>(a[1], true));
					Engine.Frame();
					return "";
				case "wait":
					Engine.Run(float.Parse(a[1], CultureInfo.InvariantCulture));
					return "";
				case "load":
					Engine.LoadScene(a[1]);
					Engine.Frame();
					return "";
				case "state": return State();
				case "log": return Log(40, true);
				case "quit": return "";
				default: return "error: unknown command " + a[0] + "\n";
			}
		}
		catch (Exception e)
		{
			return "error: " + e.GetType().Name + ": " + e.Message + " (" + commandLine.Trim() + ")\n  " + e.StackTrace?.Split('\n')[0].Trim() + "\n";
		}
	}

	static string Rest(string line, int skip)
	{
		string rest = line.Trim();
		for (int i = 0; i < skip; i++)
			rest = rest.IndexOf(' ') < 0 ? "" : rest.Substring(rest.IndexOf(' ') + 1).TrimStart();
		return rest;
	}

	// ---- finding objects ----

	static IEnumerable<Transform> Walk(Transform t)
	{
		yield return t;
		foreach (Transform c in t)
			foreach (Transform d in Walk(c))
				yield return d;
	}

	static IEnumerable<Transform> All() => Build.roots.Where(r => r != null).SelectMany(r => Walk(r.transform));

	public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

	// GameObject.Find's path; an inactive object is found by walking from the scene's roots, to say so.
	static GameObject Find(string path, out string error)
	{
		error = null;
		GameObject go = GameObject.Find(path);
		if (go != null)
			return go;
		string p = "/" + path.TrimStart('/');
		bool rooted = path.StartsWith("/");
		Transform hit = All().FirstOrDefault(t => rooted ? "/" + PathOf(t) == p : ("/" + PathOf(t)).EndsWith(p));
		error = "error: " + path + (hit == null ? " not found\n" : " is inactive\n");
		return null;
	}

	// ---- input ----

	string Press(string path)
	{
		GameObject go = Find(path, out string error);
		if (go == null)
			return error;
		Button b = go.GetComponent<Button>();
		Toggle t = go.GetComponent<Toggle>();
		if (b == null && t == null)
			return "error: " + path + " has no Button or Toggle\n";
		if (!(b != null ? b.interactable : t.interactable))
			return "error: " + path + " is not interactable\n";
		Guard(() =>
		{
			if (b != null)
				b.onClick.Invoke();
			else
				t.isOn = !t.isOn;
		});
		Engine.Frame();
		return "";
	}

	string Type(string path, string text)
	{
		GameObject go = Find(path, out string error);
		if (go == null)
			return error;
		InputField f = go.GetComponent<InputField>();
		if (f != null)
			Guard(() =>
			{
				f.text = text;
				f.onEndEdit.Invoke(text);
			});
		else if (go.GetComponent<Text>() != null)
			go.GetComponent<Text>().text = text;
		else
			return "error: " + path + " has no InputField or Text\n";
		Engine.Frame();
		return "";
	}

	// An exception in a UI handler is logged, as Unity's event system does.
	static void Guard(Action a)
	{
		try
		{
			a();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	// A board cell's screen point: its tile's world position through the main camera.
	static Vector3 Cell(string x, string y)
	{
		GameObject tile = BoardManager.instance.tiles[int.Parse(x), int.Parse(y)];
		return Camera.main.WorldToScreenPoint(tile.transform.position);
	}

	static Vector3 Px(string x, string y) => new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0);

	// Presses the mouse at from, moves it to to over steps frames and releases it there.
	static string Drag(Vector3 from, Vector3 to, int steps)
	{
		Engine.mousePosition = from;
		Engine.mouseHeld = true;
		Engine.Frame();
		for (int i = 1; i <= steps; i++)
		{
			Engine.mousePosition = Vector3.Lerp(from, to, (float)i / steps);
			Engine.Frame();
		}
		Engine.mouseHeld = false;
		Engine.Frame();
		return "";
	}

	// ---- printing ----

	static readonly string[] TypeShort = { "--", "EL", "CA", "B1", "B2", "HP", "WO", "FL", "WP", "VL", "HL", "BF", "PA", "EM", "EB", "RA", "CO", "CR", "GB", "AC", "MP", "CT", "BL", "MC", "LR", "LC", "ST" };
	static readonly string[] ColorShort = { "-", "R", "G", "B", "Y", "O", "P", "L", "M", "N" };

	// TYPE:COLOR in short forms; then i (ice), cN (crystal layers), sN (stone layers), x (blocker), r (rabbit path)
	// and, where the element's sprite is not the one of TYPE and COLOR, "=sprite".
	static string CellText(TileType type, TileColor color, bool ice, int crystal, int stone, bool blocker, bool rabbit, Sprite sprite, bool checkSprite)
	{
		var sb = new StringBuilder(TypeShort[(int)type] + ":" + ColorShort[(int)color]);
		if (ice) sb.Append('i');
		if (crystal > 0) sb.Append('c').Append(crystal);
		if (type == TileType.STONE) sb.Append('s').Append(stone);
		if (blocker) sb.Append('x');
		if (rabbit) sb.Append('r');
		if (checkSprite && (sprite == null ? "" : sprite.name) != type + "_" + color)
			sb.Append('=').Append(sprite == null ? "none" : sprite.name);
		return sb.ToString();
	}

	public static string Board()
	{
		var sb = new StringBuilder();
		BoardManager bm = BoardManager.instance;
		GameBoardItemsManager editor = Camera.main.GetComponent<GameBoardItemsManager>();
		if (editor != null)
		{
			int cols = GameConstants.GAMEPLAY_MAX_TILE_COLUMN;
			sb.Append("editor grid ").Append(GameConstants.GAMEPLAY_MAX_TILE_ROW).Append('x').Append(cols).Append(" (row 0 first)\n");
			for (int i = 0; i < editor.boardItemsPlacedDict.Count; i++)
			{
				LevelEditorTile t = editor.boardItemsPlacedDict[i].GetComponent<LevelEditorTile>();
				sb.Append(CellText(t.type, t.color, t.hasIce, t.crystalLayer, t.stoneLayer, t.isBlocker, t.isRabbitPath, null, false));
				sb.Append((i + 1) % cols == 0 ? "\n" : " ");
			}
		}
		else if (bm != null && bm.isActiveAndEnabled && bm.tiles != null)
		{
			sb.Append("board ").Append(bm.xSize).Append('x').Append(bm.ySize).Append(" (top row first, x left to right)\n");
			for (int y = bm.ySize - 1; y >= 0; y--)
			{
				for (int x = 0; x < bm.xSize; x++)
				{
					Tile t = bm.tiles[x, y] != null ? bm.tiles[x, y].GetComponent<Tile>() : null;
					sb.Append(x > 0 ? " " : "").Append(t == null ? "??" : CellText(t.type, t.color, t.hasIce, t.crystalLayer, t.stoneLayer, t.isBlocker, t.isRabbitPath, t.transform.Find("Element").GetComponent<SpriteRenderer>().sprite, true));
				}
				sb.Append('\n');
			}
		}
		return sb.ToString();
	}

	// The board (or editor grid), the active texts (not a button's own label, nor a locked button's), input fields,
	// toggles and their images' sprites, the active panels and popups, and the last log lines.
	public static string State()
	{
		var sb = new StringBuilder(Board());
		sb.Append("texts:\n");
		foreach (Transform t in All().Where(t => t.gameObject.activeInHierarchy))
		{
			Text text = t.GetComponent<Text>();
			InputField field = t.GetComponent<InputField>();
			Toggle toggle = t.GetComponent<Toggle>();
			Image image = t.GetComponent<Image>();
			Selectable owner = t.parent != null ? t.parent.GetComponent<Selectable>() : null;
			if (text != null && (owner == null || owner.interactable && text.text != t.parent.name))
				sb.Append("  ").Append(PathOf(t)).Append(" = ").Append(text.text).Append('\n');
			else if (field != null)
				sb.Append("  ").Append(PathOf(t)).Append(" = ").Append(field.text).Append(" (input)\n");
			else if (image != null && owner is Toggle)
				sb.Append("  ").Append(PathOf(t)).Append(" = ").Append(image.sprite == null ? "none" : image.sprite.name).Append(" (image)\n");
			else if (toggle != null)
				sb.Append("  ").Append(PathOf(t)).Append(toggle.isOn ? " (on)\n" : " (off)\n");
		}
		sb.Append("panels: ").Append(string.Join(", ", All().Where(t => t.gameObject.activeInHierarchy && IsPanel(t.name)).Select(PathOf))).Append('\n');
		return sb.Append(Log(15, false)).ToString();
	}

	static string Cut(string s) => s.Length > 300 ? s.Substring(0, 300) + "..." : s;

	static bool IsPanel(string name)
	{
		string n = name.ToLowerInvariant();
		return (n.Contains("popup") || n.Contains("panel")) && !n.EndsWith("canvas") || n.EndsWith("state");
	}

	// The last count log lines; full: with the whole message (an exception's stack lines), else its first line.
	public static string Log(int count, bool full)
	{
		var sb = new StringBuilder("log:\n");
		lock (Engine.logs)
			foreach (var l in Engine.logs.Skip(Math.Max(0, Engine.logs.Count - count)))
				sb.Append("  [").Append(l.type).Append("] ").Append(full ? string.Join("\n    ", l.message.Split('\n').Select(Cut)) : Cut(l.message.Split('\n')[0])).Append('\n');
		return sb.ToString();
	}
}
