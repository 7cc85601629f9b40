/*
 * Animates one local rotation axis of a talk-event character, from a start angle (B) by a relative
 * offset (C) over a duration in parameter D. OnInitialize creates the command's timed task and
 * registers a progress listener that eases the progress and interpolates the angle. StartExecution
 * snaps the character to the start angle, requests a physics bone reset, and restarts the timer.
 * Each sealed subclass only chooses which Euler axis receives the angle. The character is looked
 * up again on every tick, so a missing controller makes that tick do nothing.
 */
using UnityEngine;

/// <summary>
/// CHARA_ROT_MOVEコマンドのベースクラス
/// </summary>
public abstract class TalkEventCommandCharaRotMoveBase : TalkEventCommandTimedTaskOwner
{
    /// <summary>
    /// Called with the start angle from StartExecution and with the interpolated angle on every
    /// timer tick.
    /// </summary>
    protected abstract void SetCharacterEulerAngle(Transform _characterTransform, float _fAngle);

    /// <summary>
    /// Sealed so that no subclass can change the layout: A is the character, B the start angle, C
    /// the offset and D the duration.
    /// </summary>
    protected sealed override ParameterType ParameterAType => ParameterType.CharacterTypeValid;
    protected sealed override ParameterType ParameterBType => ParameterType.Float;
    protected sealed override ParameterType ParameterCType => ParameterType.Float;
    protected sealed override ParameterType ParameterDType => ParameterType.Float;

    /// <summary>
    /// Public so that CompileTalkEventTable can check this character against those declared by
    /// CHARA commands.
    /// </summary>
    public TalkEventExecutionController.CharacterType CharacterType => GetParameter<TalkEventExecutionController.CharacterType>(ParameterIndex.A);

    #region Interface Implemented (TalkEventCommandBase)
    protected override void OnInitialize()
    {
        base.OnInitialize();

        float fDuration = GetParameter<float>(ParameterIndex.D);
        // Must run before TimedTask is used below, because TimedTask stays null until
        // InitTimedTask creates it.
        InitTimedTask(fDuration);

        float fStartAngle = GetParameter<float>(ParameterIndex.B);
        float fAngleOffset = GetParameter<float>(ParameterIndex.C);
        // The offset is relative to the start angle. For example, B=30 and C=-90 give an end angle
        // of -60.
        float fEndAngle = fStartAngle + fAngleOffset;
        // Start and end are computed once and captured here, so the animation uses the values from
        // initialization.
        TimedTask.OnRefreshTimerProgressEvent.AddListener((float fT) =>
        {
            // Remaps the linear timer progress with MathUtils.SmootherStep before the lerp.
            fT = MathUtils.SmootherStep(fT);

            TalkEventExecutionController.CharacterType kType = CharacterType;
            TalkEventCharacterController ocCharaController = ExecutionController.GetCharacterController(kType);
            if (null == ocCharaController)
            {
                return;
            }
            // Mathf.Lerp clamps fT to 0..1. With start 30, end -60 and an eased fT of 0.5, the
            // angle is -15.
            SetCharacterEulerAngle(ocCharaController.transform, Mathf.Lerp(fStartAngle, fEndAngle, fT));
        });
        TimedTask.ReplaceTimerDuration(fDuration);
    }

    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        TalkEventCharacterController ocCharaController = ExecutionController.GetCharacterController(kType);
        if (null == ocCharaController)
        {
            // Returns before the timer restarts, so no animation runs for an unloaded character.
            return;
        }
        float fStartAngle = GetParameter<float>(ParameterIndex.B);
        // Snaps to the start angle right away, so the pose does not wait for the first timer tick.
        SetCharacterEulerAngle(ocCharaController.transform, fStartAngle);
        ocCharaController.RequestResetPhysicsBones();
        // Restarts the timer from zero, so running the command again replays it from the start
        // angle.
        TimedTask.RestartExec();
    }
    #endregion
}

/// <summary>
/// CHARA_ROT_Y_MOVEコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_ROT_Y_MOVE : TalkEventCommandCharaRotMoveBase
{
    protected override void SetCharacterEulerAngle(Transform _characterTransform, float _fAngle)
    {
        // Drives only the local Y Euler angle.
        _characterTransform.SetLocalEulerAnglesY(_fAngle);
    }
}

/// <summary>
/// CHARA_ROT_X_MOVEコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_ROT_X_MOVE : TalkEventCommandCharaRotMoveBase
{
    protected override void SetCharacterEulerAngle(Transform _characterTransform, float _fAngle)
    {
        // Drives only the local X Euler angle.
        _characterTransform.SetLocalEulerAnglesX(_fAngle);
    }
}

/// <summary>
/// CHARA_ROT_Z_MOVEコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_ROT_Z_MOVE : TalkEventCommandCharaRotMoveBase
{
    protected override void SetCharacterEulerAngle(Transform _characterTransform, float _fAngle)
    {
        // Drives only the local Z Euler angle.
        _characterTransform.SetLocalEulerAnglesZ(_fAngle);
    }
}
