/*
 * Supports a tabbed list in which each tab lists edit elements, each shown as a selector, a slider
 * or a lock row. A subclass supplies EditElementData, which maps each element to its datum, and
 * ContentTypeData, which maps each tab to its title and the ordered elements it shows.
 * BuildRowDataForContentType turns a tab's element list into row data that hold this panel. Each
 * row's Apply reads the datum for its element from that dictionary and refreshes the list item
 * according to the datum's EditMethod. The datum classes hold the selector values, slider range
 * and lock state that these rows display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App;

//--------------------------------------------------------------------------------

/// <summary>
/// UXMultiContentListPanelの派生クラス
/// </summary>
/// <typeparam name="TContentType">タブの列挙名</typeparam>
/// <typeparam name="TEditElement">編集対象の列挙名</typeparam>
public abstract class UXJKSEditElementMultiContentListPanel<TContentType, TEditElement>
    : UXJKSMultiContentListPanel<TContentType, UXJKSEditElementMultiContentListPanel<TContentType, TEditElement>.UXEditElementListDatum>
      where TContentType : Enum
      where TEditElement : Enum
{
    #region DoubleDyadicData
    public class UXEditElementListDatum : UXListDatum
    {
        private UXJKSEditElementMultiContentListPanel<TContentType, TEditElement> m_master = null;

        private TEditElement m_eEditElement = default;
        public TEditElement EditElement => m_eEditElement;
        /// <summary>
        /// Looked up on every access rather than cached, so an element missing from EditElementData
        /// raises KeyNotFoundException.
        /// </summary>
        public EditElementDatum EditElementDatum => m_master.EditElementData[m_eEditElement];

        public UXEditElementListDatum(int _nIndex, UXJKSEditElementMultiContentListPanel<TContentType, TEditElement> _master, TEditElement _eEditElement)
            : base(_nIndex)
        {
            m_master = _master;
            m_eEditElement = _eEditElement;
        }

        public override void Apply(UXListItem _target)
        {
            // Only UXJKSModalSelectorOrSliderListItem targets are filled; any other item type is
            // left unchanged.
            var listItem = _target as UXJKSModalSelectorOrSliderListItem;
            if (null == listItem) return;
            listItem.Index = DynamicIndex;
            var editElementDatum = m_master.EditElementData[m_eEditElement];

            listItem.SetNameText(editElementDatum.TextID.GetLocalizedText());
            // Each datum class shown here passes its own mode to the base constructor and
            // implements the matching interface, so the as-cast in each case yields the datum.
            // Undefined or any other mode reaches the error log.
            switch (editElementDatum.EditMethod)
            {
                case UXJKSModalSelectorOrSliderListItem.Mode.Selector:
                    var selectorDatum = editElementDatum as IUXJKSSelectorModalContentDatum;
                    listItem.RefreshAsSelector(selectorDatum);
                    break;
                case UXJKSModalSelectorOrSliderListItem.Mode.Slider:
                    var sliderDatum = editElementDatum as IUXJKSSliderModalContentDatum;
                    listItem.RefreshAsSlider(sliderDatum);
                    break;
                case UXJKSModalSelectorOrSliderListItem.Mode.Lock:
                    var lockDatum = editElementDatum as IUXJKSLockModalContentDatum;
                    listItem.RefreshAsLock(lockDatum);
                    break;
                default:
                    UnityEngine.Debug.LogError($"Unsupported EditMethod: {editElementDatum.EditMethod}!");
                    break;
            }
        }


        protected override void DoDispose()
        {
            // Dropping the panel reference ends the row's access to EditElementData.
            m_master = null;
            base.DoDispose();
        }
    }
    #endregion // DoubleDyadicData
    
    #region NominalDatabase->SingleDyadicData

    /** UXJKSModalSelectorOrSliderListItemの編集要素テーブル */
    public abstract class EditElementDatum : UXTextDatum, IDisposable
    {
        /// <summary>
        /// Undefined is the initial value, but every subclass constructor replaces it with its own mode.
        /// </summary>
        private UXJKSModalSelectorOrSliderListItem.Mode m_eEditMethod = UXJKSModalSelectorOrSliderListItem.Mode.Undefined;
        /// <summary>
        /// Stored from the constructor and exposed unchanged.
        /// </summary>
        private float m_fMaximizeSpaceUsageXOffset = 0f;

        public UXJKSModalSelectorOrSliderListItem.Mode EditMethod { get { return m_eEditMethod; } }
        public float MaximizeSpaceUsageXOffset { get { return m_fMaximizeSpaceUsageXOffset; } }
        public EditElementDatum(
                    UXJKSModalSelectorOrSliderListItem.Mode _eEditMethod,
                    App.DataTableText.ID _eTextID,
                    float _fMaximizeSpaceUsageXOffset)
                        : base(_eTextID)
        {
            m_eEditMethod = _eEditMethod;
            m_fMaximizeSpaceUsageXOffset = _fMaximizeSpaceUsageXOffset;
        }

        /// <summary>
        /// Selector data count as initialized once Init has built the content list, and lock data
        /// once a display function is set. SliderElementDatum leaves this to its subclasses.
        /// </summary>
        public abstract bool IsInit { get; }

        public void SetActive(bool _bIsActive)
        {
            // Forwards to OnSetActive, which subclasses override to react to activation changes.
            OnSetActive(_bIsActive);
        }
        protected virtual void OnSetActive(bool _bIsActive) { }

        //--------------------------------------------------------------------------------

        public void Dispose()
        {
            DoDispose();
        }
        protected virtual void DoDispose()
        {
        }
    }
    
    // @note SelectorはEnum要素の選択を行う。使われるのはスタンダードなセレクターUI要素
    public class SelectorElementDatum<T> : EditElementDatum, IUXJKSSelectorModalContentDatum, IUXJKSNamedModalContentDatum
                                           where T : Enum
    {
        /** 絞り込み。enum要素ならバリューインデックスだが、ここはintに絞っているので  */
        private const int c_nResetBackupValueIndex = 0;
        /// <summary>
        /// Starts at the reset value and returns to it on Init and on activation. The
        /// selected-action wrapper writes the selected value itself into this field.
        /// </summary>
        private int m_nBackupValueIndex = c_nResetBackupValueIndex;
        public virtual int BackupValueIndex
        {
            get
            {
                return m_nBackupValueIndex;
            }
            set
            {
                m_nBackupValueIndex = value;
            }
        }
        System.Collections.Generic.List<int> m_contentList = null;
        public List<int> SelectorContentList => m_contentList;
        /// <summary>
        /// Maps a position in the content list to the stored value. With stored values 3, 5 and 8,
        /// position 0 gives 3.
        /// </summary>
        protected int IndexToSelectorContentValue(int _nIdx)
        {
            return m_contentList[_nIdx];
        }
        private Func<int, string> m_displayFunc = null;
        public Func<int, string> SelectorDisplayFunc => m_displayFunc;

        private Action<int> m_onSelectedAction = null;
        public Action<int> SelectorOnSelectedAction => m_onSelectedAction;

        protected override void OnSetActive(bool _bIsActive)
        {
            base.OnSetActive(_bIsActive);
            // Activation resets the backup. Deactivation calls the selected action with the value
            // at position 0, so with stored values 3, 5 and 8 it reverts to 3, and the wrapper
            // then stores 3 as the backup.
            if (_bIsActive)
            {
                m_nBackupValueIndex = c_nResetBackupValueIndex;
                return;
            }
            // @note UXJKSModalSelectorListItemを通じて値を三項目以上選択した場合でも、
            // 先頭項目で記録しておいた値でリバートする
            m_onSelectedAction?.Invoke(IndexToSelectorContentValue(c_nResetBackupValueIndex));
        }

        public SelectorElementDatum(App.DataTableText.ID _eTextID, float _fMaximizeSpaceUsageXOffset = 0f) : base(UXJKSModalSelectorOrSliderListItem.Mode.Selector, _eTextID, _fMaximizeSpaceUsageXOffset) { }

        //--------------------------------------------------------------------------------

        public override bool IsInit
        {
            get
            {
                return m_contentList != null;
            }
        }
        public void Init(System.Collections.Generic.List<T> _contentList, Func<T, string> _displayFunc, Action<T> _onSelectedAction)
        {
            m_nBackupValueIndex = c_nResetBackupValueIndex;

            // The list is sized to the input count and each value is stored as an int. The
            // (int)(object) unboxing requires T's underlying type to be int; any other underlying
            // type throws InvalidCastException.
            m_contentList = new List<int>(_contentList.Count);
            foreach (T content in _contentList)
            {
                m_contentList.Add((int)(object)content);
            }

            // The wrapper converts the int back with (T)(object), which C# unboxing allows for an
            // enum whose underlying type is int, and then calls the caller's display function.
            m_displayFunc = new Func<int, string>(_nValue =>
            {
                T castedValue = (T)(object)_nValue;
                return _displayFunc.Invoke(castedValue);
            });

            // @note EnumUtils.IntToEnum<T>は遅いので使わない方針
            m_onSelectedAction = new Action<int>(_nValue =>
            {
                // With no caller action, the wrapper returns before touching the backup. Otherwise
                // the backup is updated only after the action has run.
                if (_onSelectedAction == null) return;
                T castedValue = (T)(object)_nValue;
                _onSelectedAction.Invoke(castedValue);
                m_nBackupValueIndex = _nValue;
            });
        }
        //--------------------------------------------------------------------------------
        protected override void DoDispose()
        {
            m_onSelectedAction = null;
            m_displayFunc = null;

            // The content list is cleared and dropped, so IsInit turns false after disposal.
            if (m_contentList != null)
            {
                m_contentList.Clear();
                m_contentList = null;
            }
            
            base.DoDispose();
        }
    }

    // @note あらかじめ決められた範囲の中で、ぬるぬる動いて値を調整するUI要素
    public abstract class SliderElementDatum : EditElementDatum,
                                               IUXJKSSliderModalContentDatum,
                                               IUXJKSNamedModalContentDatum
    {
        /// <summary>
        /// The step count starts at 2 and the range, default and format start as shown, but the
        /// constructor overwrites all of them.
        /// </summary>
        private int m_nStepCount = 2;
        private float m_fRangeMin = 0f;
        private float m_fRangeMax = 0f;
        private float m_fDefaultValue = 0f;
        private float m_fBackupValue = 0f;
        protected const float c_fDefaultRangeScaleFactor = 1f;
        private string m_sValueFormat = "{0:0.##}";
        private Action<float> m_sliderOnRawValueChangedAction = null;
        private float m_fRangeScaleFactor = c_fDefaultRangeScaleFactor; // 内部的にfloat値を倍にして管理したい時用
        public float RangeMin => m_fRangeMin;
        public float RangeMax => m_fRangeMax;
        public int StepCount => m_nStepCount;
        public float DefaultValue => m_fDefaultValue;

        /// <summary>
        /// The backup is stored in the scaled-up domain: the getter divides by the scale factor and
        /// the protected setter multiplies by it. With a factor of 2, setting 3 stores 6 and
        /// reading returns 3.
        /// </summary>
        public virtual float BackupValue
        {
            get => RangeScaleDown(m_fBackupValue);
            protected set => m_fBackupValue = RangeScaleUp(value);
        } // プロパティで取得するのはフバ（プレイヤー公開値）
        public string ValueFormat => m_sValueFormat;

        public float RangeScaleUp(float _fValue)
        {
            return m_fRangeScaleFactor * _fValue;
        }

        public float RangeScaleDown(float _fValue)
        {
            // Used by the constructor for the range and the default, and by the BackupValue
            // getter.
            return _fValue.DivideByZeroSafe(m_fRangeScaleFactor);
        }

        public Action<float> SliderOnRawValueChangedAction { get => m_sliderOnRawValueChangedAction; protected set => m_sliderOnRawValueChangedAction = value; }


        public SliderElementDatum(
                    App.DataTableText.ID _eTextID,
                    float _fRangeMin,
                    float _fRangeMax,
                    int _nStepCount,
                    float _fDefaultValue,
                    float _fRangeScaleFactor = c_fDefaultRangeScaleFactor,
                    string _sValueFormat = "{0:0.##}",
                    float _fMaximizeSpaceUsageXOffset = 0f
                ) : base(UXJKSModalSelectorOrSliderListItem.Mode.Slider, _eTextID, _fMaximizeSpaceUsageXOffset)
        {
            // The factor must be assigned first, since the following lines scale through it. With
            // factor 2, min 0, max 10 and default 4, RangeMin is 0, RangeMax is 5, DefaultValue is
            // 2 and the stored backup is 4, which BackupValue reads back as 2.
            m_fRangeScaleFactor = _fRangeScaleFactor;
            m_fRangeMin = RangeScaleDown(_fRangeMin);
            m_fRangeMax = RangeScaleDown(_fRangeMax);
            m_nStepCount = _nStepCount;
            // The backup starts at the default value, stored scaled up as the setter stores it.
            m_fDefaultValue = RangeScaleDown(_fDefaultValue);
            m_fBackupValue = RangeScaleUp(m_fDefaultValue);
            // The default format is a composite format string that shows up to two decimals, so
            // 2.5 shows as 2.5 and 2.456 as 2.46.
            m_sValueFormat = _sValueFormat;
        }

        //--------------------------------------------------------------------------------

        protected override void DoDispose()
        {
            m_sliderOnRawValueChangedAction = null;
            base.DoDispose();
        }
    }

    // @note ロックであるかどうかを確認する
    public abstract class LockElementDatum : EditElementDatum,
                                             IUXJKSLockModalContentDatum,
                                             IUXJKSNamedModalContentDatum
    {
        /// <summary>ロックされる情報かどうか</summary>
        private bool m_bIsLocked = false;
        /** 外部から change to locked によって呼び出されるイベント */
        private CommonEvents.BasicEvent m_refreshTextEvent = null;
        /** ボタンの表示テキストを決めるデリゲート */
        private Func<bool, string> m_displayTextFunc = null;

        public bool IsLocked
        {
            get { return m_bIsLocked; }
            // Writing the current value is ignored, so listeners of the refresh event run only on
            // an actual change.
            protected set { if (value == m_bIsLocked) return; m_bIsLocked = value; ReflectLocked(); }
        }

        private void ReflectLocked()
        {
            // The event is created in the constructor, so it is present here until disposal.
            m_refreshTextEvent.Invoke();
        }

        public CommonEvents.BasicEvent RefreshTextEvent { get { return m_refreshTextEvent; } }
        public Func<bool, string> DisplayTextFunc => m_displayTextFunc;
        public LockElementDatum(App.DataTableText.ID _eTextID, float _fMaximizeSpaceUsageXOffset = 0f) : base(UXJKSModalSelectorOrSliderListItem.Mode.Lock, _eTextID, _fMaximizeSpaceUsageXOffset)
        {
            m_refreshTextEvent = new CommonEvents.BasicEvent();
        }

        public override bool IsInit
        {
            get
            {
                // Lock data count as initialized once Init has set the display function; the lock
                // flag plays no part in this.
                return m_displayTextFunc != null;
            }
        }
        public void Init(System.Func<bool, string> _displayTextFunc)
        {
            m_displayTextFunc = _displayTextFunc;
        }

        //--------------------------------------------------------------------------------
        protected override void DoDispose()
        {
            m_displayTextFunc = null;
            // Listeners are removed before the event is dropped.
            if (m_refreshTextEvent != null)
            {
                m_refreshTextEvent.RemoveAllListeners();
                m_refreshTextEvent = null;
            }
            base.DoDispose();
        }
    }
    #endregion // NominalDatabase->SingleDyadicData
    #region DoubleNominalDatabase-MultiContentListDataDictionaryValue
    protected class ContentTypeEditElementListDatum : UXTextDatum, IDisposable
    {
        private System.Collections.Generic.List<TEditElement> m_editElementIDList = null;
        public System.Collections.Generic.List<TEditElement> EditElementIDList => m_editElementIDList;
        public ContentTypeEditElementListDatum(App.DataTableText.ID _eTextID, System.Collections.Generic.List<TEditElement> _editElementIDList) : base(_eTextID)
        {
            m_editElementIDList = _editElementIDList;
        }

        public void Dispose()
        {
            // The constructor stores the caller's list itself, so Dispose clears that same list
            // object.
            if (m_editElementIDList != null)
            {
                m_editElementIDList.Clear();
                m_editElementIDList = null;
            }
        }
    }

    protected abstract System.Collections.Generic.Dictionary<TEditElement, EditElementDatum> EditElementData { get; }
    protected abstract System.Collections.Generic.Dictionary<TContentType, ContentTypeEditElementListDatum> ContentTypeData { get; }
    protected override void BuildRowDataForContentType(TContentType _eContentType, System.Collections.Generic.List<UXEditElementListDatum> _contentTypeRowData)
    {
        // The tab must be present in ContentTypeData. Rows are numbered from 0 in the tab's
        // element order, so elements X, Y and Z become rows 0, 1 and 2, each holding this panel
        // for its later lookups.
        System.Collections.Generic.List<TEditElement> editElementList = ContentTypeData[_eContentType].EditElementIDList;

        int nDatumCount = 0;
        foreach (TEditElement eEditElement in editElementList)
        {
            _contentTypeRowData.Add(new UXEditElementListDatum(nDatumCount++, this, eEditElement));
        }
    }
    #endregion // DoubleNominalDatabase-MultiContentListDataDictionaryValue

    protected override void DoDispose()
    {
        // Both abstract getters are read several times, so each must return the same dictionary.
        // The tab lists are disposed and cleared before the element data, and base disposal runs
        // last.
        if (ContentTypeData != null)
        {
            foreach (var data in ContentTypeData)
            {
                if (data.Value != null)
                {
                    data.Value.Dispose();
                }
            }
            ContentTypeData.Clear();
        }
        if (EditElementData != null)
        {
            foreach (var data in EditElementData)
            {
                if (data.Value != null)
                {
                    data.Value.Dispose();
                }
            }
            EditElementData.Clear();
        }
        base.DoDispose();
    }
}
