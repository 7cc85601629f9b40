/*
 * Loads the guide prefabs in the background and hands them out by buddy item or by role. Entry
 * starts an unawaited task. The task waits for the minimal boot load and for the DataTable,
 * SoundPlayerGF and WorldObjects instances. It then instantiates every address in guideAddress and
 * stores each IBuddyGuide component by enum index. When every instantiation has completed, seven
 * slots are mapped to buddy item IDs and the cartridge marks itself ready.
 */
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Collections.Generic;
using System.Threading;

namespace App.Core {
    public class GuideManager : CartridgeBase<GuideManager> {
        /// <summary>
        /// Each value indexes both guideAddress and m_guide, so entries must stay in the same order
        /// as the address strings; MAX is the slot count, not a guide.
        /// </summary>
        private enum GUIDE : int {
            GUIDE_PRE_GIMMICK_GUID_001 = 0,
            GUIDE_PRE_GIMMICK_GUID_031,
            GUIDE_PRE_GIMMICK_GUID_041,
            GUIDE_PRE_GIMMICK_GUID_051,
            GUIDE_PRE_GIMMICK_GUID_061,
            GUIDE_PRE_GIMMICK_GUID_081,
            GUIDE_PRE_GIMMICK_GUID_091,
            GUIDE_BUDDYBACTIONGUIDE,
            GUIDE_BUDDYCPREACTIONGUID,
            MAX,
        };

        /// <summary>
        /// The declared size GUIDE.MAX makes the compiler reject an initializer with more or fewer
        /// strings than enum entries, but it cannot check that the order matches.
        /// </summary>
        readonly string[] guideAddress = new string[( int )GUIDE.MAX] {
            "GUIDE_PRE_GIMMICK_GUID_001",
            "GUIDE_PRE_GIMMICK_GUID_031",
            "GUIDE_PRE_GIMMICK_GUID_041",
            "GUIDE_PRE_GIMMICK_GUID_051",
            "GUIDE_PRE_GIMMICK_GUID_061",
            "GUIDE_PRE_GIMMICK_GUID_081",
            "GUIDE_PRE_GIMMICK_GUID_091",
            "GUIDE_BUDDYBACTIONGUIDE",
            "GUIDE_BUDDYCPREACTIONGUID",
        };

        Dictionary<DataTableBuddyItem.ID, GuideBuddyAAction> m_buddyAItems = new();
        IBuddyGuide[] m_guide = new IBuddyGuide[( int )GUIDE.MAX];

        public override void Entry(GameFrame gameFrame) {
            AsyncLoadSetting( GameFrame.appCoreCancelToken ).Forget();
        }

        public override void Remove() {
        }

        async UniTaskVoid AsyncLoadSetting( CancellationToken ctoken ) {
            await UniTask.WaitUntil( () => PersistentUIControllerGF.IsBootMinimalLoadComplete, PlayerLoopTiming.LastUpdate );
            await UniTask.WaitUntil( () => CartridgeBase<DataTable>.isInstancing && CartridgeBase<SoundPlayerGF>.isInstancing && CartridgeBase<WorldObjects>.isInstancing, PlayerLoopTiming.LastUpdate );

            int loadCount = 0;
            for ( int i = 0; i < (int)GUIDE.MAX; ++i ) {
                // The for variable is shared by all iterations, so the callback captures this
                // per-iteration copy; capturing i would see its value after the loop has ended.
                int idx = i;
                ++loadCount;
                // If a load fails, r.Result is null; the slot stays empty and the counter is still
                // decremented, so the wait below finishes.
                Addressables.InstantiateAsync( guideAddress[i], Vector3.zero, Quaternion.identity ).Completed += ( r ) => {
                    GameObject obj = r.Result;
                    if ( r.Status == AsyncOperationStatus.Succeeded && obj != null ) {
                        obj.SetActive( false );
                        this.m_guide[idx] = obj.GetComponent<IBuddyGuide>();
                        // Each guide is kept inactive under the GameFrame object's transform until
                        // a caller uses it.
                        obj.transform.SetParent( SingletonBehaviour<GameFrame>.instance.transform );
                    }
                    --loadCount;
                };
            }

            await UniTask.WaitUntil( () => loadCount == 0, PlayerLoopTiming.LastUpdate );

            m_buddyAItems.Add( DataTableBuddyItem.ID.Bomb, (GuideBuddyAAction)m_guide[( int )GUIDE.GUIDE_PRE_GIMMICK_GUID_001] );
            m_buddyAItems.Add( DataTableBuddyItem.ID.Shield, (GuideBuddyAAction)m_guide[( int )GUIDE.GUIDE_PRE_GIMMICK_GUID_031] );
            m_buddyAItems.Add( DataTableBuddyItem.ID.Decoy, (GuideBuddyAAction)m_guide[( int )GUIDE.GUIDE_PRE_GIMMICK_GUID_041] );
            m_buddyAItems.Add( DataTableBuddyItem.ID.Spike, (GuideBuddyAAction)m_guide[( int )GUIDE.GUIDE_PRE_GIMMICK_GUID_051] );
            m_buddyAItems.Add( DataTableBuddyItem.ID.Mine, (GuideBuddyAAction)m_guide[( int )GUIDE.GUIDE_PRE_GIMMICK_GUID_061] );
            m_buddyAItems.Add( DataTableBuddyItem.ID.TimeBomb, (GuideBuddyAAction)m_guide[( int )GUIDE.GUIDE_PRE_GIMMICK_GUID_081] );
            m_buddyAItems.Add( DataTableBuddyItem.ID.RecoveryPotion, (GuideBuddyAAction)m_guide[( int )GUIDE.GUIDE_PRE_GIMMICK_GUID_091] );

            base.SetReady();
        }

        /// <summary>
        /// Indexes the dictionary directly, so it throws KeyNotFoundException before loading
        /// finishes or for any ID other than the seven mapped above.
        /// </summary>
        public GuideBuddyAAction GetBuddyAGuide( DataTableBuddyItem.ID id ) {
            return m_buddyAItems[id];
        }
        /// <summary>
        /// Both properties read m_guide directly and return null while the load task has not yet
        /// filled the slot.
        /// </summary>
        public GuideBuddyBAction buddyBAction => (GuideBuddyBAction)m_guide[( int )GUIDE.GUIDE_BUDDYBACTIONGUIDE];
        public GuideBuddyCPreAction buddyCPreAction => (GuideBuddyCPreAction)m_guide[( int )GUIDE.GUIDE_BUDDYCPREACTIONGUID];
    }
}
