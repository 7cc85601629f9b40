/*
 * Serializable containers for a mission script asset: a header, unit lists and command groups.
 * Each group holds commands as a command name string plus string parameters. MissionScript.Setup
 * reads the header and groups from MissionScriptableObject.data.
 */
using UnityEngine;
using System.Collections.Generic;

#region MissionScript

[System.Serializable]
public class MissionScriptHeader
{
    public int bgmId;
    public uint timeLimit;

    public MissionScriptHeader()
    {
        bgmId = 0;
        timeLimit = 30;
    }
}

[System.Serializable]
public class MissionScriptUnits
{
    public string idStr;
    public List<int> actorId;

    public MissionScriptUnits()
    {
        idStr = "";           
        actorId = new List<int>();
    }
}

[System.Serializable]
public class MissionScriptCommand
{
    public int command;
    /// <summary>
    /// MissionScript parses this string, not the int field above, into a COMMAND member name such
    /// as CMD_WAIT.
    /// </summary>
    public string commandStr;
    /// <summary>
    /// Every parameter stays a string; WorkCommand converts them by index when asked.
    /// </summary>
    public List<string> commandParams;

    public MissionScriptCommand()
    {
        command = 0;
        commandStr = "";
        commandParams = new List<string>();
    }
}

[System.Serializable]
public class MissionScriptCommandGroup
{
    public string idStr;
    public List<MissionScriptCommand> commands;

    public MissionScriptCommandGroup()
    {
        idStr = "";
        commands = new List<MissionScriptCommand>();
    }
}

[System.Serializable]
public class MissionScriptData
{
    public MissionScriptHeader header;
    public List<MissionScriptUnits> units;
    public List<MissionScriptCommandGroup> commands;

    public MissionScriptData()
    {
        header = new MissionScriptHeader();
        units = new List<MissionScriptUnits>();
        commands = new List<MissionScriptCommandGroup>();
    }
}

public class MissionScriptableObject : ScriptableObject
{
    [SerializeField]
    public MissionScriptData data;

    public MissionScriptableObject()
    {
        // A new asset starts with no groups, so its script does nothing in Update.
        data = new MissionScriptData();
    }
}
#endregion
