// Stand-in for Unity's Timeline package (UnityEngine.Timeline): the track attributes, ClipCaps and ITimelineClipAsset.
using System;

namespace UnityEngine.Timeline
{
    // The clip asset types a track holds.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass) { }
    }

    // The type of object a track's output is bound to (PlayableBinding.outputTargetType).
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        internal readonly Type m_Type;
        public TrackBindingTypeAttribute(Type type) { m_Type = type; }
    }

    // The track's colour in the editor.
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b) { }
    }

    [Flags]
    public enum ClipCaps { None = 0 }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }
}
