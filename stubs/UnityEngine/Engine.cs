// Stand-in for the Unity engine (the player loop; static class Engine is the host API, not Unity API): plain implementation for running the game's scripts here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 0.02f;

		// ---- host-visible state ----
		public static List<(LogType type, string message)> logs = new List<(LogType type, string message)>();
		public static bool echoLogs = true;
		public static bool quitRequested;
		public static Vector3 mousePosition;
		public static bool mouseHeld;
		public static List<(Rect rect, string text)> guiLabels = new List<(Rect rect, string text)>();
		public static string activeSceneName = "";

		// ---- internal state ----
		internal static int frameCount;
		internal static double time;
		internal static double unscaledTime;
		internal static float timeScale = 1f;
		internal static bool inFrame;
		internal static bool building;
		internal static int suspendActivation;
		internal static int networkPending;
		internal static bool frameHeld, prevFrameHeld;
		internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();

		static long objectCounter;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Component> engineComponents = new List<Component>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object obj, double due)>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static string pendingScene;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public int frame;
		}

		// ================= host API =================

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		// Destroys every object not marked DontDestroyOnLoad, then runs the scene's builder. Awake/OnEnable of
		// components created while it runs are deferred and run afterwards, in creation order, for active objects.
		// Called during a frame (by game code), the load happens at the end of that frame, like Unity.
		public static void LoadScene(string name)
		{
			if (inFrame)
			{
				pendingScene = name;
				return;
			}
			DoLoadScene(name);
		}

		// An asset object: not in the scene (not found by Find, no Awake/Update), survives scene loads.
		// Objects parented under it (SetParent) belong to it; parent them before adding components.
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefabRoot = true;
			return go;
		}

		public static void RegisterPrefab(string path, GameObject prefab) => prefabs[path] = prefab;

		public static void PressKey(KeyCode key) => pendingKeys.Add(key);

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.IsAlive && mb.enableCalled)
					Call(mb, "OnApplicationPause", new object[] { paused });
		}

		// Declares animator parameters (what the animator controller asset holds in Unity).
		public static void AddAnimatorParameters(Animator animator, AnimatorControllerParameterType type, params string[] names)
		{
			foreach (string n in names)
				animator.Declare(n, type);
		}

		// Messages of the logs of type Error, Exception or Assert.
		public static List<string> Errors()
		{
			var list = new List<string>();
			lock (logs)
				foreach (var l in logs)
					if (l.type == LogType.Error || l.type == LogType.Exception || l.type == LogType.Assert)
						list.Add(l.message);
			return list;
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < n; i++)
				Frame();
		}

		public static bool RunUntil(Func<bool> cond, float maxSeconds)
		{
			double end = unscaledTime + maxSeconds - 1e-6;
			while (!cond())
			{
				if (unscaledTime >= end)
					return false;
				Frame();
			}
			return true;
		}

		// Destroys everything (also DontDestroyOnLoad objects; prefabs stay) as a quitting player does, with OnDisable and
		// OnDestroy, then clears logs, time, input, PlayerPrefs cache.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.isDestroyed && !go.IsAsset && go.transform.parent == null)
					DestroyNow(go);
			foreach (GameObject go in objects.ToArray())
			{
				if (go.isDestroyed || go.IsAsset)
					continue;
				go.isDestroyed = true;
				foreach (Component c in go.components)
				{
					c.isDestroyed = true;
					if (c is MonoBehaviour mb)
						mb.coroutines.Clear();
				}
			}
			objects.RemoveAll(g => g.isDestroyed);
			behaviours.RemoveAll(b => b.isDestroyed);
			engineComponents.RemoveAll(b => b.isDestroyed);
			Coroutines.Clear();
			pendingDestroys.Clear();
			invokes.Clear();
			pendingScene = null;
			lock (logs)
				logs.Clear();
			guiLabels.Clear();
			frameCount = 0;
			time = 0;
			unscaledTime = 0;
			timeScale = 1f;
			inFrame = false;
			building = false;
			suspendActivation = 0;
			mousePosition = Vector3.zero;
			mouseHeld = false;
			frameHeld = prevFrameHeld = false;
			pendingKeys.Clear();
			frameKeys.Clear();
			quitRequested = false;
			activeSceneName = "";
			Camera.defaultCamera = null;
			PlayerPrefs.ClearCache();
		}

		// One frame: Start for new components, Update, Invoke, coroutines, OnGUI, end-of-frame coroutines, destroys.
		public static void Frame()
		{
			if (inFrame)
				throw new InvalidOperationException("Engine.Frame called inside a frame");
			inFrame = true;
			try
			{
				WaitForNetwork();
				frameCount++;
				// Every frame advances time by exactly 0.02 seconds scaled by timeScale, while
				// Unity's deltaTime follows the real length of each frame. With timeScale 0.5, ten
				// frames add 0.1 to time and 0.2 to unscaledTime.
				time += FrameTime * timeScale;
				unscaledTime += FrameTime;
				prevFrameHeld = frameHeld;
				frameHeld = mouseHeld;
				frameKeys = pendingKeys;
				pendingKeys = new HashSet<KeyCode>();

				for (int pass = 0; pass < 4; pass++)
				{
					bool any = false;
					foreach (MonoBehaviour mb in behaviours.ToArray())
					{
						if (!mb.IsAlive || !mb.enableCalled || mb.startCalled)
							continue;
						mb.startCalled = true;
						any = true;
						Call(mb, "Start");
					}
					if (!any)
						break;
				}

				// Unity calls FixedUpdate before Update, but this frame loop calls no FixedUpdate,
				// so code placed there doesn't run from here.
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb.IsAlive && mb.enableCalled && mb.startCalled)
						Call(mb, "Update");

				foreach (InvokeEntry e in invokes.ToArray())
				{
					if (e.due > time + 1e-6 || e.frame >= frameCount || !invokes.Contains(e))
						continue;
					invokes.Remove(e);
					if (e.owner.IsAlive)
						Call(e.owner, e.method);
				}

				Coroutines.RunFrame();

				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb.IsAlive && mb.enableCalled && mb.startCalled)
						Call(mb, "LateUpdate");

				guiLabels.Clear();
				// OnGUI runs once per frame here and carries no GUI event. Unity calls it several
				// times a frame, once for each GUI event such as layout, repaint and input.
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb.IsAlive && mb.enableCalled)
						Call(mb, "OnGUI");

				// destroys happen after the frame's Updates and before its end (Unity: before rendering)
				foreach (var d in pendingDestroys.ToArray())
				{
					if (d.due > time + 1e-6)
						continue;
					pendingDestroys.Remove(d);
					DestroyNow(d.obj);
				}

				Coroutines.RunEndOfFrame();
			}
			finally
			{
				inFrame = false;
			}
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				DoLoadScene(s);
			}
			objects.RemoveAll(g => g.isDestroyed);
			behaviours.RemoveAll(b => b.isDestroyed);
			engineComponents.RemoveAll(b => b.isDestroyed);
		}

		static void WaitForNetwork()
		{
			if (Volatile.Read(ref networkPending) <= 0)
				return;
			Stopwatch sw = Stopwatch.StartNew();
			while (Volatile.Read(ref networkPending) > 0 && sw.ElapsedMilliseconds < 20)
				Thread.Sleep(1);
		}

		// ================= internals =================

		internal static long RegisterObject(GameObject go)
		{
			objects.Add(go);
			return ++objectCounter;
		}

		internal static void RegisterComponent(Component c)
		{
			if (c is MonoBehaviour mb)
				behaviours.Add(mb);
			else
				engineComponents.Add(c);
		}

		internal static List<GameObject> AllObjects => objects;

		// Live scene objects (not prefab assets), in creation order.
		internal static List<GameObject> SceneObjects()
		{
			var list = new List<GameObject>(objects.Count);
			foreach (GameObject go in objects)
				if (!go.isDestroyed && !go.IsAsset)
					list.Add(go);
			return list;
		}

		// Live engine components (not MonoBehaviours) on scene objects, of type T, in creation order.
		internal static List<T> SceneComponents<T>() where T : Component
		{
			var list = new List<T>();
			foreach (Component c in engineComponents)
				if (c is T t && c.IsAlive && !c.go.isDestroyed && !c.go.IsAsset)
					list.Add(t);
			return list;
		}

		static void DoLoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			foreach (GameObject go in SceneObjects())
				if (go.tr.parentT == null && !go.dontDestroyOnLoad && !go.isDestroyed)
					DestroyNow(go);
			pendingDestroys.RemoveAll(d => !d.obj.IsAlive);
			activeSceneName = name;
			building = true;
			try
			{
				build();
			}
			finally
			{
				building = false;
			}
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb)
						Refresh(mb);
		}

		// Brings a behaviour's Awake / OnEnable / OnDisable in line with its object's state.
		internal static void Refresh(MonoBehaviour mb)
		{
			if (suspendActivation > 0 || building || !mb.IsAlive || mb.go.isDestroyed || mb.go.IsAsset)
				return;
			GameObject go = mb.go;
			bool active = go.activeInHierarchy;
			if (active && !mb.awakeCalled)
			{
				mb.awakeCalled = true;
				Call(mb, "Awake");
				if (!mb.IsAlive)
					return;
				active = go.activeInHierarchy;
			}
			bool want = active && mb.enabledField;
			if (want && !mb.enableCalled)
			{
				mb.enableCalled = true;
				Call(mb, "OnEnable");
			}
			else if (!want && mb.enableCalled)
			{
				mb.enableCalled = false;
				Call(mb, "OnDisable");
			}
			if (!go.activeInHierarchy && mb.coroutines.Count > 0)
				mb.StopAllCoroutinesInternal();
		}

		internal static void RefreshTree(GameObject root)
		{
			if (suspendActivation > 0 || building)
				return;
			foreach (GameObject g in root.Subtree())
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb)
						Refresh(mb);
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out MethodInfo m))
				return m;
			m = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && (m == null || mi.GetParameters().Length < m.GetParameters().Length))
						m = mi;
			methodCache[(type, name)] = m;
			return m;
		}

		internal static void Call(MonoBehaviour mb, string message, object[] args = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null)
				return;
			int n = m.GetParameters().Length;
			if (n != (args?.Length ?? 0))
				args = n == 0 ? null : (args != null && args.Length >= n ? args[..n] : new object[n]);
			object r;
			try
			{
				r = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return;
			}
			if (r is IEnumerator routine && mb.IsAlive && mb.go.activeInHierarchy)
				Coroutines.Start(mb, routine, null);
		}

		// An exception caught by the engine (Update, coroutine, message) is logged as an Error.
		internal static void LogException(Exception e)
		{
			// Unity reports an uncaught script exception with LogType.Exception. Here it is stored
			// as Error, so Errors() lists it, but code that looks for the Exception type finds
			// none.
			Log(LogType.Error, ExceptionText(e));
		}

		internal static string ExceptionText(Exception e)
		{
			string text = e.GetType().Name + ": " + e.Message;
			if (e.StackTrace != null)
			{
				string[] lines = e.StackTrace.Split('\n');
				// Only the first six lines of the stack trace are kept, while Unity's console
				// shows the whole trace.
				for (int i = 0; i < lines.Length && i < 6; i++)
					text += "\n" + lines[i].TrimEnd();
			}
			return text;
		}

		internal static void Log(LogType type, string message)
		{
			lock (logs)
				logs.Add((type, message));
			if (echoLogs)
				Console.WriteLine("[" + type + "] " + message);
		}

		internal static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.IsAlive && mb.enableCalled)
					Call(mb, message);
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || !obj.IsAlive)
				return;
			pendingDestroys.Add((obj, time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.isDestroyed)
				return;
			if (obj is GameObject go)
				DestroyGameObject(go);
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
				DestroyComponent(c);
			else
				obj.isDestroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> tree = go.Subtree();
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && mb.enableCalled && !mb.isDestroyed)
					{
						mb.enableCalled = false;
						Call(mb, "OnDisable");
					}
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && mb.awakeCalled && !mb.isDestroyed)
						Call(mb, "OnDestroy");
			foreach (GameObject g in tree)
			{
				g.isDestroyed = true;
				foreach (Component c in g.components)
				{
					c.isDestroyed = true;
					if (c is MonoBehaviour mb)
					{
						mb.StopAllCoroutinesInternal();
						invokes.RemoveAll(e => e.owner == (object)mb);
					}
				}
			}
			if (go.tr.parentT != null)
				go.tr.parentT.children.Remove(go.tr);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.enableCalled)
				{
					mb.enableCalled = false;
					Call(mb, "OnDisable");
				}
				if (mb.awakeCalled)
					Call(mb, "OnDestroy");
				mb.StopAllCoroutinesInternal();
				invokes.RemoveAll(e => e.owner == (object)mb);
			}
			c.isDestroyed = true;
			c.go.components.Remove(c);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float t) =>
			invokes.Add(new InvokeEntry { owner = owner, method = method, due = time + t, frame = frameCount });

		internal static void CancelInvoke(MonoBehaviour owner, string method) =>
			invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));

		internal static bool IsInvoking(MonoBehaviour owner, string method) =>
			invokes.Exists(e => e.owner == (object)owner && e.method == method);
	}
}
