/*
 * Base for panels that drive a UXButtonGroup, taken from the serialized field or obtained through
 * ObtainComponent. OnCreate creates the group with this panel as parent and OnActiveElementChanged
 * as the per-button listener, and builds a HierarchyQuicksortParent only when
 * CanQuicksortButtonHierarchy is true. When the open animation ends, the first selectable button
 * is auto-selected and navigation is turned on. While a press animation is pending, navigation and
 * input are both off, and hiding deselects everything.
 */
using System;

using UnityEngine;

//--------------------------------------------------------------------------------

/** UXSlavePanelの中でもUXButtonGroupを連結たものの抽象クラス */
public abstract class UXButtonGroupPanel : UXSlavePanel
                                         , IUXPressAnimationDelayablePanel
{
    //--------------------------------------------------------------------------------

    /** ボタングループの参照を取得する */
    protected void GetButtonGroupReferences()
    {
        // Keeps a serialized reference if one is set; otherwise it asks ObtainComponent for the
        // group.
        if (null == m_buttonGroup) m_buttonGroup = this.ObtainComponent<UXButtonGroup>();
    }

    //--------------------------------------------------------------------------------

    /** ボタングループ */
    [SerializeField]
    private UXButtonGroup m_buttonGroup = null;
    /** ボタングループ */
    public UXButtonGroup ButtonGroup { get { return m_buttonGroup; } }

    /** ボタン配列 */
    protected UXEventButton[] ButtonArray
    {
        get { return m_buttonGroup.ButtonArray; }
        set { m_buttonGroup.ButtonArray = value; }
    }

    /** ボタンの数 */
    protected int ButtonCount { get { return m_buttonGroup.ButtonCount; } }

    //--------------------------------------------------------------------------------

    /** ボタングループ側で選択状態が切り替わるタイミング */
    protected virtual void OnActiveElementChanged(UXEventButton _button, bool _bSelected)
    {
        // Reordering happens only on selection and only for panels that enable it; a button not
        // found in ButtonArray is ignored.
        if(_bSelected && CanQuicksortButtonHierarchy)
        {
            int nTargetIdx = ButtonArray.IndexOf(_button);
            if(0 <= nTargetIdx) RequestButtonsRippleQuicksort(nTargetIdx);
        }
    }

    //--------------------------------------------------------------------------------

    /** 最初に選択候補となったButton */
    private UXEventButton AutoSelectButton
    {
        get
        {
            // The local starts as null, so FirstSelectable is tried first.
            // m_defaultFirstSelectable is used only when FirstSelectable yields no UXEventButton,
            // and the result is null if neither does.
            UXEventButton autoSelectButton = null;
            if (null == autoSelectButton && null != FirstSelectable)
            {
                autoSelectButton = FirstSelectable.GetComponent<UXEventButton>();
            }
            if (null == autoSelectButton && null != m_defaultFirstSelectable)
            {
                autoSelectButton = m_defaultFirstSelectable.GetComponent<UXEventButton>();
            }
            return autoSelectButton;
        }
    }

    /** アニメが開終わったときに外部からの手動選択でなかったら自動選択をする処理 */
    private void DoAutoSelectButton(bool _bApplyChanged)
    {
        UXEventButton autoSelectButton = AutoSelectButton;
        if (null != autoSelectButton)
        {
            // IsSelected is written only when it is not already set, but the change notification
            // is sent regardless whenever _bApplyChanged is true.
            if(!autoSelectButton.IsSelected) autoSelectButton.IsSelected = true;
            if (_bApplyChanged) OnActiveElementChanged(autoSelectButton, true);
        }
    }

    //--------------------------------------------------------------------------------

    /** 確認・戻るボタンアニメーションの最中か否か */
    private bool m_bIsWaitingOnPressAnimation = false;
    /** 確認・戻るボタンアニメーションの最中か否か */
    protected bool IsWaitingOnPressAnimation { get { return m_bIsWaitingOnPressAnimation; } }
    /** IUXPressAnimationDelayablePanel用の確認・戻るボタンアニメーションの最中か否かのオーサー */
    public void SetIsWaitingOnPressAnimation(bool _bIsWaiting)
    {
        m_bIsWaitingOnPressAnimation = _bIsWaiting;
        // Waiting turns off navigation, which also blocks pointer-enter, and input together;
        // clearing the flag restores both.
        m_buttonGroup.EnableButtonNavigation = !_bIsWaiting;
        AllowInput = !_bIsWaiting;
    }
    /** 確認・戻るボタンアニメーション最中かのフラグを下げて、リターン先のボタンを押下状態にする */
    protected void ReturnFromPressAnimationAndHijack(int _nPreviousSelectedIdx)
    {
        // The flag is cleared first so that navigation and input are back before the returned-to
        // button is selected.
        SetIsWaitingOnPressAnimation(false);
        ReturnFromHijack(_nPreviousSelectedIdx);
    }

    //--------------------------------------------------------------------------------

    protected override void OnCreate()
    {
        base.OnCreate();
        GetButtonGroupReferences();
        // The group must be obtained before Create. The quicksort parent is built afterwards, from
        // the ButtonArray of the created group.
        m_buttonGroup.Create(this, OnActiveElementChanged);
        if (CanQuicksortButtonHierarchy)
            m_buttonQuicksortParent = HierarchyQuicksortParent.FactoryCreate(this, ButtonArray);
    }

    protected override void OnEndAnim()
    {
        base.OnEndAnim();
        // Auto-selection runs before navigation is enabled. It passes true so that the selected
        // button can trigger the quicksort.
        DoAutoSelectButton(true);
        m_buttonGroup.EnableButtonNavigation = true;
    }

    protected override void DoBeforeHide()
    {
        base.DoBeforeHide();
        UXUtils.TryForceDeselectAll();
    }

    /// <summary>
    /// Initial selection selects index 0 through ReturnFromHijack, which by default does so without
    /// the selection sound.
    /// </summary>
    protected sealed override void DoOnSetInitialSelectionExclusive() { ReturnFromHijack(0); }

    //--------------------------------------------------------------------------------

    protected virtual bool CanQuicksortButtonHierarchy { get { return false; } }
    private HierarchyQuicksortParent m_buttonQuicksortParent = null;
    public void RequestButtonsRippleQuicksort(int _nTargetIdx)
    {
        // m_buttonQuicksortParent exists only when CanQuicksortButtonHierarchy was true in
        // OnCreate, so the same check guards its use.
        if (!CanQuicksortButtonHierarchy) return;
        m_buttonQuicksortParent.SetRipplePriority(_nTargetIdx);
        m_buttonQuicksortParent.RefreshSort();
    }
    
    /** ハイジャックから戻す処理（オーバーライドしない限り子クラスではハイジャックできない）*/
    protected virtual void ReturnFromHijack(int _nIndex)
    {
        // Passes false to suppress the selection sound.
        m_buttonGroup.SetSelected(_nIndex, false);
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        // Disposing the group also disposes its buttons.
        if (null != m_buttonGroup)
        {
            m_buttonGroup.Dispose();
            m_buttonGroup = null;
        }
        
        if (null != m_buttonQuicksortParent)
        {
            m_buttonQuicksortParent.Dispose();
            m_buttonQuicksortParent = null;
        }
    }
}
