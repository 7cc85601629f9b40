/*
 * Animates a RectTransform's uniform size toward a target, using either localScale or sizeDelta.
 * It can also shift the element on X or Y so that it stays placed relative to a basis Transform.
 * Setting TargetSize reads the current size from the transform and turns updates on. Each update
 * step lerps toward the target, ReflectSize applies the result and raises OnReflectSize, and
 * updates stop once the target is reached. The owner is expected to set the options before
 * TargetSize.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

// ロック状態で大きさを変更対象を動かすコンポーネント
public class UXUpdateUniform2DScaler : UXFormattedRectTransform
{
    [SerializeField] private bool m_isAbsolute;

    [SerializeField] private float                  m_scaleSpeed       = 10f;                   // サイズを更新する速度
    [SerializeField] private bool                   m_autoJustifyX;                             // X軸に自動で配置を調整するか
    [SerializeField] private bool                   m_autoJustifyY;                             // Y軸に自動で配置を調整するか
    [SerializeField] private Transform              m_justifyBasisTransform;                    // 配置を調整する基準となるTransform
    /// <summary>
    /// Raised after every size write, including the last one and one from Finish.
    /// </summary>
    private UnityEvent                              m_onReflectSize    = new UnityEvent();      // サイズが更新された際に呼ばれる

    /// <summary>
    /// Serialized, but TargetSize overwrites it from the live transform.
    /// </summary>
    [SerializeField] private float m_currentSize = 1f;                          // 現在の大きさ
    [SerializeField] private float m_targetSize  = 1f;                          // 目標の大きさ

    // サイズをX軸で持つか、絶対値で持つかのset/get
    public bool IsAbsolute
    {
        set
        {
            m_isAbsolute = value;
        }
        get
        {
            return m_isAbsolute;
        }
    }

    // サイズ更新の速度をset/get
    public float ScaleSpeed
    {
        set
        {
            m_scaleSpeed = value;
        }
        get
        {
            return m_scaleSpeed;
        }
    }

    // サイズの自動センタリングをX軸で行うか.
    public bool AutoJustifyX
    {
        set
        {
            m_autoJustifyX = value;
        }
        get
        {
            return m_autoJustifyX;
        }
    }

    // サイズの自動センタリングをY軸で行うか.
    public bool AutoJustifyY
    {
        set
        {
            m_autoJustifyY = value;
        }
        get
        {
            return m_autoJustifyY;
        }
    }

    public UnityEvent OnReflectSize { get { return m_onReflectSize; } }

    // 目的のサイズを設定.
    public float TargetSize
    {
        set
        {
            // Dialogを動かすなどの都合で、初期化が遅れる場合があったため、明示的に初期化する.
            CacheReferences();

            m_targetSize = value;

            if(m_isAbsolute)
            {
                // Only the X component is read in either mode, which assumes the size is uniform.
                m_currentSize = RectTransform.sizeDelta.x;
            }
            else
            {
                m_currentSize = RectTransform.localScale.x;
            }

            enabled = true;
        }
        get
        {
            return m_targetSize;
        }
    }

    private void ReflectSize()
    {
        // 一定数以下の誤差なら過度期の値を反映させない.
        if(MathUtils.ApproximatelyThreshold(m_currentSize, m_targetSize, 0.01f))
        {
            m_currentSize = m_targetSize;
        }

        // サイズを決める部分.
        if (m_isAbsolute)
        {
            // In absolute mode width and height both become the current size.
            RectTransform.sizeDelta = new Vector3(m_currentSize, m_currentSize);
        }
        else
        {
            RectTransform.localScale = new Vector3(m_currentSize, m_currentSize, 1f);
        }

        // 自動センタリングの計算部分.
        if (m_autoJustifyX)
        {
            // The X position is set to (1 - scale) times the basis X; with scale 0.8 and basis X
            // 100 it becomes 20. localScale is read even in absolute mode.
            RectTransform.SetLocalPositionX((1f - RectTransform.localScale.x) * m_justifyBasisTransform.localPosition.x);
        }

        if (m_autoJustifyY)
        {
            RectTransform.SetLocalPositionY((1f - RectTransform.localScale.y) * m_justifyBasisTransform.localPosition.y);
        }

        // サイズ更新後に呼ばれるUnityEvent.
        m_onReflectSize.Invoke();

        // 目標に到達したら更新を止める.
        if (m_currentSize == m_targetSize)
        {
            enabled = false;
        }
    }

    // 座標更新を完了させる.
    public void Finish()
    {
        // Skips the rest of the animation and applies the target size once.
        m_currentSize = m_targetSize;
        ReflectSize();
    }

    protected override Action<float> UpdateAction { get { return _update; } }

    // デリゲート用関数.
    private void _update(float _fDeltaTime)
    {
        // Each step closes speed × dt of the remaining gap: at speed 10 and 60 fps about 17% per
        // frame. A large dt makes the factor 1 or more, which Lerp clamps, so the size jumps to
        // the target.
        m_currentSize = Mathf.Lerp(m_currentSize, m_targetSize, m_scaleSpeed * _fDeltaTime);

        ReflectSize();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_justifyBasisTransform = null;

        if (null != m_onReflectSize)
        {
            // Listeners are removed before the reference is dropped.
            m_onReflectSize.RemoveAllListeners();
            m_onReflectSize = null;
        }
    }
}
