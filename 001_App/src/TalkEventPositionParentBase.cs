/*
 * Base for components that keep a serialized list of slot transforms and copy a slot's pose onto
 * other transforms by index. Each subclass states how many slots it uses through
 * PositionCountInternal.
 */
using UnityEngine;

public abstract class TalkEventPositionParentBase : UXFormattedComponent
{
    [SerializeField]
    private Transform[] m_positionArray;
    protected Transform[] PositionArray
    {
        get
        {
            return m_positionArray;
        }
    }

    protected abstract int PositionCountInternal
    {
        get;
    }

    /// <summary>
    /// Indices are checked against PositionCountInternal rather than the array length, so the
    /// serialized array must hold at least that many entries. Out-of-range indices log an error and
    /// return null.
    /// </summary>
    protected Transform GetPositionTransform(int _nPositionIdx)
    {
        if (_nPositionIdx < 0 || _nPositionIdx >= PositionCountInternal)
        {
            Debug.LogError($"Invalid _nPositionIdx: {_nPositionIdx}!");
            return null;
        }

        return m_positionArray[_nPositionIdx];
    }

    public void AlignTransformWithPosition(Transform _targetTransform, int _nPositionIdx)
    {
        var positionTransform = GetPositionTransform(_nPositionIdx);
        if (null == positionTransform)
        {
            return;
        }

        if (null == _targetTransform)
        {
            Debug.LogError("null _targetTransform!");
            return;
        }

        // Copies world position and rotation only; scale and parent are left unchanged.
        _targetTransform.position = positionTransform.position;
        _targetTransform.rotation = positionTransform.rotation;
    }

    /// <summary>
    /// Creation waits for an explicit Create call.
    /// </summary>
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

        for (int i = 0; i < m_positionArray.Length; ++i)
        {
        }
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        if (null != m_positionArray)
        {
            for (int i = 0; i < m_positionArray.Length; ++i)
            {
                m_positionArray[i] = null;
            }

            m_positionArray = null;
        }
    }
}
