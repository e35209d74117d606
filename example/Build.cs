// Scene-building helpers for the example (the Unity player's part): objects, UI widgets, placeholder sprites, prefabs.
using System;
using System.Collections.Generic;
using System.Reflection;
using SeventyOneSquared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Build
{
	// root objects of the scene being built (the host walks them to find inactive objects and list panels)
	public static readonly List<GameObject> roots = new List<GameObject>();

	public static readonly string[] ElementBools = { "bmShake", "btrCreate", "btrFly", "btrflyAtk", "clearScale", "cloudBurst", "cloudScaleUp", "cloudStatic", "matchScale1", "matchScale2", "matchScale3", "whirlShake" };

	static Texture2D texture;
	static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	// A blank placeholder sprite named after what it shows; px pixels square (100 px = 1 world unit).
	public static Sprite Spr(string name, int px = 100)
	{
		if (sprites.TryGetValue(name, out Sprite s))
			return s;
		texture = texture ?? new Texture2D(100, 100, TextureFormat.ARGB32, false);
		s = Sprite.Create(texture, new Rect(0, 0, px, px), new Vector2(0.5f, 0.5f));
		s.name = name;
		return sprites[name] = s;
	}

	public static Sprite[] Sprs(string prefix, int count)
	{
		var list = new Sprite[count];
		for (int i = 0; i < count; i++)
			list[i] = Spr(prefix + (i + 1));
		return list;
	}

	public static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform);
		else
			roots.Add(go);
		if (!active)
			go.SetActive(false);
		return go;
	}

	// AddComponent, with the empty lists, arrays and strings Unity's serializer gives inspector fields.
	public static T Add<T>(this GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		if (c is MonoBehaviour)
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null)
						if (f.FieldType == typeof(string))
							f.SetValue(c, "");
						else if (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1)
							f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
						else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
							f.SetValue(c, Activator.CreateInstance(f.FieldType));
		return c;
	}

	// Sets an inspector field, also a private [SerializeField] one.
	public static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

	public static SpriteRenderer Sr(string name, GameObject parent, Sprite sprite = null)
	{
		var r = Obj(name, parent).Add<SpriteRenderer>();
		r.sprite = sprite;
		return r;
	}

	public static Text Txt(string name, GameObject parent, string text = "")
	{
		var t = Obj(name, parent).Add<Text>();
		t.text = text;
		return t;
	}

	public static Image Img(string name, GameObject parent, Sprite sprite = null)
	{
		var i = Obj(name, parent).Add<Image>();
		i.sprite = sprite;
		return i;
	}

	// A button (Image, Button, "Text" label) whose click runs the calls in order, like Unity's persistent listeners.
	public static Button Btn(string name, GameObject parent, params UnityAction[] calls)
	{
		var go = Obj(name, parent);
		go.Add<Image>().sprite = Spr("Button");
		var b = go.Add<Button>();
		Txt("Text", go, name);
		foreach (UnityAction c in calls)
			b.onClick.AddListener(c);
		return b;
	}

	public static Toggle Tgl(string name, GameObject parent, bool on)
	{
		var go = Obj(name, parent);
		go.Add<Image>();
		var t = go.Add<Toggle>();
		t.isOn = on;
		Txt("Label", go, name);
		return t;
	}

	public static InputField Field(string name, GameObject parent, string text = "")
	{
		var go = Obj(name, parent);
		go.Add<Image>();
		var f = go.Add<InputField>();
		f.text = text;
		return f;
	}

	// A popup: inactive, with its PopUpHandler and the Animator UIManager's Show/Hide triggers play on.
	public static GameObject Popup(string name, GameObject parent)
	{
		var go = Obj(name, parent, false);
		Engine.AddAnimatorParameters(go.Add<Animator>(), AnimatorControllerParameterType.Trigger, "Show", "Hide");
		go.Add<PopUpHandler>();
		return go;
	}

	// Three star slots, each with its filled star as child 0.
	public static GameObject Stars(string name, GameObject parent)
	{
		var stars = Obj(name, parent);
		for (int i = 1; i <= 3; i++)
			Img("Fill", Img("Star" + i, stars, Spr("StarSlot")).gameObject, Spr("Star")).gameObject.SetActive(false);
		return stars;
	}

	// ---- prefabs (assets: built once, kept across scene loads) ----

	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	// A prefab asset, made once by make and kept across scene loads.
	public static GameObject Prefab(string name, Action<GameObject> make)
	{
		if (prefabs.TryGetValue(name, out GameObject p))
			return p;
		p = prefabs[name] = Engine.NewPrefab(name);
		make(p);
		return p;
	}

	// The board tile: Tile with "Background" (its size sets the cell size: 1 unit), "Crystal", "Element", "Ice", "Overlay", "HiddenGem", "Animated".
	public static GameObject TilePrefab() => Prefab("Tile", p =>
	{
		Sr("Background", p, Spr("TileBackground"));
		Sr("Crystal", p);
		Engine.AddAnimatorParameters(Sr("Element", p).gameObject.Add<Animator>(), AnimatorControllerParameterType.Bool, ElementBools);
		foreach (string n in new[] { "Ice", "Overlay", "HiddenGem" })
			Sr(n, p);
		Obj("Animated", p).Add<Animated>();
		p.Add<BoxCollider>();
		var t = p.Add<Tile>();
		t.ice = Spr("ICE");
		t.crystalLayers = Sprs("CRYSTAL_", 3);
		t.stoneLayers = Sprs("STONE_", 5);
	});

	// The moving copy of a tile that swap, drop and special animations use.
	public static GameObject DummyTilePrefab() => Prefab("DummyTile", p =>
	{
		p.Add<SpriteRenderer>();
		Engine.AddAnimatorParameters(p.Add<Animator>(), AnimatorControllerParameterType.Bool, ElementBools);
	});

	public static GameObject EditorTilePrefab() => Prefab("EditorTile", p =>
	{
		foreach (string n in new[] { "Background", "Crystal", "Element", "Ice" })
			Sr(n, p);
		p.Add<LevelEditorTile>();
	});

	// The level editor's grid cell (0.8 units), a hit target for the editor's mouse ray.
	public static GameObject CellPrefab() => Prefab("Cell", p =>
	{
		p.Add<SpriteRenderer>().sprite = Spr("Cell", 80);
		p.Add<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0);
	});

	// A prefab of one renderer showing sprite.
	public static GameObject SpritePrefab(string name) => Prefab(name, p => p.Add<SpriteRenderer>().sprite = Spr(name));

	// Particle prefabs the code loads by path: "Effects/...", "CandyAnimations/<COLOR>_BALL|_SPLASH1", "LineAnimations/<COLOR>_LINEV|_LINEH".
	public static void RegisterEffects()
	{
		var paths = new List<string>();
		foreach (string n in new[] { "DUST", "CRYSTAL", "STONE", "ICE", "WHIRLPOOL", "STAR", "STAR_EFFECT", "CLOUD_EFFECT", "CLOUD_GLOW_EFFECT", "LIGHTNING_STAR", "StarHigh", "CLOUD_SHOWER" })
			paths.Add("Effects/" + n);
		foreach (string c in Enum.GetNames(typeof(TileColor)))
		{
			foreach (string n in new[] { "STAR_GRAVITY_", "LIGHTNING_CREATION1_", "LIGHTNING_CREATION2_" })
				paths.Add("Effects/" + n + c);
			paths.Add("CandyAnimations/" + c + "_BALL");
			paths.Add("CandyAnimations/" + c + "_SPLASH1");
			paths.Add("LineAnimations/" + c + "_LINEV");
			paths.Add("LineAnimations/" + c + "_LINEH");
		}
		foreach (string path in paths)
			Engine.RegisterPrefab(path, Prefab(path, p =>
			{
				p.name = path.Substring(path.IndexOf('/') + 1);
				p.Add<MeshRenderer>();
				p.Add<PDUnity>();
			}));
	}

	// Sprites for every tile type and colour (BoardManager.spriteTypes), named "TYPE_COLOR"; the colourless one first.
	public static SpriteType[] TileSprites()
	{
		var list = new List<SpriteType>();
		foreach (TileType t in Enum.GetValues(typeof(TileType)))
			if (t != TileType.NIL)
				foreach (TileColor c in Enum.GetValues(typeof(TileColor)))
					list.Add(new SpriteType { type = t, color = c, sprite = Spr(t + "_" + c) });
		return list.ToArray();
	}

	public static GlowSpriteType[] GlowSprites()
	{
		var list = new List<GlowSpriteType>();
		foreach (SpriteType s in TileSprites())
			list.Add(new GlowSpriteType { type = s.type, color = s.color, sprite = Spr(s.sprite.name + "_GLOW") });
		return list.ToArray();
	}

	// The audio sources SFXManager plays, one per Clip value in order.
	public static void Sfx()
	{
		GameObject go = Obj("SFXManager");
		go.Add<SFXManager>();
		foreach (string clip in Enum.GetNames(typeof(Clip)))
			go.Add<AudioSource>();
	}
}
