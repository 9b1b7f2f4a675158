// Stand-in for the Unity engine (headless): the uGUI controls the game's scripts read. Listeners
// run when a value changes, as the editor's wiring would call them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> l in listeners.ToArray()) l(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.black;
	}

	public class Image : Behaviour
	{
		public Color color = Color.white;
	}

	public class InputField : Behaviour
	{
		public string text = "";
	}

	public class Slider : Behaviour
	{
		public float minValue, maxValue = 1f;
		public bool wholeNumbers;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		float _value;
		public float value
		{
			get { return _value; }
			set
			{
				float v = Mathf.Clamp(wholeNumbers ? (float)Math.Round(value) : value, minValue, maxValue);
				if (v == _value) return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Dropdown : Behaviour
	{
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();
		int _value;
		public int value
		{
			get { return _value; }
			// Any int is stored and reported here, while Unity's Dropdown clamps the value to its
			// options list and ignores the set when that list is empty.
			set { if (value == _value) return; _value = value; onValueChanged.Invoke(value); }
		}
	}
}
