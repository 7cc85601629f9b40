/*
 * Exposes a serialized binder count, defaulting to 256, for configuration.
 */
using UnityEngine;


public sealed class CriFsConfigDebugOverride : UXFormattedComponent
{
    [SerializeField] private int m_numberOfBinders = 256;

    public int NumberOfBinders => m_numberOfBinders;
}
