/*
 * Keeps one pooled effect instance per registered effect id for an actor, and plays or stops it on
 * request. It also has helpers for status-condition effects and for effects that follow a
 * transform. An id must first be registered, which stores it with no instance, before
 * ValidatePlayEffect will play it. Playing binds the instance to that id, and a second play is
 * refused while the bound instance is still active. ValidateStopEffect fades the bound instance
 * out and unbinds it, and OnRemove sends every bound instance back to its pool at once.
 * ConditionEffectController registers its ids through the owner and hands each main effect to a
 * TrackingController, whose UpdateTracking must be called each frame to move the effect with its
 * bone.
 */
using System;
using System.Collections.Generic;
using App;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Rensaren.GameFrame;
using static App.ActPlaybackEffect;

/// <summary>
/// Derived classes run FirstInitializeTask to load their effect data and register the ids they use,
/// then call the Validate methods each frame; overrides of Initialize and OnRemove must call the
/// base so the removal handler is added and removed.
/// </summary>
public abstract class ActorEffectBase : IActorEffect
{
    #region TrackingController

    /// <summary>
    /// Holds a reusable list of effect-to-target bindings; freed slots stay in the list and are
    /// filled again by AddTrackingEffectObject instead of being removed.
    /// </summary>
    protected class TrackingController
    {
        public List<TrackingParameter> trackingParameterList => m_trackingParameterList;
        private List<TrackingParameter> m_trackingParameterList; //!< エフェクトを追従させるためのパラメーターのリスト

        /// <summary>
        /// cacheCount only sets the list capacity; the list starts empty.
        /// </summary>
        public TrackingController(int cacheCount)
        {
            m_trackingParameterList = new List<TrackingParameter>(cacheCount);
        }
        /// <summary>
        /// Leaves the list null, so Initialize must run before any other member is used.
        /// </summary>
        public TrackingController()
        {

        }
        public void Initialize(int cacheCount)
        {
            m_trackingParameterList = new List<TrackingParameter>(cacheCount);
        }

        /// <summary>
        /// 登録されているエフェクトを稼働効果を追従させる
        /// </summary>
        public void UpdateTracking()
        {
            // Each bound effect is moved to its target plus offset; a slot whose effect is no
            // longer active in the hierarchy, such as one faded out and returned to its pool, is
            // cleared so it can be reused.
            foreach (var pram in m_trackingParameterList)
            {
                if (pram == null)
                {
                    continue;
                }

                if (pram.IsNull())
                {
                    continue;
                }

                if (pram.EffectObject.activeInHierarchy)
                {
                    // Target position first, then offset added: a target at (1,2,0) with offset
                    // (0,-0.3,0) gives (1,1.7,0).
                    pram.EffectObject.transform.position = pram.TrackingTarget.position;
                    pram.EffectObject.transform.position += pram.Offset;
                    continue;
                }

                pram.ClearParameter();
            }
        }

        /// <summary>
        /// 追従させるエフェクトを登録する
        /// </summary>
        /// <param name="go"></param>
        public void AddTrackingEffectObject(GameObject go, Transform target, Vector3 offset)
        {
            // Fills the first empty slot, with both references null, so the list does not grow
            // while effects are recycled; a new entry is appended only when no empty slot exists.
            foreach (var pram in m_trackingParameterList)
            {
                if (pram == null)
                {
                    continue;
                }

                if (!pram.IsNull())
                {
                    continue;
                }
                pram.SetParameter(go, target, offset);
                return;
            }

            m_trackingParameterList.Add(new TrackingParameter(go, target, offset));
        }

        /// <summary>
        /// 参照を削除する
        /// </summary>
        public void ClearReferences()
        {
            // Clears every slot but keeps the entries, so later AddTrackingEffectObject calls
            // reuse them.
            foreach (var pram in m_trackingParameterList)
            {
                if (pram == null)
                {
                    continue;
                }

                pram.ClearParameter();
            }
        }
    }

    /// <summary>
    /// One binding of an effect object to a target transform and offset.
    /// </summary>
    protected class TrackingParameter
    {
        public GameObject EffectObject => m_effectObject;
        private GameObject m_effectObject; // エフェクトを表示しているGameObject
        public Transform TrackingTarget => m_trackingTarget;
        private Transform m_trackingTarget; // エフェクトを表示させたい追従ターゲット
        public Vector3 Offset => m_offset;
        private Vector3 m_offset; // エフェクトを表示させたい場所のオフセット値

        public TrackingParameter(GameObject _effObj, Transform _target, Vector3 _offset)
        {
            this.m_effectObject = _effObj;
            this.m_trackingTarget = _target;
            this.m_offset = _offset;
        }

        /// <summary>
        /// 効果と対象がなにも登録されていない状態かを確認する
        /// </summary>
        /// <returns></returns>
        public bool IsNull()
        {
            // Both references must be null for the slot to count as empty; a slot with only one
            // reference set is treated as in use.
            return this.m_effectObject == null &&
                   this.m_trackingTarget == null;
        }

        /// <summary>
        /// 効果と対象の登録を行う
        /// </summary>
        /// <param name="_effObj"></param>
        /// <param name="_target"></param>
        /// <param name="_offset"></param>
        public void SetParameter(GameObject _effObj, Transform _target , Vector3 _offset)
        {
            this.m_effectObject = _effObj;
            this.m_trackingTarget = _target;
            this.m_offset = _offset;
        }

        /// <summary>
        /// 効果と対象の登録を解除する
        /// </summary>
        public void ClearParameter()
        {
            this.m_effectObject = null;
            this.m_trackingTarget = null;
            this.m_offset = Vector3.zero;
        }
    }
    #endregion

    #region ConditionEffectController
    /// <summary>
    /// Plays and stops status-ailment effects. The effect ids for fire, electric, ice and stun come
    /// from the actor's effect data, and each main, start and finish effect id is registered with
    /// the owner so it gets its own pooled slot.
    /// </summary>
    protected class ConditionEffectController
    {
        /// <summary>
        /// 状態異常エフェクトデータのリスト
        /// </summary>
        public Dictionary<int, DataTableConditionEffect.DataPack> conditionEffectDataList => m_conditionEffectDataList;
        /// <summary>
        /// Keyed by condition effect id; each id appears once, even if several condition fields
        /// share it.
        /// </summary>
        private Dictionary<int, DataTableConditionEffect.DataPack> m_conditionEffectDataList = null;
        private TrackingController m_trackingController = null;
        private ActorEffectBase m_actorEffect = null;

        /// <summary>
        /// Reads the fire, electric, ice and stun ids from the owner's actor effect data, so the
        /// owner must already have run its FirstInitializeTask; the tracking controller is only
        /// stored here.
        /// </summary>
        public ConditionEffectController(DataTableConditionEffect conditionEffectTable, ActorEffectBase actorEffect, TrackingController trackingController)
        {
            m_trackingController = trackingController;
            m_actorEffect = actorEffect;
            m_conditionEffectDataList = new Dictionary<int, DataTableConditionEffect.DataPack>();
            SetConditionEffectData(actorEffect.actorEffectData.conditionFire, conditionEffectTable);
            SetConditionEffectData(actorEffect.actorEffectData.conditionElectric, conditionEffectTable);
            SetConditionEffectData(actorEffect.actorEffectData.conditionIce, conditionEffectTable);
            SetConditionEffectData(actorEffect.actorEffectData.conditionStun, conditionEffectTable);
        }

        /// <summary>
        /// 状態異常エフェクトデータのリストにデータを追加する
        /// </summary>
        /// <param name="conditionEffectId"></param>
        /// <param name="conditionEffectTable"></param>
        private void SetConditionEffectData(int conditionEffectId, DataTableConditionEffect conditionEffectTable)
        {
            // NONE ids are skipped, and a repeated id is loaded and registered only once.
            if (conditionEffectId == (int)DataTableConditionEffect.ID.NONE) return;
            if (m_conditionEffectDataList.ContainsKey(conditionEffectId)) return;

            m_conditionEffectDataList.Add(conditionEffectId, conditionEffectTable.Data((DataTableConditionEffect.ID)conditionEffectId));
            // All three effect ids are registered with the owner; RegisterEffectId ignores any
            // NONE among them, and later plays of that id then do nothing.
            m_actorEffect.RegisterEffectId(m_conditionEffectDataList[conditionEffectId].mainEffectId);
            m_actorEffect.RegisterEffectId(m_conditionEffectDataList[conditionEffectId].startEffectId);
            m_actorEffect.RegisterEffectId(m_conditionEffectDataList[conditionEffectId].finishEffectId);
        }

        /// <summary>
        /// 状態異常エフェクトを付ける
        /// </summary>
        /// <param name="conditionEffectId"></param>
        /// <param name="actor"></param>
        /// <param name="boneId"></param>
        /// <param name="offset"></param>
        public void ValidatePlayConditionEffect(int conditionEffectId, Actor actor, DataTableBoneCollection.ID boneId, Vector3 offset)
        {
            // Does nothing for NONE, for ids not loaded in the constructor, or when the condition
            // has no main effect.
            if (conditionEffectId == (int)DataTableConditionEffect.ID.NONE) return;
            if (!m_conditionEffectDataList.ContainsKey(conditionEffectId)) return;
            if (m_conditionEffectDataList[conditionEffectId].mainEffectId == (int)DataTableEffect.ID.NONE) return;

            // The main effect goes under the world root at local zero; null comes back while the
            // previous main instance is still active, so calling this every frame while the
            // condition holds starts it only once.
            GameObject effectGameObject = m_actorEffect.ValidatePlayEffect(m_conditionEffectDataList[conditionEffectId].mainEffectId, WorldObjects.Instance.worldObjectRoot.transform);
            if (effectGameObject == null) return;
            // Falls back to the actor's own transform when the bone is not in its collection.
            if (!actor.boneCollection.TryGetBone(boneId, out var targetBone))
            {
                targetBone = actor.transform;
            }

            // Position and scale are set after ValidatePlayEffect reset them; the scale is
            // actor.conditionEffectScale on all axes, so 1.5 gives (1.5,1.5,1.5).
            effectGameObject.transform.position = targetBone.position + offset;
            effectGameObject.transform.localScale = Vector3.one * actor.conditionEffectScale;
            m_trackingController.AddTrackingEffectObject(effectGameObject, targetBone, offset);

            //開始時のエフェクトを付ける
            GameObject startEffect = m_actorEffect.ValidatePlayEffect(m_conditionEffectDataList[conditionEffectId].startEffectId, targetBone.position);
            // The start effect is placed at the bone position without the offset, given as a local
            // position under the world root, and plays only alongside a newly started main effect.
            if (startEffect != null)
            {
                EffectController ec = startEffect.SafeGetComponent<EffectController>();
                // Uses the EffectTime life mode with 5 as its time argument; its remove action
                // fades it out through its pooled controller with the same fade length
                // ValidateStopEffect uses.
                ec.StartupInitialize(EffectParameter.LifeMode.EffectTime, actor, 5f);
                ec.SetRemoveAction(() => ec.SafeGetComponent<PooledEffectController>().RequestFadeOut(0.16666667f));
            }
        }

        /// <summary>
        /// 状態異常エフェクトを外す
        /// </summary>
        /// <param name="conditionEffectId"></param>
        /// <param name="actor"></param>
        /// <param name="boneId"></param>
        /// <param name="offset"></param>
        public void ValidateStopConditionEffect(int conditionEffectId, Actor actor, DataTableBoneCollection.ID boneId, Vector3 offset)
        {
            if (conditionEffectId == (int)DataTableConditionEffect.ID.NONE) return;
            if (!m_conditionEffectDataList.ContainsKey(conditionEffectId)) return;
            // Continues only when the main effect was active and has just been faded out, so
            // repeated calls while the condition is off play the finish effect once.
            if (!m_actorEffect.ValidateStopEffect(m_conditionEffectDataList[conditionEffectId].mainEffectId)) return;

            if (!actor.boneCollection.TryGetBone(boneId, out var targetBone))
            {
                targetBone = actor.transform;
            }

            //終了時のエフェクトを付ける
            GameObject finishEffect = m_actorEffect.ValidatePlayEffect(m_conditionEffectDataList[conditionEffectId].finishEffectId, targetBone.position + offset);
            // Unlike the start effect, the finish effect is placed at the bone plus the offset;
            // its lifetime and fade are set up the same way.
            if (finishEffect != null)
            {
                EffectController ec = finishEffect.SafeGetComponent<EffectController>();
                ec.StartupInitialize(EffectParameter.LifeMode.EffectTime, actor, 5f);
                ec.SetRemoveAction(() => ec.SafeGetComponent<PooledEffectController>().RequestFadeOut(0.16666667f));
            }
        }
    }
    #endregion

    /// <summary>
    /// ステートごとのエフェクトのリスト
    /// </summary>
    protected Dictionary<int, PooledEffectController> stateEffectList => m_stateEffectList;
    /// <summary>
    /// Maps each registered effect id to the pooled instance now playing for it, or to null when
    /// none is bound; unregistered ids are never played.
    /// </summary>
    private Dictionary<int, PooledEffectController> m_stateEffectList = null;

    /// <summary>
    /// アクター効果情報
    /// </summary>
    protected DataTableActorEffect.DataPack actorEffectData => m_actorEffectData;
    /// <summary>
    /// Row chosen by actor type in FirstInitializeTask; holds the effect ids that derived classes
    /// use.
    /// </summary>
    private DataTableActorEffect.DataPack m_actorEffectData = default;

    public virtual async UniTask FirstInitializeTask(Actor actor)
    {
        // Waits on the Update loop until the data table cartridge exists and reports ready, and
        // skips the wait when it already does.
        if (!CartridgeBase<DataTable>.isInstancing || !CartridgeBase<DataTable>.Instance.IsReady())
        {
            await UniTask.WaitUntil(() => CartridgeBase<DataTable>.isInstancing && CartridgeBase<DataTable>.Instance.IsReady(), PlayerLoopTiming.Update);
        }

        DataTableActorEffect dataTableActorEffect = CartridgeBase<DataTable>.Instance.GetTable<DataTableActorEffect>();
        // The actor type value is used directly as the actor effect id; types without a row use
        // DEFAULT.
        DataTableActorEffect.ID dataTableActorEffectId = (DataTableActorEffect.ID)actor.actorType;
        if (!dataTableActorEffect.ContainsKey(dataTableActorEffectId))
        {
            dataTableActorEffectId = DataTableActorEffect.ID.DEFAULT;
        }

        m_actorEffectData = dataTableActorEffect.Data(dataTableActorEffectId);
        // Replaces any dictionary built earlier, so ids must be registered after this call;
        // derived overrides await the base first.
        m_stateEffectList = new Dictionary<int, PooledEffectController>();
    }

    public virtual void Initialize(Actor actor, bool fromPool)
    {
        // Pairs with the unsubscribe at the end of OnRemove.
        actor.onRemoveActor += OnRemove;
    }

    public virtual void Update(Actor actor, float deltaTime)
    {

    }

    public virtual void LateUpdate(Actor actor, float deltaTime)
    {

    }

    public virtual void OnRemove(Actor actor, bool isSystemRemove)
    {
        // Keys with a bound instance are gathered first and changed afterwards, so the dictionary
        // is not written while it is being enumerated; the list is allocated only when something
        // is bound.
        List<int> removeList = null;
        foreach (var stateEffect in m_stateEffectList)
        {
            if (stateEffect.Value != null)
            {
                if (removeList == null)
                {
                    removeList = new List<int>(1);
                }
                removeList.Add(stateEffect.Key);
            }
        }

        if (removeList != null)
        {
            foreach (var key in removeList)
            {
                // Bound instances go back to the pool at once, without a fade, and the key stays
                // registered with null so the id can be played again.
                m_stateEffectList[key].RequestReturnToPoolInstant();
                m_stateEffectList[key] = null;
            }
        }

        actor.onRemoveActor -= OnRemove;
    }

    /// <summary>
    /// ステートごとのエフェクトのリストにエフェクトデータを登録する
    /// </summary>
    /// <param name="effectId"></param>
    protected void RegisterEffectId(DataTableEffect.ID effectId)
    {
        // NONE is never registered; the dictionary is created with capacity 1 if missing, and a
        // duplicate id keeps its current binding.
        if (effectId == DataTableEffect.ID.NONE) return;
        if (m_stateEffectList == null) m_stateEffectList = new Dictionary<int, PooledEffectController>(1);
        if (m_stateEffectList.ContainsKey((int)effectId)) return;
        m_stateEffectList.Add((int)effectId, null);
    }

    protected void RegisterEffectId(int effectId)
    {
        RegisterEffectId((DataTableEffect.ID)effectId);
    }

    /// <summary>
    /// エフェクトの再生処理
    /// エフェクトリストにない場合は再生しない
    /// </summary>
    /// <param name="effectId"></param>
    /// <param name="playPosition"></param>
    /// <returns></returns>
    protected GameObject ValidatePlayEffect(DataTableEffect.ID effectId, Vector3 playPosition, Transform parent = null)
    {
        if (m_stateEffectList == null) return null;
        if (!m_stateEffectList.ContainsKey((int)effectId)) return null;
        // A registered id whose instance is still active is refused, so the same effect never
        // plays twice at once.
        if (m_stateEffectList[(int)effectId] != null && m_stateEffectList[(int)effectId].gameObject.activeInHierarchy) return null;

        // An inactive bound instance is reused; otherwise a new one is requested from
        // EffectPlayer, and a null result is returned with nothing bound.
        GameObject effect = m_stateEffectList[(int)effectId]?.gameObject;
        if (effect == null)
        {
            effect = EffectPlayer.Instance.Play(effectId);
        }

        if(effect != null)
        {
            // playPosition is a local position under the parent, or under the world root when no
            // parent is given; rotation and scale are reset so a reused instance keeps none of its
            // earlier transform.
            if (parent == null)
            {
                effect.transform.SetParent(WorldObjects.Instance.worldObjectRoot.transform);
            }
            else
            {
                effect.transform.SetParent(parent);
            }
            effect.transform.localPosition = playPosition;
            effect.transform.localRotation = Quaternion.identity;
            effect.transform.localScale = Vector3.one;
            effect.SetActive(true);
            m_stateEffectList[(int)effectId] = effect.GetComponent<PooledEffectController>();
        }

        return effect;
    }

    protected GameObject ValidatePlayEffect(DataTableEffect.ID effectId, Transform parent)
    {
        return ValidatePlayEffect(effectId, Vector3.zero, parent);
    }

    protected GameObject ValidatePlayEffect(int effectId, Vector3 playPosition, Transform parent = null)
    {
        return ValidatePlayEffect((DataTableEffect.ID)effectId, playPosition, parent);
    }

    protected GameObject ValidatePlayEffect(int effectId, Transform parent)
    {
        return ValidatePlayEffect((DataTableEffect.ID)effectId, Vector3.zero, parent);
    }

    /// <summary>
    /// エフェクトの停止処理
    /// エフェクトリストにない場合は停止しない
    /// </summary>
    /// <param name="effectId"></param>
    /// <returns></returns>
    protected bool ValidateStopEffect(DataTableEffect.ID effectId)
    {
        if (m_stateEffectList == null) return false;
        if (!m_stateEffectList.ContainsKey((int)effectId)) return false;
        if (m_stateEffectList[(int)effectId] == null) return false;

        // An instance that has already gone inactive is only unbound and reports false, so callers
        // do not treat it as a stop.
        if (!m_stateEffectList[(int)effectId].gameObject.activeInHierarchy)
        {
            m_stateEffectList[(int)effectId] = null;
            return false;
        }

        // Fades with a length of 0.16666667 and unbinds at once, so a following ValidatePlayEffect
        // fetches a new instance from EffectPlayer instead of the fading one.
        m_stateEffectList[(int)effectId].RequestFadeOut(0.16666667f);
        m_stateEffectList[(int)effectId] = null;

        return true;
    }

    protected bool ValidateStopEffect(int effectId)
    {
        return ValidateStopEffect((DataTableEffect.ID)effectId);
    }
}
