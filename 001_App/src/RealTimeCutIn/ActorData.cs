/*
 * Spawns and tracks the actors used by real-time cut-ins, with one ActorData per cut-in actor ID
 * kept in ActorDatas. ActorDatas.CreateActor makes an entry on first use and awaits its
 * SetupAsync. SetupAsync waits for the actor manager and spawns the actor. It then turns off the
 * actor's own playback and switches its animator graphs to manual time updates. Finally it hides
 * the actor, parents it under the cut-in root, attaches a lip sync controller and only then marks
 * the entry ready. The camera actor is never spawned here: SetCamera supplies it, GetActor returns
 * it for CAMERA, and Release drops it after releasing every entry.
 */
using Unity.Mathematics;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;

namespace RealTimeCutIn {
    internal class ActorData : RuntimeDataBase {
        // アクターのデータ（ActorData）

        public App.ActorCartridge.Actor actor { get; protected set; }
        /// <summary>
        /// True only when the constructor received an actor. Such an actor is neither replaced by
        /// SetupAsync nor removed through RemoveActor in Release, and Release resets the flag.
        /// </summary>
        private bool isSelf = false;

        public ActorData(App.ActorCartridge.Actor a = null) {
            actor = a;
            if (actor != null) isSelf = true;
        }

        public async UniTask SetupAsync(App.DataTableRealTimeCutInActors.ID actorID) {

            // A supplied actor skips all setup, so IsReady keeps whatever value it already had.
            if (isSelf) return;

            // アクター.
            while (!CartridgeBase<App.Core.ActorManager>.isInstancing) {
                // Polls once per frame until the manager exists, because CreateActor below needs
                // its Instance.
                await UniTask.DelayFrame(0);
            }

            // Removes any actor from an earlier setup of this entry before spawning a replacement.
            Release();
            actor = await CartridgeBase<App.Core.ActorManager>.Instance.CreateActor((App.DataTableActor.ID)actorID, true, true);

            // A failed spawn leaves IsReady false, so GetActor returns null for this ID and
            // IsReadyAll returns false.
            if (actor == null) return;

            // モーションシーケンスから動かす.
            while (!actor.actPlayback.enabled) {
                // Waits for playback to switch on so that the disable below comes after it has
                // been enabled.
                await UniTask.DelayFrame(0);
            }
            actor.actPlayback.enabled = false;

            // In Manual mode the graphs do not advance with game time; they move only when the
            // cut-in code evaluates them.
            actor.animator.playableGraph.SetTimeUpdateMode(UnityEngine.Playables.DirectorUpdateMode.Manual);
            if (actor.animatorSub) {
                actor.animatorSub.playableGraph.SetTimeUpdateMode(UnityEngine.Playables.DirectorUpdateMode.Manual);
            }
            if (actor.navMeshAgent) {
                actor.navMeshAgent.enabled = false;
            }
            // Actors start hidden; ActorDatas.SetActiveAll shows or hides them together.
            actor.SetActive(false);

            // ルートのオブジェクトの下にぶら下げておく.
            if (CartridgeBase<App.Core.WorldObjects>.isInstancing) {
                // Without WorldObjects the actor keeps the parent it was created under.
                actor.transform.SetParent(CartridgeBase<App.Core.WorldObjects>.Instance.cutinRoot.transform);
            }

            // リップシンクの追加.
            await AddLipSyncController(actor);

            // Ready is set only after the lip sync controller exists, so IsReadyAll covers it too.
            IsReady = true;
        }

        public override void Release() {
            // The lip sync controller is removed for supplied actors as well, not only for spawned
            // ones.
            RemoveLipSyncController(actor);

            if (!isSelf && actor != null) {
                var a = actor;
                // Copied to a local because a property cannot be passed by ref.
                CutinUtils.Utils.RemoveActor(ref a);
            }

            actor = null;
            IsReady = false;
            isSelf = false;
        }

        /// <summary>
        /// Assigns the actor's secondary animation through an `as` cast, which gives null when the
        /// type differs. It then waits one frame at a time until the controller reports creation
        /// and parents it under the actor, where RemoveLipSyncController looks it up.
        /// </summary>
        private async UniTask AddLipSyncController(App.ActorCartridge.Actor actor) {
            if (actor != null) {
                var go = new GameObject("LipSyncController");
                var controller = go.AddComponent<LipSyncController>();
                controller.CharacterSecondaryAnimation = (object)actor.secondaryAnimation as SecondaryAnimation_char;
                controller.Create();
                while (!controller.IsCreated) {
                    await UniTask.DelayFrame(1);
                }
                go.transform.SetParent(actor.transform);
            }
        }

        private void RemoveLipSyncController(App.ActorCartridge.Actor actor) {
            if (actor != null) {
                // Inactive children are included because set-up actors are kept inactive.
                var controller = actor.GetComponentInChildren<LipSyncController>(true);
                controller.Dispose();
                controller.gameObject.SafeDestroy();
            }
        }
    }

    /// <summary>
    /// Holds one ActorData per cut-in actor ID, plus the camera actor, which is stored separately.
    /// </summary>
    public class ActorDatas {
        // アクターデータ管理クラス（ActorDatas）

        private System.Collections.Generic.Dictionary<App.DataTableRealTimeCutInActors.ID, ActorData> actors =
            new System.Collections.Generic.Dictionary<App.DataTableRealTimeCutInActors.ID, ActorData>(
                typeof(App.DataTableRealTimeCutInActors.ID).GetEnumValues().Length);

        private App.ActorCartridge.Actor cameraActor = null;

        public void SetCamera(App.ActorCartridge.Actor camera) {
            cameraActor = camera;
        }

        public void Release() {
            ReleaseActors();
            cameraActor = null;
        }

        public async UniTask<App.ActorCartridge.Actor> CreateActor(App.DataTableRealTimeCutInActors.ID actorID) {
            // CAMERA has no entry here; its actor comes only from SetCamera.
            if (actorID == App.DataTableRealTimeCutInActors.ID.CAMERA) {
                return null;
            }

            // 指定のIDの設定がなかったら作る.
            ActorData data = null;
            actors.TryGetValue(actorID, out data);
            // An existing entry is reused, and its SetupAsync replaces the previous actor.
            if (data == null) actors[actorID] = data = new ActorData();

            await data.SetupAsync(actorID);
            return data.actor;
        }

        public App.ActorCartridge.Actor GetActor(App.DataTableRealTimeCutInActors.ID actorID) {
            if (actorID == App.DataTableRealTimeCutInActors.ID.CAMERA) {
                return cameraActor;
            }

            ActorData data;
            // An entry that exists but is not ready yet yields null.
            if (actors.TryGetValue(actorID, out data) && data.IsReady) {
                return data.actor;
            }
            return null;
        }

        public void ReleaseActors() {
            // 全解放.
            foreach (var d in actors) {
                d.Value?.Release();
            }
            // Entries are released before the dictionary is cleared, so their actors are removed
            // and not just forgotten.
            actors.Clear();
        }

        /// <summary>
        /// Returns true for an empty collection; the camera actor is not checked.
        /// </summary>
        public bool IsReadyAll() {
            foreach (var a in actors) {
                if (a.Value != null) {
                    if (!a.Value.IsReady)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only actors from the dictionary are toggled, not the camera.
        /// </summary>
        public void SetActiveAll(bool b) {
            foreach (var a in actors) {
                if (a.Value != null) {
                    a.Value.actor.SetActive(b);
                }
            }
        }

        public void SetParentAll(UnityEngine.Transform parent) {
            // Unity's bool conversion is also false for a destroyed camera object.
            if (cameraActor) {
                cameraActor.transform.SetParent(parent);
            }
            foreach (var a in actors) {
                if (a.Value != null) {
                    a.Value.actor.transform.SetParent(parent);
                }
            }
        }
    }

}
