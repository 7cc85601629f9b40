/*
 * Base for the equipment detail panes. During OnCreate it fetches the GameManager cartridge and
 * creates the serialized weapon section against the master equipment panel, then exposes both to
 * subclasses. ClearCache forwards to the overridable DoClearCache, which subclasses extend while
 * calling the base so the weapon section cache is still cleared.
 */
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;
using UniTask = Cysharp.Threading.Tasks.UniTask;

namespace App
{
    public abstract class UXHEquipmentDetailPaneBase : UXSlaveDetailPane<UXHEquipmentTopPanel>
    {
        private GameManager m_gameManager;

        [SerializeField]
        private UXHEquipmentDetailWeaponBaseSection m_weaponSection;
 
        public void ClearCache()
        {
            DoClearCache();
        }

        protected virtual void DoClearCache()
        {
            WeaponSection.ClearCache();
        }

        /// <summary>
        /// Null before OnCreate and after DoDispose.
        /// </summary>
        protected GameManager GameManager => m_gameManager;

        protected UXHEquipmentDetailWeaponBaseSection WeaponSection => m_weaponSection;

        protected override void OnCreate()
        {
            base.OnCreate();

            m_gameManager = GameFrame.GetCartridge<GameManager>();

            m_weaponSection.Create(Master);
        }

        protected override void DoDispose()
        {
            if (null != m_weaponSection) {
                m_weaponSection.Dispose();
                m_weaponSection = null;
            }

            m_gameManager = null;

            base.DoDispose();
        }
    }
}
