/*
 * Keeps the set of tutorial page IDs already shown, with methods to set and query it.
 * OnBeforeSerialize copies the set into m_pageShownArray, and OnAfterDeserialize rebuilds the set
 * from that array and clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    /// <summary>
    /// チュートリアルデータ
    /// </summary>
    [Serializable]
    public sealed class TutorialData : ISerializationCallbackReceiver
    {
        //--------------------------------------------------------------------------------

        /// <summary>　JSONデシリアライズで使用する配列.  </summary>
        [SerializeField]
        private DataTableTutorialPage.ID[]  m_pageShownArray;

        /// <summary>　シリアライズされるデータ. </summary>
        private HashSet<DataTableTutorialPage.ID>    m_pageShownSet;

        //--------------------------------------------------------------------------------

        /// <summary>　ページを表示したかどうか設定する  </summary>
        public void SetPageShown( DataTableTutorialPage.ID _ePageID, bool _bIsShown=true )
        {
            // Passing false removes the page, so it reads as not shown again; repeating either
            // call changes nothing.
            if( _bIsShown )
            {   m_pageShownSet.Add( _ePageID );     }
            else
            {   m_pageShownSet.Remove( _ePageID );  }
        }

        /// <summary>　ページを表示済みか  </summary>
        public bool   IsPageShown( DataTableTutorialPage.ID _ePageID )
        {   return m_pageShownSet.Contains( _ePageID ); }

        //--------------------------------------------------------------------------------
        // ISerializationCallbackReceiver メンバ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TutorialData()
        {
            // Built at construction, so SetPageShown and IsPageShown work on a new instance before
            // any load.
            m_pageShownSet   = new HashSet<DataTableTutorialPage.ID>( new DataTableTutorialPage.EnumCompare() );
        }

        /// <summary>
        /// シリアライズ前
        /// </summary>
        public void OnBeforeSerialize()
        {
            m_pageShownArray = new DataTableTutorialPage.ID[ m_pageShownSet.Count ];
            m_pageShownSet.CopyTo( m_pageShownArray );
        }

        /// <summary>
        /// デシリアライズ後
        /// </summary>
        public void OnAfterDeserialize()
        {
            if( null != m_pageShownArray )
            {
                // A null array yields an empty set. Clearing the array afterwards leaves the set
                // as the only live copy.
                m_pageShownSet   = new HashSet<DataTableTutorialPage.ID>( m_pageShownArray );
            }
            else    //  念のため.
            {
                m_pageShownSet   = new HashSet<DataTableTutorialPage.ID>();
            }
            m_pageShownArray = null;
        }
        //--------------------------------------------------------------------------------
    }
}
