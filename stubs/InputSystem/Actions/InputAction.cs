// Stand-in for Unity's Input System package: actions read their bound controls at each update (the strongest
// binding wins) and raise started/performed/canceled; maps and assets group them.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
	public enum InputActionType { Value, Button, PassThrough }

	// A binding's path, the override set over it, and the groups (";"-separated) it belongs to. As a mask, a binding
	// matches another when each of its set parts does (path against the effective path, a group in common).
	public struct InputBinding
	{
		public string path { get; set; }
		public string overridePath { get; set; }
		public string groups { get; set; }
		public string effectivePath => overridePath ?? path;

		internal bool Matches(InputBinding binding)
		{
			if (path != null && !string.Equals(path, binding.effectivePath, StringComparison.OrdinalIgnoreCase)) return false;
			if (groups == null) return true;
			var theirs = (binding.groups ?? "").Split(';');
			foreach (var group in groups.Split(';'))
				if (Array.Exists(theirs, g => string.Equals(g, group, StringComparison.OrdinalIgnoreCase))) return true;
			return false;
		}
	}

	public sealed class InputAction
	{
		internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();
		Vector2 m_Value;
		bool m_Actuated;

		public string name { get; }
		public InputActionType type { get; }
		public string processors { get; }
		public InputActionMap actionMap { get; internal set; }
		public bool enabled { get; private set; }
		public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings.ToArray());
		public event Action<CallbackContext> started, performed, canceled;

		public InputAction(string name = null, InputActionType type = default, string binding = null, string processors = null)
		{
			this.name = name; this.type = type; this.processors = processors;
			if (binding != null) m_Bindings.Add(new InputBinding { path = binding });
		}

		public void Enable()
		{
			if (enabled) return;
			enabled = true;
			InputSystem.enabledActions.Add(this);
		}

		// An action in progress is canceled when disabled.
		public void Disable()
		{
			if (!enabled) return;
			enabled = false;
			InputSystem.enabledActions.Remove(this);
			if (m_Actuated) { m_Actuated = false; m_Value = default; Raise(canceled, Phase.Canceled); }
		}

		public TValue ReadValue<TValue>() where TValue : struct
		{
			if (typeof(TValue) == typeof(Vector2)) return (TValue)(object)m_Value;
			// A float reads the x part of whatever the action holds, even from a two-axis binding;
			// the Input System throws when the asked type does not match the value the action
			// produces.
			if (typeof(TValue) == typeof(float)) return (TValue)(object)m_Value.x;
			throw new InvalidOperationException($"Cannot read {typeof(TValue).Name} from action {name}");
		}

		internal void Evaluate()
		{
			var value = Vector2.zero;
			foreach (var binding in m_Bindings)
			{
				if (string.IsNullOrEmpty(binding.effectivePath)) continue;
				var read = InputSystem.Resolve(binding.effectivePath)?.Read() ?? Vector2.zero;
				if (read.sqrMagnitude > value.sqrMagnitude) value = read;
			}
			// Only a processor whose name contains "invert" has an effect, negating both axes, and
			// any other listed processor is ignored; the Input System applies each listed
			// processor in turn.
			if (processors != null && processors.IndexOf("invert", StringComparison.OrdinalIgnoreCase) >= 0) value = -value;

			bool actuated = type == InputActionType.Button ? value.magnitude >= Controls.ButtonControl.PressPoint : value != Vector2.zero;
			bool was = m_Actuated;
			var old = m_Value;
			m_Value = value; m_Actuated = actuated;
			// PassThrough actions are treated like Value ones here, raising started on first
			// actuation; in the Input System a pass-through action skips the started phase and
			// reports performed on each value change.
			if (actuated && !was) { Raise(started, Phase.Started); Raise(performed, Phase.Performed); }
			else if (actuated && type != InputActionType.Button && value != old) Raise(performed, Phase.Performed);
			else if (!actuated && was) Raise(canceled, Phase.Canceled);
		}

		internal enum Phase { Started, Performed, Canceled }
		void Raise(Action<CallbackContext> callbacks, Phase phase) => callbacks?.Invoke(new CallbackContext(this, phase));

		public struct CallbackContext
		{
			readonly InputAction m_Action;
			readonly Phase m_Phase;
			internal CallbackContext(InputAction action, Phase phase) { m_Action = action; m_Phase = phase; }
			public bool started => m_Phase == Phase.Started;
			public bool canceled => m_Phase == Phase.Canceled;
			public TValue ReadValue<TValue>() where TValue : struct => m_Action.ReadValue<TValue>();
		}
	}

	public interface IInputActionCollection : IEnumerable<InputAction>
	{
		bool Contains(InputAction action);
		void Enable();
		void Disable();
	}

	public interface IInputActionCollection2 : IInputActionCollection
	{
		InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
	}

	public sealed class InputActionMap : IInputActionCollection2
	{
		internal readonly List<InputAction> m_Actions = new List<InputAction>();
		public string name { get; }
		public InputActionAsset asset { get; internal set; }
		public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions.ToArray());
		public bool enabled => m_Actions.Exists(a => a.enabled);

		public InputActionMap(string name = null) { this.name = name; }
		public void Enable() { foreach (var action in m_Actions) action.Enable(); }
		public void Disable() { foreach (var action in m_Actions) action.Disable(); }
		public bool Contains(InputAction action) => m_Actions.Contains(action);

		public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
		{
			// Only names are matched here, so an action's id finds nothing; the Input System's
			// FindAction also accepts an action's id.
			var found = m_Actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
			if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
			return found;
		}

		public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class InputActionAsset : ScriptableObject, IInputActionCollection2
	{
		internal readonly List<InputActionMap> m_Maps = new List<InputActionMap>();

		public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
		{
			var found = m_Maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
			if (found == null && throwIfNotFound) throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'");
			return found;
		}

		// "Map/Action", or an action's name in any map.
		public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
		{
			int slash = actionNameOrId.IndexOf('/');
			var found = slash >= 0
				? FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1))
				: m_Maps.ConvertAll(m => m.FindAction(actionNameOrId)).Find(a => a != null);
			if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'");
			return found;
		}

		public void Enable() { foreach (var map in m_Maps) map.Enable(); }
		public void Disable() { foreach (var map in m_Maps) map.Disable(); }
		public bool Contains(InputAction action) => action?.actionMap?.asset == this;
		public IEnumerator<InputAction> GetEnumerator() { foreach (var map in m_Maps) foreach (var action in map) yield return action; }
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public static class InputActionSetupExtensions
	{
		public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
		{
			var map = new InputActionMap(name) { asset = asset };
			asset.m_Maps.Add(map);
			return map;
		}

		public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null, string processors = null, string groups = null)
		{
			var action = new InputAction(name, type, null, processors) { actionMap = map };
			if (binding != null) action.AddBinding(binding, groups);
			map.m_Actions.Add(action);
			return action;
		}

		// groups: the ";"-separated binding groups (control schemes) the binding belongs to; name it (groups: ...).
		public static void AddBinding(this InputAction action, string path, string groups = null) => action.m_Bindings.Add(new InputBinding { path = path, groups = groups });

		// Points at one binding of an action (index -1: none).
		public struct BindingSyntax
		{
			readonly InputAction m_Action;
			readonly int m_BindingIndex;
			internal BindingSyntax(InputAction action, int bindingIndex) { m_Action = action; m_BindingIndex = bindingIndex; }
			public InputBinding binding => m_BindingIndex >= 0 ? m_Action.m_Bindings[m_BindingIndex] : default;
		}
	}
}
