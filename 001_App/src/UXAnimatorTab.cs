/*
 * A tab that drives an Animator with triggers chosen from its enabled state, selection and pointer
 * state. The owning UXTabField calls Init to give the tab its index, which also runs Create. The
 * owner then sets Selected, and it receives this tab's index through SelectedTab when the tab is
 * clicked. The pointer handlers update two flags, and ResolveAnimationFromState then picks one
 * trigger by priority: disabled, pressed, selected, normal. Pointer input is dropped while the
 * owner is missing or disabled. Setting Active either hides the GameObject or plays the Disabled
 * trigger, and then asks the owner to recalculate.
 */
using Rensaren.GameFrame.Cartridge;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// タブコンポーネント.
/// </summary>
public class UXAnimatorTab : UXFormattedComponent, IUXTab, IDisposable, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// アニメーション制御用パラメータ。
    /// </summary>
    private static class AnimParam
    {
        /// <summary>
        /// Highlighted and Pressed use the same trigger name as each other, so a pressed tab and a
        /// selected tab fire the same Animator trigger.
        /// </summary>
        public static string Normal = "Unselected";
        public static string Highlighted = "Selected";
        public static string Pressed = "Selected";
        public static string Disabled = "Disabled";
    }

    /// <summary>
    /// プロパティから設定されるタブ配置コンポーネント。 
    /// </summary>
    protected UXTabField m_ownerTabField;

    /// <summary>
    /// プロパティから設定される自身のタブ番号。Inspector上閲覧用。
    /// </summary>
    [SerializeField, InspectorReadOnly] protected int m_tabIndex = 0;

    /// <summary>
    /// 有効判定。
    /// </summary>
    bool m_bIsActive = true;

    /// <summary>
    /// 選択状態。
    /// </summary>
    bool m_bSelected;

    /// <summary>
    /// メインラベル。
    /// </summary>
    [SerializeField] TextMeshProUGUI m_mainLabel;

    /// <summary>
    /// アニメーター。
    /// </summary>
    [SerializeField] Animator m_animator;

    /// <summary>
    /// 有効状態の設定時にオブジェクト自体を非表示にするか。
    /// falseの場合は無効状態のアニメーションで表現する。
    /// </summary>
    [SerializeField] bool m_activeStateHidesTab;

    /// <summary>
    /// マウスカーソルが押し下げられているか。
    /// </summary>
    bool m_pointerDown = false;

    /// <summary>
    /// マウスカーソルが上にあるか。
    /// </summary>
    bool m_pointerOver = false;

    /// <summary>
    /// プロパティから設定されるタブ番号。
    /// </summary>
    public int TabIndex { get { return m_tabIndex; } }

    /// <summary>
    /// 選択状態。
    /// </summary>
    public bool Selected 
    {
        get { return m_bSelected; }
        set
        {
            // The field is stored before resolving, so ResolveAnimationFromState reads the new
            // value. Setting the same value again still fires the trigger again.
            m_bSelected = value;
            UpdateOnSelection();
        }
    }

    /// <summary>
    /// 有効フラグ。
    /// さらに、オブジェクト自体に対するActive状態を操作する。
    /// </summary>
    public bool Active
    {
        get { return m_bIsActive; }
        set
        {
            // SetActive(true) runs OnEnable before m_bIsActive is updated. That order has no
            // effect, because with hiding on, ResolveAnimationFromState never checks Active.
            if(m_activeStateHidesTab)
            {
                gameObject.SetActive(value);
            }
            m_bIsActive = value;

            // 可視性状態を操作しない場合は有効状態に応じたアニメーションを状態に反映。
            // 実オブジェクトの可視性状態を操作する場合は
            // OnEnableでResolveAnimationFromState()が実行されるため、それを利用する。
            if (false == m_activeStateHidesTab)
            {
                ResolveAnimationFromState();
            }

            // The owner is told after every set, even when the value is unchanged. The owner is
            // null until Init has run.
            if (null != m_ownerTabField)
            {
                m_ownerTabField.RecalcAllTabsInactive();
            }
        }
    }

    /// <summary>
    /// ゲームオブジェクト用。
    /// </summary>
    public GameObject GObject { get { return gameObject; } }

    /// <summary>
    /// ラベル参照用。
    /// </summary>
    public TextMeshProUGUI MainLabel { get { return m_mainLabel; } }

    /// <summary>
    /// ラベルが設定されているか用。
    /// </summary>
    public bool HasMainLabel { get { return null != m_mainLabel; } }

    #region IUXTab
    /// <summary>
    /// IUXTab過程、初期化。
    /// </summary>
    public virtual void Init(UXTabField _ownerTabField, int _tabIndex)
    {
        m_ownerTabField = _ownerTabField;
        m_tabIndex = _tabIndex;
        // Create runs here because RunCreateOnAwake returns false, so Awake does not create the
        // tab. Owner and index are therefore already set when OnCreate runs.
        Create();
    }
    #endregion // Implement from IUXTab

    #region Animation

    /// <summary>
    /// 選択状態でない通常状態へ。
    /// </summary>
    private void MakeNormal()
    {
        SetAnimParamValue(AnimParam.Normal);
    }

    /// <summary>
    /// 選択状態でハイライトされた状態へ。
    /// </summary>
    private void MakeHighlighted()
    {
        SetAnimParamValue(AnimParam.Highlighted);
    }

    /// <summary>
    /// 押下状態へ。
    /// </summary>
    private void MakePressed()
    {
        SetAnimParamValue(AnimParam.Pressed);
    }

    /// <summary>
    /// 選択不可状態へ。
    /// </summary>
    private void MakeDisabled()
    {
        SetAnimParamValue(AnimParam.Disabled);
    }

    /// <summary>
    /// Animator用のセッティング方法。
    /// </summary>
    /// <param name="_sAnimParam"></param>
    private void SetAnimParamValue(string _sAnimParam)
    {
        // A skipped trigger is not queued. OnEnable resolves the state again when this component
        // is re-enabled.
        if (false == m_animator.gameObject.activeInHierarchy)
        {
            // 負荷軽減のため、表示されないものへのアニメーション処理は行わない
            return;
        }

        // 全トリガーをリセットしてから設定する。
        m_animator.ResetTrigger(AnimParam.Normal);
        // Every trigger is reset before the new one is set, so a trigger still pending from an
        // earlier call cannot fire after the new one.
        m_animator.ResetTrigger(AnimParam.Highlighted);
        m_animator.ResetTrigger(AnimParam.Pressed);
        m_animator.ResetTrigger(AnimParam.Disabled);

        m_animator.SetTrigger(_sAnimParam);
    }

    /// <summary>
    /// 状況からアニメーションを解析する。
    /// </summary>
    private void ResolveAnimationFromState()
    {
        // Example: a disabled, selected tab under a pressed cursor shows Disabled. A selected tab
        // held down under the cursor shows Pressed, and on release it shows Highlighted. Disabled
        // only applies when m_activeStateHidesTab is false.
        if (false == m_activeStateHidesTab && false == Active)
        {
            MakeDisabled();
            return;
        }

        // Pressed needs both flags. Dragging off while the button is held falls back to selected
        // or normal, and moving back over the tab shows Pressed again.
        if (m_pointerDown && m_pointerOver)
        {
            MakePressed();
            return;
        }

        if (m_bSelected)
        {
            MakeHighlighted();
            return;
        }

        MakeNormal();
    }
    #endregion // Animation



    #region IPointerXHandler
    /// <summary>
    /// マウス押下。
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Only the left button changes m_pointerDown. Other buttons leave the pressed look
        // unchanged.
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        
        // オーナー無効はinteractable=0に同じ
        if (null == m_ownerTabField || false == m_ownerTabField.enabled)
        {
            // The event is dropped, so both pointer flags keep their previous values.
            return;
        }

        m_pointerDown = true;

        ResolveAnimationFromState();
    }

    /// <summary>
    /// マウス押下から指を離す。
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // オーナー無効はinteractable=0に同じ
        if (null == m_ownerTabField || false == m_ownerTabField.enabled)
        {
            return;
        }

        m_pointerDown = false;

        ResolveAnimationFromState();
    }

    /// <summary>
    /// マウスカーソルが乗った時。
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // A tab that moves under a still cursor does not become hovered. Exit has no such check,
        // so the hover flag is still cleared normally.
        if (GFCInput.IsMouseCursorStill)
        {
            //マウスが移動していないときは処理しない
            return;
        }

        // オーナー無効はinteractable=0に同じ
        if (null == m_ownerTabField || false == m_ownerTabField.enabled)
        {
            return;
        }

        m_pointerOver = true;

        ResolveAnimationFromState();
    }

    /// <summary>
    /// マウスカーソルが外れた時。
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        // オーナー無効はinteractable=0に同じ
        if (null == m_ownerTabField || false == m_ownerTabField.enabled)
        {
            return;
        }

        m_pointerOver = false;

        ResolveAnimationFromState();
    }
    #endregion // Implement IPointerXHandler

    #region Implement IPointerClickHandler
    /// <summary>
    /// マウスボタンクリック時。
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // オーナー無効はinteractable=0に同じ
        if (null == m_ownerTabField || false == m_ownerTabField.enabled)
        {
            return;
        }

        // The tab changes none of its own state here. Its Selected value only changes if the owner
        // sets it after SelectedTab is assigned.
        RequestSelectSelf();
    }
    #endregion // Implement IPointerClickHandler
    #region Methods
    /// <summary>
    /// 自分自身の選択要求を送る。
    /// </summary>
    protected void RequestSelectSelf()
    {
        // オーナー無効はinteractable=0に同じ
        if (null == m_ownerTabField || false == m_ownerTabField.enabled)
        {
            return;
        }

        m_ownerTabField.SelectedTab = m_tabIndex;
    }

    /// <summary>
    /// 選択状況に応じた更新処理。
    /// </summary>
    protected void UpdateOnSelection()
    {
        ResolveAnimationFromState();
    }
    #endregion // Methods
    #region UXComponentBase methods
    /// <summary>
    /// Awake時に生成処理を実行するか。
    /// </summary>
    protected sealed override bool RunCreateOnAwake { get { return false; } }
    /// <summary>
    /// 生成時処理。
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();
    }
    /// <summary>
    /// 破棄実行時処理。
    /// </summary>
    protected override void DoDispose()
    {
        // The reference is cleared before base disposal runs.
        m_animator = null;
        base.DoDispose();
    }
    #endregion // UXComponentBase methods

    private void OnEnable()
    {
        // Triggers set while the object was inactive were skipped, so the current state is applied
        // again on enable.
        ResolveAnimationFromState();
    }
}
