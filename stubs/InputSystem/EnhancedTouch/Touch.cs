// Stand-in for Unity's Input System package (EnhancedTouch): one finger per Touchscreen touch slot, its touch
// followed from update to update. A finger is active while touching and in the update its touch ends.
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
	public enum TouchPhase { None, Began, Moved, Ended, Canceled, Stationary }
}

namespace UnityEngine.InputSystem.EnhancedTouch
{
	// Touches are always followed in the stand-in; enabling changes nothing.
	public static class EnhancedTouchSupport
	{
		public static void Enable() { }
		public static void Disable() { }
	}

	// Touches are set on the Touchscreen directly; nothing simulates them from the mouse.
	public class TouchSimulation : MonoBehaviour
	{
		public static TouchSimulation instance { get; private set; }
	}

	public class Finger
	{
		internal Finger(int index) { this.index = index; }
		public int index { get; }
		public Touch currentTouch { get; internal set; }
		public Vector2 screenPosition => currentTouch.screenPosition;
	}

	public struct Touch
	{
		static readonly List<Finger> s_Fingers = new List<Finger>();
		static Finger[] s_Active = new Finger[0];
		Vector2 m_Start;
		double m_StartTime;

		public TouchPhase phase { get; private set; }
		public Vector2 screenPosition { get; private set; }
		public bool isTap { get; private set; }
		public bool isInProgress => phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary;
		public static ReadOnlyArray<Finger> activeFingers => new ReadOnlyArray<Finger>(s_Active);

		internal static void Clear() { s_Fingers.Clear(); s_Active = new Finger[0]; }

		internal static void Update()
		{
			var active = new List<Finger>();
			var touches = Touchscreen.current?.touches ?? new Controls.TouchControl[0];
			for (int i = 0; i < touches.Length; ++i)
			{
				if (s_Fingers.Count <= i) s_Fingers.Add(new Finger(i));
				var finger = s_Fingers[i];
				var touch = finger.currentTouch;
				var position = touches[i].position.ReadValue();
				double now = Time.unscaledTime;
				if (touches[i].press.isPressed)
					touch = touch.isInProgress
						? new Touch { phase = position == touch.screenPosition ? TouchPhase.Stationary : TouchPhase.Moved, screenPosition = position, m_Start = touch.m_Start, m_StartTime = touch.m_StartTime }
						: new Touch { phase = TouchPhase.Began, screenPosition = position, m_Start = position, m_StartTime = now };
				else if (touch.isInProgress)
					touch = new Touch
					{
						phase = TouchPhase.Ended, screenPosition = position, m_Start = touch.m_Start, m_StartTime = touch.m_StartTime,
						isTap = now - touch.m_StartTime <= InputSystem.settings.defaultTapTime && (position - touch.m_Start).magnitude <= InputSystem.settings.tapRadius,
					};
				else touch = default;
				finger.currentTouch = touch;
				if (touch.phase != TouchPhase.None) active.Add(finger);
			}
			s_Active = active.ToArray();
		}
	}
}
