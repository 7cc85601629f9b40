using Rensaren.Core;

namespace Rensaren.GameFrame
{
	/// <summary>
	/// Empty here; the FPS and memory toggle in the system folder only switches this object's
	/// GameObject on and off.
	/// </summary>
	public class DebugInformation : ReadyStatusMonoBehaviour<DebugInformation>
	{
	}

}
