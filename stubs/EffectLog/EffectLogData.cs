// Stand-in for the outside effect-logging tool's EffectLogData: the serializable base of a logged entry. App only derives
// DriverEffectLog.TempData from it and holds an array of those; it calls no member, so the stand-in has none.
using System;

[Serializable]
public class EffectLogData
{
}
