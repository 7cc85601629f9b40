/*
 * A transform that a cut-in can reparent for a time. Start registers it with
 * RealTimeCutInSystemManager, waiting asynchronously until the manager instance exists, and
 * OnDestroy unregisters it. Start also records the original parent, so ResetPlayRoot can restore
 * it after SetPlayRoot.
 */
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

namespace RealTimeCutIn
{
    /// <summary>
    /// 1カット中のカメラの親のトランスフォーム
    /// 毎回カメラの親を変えることにより、キャラクターのいるトランスフォームに対して独立して動くことができる
    /// </summary>
    public class RootLocationBase : MonoBehaviour
    {
        //　どのタイプか
        private readonly CutInType m_type;
        private Transform m_OrgParent;
        public CutInType Type => m_type;

        /// <summary>
        /// Subclasses pass their CutInType through parameterless constructors.
        /// </summary>
        public RootLocationBase(CutInType type)
        {
            m_type = type;
        }

        #region MonoBehaviour

        void Start() => Regist();
        private void OnDestroy() => Unregist();
        #endregion

        protected virtual void Regist()
        {
            RegistInnerprocess().Forget();
             m_OrgParent = transform.parent;
        }

        // RealTimeCutInSystemManagerの準備が整うまでまつ.
        private async UniTaskVoid RegistInnerprocess()
        {
            await UniTask.WaitUntil(() => CartridgeBase<RealTimeCutInSystemManager>.isInstancing);
            CartridgeBase<RealTimeCutInSystemManager>.Instance.RegistRootLocation(this);
        }

        protected virtual void Unregist()
        {
            // With no manager instance, there is nothing to unregister from.
            if (CartridgeBase<RealTimeCutInSystemManager>.isInstancing)
            {
                CartridgeBase<RealTimeCutInSystemManager>.Instance.UnregisterRootLocation(this);
            }
        }

        /// <summary>
        /// 引数のトランスフォームを親にする(子の初期トランスフォームをリセットしないとずれる)
        /// </summary>
        public void SetPlayRoot(Transform parent)
        {
            // The parent itself is reset to an identity local pose. SetParent keeps this object's
            // world pose, so the new parent's placement decides its local offset.
            parent.ResetCoordinate();
            transform.SetParent(parent);
        }

        public void ResetPlayRoot()
        {
            transform.SetParent(m_OrgParent);
        }
    }
}
