/*
 * Equips the player actor with one right-hand weapon actor chosen from the saved current weapon
 * level and keeps its visibility synced with visibleWeapon each frame. SetupTask replaces the
 * weapon only when its actor ID has changed. It then binds the weapon to the actor's secondary
 * animation and right item bone, and registers a removal hook for drama actors that clears the
 * weapon.
 */
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.Setup
{
    public class ActorSetupPlayer : IActorSetup
    {
        #region Members

        Actor m_weaponActor;
        /// <summary>
        /// ID of the weapon in m_weaponActor, kept so the replaced weapon's cache can be deleted
        /// after its successor is created.
        /// </summary>
        DataTableActor.ID m_weaponID = DataTableActor.ID.NONE;

        #endregion

        #region Properties

        public bool isBusy { get; set; }
        public bool visibleWeapon { get; set; } = true;

        #endregion

        #region Private Methods

        public async UniTask SetupTask( Actor actor )
        {
            isBusy = true;

            await UniTask.WaitUntil(()=>GameFrame.IsAllReady());

            DataTableWeaponLevel.DataPack weaponLevelData = SaveDataOrganizer.Instance.saveData.playerBasic.GetCurrentWeaponLevelData();

            if ( m_weaponActor == null || ( m_weaponActor != null &&  m_weaponActor.actorID != (DataTableActor.ID)weaponLevelData.actorID ) )
            {
                // The old weapon and its ID are held so the old weapon is removed, and its cache
                // deleted, only after the replacement has been created.
                var oldWeapon    = m_weaponActor;
                var oldID        = m_weaponID;

                await UniTask.Yield();

                m_weaponActor = await ActorManager.Instance.CreateActor( (DataTableActor.ID)weaponLevelData.actorID, actor.dramaActor );
                m_weaponID    = (DataTableActor.ID)weaponLevelData.actorID;

                if ( oldWeapon != null )
                {
                    ActorManager.Instance.RemoveActor(oldWeapon, false);
                    ActorManager.Instance.DeleteCache(oldID);
                }
            }

            // This binding and the bone attachment below run on every setup, whether the weapon is
            // new or reused.
            actor.secondaryAnimation.matItemR  = m_weaponActor.mainRenderer.material;
            actor.secondaryAnimation.meshItemR = m_weaponActor.mainRenderer.gameObject;


            // 2025.03.31 원버스터 강화 무기 설정에 따라 무기 메시 적용
            bool isStrongWeaponMesh = SaveDataOrganizer.Instance.saveData.HasReceivedInvertedCurse;
            // PartsHide1 is always set to true, while PartsHide2 follows HasReceivedInvertedCurse
            // from the save data.
            bool isNormalWeaponMesh = true;
            ( actor.secondaryAnimation as SecondaryAnimation_char).PartsHide1 = isNormalWeaponMesh;
            ( actor.secondaryAnimation as SecondaryAnimation_char).PartsHide2 = isStrongWeaponMesh;

            m_weaponActor.transform.SetParent(actor.boneCollection.GetBone(DataTableBoneCollection.ID.R_ITEM));
            m_weaponActor.transform.localScale = Vector3.one;
            m_weaponActor.transform.localPosition = Vector3.zero;
            m_weaponActor.transform.localRotation = Quaternion.identity;
            m_weaponActor.SetActive(visibleWeapon);

            if ( actor.dramaActor )
            {
                actor.onRemoveActor += RemoveFromDramaActor;
            }

            isBusy = false;
        }

        public void RemoveFromDramaActor( Actor actor, bool isSystemRemove )
        {
            ClearEquip(actor);
            actor.onRemoveActor -= RemoveFromDramaActor;
        }

        void IActorSetup.Update(float deltaTime)
        {
            // Compares safetyActive with visibleWeapon and calls SetActive only on a mismatch.
            if ( m_weaponActor != null && m_weaponActor.safetyActive != visibleWeapon )
            {
                m_weaponActor.SetActive(visibleWeapon);
            }
        }

        /// <summary>
        /// Removes the weapon without deleting its cache and leaves m_weaponID unchanged.
        /// </summary>
        public void ClearEquip( Actor actor )
        {
            if ( m_weaponActor != null )
            {
                m_weaponActor.SetActive(false);

                actor.secondaryAnimation.matItemR  = null;
                actor.secondaryAnimation.meshItemR = null;

                ActorManager.Instance.RemoveActor(m_weaponActor, false);
                m_weaponActor = null;
            }
        }

        #endregion

        #region Properties

        public Actor weaponActor => m_weaponActor;

        #endregion
    }
}
