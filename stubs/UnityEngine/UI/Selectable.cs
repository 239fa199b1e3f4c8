// Stand-in for UnityEngine.UI Selectable, Button, Toggle, Slider, InputField and Dropdown (Unity UI, not rebuilt): values and their change events; the host acts as the user.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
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
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_IsOn;
		public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		/// <summary>
		/// These are plain fields in this stub, so changing the limits or wholeNumbers leaves the
		/// current value as it is. In Unity, setting any of them clamps and rounds the value again.
		/// </summary>
		public float minValue = 0f, maxValue = 1f;
		public bool wholeNumbers;
		float m_Value;
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Graphic placeholder;
		string m_Text = "";
		public string text { get { return m_Text; } set { value = value ?? ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); } }
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}
		public class DropdownEvent : UnityEvent<int> { }
		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options = new List<OptionData>();
		int m_Value;
		public int value
		{
			get { return m_Value; }
			set { int v = Math.Max(0, Math.Min(value, options.Count - 1)); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
		}
		public void AddOptions(List<string> names) { foreach (string n in names) options.Add(new OptionData(n)); }
	}
}
