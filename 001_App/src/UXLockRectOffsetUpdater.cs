/*
 * Moves a RectTransform between a base position and a base-plus-offset position, following a 0–1
 * progress value with easing. The owner sets TargetT and TargetOffset; each update step moves
 * CurrentT toward TargetT at TrackSpeed per second. The CurrentT setter eases the value and writes
 * the lerped position. The base position is taken when references are cached. Create(offset) must
 * be used so that the axis flags are set.
 */
using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// ロックされているかどうかを適用するコンポーネント
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class UXLockRectOffsetUpdater : UXFormattedRectTransform
{
    [SerializeField] private float m_trackSpeed = 10f;              // ロック率を追従する速度
    [SerializeField] private Ease m_ease = DG.Tweening.Ease.Linear; // ロック時のイージング

    /// <summary>
    /// Linear progress before easing, from 0 at the base position to 1 at the full offset.
    /// </summary>
    private float m_fCurrentT = 0f;
    private float m_fTargetT = 0f;

    /// <summary>
    /// The position that counts as progress 0, taken from localPosition when references are cached.
    /// </summary>
    private Vector3 m_basePos = Vector3.zero;
    private Vector3 m_targetOffset = Vector3.zero;

    /// <summary>
    /// Only these axes are moved; the others keep whatever position the object has.
    /// </summary>
    private bool m_bUseXAxis = false;
    private bool m_bUseYAxis = false;
    private bool m_bUseZAxis = false;

    // ロックする速度.
    public float TrackSpeed
    {
        set { m_trackSpeed = value; }
        get { return m_trackSpeed; }
    }

    // ロックの際のイージング.
    public Ease Ease
    {
        set { m_ease = value; }
        get { return m_ease; }
    }

    // 現在の座標を基準座標とする.
    private void RefreshBasePos()
    {
        m_basePos = transform.localPosition;
    }

    // 現在のローカル座標.
    private Vector3 CurrentLocalPos
    {
        set { RectTransform.localPosition = value; }
        get { return RectTransform.localPosition; }
    }

    public float CurrentT
    {
        private set
        {
            m_fCurrentT = value;

            // The easing applies only to the position, so progress itself still changes at a
            // constant rate.
            float t = DOVirtual.EasedValue(0f, 1f, m_fCurrentT, m_ease);

            CurrentLocalPos = Vector3.Lerp(m_basePos, CalcTargetLocalPos(), t);
        }
        get { return m_fCurrentT; }
    }

    // ターゲットが更新された.
    public float TargetT
    {
        set
        {
            // Assigning a target sets enabled to true, so movement resumes after ReflectT has
            // turned it off on arrival.
            m_fTargetT  = MathUtils.ClampToTSpace(value);
            this.enabled= true;
        }
        get { return m_fTargetT; }
    }

    private void ReflectT()
    {
        // 一定数以下の誤差なら過度期の値を反映させない.
        if(MathUtils.ApproximatelyThreshold(CurrentT, TargetT, 0.01f))
        {
            // Snaps when the gap is within the 0.01 threshold, which ends the otherwise open
            // approach.
            CurrentT = TargetT;
        }

        // 目標に到達したら更新を止める.
        if(CurrentT == TargetT)
        {
            this.enabled = false;
        }
    }

    public void Finish()
    {
        // Setting CurrentT writes the final position, and ReflectT then turns the updates off.
        CurrentT = TargetT;
        ReflectT();
    }

    public Vector3 TargetOffset
    {
        set
        {
            m_targetOffset  = value;
            this.enabled    = true;
        }
        get { return m_targetOffset; }
    }

    // ターゲットUIの現在座標を加味した目標座標を求める.
    private Vector3 CalcTargetLocalPos()
    {
        // Starts from the current position, so axes that are turned off are left as they are.
        Vector3 vPos = RectTransform.localPosition;

        if (m_bUseXAxis)
        {
            vPos.x = m_basePos.x + m_targetOffset.x;
        }

        if (m_bUseYAxis)
        {
            vPos.y = m_basePos.y + m_targetOffset.y;
        }

        if (m_bUseZAxis)
        {
            vPos.z = m_basePos.z + m_targetOffset.z;
        }
        return vPos;
    }

    protected override bool RunCreateOnAwake { get { return false; } }

    public void Create(Vector3 _vRelativeOffset)
    {
        // An axis is used only when its offset is not near zero (0.01 threshold); for example (0,
        // 30, 0) moves only Y.
        m_bUseXAxis = !MathUtils.ApproximatelyThreshold(_vRelativeOffset.x, 0f, 0.01f);
        m_bUseYAxis = !MathUtils.ApproximatelyThreshold(_vRelativeOffset.y, 0f, 0.01f);
        m_bUseZAxis = !MathUtils.ApproximatelyThreshold(_vRelativeOffset.z, 0f, 0.01f);

        Create();
    }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        RefreshBasePos();
    }

    protected override Action<float> UpdateAction { get { return _update; } }

    // デリゲート用関数.
    private void _update(float _fDeltaTime)
    {
        // 関係ある方向に向かわせる.
        if(CurrentT  < TargetT)
        {
            // Min and Max stop the step from passing the target: with speed 10 at 60 fps the step
            // is about 0.167, so 0→1 takes about 6 frames.
            CurrentT = Mathf.Min(CurrentT + m_trackSpeed * _fDeltaTime, TargetT);
        }
        else
        {
            CurrentT = Mathf.Max(CurrentT - m_trackSpeed * _fDeltaTime, TargetT);
        }

        ReflectT();
    }
}
