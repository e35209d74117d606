// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, Transform, RectTransform): plain implementation for running the game's scripts here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		internal override bool IsAlive => !isDestroyed && !ReferenceEquals(go, null);

		public GameObject gameObject => go;
		public Transform transform => go?.tr;

		public override string name
		{
			get => go != null ? go.name : base.name;
			set
			{
				if (!ReferenceEquals(go, null))
					go.name = value;
				else
					base.name = value;
			}
		}

		public string tag
		{
			get => go.tag;
			set => go.tag = value;
		}

		public bool CompareTag(string tag) => go.CompareTag(tag);

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get => enabledField;
			set
			{
				if (enabledField == value)
					return;
				enabledField = value;
				if (this is MonoBehaviour mb)
					Engine.Refresh(mb);
			}
		}

		public bool isActiveAndEnabled => enabledField && go != null && go.activeInHierarchy;
	}

	// Positions: each transform stores its localPosition; position = parent.position + localPosition
	// (no rotation or scale composition). rotation is stored per object.
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPositionField;
		internal Quaternion rotationField = Quaternion.identity;

		public Vector3 localScale = Vector3.one;

		public Vector3 localPosition
		{
			get => localPositionField;
			set => localPositionField = value;
		}

		public Vector3 position
		{
			get => parentT == null ? localPositionField : parentT.position + localPositionField;
			set => localPositionField = parentT == null ? value : value - parentT.position;
		}

		public Quaternion rotation
		{
			get => rotationField;
			set => rotationField = value;
		}

		public Vector3 eulerAngles
		{
			get => rotationField.eulerAngles;
			set => rotationField = Quaternion.Euler(value);
		}

		/// <summary>
		/// This stub multiplies the local scales up the parent chain only, while Unity's lossyScale
		/// also takes the parents' rotations into account.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				for (Transform p = parentT; p != null; p = p.parentT)
					s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
				return s;
			}
		}

		/// <summary>
		/// The stub adds the angles to the stored Euler angles. Unity's Transform.Rotate turns the
		/// object about its own axes by default (rotation times Quaternion.Euler(eulers)), so the
		/// two can differ when the object is already turned or more than one axis changes.
		/// </summary>
		public void Rotate(Vector3 eulers) => rotationField = Quaternion.Euler(rotationField.eulerAngles + eulers);

		public Transform parent
		{
			get => parentT;
			set => SetParent(value);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentT != null)
					t = t.parentT;
				return t;
			}
		}

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			bool was = go.activeInHierarchy;
			SetParentInternal(p, worldPositionStays);
			if (was != go.activeInHierarchy)
				Engine.RefreshTree(go);
		}

		internal void SetParentInternal(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			if (parentT != null)
				parentT.children.Remove(this);
			parentT = p;
			if (p != null)
				p.children.Add(this);
			if (worldPositionStays)
				position = world;
		}

		// Name or "A/B/C" path below this transform; inactive children included (like Unity).
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children)
					if (c.go.name == part)
					{
						found = c;
						break;
					}
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		internal void ConvertToRect()
		{
			RectTransform r = new RectTransform();
			r.go = go;
			r.parentT = parentT;
			r.localPositionField = localPositionField;
			r.rotationField = rotationField;
			r.localScale = localScale;
			if (parentT != null)
				parentT.children[parentT.children.IndexOf(this)] = r;
			foreach (Transform c in children)
			{
				c.parentT = r;
				r.children.Add(c);
			}
			children.Clear();
			go.components[go.components.IndexOf(this)] = r;
			go.tr = r;
			isDestroyed = true;
		}
	}

	// A UI object's transform: made with new GameObject(name, typeof(RectTransform)) or AddComponent<RectTransform>().
	public class RectTransform : Transform { }
}
