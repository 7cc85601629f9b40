// Stand-in for Unity's Input System package (UI): the input module the GameFrame prefab holds, with the actions it
// is given for submit and cancel.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
	public class InputSystemUIInputModule : BaseInputModule
	{
		public InputActionReference submit { get; set; }
		public InputActionReference cancel { get; set; }
	}
}
