/*
 * Limits how many mid-boss attacks can run at once by using a fixed pool of tickets. A caller
 * takes a ticket with RequestCheckOutMidbossAttackTicket and receives null when every ticket is
 * out. It frees the ticket by handing the same object back through RecallMidbossAttackTicket. The
 * pool is built once in the constructor with App.Constants.MaxMidbossAttackTicketCount tickets.
 * Dispose drops the pool, and after that the properties and requests can no longer be used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミッション：アタック権（中ボス等が銃を連発しない為の入場券）マネージャー
/// </summary>
public sealed class MissionAttackTicketManager : IDisposable
{
    private TicketList m_midBossAttackTicketList = null;

    /// <summary>
    /// FreeCount walks the whole pool on every read, so each of these properties costs one pass
    /// over the tickets.
    /// </summary>
    public bool CanCheckOutMidbossAttackTicket { get { return m_midBossAttackTicketList.FreeCount > 0; } }

    public int MidbossAttackTicketFreeCount { get { return m_midBossAttackTicketList.FreeCount; } }

    /// <summary>
    /// 券を入手リクエスト
    /// </summary>
    public Ticket RequestCheckOutMidbossAttackTicket()
    {
        return m_midBossAttackTicketList.RequestCheckOut();
    }

    /// <summary>
    /// チケットを返却する
    /// </summary>
    /// <param name="_ticket"></param>
    public void RecallMidbossAttackTicket(Ticket _ticket)
    {
        m_midBossAttackTicketList.Recall(_ticket);
    }

    public MissionAttackTicketManager()
    {
        // 今は中ボスの分しかない
        const int kFixMidBossTicketCount = App.Constants.MaxMidbossAttackTicketCount;
        // TicketList logs a negative count and treats it as zero, which gives a pool where every
        // request returns null.
        m_midBossAttackTicketList = new TicketList(kFixMidBossTicketCount);
    }

    public void Dispose()
    {
        // The null check makes a second Dispose call do nothing.
        if (null != m_midBossAttackTicketList)
        {
            m_midBossAttackTicketList.Dispose();
            m_midBossAttackTicketList = null;
        }
    }

    public class Ticket
    {
        private uint m_uID = 0;

        public uint ID { get { return m_uID; } }

        private bool m_bIsCheckedOut = false;
        
        public bool IsCheckedOut { get { return m_bIsCheckedOut; } set { m_bIsCheckedOut = value; } }

        public Ticket(uint _uID)
        {
            m_uID = _uID;
            m_bIsCheckedOut = false;
        }
    }

    private class TicketList : IDisposable
    {
        private uint m_uTicketIDCounter = 0;

        private List<Ticket> m_ticketList = null;
        /// <summary>
        /// Returns the current counter and then advances it, so a new pool of three gets IDs 0, 1
        /// and 2. When the counter is at uint.MaxValue, that value is still returned, an error is
        /// logged and counting restarts at 0.
        /// </summary>
        private uint GenerateTicketID()
        {
            uint uTicketID = m_uTicketIDCounter;
            if (uint.MaxValue == uTicketID)
            {
                Debug.LogError("Ticket ID reset!");
                m_uTicketIDCounter = 0;
            }
            else
            {
                m_uTicketIDCounter++;
            }

            return uTicketID;
        }

        public int FreeCount
        {
            get
            {
                int nFreeCount = 0;

                for (int i = 0; i < m_ticketList.Count; i++)
                {
                    if (!m_ticketList[i].IsCheckedOut)
                        nFreeCount++;
                }

                return nFreeCount;
            }
        }

        /// <summary>
        /// 券を入手リクエスト
        /// </summary>
        public Ticket RequestCheckOut()
        {
            // Hands out the first free ticket in list order. Ticket is a class, so the caller
            // receives the pool's own instance, and its checked-out flag is what FreeCount counts.
            for (int i = 0; i < m_ticketList.Count; i++)
            {
                if (!m_ticketList[i].IsCheckedOut)
                {
                    //--- 即時チェックアウト
                    Ticket ticketClone = m_ticketList[i];
                    ticketClone.IsCheckedOut = true;

                    return ticketClone;
                }
            }

            return null;
        }

        /// <summary>
        /// チケットを返却する
        /// </summary>
        /// <param name="_ticket"></param>
        public void Recall(Ticket _ticket)
        {
            // Matching is by reference, so only an instance from this pool is freed; any other
            // ticket, including null, is ignored without a log.
            for (int i = 0; i < m_ticketList.Count; i++)
            {
                if (_ticket == m_ticketList[i])
                {
                    m_ticketList[i].IsCheckedOut = false;
                    return;
                }
            }
        }

        public TicketList(int _nSize)
        {
            if (_nSize < 0)
            {
                Debug.LogError($"TicketList: Illegal negative value supplied for _nSize: {_nSize} (adjusted to 0)");
                _nSize = 0;
            }

            m_ticketList = new List<Ticket>(_nSize);

            for (int i = 0; i < _nSize; i++)
            {
                m_ticketList.Add(new Ticket(GenerateTicketID()));
            }
        }

        public void Dispose()
        {
            if (null != m_ticketList)
            {
                m_ticketList.Clear();
                m_ticketList = null;
            }
        }
    } // ↑private class TicketList
}
