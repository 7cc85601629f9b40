// Stand-in for Unity's Input System package: the project names these namespaces in using directives but calls
// nothing in them, so each holds one type of the package to exist.
namespace UnityEngine.InputSystem.LowLevel
{
	public enum InputUpdateType { None, Dynamic, Fixed, BeforeRender, Editor, Manual }
}

namespace UnityEngine.InputSystem.Layouts
{
	public class InputControlLayout { }
}

namespace UnityEngine.InputSystem.Users
{
	public struct InputUser { }
}
