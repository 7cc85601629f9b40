using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns difficulty-selection input on and off by toggling a lock object; IsOpen is true when the
/// lock is inactive.
/// </summary>
public class UXHDifficultySelectController : UXFormattedComponent
{
    //-------------------------------- Serialized ------------------------

    // Used to disable inputs while in submenu (e.g. buddy list is open)
    [SerializeField]
    private GameObject m_lock;

    public bool IsOpen
    {
        get
        {
            return !m_lock.activeSelf;
        }
        set
        {
            m_lock.SetActive(!value);
        }
    }

    /// <summary>
    /// Override this property to disable create on awake behavior (makes Create retryable).
    /// </summary>
    protected override bool RunCreateOnAwake
    {
        get
        {
            return false;
        }
    }

    // Override from UIBehaviour
    protected override void OnCreate()
    {
        base.OnCreate();
    }

    // Override from DisposableFreeGameObject
    protected override void DoDispose()
    {
        base.DoDispose();

        // Ensure reachability problems aren't caused by field lingering after destruction
        m_lock = null;
    }
}
