namespace App.Core
{
    /// <summary>
    /// played when the bond gauge becomes ready
    /// inheritance: UXPlayOnOffAnimatorAutoDisable
    /// </summary>
    public sealed class UXBBuddyBondGaugeReadyAnimator
        : UXPlayOnOffAnimatorAutoDisable
    {
        /// <summary>
        /// The bond gauge creates this animator in its OnCreate; Awake does not.
        /// </summary>
        protected override bool RunCreateOnAwake { get { return false; } }
    }
}
