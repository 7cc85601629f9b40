/*
 * Declares an Addressables reference that only accepts ActorActPlaybackScriptableObjectBase
 * assets, along with that empty ScriptableObject base class.
 */
using System;
using UnityEngine.AddressableAssets;
using Rensaren.Core;

namespace App.ActorCartridge
{
    [Serializable]
    public class AssetReferenceActorActPlaybackScriptableObject : AssetReferenceT<ActorActPlaybackScriptableObjectBase>
    {
        public AssetReferenceActorActPlaybackScriptableObject(string guid) : base(guid)
        {
        }
    }

    public class ActorActPlaybackScriptableObjectBase : ScriptableObjectBase<ActorActPlaybackScriptableObjectBase>
    {

    }

}
