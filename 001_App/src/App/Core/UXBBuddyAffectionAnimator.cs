namespace App.Core
{
    /// <summary>
    /// animator for buddy affection motion
    /// inheritance: UXPlayOnOffAnimatorAutoDisable
    /// </summary>
    public sealed class UXBBuddyAffectionAnimator
        : UXPlayOnOffAnimatorAutoDisable
    {
        /// <summary>
        /// The buddy status pane creates this animator in its OnCreate; Awake does not.
        /// </summary>
        protected override bool RunCreateOnAwake { get { return false; } }
    }
}
