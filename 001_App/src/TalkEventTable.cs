/*
 * Turns each row of cells from a script table into a Row. The first cell, a command name, is
 * hashed with CRC32 into an int ID and checked against DataTableTalkEventCommand.ID, and the next
 * seven cells become parameters A to G. An unknown command is only logged; the row is still built
 * with its hash.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using App;
using Rensaren.Core;
using UnityEngine;

public sealed class TalkEventTable : ScriptConvertorTable<TalkEventTable.Row>
{
    protected override Row CreateRow(List<string> _cellList)
    {
        string  sCommand = _cellList[0];
        int     iCommandCRC= CRC32.ComputeIntWithCheck(sCommand);
        if (false == EnumUtils.IsDefined<DataTableTalkEventCommand.ID>(iCommandCRC))
        {
            Debug.LogError($"Unregistered command!: {sCommand}");
        }

        // Needs at least eight cells; a shorter list throws from the list indexer.
        return new Row(iCommandCRC, _cellList[1], _cellList[2], _cellList[3], _cellList[4], _cellList[5], _cellList[6], _cellList[7]);
    }

    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Row : IScriptRow
    {
        public int    commandID;
        public string parameterA;
        public string parameterB;
        public string parameterC;
        public string parameterD;
        public string parameterE;
        public string parameterF;
        public string parameterG;

        public Row(int _commandID, string _parameterA, string _parameterB, string _parameterC, string _parameterD, string _parameterE, string _parameterF, string _parameterG)
        {
            commandID  = _commandID;
            parameterA = _parameterA;
            parameterB = _parameterB;
            parameterC = _parameterC;
            parameterD = _parameterD;
            parameterE = _parameterE;
            parameterF = _parameterF;
            parameterG = _parameterG;
        }

        /// <summary>
        /// Allocates a new seven-element array on every access, in A-to-G order.
        /// </summary>
        public string[] ParameterArray
        {
            get
            {
                return new[]
                {
                    parameterA,
                    parameterB,
                    parameterC,
                    parameterD,
                    parameterE,
                    parameterF,
                    parameterG,
                };
            }
        }
    }
}
