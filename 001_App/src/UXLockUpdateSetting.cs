using UnityEngine;

/// <summary>
/// Base of the settings a lockable UI element follows when it is locked or unlocked: how fast the
/// element moves toward its locked or unlocked look each second.
/// </summary>
public abstract class UXLockUpdateSetting : ScriptableObject
{
    [SerializeField]
    private float m_deltaUpdate = 4f;

    /// <summary>
    /// Change per second toward the locked or unlocked value.
    /// </summary>
    public float DeltaUpdate { get { return m_deltaUpdate; } }
}
