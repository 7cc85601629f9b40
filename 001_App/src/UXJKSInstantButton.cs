using UnityEngine;

/// <summary>
///  A button without a press animation.
/// </summary>
public class UXJKSInstantButton : UXMutableButton
{
  /// <summary>
  /// This override is the only difference from UXMutableButton.
  /// </summary>
  protected override bool ExpectsPressAnimation
  {
    get
    {
      return false;
    }
  }
}
