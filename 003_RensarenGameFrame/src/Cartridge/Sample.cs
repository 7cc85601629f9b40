/*
 * Minimal cartridge: Entry hooks an empty per-frame Update, runs CoroutineA through a shared
 * observable, takes a single update tick, then marks itself ready.
 */
using System.Collections;
using UniRx;

namespace Rensaren.GameFrame.Cartridge
{
    /// <summary>
    /// カートリッジのサンプル
    /// </summary>
    public class Sample : CartridgeBase<Sample>
    {
        #region CartridgeBase

        public override void Entry(GameFrame gameFrame)
        {
            gameFrame.entryPoints.onUpdate.Subscribe(_ => Update(_));

            // Share makes both subscriptions below attach to one run of CoroutineA: the first
            // subscription starts it and the second joins while it is still waiting.
            var soneCoroinSubject = Observable.FromCoroutine(() => CoroutineA()).Share();
            soneCoroinSubject.Subscribe(_ => { });         // 1回目の実行
            soneCoroinSubject.Subscribe(_ => { });         // 2回目の実行
            gameFrame.entryPoints.onUpdate.Take(1).Subscribe(_ => { }, _ => { }, () => { });

            SetReady();
        }

        public override void Remove()
        {
        }
        #endregion CartridgeBase

        #region Methods

        public void Update(float deltaTime)
        {

        }

        public IEnumerator CoroutineA()
        {
            // Three waits of 3 seconds end the coroutine about 9 seconds after it starts, plus one
            // frame for the final yield.
            for (int i = 0; i < 3; ++i)
            {
                yield return new UnityEngine.WaitForSeconds(3.0f);
            }

            yield return 0;
        }

        public IEnumerator CoroutineB()
        {
            for (int i = 0; i < 3; ++i)
            {
                yield return new UnityEngine.WaitForSeconds(3.0f);
            }

            yield return 0;
        }

        #endregion Methods
    }
}
