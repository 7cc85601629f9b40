/*
 * Registers an actor's game object with the `WorldObjects` registry under its object type on
 * Awake, and unregisters it on destroy. Both steps are skipped when the parent is an
 * `ActorManager` cache node. `isWorldObject` is true while a registry node is held, which is what
 * `EffectController` checks. A bit set of inactive reasons drives the GameObject's active state,
 * which is on only while no reason is set. Section numbers limit where the object belongs.
 * `GetSectionArea` finds a section from zone colliders around a point.
 */
namespace App
{
    using App.ActorCartridge;
    using App.Core;
    using Rensaren.GameFrame;
    using System.Collections.Generic;
    using UnityEngine;

    [AddComponentMenu("App/Launcher/Cartridge/WorldObject")]
    public class WorldObject : LauncherWakeupCartridgeBase<WorldObject>
    {
        public static readonly float OFFSET_HEIGHT = 10f;
        public static readonly float CHECK_HEIGHT = 50f;
        /// <summary>
        /// Registry node returned by `WorldObjects.RegisterObject`. Its non-null state is what
        /// `isWorldObject` reports.
        /// </summary>
        private System.Collections.Generic.LinkedListNode<Actor> m_worldObjectNode;
        /// <summary>
        /// Bit set of `INACTIVE_TYPE` reasons. Zero means active.
        /// </summary>
        private uint m_inactiveFlag;
        /// <summary>
        /// Accumulates every reason set while the object is inactive, and resets to zero once it
        /// becomes active again.
        /// </summary>
        private uint m_beforeFlag;
        [Header("距離によるfarclipを有効にする"), SerializeField]
        private bool m_checkFarClip;
        [Header("プレイヤーがいるエリアでのみアクティブにする"), SerializeField]
        private bool m_samePlayerArea;
        [SerializeField]
        private DataTableWorldObject.ID m_objectType = DataTableWorldObject.ID.NONE;
        /// <summary>
        /// -1 means the object is not tied to any section. See `CheckSection`.
        /// </summary>
        [SerializeField]
        private int m_sectionNo = -1;

        protected override void Awake()
        {
            base.Awake();
            // Objects parked under a cache node are not registered. `RemoveObject` applies the
            // same test, so registration and removal stay paired.
            if (!CartridgeBase<ActorManager>.Instance.IsCacheNode(base.transform.parent))
            {
                this.RegisterObject();
            }
        }

        public bool CheckGround()
        {
            Vector3 origin = base.transform.position;
            // Example: an object at y = 3 passes an origin at y = 13 to the raycast, along with
            // `CHECK_HEIGHT`.
            origin.y += OFFSET_HEIGHT;
            return MissionActorPositioning.Raycast(base.gameObject, origin, CHECK_HEIGHT);
        }

        public bool CheckSection(List<int> sectionNoList)
        {
            bool inSection = false;
            // An object with no section belongs everywhere, even for an empty list.
            if (this.m_sectionNo == -1)
            {
                return true;
            }
            using (List<int>.Enumerator enumerator = sectionNoList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int current = enumerator.Current;
                    // A -1 entry in the list matches any section. Example: own section 2 with list
                    // [1,3] gives false, while [1,-1] gives true. An empty list gives false.
                    if ((current == -1) || (this.m_sectionNo == current))
                    {
                        inSection = true;
                        break;
                    }
                }
            }
            return inSection;
        }

        public bool ChkInactive(INACTIVE_TYPE flag)
        {
            // True if any bit of `flag` is set. `NONE` always gives false.
            return ((this.m_inactiveFlag & (uint)flag) != 0);
        }

        public static int GetSectionArea(GameObject gameObject)
        {
            Vector3 center = gameObject.transform.position;
            int mask = (int)ConstSettings.LayerBit.ZoneEvent;
            // Holds at most 16 hits. Overlaps beyond that are dropped by `OverlapSphereNonAlloc`.
            Collider[] results = new Collider[0x10];
            // Radius-1 sphere on the ZoneEvent mask. Trigger colliders are included, since zone
            // colliders are usually triggers.
            int length = Physics.OverlapSphereNonAlloc(center, 1f, results, mask, QueryTriggerInteraction.Collide);
            if (length <= 0)
            {
                return -1;
            }
            for (int i = 0; i < length; i++)
            {
                int sectionNo;
                SectionArea sectionArea;
                Collider col = results[i];
                GameObject go = col.transform.gameObject;
                AcrossStageSection acsSection = null;
                bool hasSectionArea = go.TryGetComponent<SectionArea>(out sectionArea);
                // A `SectionArea` on the same object takes precedence over an
                // `AcrossStageSection`.
                if (hasSectionArea)
                {
                    sectionNo = sectionArea.sectionNo;
                }
                else if (go.TryGetComponent<AcrossStageSection>(out acsSection))
                {
                    sectionNo = acsSection.param.sectNo;
                }
                else
                {
                    sectionNo = -1;
                }
                // The first hit, in the order the physics query returns them, with a section other
                // than -1 wins. Colliders without either component are skipped.
                if (sectionNo != -1)
                {
                    return sectionNo;
                }
            }
            return -1;
        }

        public void RegisterObject()
        {
            WorldObjects cartridge = GameFrame.GetCartridge<WorldObjects>();
            Actor actor = base.gameObject.GetComponent<Actor>();
            this.m_worldObjectNode = cartridge.RegisterObject(this.m_objectType, actor);
        }

        public void RemoveObject()
        {
            WorldObjects instance = CartridgeBase<WorldObjects>.Instance;
            // Clearing the node makes `isWorldObject` false and makes repeated calls do nothing.
            if (!CartridgeBase<ActorManager>.Instance.IsCacheNode(base.transform.parent) && (this.m_worldObjectNode != null))
            {
                instance.RemoveObject(this.m_objectType, this.m_worldObjectNode);
                this.m_worldObjectNode = null;
            }
        }

        public void SetInactive(INACTIVE_TYPE flag, bool sw)
        {
            if (sw)
            {
                this.m_inactiveFlag |= (uint)flag;
            }
            else
            {
                this.m_inactiveFlag &= ~(uint)flag;
            }
            // Example: setting `FAR_CLIP` then `TALK_EVENT` gives flags 3 and before-flags 3.
            // Clearing `FAR_CLIP` leaves flags 1 and before-flags 3. Clearing `TALK_EVENT` makes
            // flags 0 and resets before-flags to 0.
            if (this.IsActive())
            {
                this.m_beforeFlag = 0;
            }
            else
            {
                this.m_beforeFlag |= this.m_inactiveFlag;
            }
            // `SetActive` is called only when the desired state differs from the current one.
            if (this.IsActive() != base.gameObject.activeSelf)
            {
                base.gameObject.SetActive(this.IsActive());
            }
        }

        public void SetSectionNo(int sectionNo)
        {
            this.m_sectionNo = sectionNo;
        }

        protected override void OnDestroy()
        {
            // Unregisters before the base teardown, so the registry drops the node while this
            // component still exists.
            this.RemoveObject();
            base.OnDestroy();
        }

        public bool IsActive()
        {
            return (this.m_inactiveFlag == 0);
        }

        public bool isWorldObject =>
            (this.m_worldObjectNode != null);

        public DataTableWorldObject.ID objectType
        {
            get => 
                this.m_objectType;
            set => 
                this.m_objectType = value;
        }

        public int sectionNo =>
            this.m_sectionNo;

        public bool checkFarClip =>
            this.m_checkFarClip;

        public bool samePlayerArea =>
            this.m_samePlayerArea;

        /// <summary>
        /// Values are distinct bits, so several inactive reasons can be held at once.
        /// </summary>
        public enum INACTIVE_TYPE
        {
            NONE,
            TALK_EVENT = 1,
            FAR_CLIP = 2,
            STAGE_SECTION = 4,
            SCRIPT = 8
        }
    }
}
