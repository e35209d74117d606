// Stand-in for the Unity engine (UnityEngine.MonoBehaviour: coroutines, Invoke, messages): plain implementation for running the game's scripts here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awakeCalled;
		internal bool enableCalled;
		internal bool startCalled;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public MonoBehaviour() { }

		public static void print(object message) => Debug.Log(message);

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (ReferenceEquals(go, null) || !go.activeInHierarchy || go.IsAsset)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (ReferenceEquals(go, null) || !go.activeInHierarchy || go.IsAsset)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[m.GetParameters().Length]);
			if (!(r is IEnumerator e))
				return null;
			return Coroutines.Start(this, e, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (ReferenceEquals(c.root, routine))
					Coroutines.Stop(c);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
				Coroutines.Stop(routine);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.methodName == methodName)
					Coroutines.Stop(c);
		}

		internal void StopAllCoroutinesInternal()
		{
			foreach (Coroutine c in coroutines.ToArray())
				Coroutines.Stop(c);
		}

		// ---- Invoke ----

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

		public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

		public void CancelInvoke() => Engine.CancelInvoke(this, null);

		public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
	}
}
