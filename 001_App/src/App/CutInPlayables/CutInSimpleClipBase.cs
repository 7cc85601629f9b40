/*
 * Generic Timeline clip asset whose playables are ScriptPlayables of T built from the serialized
 * template. It reports no clip capabilities, so blending, looping and speed changes are not
 * offered.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


namespace App.CutInPlayables
{
    [Serializable]
    public class CutInSimpleClipBase<T> :
        PlayableAsset,
        ITimelineClipAsset
    where T : PlayableBehaviour, new()
    {
        public T template = new T();

        public ClipCaps clipCaps => ClipCaps.None;

        public override Playable CreatePlayable( PlayableGraph graph, GameObject owner )
        {
            return ScriptPlayable<T>.Create( graph, template );
        }
    }
}
