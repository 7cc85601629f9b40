/*
 * Plays a buddy's loyalty-skill cut-in animation with that buddy's face icon, loaded from
 * Addressables. Create(GameManager, UXBInGameUIController) stores the dependencies, and OnCreate
 * then builds two cancellable tasks. One loads the face sprite until the loaded buddy type matches
 * the target type. The other waits for that load to end before setting IsPlaying. RequestPlay sets
 * the target buddy, the filter and the finish callback, restarts the wait task and plays a start
 * sound, and OnAnimationEnd later runs the callback. The active-buddy change event keeps the icon
 * target in step with the game, and DoDispose unsubscribes, disposes both tasks and releases the
 * sprite handle.
 */
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public sealed class UXBLoyaltySkillCutInController : UXPlayOnOffAnimatorAutoDisable
{
    #region Private Fields

    private CancellableTask m_playWaitTask;
    private App.BuddyType m_eRequestedBuddyType = App.BuddyType.NONE;
    private App.SpecialSkillLevel m_eRequestedSkillLevel;
    private Action m_requestedOnFinishAction;

    private DataTableBuddy m_buddyTable;
    private Dictionary<App.BuddyType, DataTableBuddy.ID> m_buddyTypeIDDictionary;

    [SerializeField] private UXFormattedImage m_buddyFaceImage;
    private CancellableTask m_loadBuddyFaceIconTask;
    private AsyncOperationHandle<Sprite> m_faceIconHandle;
    private App.BuddyType m_eTargetFaceIconBuddyType = App.BuddyType.NONE;
    private App.BuddyType m_eLoadedFaceIconBuddyType = App.BuddyType.NONE;

    [SerializeField] private GameObject m_filterParent;

    private App.Core.GameManager m_gameManager;
    private UXBInGameUIController m_inGameUIController;

    #endregion

    #region Public Methods

    /// <summary>
    /// Turns the animator off at once, without waiting for the animation to end.
    /// </summary>
    public void RequestHideInstant()
    {
        IsAnimatorEnabled = false;
    }

    #endregion

    #region Private Properties

    /// <summary>
    /// True while the animation plays or while m_playWaitTask still waits for the face load;
    /// RequestPlay uses it to reject overlapping requests.
    /// </summary>
    private bool IsPlayingOrWaitingToPlay
    {
        get
        {
            if (IsPlaying)
            {
                return true;
            }

            // Before OnCreate the task does not exist yet, so nothing can be waiting.
            if (null == m_playWaitTask)
            {
                return false;
            }

            return m_playWaitTask.IsRunning;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Ignored with a warning if the controller is not created yet or a previous request is still
    /// playing or waiting, so a pending callback is never replaced. Setting the target buddy first
    /// may start a face load, and the restarted wait task holds back IsPlaying until that load
    /// ends.
    /// </summary>
    public void RequestPlay(
        App.BuddyType _eBuddyType,
        App.SpecialSkillLevel _eSkillLevel,
        bool _bPlaySkillCutscene,
        Action _onFinish = null)
    {
        if (!IsCreated)
        {
            Debug.LogWarning("Cut in UI not initialized!");
            return;
        }

        if (IsPlayingOrWaitingToPlay)
        {
            Debug.LogWarning("Requested play while already playing!");
            return;
        }

        SetTargetFaceIconBuddyType(_eBuddyType);
        m_eRequestedBuddyType = _eBuddyType;
        m_eRequestedSkillLevel = _eSkillLevel;
        // The filter object is shown only when a skill cutscene is requested.
        IsFilterActive = _bPlaySkillCutscene;

        m_requestedOnFinishAction = _onFinish;
        m_playWaitTask.RestartExec();

        SoundPlayerGF.Instance.PlaySEFromTableID(DataTableSE.ID.SE_CUTIN_ROYALATTACK_START);
    }


    #endregion

    #region UXPlayOnOffAnimatorAutoDisable

    /// <summary>
    /// Runs the caller's callback after the base class has handled the end of the animation.
    /// </summary>
    protected override void OnAnimationEnd()
    {
        base.OnAnimationEnd();

        InvokeOnFinishAction();
    }

    #endregion

    #region Private Methods


    /// <summary>
    /// The callback stays assigned after it runs, until the next RequestPlay or until dispose.
    /// </summary>
    private void InvokeOnFinishAction()
    {
        if (null == m_requestedOnFinishAction)
        {
            return;
        }

        m_requestedOnFinishAction.Invoke();
    }

    #endregion

    #region Private Properties

    /// <summary>
    /// False before OnCreate has built the load task.
    /// </summary>
    private bool IsLoadingFace
    {
        get
        {
            if (null == m_loadBuddyFaceIconTask)
            {
                return false;
            }

            return m_loadBuddyFaceIconTask.IsRunning;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// A load starts only when the target differs from the loaded type. If a load is already
    /// running, its loop reads m_eTargetFaceIconBuddyType again on each pass, so the new target is
    /// picked up without a restart.
    /// </summary>
    private void SetTargetFaceIconBuddyType(App.BuddyType _eTargetFaceIconBuddyType)
    {
        m_eTargetFaceIconBuddyType = _eTargetFaceIconBuddyType;

        if (m_eTargetFaceIconBuddyType != m_eLoadedFaceIconBuddyType)
        {
            m_loadBuddyFaceIconTask.StartExecIfNotRunning();
        }
    }

    private void OnSelectedBuddyChanged(App.BuddyType _eSelectedBuddyType)
    {
        SetTargetFaceIconBuddyType(_eSelectedBuddyType);
    }

    #endregion

    #region Private Properties

    /// <summary>
    /// Passes visibility to the in-game UI controller, which Create(GameManager,
    /// UXBInGameUIController) must have set.
    /// </summary>
    public bool IsMainUIVisible
    {
        set
        {
            m_inGameUIController.RequestSetVisible(value);
        }
    }

    private bool IsFilterActive
    {
        get
        {
            return m_filterParent.activeSelf;
        }

        set
        {
            m_filterParent.SetActive(value);
        }
    }

    /// <summary>
    /// Creation is deferred so that Create(GameManager, UXBInGameUIController) can store its
    /// dependencies before OnCreate reads them.
    /// </summary>
    protected override bool RunCreateOnAwake
    {
        get
        {
            return false;
        }
    }

    #endregion

    #region UI Base

    /// <summary>
    /// Dependencies must be assigned before Create(), because OnCreate reads
    /// m_gameManager.activeBuddy and subscribes to its event.
    /// </summary>
    public void Create(GameManager _gameManager, UXBInGameUIController _inGameUIController)
    {
        m_inGameUIController = _inGameUIController;
        m_gameManager = _gameManager;

        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // Polls until no face load is running and only then starts the animation, so the cut-in
        // waits for its icon.
        m_playWaitTask = new CancellableTask(async (ctoken) =>
        {
            await UniTask.WaitUntil(() => !IsLoadingFace);
            IsPlaying = true;
        });

        m_buddyTable = DataTable.Instance.GetTable<DataTableBuddy>();
        m_buddyTypeIDDictionary = DataTableExtensions.CreateBuddyTypeIDDictionary();

        m_buddyFaceImage.Create();

        // Each pass clears the image, releases the previous handle and loads the sprite for the
        // current target. Example: if the target changes from A to B while A loads, the pass
        // records A as loaded and waits a frame; the loop then sees B != A and loads B.
        m_loadBuddyFaceIconTask = new CancellableTask(async (ctoken) =>
        {
            while (m_eTargetFaceIconBuddyType != m_eLoadedFaceIconBuddyType)
            {
                // Clear Current Icon
                m_buddyFaceImage.Sprite = null;

                if (m_faceIconHandle.IsValid())
                {
                    Addressables.Release(m_faceIconHandle);
                }

                //Check for None
                {
                    // NONE leaves the image empty and counts as loaded, which ends the loop.
                    if (App.BuddyType.NONE == m_eTargetFaceIconBuddyType)
                    {
                        m_eLoadedFaceIconBuddyType = m_eTargetFaceIconBuddyType;
                        break;
                    }
                }

                //Verify & Get Target Buddy ID
                if (!m_buddyTypeIDDictionary.ContainsKey(m_eTargetFaceIconBuddyType))
                {
                    // Breaking here leaves the loaded type different from the target, so a later
                    // SetTargetFaceIconBuddyType call with the same type tries again.
                    Debug.LogError($"m_buddyTypeIDDictionary missing m_eTargetFaceIconBuddyType: {m_eTargetFaceIconBuddyType}!");

                    break;
                }

                var eID = m_buddyTypeIDDictionary[m_eTargetFaceIconBuddyType];
                var facetRecord = m_buddyTable.Data(eID);

                //Verify Asset Path
                var assetAddress = facetRecord.assetAddress;
                if (string.Empty == assetAddress)
                {
                    Debug.LogError($"Empty address for eID: {eID}!");
                    break;
                }

                var result = await AddressableUtils.LoadAsset<Sprite>(facetRecord.assetAddress);
                // On cancellation the new handle is never stored in m_faceIconHandle, so it is
                // released here.
                if (ctoken.IsCancellationRequested)
                {
                    if (result.Item2.IsValid())
                    {
                        Addressables.Release(result.Item2);
                    }
                    return;
                }
                m_faceIconHandle = result.Item2;
                m_buddyFaceImage.Sprite = result.Item1;
                m_eLoadedFaceIconBuddyType = m_eTargetFaceIconBuddyType;
                // Waits a frame before the loop checks the target again, so a change made during
                // the load is handled on the next pass.
                await UniTask.WaitForEndOfFrame(ctoken);
            }
        });

        // Starts loading the current active buddy's face before any play request arrives.
        SetTargetFaceIconBuddyType(m_gameManager.activeBuddy);

        IsAnimatorEnabled = false;
        m_gameManager.ActiveBuddyChangedEvent.AddListener(OnSelectedBuddyChanged);
    }

    /// <summary>
    /// Unsubscribes first, while m_gameManager is still set, then disposes both tasks and releases
    /// the handle of the loaded icon.
    /// </summary>
    protected override void DoDispose()
    {
        if (null != m_gameManager
            && null != m_gameManager.ActiveBuddyChangedEvent)
        {
            m_gameManager.ActiveBuddyChangedEvent.RemoveListener(OnSelectedBuddyChanged);
        }


        m_gameManager = null;
        m_inGameUIController = null;
        m_requestedOnFinishAction = null;

        if (null != m_playWaitTask)
        {
            m_playWaitTask.Dispose();
            m_playWaitTask = null;
        }


        if (null != m_loadBuddyFaceIconTask)
        {
            m_loadBuddyFaceIconTask.Dispose();
            m_loadBuddyFaceIconTask = null;
        }

        if (m_faceIconHandle.IsValid())
        {
            Addressables.Release(m_faceIconHandle);
        }

        m_buddyTable = null;

        if (null != m_buddyTypeIDDictionary)
        {
            m_buddyTypeIDDictionary.Clear();
            m_buddyTypeIDDictionary = null;
        }

        if (null != m_buddyFaceImage)
        {
            m_buddyFaceImage.Dispose();
            m_buddyFaceImage = null;
        }

        m_filterParent = null;
        

        base.DoDispose();
    }

    #endregion
}
