/*
 * Builds a grid scroll list whose rows are enum values, each row carrying a localized name and a
 * confirm action. A subclass fills ListItemData in CreateListItemData. OnCreate then walks every
 * value of the enum and adds a row only for values present in that dictionary. Confirming a row
 * plays the OK sound and turns input off at once, then runs the row's stored action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App;

//--------------------------------------------------------------------------------

// @note <XXTableText.Id>で多言語対応してるのでXXTableTextDatabaseが参照できる静的な列挙型指定のリストを想定
public abstract class UXEnumListPanel<TListItem> : UXGridScrollListPanel<UXEnumListPanel<TListItem>.UXEnumListDatum>
                                                   where TListItem : Enum
{
    public class UXEnumListItemDatum : UXTextDatum, IDisposable
    {
        private Action m_eOnConfirmAction = null;

        public UXEnumListItemDatum(App.DataTableText.ID _eTextID, Action _eOnConfirmAction) : base(_eTextID)
        {
            m_eOnConfirmAction = _eOnConfirmAction;
        }

        public void InvokeOnConfirmAction()
        {
            // A null action makes confirming a no-op.
            m_eOnConfirmAction?.Invoke();
        }

        //--------------------------------------------------------------------------------

        public void Dispose()
        {
            DoDispose();
        }
        protected virtual void DoDispose()
        {
            m_eOnConfirmAction = null;
        }
    }

    public class UXEnumListDatum : UXListDatum
    {
        /** 各要素のテキスト、値段、実行アクション 等が兼ね備えたデータ */
        private UXEnumListItemDatum m_listItemDatum = null;
        public UXEnumListItemDatum ListDatum { get { return m_listItemDatum; } }

        private TListItem m_eListItem = default;
        public TListItem ListItem { get { return m_eListItem; } }

        public UXEnumListDatum(int _nIndex, TListItem _eListItem, UXEnumListItemDatum _listItemDatum) : base(_nIndex)
        {
            m_eListItem = _eListItem;
            m_listItemDatum = _listItemDatum;
        }

        public override void Apply(UXListItem _target)
        {
            // Only UXJKSCommonListItem targets are filled; other item types are left unchanged.
            UXJKSCommonListItem namedListItem = _target as UXJKSCommonListItem;
            if (null == namedListItem) return;
            namedListItem.Index = DynamicIndex;
            namedListItem.SetNameText(m_listItemDatum.TextID.GetLocalizedText());
        }


        protected override void DoDispose()
        {
            // The row disposes its item datum, which is the same instance held in ListItemData.
            if(m_listItemDatum != null)
            {
                m_listItemDatum.Dispose();
                m_listItemDatum = null;
            }
            base.DoDispose();
        }
    }
    
    //--------------------------------------------------------------------------------

    protected abstract int ListItemCount { get; }
    protected abstract Dictionary<TListItem, UXEnumListItemDatum> ListItemData { get; }
    protected abstract void CreateListItemData();

    //--------------------------------------------------------------------------------

    /** 決定ボタン押下直後に何か行いたい場合 */
    protected override void OnItemConfirmedImmediate(int _nIdx)
    {
        UXSEPlayer.Play(UXSEPlayer.eSE.OK);
        // Input stays off after confirming; nothing in this class turns it back on.
        AllowInput = false;
    }
    /** コールバック */
    protected override void OnItemConfirmed(int _nIdx)
    {
        UXEnumListDatum rowDatum = GetRowDatum(_nIdx);
        // A missing row skips the action.
        if (rowDatum == null)
        {
            return;
        }

        rowDatum.ListDatum.InvokeOnConfirmAction();
    }

    //--------------------------------------------------------------------------------

    protected override void OnCreate()
    {
        base.OnCreate();
        // The dictionary must be filled before the loop reads it.
        CreateListItemData();
        List<TListItem> eListItemList = EnumUtils.GetValues<TListItem>().ToList();
        int nDatumCount = 0;
        // Row indexes stay contiguous because the counter only advances for added rows. With enum
        // values A, B and C and entries for A and C only, A gets index 0 and C gets index 1.
        foreach (TListItem eListItem in eListItemList)
        {
            if (!ListItemData.ContainsKey(eListItem)) continue;
            AddRowDatum(new UXEnumListDatum(nDatumCount++, eListItem, ListItemData[eListItem]));
        }
        RefreshRowData(0);
        eListItemList.Clear();
    }

    //--------------------------------------------------------------------------------

    protected override void DoDispose()
    {
        // ListItemData is read several times, so the getter must return the same dictionary each
        // time for the disposed entries to be the ones that are cleared.
        if(ListItemData != null)
        {
            foreach(KeyValuePair<TListItem, UXEnumListItemDatum> pair in ListItemData)
            {
                pair.Value?.Dispose();
            }
            ListItemData.Clear();
        }
        base.DoDispose();
    }
}
