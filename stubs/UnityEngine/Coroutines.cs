// Stand-in for the Unity engine (UnityEngine coroutines and yield instructions): plain implementation for running the game's scripts here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime { get; set; }
		float waitUntil = -1f;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (waitUntil < 0f)
					waitUntil = Time.realtimeSinceStartup + waitTime;
				bool keep = Time.realtimeSinceStartup < waitUntil;
				if (!keep)
					waitUntil = -1f;
				return keep;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	// A running coroutine; yield it to wait until it has finished.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal bool stopped;
		internal Coroutines.Wait wait;
		internal object waitObject;
		internal double wakeTime;
		internal int yieldFrame;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine() { }
	}

	// The scheduler. A coroutine runs to its first yield at once. `yield return StartCoroutine(x)` where x has
	// already finished continues at once (Unity would continue a frame later); a waiting coroutine resumes as soon
	// as the one it waits for finishes. A stopped coroutine never resumes those that wait for it (as in Unity).
	internal static class Coroutines
	{
		internal enum Wait { None, NextFrame, Seconds, Custom, EndOfFrame, Routine, Www, Forever }

		internal static List<Coroutine> running = new List<Coroutine>();
		internal static List<Coroutine> endOfFrame = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			owner.coroutines.Add(c);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(Coroutine c)
		{
			if (c.done || c.stopped)
				return;
			c.stopped = true;
			c.owner.coroutines.Remove(c);
			running.Remove(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			c.owner.coroutines.Remove(c);
			running.Remove(c);
			foreach (Coroutine w in c.waiters.ToArray())
				if (!w.done && !w.stopped && w.wait == Wait.Routine && w.waitObject == c)
					Step(w);
			c.waiters.Clear();
		}

		internal static void Step(Coroutine c)
		{
			while (true)
			{
				if (c.stopped || c.done)
					return;
				c.wait = Wait.None;
				c.waitObject = null;
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Engine.LogException(e);
					Finish(c);
					return;
				}
				if (c.stopped)
					return;
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						Finish(c);
						return;
					}
					continue;
				}
				object y = top.Current;
				c.yieldFrame = Engine.frameCount;
				switch (y)
				{
					case WaitForSeconds w:
						c.wait = Wait.Seconds;
						c.wakeTime = Engine.time + w.seconds;
						return;
					case WaitForEndOfFrame _:
						c.wait = Wait.EndOfFrame;
						endOfFrame.Add(c);
						return;
					case CustomYieldInstruction cy:
						{
							bool keep;
							try
							{
								keep = cy.keepWaiting;
							}
							catch (Exception e)
							{
								Engine.LogException(e);
								Finish(c);
								return;
							}
							if (!keep)
								continue;
							c.wait = Wait.Custom;
							c.waitObject = cy;
							return;
						}
					case Coroutine other:
						if (other.done)
							continue;
						if (other.stopped)
						{
							c.wait = Wait.Forever;
							return;
						}
						c.wait = Wait.Routine;
						c.waitObject = other;
						other.waiters.Add(c);
						return;
					case WWW www:
						if (www.isDone)
							continue;
						c.wait = Wait.Www;
						c.waitObject = www;
						return;
					case IEnumerator sub:
						c.stack.Push(sub);
						continue;
					default:
						c.wait = Wait.NextFrame;
						return;
				}
			}
		}

		// Called once per frame after Update.
		internal static void RunFrame()
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || c.stopped || c.yieldFrame >= Engine.frameCount)
					continue;
				if (!c.owner.IsAlive || c.owner.go.isDestroyed)
				{
					Stop(c);
					continue;
				}
				switch (c.wait)
				{
					case Wait.NextFrame:
						Step(c);
						break;
					case Wait.Seconds:
						if (Engine.time >= c.wakeTime - 1e-6)
							Step(c);
						break;
					case Wait.Custom:
						bool keep;
						try
						{
							keep = ((CustomYieldInstruction)c.waitObject).keepWaiting;
						}
						catch (Exception e)
						{
							Engine.LogException(e);
							Finish(c);
							break;
						}
						if (!keep)
							Step(c);
						break;
					case Wait.Www:
						if (((WWW)c.waitObject).isDone)
							Step(c);
						break;
				}
			}
		}

		internal static void RunEndOfFrame()
		{
			Coroutine[] list = endOfFrame.ToArray();
			endOfFrame.Clear();
			foreach (Coroutine c in list)
				if (!c.done && !c.stopped && c.wait == Wait.EndOfFrame)
					Step(c);
		}

		internal static void Clear()
		{
			foreach (Coroutine c in running)
				c.stopped = true;
			running.Clear();
			endOfFrame.Clear();
		}
	}
}
