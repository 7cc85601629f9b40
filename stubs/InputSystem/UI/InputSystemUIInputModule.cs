// Stand-in for Unity's Input System package (UI): the input module the GameFrame prefab holds.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
	public class InputSystemUIInputModule : BaseInputModule { }
}
