// Stand-in for the Unity engine (UnityEngine.Object: null semantics, Destroy, Instantiate): plain implementation for running the game's scripts here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;
		readonly int instanceId = ++nextInstanceId;
		internal bool isDestroyed;
		string objectName;

		public Object() { }

		public virtual string name
		{
			get => objectName;
			set => objectName = value;
		}

		public int GetInstanceID() => instanceId;

		// Like Unity: a destroyed object, or a component made with `new` (no GameObject), compares equal to null.
		internal virtual bool IsAlive => !isDestroyed;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || !o.IsAlive;

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public static implicit operator bool(Object exists) => !IsNull(exists);

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode() => instanceId;

		public override string ToString() => (IsAlive ? name : "null") + " (" + GetType().FullName + ")";

		// ---- destruction ----

		public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.ScheduleDestroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		/// <summary>
		/// Sets the flag on whatever GameObject holds the target, with no root check; Unity keeps
		/// only root objects this way and warns for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component c)
				go = c.go;
			if (!ReferenceEquals(go, null))
				go.dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components)
					if (c is T t && c.IsAlive)
						return t;
			}
			return null;
		}

		// ---- instantiation ----

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);
		public static Object Instantiate(Object original) => Clone(original, null, false, default, default);
		public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);

		static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.go;
			if (ReferenceEquals(srcGo, null))
			{
				// MemberwiseClone copies reference fields shallowly, so a cloned non-GameObject
				// object shares its lists and nested objects with the original, whereas Unity
				// copies its serialized data.
				Object copy = (Object)original.MemberwiseClone();
				copy.isDestroyed = false;
				typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++nextInstanceId);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Engine.suspendActivation++;
			GameObject clone;
			try
			{
				clone = CloneTree(srcGo, map);
				clone.name = srcGo.name + "(Clone)";
				foreach (var pair in map)
					if (pair.Key is Component sc && !(sc is Transform))
						CopyFields(sc, (Component)pair.Value, map);
				Transform t = clone.tr;
				if (parent != null)
					t.SetParentInternal(parent, false);
				else
					t.position = srcGo.tr.position;
				if (place)
				{
					t.position = position;
					t.rotation = rotation;
				}
			}
			finally
			{
				Engine.suspendActivation--;
			}
			Engine.RefreshTree(clone);
			if (original is Component oc)
				return map[oc];
			return clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			dst.activeSelfField = src.activeSelfField;
			dst.tagValue = src.tagValue;
			dst.layer = src.layer;
			dst.tr.localPositionField = src.tr.localPositionField;
			dst.tr.localScale = src.tr.localScale;
			dst.tr.rotationField = src.tr.rotationField;
			map[src] = dst;
			map[src.tr] = dst.tr;
			foreach (Component c in src.components)
			{
				if (c is Transform)
					continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.AttachComponent(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.tr.children.ToArray())
			{
				GameObject cc = CloneTree(child.go, map);
				cc.tr.SetParentInternal(dst.tr, false);
			}
			return dst;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] CopiedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
				return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				// Private fields are copied too, unlike Unity, which copies only public or
				// SerializeField fields and leaves other private fields at their initial values.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly && !t.Assembly.Equals(typeof(Object).Assembly))
						continue;
					Type ft = f.FieldType;
					// Not serialised by Unity: a clone keeps its own fresh value for these.
					if (typeof(Delegate).IsAssignableFrom(ft) || ft == typeof(Coroutine) || ft == typeof(IEnumerator) || typeof(System.Threading.Tasks.Task).IsAssignableFrom(ft))
						continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb)
				((Behaviour)dst).enabledField = sb.enabledField;
			foreach (FieldInfo f in CopiedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			if (value is Object uo)
				return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
			Type vt = value.GetType();
			// A struct is returned as is, so Object references inside it are not remapped to the
			// clone as Unity would remap them.
			if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType)
				return value;
			if (value is UnityEngine.Events.UnityEventBase ev)
				return ev.CloneEvent(map);
			// Deeper nesting is shared with the original rather than copied; Unity's own
			// serializer stops at a depth limit of ten.
			if (depth > 8)
				return value;
			if (value is Array arr)
			{
				Array na = Array.CreateInstance(vt.GetElementType(), arr.Length);
				if (arr.Rank == 1)
				{
					for (int i = 0; i < arr.Length; i++)
						na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
					return na;
				}
				return arr.Clone();
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList nl = (IList)Activator.CreateInstance(vt, src.Count);
				foreach (object o in src)
					nl.Add(CopyValue(o, map, depth + 1));
				return nl;
			}
			// Dictionaries and hash sets are copied here, though Unity does not serialize them, so
			// in Unity a clone keeps their initial value.
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(vt);
				foreach (DictionaryEntry e in (IDictionary)value)
					nd[e.Key] = CopyValue(e.Value, map, depth + 1);
				return nd;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(HashSet<>))
				return Activator.CreateInstance(vt, new object[] { value });
			if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(vt);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
