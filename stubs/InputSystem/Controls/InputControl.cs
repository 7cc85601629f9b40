// Stand-in for Unity's Input System package: controls hold a value that SetControl sets and that becomes current
// at the next update.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
	public abstract class InputControl
	{
		readonly Dictionary<string, InputControl> m_Children = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
		InputControl m_Parent;
		public string name { get; }

		protected InputControl(string name) { this.name = name; }

		internal T Add<T>(T child) where T : InputControl { m_Children[child.name] = child; child.m_Parent = this; return child; }

		// The control's path as a binding names it: "<Keyboard>/a", "<Gamepad>/dpad/up".
		internal string bindingPath => m_Parent == null ? "<" + name + ">" : m_Parent.bindingPath + "/" + name;

		// This control and all below it.
		internal IEnumerable<InputControl> Controls()
		{
			yield return this;
			foreach (var child in new List<InputControl>(m_Children.Values))
				foreach (var c in child.Controls()) yield return c;
		}
		internal virtual InputControl Child(string childName) => m_Children.TryGetValue(childName, out var c) ? c : null;

		internal InputControl Find(string path)
		{
			var control = this;
			foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) control = control?.Child(part);
			return control;
		}

		// Makes the values set since the last update current; true when one changed.
		internal virtual bool Commit()
		{
			bool changed = false;
			foreach (var child in m_Children.Values) changed |= child.Commit();
			return changed;
		}

		// The value an action reads: an axis in x, or both axes.
		internal virtual Vector2 Read() => Vector2.zero;
	}

	public abstract class InputControl<TValue> : InputControl where TValue : struct
	{
		protected InputControl(string name) : base(name) { }
		public abstract TValue ReadValue();
	}
}

namespace UnityEngine.InputSystem.Controls
{
	public class AxisControl : InputControl<float>
	{
		internal float pending, value, previous;
		internal AxisControl(string name) : base(name) { }
		public override float ReadValue() => value;
		internal override Vector2 Read() => new Vector2(value, 0f);
		internal override bool Commit() { previous = value; value = pending; return value != previous; }
	}

	public class ButtonControl : AxisControl
	{
		internal const float PressPoint = 0.5f;
		internal ButtonControl(string name) : base(name) { }
		public bool isPressed => value >= PressPoint;
		internal bool wasPressedThisUpdate => value >= PressPoint && previous < PressPoint;
	}

	// A keyboard key; its Key is named as its control ("a", "space", "1" is Digit1).
	public class KeyControl : ButtonControl
	{
		internal KeyControl(string name) : base(name)
		{
			var keyName = name.Length > 0 && char.IsDigit(name[0]) && !name.Contains(" ") ? "Digit" + name : name;
			keyCode = Enum.TryParse(keyName, true, out Key key) && !char.IsDigit(keyName[0]) ? key : Key.None;
		}
		public Key keyCode { get; }
	}

	public class Vector2Control : InputControl<Vector2>
	{
		public AxisControl x { get; }
		public AxisControl y { get; }
		internal Vector2Control(string name) : base(name) { x = Add(new AxisControl("x")); y = Add(new AxisControl("y")); }
		public override Vector2 ReadValue() => new Vector2(x.value, y.value);
		internal override Vector2 Read() => ReadValue();
	}

	// A gamepad stick: its axes, and its four directions as buttons reading the clamped half-axes.
	public class StickControl : Vector2Control
	{
		public ButtonControl up { get; }
		public ButtonControl down { get; }
		public ButtonControl left { get; }
		public ButtonControl right { get; }
		internal StickControl(string name) : base(name)
		{
			up = Add(new HalfAxisControl("up", y, 1f)); down = Add(new HalfAxisControl("down", y, -1f));
			left = Add(new HalfAxisControl("left", x, -1f)); right = Add(new HalfAxisControl("right", x, 1f));
		}
	}

	// Follows its axis (committed before it): the part on its side, 0 to 1.
	internal sealed class HalfAxisControl : ButtonControl
	{
		readonly AxisControl m_Axis;
		readonly float m_Sign;
		internal HalfAxisControl(string name, AxisControl axis, float sign) : base(name) { m_Axis = axis; m_Sign = sign; }
		internal override bool Commit() { pending = Mathf.Clamp01(m_Sign * m_Axis.value); return base.Commit(); }
	}

	public class DpadControl : InputControl<Vector2>
	{
		public ButtonControl up { get; }
		public ButtonControl down { get; }
		public ButtonControl left { get; }
		public ButtonControl right { get; }
		internal DpadControl(string name) : base(name)
		{
			up = Add(new ButtonControl("up")); down = Add(new ButtonControl("down"));
			left = Add(new ButtonControl("left")); right = Add(new ButtonControl("right"));
		}
		public override Vector2 ReadValue() => new Vector2(right.value - left.value, up.value - down.value);
		internal override Vector2 Read() => ReadValue();
	}

	public class TouchControl : InputControl
	{
		public ButtonControl press { get; }
		public Vector2Control position { get; }
		internal TouchControl(string name) : base(name) { press = Add(new ButtonControl("press")); position = Add(new Vector2Control("position")); }
	}
}
