/*
 * A Unity Selectable button that turns pointer, selection and submit input into UnityEvents, gated
 * by interaction, submission and selectability flags. Selection changes go through the IsSelected
 * setter into ReflectChangedSelected, which calls the MakeHighlight or MakeNormal display hook and
 * raises the active-changed and selected-changed events. Confirmation comes from pointer-down,
 * OnSubmit or Submit(). It plays the OK sound and fires the early event, then fires the confirmed
 * event either at once or after a press animation run by a UXSelectableExternalTransitionBase on
 * the same GameObject. Create keeps initialisation to one run, and DoDispose, reached from
 * OnDestroy or Dispose, strips listeners and nulls the events.
 */
using System;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// イベント型ボタンガジェット。
/// </summary>
public class UXEventButton : Selectable, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, IUXMuteHandler, IDisposable {
    #region 型
    #region IsActiveChangedEvent
    /// <summary>
    /// イベント（上位階層参照用）。
    /// フォーカスが当たった時に発火するイベント。
    /// </summary>
    [Serializable] public class IsActiveChangedEventUXEventButton : UnityEngine.Events.UnityEvent<UXEventButton, bool> { }

    #endregion IsActiveChangedEvent

    #region IsSelectionConfirmedEvent
    /// <summary>
    /// イベント（上位階層参照用）。
    /// 選択確定時に発火するイベント。
    /// </summary>
    [Serializable] public class IsSelectionConfirmedEventUXEventButton : UnityEngine.Events.UnityEvent<UXEventButton> { }

    #endregion IsSelectionConfirmedEvent
    #endregion 型

    #region private
    /// <summary>
    /// Optional panel that DoOnConfirmed marks as waiting while a press animation plays; DoDispose
    /// sets it to null.
    /// </summary>
    private IUXPressAnimationDelayablePanel m_parentPanel = null;

    /// <summary>
    /// Kept equal to Selectable.interactable by the IsSelectable setter; while false, the pointer,
    /// select, deselect and submit handlers return early.
    /// </summary>
    protected bool m_bIsSelectable = true;
    private bool m_isSelected = false;

    /// <summary>
    /// Set true on pointer enter after the still-cursor and blocking checks but before the
    /// interaction checks, and set false on every pointer exit; subclasses read it through
    /// IsPointerActive.
    /// </summary>
    private bool m_bIsPointerActive = false;

    /// <summary>
    /// While true, PlaySelectedSE and PlayConfirmedSE return without playing anything.
    /// </summary>
    private bool m_bIsMute = false;

    /// <summary>
    /// UXDataTableTextアタッチ済みならTrue。
    /// </summary>
    private bool HasDataTableText {
        get {
            return null != m_dataTableText;
        }
    }
    /// <summary>
    /// アクティブ状態切替のタイミングで発火するイベント。
    /// </summary>
    private IsActiveChangedEventUXEventButton m_onIsActiveChangedEvent = new IsActiveChangedEventUXEventButton();

    /// <summary>
    /// 選択状態切替のタイミングで発火するイベント。
    /// </summary>
    private CommonEvents.BoolChangedEvent m_onIsSelectedChangedEvent = new CommonEvents.BoolChangedEvent();

    /// <summary>
    /// m_bEnableInteraction gates every input handler and the active-changed event;
    /// m_bEnableSubmission gates only pointer-down and OnSubmit confirmation, and Submit() ignores
    /// both.
    /// </summary>
    private bool m_bEnableInteraction = true;
    private bool m_bEnableSubmission = true;

    /// <summary>
    /// 選択確定時のタイミングで発火するイベント。
    /// </summary>
    private IsSelectionConfirmedEventUXEventButton m_onIsSelectionConfirmedEvent = new IsSelectionConfirmedEventUXEventButton();
    /// <summary>
    /// 選択確定時のタイミングで発火するイベント。
    /// </summary>
    private IsSelectionConfirmedEventUXEventButton m_onIsSelectionConfirmedEarlyEvent = new IsSelectionConfirmedEventUXEventButton();

    /// <summary>
    /// Sound played by PlaySelectedSE after each OnSelect that passes its gates.
    /// </summary>
    [SerializeField] private UXSEPlayer.eSE    m_selectedSE         = UXSEPlayer.eSE.ChangeCursor;    // ボタン選択時のSE

    private bool HasParentPanel { get { return null != m_parentPanel; } }

    /// <summary>
    /// Exactly one of MakeHighlight or MakeNormal runs, matching m_isSelected. Setting
    /// EnableInteraction to false stops the active-changed event, but selected-changed listeners
    /// are still notified.
    /// </summary>
    protected virtual void ReflectChangedSelected() {
        if (m_isSelected) {
            MakeHighlight();
        }
        if (!m_isSelected) {
            MakeNormal();
        }
        // 操作可能設定状態ならOnIsActiveChangedEvent発火
        if (m_bEnableInteraction) {
            m_onIsActiveChangedEvent.Invoke(this, m_isSelected);
        }

        // 操作可能設定状態に依存せず発火
        m_onIsSelectedChangedEvent.Invoke(m_isSelected);
    }

    protected bool IsPointerActive { get { return m_bIsPointerActive; } }

    /// <summary>
    /// For a selected button this runs MakeHighlight and then MakeNormal, so the normal look is
    /// applied last.
    /// </summary>
    protected virtual void ReflectValue() {
        ReflectChangedSelected();

        MakeNormal();
    }

    /// <summary>
    /// Selectedの値に合わせて表示更新（強調）
    /// </summary>
    protected virtual void MakeHighlight() {
    }

    /// <summary>
    /// 表示更新（通常）
    /// </summary>
    protected virtual void MakeNormal() {
    }

    protected virtual void MakeDown() {
    }
    protected virtual void MakeUp() {
    }
    #endregion private

    #region public
    /// <summary>
    /// GameObjectのアクティブ状態
    /// </summary>
    public bool  IsGOActive {
        get {
            return gameObject.activeSelf;
        }
        set {
            // SetActive changes only this object's own flag; activeSelf reports that flag and
            // ignores whether parent objects are active.
            gameObject.SetActive(value);
        }
    }
    public IUXPressAnimationDelayablePanel ParentPanel {
        get {
            return m_parentPanel;
        }
        set {
            m_parentPanel = value;
        }
    }
    public virtual bool IsSelectable {
        get {
            return m_bIsSelectable;
        }
        set {
            // interactable and the local flag change together, so Unity's transition state and
            // this class's gates stay in agreement.
            interactable = value;
            m_bIsSelectable = value;
        }
    }

    /// <summary>
    /// The base handler runs before the gates, so Unity's pressed state still updates. Confirmation
    /// then fires on press, not on release, and only when interaction, submission and selectability
    /// are all enabled.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData) {
        base.OnPointerDown(eventData);
        if (false == m_bEnableInteraction) {
            return;
        }
        if(!m_bEnableSubmission) {
            return;
        }
        if(!m_bIsSelectable) {
            return;
        }

        OnConfirmed();
    }
    public bool EnableInteraction {
        get {
            return m_bEnableInteraction;
        }
        set {
            // Also sets CanTransition on the transition component when one exists, and re-raises
            // the selection events with the current value.
            m_bEnableInteraction = value;
            SetExternalCanTransition(value);
            ReflectChangedSelected();
        }
    }

    public void SetExternalCanTransition(bool _bCanTransition) {
        var externalTransitionManager = ExternalTransitionManager;
        if(null != externalTransitionManager) {
            externalTransitionManager.CanTransition = _bCanTransition;
        }
    }

    public bool EnableSubmission {
        get {
            return m_bEnableSubmission;
        }
        set {
            m_bEnableSubmission = value;
        }
    }

    /// <summary>
    /// 上位階層参照用オブジェクトの参照を返します。
    /// </summary>
    public IsActiveChangedEventUXEventButton OnIsActiveChanged {
        get { return m_onIsActiveChangedEvent; }
    }
    /// <summary>
    /// 上位階層参照用オブジェクトの参照を返します。
    /// </summary>
    public CommonEvents.BoolChangedEvent OnIsSelectedChangedEvent {
        get { return m_onIsSelectedChangedEvent; }
    }

    /// <summary>
    /// 上位階層参照用オブジェクトの参照を返します。
    /// </summary>
    public IsSelectionConfirmedEventUXEventButton OnIsSelectionConfirmedEvent {
        get { return m_onIsSelectionConfirmedEvent; }
    }

    public IsSelectionConfirmedEventUXEventButton OnIsSelectionConfirmedEarlyEvent {
        get { return m_onIsSelectionConfirmedEarlyEvent; }
    }

    public bool IsSelected {
        get {
            return m_isSelected;
        }
        set {
            // The setter re-reflects and fires the events even when the new value equals the old
            // one.
            m_isSelected = value;
            ReflectChangedSelected();
        }
    }

    public virtual bool IsSelectedForAnySelected {
        get { return IsSelected; }
    }

    /// <summary>
    /// ReflectChangedSelectedを発火させないIsSelectedの振る舞い
    /// </summary>
    public bool IsSelectedSilent {
        get {
            return m_isSelected;
        }
        set {
            m_isSelected = value;
        }
    }

    public bool IsMute {
        get {
            return m_bIsMute;
        }
        set {
            m_bIsMute = value;
        }
    }

    public virtual void PlaySelectedSE() {
        if(IsMute) {
            return;
        }
        UXSEPlayer.Play(m_selectedSE);
    }

    public void PlayConfirmedSE() {
        if(IsMute) {
            return;
        }
        UXSEPlayer.Play(UXSEPlayer.eSE.OK);
    }

    /// <summary>
    /// インタラクティブ操作によるOnPointerEnterによって、強制状況を潰されたくないケースに使用するフィールド。
    /// 用途を限定化する旨を予測できる名前にしている。
    /// TRUEのケースはまさに表示状態を潰されたくない状況を示している。
    /// </summary>
    public bool IsBlockingPointerEnter { get; set; }
    /// <summary>
    /// Returns at once while GFCInput.IsMouseCursorStill is true or IsBlockingPointerEnter is set.
    /// Otherwise it passes this button to UXUtils.TryForceSelectSelectable after the base hover
    /// handling.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData) {        
        if(GFCInput.IsMouseCursorStill) {
            return;
        }
        if(IsBlockingPointerEnter) {
            return;
        }
        m_bIsPointerActive = true;

        if (false == m_bEnableInteraction) {
            return;
        }
        if(!m_bIsSelectable) {
            return;
        }
        base.OnPointerEnter(eventData);

        UXUtils.TryForceSelectSelectable(this);
    }

    public override void OnPointerExit(PointerEventData eventData) {
        m_bIsPointerActive = false;
        if (false == m_bEnableInteraction) {
            return;
        }
        if(!m_bIsSelectable) {
            return;
        }
        base.OnPointerExit(eventData);

        // Only an unselected button reverts to its normal look on exit; a selected one keeps its
        // highlight.
        if (!m_isSelected) {
            MakeNormal();
        }
    }

    /// <summary>
    /// Runs the base handler, then IsSelected = true, which updates the display and fires the
    /// events, then plays the sound, then calls the subclass hook DoOnSelect.
    /// </summary>
    public override void OnSelect(BaseEventData eventData) {
        if(false == m_bEnableInteraction) {
            return;
        }
        if(!m_bIsSelectable) {
            return;
        }
        base.OnSelect(eventData);
        IsSelected = true;

        PlaySelectedSE();
        
        DoOnSelect(eventData);
    }

    protected virtual void DoOnSelect(BaseEventData eventData) {
    }

    /// <summary>
    /// Unlike OnSelect, deselection plays no sound and calls no subclass hook.
    /// </summary>
    public override void OnDeselect(BaseEventData eventData) {
        if (false == m_bEnableInteraction) {
            return;
        }
        if(!m_bIsSelectable) {
            return;
        }
        base.OnDeselect(eventData);
        IsSelected = false;
    }

    public virtual void OnSubmit(BaseEventData eventData) {
        if (false == m_bEnableInteraction) {
            return;
        }
        if (!m_bEnableSubmission) {
            return;
        }
        if(!m_bIsSelectable) {
            return;
        }
        OnConfirmed();
    }
    /// <summary>
    /// Skips the interaction, submission and selectability gates and confirms directly.
    /// </summary>
    public void Submit() {
        OnConfirmed();
    }

    /// <summary>
    /// The sound and the early event always fire synchronously, while the main confirmed event may
    /// be deferred until a press animation finishes.
    /// </summary>
    private void OnConfirmed() {
        PlayConfirmedSE();

        DoOnConfirmedEarly();
        DoOnConfirmed(() => {
            OnConfirmedExecuteEvent();
        });
    }

    protected virtual void DoOnConfirmedEarly() {
        m_onIsSelectionConfirmedEarlyEvent.Invoke(this);
    }

    protected virtual void OnConfirmedExecuteEvent() {
        m_onIsSelectionConfirmedEvent.Invoke(this);
    }

    /// <summary>
    /// Fetched with GetComponent on each access; ExternalTransitionManager below returns the same
    /// component type.
    /// </summary>
    private UXSelectableExternalTransitionBase ConfirmedExecuteCallbackReceiver {
        get {
            return gameObject.GetComponent<UXSelectableExternalTransitionBase>();
        }
    }

    /// <summary>
    /// プレスアニメ演出を期待するならTRUE
    /// </summary>
    protected virtual bool ExpectsPressAnimation {
        get {
            return true;
        }
    }

    /// <summary>
    /// With no receiver component, the action runs immediately. With a receiver and
    /// ExpectsPressAnimation true, the action is passed to RequestPressAnimation and the parent
    /// panel, if set, is flagged as waiting. Nothing in this class clears that flag afterwards.
    /// </summary>
    private void DoOnConfirmed(Action _executeAction) {
        var confirmedExecuteAnimationPlayer = ConfirmedExecuteCallbackReceiver;
        if(null == confirmedExecuteAnimationPlayer) {
            _executeAction();
            return;
        }
        // When a receiver exists but ExpectsPressAnimation is false, the action runs at once
        // without the press animation.
        if(ExpectsPressAnimation) {
            confirmedExecuteAnimationPlayer.RequestPressAnimation(_executeAction);
            if(HasParentPanel) {
                ParentPanel.SetIsWaitingOnPressAnimation(true);
            }
        } else {
            _executeAction();
        }
    }

    private UXSelectableExternalTransitionBase ExternalTransitionManager {
        get {
            return gameObject.GetComponent<UXSelectableExternalTransitionBase>();
        }
    }
    #region Create
    /// <summary>
    /// When assigned, it is created in OnCreate during play mode and disposed and set to null in
    /// DoDispose.
    /// </summary>
    [SerializeField] private UXDataTableText m_dataTableText;

    private bool m_bIsCreated = false;
    public bool IsCreated {
        get {
            return m_bIsCreated;
        }
    }

    /// <summary>
    /// Repeat calls return early, because the flag is set only after OnCreate finishes.
    /// </summary>
    public void Create() {
        if (m_bIsCreated) {
            return;
        }
        OnCreate();

        m_bIsCreated = true;
    }
    #endregion Create

    #region DoOverride
    protected virtual void OnCreate() {
        // Selectable.Awake is called here and not from the Awake override, so through the Create
        // guard it runs at most once.
        base.Awake();
        // In edit mode Application.isPlaying is false, so the data table text is not created.
        if(Application.isPlaying && HasDataTableText) {
            m_dataTableText.Create();
        }
    }
    #endregion DoOverride

    protected override void Awake() {
        Create();
    }

    protected override void OnDestroy() {
        // The base teardown runs first, then this class's cleanup.
        base.OnDestroy();
        DoDispose();
    }

    #region Dispose
    public void Dispose() {
        DoDispose();
    }

    /// <summary>
    /// Can run more than once, for example Dispose followed by OnDestroy; the null checks make
    /// later calls skip members already cleared. After this, the event accessor properties return
    /// null.
    /// </summary>
    protected virtual void DoDispose() {
        m_parentPanel = null;

        if(null != m_onIsActiveChangedEvent) {
            m_onIsActiveChangedEvent.RemoveAllListeners();
            m_onIsActiveChangedEvent = null;
        }

        if(null != m_onIsSelectedChangedEvent) {
            m_onIsSelectedChangedEvent.RemoveAllListeners();
            m_onIsSelectedChangedEvent = null;
        }

        if(null != m_onIsSelectionConfirmedEarlyEvent) {
            m_onIsSelectionConfirmedEarlyEvent.RemoveAllListeners();
            m_onIsSelectionConfirmedEarlyEvent = null;
        }

        if(null != m_onIsSelectionConfirmedEvent) {
            m_onIsSelectionConfirmedEvent.RemoveAllListeners();
            m_onIsSelectionConfirmedEvent = null;
        }

        if(null != m_dataTableText) {
            m_dataTableText.Dispose();
            m_dataTableText = null;
        }
    }

    #endregion Dispose
    #endregion public
}
