/*
 * Weapon detail pane that forwards the weapon ID, delta mode and target-level requests to its
 * weapon section, read as a UXHEquipmentDetailWeaponFocalSection. The as-cast yields null for any
 * other section type, so the delta-mode and level members need the serialized section to be a
 * focal section. Initialization waits, polled once per Update, until the weapon section reports
 * that it is created.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public sealed class UXHEquipmentWeaponDetailPane : UXHEquipmentDetailPaneBase
    {
        private UXHEquipmentDetailWeaponFocalSection WeaponFocalSection => WeaponSection as UXHEquipmentDetailWeaponFocalSection;

        public bool IsDefaultDeltaMode
        {
            get { return WeaponFocalSection.IsDefaultDeltaMode; }
            set { WeaponFocalSection.IsDefaultDeltaMode = value; }
        }

        public DataTableWeapon.ID TargetWeaponID
        {
            get { return WeaponSection.TargetWeaponID; }
            set { WeaponSection.TargetWeaponID = value; }
        }

        public void RequestOverwriteTargetLevel(DataTableWeaponLevel.ID _eTargetLevelID)
        {
            WeaponFocalSection.RequestOverwriteTargetLevel(_eTargetLevelID);
        }

        public void RequestRevertTargetLevelToDefault()
        {
            WeaponFocalSection.RequestRevertTargetLevelToDefault();
        }

        protected override Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

        private async UniTask AsyncInit(CancellationToken _cancellationToken)
        {
            await UniTask.WaitUntil(() => {
                return WeaponSection.IsCreated;
            }, PlayerLoopTiming.Update);
        }
    }
}
