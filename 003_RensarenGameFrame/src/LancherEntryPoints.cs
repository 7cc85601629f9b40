/*
 * Holds one Subject per launcher phase, from initialize and activation through the fixed-update
 * and update stages. Each Subject is exposed twice: as a public IObservable for cartridges to
 * subscribe to, and as an internal IObserver through which code in this assembly pushes values.
 * Outside code can therefore listen to a phase but not raise it. AllCompleted ends all nine
 * streams, which fires each subscriber's completion callback.
 */
using System;
using UniRx;

namespace Rensaren.GameFrame
{
    /// <summary>
    /// ランチャーのエントリーポインタ
    /// </summary>
    public class LancherEntryPoints
    {
        /// <summary>
        /// 初期化完了フラグ
        ///  /−＞初回は実行されず、スリープ復帰時に実行される
        /// </summary>
        Subject<bool> m_initialize = new Subject<bool>();
        /// <summary>
        /// Completing this stream is what LauncherCartridgeBase treats as the signal to allow its
        /// update callbacks.
        /// </summary>
        public IObservable<bool> onInitialize => m_initialize;
        internal IObserver<bool> initialize => m_initialize;

        /// <summary>
        /// 生存起動用
        /// </summary>
        Subject<Unit> m_activation = new Subject<Unit>();
        /// <summary>
        /// Carries no value; Unit marks only that activation happened.
        /// </summary>
        public IObservable<Unit> onActivation => m_activation;
        internal IObserver<Unit> activation => m_activation;


        /// <summary>
        /// FixedUpdate 前エントリー
        /// </summary>
        Subject<float> m_preFixedUpdate = new Subject<float>();
        public IObservable<float> onPreFixedUpdate => m_preFixedUpdate;
        internal IObserver<float> preFixedUpdate => m_preFixedUpdate;

        /// <summary>
        /// FixedUpdate エントリー
        /// </summary>
        Subject<float> m_fixedUpdate = new Subject<float>();
        public IObservable<float> onFixedUpdate => m_fixedUpdate;
        internal IObserver<float> fixedUpdate => m_fixedUpdate;

        /// <summary>
        /// LateFixedUpdate 後エントリー
        /// </summary>
        Subject<float> m_lateFixedUpdate = new Subject<float>();
        public IObservable<float> onLateFixedUpdate => m_lateFixedUpdate;
        internal IObserver<float> lateFixedUpdate => m_lateFixedUpdate;

        /// <summary>
        /// FixedUpdate 最終エントリー
        /// </summary>
        Subject<float> m_fixedUpdateLast = new Subject<float>();
        public IObservable<float> onFixedUpdateLast => m_fixedUpdateLast;
        internal IObserver<float> fixedUpdateLast => m_fixedUpdateLast;

        /// <summary>
        /// Update エントリー
        /// </summary>
        Subject<float> m_update = new Subject<float>();
        public IObservable<float> onUpdate => m_update;
        internal IObserver<float> update => m_update;

        /// <summary>
        /// Update 前エントリー
        /// </summary>
        Subject<float> m_preUpdate = new Subject<float>();
        public IObservable<float> onPreUpdate => m_preUpdate;
        internal IObserver<float> preUpdate => m_preUpdate;

        /// <summary>
        /// LateUpdate エントリー
        /// </summary>
        Subject<float> m_lateUpdate = new Subject<float>();
        public IObservable<float> onLateUpdate => m_lateUpdate;
        internal IObserver<float> lateUpdate => m_lateUpdate;

        /// <summary>
        /// オーナー
        /// </summary>
        private ILauncher m_owner;
        /// <summary>
        /// The launcher passed to the constructor; it is never reassigned.
        /// </summary>
        public ILauncher owner => m_owner;

        //--------------------------------------------------------
        /**
         * コンストラクタ
         */
        public LancherEntryPoints(ILauncher _owner)
        {
            m_owner = _owner;
        }

        //--------------------------------------------------------
        /**
         * 全部完了させます
         */
        public void AllCompleted()
        {
            // Completion runs every subscriber's OnCompleted, and by Rx rules values pushed
            // afterwards are not delivered.
            initialize.OnCompleted();
            // Completed through the field rather than the internal property; both reach the same
            // subject.
            m_activation.OnCompleted();
            preFixedUpdate.OnCompleted();
            fixedUpdate.OnCompleted();
            fixedUpdateLast.OnCompleted();
            preUpdate.OnCompleted();
            update.OnCompleted();
            lateUpdate.OnCompleted();
            lateFixedUpdate.OnCompleted();
        }
    }
}
