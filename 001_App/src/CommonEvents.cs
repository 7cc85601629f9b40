/*
 * Serializable, non-generic UnityEvent subclasses, one per argument list, so events with those
 * arguments can be declared as fields and wired up in Unity's inspector.
 */
using UnityEngine;
using UnityEngine.Events;

using App;

public static class CommonEvents
{
    /// <summary>
    /// Zero-argument event; SingleAssetLoader exposes one as its load-complete notification.
    /// </summary>
    [System.Serializable]
    public class BasicEvent : UnityEvent
    {
    }

    [System.Serializable]
    public class BoolChangedEvent : UnityEvent<bool>
    {
    }

    [System.Serializable]
    public class IntChangedEvent : UnityEvent<int>
    {
    }

    [System.Serializable]
    public class Int2DChangedEvent : UnityEvent<int, int>
    {
    }

    [System.Serializable]
    public class Bool3DChangedEvent : UnityEvent<bool, bool, bool>
    {
    }

    [System.Serializable]
    public class FloatChangedEvent : UnityEvent<float>
    {
    }

    [System.Serializable]
    public class FloatBoolChangedEvent : UnityEvent<float, bool>
    {
    }

    [System.Serializable]
    public class ColorChangedEvent : UnityEvent<Color>
    {
    }

    /// <summary>
    /// Carries a BuddyType value from the App namespace.
    /// </summary>
    [System.Serializable]
    public class BuddyChangedEvent : UnityEvent<BuddyType>
    {
    }
}
