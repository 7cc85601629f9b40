namespace Rensaren.GameFrame
{
	/// <summary>
	/// Marks a MonoBehaviour as a game-frame behaviour.
	/// </summary>
	public interface IGameFrameBehaviour
	{
	}
}
