/*
 * Common ScriptableObject base for the generic script-row tables.
 */
using UnityEngine;


public abstract class ScriptConvertorTableBase : ScriptableObject
{
    protected ScriptConvertorTableBase() { }
}
