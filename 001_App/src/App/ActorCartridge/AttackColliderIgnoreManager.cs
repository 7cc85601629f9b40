/*
 * Keeps a fixed pool of timed entries recording attack colliders whose hits should currently be
 * ignored. Initialize must run first so every slot reads as free (colliderID -1). Register fills
 * the first free slot, Update counts each live timer down and frees expired slots, and Contains
 * checks a new hit against the live entries.
 */
using UnityEngine;
using Unity.Burst;
using Unity.Mathematics;

namespace App.ActorCartridge
{
    
    public class AttackColliderIgnoreManager
    {
        /// <summary>
        /// Pool capacity; when all 32 slots are live, Register stores nothing for the new entry.
        /// </summary>
        private const int kIgnoreWorkMax = 32;

        public struct Work
        {
            public int colliderID;
            public float ignoreTimer;
            public ActPlaybackAttackCollider.Group groupID;
            public int actPublishCount;
            public int actorUniqID;
        }
        private Work[] m_work = new Work[kIgnoreWorkMax];

        public void Initialize()
        {
            for (int index = 0; index < kIgnoreWorkMax; ++index)
            {
                m_work[index].colliderID = -1;
                m_work[index].ignoreTimer = 0f;
                m_work[index].groupID = ActPlaybackAttackCollider.Group.OutGroup;
            }
        }

        public void Update(float deltaTime)
        {
            for (int index = 0; index < kIgnoreWorkMax; ++index)
            {
                if (m_work[index].colliderID != -1)
                {
                    // Example: a lifetime of 0.5 with a deltaTime of about 0.0167 frees the slot
                    // after roughly 30 updates.
                    m_work[index].ignoreTimer -= deltaTime;
                    if (m_work[index].ignoreTimer <= 0f)
                    {
                        m_work[index].colliderID = -1;
                        // Resetting the group to OutGroup stops a freed slot from matching grouped
                        // lookups in Contains, which do not check colliderID.
                        m_work[index].groupID = ActPlaybackAttackCollider.Group.OutGroup;
                    }
                }
            }
        }

        public bool Contains(int colliderID, ActPlaybackAttackCollider.Group groupID, int actPublishCount, int actorUniqID)
        {
            // An OutGroup query matches by collider alone, so colliderID 5 matches any live slot
            // holding 5, whatever its group.
            if (groupID == ActPlaybackAttackCollider.Group.OutGroup)
            {
                for (int index = 0; index < kIgnoreWorkMax; ++index)
                {
                    if (m_work[index].colliderID == colliderID)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // A grouped query ignores colliderID and matches on group, publish count and actor
                // together.
                for (int index = 0; index < kIgnoreWorkMax; ++index)
                {
                    if ((m_work[index].groupID == groupID) &&
                        (m_work[index].actPublishCount == actPublishCount) &&
                        (m_work[index].actorUniqID == actorUniqID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void Register(int colliderID, ActPlaybackAttackCollider.Group groupID, int actPublishCount, int actorUniqID, float lifetime)
        {
            // A non-positive lifetime stores nothing, since Update would free the slot on its next
            // call anyway.
            if (lifetime <= 0f)
            {
                return;
            }

            for (int index = 0; index < kIgnoreWorkMax; ++index)
            {
                if (m_work[index].colliderID == -1)
                {
                    m_work[index].colliderID = colliderID;
                    m_work[index].ignoreTimer = lifetime;
                    m_work[index].groupID = groupID;
                    m_work[index].actPublishCount = actPublishCount;
                    m_work[index].actorUniqID = actorUniqID;
                    return;
                }
            }
        }
    }
}
