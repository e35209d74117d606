// Stand-in for the Unity engine (UnityEngine.Events and UnityEngine.UI: events, Text, Image, Button, Toggle, InputField): plain implementation for running the game's scripts here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		// A copy with the same listeners (used when an object is cloned: Unity copies an event's listeners).
		internal abstract UnityEventBase CloneEvent(Dictionary<Object, Object> map);

		// A listener on an object of the cloned hierarchy calls the clone's counterpart, as Unity's persistent calls do.
		internal static T Rebind<T>(T call, Dictionary<Object, Object> map) where T : Delegate
		{
			if (call.Target is Object o && map.TryGetValue(o, out Object mapped))
				return (T)Delegate.CreateDelegate(typeof(T), mapped, call.Method);
			return call;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void RemoveAllListeners() => listeners.Clear();
		public int listenerCount => listeners.Count;

		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray())
				a();
		}

		internal override UnityEventBase CloneEvent(Dictionary<Object, Object> map)
		{
			UnityEvent e = (UnityEvent)MemberwiseClone();
			e.listeners = listeners.ConvertAll(l => Rebind(l, map));
			return e;
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
		public void RemoveAllListeners() => listeners.Clear();
		public int listenerCount => listeners.Count;

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in listeners.ToArray())
				a(arg0);
		}

		internal override UnityEventBase CloneEvent(Dictionary<Object, Object> map)
		{
			UnityEvent<T0> e = (UnityEvent<T0>)MemberwiseClone();
			e.listeners = listeners.ConvertAll(l => Rebind(l, map));
			return e;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public TextAnchor alignment;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite;
		public Type type;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		bool isOnValue;
		public ToggleEvent onValueChanged = new ToggleEvent();

		// Setting a different value invokes onValueChanged, like Unity.
		public bool isOn
		{
			get => isOnValue;
			set
			{
				if (isOnValue == value)
					return;
				isOnValue = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }

		string textValue = "";
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		// Setting text invokes onValueChanged (not onEndEdit), like Unity.
		public string text
		{
			get => textValue;
			set
			{
				string v = value ?? "";
				if (textValue == v)
					return;
				textValue = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
