/*
 * Keeps display state for three buddies (A, B, C) and maps it onto three physical status panes,
 * packing the unlocked buddies into the last panes and marking one pane as selected. OnCreate
 * builds one BuddySlotState per buddy from the game manager and save data, lays out the panes,
 * seeds the selection, and then subscribes to active-buddy, unlock and bond-ratio change
 * notifications. Expression, bond-ratio and affection requests look up the buddy's slot state and
 * then whichever pane currently shows that buddy. For expressions, the slot state resolves
 * temporary over persistent and calls back ReflectDisplayFacialExpressionToPane. Creation does not
 * run on Awake, so Create(GameManager) must be called before any request.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using App.Core;

/// <summary>
/// 最大3体のBuddyStatusPane制御クラス
/// </summary>
public class UXBPartyStatusPane : UXFormattedComponent, IUXAnimationSynchronizer
{
    /// <summary>
    /// Holds one buddy's data apart from any pane, so the data survives when unlock changes move
    /// the buddy to another pane; ReflectFullResetToPane copies all of it onto the pane that now
    /// shows the buddy.
    /// </summary>
    private class BuddySlotState : IDisposable
    {
        //--------------------------------------------------------------
        #region Private Varialbes

        private App.BuddyType m_eBuddySlot = App.BuddyType.NONE;
        private bool m_bIsUnlocked;
        private int m_nBondGaugeBarCount = 1;
        private UXSpriteSet m_faceSpriteSet;
        private AppConsts.UI.eFacialExpression m_ePersistentFacialExpression;
        /// <summary>
        /// Null means no temporary expression is showing; while it has a value it overrides the
        /// persistent expression.
        /// </summary>
        private AppConsts.UI.eFacialExpression? m_eTemporaryFacialExpression;
        /// <summary>
        /// Called with this slot's buddy type on every assignment of DisplayedFacialExpression; the
        /// owner passes ReflectDisplayFacialExpressionToPane.
        /// </summary>
        private Action<App.BuddyType> m_refreshFacialExpressionAction;
        /// <summary>
        /// Created in the constructor with its completion bound to
        /// OnCompleteTemporaryFacialExpressionShowTask, which clears the temporary expression.
        /// </summary>
        private TimedTask m_temporaryFacialExpressionShowTask;
        private AppConsts.UI.eFacialExpression m_eDisplayedFacialExpression;
        private float m_fBondRatio;
        #endregion
        //--------------------------------------------------------------

        //--------------------------------------------------------------
        #region Public Properties

        public App.BuddyType BuddySlot { get { return m_eBuddySlot; } }

        public bool IsUnlocked
        {
            get { return m_bIsUnlocked; }
            set { m_bIsUnlocked = value; }
        }

        public AppConsts.UI.eFacialExpression PersistentFacialExpression
        {
            get { return m_ePersistentFacialExpression; }
            // Recomputes the displayed expression on every set, which fires the refresh callback
            // even when the shown face does not change; the owner compares values before setting
            // to avoid that.
            set
            {
                m_ePersistentFacialExpression = value;
                ReflectDisplayedFacialExpression();
            }
        }

        public AppConsts.UI.eFacialExpression? TemporaryFacialExpression
        {
            get { return m_eTemporaryFacialExpression; }
            private set
            {
                m_eTemporaryFacialExpression = value;
                ReflectDisplayedFacialExpression();
            }
        }

        /// <summary>
        /// Writes the field and reflects at once, then hands the duration to RestartExec, so a
        /// second call before the timer ends overwrites the face still showing.
        /// </summary>
        public void StartTemporaryFacialExpression(AppConsts.UI.eFacialExpression _eTemporaryFacialExpression, float _fDisplayDuration)
        {
            m_eTemporaryFacialExpression = _eTemporaryFacialExpression;
            ReflectDisplayedFacialExpression();
            m_temporaryFacialExpressionShowTask.RestartExec(_fDisplayDuration);            
        }
        /// <summary>
        /// Clearing the temporary expression makes the display fall back to the persistent one.
        /// </summary>
        private void OnCompleteTemporaryFacialExpressionShowTask()
        {
            m_eTemporaryFacialExpression = null;
            ReflectDisplayedFacialExpression();
        }
        
        /// <summary>
        /// Example: persistent NORMAL and temporary DANGER display DANGER; when the timer completes
        /// and clears the temporary expression, NORMAL is displayed again.
        /// </summary>
        private void ReflectDisplayedFacialExpression()
        {
            if (TemporaryFacialExpression != null)
            {
                DisplayedFacialExpression = TemporaryFacialExpression.Value;
            }
            else
            {
                DisplayedFacialExpression = PersistentFacialExpression;
            }
        }

        public AppConsts.UI.eFacialExpression DisplayedFacialExpression
        {
            get { return m_eDisplayedFacialExpression; }
            // No equality check, so every assignment invokes the refresh callback, and that
            // callback must be set.
            private set
            {
                m_eDisplayedFacialExpression = value;
                m_refreshFacialExpressionAction.Invoke(BuddySlot);
            }
        }

        public int BondGaugeBarCount
        {
            get { return m_nBondGaugeBarCount; }
            set { m_nBondGaugeBarCount = value; }
        }

        public float BondRatio
        {
            get { return m_fBondRatio; }
            set { m_fBondRatio = value; }
        }

        /// <summary>
        /// BuddyType is assigned before the timer is force-completed, so if the completion runs the
        /// refresh callback, the pane lookup already finds this pane. The face is read afterwards,
        /// so it reflects the state after the timer ends.
        /// </summary>
        public void ReflectFullResetToPane(UXBBuddyStatusPane _pane)
        {
            _pane.BuddyType = BuddySlot;
            m_temporaryFacialExpressionShowTask.ForceCompleteExec();
            _pane.ReplaceFaceSpriteSet(m_faceSpriteSet);
            _pane.SetFacialExpression(DisplayedFacialExpression);
            _pane.BondRatio = BondRatio;
            _pane.BondGaugeBarCount = BondGaugeBarCount;
        }
        #endregion
        //--------------------------------------------------------------
        #region Constructor
        public BuddySlotState(App.BuddyType _eBuddySlot, UXSpriteSet _faceSpriteSet, Action<App.BuddyType> _refreshFacialExpressionAction, bool _bIsUnlocked, int _nBondGaugeBarCount, float _fBondRatio)
        {
            m_eBuddySlot = _eBuddySlot;
            m_faceSpriteSet = _faceSpriteSet;
            m_refreshFacialExpressionAction = _refreshFacialExpressionAction;
            m_temporaryFacialExpressionShowTask = new TimedTask(1.0f, false);
            // Without this listener, a temporary expression would stay in place after its
            // duration.
            m_temporaryFacialExpressionShowTask.OnCompleteEvent.AddListener(OnCompleteTemporaryFacialExpressionShowTask);
            m_bIsUnlocked = _bIsUnlocked;
            m_nBondGaugeBarCount = _nBondGaugeBarCount;
            m_fBondRatio = _fBondRatio;
        }
        #endregion
        //--------------------------------------------------------------

        public void Dispose()
        {
            // Releases the timer and drops the callback and sprite references; no pane is updated
            // here.
            if (m_temporaryFacialExpressionShowTask != null)
            {
                m_temporaryFacialExpressionShowTask.Dispose();
                m_temporaryFacialExpressionShowTask = null;
            }
            m_refreshFacialExpressionAction = null;
            m_faceSpriteSet = null;
        }
    }

    /// <summary>
    /// Fetched from this GameObject in OnCreate; OnRefreshEnabledDuration forwards its event.
    /// </summary>
    private UXAnimationSynchronizer m_animationSynchronizer;
    public CommonEvents.FloatChangedEvent OnRefreshEnabledDuration { get { return m_animationSynchronizer.OnRefreshEnabledDuration; } }

    /// <summary>
    /// Indexed by buddy type as an int; OnCreate reads elements 0 to 2 for A, B and C.
    /// </summary>
    [SerializeField]
    private UXSpriteSet[] m_buddyFaceIconSpriteSetArray; //キャラクター並びと合わせて置いてください

    //高速アクセス用各バディ状態データ
    private Dictionary<App.BuddyType, BuddySlotState> m_buddySlotData = default;
    /// <summary>
    /// True when at least one of A, B or C is unlocked; recomputed by CacheBuddyUnlockedStatus.
    /// </summary>
    private bool m_bIsAnyBuddyUnlocked = default;

    // 現在選択中のバディ.
    private App.BuddyType m_eSelectedBuddyTypeCached = App.BuddyType.NONE;

    // 現在選択中の枠(setCachedしたバディタイプからは算出できない状態があり得る, また NONE にはできない).
    private App.BuddyType m_eSelectedBuddyTypeSlot = App.BuddyType.NONE;

    /// <summary>
    /// Loaded from the DataTable cartridge in OnCreate; RequestBuddyExpression reads rows from it.
    /// </summary>
    private App.DataTableBattleBuddyExpression m_buddyExpressionTable = default;

    /// <summary>
    /// Logs an error and returns null for keys not in the dictionary, such as NONE. Callers that
    /// use the result directly rely on passing A, B or C.
    /// </summary>
    private BuddySlotState GetBuddySlotState(App.BuddyType _eBuddySlot)
    {
        if (m_buddySlotData.ContainsKey(_eBuddySlot) == false)
        {
            Debug.LogError("Unsupported key _eBuddySlot: " + _eBuddySlot + "!");
            return null;
        }
        return m_buddySlotData[_eBuddySlot];
    }

    /// <summary>
    /// One delegate per buddy, stored so the callbacks set on each ratio parameter can be cleared
    /// in DoDispose.
    /// </summary>
    private Action<float, float>[] m_buddyOnBondRatioChangedDelegateArray = null;

    #region Buddy Status Pane
    //--------------------------------------------------------------
    #region Private Variables
    // 同時に表示できるBuddyの最大数とそのまま配列の要素数が一致しているとみなしていいです
    private const int c_nPhysicalBuddyPaneCount = 3;
    // バディのスロットアイコン枠
    [SerializeField]
    private UXBBuddyStatusPane[] m_buddyPhysicalStatusPaneArray;
    //ペインに実際バディタイプを振り分ける(タイプがない場合は NONE)
    private App.BuddyType[] m_buddySlotInPhysicalPos;
    //作りやすさ重視でデータ保存
    private int[] m_physicalPosForBuddySlot;
    #endregion
    //--------------------------------------------------------------

    private bool GetBuddySlotStateAndRenderingPaneCommon(App.BuddyType _eBuddySlot, out BuddySlotState _slotState, out UXBBuddyStatusPane _renderingPane)
    {
        // Both outputs are cleared first, so a false return leaves them null.
        _slotState = null;
        _renderingPane = null;
        if (App.BuddyType.NONE == _eBuddySlot)
        {
            Debug.LogError("Tried GetBuddySlotStateAndRenderingPaneCommon for BuddyType.NONE!");
            return false;
        }
        _slotState = GetBuddySlotState(_eBuddySlot);
        // The result is true for any buddy other than NONE; the pane is null when no pane
        // currently shows the buddy, and callers check for that.
        _renderingPane = GetStatusPaneCurrentlyRenderingBuddyType(_eBuddySlot);
        return true;
    }

    /// <summary>
    /// Indexes the dictionary directly by A, B and C, so the slot states must already exist; after
    /// that, it scans for any unlocked buddy.
    /// </summary>
    private void CacheBuddyUnlockedStatus(bool _bBuddyAUnlocked, bool _bBuddyBUnlocked, bool _bBuddyCUnlocked)
    {
        m_buddySlotData[App.BuddyType.A].IsUnlocked = _bBuddyAUnlocked;
        m_buddySlotData[App.BuddyType.B].IsUnlocked = _bBuddyBUnlocked;
        m_buddySlotData[App.BuddyType.C].IsUnlocked = _bBuddyCUnlocked;
        m_bIsAnyBuddyUnlocked = false;
        foreach (var kvp in m_buddySlotData)
        {
            if (kvp.Value.IsUnlocked)
            {
                m_bIsAnyBuddyUnlocked = true;
                break;
            }
        }
    }

    /// <summary>
    /// バディの表情要求
    /// </summary>
    public void RequestBuddyExpression(App.BuddyType _eBuddyType, App.DataTableBattleBuddyExpression.ID _eBuddyExpression, float? _fOverrideTemporaryDurationSecs = null)
    {
        var exp = m_buddyExpressionTable.Data(_eBuddyExpression);
        // The table row's facialExpression2D value is cast straight to the UI expression enum.
        var facialExpression = (AppConsts.UI.eFacialExpression)exp.facialExpression2D;
        //トリガー判定。
        if (exp.isPersistent)
        {
            OnPersistentFacialExpressionChanged(_eBuddyType, facialExpression);
        }
        else
        {
            // The override applies only to temporary rows; persistent rows ignore it.
            var durationSecs = _fOverrideTemporaryDurationSecs.HasValue ? _fOverrideTemporaryDurationSecs.Value : exp.temporaryDefaultDurationSecs;
            OnTemporaryFacialExpressionChanged(_eBuddyType, facialExpression, durationSecs);
        }
    }

    /// <summary>
    /// The pane is not touched here; the slot state's setter reaches it through the refresh
    /// callback.
    /// </summary>
    private void OnPersistentFacialExpressionChanged(App.BuddyType _eBuddyType, AppConsts.UI.eFacialExpression _eNewPersistentFacialExpression)
    {
        BuddySlotState slotState; UXBBuddyStatusPane renderingPane;
        if (!GetBuddySlotStateAndRenderingPaneCommon(_eBuddyType, out slotState, out renderingPane))
        {
            return;
        }

        // Skipping equal values avoids a needless refresh, because the setter fires the callback
        // unconditionally.
        if (slotState.PersistentFacialExpression == _eNewPersistentFacialExpression)
        {
            return;
        }
        slotState.PersistentFacialExpression = _eNewPersistentFacialExpression;
    }

    private void OnTemporaryFacialExpressionChanged(App.BuddyType _eBuddyType, AppConsts.UI.eFacialExpression _eNewTemporaryFacialExpression, float _fDisplayDurationSecs)
    {
        BuddySlotState slotState; UXBBuddyStatusPane renderingPane;
        if (!GetBuddySlotStateAndRenderingPaneCommon(_eBuddyType, out slotState, out renderingPane))
        {
            return;
        }
        slotState.StartTemporaryFacialExpression(_eNewTemporaryFacialExpression, _fDisplayDurationSecs);
    }

    /// <summary>
    /// Target of every slot state's refresh callback. It does nothing when no pane shows the buddy;
    /// the face is applied later when ReflectFullResetToPane assigns a pane.
    /// </summary>
    private void ReflectDisplayFacialExpressionToPane(App.BuddyType _eBuddyType)
    {
        BuddySlotState slotState; UXBBuddyStatusPane renderingPane;
        if (!GetBuddySlotStateAndRenderingPaneCommon(_eBuddyType, out slotState, out renderingPane))
        {
            return;
        }
        if (null == renderingPane)
        {
            return;
        }
        renderingPane.SetFacialExpression(slotState.DisplayedFacialExpression);
    }

    private void OnBondRatioChanged(App.BuddyType _eBuddyType, float _fNewBondRatio)
    {
        BuddySlotState slotState; UXBBuddyStatusPane renderingPane;
        // The slot state is updated even when no pane shows the buddy, so a later full reset shows
        // the latest ratio.
        if (!GetBuddySlotStateAndRenderingPaneCommon(_eBuddyType, out slotState, out renderingPane))
        {
            return;
        }

        //加算時に上限到達したら流れる音
        if (!Mathf.Approximately(slotState.BondRatio, 1.0f) && Mathf.Approximately(_fNewBondRatio, 1.0f))
        {
            // Plays only on reaching the limit: old 0.8 and new 1.0 plays the sound, but old 1.0
            // and new 1.0, or new 0.99, does not.
            Rensaren.GameFrame.CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_UI_BUDDYGAUGE, null, null);
        }

        slotState.BondRatio = _fNewBondRatio;

        if (null == renderingPane)
        {
            return;
        }
        
        renderingPane.BondRatio = _fNewBondRatio;
    }

    /// <summary>
    /// 親愛度加算要求
    /// </summary>
    public void RequestAddAffection(App.BuddyType _eBuddyType, int _nAffectionPointCount)
    {
        //呼び出し元の排反だけではデータ上1増える演出が許されてしまっていた節があるので、呼び出し口で増えて貰わないと困ると言わせて貰おうかしら
        if (0 >= _nAffectionPointCount)
        {
            // Zero or negative point counts are ignored.
            return;
        }

        BuddySlotState slotState; UXBBuddyStatusPane renderingPane;
        if (!GetBuddySlotStateAndRenderingPaneCommon(_eBuddyType, out slotState, out renderingPane))
        {
            return;
        }

        // Like the other handlers, a companion with no rendering pane is skipped here.
        if (null == renderingPane)
        {
            return;
        }
        // Unlike the bond ratio, affection is not stored in the slot state; it goes only to the
        // pane that currently shows the buddy.
        renderingPane.RequestAddAffection(_nAffectionPointCount);
    }

    /// <summary>
    /// Write-only setter: it skips unchanged values and applies an animated selection before
    /// storing the value. The Instant variant below differs only in passing true.
    /// </summary>
    private App.BuddyType SelectedBuddyTypeCached
    {
        set
        {
            if (m_eSelectedBuddyTypeCached == value)
            {
                return;
            }
            ReflectSelectedBuddyTypeCached(value, false);
            m_eSelectedBuddyTypeCached = value;
        }
    }
    private App.BuddyType SelectedBuddyTypeCachedInstant
    {
        set
        {
            if (m_eSelectedBuddyTypeCached == value)
            {
                return;
            }
            ReflectSelectedBuddyTypeCached(value, true);
            m_eSelectedBuddyTypeCached = value;
        }
    }

    /// <summary>
    /// Resolves which buddy to highlight, marks the pane at that buddy's physical position as
    /// selected, and stores the result in m_eSelectedBuddyTypeSlot. A NONE request falls back on
    /// the stored slot buddy if it is unlocked; otherwise it falls back on an entry of
    /// m_buddySlotInPhysicalPos.
    /// </summary>
    private void ReflectSelectedBuddyTypeCached(App.BuddyType _eSelectedBuddyTypeCached, bool _bInstant)
    {
        App.BuddyType effectiveSelected = _eSelectedBuddyTypeCached;
        //仮の選択位置作る(BuddyTypeキャッシュが死んでてSlotのみでスロット上の見た目制御に使われてたケースを考慮)
        if (App.BuddyType.NONE == effectiveSelected)
        {
            //アンロックされていないスロットは選択できないので
            for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
            {
                // GetBuddySlotState is called on the stored slot, which relies on that field never
                // being NONE here.
                if (!GetBuddySlotState(m_eSelectedBuddyTypeSlot).IsUnlocked)
                {
                    effectiveSelected = m_buddySlotInPhysicalPos[i];
                }
                else
                {
                    effectiveSelected = m_eSelectedBuddyTypeSlot;
                }
            }
        }
        if (App.BuddyType.NONE == effectiveSelected)
        {
            // Last resort when nothing resolved, so selectedPos below always has a valid index.
            effectiveSelected = App.BuddyType.A;
        }
        //作りやすさ重視でデータ保存(該当バディのペイン位置格納場所を参照して対象のペインが一番見やすい位置に配置されるように差し込む)
        var selectedPos = m_physicalPosForBuddySlot[(int)effectiveSelected];

        // Exactly one pane gets true. Example: with B and C unlocked, B sits at position 1, so
        // selecting B marks pane 1 and clears panes 0 and 2.
        for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
        {
            m_buddyPhysicalStatusPaneArray[i].SetSelected((i == selectedPos), _bInstant);
        }

        // The resolved buddy is stored rather than the request, so a NONE request still leaves a
        // usable slot for the next fallback.
        m_eSelectedBuddyTypeSlot = effectiveSelected;
    }

    /// <summary>
    /// バディ切り替え要求
    /// </summary>
    private void OnSelectedBuddyChanged(App.BuddyType _eSelectedBuddyType)
    {
        // The same check as the setter, so repeated notifications for the current buddy cause no
        // pane animation.
        if (m_eSelectedBuddyTypeCached == _eSelectedBuddyType)
        {
            return;
        }
        SelectedBuddyTypeCached = _eSelectedBuddyType;
    }

    /// <summary>
    /// アイコン枠スロット表示
    /// </summary>
    private void ReflectSelectedBuddySlotStateToPanes()
    {
        // BuddyType類は操作対象として存在しないという表示でなくスロットが空の表示状態にしたいので、
        // IsActiveを切り替える代わりに隠したスロットに前面ペインに表示するには不適切なデータを打って見せない感じでお願いします。
        for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
        {
            var eCurrSlot = m_buddySlotInPhysicalPos[i];
            var buddyPane = m_buddyPhysicalStatusPaneArray[i];
            // Empty positions only have IsActive cleared, so their stale data is never refreshed.
            var isActive = (App.BuddyType.NONE != eCurrSlot);
            buddyPane.IsActive = isActive;
            if (isActive)
            {
                // Active panes get every field of their buddy's state, including a new face sprite
                // set, because packing can move a buddy to a different pane.
                GetBuddySlotState(eCurrSlot).ReflectFullResetToPane(buddyPane);
            }
        }
    }

    /// <summary>
    /// とりあえず今このバディタイプを描画してる Pane を返す.
    /// </summary>
    private UXBBuddyStatusPane GetStatusPaneCurrentlyRenderingBuddyType(App.BuddyType _eBuddyType)
    {
        // Linear search over the three panes by their assigned BuddyType; it returns the first
        // match.
        for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
        {
            if (m_buddyPhysicalStatusPaneArray[i].BuddyType == _eBuddyType)
            {
                return m_buddyPhysicalStatusPaneArray[i];
            }
        }
        // 有り得るので error は出さない
        return null;
    }

    /// <summary>
    /// バディの解放状態変化
    /// </summary>
    private void OnBuddyUnlockStatusChanged(bool _bBuddyAUnlocked, bool _bBuddyBUnlocked, bool _bBuddyCUnlocked)
    {
        //リクエスト時点で使ってた奴は逃しておく(これもキャッシュを強制的に変えたらだめ)
        App.BuddyType eCachedAtRequestTime = m_eSelectedBuddyTypeCached;
        // Unlock flags are cached first, because the packing loop and the selection check below
        // read them.
        CacheBuddyUnlockedStatus(_bBuddyAUnlocked, _bBuddyBUnlocked, _bBuddyCUnlocked);

        // Packs unlocked buddies from C down to A into positions 2 down to 0. Example: A locked
        // and B, C unlocked gives positions [NONE, B, C], with C at 2 and B at 1. A's position
        // entry keeps whatever value it held before.
        int j = 2;
        for (int i = 2; i >= 0; --i)
        {
            while (j >= 0 && !m_buddySlotData[(App.BuddyType)j].IsUnlocked)
            {
                --j;
            }
            // When j runs out, the position gets the value 3, which is NONE in this mapping.
            m_buddySlotInPhysicalPos[i] = (App.BuddyType)(j >= 0 ? j : 3); //A=0 ～ C=2 ～ NONE=3とマッピングしてる
            if (j >= 0)
            {
                m_physicalPosForBuddySlot[j] = i;
                --j;
            }
        }
        if (m_bIsAnyBuddyUnlocked)
        {
            // 仮にこれが呼び出されたときにまだアンロックに至ってないバディだった場合更新して大丈夫です
            if (App.BuddyType.NONE == eCachedAtRequestTime || !GetBuddySlotState(eCachedAtRequestTime).IsUnlocked)
            {
                for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
                {
                    if (GetBuddySlotState((App.BuddyType)i).IsUnlocked)
                    {
                        SelectedBuddyTypeCachedInstant = ((App.BuddyType)i);
                        break;
                    }
                }
            }
        }
        else
        {
            // With nothing unlocked, the NONE request resolves to the stored slot or A inside
            // ReflectSelectedBuddyTypeCached.
            SelectedBuddyTypeCachedInstant = App.BuddyType.NONE;
        }

        // Panes are refreshed after packing, so each pane receives the buddy now assigned to its
        // position.
        ReflectSelectedBuddySlotStateToPanes();
    }
    #endregion

    private App.Core.GameManager m_gameManager;
    /// <summary>
    /// Creation is deferred so that Create(GameManager) can supply the manager before OnCreate
    /// reads it.
    /// </summary>
    protected override bool RunCreateOnAwake { get { return false; } }
    public void Create(App.Core.GameManager _gameManager)
    {
        m_gameManager = _gameManager;
        Create();
    }

    //--------------------------------------------------------------
    #region FormattedComponents
    protected override void OnCreate()
    {
        base.OnCreate();

        // The synchronizer must exist on the same GameObject; OnRefreshEnabledDuration reads it.
        m_animationSynchronizer = gameObject.SafeGetComponent<UXAnimationSynchronizer>();
        m_animationSynchronizer.Create();

        m_buddyExpressionTable = Rensaren.GameFrame.CartridgeBase<DataTable>.Instance.GetTable<App.DataTableBattleBuddyExpression>();

        m_buddySlotInPhysicalPos = new App.BuddyType[c_nPhysicalBuddyPaneCount];
        m_physicalPosForBuddySlot = new int[c_nPhysicalBuddyPaneCount];
        for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
        {
            // The panes are created before any slot state exists; the full reset later fills them.
            m_buddyPhysicalStatusPaneArray[i].Create(m_gameManager, this);
        }

        m_buddySlotData = new Dictionary<App.BuddyType, BuddySlotState>(c_nPhysicalBuddyPaneCount);

        var playerBasic = Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;

        for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
        {
            App.BuddyType ctorBuddySlot = (App.BuddyType)i;
            // Each buddy gets its matching face sprite set, the shared refresh callback, and its
            // starting unlock flag, bar count and bond ratio.
            m_buddySlotData[ctorBuddySlot] = new BuddySlotState(ctorBuddySlot, m_buddyFaceIconSpriteSetArray[i], ReflectDisplayFacialExpressionToPane, m_gameManager.IsBuddyOpen(ctorBuddySlot), playerBasic.CalcBuddyGaugeOpenBarCount(ctorBuddySlot), m_gameManager.BuddyAttackRatioParameter(ctorBuddySlot).ratio);
        }

        // Unlocking is cached here as well, so m_bIsAnyBuddyUnlocked is valid for the seeding
        // block below.
        CacheBuddyUnlockedStatus(m_gameManager.IsBuddyOpen(App.BuddyType.A), m_gameManager.IsBuddyOpen(App.BuddyType.B), m_gameManager.IsBuddyOpen(App.BuddyType.C));

        // 本来はここでやりたくはないが, OnSelectedBuddyChanged の呼ばれ方が特殊で, 内部で仮の値に更新してしまうため
        // とりあえずここで一度初期化しておく.
        {
            // Seeds m_eSelectedBuddyTypeSlot with a non-NONE buddy before any NONE selection
            // reaches ReflectSelectedBuddyTypeCached.
            var eSelectedBuddy = m_gameManager.activeBuddy;
            if (App.BuddyType.NONE == eSelectedBuddy)
            {
                if (m_bIsAnyBuddyUnlocked)
                {
                    for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
                    {
                        if (GetBuddySlotState((App.BuddyType)i).IsUnlocked)
                        {
                            eSelectedBuddy = (App.BuddyType)i;
                            break;
                        }
                    }
                }
                else
                {
                    // 怒濤の場合を除き, このパターンは出テナイハズ
                    eSelectedBuddy = App.BuddyType.A;
                }
            }
            m_eSelectedBuddyTypeSlot = eSelectedBuddy;
        }

        // m_eSelectedBuddyTypeCached is still NONE here, so when any buddy is unlocked this call
        // selects the first unlocked one instantly and lays out the panes.
        OnBuddyUnlockStatusChanged(m_gameManager.IsBuddyOpen(App.BuddyType.A), m_gameManager.IsBuddyOpen(App.BuddyType.B), m_gameManager.IsBuddyOpen(App.BuddyType.C));

        {
            var eSelectedBuddy = m_gameManager.activeBuddy;
            // 怒涛の場合を除き, このパターンは出テナイハズ
            ReflectSelectedBuddyTypeCached(eSelectedBuddy, true);
            m_eSelectedBuddyTypeCached = eSelectedBuddy;
        }
        // The listeners are added only after the initial state is built, so notifications always
        // find the arrays and slot states in place.
        m_gameManager.ActiveBuddyChangedEvent.AddListener(OnSelectedBuddyChanged);
        m_gameManager.BuddyOpenChangedEvent.AddListener(OnBuddyUnlockStatusChanged);

        m_buddyOnBondRatioChangedDelegateArray = new Action<float, float>[c_nPhysicalBuddyPaneCount];
        for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
        {
            App.BuddyType eClosureBuddyType = (App.BuddyType)i;
            var ratioParameter = m_gameManager.BuddyAttackRatioParameter(eClosureBuddyType);
            // Copying i into eClosureBuddyType gives each delegate its own buddy. The ratio is
            // value / max through DivideByZeroSafe; for example, 30 of 60 gives 0.5.
            m_buddyOnBondRatioChangedDelegateArray[i] = delegate (float fBondValue, float fBondMax) { OnBondRatioChanged(eClosureBuddyType, MathUtils.DivideByZeroSafe(fBondValue, fBondMax)); };
            ratioParameter.SetValueChangeCallback(m_buddyOnBondRatioChangedDelegateArray[i]);
        }
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        if (null != m_buddySlotData)
        {
            foreach (var slotState in m_buddySlotData.Values)
            {
                // Disposing each slot state also releases its timer, so no temporary expression
                // completes after teardown.
                slotState.Dispose();
            }
            m_buddySlotData.Clear();
            m_buddySlotData = null;
        }

        if (null != m_gameManager)
        {
            if (null != m_gameManager.ActiveBuddyChangedEvent)
            {
                m_gameManager.ActiveBuddyChangedEvent.RemoveListener(OnSelectedBuddyChanged);
            }
            if (null != m_gameManager.BuddyOpenChangedEvent)
            {
                m_gameManager.BuddyOpenChangedEvent.RemoveListener(OnBuddyUnlockStatusChanged);
            }
            { 
                for (int i = 0; i < c_nPhysicalBuddyPaneCount; ++i)
                {
                    // Clears the bond-ratio callback on each buddy's parameter, so no later change
                    // reaches this disposed pane.
                    var ratioParameter = m_gameManager.BuddyAttackRatioParameter((App.BuddyType)i);
                    if (ratioParameter != null)
                    {
                        ratioParameter.SetValueChangeCallback(null);
                    }

                }
            }
        }

        if (null != m_buddyOnBondRatioChangedDelegateArray)
        {
            for (int i = 0; i < m_buddyOnBondRatioChangedDelegateArray.Length; ++i)
            {
                m_buddyOnBondRatioChangedDelegateArray[i] = null;
            }
            m_buddyOnBondRatioChangedDelegateArray = null;
        }

        if (null != m_buddyPhysicalStatusPaneArray)
        {
            for (int i = 0; i < m_buddyPhysicalStatusPaneArray.Length; ++i)
            {
                m_buddyPhysicalStatusPaneArray[i].Dispose();
                m_buddyPhysicalStatusPaneArray[i] = null;
            }
            m_buddyPhysicalStatusPaneArray = null;
        }

        m_buddySlotInPhysicalPos = null;
        m_physicalPosForBuddySlot = null;

        m_buddyExpressionTable = null;

        if (null != m_buddyFaceIconSpriteSetArray)
        {
            for (int i = 0; i < m_buddyFaceIconSpriteSetArray.Length; ++i)
            {
                m_buddyFaceIconSpriteSetArray[i] = null;
            }
            m_buddyFaceIconSpriteSetArray = null;
        }

        if (null != m_animationSynchronizer)
        {
            m_animationSynchronizer.Dispose();
            m_animationSynchronizer = null;
        }

        m_gameManager = null;
    }
    #endregion
    //--------------------------------------------------------------
}
