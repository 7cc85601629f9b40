// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the per-frame update of devices and
// actions, run at the engine stand-in's EarlyUpdate, and SetControl, the one way to set a control by its path.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.EnhancedTouch;

namespace UnityEngine.InputSystem
{
	public enum InputDeviceChange { Added, Removed }

	public class InputSettings
	{
		public enum UpdateMode { ProcessEventsInDynamicUpdate = 1, ProcessEventsInFixedUpdate, ProcessEventsManually }
		public UpdateMode updateMode { get; } = UpdateMode.ProcessEventsInDynamicUpdate;
		public float defaultTapTime { get; } = 0.2f;
		public float tapRadius { get; } = 5f;
	}

	public static class InputSystem
	{
		public static event Action onBeforeUpdate;
		public static event Action onAfterUpdate;
		public static event Action<InputDevice, InputDeviceChange> onDeviceChange;
		public static InputSettings settings { get; set; } = new InputSettings();

		internal static readonly List<InputDevice> devices = new List<InputDevice>();
		internal static readonly List<InputAction> enabledActions = new List<InputAction>();
		static readonly Dictionary<string, Func<InputDevice>> s_Layouts = new Dictionary<string, Func<InputDevice>>(StringComparer.OrdinalIgnoreCase)
		{
			["Keyboard"] = () => new Keyboard(), ["Mouse"] = () => new Mouse(),
			["Gamepad"] = () => new Gamepad(), ["Touchscreen"] = () => new Touchscreen(),
		};

		static InputSystem()
		{
			StandIn.Engine.CategoryStarting += t => { if (t == typeof(UnityEngine.PlayerLoop.EarlyUpdate)) Update(); };
			StandIn.Engine.Resetting += () =>
			{
				onBeforeUpdate = null; onAfterUpdate = null; onDeviceChange = null;
				settings = new InputSettings();
				devices.Clear(); enabledActions.Clear(); Touch.Clear(); InputActionRebindingExtensions.RebindingOperation.s_Running.Clear();
			};
		}

		/// <summary>Sets a control, e.g. ("&lt;Keyboard&gt;/space", 1) or ("&lt;Mouse&gt;/position/x", 100); the
		/// value becomes current at the next update. The device is added when a control of it is first set.</summary>
		public static void SetControl(string path, float value)
		{
			var layout = Layout(path, out var rest);
			var device = Find(layout);
			if (device == null)
			{
				if (!s_Layouts.TryGetValue(layout ?? "", out var create)) throw new ArgumentException("Unknown device in " + path);
				devices.Add(device = create());
				onDeviceChange?.Invoke(device, InputDeviceChange.Added);
			}
			if (!(device.Find(rest) is Controls.AxisControl axis)) throw new ArgumentException("Unknown control " + path);
			axis.pending = value;
		}

		internal static T Current<T>() where T : InputDevice => (T)devices.Find(d => d is T);

		internal static InputControl Resolve(string path) => Find(Layout(path, out var rest))?.Find(rest);

		// Whether a binding path names the control or a control above it: "<Keyboard>" matches every key.
		internal static bool Matches(string path, InputControl control)
		{
			var own = control.bindingPath;
			return string.Equals(own, path, StringComparison.OrdinalIgnoreCase)
				|| own.StartsWith(path.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase);
		}

		static InputDevice Find(string layout) => devices.Find(d => string.Equals(d.GetType().Name, layout, StringComparison.OrdinalIgnoreCase));

		static string Layout(string path, out string rest)
		{
			int end = path.IndexOf('>');
			rest = end < 0 ? "" : path.Substring(end + 1).Trim('/');
			return path.StartsWith("<") && end > 0 ? path.Substring(1, end - 1) : null;
		}

		static void Update()
		{
			onBeforeUpdate?.Invoke();
			foreach (var device in devices) device.Update();
			Touch.Update();
			foreach (var action in enabledActions.ToArray()) action.Evaluate();
			foreach (var rebinding in InputActionRebindingExtensions.RebindingOperation.s_Running.ToArray()) rebinding.Update();
			onAfterUpdate?.Invoke();
		}
	}
}
