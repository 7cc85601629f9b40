/*
 * Maps 25 named character slots onto the base class's serialized transforms, one index per
 * Position value, and moves characters or cameras to them. OnCreate reads the
 * TalkEventCharacterHolder on each slot and calls its Create, so every slot needs that component
 * and the array needs at least 25 entries in enum order. Placing a character re-parents it under
 * its slot, applies or clears the slot's aim target and requests a physics-bone reset. DoDispose
 * disposes the holders that OnCreate created.
 */
using UnityEngine;

public sealed class TalkEventCharacterHolderParent : TalkEventPositionParentBase
{
    /// <summary>
    /// OffScreen is 0 and Four_R3 is 24, so Count is 25; the numeric value is used directly as the
    /// slot index.
    /// </summary>
    public enum Position
    {
        OffScreen = 0,
        Zero_L,
        Zero_C,
        Zero_R,
        One_L,
        One_R,
        Two_L1,
        Two_L2,
        Two_L3,
        Two_R1,
        Two_R2,
        Two_R3,
        Three_L1,
        Three_L2,
        Three_L3,
        Three_R1,
        Three_R2,
        Three_R3,
        Four_L1,
        Four_L2,
        Four_L3,
        Four_L4,
        Four_R1,
        Four_R2,
        Four_R3,

        Count,
    }

    private const int c_nPositionCount = (int)Position.Count;
    protected override int PositionCountInternal
    {
        get
        {
            return c_nPositionCount;
        }
    }

    /// <summary>
    /// Returns -1 and logs for any value outside 0..24, which callers treat as "no slot".
    /// </summary>
    private int PositionToIndex(Position _ePosition)
    {
        int nPositionIdx = (int)_ePosition;
        if (nPositionIdx < 0 || nPositionIdx >= c_nPositionCount)
        {
            Debug.LogError($"_ePosition out of range: {_ePosition}!");
            return -1;
        }

        return nPositionIdx;
    }

    public Transform GetHolderTransform(Position _ePosition)
    {
        int nPositionIdx = PositionToIndex(_ePosition);
        if (-1 == nPositionIdx)
        {
            return null;
        }

        return GetPositionTransform(nPositionIdx);
    }

    public void SetTransformAsChildOfHolder(Transform _transform, Position _ePosition)
    {
        if (null == _transform)
        {
            Debug.LogError($"_transform is null!");
            return;
        }

        // For an out-of-range position, GetHolderTransform returns null and the internal helper
        // does nothing.
        SetTransformAsChildOfHolderInternal(_transform, GetHolderTransform(_ePosition));
    }

    private void SetTransformAsChildOfHolderInternal(Transform _transform, Transform _holder)
    {
        if (null == _transform)
        {
            return;
        }

        if (null == _holder)
        {
            return;
        }

        // Passing false for worldPositionStays keeps the local rotation and scale values; local
        // position is then zeroed so the transform sits exactly on the holder.
        _transform.SetParent(_holder, false);
        _transform.localPosition = Vector3.zero;
    }

    [SerializeField]
    private float m_cameraHeightOffset = 1.2f;
    [SerializeField]
    private float m_cameraDistanceOffset = 2.5f;

    private TalkEventCharacterHolder[] m_characterHolderArray;

    private TalkEventCharacterHolder GetCharacterHolder(Position _ePosition)
    {
        int nPositionIdx = PositionToIndex(_ePosition);
        if (-1 == nPositionIdx)
        {
            return null;
        }

        return m_characterHolderArray[nPositionIdx];
    }

    public void SetCharacterControllerAsChildOfHolder(MenuSceneCharacterController _characterController, Position _ePosition)
    {
        if (null == _characterController)
        {
            Debug.LogError($"_characterController is null!");
            return;
        }

        var characterHolder = GetCharacterHolder(_ePosition);
        if (null == characterHolder)
        {
            return;
        }

        SetTransformAsChildOfHolderInternal(_characterController.Transform, characterHolder.HolderTransform);

        // A slot without an aim target clears any target the character kept from a previous slot.
        if (characterHolder.HasAimTargetTransform)
        {
            _characterController.SetAimTarget(characterHolder.AimTargetTransform);
        }
        else
        {
            _characterController.ClearAimTarget();
        }

        // Requested last, after the character has been re-parented onto the slot.
        _characterController.RequestResetPhysicsBones();
    }

    public void AlignOffsetCameraTransformWithPosition(Transform _targetTransform, Position _ePosition)
    {
        var holderTransform = GetHolderTransform(_ePosition);
        if (null == holderTransform)
        {
            return;
        }

        if (null == _targetTransform)
        {
            Debug.LogError("null _targetTransform!");
            return;
        }

        // Example: a holder at the origin facing +Z, with the defaults, puts the camera at (0,
        // 1.2, 2.5) looking level at (0, 1.2, 0). Height here uses world up, not the holder's up.
        _targetTransform.position = holderTransform.position + (Vector3.up * m_cameraHeightOffset) + (holderTransform.forward * m_cameraDistanceOffset);
        _targetTransform.LookAt(holderTransform.position + (Vector3.up * m_cameraHeightOffset));
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        var positionArray = PositionArray;

        m_characterHolderArray = new TalkEventCharacterHolder[c_nPositionCount];

        // The loop runs to PositionCountInternal rather than the array length, so extra serialized
        // entries are ignored.
        for (int i = 0; i < PositionCountInternal; ++i)
        {
            m_characterHolderArray[i] = positionArray[i].GetComponent<TalkEventCharacterHolder>();
            m_characterHolderArray[i].Create();
        }
    }

    protected override void DoDispose()
    {
        if (null != m_characterHolderArray)
        {
            for (int i = 0; i < m_characterHolderArray.Length; ++i)
            {
                if (null == m_characterHolderArray[i])
                {
                    continue;
                }

                m_characterHolderArray[i].Dispose();
                m_characterHolderArray[i] = null;
            }

            m_characterHolderArray = null;
        }

        base.DoDispose();
    }
}
