/*
 * Marks one character slot. On Create it caches its own transform as the holder, and it exposes an
 * optional serialized aim target that the holder parent gives to characters placed in the slot;
 * Dispose clears both references.
 */
using UnityEngine;

public class TalkEventCharacterHolder : UXFormattedComponent
{
    private Transform m_holderTransform;
    public Transform HolderTransform
    {
        get
        {
            return m_holderTransform;
        }
    }

    [SerializeField]
    private Transform m_aimTargetTransform;
    public bool HasAimTargetTransform
    {
        get
        {
            return null != m_aimTargetTransform;
        }
    }

    public Transform AimTargetTransform
    {
        get
        {
            return m_aimTargetTransform;
        }
    }

    protected override bool RunCreateOnAwake
    {
        get
        {
            return false;
        }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // HolderTransform stays null until Create has run.
        m_holderTransform = transform;
    }

    protected override void DoDispose()
    {
        m_aimTargetTransform = null;
        m_holderTransform = null;

        base.DoDispose();
    }
}
