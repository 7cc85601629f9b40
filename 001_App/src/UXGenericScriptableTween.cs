using System;
using DG.Tweening;

/// <summary>
/// Placeholder object that only manipulates timing data
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "UXGenericScriptableTween", menuName = "UI/Tweening/UXGenericScriptableTween")]
public sealed class UXGenericScriptableTween : UXBaseScriptableTween
{
    /// <summary>
    /// No instance data type, so the player cannot build per-target data for this asset.
    /// </summary>
    public override Type InstanceDataType => (null); 
}
