/*
 * Equips buddy actors with weapon actors chosen from the saved buddy weapon level and keeps their
 * visibility in step each frame. SetupTask acts only on the two buddy IDs in its map and first
 * waits for the game frame to be ready. It looks up the weapon level row and replaces the
 * right-hand weapon when its actor ID has changed. When the row names a second weapon it also
 * creates a left-hand one, attaching the weapons to item bones and to the actor's secondary
 * animation. Update hides weapons during some attack acts or when their bone is scaled near zero.
 * Removing a drama actor clears its equipment.
 */
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App.Setup
{
    public class ActorSetupBuddy : IActorSetup
    {
        #region Fields

        /// <summary>
        /// Maps actor IDs to buddy types; SetupTask leaves any actor not listed here untouched.
        /// </summary>
        readonly Dictionary<DataTableActor.ID, BuddyType> m_dictionary = new Dictionary<DataTableActor.ID, BuddyType>
        {
            { DataTableActor.ID.BUDDY_A  , BuddyType.A    },
            { DataTableActor.ID.BUDDY_B  , BuddyType.B    },
        };

        Actor m_weaponActorR;
        Actor m_weaponActorL;
        Actor m_actor;

        #endregion

        #region Properties

        /// <summary>
        /// True only while SetupTask is running for a mapped buddy.
        /// </summary>
        public bool isBusy { get; set; }
        /// <summary>
        /// Read at setup and on every Update; when false, Update forces both weapons inactive.
        /// </summary>
        public bool visibleWeapon { get; set; }

        #endregion

        #region Private Methods

        public async UniTask SetupTask( Actor actor )
        {
            BuddyType buddyType;
            if ( m_dictionary.TryGetValue(actor.actorID, out buddyType) )
            {
                isBusy = true;

                await UniTask.WaitUntil(()=>GameFrame.IsAllReady());

                var playerBasic = SaveDataOrganizer.Instance.saveData.playerBasic;
                Weapon weapon = playerBasic.GetBuddyWeapon(buddyType);

                DataTableWeaponLevel.DataPack weaponLevelData = DataTable.Instance.GetTable<DataTableWeaponLevel>().Data(weapon.currentLevel);
                
                // A new right weapon is created only when none exists or its ID differs from the
                // row's actorID. The old one is removed first, and its cache is deleted by its own
                // ID. When the ID matches, the existing actor is reused and only rebound below.
                if ( m_weaponActorR == null || ( m_weaponActorR != null && (int)m_weaponActorR.actorID != weaponLevelData.actorID ))
                {
                    // 기존 무기 제거
                    if ( m_weaponActorR != null )
                    {
                        var id = m_weaponActorR.actorID;

                        var actorManager = ActorManager.Instance;
                        actorManager.RemoveActor(m_weaponActorR, false);
                        actorManager.DeleteCache(id);
                    }

                    // 무기 생성
                    m_weaponActorR = await ActorManager.Instance.CreateActor((DataTableActor.ID)weaponLevelData.actorID, actor.dramaActor);
                }

                // This binding and reparenting run on every setup, whether the weapon is new or
                // reused, so the weapon sits on the R_ITEM bone at unit scale with zero offset.
                actor.secondaryAnimation.matItemR = m_weaponActorR.mainRenderer.material;
                actor.secondaryAnimation.meshItemR = m_weaponActorR.mainRenderer.gameObject;

                m_weaponActorR.transform.SetParent(actor.boneCollection.GetBone(DataTableBoneCollection.ID.R_ITEM));
                m_weaponActorR.transform.localScale = Vector3.one;
                m_weaponActorR.transform.localPosition = Vector3.zero;
                m_weaponActorR.transform.localRotation = Quaternion.identity;
                m_weaponActorR.SetActive(visibleWeapon);

                // A second weapon is handled only when actorID2 is not 1225125243; otherwise any
                // existing left weapon is kept as it is.
                if( weaponLevelData.actorID2 != 1225125243 )
                {
                    if ( m_weaponActorL == null || ( m_weaponActorL != null && (int)m_weaponActorL.actorID != weaponLevelData.actorID2 ))
                    {
                        // 기존 무기 제거
                        if ( m_weaponActorL != null )
                        {
                            var id = m_weaponActorL.actorID;
                            var actorManager = ActorManager.Instance;
                            actorManager.RemoveActor(m_weaponActorL, false);
                            actorManager.DeleteCache(id);
                        }

                        // 무기 생성
                        m_weaponActorL = await ActorManager.Instance.CreateActor((DataTableActor.ID)weaponLevelData.actorID2, actor.dramaActor);

			            // The left weapon is bound and reparented only when it was just created; a
			            // reused left weapon keeps its earlier binding.
			            actor.secondaryAnimation.matItemL = m_weaponActorL.mainRenderer.material;
                        actor.secondaryAnimation.meshItemL = m_weaponActorL.mainRenderer.gameObject;
			            m_weaponActorL.transform.SetParent(actor.boneCollection.GetBone(DataTableBoneCollection.ID.L_ITEM));
                        m_weaponActorL.transform.localScale = Vector3.one;
                        m_weaponActorL.transform.localPosition = Vector3.zero;
                        m_weaponActorL.transform.localRotation = Quaternion.identity;
                        m_weaponActorL.SetActive(visibleWeapon);
                    }
                }



                // Drama actors get a removal hook so their weapons are cleared when they are
                // removed; the hook unsubscribes itself.
                if ( actor.dramaActor )
                {
                    actor.onRemoveActor += RemoveFromDramaActor;
                }

                m_actor = actor;

                isBusy = false;
            }
        }

        /// <summary>
        /// bUseActive1 drives the left weapon and bUseActive2 the right. Both are turned off while
        /// BUDDY_A plays any of its three BUDDY_ATTACK_01 acts.
        /// </summary>
        void IActorSetup.Update(float deltaTime)
        {
            bool bUseActive1 = true;
            bool bUseActive2 = true;

            if ( m_actor != null && m_actor.actorID == DataTableActor.ID.BUDDY_A)
            {
                bool isBuddyAttact = 
                    m_actor.actPlayback.activeActID == DataTableAct.ID.BUDDY_ATTACK_01 ||
                    m_actor.actPlayback.activeActID == DataTableAct.ID.BUDDY_ATTACK_01_Level2 ||
                    m_actor.actPlayback.activeActID == DataTableAct.ID.BUDDY_ATTACK_01_Level3;
                if ( isBuddyAttact )
                {
                    bUseActive1 = false;
                    bUseActive2 = false;
                }
            }
            
            // A bone scaled near zero hides its weapon. A sqrMagnitude below 0.01 means a scale
            // length under 0.1; for example, a uniform scale of 0.05 gives 3 × 0.0025 = 0.0075.
            if ( m_weaponActorL != null )
            {
                if ( m_weaponActorL.transform.parent.localScale.sqrMagnitude < 0.01f )
                {
                    bUseActive1 = false;
                }
            }
            
            if ( m_weaponActorR != null )
            {
                if (m_weaponActorR.transform.parent.localScale.sqrMagnitude < 0.01f)
                {
                    bUseActive2 = false;
                }
            }
            
            // SetActive is called only when the current state differs, so steady frames make no
            // changes.
            if ( visibleWeapon )
            {
                if ( m_weaponActorL != null && m_weaponActorL.gameObject.activeSelf != bUseActive1 )
                {
                    m_weaponActorL.SetActive(bUseActive1);
                }
                
                if ( m_weaponActorR != null && m_weaponActorR.gameObject.activeSelf != bUseActive2 )
                {
                    m_weaponActorR.SetActive(bUseActive2);
                }
            }
            else
            {
                if ( m_weaponActorL != null && m_weaponActorL.gameObject.activeSelf )
                {
                    m_weaponActorL.SetActive(false);
                }
                
                if ( m_weaponActorR != null && m_weaponActorR.gameObject.activeSelf )
                {
                    m_weaponActorR.SetActive(false);
                }
            }
        }

        public void RemoveFromDramaActor( Actor actor, bool isSystemRemove )
        {
            ClearEquip(actor);
            actor.onRemoveActor -= RemoveFromDramaActor;
        }

        /// <summary>
        /// Removes both weapons without deleting their caches, unlike the replacement path in
        /// SetupTask, then detaches them from the actor's secondary animation.
        /// </summary>
        public void ClearEquip( Actor actor )
        {
            if ( m_weaponActorR != null )
            {
                m_weaponActorR.SetActive(false);
                ActorManager.Instance.RemoveActor(m_weaponActorR, false);
            }

            if ( m_weaponActorL != null )
            {
                m_weaponActorL.SetActive(false);
                ActorManager.Instance.RemoveActor(m_weaponActorL, false);
            }
            
            m_weaponActorR = null;
            m_weaponActorL = null;
            actor.secondaryAnimation.matItemR = null;
            actor.secondaryAnimation.meshItemR = null;
            actor.secondaryAnimation.matItemL = null;
            actor.secondaryAnimation.meshItemL = null;
        }

        #endregion
        
        #region Properties
        
        public Actor weaponActorL => m_weaponActorL;
        public Actor weaponActorR => m_weaponActorR;

        #endregion
    }
}
