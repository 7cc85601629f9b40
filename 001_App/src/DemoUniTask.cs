using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using Cysharp.Text;
using Rensaren.Core;

public class DemoUniTask : MonoBehaviour
{
    int test_a;
    
    // Start is called before the first frame update
    void Start()
    {
        Log.PutsR("abc " + "def" + nameof(Start));
    }

    // ※戻り値が void の非同期メソッドはエラーや例外が発生すると挙動が予測不能なので、非推奨
    //   戻り値が UniTask の非同期メソッドなら安全に使える
    public async void onClickEntry(Button button)
    {
        // The button is passed in so it can stay non-interactable until clickUserTask completes.
        await UIUtility.InteractableCall(button, clickUserTask);
    }

    // clickUserTask はボタンが押されたら行う処理（UniTask を戻り値とする非同期処理）
    async UniTask clickUserTask()
    {
        Log.PutsR("wait");

        // 3000 ms, so "exit" logs three seconds after "wait".
        await UniTask.Delay(3000);

        Log.PutsR("exit");
    }
}
