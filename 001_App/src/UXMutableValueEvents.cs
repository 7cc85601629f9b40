using System;
using UnityEngine.Events;

/// <summary>
/// Serializable event types raised by UXMutableValue and UXPanel; the generic UnityEvent bases
/// cannot be serialized directly.
/// </summary>
public static class UXMutableValueEvents
{
    /// <summary>
    /// A panel finished its in (true) or out (false) tween.
    /// </summary>
    [Serializable]
    public class PanelActiveChangedEvent : UnityEvent<UXPanel, bool>
    {
    }

    /// <summary>
    /// Something happened to the mutable value passed along.
    /// </summary>
    [Serializable]
    public class IMutableEvent : UnityEvent<IUXMutableValue>
    {
    }

    /// <summary>
    /// The mutable value became active (true) or inactive (false): entered, left or selected.
    /// </summary>
    [Serializable]
    public class IMutableActiveEvent : UnityEvent<IUXMutableValue, bool>
    {
    }

    /// <summary>
    /// The mutable value's index changed to the int passed along.
    /// </summary>
    [Serializable]
    public class IMutableIndexChangedEvent : UnityEvent<IUXMutableValue, int>
    {
    }

    /// <summary>
    /// An index was confirmed; the bool tells whether it was the last step that completes the
    /// confirmation.
    /// </summary>
    [Serializable]
    public class IndexActiveChangedEventWithLastCompletable : UnityEvent<int, bool>
    {
    }
}
