// Stand-in for UniTask's triggers (Cysharp.Threading.Tasks.Triggers): the project names the namespace in using
// directives but calls nothing in it, so it holds one type of the package to exist.
namespace Cysharp.Threading.Tasks.Triggers
{
	public sealed class AsyncDestroyTrigger : UnityEngine.MonoBehaviour { }
}
