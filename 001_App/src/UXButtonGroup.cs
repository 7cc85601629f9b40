/*
 * Groups the UXEventButton instances of a panel and applies state changes to all of them at once:
 * enabled flags, interaction, submission, selection, navigation mode and external transition
 * control. A parent panel calls Create with itself and an optional listener, and OnCreate then
 * creates each button, hands it that panel and subscribes the listener to its active-state event.
 * Selection can be set with sound and animation through UXUtils, or silently through
 * IsSelectedSilent. DoDispose disposes every non-null button and drops the array.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//--------------------------------------------------------------------------------

/** UXMainPanel下に配置することで、ボタンの検索機能や、ボタン選択時のみ発火するアクションへの追従機能を得る始点となるオブジェクト */
[DisallowMultipleComponent]
public class UXButtonGroup : UXFormattedComponent
{
    //--------------------------------------------------------------------------------

    /** ボタンの数 */
    private int m_nButtonCount = 0;

    /** ボタンの数 */
    public int ButtonCount
    {
        // Set once in OnCreate from the array length, so it keeps that value if ButtonArray is
        // replaced afterwards.
        get { return m_nButtonCount; }
    }

    /** ボタン配列 */
    [SerializeField]
    private UXEventButton[] m_buttonArray = null;

    /** ボタン配列 */
    public UXEventButton[] ButtonArray
    {
        get { return m_buttonArray; }
        set { m_buttonArray = value; }
    }

    /** ボタン配列アクセサ */
    public UXEventButton GetButton(int _nIdx) { return (-1 == _nIdx) ? null : m_buttonArray[_nIdx]; }

    //--------------------------------------------------------------------------------

    public UXEventButton CalcSelectedButton()
    {
        // CalcSelectedIndex goes through GetButton so that an index of -1 yields null instead of
        // indexing the array.
        return GetButton(CalcSelectedIndex());
    }
    
    /** 連結リスト再生成 */
    public void ReinitNavigation(int _nArrayLength, AppConsts.General.eAxis _eAxis, bool _bEnableButtonWrap)
    {
        // Array covariance lets the button array be passed as Selectable[] without copying. The
        // length argument lets callers link fewer buttons than the array holds, as
        // UXFixedButtonGroupPanel does with its usable count.
        Selectable[] selectableArray = m_buttonArray;
        UXUtils.ReinitNavigation(selectableArray, _eAxis, _bEnableButtonWrap, _nArrayLength);
    }
    
    /** 連結リスト再生成 */
    public void ReinitNavigation(AppConsts.General.eAxis _eAxis, bool _bEnableButtonWrap)
    {
        // Links every button in the array.
        ReinitNavigation(m_buttonArray.Length, _eAxis, _bEnableButtonWrap);
    }
    
    /** すべてのボタンのdisabled制御 */
    public void SetChildrenEnabled(bool _bEnable)
    {
        for(int i = 0; i < m_buttonArray.Length; i++)
        {
            UXEventButton button = m_buttonArray[i];
            button.enabled = _bEnable;
        }
    }
    
    /** すべてのボタンのポインター排斥処理制御 */
    public void SetChildenEnableInteraction(bool _bEnableInteraction)
    {
        for(int i = 0; i < m_buttonArray.Length; i++)
        {
            UXEventButton button = m_buttonArray[i];
            button.EnableInteraction = _bEnableInteraction;
        }
    }

    /** UXButtonとUXClickButtonの入力制御（SelectedState.Submitの有効・無効を切り替える） */
    public void SetChildenEnableSubmission(bool _bEnableSubmission)
    {
        for(int i = 0; i < m_buttonArray.Length; i++)
        {
            UXEventButton button = m_buttonArray[i];
            button.EnableSubmission = _bEnableSubmission;
        }
    }

    /** 選択オフ */
    public void SetChildrenSelectedOff()
    {
        for(int i = 0; i < m_buttonArray.Length; i++)
        {
            UXEventButton button = m_buttonArray[i];
            button.IsSelected = false;
        }
    }
    
    /** 選択オフ */
    public void SetChildrenSelectedOffSilent()
    {
        for(int i = 0; i < m_buttonArray.Length; i++)
        {
            UXEventButton button = m_buttonArray[i];
            button.IsSelectedSilent = false;
        }
    }

    /// <summary>
    /// Aボタンを押したのと同じように（選択アニメと決定効果音付き）選択状態にする
    /// </summary>
    public void SetSelected(int _nIndex, bool _bPlaySelectionSE = true)
    {
        // Only negative indexes are filtered out, so callers must keep the index below the array
        // length.
        if (0 > _nIndex) return;

        UXEventButton button = m_buttonArray[_nIndex];

        // The previous mute state is saved and restored around the forced selection. Turning the
        // sound off therefore affects only this call, and a button that was already muted stays
        // muted.
        bool bMutePrev = button.IsMute;
        if (!_bPlaySelectionSE) button.IsMute = true;
        UXUtils.TryForceSelectSelectable(button);
        if (!_bPlaySelectionSE) button.IsMute = bMutePrev;
    }

    /// <summary>
    /// Aボタンを押したのと同じように（選択アニメと決定効果音付き）選択状態にする
    /// </summary>
    public void SetSelected(UXEventButton _button)
    {
        if (null == _button) return;

        // A button that is not in this group gives a negative index and nothing is selected. A
        // button that is found always plays the selection sound.
        int nIndex = m_buttonArray.IndexOf(_button);
        if (0 > nIndex) return;

        SetSelected(nIndex, true);
    }

    /// <summary>
    /// アニメも効果音もなしに一瞬でデフォルト状態“以外”にする
    /// SetActiveでのオン・オフなどの内部状態管理用
    /// </summary>
    public void SetSelectedSilent(int _nIndex)
    {
        for(int i = 0; i < m_buttonArray.Length; i++)
        {
            UXEventButton button = m_buttonArray[i];
            // Exactly the button at _nIndex becomes selected and all others are cleared. For
            // example, index 2 in a group of four sets buttons 0, 1 and 3 to false and button 2 to
            // true, while -1 clears every button.
            button.IsSelectedSilent = i == _nIndex;
        }
    }

    /** 選択されているボタン（最前面一件）のインデックスを探す */
    public int CalcSelectedIndex()
    {
        return m_buttonArray.FirstSelectedIndex();
    }

    /** ボタンのインデックスを逆引きする */
    public int GetButtonIndex(UXEventButton _button)
    {
        return m_buttonArray.CalcValueFirstIndexClass(_button);
    }

    /** ボタンをナビゲーション処理有効化・無効化する */
    public bool EnableButtonNavigation
    {
        set
        {
            // Enabling uses explicit navigation links, as built by ReinitNavigation. Disabling
            // sets Mode.None and also blocks pointer-enter on each button.
            Navigation.Mode modeE = value ? Navigation.Mode.Explicit : Navigation.Mode.None;
            bool blockingPointerEnter = !value;
            Navigation n;
            for(int i = 0; i < m_buttonArray.Length; i++)
            {
                UXEventButton button = m_buttonArray[i];
                // Selectable.navigation is a Navigation struct, so it is copied, changed and
                // assigned back; changing the copy alone would not affect the button.
                n = button.navigation;
                n.mode = modeE;
                button.navigation = n;
                button.IsBlockingPointerEnter = blockingPointerEnter;
            }
        }
    }
    
    /** ボタンをインタラクション有効化・無効化する */
    public bool EnableButtonInteraction
    {
        set
        {
            for(int i = 0; i < m_buttonArray.Length; i++)
            {
                UXEventButton button = m_buttonArray[i];
                button.EnableInteraction = value;
            }
        }
    }

    /** UXButtonGroup配下のすべてのボタンの外部からの制御有効フラグを更新する */
    public void SetExternalCanTransition(bool _bCanTransition)
    {
        for (int i = 0; i < m_buttonArray.Length; ++i)
        {
            m_buttonArray[i].SetExternalCanTransition(_bCanTransition);
        }
    }

    //--------------------------------------------------------------------------------

    /** Awake()直呼び出し自動生成設定 */
    protected override bool RunCreateOnAwake { get { return false; } }

    /** 親パネルの紐づけ用 */
    private IUXPressAnimationDelayablePanel m_parentPanel = null;
    /** ボタングループの入力制御用 */
    private UnityAction<UXEventButton, bool> m_onButtonActiveChangedAction = null;
    /// <summary>
    /// OnCreate reads both fields when wiring the buttons, so they are stored before Create runs.
    /// </summary>
    public void Create(IUXPressAnimationDelayablePanel _parentPanel, UnityAction<UXEventButton, bool> _onButtonActiveChangedAction = null)
    {
        m_parentPanel = _parentPanel;
        m_onButtonActiveChangedAction = _onButtonActiveChangedAction;
        Create();
    }
    protected override void OnCreate()
    {
        base.OnCreate();
        // The count is captured here, and each button is created before it receives the parent
        // panel and the listener.
        m_nButtonCount = m_buttonArray.Length;
        for(int i = 0; i < m_nButtonCount; i++)
        {
            m_buttonArray[i].Create();
            m_buttonArray[i].ParentPanel = m_parentPanel;
            if(m_onButtonActiveChangedAction != null)
            {
                // The same listener is added to every button, so it receives the button that
                // changed along with the bool the event passes.
                m_buttonArray[i].OnIsActiveChanged.AddListener(m_onButtonActiveChangedAction);
            }
        }
    }

    protected override void DoDispose()
    {
        base.DoDispose();
        m_parentPanel = null;
        m_onButtonActiveChangedAction = null;
        // The null checks allow disposal after the array or individual slots were already cleared.
        // Each slot is nulled after its button is disposed.
        if (m_buttonArray != null)
        {
            for (int i = 0; i < m_buttonArray.Length; ++i)
            {
                if(null != m_buttonArray[i])
                {
                    m_buttonArray[i].Dispose();
                    m_buttonArray[i] = null;
                }
            }
            m_buttonArray = null;
        }
    }
}
