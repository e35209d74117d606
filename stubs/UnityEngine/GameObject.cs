// Stand-in for the Unity engine (UnityEngine.GameObject: hierarchy, activation, components, Find): plain implementation for running the game's scripts here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeSelfField = true;
		internal bool isPrefabRoot;
		internal bool dontDestroyOnLoad;
		internal string tagValue = "Untagged";
		internal readonly long creationIndex;

		/// <summary>
		/// This is a plain field, so any int is kept. Unity's layer property rejects a value
		/// outside 0 to 31 with an error.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Type.EmptyTypes) { }

		// Give typeof(RectTransform) to make the object a UI object: its transform is then a RectTransform.
		public GameObject(string name, params Type[] components)
		{
			base.name = name;
			creationIndex = Engine.RegisterObject(this);
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			tr = rect ? new RectTransform() : new Transform();
			tr.go = this;
			this.components.Add(tr);
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t))
					AddComponent(t);
		}

		internal override bool IsAlive => !isDestroyed;

		public GameObject gameObject => this;
		public Transform transform => tr;

		public string tag
		{
			get => tagValue;
			// Any string is accepted as a tag here, while Unity throws for a tag that isn't
			// defined in the tag manager. CompareTag with an unknown tag likewise just gives false
			// here, where Unity logs an error.
			set => tagValue = value;
		}

		public bool CompareTag(string tag) => tagValue == tag;

		public bool activeSelf => activeSelfField;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parentT)
					if (!t.go.activeSelfField)
						return false;
				return true;
			}
		}

		// Prefab assets (Engine.NewPrefab) and everything parented under them are not in the scene.
		internal bool IsAsset
		{
			get
			{
				Transform t = tr;
				while (t.parentT != null)
					t = t.parentT;
				return t.go.isPrefabRoot;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value)
				return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			if (was != activeInHierarchy)
				Engine.RefreshTree(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return tr;
			if (componentType == typeof(RectTransform))
			{
				if (!(tr is RectTransform))
					tr.ConvertToRect();
				return tr;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			if (c is MonoBehaviour mb)
				Engine.Refresh(mb);
			return c;
		}

		internal void AttachComponent(Component c)
		{
			c.go = this;
			components.Add(c);
			Engine.RegisterComponent(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject g in Subtree())
			{
				if (!includeInactive && !g.activeInHierarchy)
					continue;
				T t = g.GetComponent<T>();
				if (t != null)
					return t;
			}
			return default;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (GameObject g in Subtree())
			{
				if (!includeInactive && !g.activeInHierarchy)
					continue;
				foreach (Component c in g.components)
					if (c is T t)
						list.Add(t);
			}
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parentT)
			{
				if (!t.go.activeInHierarchy)
					continue;
				T c = t.go.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default;
		}

		// Depth-first, self first.
		internal List<GameObject> Subtree()
		{
			var list = new List<GameObject>();
			AddSubtree(this, list);
			return list;
		}

		static void AddSubtree(GameObject g, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform c in g.tr.children)
				AddSubtree(c.go, list);
		}

		// ---- Find ----

		// Active scene objects only; "A/B/C" matches an object C whose parent is B whose parent is A ("/A/B" anchors A at the root).
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			List<GameObject> all = Engine.AllObjects;
			string last = parts[parts.Length - 1];
			for (int k = 0; k < all.Count; k++)
			{
				GameObject go = all[k];
				if (go.name != last || go.isDestroyed || !go.activeInHierarchy || go.IsAsset)
					continue;
				Transform t = go.tr;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.parentT;
					if (t == null || t.go.name != parts[i])
					{
						ok = false;
						break;
					}
				}
				if (ok && rooted && t.parentT != null)
					ok = false;
				if (ok)
					return go;
			}
			return null;
		}
	}
}
