/*
 * Initializes each command of a list in list order; a null list is ignored.
 */
using System.Collections.Generic;

public static class ScriptCommandUtils
{
    public static void InitializeCommandList<TScriptCommand>(List<TScriptCommand> _list) where TScriptCommand : ScriptCommandBase
    {
        if (null == _list) return;

        foreach (TScriptCommand command in _list)
        {
			command.Initialize();
        }
    }
}
