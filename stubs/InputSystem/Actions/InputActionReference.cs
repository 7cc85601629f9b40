// Stand-in for Unity's Input System package: InputActionReference, an asset that refers to one action.
namespace UnityEngine.InputSystem
{
	public class InputActionReference : ScriptableObject
	{
		public InputAction action { get; private set; }

		public static InputActionReference Create(InputAction action)
		{
			if (action == null) return null;
			var reference = CreateInstance<InputActionReference>();
			reference.action = action;
			return reference;
		}
	}
}
