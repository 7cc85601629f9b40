// Stand-in for Unity's Input System package: the devices Keyboard, Mouse, Gamepad and Touchscreen, each there once
// a control of it has been set (InputSystem.SetControl), and gone again at StandIn.Engine.Reset.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
	public class InputDevice : InputControl
	{
		public double lastUpdateTime { get; private set; }
		internal InputDevice(string name) : base(name) { }
		internal virtual void Update() { if (Commit()) lastUpdateTime = Time.unscaledTime; }
	}

	public class Keyboard : InputDevice
	{
		public static Keyboard current => InputSystem.Current<Keyboard>();
		internal Keyboard() : base("Keyboard") { }
		// Every key name ("space", "enter", "a", "upArrow", ...) is a key, made when first named.
		internal override InputControl Child(string childName) => base.Child(childName) ?? Add(new KeyControl(childName));
	}

	public class Mouse : InputDevice
	{
		public static Mouse current => InputSystem.Current<Mouse>();
		public Vector2Control position { get; }
		public Vector2Control delta { get; }
		public Vector2Control scroll { get; }
		public ButtonControl leftButton { get; }
		public ButtonControl rightButton { get; }
		public ButtonControl middleButton { get; }
		public ButtonControl forwardButton { get; }
		public ButtonControl backButton { get; }

		internal Mouse() : base("Mouse")
		{
			position = Add(new Vector2Control("position")); delta = Add(new Vector2Control("delta")); scroll = Add(new Vector2Control("scroll"));
			leftButton = Add(new ButtonControl("leftButton")); rightButton = Add(new ButtonControl("rightButton"));
			middleButton = Add(new ButtonControl("middleButton")); forwardButton = Add(new ButtonControl("forwardButton"));
			backButton = Add(new ButtonControl("backButton"));
		}

		// The delta is the position's move in this update.
		internal override void Update()
		{
			delta.x.pending = position.x.pending - position.x.value;
			delta.y.pending = position.y.pending - position.y.value;
			base.Update();
		}
	}

	public class Gamepad : InputDevice
	{
		public static Gamepad current => InputSystem.Current<Gamepad>();

		internal Gamepad() : base("Gamepad")
		{
			foreach (var button in "buttonSouth buttonEast buttonWest buttonNorth leftShoulder rightShoulder leftTrigger rightTrigger leftStickPress rightStickPress start select".Split(' '))
				Add(new ButtonControl(button));
			Add(new DpadControl("dpad")); Add(new StickControl("leftStick")); Add(new StickControl("rightStick"));
		}

		// Rumble is output only: nothing to keep.
		public void SetMotorSpeeds(float lowFrequency, float highFrequency) { }
	}

	public class Touchscreen : InputDevice
	{
		public static Touchscreen current => InputSystem.Current<Touchscreen>();
		internal readonly TouchControl[] touches = new TouchControl[10];
		internal Touchscreen() : base("Touchscreen") { for (int i = 0; i < touches.Length; ++i) touches[i] = Add(new TouchControl("touch" + i)); }
	}
}
