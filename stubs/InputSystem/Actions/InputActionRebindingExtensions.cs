// Stand-in for Unity's Input System package: binding overrides on an action, and the interactive rebinding that
// waits for a pressed button (at the input updates) and binds the action to it.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
	public static class InputActionRebindingExtensions
	{
		// Sets the override path on every binding the mask matches.
		public static void ApplyBindingOverride(this InputAction action, InputBinding bindingOverride)
		{
			var mask = bindingOverride;
			mask.overridePath = null;
			mask.path = null;
			for (int i = 0; i < action.m_Bindings.Count; ++i)
				if (mask.Matches(action.m_Bindings[i])) action.ApplyBindingOverride(i, bindingOverride);
		}

		public static void ApplyBindingOverride(this InputAction action, int bindingIndex, InputBinding bindingOverride)
		{
			var binding = action.m_Bindings[bindingIndex];
			binding.overridePath = bindingOverride.overridePath;
			action.m_Bindings[bindingIndex] = binding;
		}

		public static void RemoveBindingOverride(this InputAction action, InputBinding bindingMask)
		{
			for (int i = 0; i < action.m_Bindings.Count; ++i)
			{
				var binding = action.m_Bindings[i];
				if (!bindingMask.Matches(binding)) continue;
				binding.overridePath = null;
				action.m_Bindings[i] = binding;
			}
		}

		// The action's first binding in the group (none: an empty binding).
		public static InputActionSetupExtensions.BindingSyntax ChangeBindingWithGroup(this InputAction action, string group)
		{
			var mask = new InputBinding { groups = group };
			return new InputActionSetupExtensions.BindingSyntax(action, action.m_Bindings.FindIndex(b => mask.Matches(b)));
		}

		public static RebindingOperation PerformInteractiveRebinding(this InputAction action) => new RebindingOperation { action = action };

		public sealed class RebindingOperation : IDisposable
		{
			internal static readonly List<RebindingOperation> s_Running = new List<RebindingOperation>();

			readonly List<string> m_Including = new List<string>();
			readonly List<string> m_Excluding = new List<string>();
			string m_CancelPath, m_BindingGroup;
			int m_TargetBinding = -1;
			float m_Timeout;
			double m_StartTime;
			Action<RebindingOperation> m_OnComplete;

			public InputAction action { get; internal set; }
			public InputControl selectedControl { get; private set; }
			public bool started { get; private set; }
			public bool completed { get; private set; }
			public bool canceled { get; private set; }

			public RebindingOperation WithBindingGroup(string group) { m_BindingGroup = group; return this; }
			public RebindingOperation WithControlsHavingToMatchPath(string path) { m_Including.Add(path); return this; }
			public RebindingOperation WithControlsExcluding(string path) { m_Excluding.Add(path); return this; }
			public RebindingOperation WithCancelingThrough(string binding) { m_CancelPath = binding; return this; }
			public RebindingOperation WithTimeout(float timeInSeconds) { m_Timeout = timeInSeconds; return this; }
			public RebindingOperation WithTargetBinding(int bindingIndex) { m_TargetBinding = bindingIndex; return this; }
			public RebindingOperation OnComplete(Action<RebindingOperation> callback) { m_OnComplete = callback; return this; }

			/// <summary>
			/// Nothing checks whether the action is enabled; the Input System refuses to start an
			/// interactive rebinding of an enabled action and throws.
			/// </summary>
			public RebindingOperation Start()
			{
				if (started) return this;
				started = true; completed = canceled = false; selectedControl = null;
				m_StartTime = Time.unscaledTime;
				s_Running.Add(this);
				return this;
			}

			public void Cancel()
			{
				if (!started) return;
				started = false; canceled = true;
				s_Running.Remove(this);
			}

			public void Dispose() { s_Running.Remove(this); started = false; }

			// Run after each input update: a button pressed in it ends the wait; so does the timeout, with nothing bound.
			internal void Update()
			{
				foreach (var device in InputSystem.devices)
					foreach (var control in device.Controls())
					{
						// Only button controls that crossed the press point in this update are
						// considered, and the first one found is taken; the Input System also
						// accepts other controls actuated past a magnitude threshold.
						if (!(control is ButtonControl button) || !button.wasPressedThisUpdate) continue;
						if (m_CancelPath != null && InputSystem.Matches(m_CancelPath, control)) { Cancel(); return; }
						if (m_Including.Count > 0 && !m_Including.Exists(p => InputSystem.Matches(p, control))) continue;
						if (m_Excluding.Exists(p => InputSystem.Matches(p, control))) continue;
						Complete(control);
						return;
					}
				if (m_Timeout > 0f && Time.unscaledTime - m_StartTime >= m_Timeout) Cancel();
			}

			void Complete(InputControl control)
			{
				selectedControl = control;
				int index = m_TargetBinding;
				if (index < 0 && m_BindingGroup != null) index = action.m_Bindings.FindIndex(b => new InputBinding { groups = m_BindingGroup }.Matches(b));
				if (index < 0 && action.m_Bindings.Count > 0) index = 0;
				if (index >= 0) action.ApplyBindingOverride(index, new InputBinding { overridePath = control.bindingPath });
				started = false; completed = true;
				s_Running.Remove(this);
				m_OnComplete?.Invoke(this);
			}
		}
	}
}
