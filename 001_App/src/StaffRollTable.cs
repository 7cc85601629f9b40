using System.Collections.Generic;
using System.Runtime.InteropServices;
using App;
using Rensaren.Core;
using UnityEngine;

/// <summary>
/// A staff roll script: each row is a command name (DataTableStaffRollCommand) and its one parameter
/// cell, in the order the credits run.
/// </summary>
public sealed class StaffRollTable : ScriptConvertorTable<StaffRollTable.Row>
{
    protected override Row CreateRow(List<string> _cellList)
    {
        string sCommand = _cellList[0];
        int iCommandCRC = CRC32.ComputeIntWithCheck(sCommand);
        if (false == EnumUtils.IsDefined<DataTableStaffRollCommand.ID>(iCommandCRC))
        {
            Debug.LogError($"Unregistered command!: {sCommand}");
        }

        return new Row(iCommandCRC, _cellList[1]);
    }

    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Row : IScriptRow
    {
        public int    commandID;
        public string parameterA;

        public Row(int _commandID, string _parameterA)
        {
            commandID  = _commandID;
            parameterA = _parameterA;
        }

        public string[] ParameterArray => new[] { parameterA };
    }
}
