/*
 * Base brain that decides when a layout-driven execute list may run. Messages toggle bExecute, and
 * AIUpdate counts down the start delay once a run is allowed. IsExecute turns true only after both
 * steps. Derived classes read IsExecute and call CountLoopTime and CheckInvalidLoopInterruption; a
 * loop count of -1 means unlimited.
 */
using System;
using UnityEngine;
using Rensaren.Core;
using App;
using App.ActorCartridge;
using App.Gimmick;

/// <summary>
/// 実行アクターベース
/// </summary>
public class ActorBrainExecute : AIGimmickLayoutBase
{
    protected LayoutParameterExecute layout { get; set; }
    /// <summary>
    /// Optional subclass condition; when set, it must return true before the delay starts counting.
    /// </summary>
    protected Func<bool> isExecuteIndividualFunc;
    private int loopTimes;
    private float delayTime;
    private bool bExecute;
    private bool bFuncDelayCheck;
    private bool bEmptyList;
    protected bool IsExecute { get { return this.bExecute && this.bFuncDelayCheck; } }

    public override void AIInitialize(bool fromPool)
    {
        base.AIInitialize(fromPool);

        this.bExecute = this.layout.Data.mode == LayoutParameterExecuteMode.Start;
        this.loopTimes = this.layout.Data.loopTimes;
        this.delayTime = this.layout.Data.startDelayTime;
        this.bFuncDelayCheck = false;

        var list = this.layout.Data.executeList;
        this.bEmptyList = list == null || list.IsEmpty();

        this.layout.StartReciveMessage(actor, MessageReciver, false, null);
    }

    private void MessageReciver()
    {
        // A stopped run always starts on a message; a running one stops only when
        // isInvalidLoopInterruption is off.
        if (this.bExecute == false || (this.bExecute && false == this.layout.Data.isInvalidLoopInterruption))
        {
            this.bExecute = !this.bExecute;
        }

        // An exhausted counter is refilled, so a restart gets the full loop count again.
        if(this.loopTimes == 0)
        {
            this.loopTimes = this.layout.Data.loopTimes;
        }
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);

        if(isCanExecuteCheck())
        {
            if(this.isExecuteIndividualFunc == null || (this.isExecuteIndividualFunc != null && this.isExecuteIndividualFunc()))
            {
                if (this.delayTime > 0)
                {
                    this.delayTime -= deltaTime;
                    return;
                }

                // Stays true until AIInitialize, and delayTime is never refilled, so the delay is
                // waited out only once.
                this.bFuncDelayCheck = true;
            }
        }
    }

    protected void CountLoopTime()
    {
        // Zero and the unlimited value -1 are left as they are; e.g. 2 becomes 1, then 0, after
        // which isCanExecuteCheck forces bExecute off.
        if(this.loopTimes <= 0)
        {
            return;
        }

        --this.loopTimes;
    }

    protected void CheckInvalidLoopInterruption(LayoutParameterExecute.IElementData data)
    {
        if(false == this.layout.Data.isInvalidLoopInterruption && data.stopAfterExecute)
        {
            this.bExecute = false;
        }
    }

    private bool isCanExecuteCheck()
    {
        if(this.bEmptyList)
        {
            return false;
        }

        // A layout loop count of 0 means the list never runs.
        if (this.layout.Data.loopTimes == 0)
        {
            return false;
        }

        // With isInvalidLoopInterruption on, the run continues regardless of bExecute while loops
        // remain.
        if (this.loopTimes > 0)
        {
            if (this.layout.Data.isInvalidLoopInterruption)
            {
                return true;
            }
        }
        else if (this.loopTimes == -1)
        {
            //ループ回数が無制限ならOK
            if (this.layout.Data.isInvalidLoopInterruption)
            {
                return true;
            }

            return this.bExecute;
        }
        else
        {
            //trueなら、停止を押す
            if (bExecute)
            {
                bExecute = false;
            }
        }

        return this.bExecute;
    }
}
