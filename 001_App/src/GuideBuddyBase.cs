/*
 * Base for buddy guides driven by the launcher: only a late-update handler is registered, and
 * OnInitialize runs during Register. Each late update disables the guide while paused and looks up
 * the InGameCamera on WorldObjects' camera, disabling the guide when none is found. Only then does
 * it call the subclass's OnLateUpdate. Enable and disable show or hide the GameObject around the
 * subclass hooks.
 */
using App;
using App.Core;
using Rensaren.GameFrame;
using UniRx;
using UnityEngine;

public abstract class GuideBuddyBase : LauncherCartridgeBase<GuideBuddyAAction>, IBuddyGuide
{

    // MEMO:
    //  ほとんど InGameCamera に依存してるだけだけど
    //  InGameCamera は LateUpdate で処理してるから
    //  こっちは lateUpdate で処理した方がいいかなぁと
    //  Awake とか Start で依存してるオブジェクトの初期化設計が終わってないのでこのようにしている

    protected InGameCamera inGameCamera;

    public override void Register()
    {
        base.Entry(
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            _lateUpdate
        );

        // Runs once at registration, before any late update, so subclasses can cache references
        // here.
        this.OnInitialize();
    }

    private void _lateUpdate(float deltaTime)
    {
        if (TimeKeeper.Instance.isPause)
        {
            this.DisableGuide();
            return;
        }

        if (null == inGameCamera)
        {
            var camera = WorldObjects.Instance.camera;
            if(null != camera)
            {
                inGameCamera = camera.GetComponent<InGameCamera>();
            }

            if (null == inGameCamera)
            {
                this.DisableGuide();
                return;
            }
        }

        this.OnLateUpdate();

    }

    protected virtual void OnInitialize()
    {

    }

    protected virtual void OnLateUpdate()
    {

    }

    protected virtual void OnEnableGuide()
    {

    }

    protected virtual void OnDisableGuide()
    {
        
    }

    public void EnableGuide()
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        this.OnEnableGuide();
    }

    public bool IsEnableGuide()
    {
        return this.gameObject.activeSelf;
    }

    public void DisableGuide()
    {

        this.OnDisableGuide();

        // The hook runs before deactivation, and IsEnableGuide reports only this active flag.
        this.gameObject.SetActive(false);
    }
}
