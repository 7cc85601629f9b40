/*
 * Dispatches per-frame callbacks to registered launchers across seven update phases. Launchers get
 * a pooled linked-list node from EntryLauncher and hand it back through DriftLauncher.
 * Initialization builds the per-phase lists from every launcher whose matching subject has
 * observers, and records each launcher's slot in its entryIndexes. FixedUpdate first fires pending
 * activation requests. Every phase handler then walks its list backwards, skipping null slots and
 * launchers without safetyActive. Removal nulls slots instead of shifting lists, and after enough
 * removals a full rebuild is flagged to compact them.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace Rensaren.GameFrame.Cartridge
{
    /// <summary>
    /// ランチャーの管理クラス
    /// </summary>
    public class LauncherOrganizer : CartridgeBase<LauncherOrganizer>
    {
        /// <summary>
        /// 更新リストのタイプ定義
        /// </summary>
        public enum UpdateListType
        {
            PreFixedUpdate = 0,     // moment executed before FixedUpdate().
            FixedUpdate,            // is executed before any physics scripts.
            LateFixedUpdate,        // called after all FixedUpdate have finished.
            FixedUpdateLast,        // Last called after all FixedUpdate have finished.
            PreUpdate,              // moment executed before Update().
            Update,                 //	is executed by the engine just before Unity animates the world.
            LateUpdate,             //	is executed by the engine once per frame after all Update functions have been called.

            /// <summary>
            /// Num must stay last: it sizes EntryUpdateList's array and bounds the loop in
            /// InvalidateOnEntryPointLists, so a new phase belongs above it.
            /// </summary>
            Num,                    // 種類の数.
        }

        /// <summary>
        /// Holds one launcher list per phase, indexed by the enum value; Initialize must run before
        /// any other member, because the array slots start out null.
        /// </summary>
        private class EntryUpdateList
        {
            public void Initialize(int capacity)
            {
                for (int i = 0; i < lists.Length; i++)
                {
                    lists[i] = new List<ILauncher>(capacity);
                }
            }
            public void Clear()
            {
                for (int i = 0; i < lists.Length; i++)
                {
                    lists[i].Clear();
                }
            }
            /// <summary>
            /// The getter reads only the PreFixedUpdate list, while the setter applies the value to
            /// all seven lists.
            /// </summary>
            public int Capacity
            {
                get
                {
                    return lists[0].Capacity;
                }
                set
                {
                    for (int i = 0; i < lists.Length; i++)
                    {
                        lists[i].Capacity = value;
                    }
                }
            }
            public List<ILauncher> this[UpdateListType type]
            {
                get
                {
                    return lists[(int)type];
                }
            }

            List<ILauncher>[] lists = new List<ILauncher>[(int)UpdateListType.Num];
        }

        /// <summary>
        /// Pool of preallocated nodes: EntryLauncher pops one and DriftLauncher pushes it back, so
        /// at most numLauncherWork launchers can be entered at the same time.
        /// </summary>
        Stack<LinkedListNode<ILauncher>> m_lancherWorkStack;

        const int kUpdateListCapacity = 1024 * 2;

        /// <summary>
        /// Counts removals since the last full rebuild; above 32 it forces one.
        /// </summary>
        int entryPointListDriftCount = 0;
        int numLauncherWork = 10000;                               // 作成できるランチャーの最大
        /// <summary>
        /// Every entered launcher, newest at the front, because EntryLauncher uses AddFirst.
        /// </summary>
        readonly LinkedList<ILauncher> m_lancherList = new LinkedList<ILauncher>();         // Life
        /// <summary>
        /// Starts true so the first UpdateEntryPointList builds every list from scratch.
        /// </summary>
        bool entryPointListUpdateRequest = true;
        /// <summary>
        /// Launchers whose activation subject fires at the start of the next FixedUpdate; IndexOf
        /// keeps each one listed once.
        /// </summary>
        readonly List<ILauncher> m_activationList = new List<ILauncher>(kUpdateListCapacity);		//活性化リクエストリスト
        /// <summary>
        /// Launchers waiting for a partial list update; an entry is nulled rather than removed when
        /// its launcher drifts.
        /// </summary>
        readonly List<ILauncher> m_reserveEntryPointList = new List<ILauncher>(kUpdateListCapacity);	// 予約リスト（activationをtrueした後でいじる事があったらここ）
        EntryUpdateList m_entryUpdateList;	// Updateごとにつめられる
        ////////////////////////////////////////////////
        // methdos
        public override void Entry(GameFrame gameFrame)
        {
            // Only these six are subscribed, because the PreFixedUpdate and PreUpdate phases run
            // inside FixedUpdate and Update, ahead of their main phase.
            gameFrame.entryPoints.onInitialization.Subscribe(Initialization);
            gameFrame.entryPoints.onFixedUpdate.Subscribe(FixedUpdate);
            gameFrame.entryPoints.onLateFixedUpdate.Subscribe(LateFixedUpdate);
            gameFrame.entryPoints.onFixedUpdateLast.Subscribe(FixedUpdateLast);
            gameFrame.entryPoints.onUpdate.Subscribe(Update);
            gameFrame.entryPoints.onLateUpdate.Subscribe(LateUpdate);
            // The setting replaces the default of 10000 before the pool is built.
            numLauncherWork = gameFrame.setting.numLauncherWork;

            m_lancherWorkStack = new Stack<LinkedListNode<ILauncher>>(numLauncherWork);
            // Nodes are created up front so entering a launcher allocates nothing; with
            // numLauncherWork of zero the pool is empty.
            for (int i = 0; i < numLauncherWork; i++)
            {
                var node = new LinkedListNode<ILauncher>(null);
                m_lancherWorkStack.Push(node);
            }

            m_entryUpdateList = new EntryUpdateList();
            m_entryUpdateList.Initialize(kUpdateListCapacity);
            SetReady();
        }
        public override void Remove()
        {

        }

        /// <summary>
        /// エントリーポイントの取得
        /// </summary>
        /// <param name="launcher"></param>
        /// <returns></returns>
        public LinkedListNode<ILauncher> EntryLauncher(ILauncher launcher)
        {
            // Stack.Pop throws InvalidOperationException once all numLauncherWork nodes are in
            // use.
            var node = m_lancherWorkStack.Pop();
            node.Value = launcher;
            m_lancherList.AddFirst(node);

            // Marks the launcher as absent from every phase list; it joins them only when the
            // lists are next rebuilt or updated.
            for (int i = 0; i < launcher.entryIndexes.Length; i++)
            {
                launcher.entryIndexes[i] = -1;
            }

            // The caller keeps this node and passes it to DriftLauncher to unregister.
            return node;
        }

        /// <summary>
        /// 機能の破棄
        /// </summary>
        /// <param name="launcherEntryNode"></param>
        public void DriftLauncher(LinkedListNode<ILauncher> launcherEntryNode)
        {
            if (launcherEntryNode != null)
            {
                // Slots are cleared before the node is unlinked, while launcherEntryNode.Value
                // still holds the launcher.
                InvalidateOnEntryPointLists(launcherEntryNode.Value);

                m_lancherList.Remove(launcherEntryNode);
                // Clearing Value leaves the pooled node with no reference to the departed
                // launcher.
                launcherEntryNode.Value = null;
                m_lancherWorkStack.Push(launcherEntryNode);
            }
        }

        /// <summary>
        /// エントリーリストの更新
        /// </summary>
        /// <param name="launcher"></param>
        public void EntryPointModify(ILauncher launcher)
        {
            // A launcher already waiting for the partial update is not added again, and in that
            // case it gets no new activation request either.
            if (m_reserveEntryPointList.IndexOf(launcher) < 0)
            {
                m_reserveEntryPointList.Add(launcher);
                EntryActivationRequest(launcher);
            }
        }

        /// <summary>
        /// 活性化リクエストリストの登録
        /// </summary>
        /// <param name="launcher"></param>
        public void EntryActivationRequest(ILauncher launcher)
        {
            if (m_activationList.IndexOf(launcher) == -1)
            {
                m_activationList.Add(launcher);
            }
        }

        #region Entry Point Update

        void Initialization(Unit _)
        {
            UpdateEntryPointList();

            for (var node = m_lancherList.First; node != null; node = node.Next)
            {
                // Each launcher's initialize receives one false value and then completion, after
                // the lists are built.
                node.Value.entryPoints.initialize.OnNext(false);
                node.Value.entryPoints.initialize.OnCompleted();
            }
        }

        void FixedUpdate(float fixedDeltaTime)
        {
            {
                // 活性化リクエスト処理
                for (int i = 0, to = m_activationList.Count; i < to; i++)
                {
                    m_activationList[i].entryPoints.activation.OnNext(Unit.Default);
                }
                m_activationList.Clear();
            }

            {
                var list = m_entryUpdateList[UpdateListType.PreFixedUpdate];
                // Walking from the end visits the most recently appended launchers first, skips
                // slots nulled by a drift, and does not reach entries appended during the walk on
                // this tick.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var ee = list[i];
                    if (ee != null && ee.safetyActive)
                    {
                        ee.entryPoints.preFixedUpdate.OnNext(fixedDeltaTime);
                    }
                }
            }

            {
                var list = m_entryUpdateList[UpdateListType.FixedUpdate];
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var ee = list[i];
                    if (ee != null && ee.safetyActive)
                    {
                        ee.entryPoints.fixedUpdate.OnNext(fixedDeltaTime);
                    }
                }
            }
        }

        void LateFixedUpdate(float fixedDeltaTime)
        {
            var list = m_entryUpdateList[UpdateListType.LateFixedUpdate];
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var ee = list[i];
                if (ee != null && ee.safetyActive)
                {
                    ee.entryPoints.lateFixedUpdate.OnNext(fixedDeltaTime);
                }
            }
        }

        void FixedUpdateLast(float fixedDeltaTime)
        {
            var list = m_entryUpdateList[UpdateListType.FixedUpdateLast];
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var ee = list[i];
                if (ee != null && ee.safetyActive)
                {
                    ee.entryPoints.fixedUpdateLast.OnNext(fixedDeltaTime);
                }
            }
        }

        void Update(float deltaTime)
        {
            {
                var list = m_entryUpdateList[UpdateListType.PreUpdate];
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var ee = list[i];
                    if (ee != null && ee.safetyActive)
                    {
                        ee.entryPoints.preUpdate.OnNext(deltaTime);
                    }
                }
            }

            {
                var list = m_entryUpdateList[UpdateListType.Update];
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var ee = list[i];
                    if (ee != null && ee.safetyActive)
                    {
                        ee.entryPoints.update.OnNext(deltaTime);
                    }
                }
            }
        }

        void LateUpdate(float deltaTime)
        {
            var list = m_entryUpdateList[UpdateListType.LateUpdate];
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var ee = list[i];
                if (ee != null && ee.safetyActive)
                {
                    ee.entryPoints.lateUpdate.OnNext(deltaTime);
                }
            }
        }

        void UpdateEntryPointList()
        {
            // Nothing to do when no full rebuild is flagged and no launcher waits for a partial
            // update.
            if (!entryPointListUpdateRequest && m_reserveEntryPointList.Count == 0)
            {
                return;
            }

            if (entryPointListUpdateRequest)
            {
                // クリア
                m_entryUpdateList.Clear();
            }

            int listCount = m_lancherList.Count;
            // Grows all seven lists ahead of filling them, with 32 spare slots; for example, a
            // capacity of 2048 with 2050 launchers sets the capacity to 2082.
            if (m_entryUpdateList.Capacity < listCount)
            {
                listCount += 32;
                m_entryUpdateList.Capacity = listCount;
            }

            if (entryPointListUpdateRequest)
            {
                // 全更新
                for (var node = m_lancherList.Last; node != null; node = node.Previous)
                {
                    AddToEntryPointList(node.Value);
                }
            }
            else
            {
                // 一部更新
                for (int i = 0; i < m_reserveEntryPointList.Count; i++)
                {
                    var entry = m_reserveEntryPointList[i];
                    if (entry != null)
                    {
                        AddToEntryPointListWithCheckExist(entry);
                    }
                }
            }

            if (entryPointListUpdateRequest)
            {
                // The rebuild compacted out every null slot, so the removal count starts over.
                entryPointListDriftCount = 0;
            }

            entryPointListUpdateRequest = false;
            m_reserveEntryPointList.Clear();
        }

        /// <summary>
        /// A launcher is listed in a phase only if that phase's entry point is a
        /// Subject&lt;float&gt; with at least one observer at this moment; otherwise its index for
        /// that phase is set to -1.
        /// </summary>
        void AddToEntryPointList(ILauncher launcher)
        {
            void _AddToList(ILauncher ee, Subject<float> s, UpdateListType listtype)
            {
                if (s != null && s.HasObservers)
                {
                    var list = m_entryUpdateList[listtype];
                    list.Add(ee);

                    // The recorded index lets InvalidateOnEntryPointLists null this exact slot
                    // without a search.
                    ee.entryIndexes[(int)listtype] = list.Count - 1;
                }
                else
                {
                    ee.entryIndexes[(int)listtype] = -1;
                }
            }

            _AddToList(launcher, launcher.entryPoints.preFixedUpdate as Subject<float>, UpdateListType.PreFixedUpdate);
            _AddToList(launcher, launcher.entryPoints.fixedUpdate as Subject<float>, UpdateListType.FixedUpdate);
            _AddToList(launcher, launcher.entryPoints.lateFixedUpdate as Subject<float>, UpdateListType.LateFixedUpdate);
            _AddToList(launcher, launcher.entryPoints.fixedUpdateLast as Subject<float>, UpdateListType.FixedUpdateLast);
            _AddToList(launcher, launcher.entryPoints.preUpdate as Subject<float>, UpdateListType.PreUpdate);
            _AddToList(launcher, launcher.entryPoints.update as Subject<float>, UpdateListType.Update);
            _AddToList(launcher, launcher.entryPoints.lateUpdate as Subject<float>, UpdateListType.LateUpdate);
        }

        void AddToEntryPointListWithCheckExist(ILauncher launcher)
        {
            void _AddToListWithCheck(ILauncher ee, Subject<float> s, UpdateListType listtype)
            {
                // An index of 0 or more means the launcher is already listed in that phase, which
                // prevents a duplicate; an existing slot stays even if its observers are gone.
                if (ee.entryIndexes[(int)listtype] < 0 && s != null && s.HasObservers)
                {
                    var list = m_entryUpdateList[listtype];
                    list.Add(ee);
                    ee.entryIndexes[(int)listtype] = list.Count - 1;
                }
            }

            _AddToListWithCheck(launcher, launcher.entryPoints.preFixedUpdate as Subject<float>, UpdateListType.PreFixedUpdate);
            _AddToListWithCheck(launcher, launcher.entryPoints.fixedUpdate as Subject<float>, UpdateListType.FixedUpdate);
            _AddToListWithCheck(launcher, launcher.entryPoints.lateFixedUpdate as Subject<float>, UpdateListType.LateFixedUpdate);
            _AddToListWithCheck(launcher, launcher.entryPoints.fixedUpdateLast as Subject<float>, UpdateListType.FixedUpdateLast);
            _AddToListWithCheck(launcher, launcher.entryPoints.preUpdate as Subject<float>, UpdateListType.PreUpdate);
            _AddToListWithCheck(launcher, launcher.entryPoints.update as Subject<float>, UpdateListType.Update);
            _AddToListWithCheck(launcher, launcher.entryPoints.lateUpdate as Subject<float>, UpdateListType.LateUpdate);
        }

        /// <summary>
        /// Removal leaves holes instead of shifting lists, which keeps every stored index valid for
        /// the other launchers.
        /// </summary>
        void InvalidateOnEntryPointLists(ILauncher launcher)
        {
            for (int i = 0; i < (int)UpdateListType.Num; i++)
            {
                // entryIndexes must have at least Num elements, or this loop throws
                // IndexOutOfRangeException; the bounds check ignores an index that falls outside
                // the current list.
                int index = launcher.entryIndexes[i];
                if (index >= 0 && index < m_entryUpdateList[(UpdateListType)i].Count)
                {
                    m_entryUpdateList[(UpdateListType)i][index] = null;
                }
                launcher.entryIndexes[i] = -1;
            }
            // This second pass also resets any elements past Num.
            for (int i = 0; i < launcher.entryIndexes.Length; i++)
            {
                launcher.entryIndexes[i] = -1;
            }

            {
                int index = m_reserveEntryPointList.IndexOf(launcher);
                if (index >= 0)
                {
                    // Nulled rather than removed, because UpdateEntryPointList skips null entries.
                    m_reserveEntryPointList[index] = null;
                }
            }

            // Pre-increment: the 33rd removal since the last rebuild is the first to flag a full
            // rebuild, which UpdateEntryPointList then performs.
            if (++entryPointListDriftCount > 32)
            {
                entryPointListUpdateRequest = true;
            }
        }

        #endregion
    }
}
