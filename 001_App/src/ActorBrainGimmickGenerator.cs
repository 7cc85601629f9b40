/*
 * Walks the layout's spawnData entries in order, one spawn per entry, and wraps to the first after
 * the last. For each entry the timer waits startWaitTime, spawns the entry's actor once and
 * requests its action, then advances after startWaitTime plus endWaitTime. Nothing advances while
 * IsExecute is false. GenerateActor fills the shared spawnParam, creates, places and aims the
 * actor, and hands it a first velocity that onFirstAddVelocity applies once.
 */
using App;
using App.ActorCartridge;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

public class ActorBrainGimmickGenerator : ActorBrainExecute
{
    #region Parameters

    private LayoutParameterGenerator layoutGenerator => layout as LayoutParameterGenerator;

    private int currentIndex = 0;
    /// <summary>
    /// Differs from currentIndex whenever a new entry starts, so layout.SendMessage fires once per
    /// entry, including after a wrap.
    /// </summary>
    private int keepIndex = -1;

    private float timer = 0;

    private ActPlaybackGimmickSpwan.GimmickSpwanParameter spawnParam;

    private bool bSpawn = false;
    #endregion

    public override void AIInitialize(bool fromPool)
    {
        currentIndex = 0;
        keepIndex = -1;
        timer = 0.0f;
        bSpawn = false;

        layout = actor.layoutParameter as LayoutParameterGenerator;
        base.AIInitialize(fromPool);
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);

        if (!IsExecute) return;

        if (keepIndex != currentIndex)
        {
            layout.SendMessage();
            keepIndex = currentIndex;
        }

        timer += deltaTime;

        // データ取得
        var data = layoutGenerator.data.spawnData[currentIndex];

        // タイマー処理待ち時間経過したら
        if (timer >= data.startWaitTime)
        {
            // 出しているアクターが居なければ出す
            if (!bSpawn)
            {
                // E.g. startWaitTime 1 and endWaitTime 2 spawn at 1 second and move on at 3, after
                // which the timer restarts at 0.
                GenerateActor(actor, data.spawnActor, data.spawnActorAction, layoutGenerator.data.eularOffset, layoutGenerator.data.speed, layoutGenerator.data.drag, data.deadSendMessageId).Forget();

                // NONE and IDLE leave the generator's own act unchanged.
                if (data.action != App.DataTableAct.ID.NONE && data.action != App.DataTableAct.ID.IDLE)
                {
                    actor.actPlayback.RequestAct(data.action);
                }

                bSpawn = true;
            }
            else
            {
                // タイマー処理待ち時間と終了まちの経過後
                if (timer >= data.startWaitTime + data.endWaitTime)
                {
                    // 次のインデックス用意
                    currentIndex++;

                    // リセット
                    timer = 0;
                    bSpawn = false;

                    CheckInvalidLoopInterruption(data);
                }
            }
        }

        // 最後まで見終わったら戻る
        if (currentIndex >= layoutGenerator.data.spawnData.Count)
        {
            currentIndex = 0;
            keepIndex = -1;

            CountLoopTime();
        }
    }

    #region 生成処理

    private async UniTaskVoid GenerateActor(Actor actor, DataTableActor.ID spawnActorID, DataTableAct.ID spawnInitialActionID, Vector3 eularOffset, float speed, float drag, DataTableMessage.ID deadSendMsgId)
    {
        spawnParam.Initialize();
        spawnParam.gimmickActorID = spawnActorID;
        spawnParam.boneID = DataTableBoneCollection.ID.NONE;

        spawnParam.worldGimmick = true;
        spawnParam.baggageGimmick = false;

        spawnParam.boneEulerAngle = Vector3.zero;
        spawnParam.boneOffsetPosition = Vector3.zero;

        // NONE or IDLE both start the spawned actor in IDLE.
        spawnParam.initializeActID = spawnInitialActionID == App.DataTableAct.ID.IDLE || spawnInitialActionID == App.DataTableAct.ID.NONE ? DataTableAct.ID.IDLE : spawnInitialActionID;
        spawnParam.sendMessage = false;

        var spawnActor = await ActPlaybackGimmickSpwan.Create(actor, spawnParam, null);

        if (spawnActor != null && spawnActor.worldObject != null)
        {
            spawnActor.worldObject.SetInactive(WorldObject.INACTIVE_TYPE.FAR_CLIP, false);
            spawnActor.worldObject.SetInactive(WorldObject.INACTIVE_TYPE.STAGE_SECTION, false);
            spawnActor.worldObject.SetSectionNo(actor.worldObject.sectionNo);
        }

        if (spawnActor != null)
        {
            // The offset is applied in the generator's frame; e.g. eularOffset (0,90,0) on an
            // unrotated generator points along +X, so speed 5 gives (5,0,0).
            var direction = actor.transform.rotation * Quaternion.Euler(eularOffset) * Vector3.forward;
            // Facing uses only the horizontal part of the direction, while the first velocity
            // keeps its vertical part.
            spawnActor.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(direction, Vector3.up)).normalized;

            spawnActor.controller.firstAddVelocity = direction * speed;
            spawnActor.controller.firstDrag = drag;
            spawnActor.controller.onFirstAddVelocity += onFirstAddVelocity;

            // Polls every frame with no limit until the spawned brain is ready, before touching
            // its brain class.
            while (!spawnActor.brain.isReady)
            {
                await UniTask.DelayFrame(0);
            }

            if (spawnActor.actorType == DataTableActorType.ID.ENEMY && spawnActor.brain.brainClass != null)
            {
                (spawnActor.brain.brainClass as App.AIEnemy.AIEnemyBase)?.ResetSpawnPosition();
            }

            // アクター消失時に送るメッセージのGUIDをセットする
            if (spawnActor.brain.brainClass is App.AICore.AIBase aiBase)
            {
                aiBase.deadSendMessageId = deadSendMsgId;
            }
        }
    }

    private void onFirstAddVelocity(Actor spawnActor, Vector3 firstVelocity, float drag)
    {
        if (spawnActor.isSpec(Actor.Spec.VelocityManager))
        {
            // With a velocity manager the velocity becomes a constant force with drag; otherwise
            // it is added to the rigidbody and drag goes unused.
            spawnActor.controller.velocityManager.Register(ConstantVelocity.Force(firstVelocity, drag));
        }
        else
        {
            spawnActor.unityRigidbody.velocity += firstVelocity;
        }

        // Unsubscribes itself, so the first velocity is applied once per spawned actor.
        spawnActor.controller.onFirstAddVelocity -= onFirstAddVelocity;
    }
    #endregion 生成処理
}
