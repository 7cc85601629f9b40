using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;
using System.Threading;
using System;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public interface ICloneListElement
{
    int Index { get; set; }
    void Init();
    void ResetClone();
    void RequestClearMemory();
}


/// <summary>
/// Members are driven by player input; under a ring master they only play the ring animation.
/// </summary>
public interface IControllableRing
{
    // このUI表示要素ではRegress/Advanceの機能が
    // 「controllableRingMaster」の制御を受けている場合は、
    // それらのメソッドは、プレイヤーによる直接的な遷移指示ではなく、
    // 「マスターから言いつけられたリングの回転」
    // というUI表示の挙動を制御します。
    //
    // つまり、プレイヤーの『論理位置』ではなく、『UI挙動』を制御します。
    void RegressFromInput();
    void AdvanceFromInput();
}

public interface IDataTableAddressablePool
{
    void OnDestroy();
}

public interface IPoolSlave<T> where T : UnityEngine.Object
{
    BaseCachedObject<T> MasterPool { set; }
}

public interface IRingElement
{
    /// <summary>
    /// Called once by the master before the element is used, to assign its position index.
    /// </summary>
    void InitAsRingElement(IRingMaster _ringMaster, int _nElementIdx);
    int Index { get; }
    bool Selectable { get; set; }
    bool Selected { set; }
}

public interface IRingMaster
{
    /// <summary>
    /// The index of the ring element that is currently selected.
    /// </summary>
    int SelectedElementIndex { get; set; }
}

public interface IScriptRow
{
    /// <summary>
    /// One row's parameter fields in column order.
    /// </summary>
    string[] ParameterArray { get; }
}

public interface IScriptableObjectOwner
{
    OwnedScriptableObject.IData LocalSettingData { get; set; }
}

public interface IUXAlphaFadeable : IDisposable
{
    void Create();
    float Alpha { get; set; }
}


public interface IUXAnimationSynchronizer
{
    CommonEvents.FloatChangedEvent OnRefreshEnabledDuration { get; }
}

public interface IUXBattleCharacterRingTargetDatumOwner
{
    void OnSelectCharacter(App.DataTableBattleCharacter.ID _eBattleCharacterID);
}

public interface IUXCloneListDisplayElement : ICloneListElement
{
    void AcquireHierarchyQuicksortChild();
    /// <summary>
    /// True between RequestStartUsage and the clone being reset.
    /// </summary>
    bool IsInUse { get; }
    void RequestStartUsage(int _nSiblingOrderPriority);
}

/// <summary>
/// The extra members come from UnityEngine.UI.Image, so an Image-backed gauge can implement this
/// directly.
/// </summary>
public interface IUXGauge : IUXGaugeMinimal
{
    bool fillClockwise { get; set; }
    Image.FillMethod fillMethod { get; set; }
    int fillOrigin { get; set; }
    bool preserveAspect { get; set; }
    RectTransform rectTransform { get; }
}

public interface IUXGaugeMinimal
{
    /// <summary>
    /// Uses Image.fillAmount semantics: 0 is empty and 1 is full.
    /// </summary>
    float fillAmount { get; set; }
}

public interface IUXJKSLockModalContentDatum : IUXJKSNamedModalContentDatum
{
    bool IsLocked { get; }
    CommonEvents.BasicEvent RefreshTextEvent { get; }
    /// <summary>
    /// The bool argument is IsLocked, and the text shown depends on it.
    /// </summary>
    Func<bool, string> DisplayTextFunc { get; }
}


public interface IUXJKSNamedModalContentDatum
{
    float MaximizeSpaceUsageXOffset { get; }
}

public interface IUXJKSSelectorModalContentDatum : IUXJKSNamedModalContentDatum
{
    /// <summary>
    /// The selection to return to when the modal is cancelled.
    /// </summary>
    int BackupValueIndex { get; set; }
    List<int> SelectorContentList { get; }
    Func<int, string> SelectorDisplayFunc { get; }
    Action<int> SelectorOnSelectedAction { get; }
}

public interface IUXJKSSliderModalContentDatum : IUXJKSNamedModalContentDatum
{
    float RangeMin { get; }
    float RangeMax { get; }
    /// <summary>
    /// The number of discrete slider positions between RangeMin and RangeMax.
    /// </summary>
    int StepCount { get; }
    /// <summary>
    /// Converts between the raw slider position and the value shown or stored; RangeScaleUp and
    /// RangeScaleDown are inverses of each other.
    /// </summary>
    float RangeScaleUp(float _fValue);
    float RangeScaleDown(float _fValue);
    float DefaultValue { get; }
    float BackupValue { get; }
    string ValueFormat { get; }
    Action<float> SliderOnRawValueChangedAction { get; }
}


//==============================================================================
public interface IUXKeySpriteRefreshable
{
    // もし色やスプライトや大きさを変更しなければならない場合は、
    // ここに追加せず、新しいインターフェースを作成してください。
    // This interface should be untroubled by and inactive for concepts such as colors,
    // textures, and sizes. If one of these must be changed, please make a new interface.
    void RequestKeySpriteRefresh();
}


//==============================================================================
public interface IUXListDataSource : IDisposable
{
    int SelectedIndex { get; set; }

    int ActiveIndex { get; set; }

    int BackupActiveIndex { get; set; }

    /// <summary>
    /// When true, the list holds an extra empty element, so indices are offset by one when mapped
    /// to data.
    /// </summary>
    bool HasEmptyElement { get; set; }

    bool IsMute { get; set; }

    UXListScrollArea ListScrollArea { get; set; }

    void SetData(int _nIdx, GameObject _gameObject);

    void CalcAllDataCaches();

    /// <summary>
    /// Trims the data to at most the given number of entries.
    /// </summary>
    void ClampLength(int _nMaxLength);

    int Count { get; }

    UXMutableValue.eSelectionType SelectionType { get; set; }

    List<bool> DataMultiSelectedList { get; set; }

    bool GetDataMultiSelectedActive(int _nIdx);

    void SetDataMultiSelectedActive(int _nIdx, bool _bSelected);

    bool GetDataSelectable(int _nIdx);

    void SetDataSelectable(int _nIdx, bool _bSelectable);

    bool GetDataConfirmable(int _nIdx);
    
    void SetDataConfirmable(int _nIdx, bool _bConfirmable);

    /// <summary>
    /// Returns false for an index whose confirm action should be blocked.
    /// </summary>
    Func<int, bool> CalcDataConfirmableDelegate { get; set; }

    bool GetDataIsNew(int _nIdx);
    void SetDataIsNew(int _nIdx, bool _bIsNew);
    void SetDataIsNewListController(int _nIdx, bool _bIsNew);
    IValueNewListController ValueNewListController { get; set; }
}


public interface IUXLockable
{
    bool IsLocked { set; }

    void Finish();
}


public interface IUXLockableMaster
{
    void AutoPopulate();

    void ReflectLocks();

    void FinishChildren();
}


public interface IUXLogoSlideshowMaster
{
    UXFullscreenManaWindow ManaWindow { get; }
}

public interface IUXMutableValue : IDisposable
{
    string title { get; set; }
    bool isUISelectable { get; set; }
    UXMutableValueEvents.IMutableIndexChangedEvent onValueChanged { get; }
    UXMutableValueEvents.IndexActiveChangedEventWithLastCompletable onValueConfirmed { get; }
    CommonEvents.Int2DChangedEvent onValueChanged2D { get; }
    UXMutableValueEvents.IMutableActiveEvent onEnterEarly { get; }
    UXMutableValueEvents.IMutableActiveEvent onEnter { get; }
    UXMutableValueEvents.IMutableActiveEvent onExit { get; }
    UXMutableValueEvents.IMutableActiveEvent onExitLate { get; }
    UXMutableValueEvents.IMutableEvent onSelectionChanged { get; }
    UXMutableValueEvents.IMutableActiveEvent onIsSelectedChanged { get; }
    /// <summary>
    /// The callback passes on the chosen index and flags so the caller can finish or cancel the
    /// confirmation.
    /// </summary>
    Action<int, bool, Action<int, bool, bool>> onSelectionConfirmed { get; set; }
    Action<int, Action<int>> onSquareButtonAction { get; set; }
    Action<int, Action<int>> onTriangleButtonAction { get; set; }
    Action<int, Action<int>> onSelectButtonAction { get; set; }
    Action<int, Action<int>> onParentSquareButtonAction { get; set; }
    Action<int, Action<int>> onParentTriangleButtonAction { get; set; }
    CommonEvents.BasicEvent onClosed { get; }
    CommonEvents.BasicEvent onRefreshSelectionsEvent { get; }
    UXMutableValueEvents.IMutableEvent onRefreshMutableEvent { get; }
    CommonEvents.BasicEvent onSubmitEarly { get; }
    CommonEvents.BasicEvent onSubmit { get; }
    Action<Action> onSubmitAction { get; set; }
    Action<bool> onAssumingControl { get; set; }
    Action<float> onControllingDeltaTick { get; set; }
    Func<string[]> overrideSubmenuTitlesDelegate { get; set; }
    Func<IUXMutableValue, string> overrideRadialPanelTitleDelegate { get; set; }
    Func<int> overrideDefaultSelectionDelegate { get; set; }
    List<string> values { get; set; }
    int index { get; set; }
    int value { get; set; }
    /// <summary>
    /// Sets the value without raising onValueChanged.
    /// </summary>
    int valueSilent { get; set; }
    Color fillColor { get; set; }
    CommonEvents.ColorChangedEvent onColorChanged { get; }
    UXMutableValueEvents.IMutableEvent onPostRevertToBackup { get; }
    App.DataTableHelpBarProfile.ID OverrideHelpBarProfile { get; set; }
    UXMutableValue.eContentType ContentType { get; }
    UXMutableValue.eSelectionType SelectionType { get; set; }

    int hierarchicalIndexA { get; set; }
    int hierarchicalIndexB { get; set; }
    IUXMutableValue Parent { get; set; }
    IUXMutableValue[] Children { get; set; }
    CommonEvents.IntChangedEvent ChildSelectedEvent { get; }
    CommonEvents.IntChangedEvent ChildConfirmedEvent { get; }
    int GetChildIndex(IUXMutableValue _child);
    bool IsAnyChildUISelectable { get; }
    void Select();
    void DoOnEnterEarly(bool _bForward);
    void DoOnEnter(bool _bForward);
    void DoOnExit(bool _bForward);
    void DoOnExitLate(bool _bForward);
    void DoOverrideHelpBarProfile();
    /// <summary>
    /// How many levels to pop off the return stack after a confirm.
    /// </summary>
    int returnStackSkipCountOnConfirm { get; set; }

    // This value is meant to represent a series of true/false values on a UX element, presenting in context as a "checkbox".
    // It only toggles value shown and does not affect enabled/disabled control.
    // There can be an infinite number of these.
    List<bool> valueMultiSelectList { get; set; }

    // If this is true, the GetValue/SetValue need additional "empty" element wrapping when referring to a MultiSelect
    bool hasEmptyElement { get; set; }

    bool GetValueMultiSelected(int _nIdx);

    void SetValueMultiSelected(int _nIdx, bool _bSelected);

    // When the user presses the Confirm button, but some condition has not been met and we want to block the action, then use this.
    Func<int, bool> valueConfirmableDelegate { get; set; }

    // The "NEW" tag may show up next to one of these objects.
    IValueNewController valueNewController { get; set; }

    // The "NEW" tag may show up next to one of these objects.
    IValueNewListController valueNewListController { get; set; }
}

public interface IUXMuteHandler
{
    bool IsMute { get; set; }
}

public interface IUXPointerEntryController
{
    bool RequestTryPointerEnter(PointerEventData _eventData);
}

public interface IUXPressAnimationDelayablePanel
{
    void SetIsWaitingOnPressAnimation(bool _bIsWaiting);
}


public interface IUXRelocalizable
{
    /// <summary>
    /// Reloads localised text asynchronously and can be cancelled through the token.
    /// </summary>
    UniTask RequestRelocalize(CancellationToken _cancellationToken);
}


public interface IUXRelocalizablePanel : IUXRelocalizable
{
    /// <summary>
    /// Set when the language changes, so the panel relocalises the next time it is shown.
    /// </summary>
    bool IsLocalizationDirty { get; set; }
}

public interface IUXTab : IDisposable
{
    bool Selected { get; set; }
    bool Active { get; set; }
    int TabIndex { get; }
    GameObject GObject { get; }
    void Init(UXTabField _ownerTabField, int _tabIndex);

    TextMeshProUGUI MainLabel { get; }
    bool HasMainLabel { get; }
}


public interface IValueNewController
{
    // "NEW"のタグが立つことがありうる下記の対象に設定してあります
    // This value is meant to represent a single true/false value on a UX element with a "NEW" tag. When true, will "new" will be presented until a target confirms the object.
    // 対象 Value Object <-> this value interface <-> Reference to API base object that needs to have a new flag
    bool IsNew { get; set; }
}

public interface IValueNewListController
{
    // "NEW"のタグが立つことがありうる下記の対象に設定、個別取得してあります
    bool GetIsNew(int _nIdx);   // True/False value for an element index to represent "NEW" presence when confirming
    /// <summary>
    /// Sets or clears the NEW tag for one element index.
    /// </summary>
    void SetIsNew(int _nIdx, bool _bIsNew);
}
