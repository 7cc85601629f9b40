/*
 * Scales a dialog toward a locked or unlocked size given by a size setting asset. It copies the
 * asset's options into an updater component and hands it the target size, and that component
 * animates the size. IgnoreLockCommands stops lock changes from setting the size, and
 * OverrideTargetSizeAndStartScale sets that flag before scaling to a size of its own.
 */
using UnityEngine;
using Rensaren.GameFrame;

/// <summary>
/// ロック/解除時のDialogの大きさを制御するコンポーネント
/// </summary>
public class UXLockUniform2DScale : UXFormattedComponent, IUXLockable
{
    [SerializeField] UXSizeLockSetting          m_sizeLockSetting   = null; // ロック中の大きさ
    [SerializeField] UXUpdateUniform2DScaler    m_updateScaler      = null; // 大きさを更新するコンポーネント

    /// <summary>
    /// Once set, IsLocked assignments are dropped until the flag is set back to false.
    /// </summary>
    bool m_bIgnoreLockCommands = false;

    // ロック時の大きさ設定.
    public UXSizeLockSetting SizeLockSetting { get { return m_sizeLockSetting; } }
    /// <summary>
    /// Always returns the locked size, whatever the present lock state.
    /// </summary>
    public float SizeForLockStatus           { get { return m_sizeLockSetting.GetValueForLockStatus(true); } }

	// UXUpdateUniform2DScaler.
    public UXUpdateUniform2DScaler UpdateScaler { get { return m_updateScaler; } }

    // ロックされたか.
    public bool IsLocked
    {
        set
        {
            if (IgnoreLockCommands)
            {
                return;
            }
            // There is no getter; the lock state is used only to pick which size to scale to.
            StartScale(m_sizeLockSetting.GetValueForLockStatus(value));
        }
    }

    public void Finish()
    {
        m_updateScaler.Finish();
    }

    /// <summary>
    /// ロックによる大きさ変更をしないか.
    /// </summary>
    public bool IgnoreLockCommands
    {
        set { m_bIgnoreLockCommands = value; }
        get { return m_bIgnoreLockCommands; }
    }

    // 大きさの変更を始める.
    private void StartScale(float _fTargetSize)
    {
        // UXSizeLockSettingの情報を更新する.
        m_updateScaler.IsAbsolute = m_sizeLockSetting.IsAbsolute;
        // The options are copied before TargetSize because the TargetSize setter reads IsAbsolute
        // to decide whether to start from sizeDelta or from localScale.
        m_updateScaler.ScaleSpeed = m_sizeLockSetting.ScaleSpeed;
        m_updateScaler.AutoJustifyX = m_sizeLockSetting.AutoJustifyX;
        m_updateScaler.AutoJustifyY = m_sizeLockSetting.AutoJustifyY;
        // 目的の大きさ.
        m_updateScaler.TargetSize = _fTargetSize;
    }

	// ロック時の大きさ変更の無視をさせつつ、大きさを変えさせる
    public void OverrideTargetSizeAndStartScale(float _fTargetSize)
    {
        // The flag stays set after this call, so later lock changes do not undo this size.
        IgnoreLockCommands = true;
        StartScale(_fTargetSize);
    }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        // UXUpdateUniform2DScalerを作成する.
        m_updateScaler = ComponentExtensions.ObtainComponent<UXUpdateUniform2DScaler>(this);
        // The scaler is created right away and left disabled until a target size is given.
        m_updateScaler.Create();
        m_updateScaler.enabled = false;
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_sizeLockSetting = null;

        if(null != m_updateScaler)
        {
            m_updateScaler.Dispose();
            m_updateScaler = null;
        }
    }
}
