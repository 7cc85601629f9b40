using System;
using App;
using UnityEngine;

/// <summary>
/// One staff roll command, compiled from its row: CREDIT_DURATION sets how long a credit takes to cross
/// the screen, TXT_POSX, TXT_SIZE and TXT_COL set the place, size and colour of the credits that follow,
/// TXT starts a credit line scrolling, TXT_WAIT holds the script for its seconds.
/// </summary>
public sealed class StaffRollCommand : ScriptCommandGenericBase<StaffRollCommand.ParameterIndex, StaffRollCommand.ParameterType, StaffRollTable.Row>
{
    public enum ParameterIndex { A, Count }
    public enum ParameterType { Float, String, HtmlColor }

    private StaffRollExecutionController m_executionController;
    private DataTableStaffRollCommand.ID m_eCommandID;
    private float m_fWaitRemaining;

    public DataTableStaffRollCommand.ID CommandID => m_eCommandID;

    protected override int ParameterIndexCount => (int)ParameterIndex.Count;

    protected override ParameterType[] ParameterTypeArray
    {
        get
        {
            switch (m_eCommandID)
            {
                case DataTableStaffRollCommand.ID.TXT: return new[] { ParameterType.String };
                case DataTableStaffRollCommand.ID.TXT_COL: return new[] { ParameterType.HtmlColor };
                default: return new[] { ParameterType.Float };
            }
        }
    }

    /// <summary>Makes the command of a row; a row whose command is not a staff roll command gives null.</summary>
    public static StaffRollCommand Create(StaffRollExecutionController _executionController, StaffRollTable.Row _row)
    {
        var eCommandID = (DataTableStaffRollCommand.ID)_row.commandID;
        if (!Enum.IsDefined(typeof(DataTableStaffRollCommand.ID), eCommandID) || DataTableStaffRollCommand.ID.NONE == eCommandID)
        {
            Debug.LogError($"Unknown staff roll command: {_row.commandID}");
            return null;
        }

        var command = CreateGeneric<StaffRollCommand>();
        command.m_executionController = _executionController;
        command.m_eCommandID = eCommandID;
        command.Compile(_row);
        return command;
    }

    protected override ParameterContainerBase TryCompileParameter(ParameterType _eExpectedType, string _sRawValue, out string _sErrorContent, out bool bErrorNotFatal)
    {
        bErrorNotFatal = false;
        switch (_eExpectedType)
        {
            case ParameterType.String: _sErrorContent = null; return CompileString(_sRawValue);
            case ParameterType.HtmlColor: return CompileHtmlColor(_sRawValue, out _sErrorContent);
            default: return CompileFloat(_sRawValue, out _sErrorContent);
        }
    }

    public override void StartExecution()
    {
        switch (m_eCommandID)
        {
            case DataTableStaffRollCommand.ID.CREDIT_DURATION: m_executionController.CreditDuration = GetParameter<float>(ParameterIndex.A); break;
            case DataTableStaffRollCommand.ID.TXT_POSX: m_executionController.TextPositionX = GetParameter<float>(ParameterIndex.A); break;
            case DataTableStaffRollCommand.ID.TXT_SIZE: m_executionController.TextSize = GetParameter<float>(ParameterIndex.A); break;
            case DataTableStaffRollCommand.ID.TXT_COL: m_executionController.TextColor = GetParameter<Color>(ParameterIndex.A); break;
            case DataTableStaffRollCommand.ID.TXT: m_executionController.StartCredit(GetParameter<string>(ParameterIndex.A)); break;
            case DataTableStaffRollCommand.ID.TXT_WAIT: m_fWaitRemaining = GetParameter<float>(ParameterIndex.A); m_executionController.RunningWait = this; break;
        }
    }

    protected override bool DoesExecutionBlock => DataTableStaffRollCommand.ID.TXT_WAIT == m_eCommandID;

    protected override bool IsExecutionComplete => m_fWaitRemaining <= 0.0f;

    /// <summary>Counts a running TXT_WAIT down; the controller calls it each step.</summary>
    public void AdvanceWait(float _fDeltaTime)
    {
        m_fWaitRemaining -= _fDeltaTime;
    }

    public override void CancelExecution()
    {
        m_fWaitRemaining = 0.0f;
    }

    protected override void DoDispose()
    {
        m_executionController = null;
        base.DoDispose();
    }
}
