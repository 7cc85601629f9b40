/*
 * A settings asset, created from the editor's asset menu, that holds the sizes and options for a
 * UI element's size when locked and unlocked. UXLockUniform2DScale copies ScaleSpeed, IsAbsolute
 * and the justify flags into its scaler and picks one of the two sizes with GetValueForLockStatus.
 */
using UnityEngine;

/// <summary>
/// ギミックロック時のUIサイズの設定を保持するクラス
/// </summary>
[CreateAssetMenu(fileName = "UXSizeLockSetting", menuName = "Component Formatting/RectTransform/UXSizeLockSetting")]
public class UXSizeLockSetting : UXLockUpdateSetting
{
    /// <summary>
    /// Used by the scaler as a lerp rate per second, not as a fixed duration.
    /// </summary>
    [SerializeField] private float m_scaleSpeed = 10f;      // ロック表現をする速度
    /// <summary>
    /// Both sizes default to 1, so a new asset changes nothing until it is edited.
    /// </summary>
    [SerializeField] private float m_lockedSize = 1f;       // ロック中
    [SerializeField] private float m_unlockedSize = 1f;     // ロック解除
    /// <summary>
    /// When true, the sizes are sizeDelta values for width and height; when false, they are
    /// localScale factors.
    /// </summary>
    [SerializeField] private bool  m_isAbsolute;            // RectTransform.sizeDeltaで計算を行うか
    [SerializeField] private bool  m_autoJustifyX;          // X方向に自動でセンタリングを行うか
    [SerializeField] private bool  m_autoJustifyY;          // Y方向に自動でセンタリングを行うか

    //! RectTransform.sizeDeltaで計算を行うか
    public bool IsAbsolute { get { return m_isAbsolute; } }

    public float ScaleSpeed { get { return m_scaleSpeed; } }

    /// <summary>
    /// ロックされているかどうかに応じて返すデータを分ける
    /// </summary>
    public float GetValueForLockStatus(bool _bLocked)
    {
        // true picks the locked size and false the unlocked size.
        return _bLocked ? m_lockedSize : m_unlockedSize;
    }

    //! ロック中
    public float LockedSize { get { return m_lockedSize; } }

    //! ロック解除
    public float UnlockedSize { get { return m_unlockedSize; } }

    //! X方向に自動でセンタリングを行うか
    public bool AutoJustifyX { get { return m_autoJustifyX; } }

    //! Y方向に自動でセンタリングを行うか
    public bool AutoJustifyY { get { return m_autoJustifyY; } }
}
