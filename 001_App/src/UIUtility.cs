using System;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;

/// <summary>
/// Helpers for uGUI controls driven by async work.
/// </summary>
public static class UIUtility
{
    /// <summary>
    /// Runs _task with the control made non-interactable, so it cannot be pressed again until the
    /// task has finished (or thrown); its interactable state is then restored.
    /// </summary>
    public static async UniTask InteractableCall(Selectable _selectable, Func<UniTask> _task)
    {
        bool bWasInteractable = _selectable.interactable;
        _selectable.interactable = false;
        try
        {
            await _task();
        }
        finally
        {
            _selectable.interactable = bWasInteractable;
        }
    }
}
