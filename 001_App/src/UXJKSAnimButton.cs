/*
 * Declares a button type that adds nothing to UXMutableButton.
 */
using UnityEngine;

public class UXJKSAnimButton : UXMutableButton
{
  
}
