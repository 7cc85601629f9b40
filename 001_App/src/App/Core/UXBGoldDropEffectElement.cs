namespace App.Core
{
    /// <summary>
    /// inheritance: UXPlayOnOffAnimatorAutoDisableDisplayElement, UXFormattedAnimator, UXFormattedComponent
    /// The widget which represents single prefab
    /// </summary>
    public sealed class UXBGoldDropEffectElement
        : UXPlayOnOffAnimatorAutoDisableDisplayElement
    {
        /// <summary>
        /// The owning clone-list controller creates this element; Awake does not.
        /// </summary>
        protected override bool RunCreateOnAwake { get { return false; } }
    }
}
