/*
 * Records which treasure boxes have been opened as a set of box IDs. It answers queries against
 * the treasure box table: whether an unopened box still holds an item or still, which stills the
 * opened boxes have unlocked, and whether every still-bearing box has been opened. Unity's
 * serializer does not store a HashSet, so the set is copied into an array before serialization and
 * rebuilt from it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rensaren.GameFrame;
using App.Core;

namespace App
{
    /// <summary>
    /// 箱データ
    /// </summary>
    [Serializable]
    public sealed class TreasureBoxData : ISerializationCallbackReceiver
    {
        //--------------------------------------------------------------------------------

        /// <summary>
        /// JSONデシリアライズで使用する配列
        /// </summary>
        [SerializeField]
        private DataTableTreasureBox.ID[]   m_tboxArray;

        /// <summary>
        /// シリアライズされるデータ
        /// </summary>
        private HashSet<DataTableTreasureBox.ID>    m_tboxSet;

        //--------------------------------------------------------------------------------

        /// <summary>
        /// 箱を開けたかどうか設定する
        /// </summary>
        public void GetTreasureBox( DataTableTreasureBox.ID _eTBoxID, bool _bIsGet=true )
        {
            // Adding an ID already present, or removing one that is absent, leaves the set
            // unchanged.
            if( _bIsGet )
            {
                m_tboxSet.Add( _eTBoxID );
            }
            else
            {
                m_tboxSet.Remove( _eTBoxID );
            }
        }

        /// <summary>
        /// 箱を開けたかどうか
        /// </summary>
        public bool   IsGetTreasureBox( DataTableTreasureBox.ID _eTBoxID )
        {
            return m_tboxSet.Contains( _eTBoxID );
        }

        /// <summary>
        /// 箱の中にアイテムか立ち絵が存在するかどうか
        /// </summary>
        public bool IsContentTreasureBox( DataTableTreasureBox.ID _eTBoxID )
        {
            //  取得済みならばfalse.
            if( IsGetTreasureBox( _eTBoxID ) ){ return false; }
            //  中身を調べる.
            var data    = CartridgeBase<DataTable>.Instance.GetTable<DataTableTreasureBox>().Data( _eTBoxID );
            // A box has contents when its item ID or its still ID differs from NONE. An opened box
            // returns false before the table is read. Example: item NONE and a still set gives
            // true until the box is opened.
            bool    bIsItem     = DataTableItem.ID.NONE != (DataTableItem.ID)data.itemId;
            bool    bIsStill    = DataTableTalkEventStill.ID.NONE != (DataTableTalkEventStill.ID)data.stillId;
            return  bIsItem | bIsStill;
        }

        /// <summary>
        /// 新たにアンロックされた立ち絵リストの算出
        /// </summary>
        public void CalcDeltaUnlockedTalkEventStillList( List<DataTableTalkEventStill.ID> _eventStillList )
        {
            // Appends to the caller's list rather than replacing it; a null list is logged and
            // ignored.
            if( null == _eventStillList )
            {
                Debug.LogError( "null _eventStillList!" );
                return  ;
            }

            DataTableTreasureBox    table       = CartridgeBase<DataTable>.Instance.GetTable<DataTableTreasureBox>();
            foreach( var eTBoxID in m_tboxSet )
            {
                // NONE, and boxes whose table entry has no still, are skipped.
                if( DataTableTreasureBox.ID.NONE == eTBoxID )
                { continue; }

                var data    = table.Data( eTBoxID );
                if( false == data.IsStill() )
                {
                    continue;
                }

                DataTableTalkEventStill.ID  stillId = (DataTableTalkEventStill.ID)data.stillId;
                // The Contains check keeps the list free of duplicates, including entries the
                // caller added before the call; two boxes with the same still add it once.
                if( DataTableTalkEventStill.ID.NONE != stillId
                &&  false == _eventStillList.Contains( stillId ) )
                {
                    _eventStillList.Add( stillId );
                }
            }
        }

        /// <summary>
        /// すべての会話イベント立ち絵を開放済みか算出.
        /// </summary>
        public bool CalcHasUnlockedAllTreasureTalkEventStills()
        {
            //--------
            DataTableTreasureBox    table       = CartridgeBase<DataTable>.Instance.GetTable<DataTableTreasureBox>();

            // Walks every defined box ID, not only opened ones. It returns false at the first
            // still-bearing box missing from the set, and true otherwise, including when no box
            // has a still.
            foreach( var eTBoxID in EnumUtils.GetValues<DataTableTreasureBox.ID>() )
            {
                if( DataTableTreasureBox.ID.NONE == eTBoxID )
                {   continue;   }

                var data    = table.Data( eTBoxID );
                if( false == data.IsStill() )
                {
                    continue;
                }

                if( false == m_tboxSet.Contains( eTBoxID ) )
                {   return  false;  }
            }
            return true;
        }

        //--------------------------------------------------------------------------------
        // ISerializationCallbackReceiver メンバ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TreasureBoxData()
        {
            // Built with the table's EnumCompare comparer at construction, so the public methods
            // work on a new instance before any load.
            m_tboxSet   = new HashSet<DataTableTreasureBox.ID>( new DataTableTreasureBox.EnumCompare() );
        }

        /// <summary>
        /// シリアライズ前
        /// </summary>
        public void OnBeforeSerialize()
        {
            // The array is sized to the set and filled in the set's iteration order, which HashSet
            // does not define.
            m_tboxArray = new DataTableTreasureBox.ID[ m_tboxSet.Count ];
            m_tboxSet.CopyTo( m_tboxArray );
        }

        /// <summary>
        /// デシリアライズ後
        /// </summary>
        public void OnAfterDeserialize()
        {
            if( null != m_tboxArray )
            {
                // A null array gives an empty set. The array is then cleared, so only the set
                // holds the data until the next serialization.
                m_tboxSet   = new HashSet<DataTableTreasureBox.ID>( m_tboxArray );
            }
            else    //  念のため.
            {
                m_tboxSet   = new HashSet<DataTableTreasureBox.ID>();
            }
            m_tboxArray = null;
        }
    }
}
