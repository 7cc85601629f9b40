/*
 * Creates the aspect ratio fitter after base setup and disposes it once before base teardown.
 */
using UnityEngine;

public sealed class UXBResultCameraFinderController : UXBehaviour
{
    [SerializeField]
    private UXFormattedAspectRatioFitter m_aspectRatioFitter;

    /// <summary>
    /// Opts out of running creation on Awake.
    /// </summary>
    protected override bool RunCreateOnAwake => false;

    protected override void OnCreate()
    {
        base.OnCreate();

        m_aspectRatioFitter.Create();
    }

    protected override void DoDispose()
    {
        if(null != m_aspectRatioFitter)
        {
            m_aspectRatioFitter.Dispose();
            m_aspectRatioFitter = null;
        }

        base.DoDispose();
    }
}
