/*
 * Teardown helpers for cut-ins: destroying Unity objects, detaching an actor's animator
 * controllers, clearing a PlayableDirector's timeline bindings, removing actors and releasing
 * Addressables assets. Helpers that take a ref set the caller's variable to null afterwards, so a
 * second call finds null and does nothing.
 */
using App.ActorCartridge;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Playables;

namespace CutinUtils
{
    public static class Utils
    {
        public static void SafeDestroy<T>(ref T obj) where T : UnityEngine.Object
        {
            if (obj != null)
            {
                // Object.Destroy takes effect at the end of the current frame, not immediately.
                Object.Destroy(obj);
            }

            obj = default;
        }

        /// <summary>
        /// Does nothing for a null or destroyed actor; passing no controllers detaches both, and
        /// the secondary animator is optional.
        /// </summary>
        public static void SetAnimationController(App.ActorCartridge.Actor actor, RuntimeAnimatorController ctrl = null, RuntimeAnimatorController ctrlSub = null)
        {
            if (actor)
            {
                actor.animator.runtimeAnimatorController = ctrl;
                if (actor.animatorSub)
                {
                    actor.animatorSub.runtimeAnimatorController = ctrlSub;
                }
            }
        }

        public static void ClearAnimationController(App.ActorCartridge.Actor actor)
        {
            SetAnimationController(actor, null, null);
        }

        public static void ClearPlayableAsset(PlayableDirector director)
        {
            if (director.playableAsset)
            {
                // Each output's binding is removed before the asset is dropped, and RebuildGraph
                // rebuilds the director's graph with no asset.
                foreach (var output in director.playableAsset.outputs)
                {
                    director.ClearGenericBinding(output.sourceObject);
                }
            }
            director.playableAsset = null;
            director.RebuildGraph();
        }

        public static void RemoveActor(ref App.ActorCartridge.Actor actor)
        {
            ClearAnimationController(actor);

            // Without an ActorManager instance the actor is destroyed directly instead of being
            // handed to the manager.
            if (CartridgeBase<ActorManager>.isInstancing)
            {
                CartridgeBase<ActorManager>.Instance.RemoveActor(actor, false);
            }
            else
            {
                Object.Destroy(actor);
            }
            actor = null;
        }

        public static void Release<T>(ref T o) where T : UnityEngine.Object
        {
            if (o)
            {
                // Release undoes an asset load; ReleaseInstance below is the counterpart for
                // GameObjects instantiated through Addressables.
                Addressables.Release(o);
            }
            o = default;
        }

        public static void ReleaseInstance(ref UnityEngine.GameObject o)
        {
            if (o)
            {
                Addressables.ReleaseInstance(o);
            }
            o = null;
        }
    }
}
