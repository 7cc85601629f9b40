/*
 * Keeps UI-facing progress: the set of missions marked old, the last main mission played, and the
 * set of stills already viewed. The two sets are mirrored into arrays around serialization, while
 * the last-played ID is a plain serialized field stored as it is. NONE marks an unset last-played
 * mission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    /// <summary>
    /// UIデータ
    /// </summary>
    [Serializable]
    public sealed class UIData : ISerializationCallbackReceiver
    {
        //--------------------------------------------------------------------------------

        const DataTableMission.ID   c_eDefaultLastPlayedMainMissionID   = DataTableMission.ID.NONE;

        //--------------------------------------------------------------------------------

        /// <summary>
        /// JSONデシリアライズで使用する配列
        /// </summary>
        [SerializeField]
        private DataTableMission.ID[]   m_missionOldArray;

        /// <summary>
        /// シリアライズされるデータ
        /// </summary>
        private HashSet<DataTableMission.ID>    m_missionOldSet;

        /// <summary>
        /// 最後に挑んだメインミッションのID.
        /// </summary>
        [SerializeField]
        private DataTableMission.ID     m_eLastPlayedMainMissionID  = c_eDefaultLastPlayedMainMissionID;

        /// <summary>
        /// JSONデシリアライズで使用する配列
        /// </summary>
        [SerializeField]
        private DataTableTalkEventStill.ID[]   m_stillViewedArray;

        /// <summary>
        /// シリアライズされるデータ
        /// </summary>
        private HashSet<DataTableTalkEventStill.ID>    m_stillViewedSet;

        //--------------------------------------------------------------------------------

        /// <summary>
        /// ミッション古いかどうか設定する
        /// </summary>
        public void SetMissionOld( DataTableMission.ID _eMissionID, bool _bIsOld=true )
        {
            // Marking a mission twice, or unmarking one that is not marked, has no effect.
            if( _bIsOld )
            {
                m_missionOldSet.Add( _eMissionID );
            }
            else
            {
                m_missionOldSet.Remove( _eMissionID );
            }
        }

        /// <summary>
        /// ミッション古いかどうか
        /// </summary>
        public bool   IsMissionOld( DataTableMission.ID _eMissionID )
        {
            return m_missionOldSet.Contains( _eMissionID );
        }

        /// <summary>
        /// 最後に挑んだメインミッションのID.
        /// </summary>
        public DataTableMission.ID    LastPlayedMainMissionID
        {
            get { return m_eLastPlayedMainMissionID;}
            // No validation here: storing NONE makes HasValidLastPlayedMainMissionID false again.
            set { m_eLastPlayedMainMissionID = value; }
        }

        /// <summary>
        /// 最後に挑んだメインミッションIDが有効か.
        /// </summary>
        public bool   HasValidLastPlayedMainMissionID
        {
            // True for any ID other than NONE, whether or not that ID exists in the mission table.
            get { return DataTableMission.ID.NONE != m_eLastPlayedMainMissionID; }
        }

        /// <summary>
        /// 立ち絵確認済みにする.
        /// </summary>
        public void SetStillViewed( DataTableTalkEventStill.ID  _eStillID, bool _bIsViewed = true )
        {
            // Same add/remove pattern as the missions; by default it marks the still viewed.
            if( _bIsViewed )
            {
                m_stillViewedSet.Add( _eStillID );
            }
            else
            {
                m_stillViewedSet.Remove( _eStillID );
            }
        }

        /// <summary>
        /// 立ち絵確認済みか.
        /// </summary>
        public bool   IsStillViewed( DataTableTalkEventStill.ID _eStillID )
        {
            return m_stillViewedSet.Contains( _eStillID );
        }

        //--------------------------------------------------------------------------------
        // ISerializationCallbackReceiver メンバ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UIData()
        {
            m_missionOldSet  = new HashSet<DataTableMission.ID>( new DataTableMission.EnumCompare() );
            // The field initializer already set this default. The constructor sets it again along
            // with both sets, so every member is ready before any load.
            m_eLastPlayedMainMissionID      = c_eDefaultLastPlayedMainMissionID;
            m_stillViewedSet                = new HashSet<DataTableTalkEventStill.ID>( new DataTableTalkEventStill.EnumCompare() );
        }

        /// <summary>
        /// シリアライズ前
        /// </summary>
        public void OnBeforeSerialize()
        {
            // Both sets are written into freshly sized arrays, in unspecified set order;
            // m_eLastPlayedMainMissionID needs no conversion.
            m_missionOldArray = new DataTableMission.ID[ m_missionOldSet.Count ];
            m_missionOldSet.CopyTo( m_missionOldArray );

            m_stillViewedArray = new DataTableTalkEventStill.ID[ m_stillViewedSet.Count ];
            m_stillViewedSet.CopyTo( m_stillViewedArray );
        }

        /// <summary>
        /// デシリアライズ後
        /// </summary>
        public void OnAfterDeserialize()
        {
            // Each set is rebuilt independently, so a null mission array does not affect the
            // stills; each array is nulled after use.
            if( null != m_missionOldArray )
            {
                m_missionOldSet  = new HashSet<DataTableMission.ID>( m_missionOldArray );
            }
            else    //  念のため.
            {
                m_missionOldSet  = new HashSet<DataTableMission.ID>();
            }
            m_missionOldArray = null;
            //--------
            if( null != m_stillViewedArray )
            {
                m_stillViewedSet  = new HashSet<DataTableTalkEventStill.ID>( m_stillViewedArray );
            }
            else    //  念のため.
            {
                m_stillViewedSet  = new HashSet<DataTableTalkEventStill.ID>();
            }
            m_stillViewedArray = null;
        }
    }
}
