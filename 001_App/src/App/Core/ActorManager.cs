/*
 * Keeps a pool of Addressables-instantiated actors for each DataTableActor.ID, handing actors out
 * and taking them back. CreateActor takes an actor from the cache list, or instantiates one under
 * the hidden cache node through CreateCache. It then moves the actor to the active list, registers
 * it with the world and stamps a unique ID; RemoveActor reverses that move and hides the actor
 * under the cache node. Drama actors bypass both lists: each is instantiated fresh, parented under
 * the world root and released on removal, while unmanaged actors are destroyed. Entry must run
 * first because it builds the cache node, and the actor and clothes tables load lazily on the
 * first create call.
 */
using Rensaren.Core;
using Rensaren.GameFrame;
using App.ActorCartridge;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using System.Threading;

namespace App.Core
{
    public class ActorManager : CartridgeBase<ActorManager>
    {
        const string kGimmickAALabel = "030_Gimmick";
        UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<IList<GameObject>> m_gimmickHandle;

        /// <summary>
        /// Loads every GameObject under the gimmick label once; the handle is kept so later calls
        /// see it as valid and skip the load. A call made while the first load is still running
        /// returns without waiting for it.
        /// </summary>
        public async UniTask LoadALLGimmick()
        {
            if(!m_gimmickHandle.IsValid())
            {
                m_gimmickHandle = Addressables.LoadAssetsAsync<GameObject>(kGimmickAALabel);
                await m_gimmickHandle;
            }
        }

        const string CACHE_NODE_NAME = "ActorManagerCache";

        /// <summary>
        /// Hidden parent for pooled actors, created by Entry; anything that instantiates or returns
        /// an actor needs it to exist first.
        /// </summary>
        GameObject m_cacheNode;

        GameObject cacheNode
        {
            get { return m_cacheNode; }
        }

        DataTableActor m_actorTable;
        DataTableClothes m_actorClothesTable;

        /// <summary>
        /// Actors that are instantiated but idle, grouped by actor ID; each actor's cacheNode is
        /// its entry here.
        /// </summary>
        PoolList<DataTableActor.ID, Actor> m_cacheList  = new PoolList<DataTableActor.ID, Actor>(512); // キャッシュリスト
        /// <summary>
        /// Actors currently handed out; CreateActor and RemoveActor move an actor's cacheNode
        /// between this list and m_cacheList.
        /// </summary>
        PoolList<DataTableActor.ID, Actor> m_activeList = new PoolList<DataTableActor.ID, Actor>(0); // アクティブになっているアクターリスト


        public bool IsCacheNode(UnityEngine.Transform cacheTransform)
        {
            if (m_cacheNode.transform == cacheTransform)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the actor's removal callback first, clearing callbacks only when one was set, then
        /// detaches pooled attack colliders before the object is hidden or freed.
        /// </summary>
        public void RemoveActor(Actor actor, bool isSystemRemove = false)
        {
            if (actor.onRemoveActor != null)
            {
                actor.onRemoveActor(actor, isSystemRemove);
                actor.ClearCallbackFunctions();
            }

            CartridgeBase<AttackColliderPool>.Instance.RemoveColliderFromParenActor(actor);

            // Drama actors never enter the pool lists, so their Addressables instance is released
            // instead of being returned.
            if (actor.dramaActor)
            {
                actor.SetActive(false);
                Addressables.ReleaseInstance(actor.gameObject);
            }
            else if (actor.isManagedActor == false)
            {
                // Actors not marked as managed are destroyed outright.
                UnityEngine.Object.Destroy(actor.gameObject);
            }
            else
            {
                if (actor.worldObject != null)
                {
                    actor.worldObject.RemoveObject();
                }
                // Mirror of the Lend/Return pair in CreateActor: out of the active list and back
                // into the cache list, so a later CreateActor for this ID can reuse it.
                m_activeList.Lend(actor.actorID, actor.cacheNode);
                m_cacheList.Return(actor.actorID, actor.cacheNode);
                actor.gameObject.transform.SetParent(m_cacheNode.transform);
                actor.gameObject.SetActive(false);
                // Cancels the Launcher's pending safety-activate request so it cannot switch the
                // hidden actor back on.
                actor.GetComponent<Launcher>().CancelSafetyActiveRequest();
            }
        }

        public void RemoveActorAll(bool isSystemRemove = false)
        {
            // Keys are copied to an array first because RemoveActor changes the lists while this
            // loop runs.
            DataTableActor.ID[] actor_ids = System.Linq.Enumerable.ToArray(m_activeList.dictionaryKeys);

            foreach (var actor_id in actor_ids)
            {
                LinkedList<Actor> group_list = m_activeList.List(actor_id);
                
                LinkedListNode<Actor> node = group_list.First;
                LinkedListNode<Actor> next;

                // The count is captured up front and next is read before RemoveActor, so the walk
                // does not depend on this node's links once its actor is handed back to the cache
                // list.
                for (int i = 0, group_count = group_list.Count; i < group_count; ++i)
                {
                    next = node.Next;
                    var actor = node.Value;
                    RemoveActor(actor, isSystemRemove);
                    node = next;
                }
            }
        }

        /// <summary>
        /// Same walk as RemoveActorAll, but only actors whose world object type equals type are
        /// returned to the cache.
        /// </summary>
        public void RemoveActorWorldObjectType(DataTableWorldObject.ID type, bool isSystemRemove = false)
        {
            DataTableActor.ID[] actor_ids = System.Linq.Enumerable.ToArray(m_activeList.dictionaryKeys);

            foreach (var actor_id in actor_ids)
            {
                LinkedList<Actor> group_list = m_activeList.List(actor_id);

                LinkedListNode<Actor> node = group_list.First;
                LinkedListNode<Actor> next;

                for (int i = 0, group_count = group_list.Count; i < group_count; ++i)
                {
                    next = node.Next;
                    Actor actor = node.Value;
                    if (actor.worldObject.objectType == type)
                    {
                        RemoveActor(actor, isSystemRemove);
                    }
                    node = next;
                }
            }
        }

        public async UniTask<Actor> CreateActor(DataTableActor.ID actorID, bool forDrama = false, bool visibleWeapon = true)
        {
            return await CreateActor(actorID, forDrama, Vector3.zero, Quaternion.identity, visibleWeapon);
        }

        /// <summary>
        /// Two paths: drama actors are built fresh and synced with the live party, while all other
        /// actors come from the pool and are registered with the world.
        /// </summary>
        public async UniTask<Actor> CreateActor(DataTableActor.ID actorID, bool forDrama, Vector3 position, Quaternion rotation, bool visibleWeapon)
        {
            // 先にテーブルのロード
            if (m_actorTable == null)
            {
                // Lazy table load; SwapPrefabAddressFromEquip also relies on the clothes table
                // loaded here.
                await LoadActorTable(GameFrame.appCoreCancelToken);
            }

            var record = m_actorTable.Data(actorID);

            if (forDrama)
            {
                var ret = await CreateActorDrama(actorID, record, position, rotation);
                ret.secondaryAnimation?.Initialize();

                // Syncing only makes sense while the world exists, since the live party members
                // are the copy sources.
                if(WorldObjects.isInstancing)
                {
                    // 揺れもの情報をコピーしておく
                    Actor cloneSource = null;
                    // Only the player and the three buddies have a live counterpart; for any other
                    // ID cloneSource stays null and nothing is copied.
                    switch(actorID)
                    {
                        case DataTableActor.ID.PLAYER00: cloneSource = WorldObjects.Instance.player; break;
                        case DataTableActor.ID.BUDDY_A: cloneSource = WorldObjects.Instance.buddyA; break;
                        case DataTableActor.ID.BUDDY_B: cloneSource = WorldObjects.Instance.buddyB; break;
                        case DataTableActor.ID.BUDDY_C: cloneSource = WorldObjects.Instance.buddyC; break;
                    }
                    if (cloneSource != null)
                    {
                        SecondaryAnimation.CopyDetails(cloneSource.secondaryAnimation, ret.secondaryAnimation);
                    }

                    // ドラマアニメの生成中にプレイヤーの汗の状態が遷移してたら、ここで他の状態と差異が生じて同期がずれるので、それに対応するため比較してコピーしている。
                    switch (actorID)
                    {
                        case DataTableActor.ID.BUDDY_A:
                        case DataTableActor.ID.BUDDY_B:
                        case DataTableActor.ID.BUDDY_C:
                        case DataTableActor.ID.ENEMY_BOSS_0003_A_LV1:
                        case DataTableActor.ID.ENEMY_BOSS_0004_A_LV1:
                            {
                                Actor player = WorldObjects.Instance.player;
                                if (player != null && ret.secondaryAnimation != null)
                                {
                                    SecondaryAnimation.CopyDetailSweat(player.secondaryAnimation, ret.secondaryAnimation);
                                }
                            }
                            break;
                    }
                }

                // プレイヤーアクターはauto_onが効く　内部状態が安定してからリターンしたいためawaitしてる
                if (actorID == DataTableActor.ID.PLAYER00)
                {
                    // Waits until the setup stops reporting busy, so callers get a player whose
                    // setup has finished.
                    var setup = ret.GetComponent<ActorSetup>().setupClass;
                    await UniTask.WaitWhile(() => setup.isBusy);
                }

                return ret;
            }
            else
            {
                // Marks an actor that was just built by CreateCache, because a fresh actor must
                // not be run through CacheInitialize again.
                bool isCreatedCache = false;

                Actor actor = FindCache(actorID);
                if (actor == null)
                {
                    // キャッシュが無かったら生成
                    actor = await CreateCache(actorID, position, rotation, visibleWeapon: visibleWeapon);
                    isCreatedCache = true;
                }

                // Applied again on reuse, since a cached actor keeps the pose it had when it was
                // returned.
                actor.transform.SetPositionAndRotation(position, rotation);

                //その分の記憶済みのリストに登録
                m_cacheList.Lend(actorID, actor.cacheNode);
                m_activeList.Return(actorID, actor.cacheNode);

                // ワールドオブジェクトへ登録
                actor.worldObject.RegisterObject();

                // ユニークIDを付与
                actor.actorUniqID = publishUniqCounter();

                // キャッシュ生成中だったら初期化の必要はない
                if (isCreatedCache == false)
                {
                    // Resets state left over from the actor's previous use.
                    actor.CacheInitialize();
                    // キャッシュされてるアクター君の場合は、武器を表示するかどうかオプションを受ける。
                    if (actor.setup != null && actor.setup.setupClass != null)
                    {
                        // A freshly built actor already got this value in CreateCache's completion
                        // callback when it was false; a reused actor needs it set here in both
                        // cases.
                        actor.setup.setupClass.visibleWeapon = visibleWeapon;
                    }
                }

                // 揺れもの初期化
                if(actor.secondaryAnimation != null)
                {
                    actor.secondaryAnimation.Initialize();
                }

                // アクターを返す
                return actor;
            }
        }

        readonly Vector3 vNoRegistPosition = new Vector3(0f, 10000f, 0f);

        //アクターが重複しないでキャッシュの退避をするときはこちらを使う
        public async UniTask<Actor> CreateActorNoRegist(DataTableActor.ID actorID)
        {
            return await CreateActorNoRegist(actorID, vNoRegistPosition, Quaternion.identity);
        }

        public async UniTask<Actor> CreateActorNoRegist(DataTableActor.ID actorID, Vector3 position, Quaternion rotation)
        {
            // 先にテーブルのロード
            if (m_actorTable == null)
            {
                await LoadActorTable(GameFrame.appCoreCancelToken);
            }

            Actor actor = FindCache(actorID);
            if (actor == null)
            {
                // With no idle actor, an already active one of the same ID is returned before any
                // new instance is made, so at most one instance is built per call.
                var aList = m_activeList.List(actorID);
                if (aList.Count > 0)
                {
                    actor = aList.First.Value;
                    return actor;
                }
                // A newly built actor stays in the cache list at the given pose, inactive, with
                // weapons visible.
                actor = await CreateCache(actorID, position, rotation, true);
            }

            return actor;
        }


        /// <summary>
        /// Builds a one-off actor that never enters the pool lists; RemoveActor releases it because
        /// dramaActor is set.
        /// </summary>
        public async UniTask<Actor> CreateActorDrama(DataTableActor.ID actorID, DataTableActor.DataPack record, Vector3 position, Quaternion rotation)
        {
            string prefabAddress = SwapPrefabAddressFromEquip(actorID, record.prefabAddress);

            // Addressableから生成したゲームオブジェクトをCacheNodeの下に生成する
            GameObject go = null;
            while (null == go)
            {
                // Instantiates under the cache node and then reparents below; a null result leads
                // to a retry after the delay, with no retry limit.
                go = await Addressables.InstantiateAsync(prefabAddress, position, rotation, m_cacheNode.transform);

                // リトライディレイ
                if (null == go)
                {
                    await LoadFailureRetryDelay();
                }
            }

            var newActor = go.GetComponent<Actor>();
            newActor.actorID = actorID;
            // Left inactive; activation is up to the caller.
            go.SetActive(false);

            newActor.SetUIMode(true);
            newActor.dramaActor = true;

            // ドラアクターの場合、カットの切り替え毎にゲームオブジェクトを破棄している為、WorldObjectから親を取る
            newActor.transform.parent = WorldObjects.Instance.worldObjectRoot.transform;

            return newActor;
        }

        /// <summary>
        /// Waits three seconds between failed instantiate attempts; the second Delay argument makes
        /// the wait ignore Unity's time scale.
        /// </summary>
        async UniTask LoadFailureRetryDelay()
        {
            const int RETRY_INTERVAL = 3;
            Debug.LogWarning(string.Format("InstantiateAsync failed. Retrying in {0} secs...", RETRY_INTERVAL));
            await UniTask.Delay(RETRY_INTERVAL * 1000, true);
        }

        public async UniTask<Actor> CreateCache(DataTableActor.ID actorID)
        {
            return await CreateCache(actorID, Vector3.zero, Quaternion.identity, true);
        }
        /// <summary>
        /// Instantiates one more pooled actor for actorID and adds it to the cache list; the result
        /// is left inactive and is not registered with the world.
        /// </summary>
        public async UniTask<Actor> CreateCache(DataTableActor.ID actorID, Vector3 position, Quaternion rotation, bool visibleWeapon)
        {
            // 先にテーブルのロード
            if (m_actorTable == null)
            {
                await LoadActorTable(GameFrame.appCoreCancelToken);
            }

            var record = m_actorTable.Data(actorID);

            string prefabAddress = SwapPrefabAddressFromEquip(actorID, record.prefabAddress);

            // Addressableから生成したゲームオブジェクトをCacheNodeの下に生成する
            GameObject go = null;
            while (null == go)
            {
                var handle = Addressables.InstantiateAsync(prefabAddress, position, rotation, m_cacheNode.transform);
                // Instantiateが完了したら、
                handle.Completed += (completedHandle) =>
                {
                    if (null == completedHandle.Result)
                        return;

                    if (visibleWeapon == false)
                    {
                        Actor actor = completedHandle.Result.GetComponent<Actor>();
                        if (actor.setup != null && actor.setup.setupClass != null)
                        {
                            actor.setup.setupClass.visibleWeapon = visibleWeapon;
                        }
                    }
                    completedHandle.Result.SetActive(false);
                    return;
                };
                // Polls every frame until the operation completes, whether it succeeded or failed.
                await UniTask.WaitWhile(() => handle.IsDone == false);

                Debug.Log(string.Format("CreateCache handle DebugName: {0}, Status: {1}, OperationException: {2}"
                    , handle.DebugName, handle.Status, handle.OperationException));
                //handle.DebugName : 「prefab_data_model_bedroom_009」のような、Loadしたアドレス
                //handle.Status    : Failed (失敗)
                //handle.OperationException : The given key is not a valid address in the Resource Locator. Key: prefab_data_model_sentou_0001_cos0_beach_offline_task_model_lv1

                go = handle.Result;

                // リトライディレイ
                if (null == go)
                {
                    await LoadFailureRetryDelay();
                }
            }

            //プールに登録
            var newActor = go.GetComponent<Actor>();
            newActor.actorID = actorID;
            // Alloc adds the actor to the cache list under its ID; the returned node is what
            // Lend/Return and Remove use later.
            newActor.cacheNode = m_cacheList.Alloc(newActor.actorID, newActor);

            return newActor;
        }

        /// <summary>
        /// Releases up to num idle actors of this ID, oldest first; a num of -1 or below means all
        /// of them. With five cached and num 2, the first two are released; a num above the count
        /// empties the list, because the loop stops when node is null.
        /// </summary>
        public void DeleteCache(DataTableActor.ID actorID, int num = 1)
        {
            LinkedList<Actor> group_list = m_cacheList.List(actorID);

            if (num <= -1)
            {
                num = group_list.Count;
            }

            LinkedListNode<Actor> node = group_list.First;
            LinkedListNode<Actor> next;

            for (int i = 0; i < num && node != null; ++i)
            {
                // next is read first because Remove takes this actor's node out of the list.
                next = node.Next;
                Actor actor = node.Value;
                m_cacheList.Remove(actorID, actor.cacheNode);
                actor.cacheNode = null;

                Addressables.ReleaseInstance(actor.gameObject);

                node = next;
            }
        }

        public void DeleteCacheAll()
        {
            DataTableActor.ID[] actor_ids = System.Linq.Enumerable.ToArray(m_cacheList.dictionaryKeys);

            foreach (var actor_id in actor_ids)
            {
                DeleteCache(actor_id, -1);
            }
        }

        /// <summary>
        /// Grows or shrinks the idle pool for actorID to exactly num. With 3 cached and num 5,
        /// request_num is 2 and two caches are created one after another; with num 1 it is -2 and
        /// DeleteCache releases two.
        /// </summary>
        public async UniTask AdjustCache(DataTableActor.ID actorID, int num)
        {
            int actor_num = CacheNum(actorID);
            if(actor_num == num)
            {
                return;
            }
            int request_num = num - actor_num;

            if(request_num > 0)
            {
                for(int i = 0 ; i < request_num ; ++i)
                {
                    await CreateCache(actorID);
                }
            }
            else
            {
                DeleteCache(actorID, -request_num);
            }
            return;
        }

        public void RemoveAllActorWithDeleteAllCache()
        {
            // Removal comes first so active actors go back to the cache list and are then released
            // by DeleteCacheAll as well.
            RemoveActorAll(isSystemRemove: false);
            DeleteCacheAll();
        }

        /// <summary>
        /// Scans direct children of the world root, which is where drama actors are parented.
        /// Children without an Actor and managed actors are skipped.
        /// </summary>
        public void RemoveAllUnManagedActor(bool isSystemRemove = false)
        {
            Transform root_trans = WorldObjects.Instance.worldObjectRoot.transform;
            for (int i = 0, child_count = root_trans.transform.childCount; i < child_count; ++i)
            {
                Actor actor = root_trans.transform.GetChild(i).GetComponent<Actor>();
                if (actor == null)
                {
                    continue;
                }

                if (actor.isManagedActor)
                {
                    continue;
                }
                RemoveActor(actor, isSystemRemove);
            }
        }

        public void RemoveWorldObjectTypeUnManagedActor(DataTableWorldObject.ID type, bool isSystemRemove = false)
        {
            Transform root_trans = WorldObjects.Instance.worldObjectRoot.transform;
            for (int i = 0, child_count = root_trans.transform.childCount; i < child_count; ++i)
            {
                Actor actor = root_trans.transform.GetChild(i).GetComponent<Actor>();
                if (actor == null)
                {
                    continue;
                }

                if (actor.isManagedActor)
                {
                    continue;
                }

                // Narrows RemoveAllUnManagedActor's scan to one world object type.
                if(actor.worldObject.objectType != type)
                {
                    continue;
                }

                RemoveActor(actor, isSystemRemove);
            }
        }
        public int CacheNum(DataTableActor.ID actorID)
        {
            return m_cacheList.List(actorID).Count;
        }

        /// <summary>
        /// Returns the first idle actor of this ID, or null when the cache list for it is empty.
        /// </summary>
        private Actor FindCache(DataTableActor.ID actorID)
        {
            LinkedList<Actor> group_list = m_cacheList.List(actorID);
            if (group_list.Count == 0)
            {
                return null;
            }

            return group_list.First.Value;
        }

        private void GenerateRootObject(GameFrame gameFrame)
        {
            m_cacheNode = new GameObject(CACHE_NODE_NAME);
            m_cacheNode.transform.parent = gameFrame.transform;
        }

        /// <summary>
        /// Counter reset value; publishUniqCounter pre-increments, so the first ID after a reset is
        /// 2, then 3.
        /// </summary>
        const int actorUniqIDDefault = 1;

        int m_actorUniqIDCounter = actorUniqIDDefault;

        public void InitializeUniqCounter()
        {
            m_actorUniqIDCounter = actorUniqIDDefault;
        }

        public int publishUniqCounter()
        {
            ++m_actorUniqIDCounter;
            return m_actorUniqIDCounter;
        }
        
        /// <summary>
        /// Builds the cache node under the GameFrame before signalling ready, since instantiate and
        /// return paths parent to it.
        /// </summary>
        public override void Entry(GameFrame gameFrame)
        {
            GenerateRootObject(gameFrame);
            SetReady();
        }

        public override void Remove() { }

        //テーブル取得
        async UniTask<DataTableActor> LoadActorTable(CancellationToken ctoken)
        {
            // Blocks until the DataTable singleton exists; both tables are then cached in fields
            // so later creates skip this wait.
            await UniTask.WaitUntil(() => DataTable.isInstancing);
            m_actorTable = DataTable.Instance.GetTable<DataTableActor>();
            m_actorClothesTable = DataTable.Instance.GetTable<DataTableClothes>();
            return m_actorTable;
        }

        /// <summary>
        /// ActorIDからBattleCharacterTypeへの変換
        /// </summary>
        BattleCharacterType ActorIDTOBattleBattleCharacterType(DataTableActor.ID actorID)
        {
            // Only the player and the three buddy IDs map to a battle character; every other ID
            // gets NONE.
            switch(actorID)
            {
                case DataTableActor.ID.PLAYER00: return BattleCharacterType.Tsumugi;
                    case DataTableActor.ID.BUDDY_A: return BattleCharacterType.Iyo;
                case DataTableActor.ID.BUDDY_B: return BattleCharacterType.Hagane;
                case DataTableActor.ID.BUDDY_C: return BattleCharacterType.Komimi;

            }
            return BattleCharacterType.NONE;
        }

        // プレハブのアドレスを、キャラクターの装備状態に合わせて差し替える
        string SwapPrefabAddressFromEquip(DataTableActor.ID actorID, string prefabAddress)
        {
            BattleCharacterType battle_character_type = ActorIDTOBattleBattleCharacterType(actorID);

            // 対応しているキャラクターでは無かった
            if (battle_character_type == BattleCharacterType.NONE)
            {
                return prefabAddress;
            }

            // 対応しているキャラクターだったら、装備状態に合わせて、ゲームオブジェクトを差し替える処理を差し込む
            DataTableClothes.ID active_clothes_id = GameManager.Instance.GetBattleCharacterActiveClothes(battle_character_type);
            return m_actorClothesTable.Data(active_clothes_id).prefabAddress;
        }
    }
}
