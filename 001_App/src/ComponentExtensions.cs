using Rensaren.Core;
using UnityEngine;

/// <summary>
/// Extensions on components and GameObjects: getting a component that is added when missing,
/// activating a component's GameObject, and destroying objects that may already be gone.
/// </summary>
public static class ComponentExtensions
{
    /// <summary>
    /// The GameObject's T, added first when it has none, so the result is never null.
    /// </summary>
    public static T SafeGetComponent<T>(this GameObject _gameObject) where T : Component
    {
        return _gameObject.ExSafeAddComponent<T>();
    }

    /// <summary>
    /// The T on the component's GameObject, added first when it has none.
    /// </summary>
    public static T SafeGetComponent<T>(this Component _component) where T : Component
    {
        return _component.gameObject.ExSafeAddComponent<T>();
    }

    /// <summary>
    /// The T on the component's GameObject, added first when it has none.
    /// </summary>
    public static T ObtainComponent<T>(this Component _component) where T : Component
    {
        return _component.gameObject.ExSafeAddComponent<T>();
    }

    /// <summary>
    /// Destroys the GameObject unless it is null or already destroyed.
    /// </summary>
    public static void SafeDestroy(this GameObject _gameObject)
    {
        if (null != _gameObject)
        {
            Object.Destroy(_gameObject);
        }
    }

    /// <summary>
    /// Activates or deactivates the component's GameObject.
    /// </summary>
    public static void SetActive(this Component _component, bool _bActive)
    {
        _component.gameObject.SetActive(_bActive);
    }

    /// <summary>
    /// Whether the component's GameObject is itself active (its parents are not checked).
    /// </summary>
    public static bool IsActive(this Component _component)
    {
        return _component.gameObject.activeSelf;
    }
}
