/*
 * Abstract MonoBehaviour base that implements IGameFrameBehaviour and adds no members.
 */
namespace Rensaren.GameFrame
{
	public abstract class GameFrameBehaviour : UnityEngine.MonoBehaviour, IGameFrameBehaviour
	{
	}
}
