/*
 * Records progress flags for each talk event in a dictionary keyed by the int value of its
 * DataTableTalkEvent.ID. Each event gets one byte, of which only the Watched bit is defined. The
 * constructor pre-fills a zero entry for every ID except NONE, and the serialization callbacks
 * convert the dictionary to and from an array of id/flag pairs. Marking an event watched or
 * unwatched also unlocks or locks the skills its table row lists. The album queries check every ID
 * against the talk event table, which is fetched lazily and only once the DataTable cartridge
 * reports ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rensaren.GameFrame;

namespace App
{
    [System.Serializable]
    public class TalkEventProgress : ISerializationCallbackReceiver
    {
        [Flags]
        public enum TalkEventFlag : byte
        {
            None = 0,
            Watched = 1 << 0,
        }
        [SerializeField]
        private TalkEventProgressData[] m_serializedData;
        private Dictionary<int, byte> m_talkEventFlagList;

        private DataTableTalkEvent m_talkEventTable;
        private DataTableTalkEvent.ID[] m_talkEventIDArray;

        const TalkEventFlag DEBUG_ALL = (TalkEventFlag.Watched);

        /// <summary>
        /// Caches the talk event table on the first successful call, and later calls return true
        /// without checking again. The error is logged only in play mode, so calls made outside
        /// play mode fail without a log entry.
        /// </summary>
        private bool AcquireDataTableReferences()
        {
            if (null == m_talkEventTable)
            {
                if (false == CartridgeBase<Core.DataTable>.isInstancing || false == CartridgeBase<Core.DataTable>.Instance.IsReady())
                {
                    if(Application.isPlaying)
                    {
                        Debug.LogError("DataTable is not instancing!");
                    }
                    return false;
                }

                m_talkEventTable = CartridgeBase<Core.DataTable>.Instance.GetTable<DataTableTalkEvent>();
            }

            return true;
        }

        /// <summary>デフォルトコンストラクタ.</summary>
        public TalkEventProgress()
        {
            // Enum.GetValues includes NONE, which is why the capacity is Length - 1 and the loop
            // skips it. Every other ID starts with all its flags cleared.
            m_talkEventIDArray = (DataTableTalkEvent.ID[])Enum.GetValues(typeof(DataTableTalkEvent.ID));
            m_talkEventFlagList = new Dictionary<int, byte>(m_talkEventIDArray.Length - 1);	// NONEを除く

            foreach (var index in m_talkEventIDArray)
            {
                if (index != DataTableTalkEvent.ID.NONE)
                {
                    m_talkEventFlagList.Add((int)index, (byte)0);
                }
            }
        }

        /// <summary>
        /// Allocates one slot per dictionary entry and writes only entries with non-zero keys.
        /// Because i advances only on a write, the written pairs are packed from the front of the
        /// array.
        /// </summary>
        public void OnBeforeSerialize()
        {
            m_serializedData = new TalkEventProgressData[m_talkEventFlagList.Count];

            int i = 0;
            foreach (var element in m_talkEventFlagList)
            {
                if (element.Key != 0)
                {
                    m_serializedData[i].tei = element.Key;
                    m_serializedData[i].tef = element.Value;
                    i++;
                }
            }
        }

        /// <summary>
        /// Writes each pair through the indexer, which overwrites an existing key or adds a new
        /// one. If a tei appears more than once, its last value wins.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (m_serializedData != null)
            {
                foreach (var data in m_serializedData)
                {
                    m_talkEventFlagList[data.tei] = data.tef;
                }
            }
        }

        /// <summary>
        /// NONE returns false before any lookup. Any other ID that is not a dictionary key makes
        /// the indexer throw KeyNotFoundException.
        /// </summary>
        private bool IsEnableTalkEventFlag(DataTableTalkEvent.ID talkEventId, TalkEventFlag flag)
        {
            if (DataTableTalkEvent.ID.NONE == talkEventId)
            {
                return false;
            }

            return ((m_talkEventFlagList[(int)talkEventId] & (byte)flag) != 0);
        }

        private void EnableTalkEventFlag(DataTableTalkEvent.ID talkEventId, TalkEventFlag flag)
        {
            if (DataTableTalkEvent.ID.NONE == talkEventId)
            {
                return;
            }

            m_talkEventFlagList[(int)talkEventId] |= (byte)flag;
        }

        private void DisableTalkEventFlag(DataTableTalkEvent.ID talkEventId, TalkEventFlag flag)
        {
            if (DataTableTalkEvent.ID.NONE == talkEventId)
            {
                return;
            }

            // Masks with 255 minus the flag. For Watched the mask is 254, so a byte of 3 becomes
            // 2: bit 0 is cleared and any other bits are kept.
            m_talkEventFlagList[(int)talkEventId] &= (byte)((byte.MaxValue) - (byte)flag);
        }

        public bool IsTalkEventWatched(DataTableTalkEvent.ID talkEventId)
        {
            return IsEnableTalkEventFlag(talkEventId, TalkEventFlag.Watched);
        }

        public void SetTalkEventWatched(DataTableTalkEvent.ID talkEventId, bool bIsWatched = true)
        {
            if (DataTableTalkEvent.ID.NONE == talkEventId)
            {
                return;
            }

            // The flag and the skills change only after the table is confirmed, so nothing changes
            // while the DataTable is not ready.
            if (false == AcquireDataTableReferences())
            {
                return;
            }

            if (bIsWatched)
            {
                EnableTalkEventFlag(talkEventId, TalkEventFlag.Watched);
            }
            else
            {
                DisableTalkEventFlag(talkEventId, TalkEventFlag.Watched);
            }

            // Each non-NONE skill in the event's unlock slots follows bIsWatched, so unwatching an
            // event locks those skills again.
            var playerBasic = CartridgeBase<Core.SaveDataOrganizer>.Instance.saveData.playerBasic;
            DataTableTalkEvent.DataPack data = m_talkEventTable.Data(talkEventId);
            for (int i = 0; i < DataTableExtensions.GetUnlocksSkillIDMaxCount(ref data); ++i)
            {
                DataTableSkill.ID unlockSkillId = DataTableExtensions.GetUnlocksSkillIDAtIndex(ref data, i);
                if (DataTableSkill.ID.NONE != unlockSkillId)
                {
                    playerBasic.SetSkillUnlock(unlockSkillId, bIsWatched);
                }
            }
        }

        /// <summary>
        /// Skips debug events and events hidden from the album, and returns false at the first
        /// remaining event that has not been watched. Returns true when nothing is left to check,
        /// and false when the table is unavailable.
        /// </summary>
        public bool CalcAreAllEventsWatched()
        {
            if (false == AcquireDataTableReferences())
            {
                return false;
            }

            foreach (var talkEventId in m_talkEventIDArray)
            {
                if (DataTableTalkEvent.ID.NONE != talkEventId)
                {
                    DataTableTalkEvent.DataPack data = m_talkEventTable.Data(talkEventId);
                    if (false == data.isDebug && true == data.isDisplayedInAlbum && false == IsTalkEventWatched(talkEventId))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds the stills of watched non-debug events to the caller's list, keeping what is
        /// already there and skipping stills it already holds. Unlike CalcAreAllEventsWatched, this
        /// method does not check the album flag. A null list or an unavailable table leaves the
        /// list unchanged.
        /// </summary>
        public void CalcDeltaUnlockedTalkEventStillList(List<DataTableTalkEventStill.ID> _eventStillList)
        {
            if (null == _eventStillList)
            {
                Debug.LogError($"null _eventStillList!");
                return;
            }

            if (false == AcquireDataTableReferences())
            {
                return;
            }

            foreach (var talkEventId in m_talkEventIDArray)
            {
                if (DataTableTalkEvent.ID.NONE != talkEventId)
                {
                    DataTableTalkEvent.DataPack data = m_talkEventTable.Data(talkEventId);

                    if (false == data.isDebug && true == IsTalkEventWatched(talkEventId))
                    {
                        DataTableTalkEventStill.ID eventStillID = (DataTableTalkEventStill.ID)data.unlocksEventStillID;
                        if (DataTableTalkEventStill.ID.NONE != eventStillID)
                        {
                            if (false == _eventStillList.Contains(eventStillID))
                            {
                                _eventStillList.Add(eventStillID);
                            }
                        }
                    }
                }
            }
        }

        public bool HasReceivedInvertedCurse()
        {
            return IsTalkEventWatched(DataTableTalkEvent.ID.Main15A);
        }


        /// <summary>
        /// One saved entry, where tei is the event ID as an int and tef is its flag byte.
        /// </summary>
        [Serializable]
        private struct TalkEventProgressData
        {
            public int tei;
            public byte tef;
        }
    }
}
