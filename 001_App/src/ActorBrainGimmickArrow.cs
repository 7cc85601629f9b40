/*
 * Brain for an arrow that starts idle and launches into a move act once playback is ready. It
 * keeps its nose along the velocity and stops when a ray from its previous position meets
 * something in the mask. Each Update first lets ChangeMovePhase request the launch, then tests for
 * a collision, and finally records this frame's position and act for the next frame.
 */
using UnityEngine;
using App.ActorCartridge;
using static App.DataTableAct;
using Rensaren.Core;

/// <summary>
/// 矢
/// </summary>
public class ActorBrainGimmickArrow : IActorBrain
{
    private enum PhaseType
    {
        IDLE,
        MOVE,
        MOVE_Pt2,
        VANISH,
        WAIT_AND_VANISH,
        MOVE_EX
    }

    /// <summary>
    /// Indexed by EnumUtils.EnumToInt of a PhaseType, so entries pair with the enum by position:
    /// MOVE is EX_PHASE000, MOVE_Pt2 is EX_PHASE004, MOVE_EX is EX_PHASE003.
    /// </summary>
    private static ID[] actIDs = new ID[]
    {
        ID.IDLE,
        ID.EX_PHASE000,
        ID.EX_PHASE004,
        ID.EX_PHASE001,
        ID.EX_PHASE002,
        ID.EX_PHASE003
    };

    private ID lastActId = ID.NONE;
    private Vector3 lastpos = Vector3.zero;
    
    /// <summary>
    /// When set, the next launch uses MOVE_EX instead of MOVE; ChangeMovePhase clears it after
    /// launching.
    /// </summary>
    public bool EnableMovePhaseEx {get;set;}
    private ID ActID<T>(T type) where T : System.Enum
    {
        return actIDs[EnumUtils.EnumToInt(type)];
    }
    private bool IsActiveAct<T>(in Actor actor,T type) where T : System.Enum
    {
        return actor.actPlayback.activeActID == ActID(type);
    }
    private bool IsTriggerAct(in Actor actor)
    {
        return !(actor.actPlayback.activeActID == lastActId);
    }
    /// <summary>
    /// True only on the first frame the given act is active, compared with the act recorded at the
    /// end of the previous Update.
    /// </summary>
    private bool IsTriggerAct<T>(in Actor actor,T type) where T : System.Enum
    {
        //同じアクトを連続で遷移させた際に不具合があるため
        if(!IsTriggerAct(actor))
        {
            return false;
        }
        
        return IsActiveAct(actor, type);
    }
    private bool IsRequestAct(in Actor actor,ID id)
    {
        return actor.actPlayback.requestActID == id;
    }
    private bool IsRequestAct<T>(in Actor actor,T type) where T : System.Enum
    {
        return IsRequestAct(actor, ActID(type));
    }

    public async Cysharp.Threading.Tasks.UniTask FirstInitializeTask(global::App.ActorCartridge.Actor actor)
    {
        // UniTaskのバグで、同期でタスクが完了してしまうものは第一回目のループがスキップされるため、強制で１フレーム待機させる
        await Cysharp.Threading.Tasks.UniTask.DelayFrame(0,
            Cysharp.Threading.Tasks.PlayerLoopTiming.Update, System.Threading.CancellationToken.None);
    }
    
    public void Initialize(Actor actor, bool fromPool)
    {
        actor.actPlayback.RequestAct(ID.IDLE, false);        //IDLEへ
        lastActId = ID.IDLE;
        actor.unityRigidbody.velocity = Vector3.zero;
        lastpos = Vector3.zero;
    }

    public void PreFixedUpdate(Actor actor, float deltaTime)
    {
    }

    public void FixedUpdateLast(Actor actor, float deltaTime)
    {
    }

    public void Update(Actor actor, float deltaTime)
    {
        ChangeMovePhase(actor);
        if(actor.unityRigidbody.velocity.sqrMagnitude > 0.0f)
        {
            var velocity = actor.unityRigidbody.velocity.normalized;
            // Rotates the forward axis onto the velocity direction, so the arrow points where it
            // flies.
            actor.transform.rotation =
                Quaternion.FromToRotation(actor.transform.forward, velocity) * actor.transform.rotation;
        }
        // On the first frame of a new act, the previous position is reset to the current one, so
        // the sweep does not span a jump made before the act change.
        if(IsTriggerAct(actor)) lastpos = actor.transform.position;
        // 前フレームに移動ギミックを行っていたなら
        if((IsActiveAct(actor, PhaseType.MOVE)
         || IsActiveAct(actor, PhaseType.MOVE_Pt2)
         || IsActiveAct(actor, PhaseType.MOVE_EX))
        && IsRequestAct(actor, ID.NONE))
        {
            // 衝突判定
            Vector3 startPos = lastpos;
            // Passed as the movement since the last frame plus this frame's expected step; e.g. a
            // velocity of (0,0,20) with deltaTime 0.05 reaches one unit past the current position.
            Vector3 endPos = actor.transform.position - lastpos + actor.unityRigidbody.velocity * deltaTime;
            var mask = 524801;
            if(RayCast3D.Raycast(out var hit, startPos, endPos, (LayerMask)mask, 0.0f, true) > 0)
            {
                // On contact the arrow is pinned, and the act falls back to WAIT_AND_VANISH when
                // groundTouchActID is NONE.
                actor.SetUnityUseGravity(false);
                actor.unityRigidbody.velocity = Vector3.zero;
                ID act = actor.actPlayback.groundTouchActID;
                if (act == ID.NONE)
                {
                    act = ActID(PhaseType.WAIT_AND_VANISH);
                }
                actor.actPlayback.RequestAct(act, false);
            }
        }

        lastpos = actor.transform.position;
        lastActId = actor.actPlayback.activeActID;
    }

    /// <summary>
    /// Launches from IDLE only when the brain is ready, playback has started and no request is
    /// pending.
    /// </summary>
    private void ChangeMovePhase(Actor actor)
    {
        //初期状態の中でも初回のみの遷移
        if (actor.brain.isReady && actor.actPlayback.isPlaybackStart
         && IsActiveAct(actor, PhaseType.IDLE)
         && IsRequestAct(actor, ID.NONE))
        {
            if (EnableMovePhaseEx)
            {
                actor.actPlayback.RequestAct(ActID(PhaseType.MOVE_EX), false);
            }
            else
            {
                actor.actPlayback.RequestAct(ActID(PhaseType.MOVE), false);
            }

            EnableMovePhaseEx = false;
        }
    }
}
