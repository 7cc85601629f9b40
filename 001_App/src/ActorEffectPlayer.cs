/*
 * Manages a player actor's effects each frame: the special-skill aura with its start, weapon and
 * finish effects, the four condition effects, a recovery effect and a ground-water effect. First
 * initialization waits until WorldObjects is ready, then loads the fire, electric and ice
 * special-skill rows into a dictionary and registers their effect IDs. After that it builds a
 * TrackingController and a ConditionEffectController that shares it. Update turns the actor's
 * parameter flags into play or stop requests, places the water effect by hand and then updates
 * tracking. The delayed start and weapon effects run as UniTasks that nothing waits for.
 */
using App;
using App.ActorCartridge;
using App.Core;
using static App.DamageProcessing;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Derives directly from ActorEffectBase rather than the enemy base, so it builds its own tracker
/// and condition controller, and its stun rule differs from the enemy one.
/// </summary>
public class ActorEffectPlayer : ActorEffectBase
{
    /// <summary>足水エフェクト再生位置</summary>
    Transform m_groundWaterTransform;
    /// <summary>ワールドオブジェクト情報</summary>
    WorldObjects m_worldObjects;
    /// <summary>スペシャルスキル関連のエフェクトデータリスト</summary>
    System.Collections.Generic.Dictionary<int,DataTableSpecialSkillEffect.DataPack> m_specialSkillEffectDataList;
    /// <summary>追従エフェクトの管理クラス</summary>
    TrackingController m_trackingController;
    /// <summary>状態異常エフェクトの管理クラス</summary>
    ConditionEffectController m_conditionEffectController;

    /// <summary>
    /// 初回初期化
    /// </summary>
    public override async UniTask FirstInitializeTask(Actor actor)
    {
        await base.FirstInitializeTask(actor);

        //worldObjectsがインスタンスされるまで待ち
        if (WorldObjects.isInstancing == false || WorldObjects.Instance.IsReady() == false)
        {
            // Waits for both the singleton and IsReady, because m_worldObjects becomes the world
            // root for several effects. m_trackingController is assigned after this wait, and
            // Update's null check on it keeps Update out until this whole method has finished.
            await UniTask.WaitUntil(() => WorldObjects.isInstancing && WorldObjects.Instance.IsReady());
        }

        m_worldObjects = WorldObjects.Instance;
        var dataTableSpecialSkillEffect = DataTable.Instance.GetTable<DataTableSpecialSkillEffect>();

        // SpecialSkillEffectのデータを取得
        m_specialSkillEffectDataList = new();

        //炎のスキル
        SetSpecialSkillEffectData(actorEffectData.fireSpecialSkill, dataTableSpecialSkillEffect);
        //電撃のスキル
        SetSpecialSkillEffectData(actorEffectData.electricSpecialSkill, dataTableSpecialSkillEffect);
        //氷のスキル
        SetSpecialSkillEffectData(actorEffectData.iceSpecialSkill, dataTableSpecialSkillEffect);

        // 足水エフェクトの登録
        RegisterEffectId(actorEffectData.floorWater);

        // 回復エフェクトの登録
        RegisterEffectId(actorEffectData.recover);

        var dataTableConditionEffect = DataTable.Instance.GetTable<DataTableConditionEffect>();
        m_trackingController = new();
        m_conditionEffectController = new(dataTableConditionEffect, this, m_trackingController);

        // Sized from stateEffectList.Count as it stands after all the RegisterEffectId calls
        // above.
        m_trackingController.Initialize(stateEffectList.Count);
    }

    /// <summary>
    /// スペシャルスキルに関するエフェクトの取得＆登録
    /// </summary>
    /// <param name="specialSkillEffectId">スペシャルスキルのエフェクトID</param>
    /// <param name="specialSkillEffectTable">スペシャルスキルテーブル</param>
    void SetSpecialSkillEffectData(int specialSkillEffectId, DataTableSpecialSkillEffect specialSkillEffectTable)
    {
        // Skill IDs equal to 1225125243 are skipped. The same value is compared against each aura
        // and weapon ID below, as in PlaySpecialSkillEffect and StopSpecialSkillEffect.
        if (specialSkillEffectId == 1225125243)
        {
            return;
        }

        //キーが存在していればリターン
        if (m_specialSkillEffectDataList.ContainsKey(specialSkillEffectId))
        {
            // Returning here also keeps Dictionary.Add from throwing when two skill fields hold
            // the same ID, and that row's effects are registered only once.
            return;
        }

        // The int key is cast to the table's ID enum for the row lookup. Only the aura and weapon
        // IDs are registered; the start and finish IDs are played directly through EffectPlayer,
        // not as state effects.
        m_specialSkillEffectDataList.Add(specialSkillEffectId, specialSkillEffectTable.Data((DataTableSpecialSkillEffect.ID)specialSkillEffectId));

        // 必要なエフェクトを登録
        if (m_specialSkillEffectDataList[specialSkillEffectId].auraLv1Id != 1225125243)
            RegisterEffectId(m_specialSkillEffectDataList[specialSkillEffectId].auraLv1Id);

        if (m_specialSkillEffectDataList[specialSkillEffectId].auraLv2Id != 1225125243)
            RegisterEffectId(m_specialSkillEffectDataList[specialSkillEffectId].auraLv2Id);

        if (m_specialSkillEffectDataList[specialSkillEffectId].auraLv3Id != 1225125243)
            RegisterEffectId(m_specialSkillEffectDataList[specialSkillEffectId].auraLv3Id);

        if (m_specialSkillEffectDataList[specialSkillEffectId].weaponId != 1225125243)
            RegisterEffectId(m_specialSkillEffectDataList[specialSkillEffectId].weaponId);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize(Actor actor, bool fromPool)
    {
        base.Initialize(actor, fromPool);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void Update(Actor actor, float deltaTime)
    {
        // Returns before even the base update until FirstInitializeTask has created the tracker;
        // everything below relies on the controllers and m_worldObjects.
        if (m_trackingController == null) return;

		base.Update(actor, deltaTime);

        // While the skill is active, the aura for the current element and level is requested every
        // frame. When it is inactive all three skills are stopped, and a finish effect is played
        // only for a skill that had something to stop.
        if (actor.parameter.isSpecialSkill)
        {
            PlaySpecialSkillEffect(actor, actor.parameter.specialSkillLevel, actor.parameter.specialSkillElementType);
        }
        else
        {
            StopSpecialSkillEffect(actorEffectData.fireSpecialSkill, actor);
            StopSpecialSkillEffect(actorEffectData.electricSpecialSkill, actor);
            StopSpecialSkillEffect(actorEffectData.iceSpecialSkill, actor);
        }

        if(actor.parameter.isConditionFire)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionFire, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * (-actor.conditionEffectYOffset));
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionFire, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * (-actor.conditionEffectYOffset));
        }

        if (actor.parameter.isConditionElectric)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionElectric, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * (-actor.conditionEffectYOffset));
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionElectric, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * (-actor.conditionEffectYOffset));
        }

        if (actor.parameter.isConditionIce)
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionIce, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * (-actor.conditionEffectYOffset));
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionIce, actor, DataTableBoneCollection.ID.CHEST, Vector3.up * (-actor.conditionEffectYOffset));
        }

        // Unlike for enemies, the stun effect needs the flag and also the stun, down or damage act
        // state, and it is placed on the HEAD bone raised 0.3 units.
        if (actor.parameter.isConditionStun && (actor.actPlayback.isState(ActPlaybackState.State.ActTypeStun) || actor.actPlayback.isState(ActPlaybackState.State.ActTypeDown) || actor.actPlayback.isState(ActPlaybackState.State.ActTypeDamage)))
        {
            m_conditionEffectController.ValidatePlayConditionEffect(actorEffectData.conditionStun, actor, DataTableBoneCollection.ID.HEAD, Vector3.up * 0.3f);
        }
        else
        {
            m_conditionEffectController.ValidateStopConditionEffect(actorEffectData.conditionStun, actor, DataTableBoneCollection.ID.HEAD, Vector3.up * 0.3f);
        }

        if(actor.parameter.isConditionHpRecover)
        {
            // Falls back to the actor's own transform when no ROOT bone is found; the recovery
            // effect is spawned at that position and tracked to it with a zero offset.
            if (!actor.boneCollection.TryGetBone(DataTableBoneCollection.ID.ROOT, out var root))
            {
                root = actor.transform;
            }

            var go = ValidatePlayEffect(actorEffectData.recover, root.position, null);
            if (go != null)
            {
                m_trackingController.AddTrackingEffectObject(go, root, Vector3.zero);
            }
        }
        else
        {
            // The recovery effect is stopped on every frame in which the flag is clear.
            ValidateStopEffect(actorEffectData.recover);
        }

        // The water effect is requested with the world root transform, not an actor bone, and is
        // then moved to the actor below.
        var groundType = actor.controller.GetStageGroundType();
        if (groundType == DataTableStageGroundType.ID.Water)
        {
            ValidatePlayEffect(actorEffectData.floorWater, m_worldObjects.worldObjectRoot.transform);
        }
        else
        {
            ValidateStopEffect(actorEffectData.floorWater);
        }

        // stateEffectList is indexed by the effect ID. When it holds an instance for floorWater,
        // that instance is moved to the ROOT bone every frame.
        if (stateEffectList[actorEffectData.floorWater] != null)
        {
            stateEffectList[actorEffectData.floorWater].transform.position = actor.boneCollection.GetBone(DataTableBoneCollection.ID.ROOT).position;

            // The ground-water transform is fetched lazily and cached once found; while the
            // controller returns null it is asked again on each frame.
            if (m_groundWaterTransform == null)
            {
                m_groundWaterTransform = actor.controller.GetStageGroundWaterTransform();
            }

            // Only the height is replaced: ROOT at (2, 0.4, 5) with the water transform at y 0.1
            // gives (2, 0.1, 5).
            if (m_groundWaterTransform != null)
            {
                Vector3 tempPosition = stateEffectList[actorEffectData.floorWater].transform.position;
                tempPosition.y = m_groundWaterTransform.position.y;
                stateEffectList[actorEffectData.floorWater].transform.position = tempPosition;
            }
        }

        // Runs last, after all of this frame's play and stop requests.
        m_trackingController.UpdateTracking();
    }

    /// <summary>
    /// スキルによって実行するエフェクトを変更する
    /// </summary>
    /// <param name="actor"></param>
    /// <param name="lv"></param>
    /// <param name="elementType"></param>
    void PlaySpecialSkillEffect(Actor actor, SpecialSkillLevel lv, ElementType elementType)
    {
        // Every ID starts at 0. An element whose skill ID is not in the dictionary, or a level
        // that the inner switch does not match, leaves auraId at 0, and the check below then
        // returns.
        int auraId = 0; // 継続エフェクト
        int weaponId = 0; // 武器にかかるエフェクト
        float weaponDelay = 0;
        int startId = 0; // 出現時のエフェクト
        float startDelay = 0;

        // The three cases differ only in which skill ID they read: start ID and delay, weapon ID
        // and delay, and the aura ID for the current level.
        switch (elementType)
        {
            case ElementType.Fire:
                if (m_specialSkillEffectDataList.ContainsKey(actorEffectData.fireSpecialSkill))
                {
                    startId = m_specialSkillEffectDataList[actorEffectData.fireSpecialSkill].startId;
                    startDelay = m_specialSkillEffectDataList[actorEffectData.fireSpecialSkill].startEffectDelay;
                    weaponId = m_specialSkillEffectDataList[actorEffectData.fireSpecialSkill].weaponId;
                    weaponDelay = m_specialSkillEffectDataList[actorEffectData.fireSpecialSkill].weaponEffectDelay;

                    switch (lv)
                    {
                        case SpecialSkillLevel.LV01:
                            auraId = m_specialSkillEffectDataList[actorEffectData.fireSpecialSkill].auraLv1Id;
                            break;
                        case SpecialSkillLevel.LV02:
                            auraId = m_specialSkillEffectDataList[actorEffectData.fireSpecialSkill].auraLv2Id;
                            break;
                        case SpecialSkillLevel.LV03:
                            auraId = m_specialSkillEffectDataList[actorEffectData.fireSpecialSkill].auraLv3Id;
                            break;
                    }
                }
                break;
            case ElementType.Electric:
                if (m_specialSkillEffectDataList.ContainsKey(actorEffectData.electricSpecialSkill))
                {
                    startId = m_specialSkillEffectDataList[actorEffectData.electricSpecialSkill].startId;
                    startDelay = m_specialSkillEffectDataList[actorEffectData.electricSpecialSkill].startEffectDelay;
                    weaponId = m_specialSkillEffectDataList[actorEffectData.electricSpecialSkill].weaponId;
                    weaponDelay = m_specialSkillEffectDataList[actorEffectData.electricSpecialSkill].weaponEffectDelay;

                    switch (lv)
                    {
                        case SpecialSkillLevel.LV01:
                            auraId = m_specialSkillEffectDataList[actorEffectData.electricSpecialSkill].auraLv1Id;
                            break;
                        case SpecialSkillLevel.LV02:
                            auraId = m_specialSkillEffectDataList[actorEffectData.electricSpecialSkill].auraLv2Id;
                            break;
                        case SpecialSkillLevel.LV03:
                            auraId = m_specialSkillEffectDataList[actorEffectData.electricSpecialSkill].auraLv3Id;
                            break;
                    }
                }
                break;
            case ElementType.Ice:
                if (m_specialSkillEffectDataList.ContainsKey(actorEffectData.iceSpecialSkill))
                {
                    startId = m_specialSkillEffectDataList[actorEffectData.iceSpecialSkill].startId;
                    startDelay = m_specialSkillEffectDataList[actorEffectData.iceSpecialSkill].startEffectDelay;
                    weaponId = m_specialSkillEffectDataList[actorEffectData.iceSpecialSkill].weaponId;
                    weaponDelay = m_specialSkillEffectDataList[actorEffectData.iceSpecialSkill].weaponEffectDelay;

                    switch (lv)
                    {
                        case SpecialSkillLevel.LV01:
                            auraId = m_specialSkillEffectDataList[actorEffectData.iceSpecialSkill].auraLv1Id;
                            break;
                        case SpecialSkillLevel.LV02:
                            auraId = m_specialSkillEffectDataList[actorEffectData.iceSpecialSkill].auraLv2Id;
                            break;
                        case SpecialSkillLevel.LV03:
                            auraId = m_specialSkillEffectDataList[actorEffectData.iceSpecialSkill].auraLv3Id;
                            break;
                    }
                }
                break;
        }
        //IDが定義されていない場合
        if (auraId == 0 || weaponId == 0 || auraId == 1225125243 || weaponId == 1225125243)
        {
            return;
        }
        // Uses Unity's object truth test, which is false for null and destroyed objects. The start
        // and weapon effects are launched only on a frame where this call returns an object.
        var go = ValidatePlayEffect(auraId, m_worldObjects.worldObjectRoot.transform);
        if (go)
        {
            m_trackingController.AddTrackingEffectObject(go, actor.boneCollection.GetBone(DataTableBoneCollection.ID.ROOT), Vector3.zero);

            // The start effect uses the ROOT position as it is now, and the weapon effect the
            // R_ITEM bone, each after its table delay. Forget starts them without waiting, so
            // Update carries on in the same frame.
            PlayEffectAsync((DataTableEffect.ID)startId, actor.boneCollection.GetBone(DataTableBoneCollection.ID.ROOT).position, startDelay).Forget();
            PlayStateEffectAsync((DataTableEffect.ID)weaponId, actor.boneCollection.GetBone(DataTableBoneCollection.ID.R_ITEM), Vector3.zero, weaponDelay).Forget();
        }
    }

    async UniTaskVoid PlayEffectAsync(DataTableEffect.ID effectId, Vector3 position, float delay)
    {
        // Converts the delay from seconds to milliseconds and truncates: 0.25 gives 250 ms, and
        // 0.0004 gives 0 ms.
        await UniTask.Delay((int)(delay * 1000));
        var go = EffectPlayer.Instance.Play((DataTableEffect.ID)effectId);
        if (go != null)
        {
            go.transform.SetParent(m_worldObjects.worldObjectRoot.transform);
            go.transform.position = position;
            var ec = go.SafeGetComponent<EffectController>();
            // Played through EffectPlayer, not as a state effect, so it is neither registered nor
            // tracked. No actor is passed, and it stays at the position it was given.
            ec.StartupInitialize(
                ActPlaybackEffect.EffectParameter.LifeMode.EffectTime,
                null,
                5.0f,
                false,
                0);
            
            // The remove action fades the pooled effect over 10 / UnitFrameRate seconds; a rate of
            // 30 gives about 0.33 s.
            ec.SetRemoveAction(() =>
            {
                go.SafeGetComponent<PooledEffectController>().RequestFadeOut(10.0f / ConstSettings.UnitFrameRate);
            });
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Waits for the delay, then plays a state effect at offset under parent. It is added to the
    /// tracker only when isAddTracking is true and a target is given, and both are off by default.
    /// </summary>
    async UniTaskVoid PlayStateEffectAsync(DataTableEffect.ID effectId, Transform parent, Vector3 offset, float delay, Transform target = null, bool isAddTracking = false)
    {
        await UniTask.Delay((int)(delay * 1000));
        var go = ValidatePlayEffect(effectId, offset, parent);
        if (go != null && isAddTracking && target != null)
        {
            m_trackingController.AddTrackingEffectObject(go, target, offset);
        }
    }

    /// <summary>
    /// スペシャルスキルのエフェクトを停止させる
    /// </summary>
    /// <param name="specialSkillEffectId">スペシャルスキルのエフェクトID</param>
    /// <param name="actor">アクター情報</param>
    void StopSpecialSkillEffect(int specialSkillEffectId, Actor actor)
    {
        // Records whether any aura level or the weapon effect was stopped. The |= operator does
        // not short-circuit, so all four ValidateStopEffect calls run even after one of them
        // returns true.
        bool stopedAnyAura = false;

        if (specialSkillEffectId == 1225125243)
        {
            return;
        }

        //キーが存在していなければリターン
        if (m_specialSkillEffectDataList.ContainsKey(specialSkillEffectId) == false)
        {
            return;
        }

        // オーラ系のエフェクトを停止させる
        stopedAnyAura |= ValidateStopEffect(m_specialSkillEffectDataList[specialSkillEffectId].auraLv1Id);
        stopedAnyAura |= ValidateStopEffect(m_specialSkillEffectDataList[specialSkillEffectId].auraLv2Id);
        stopedAnyAura |= ValidateStopEffect(m_specialSkillEffectDataList[specialSkillEffectId].auraLv3Id);
        stopedAnyAura |= ValidateStopEffect(m_specialSkillEffectDataList[specialSkillEffectId].weaponId);

        // 1度もオーラ系エフェクトを停止させてない＝スキル発動状態ではなかった場合
        if (stopedAnyAura == false)
        {
            return;
        }

        // 終了時のエフェクト
        if (m_specialSkillEffectDataList[specialSkillEffectId].finishId != 1225125243)
        {
            var go = EffectPlayer.Instance.Play((DataTableEffect.ID)m_specialSkillEffectDataList[specialSkillEffectId].finishId);
            if (go != null)
            {
                go.transform.SetParent(m_worldObjects.worldObjectRoot.transform);
                go.transform.position = actor.boneCollection.GetBone(DataTableBoneCollection.ID.ROOT).position;
                m_trackingController.AddTrackingEffectObject(go, actor.boneCollection.GetBone(DataTableBoneCollection.ID.ROOT), Vector3.zero);
                var ec = go.SafeGetComponent<EffectController>();
                ec.StartupInitialize(
                    ActPlaybackEffect.EffectParameter.LifeMode.EffectTime,
                    actor,
                    5.0f,
                    false,
                    0);
                // Gets the PooledEffectController through ec, the EffectController taken from go,
                // and fades out over 10 / UnitFrameRate seconds, the same as the start effect.
                ec.SetRemoveAction(() =>
                {
                    ec.SafeGetComponent<PooledEffectController>().RequestFadeOut(10.0f / ConstSettings.UnitFrameRate);
                });
                go.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 削除
    /// </summary>
    public override void OnRemove(Actor actor, bool isSystemRemove)
    {
        base.OnRemove(actor, isSystemRemove);

        // Runs after the base removal and only clears the tracker's references; the tracker stays,
        // because Initialize does not rebuild it.
        m_trackingController.ClearReferences();
    }
}
