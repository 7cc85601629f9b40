using UnityEngine;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXDisplayClonelistController, UXDisplayPlayOnOffController, UXDisplayController, UXFormattedController, UXFormattedComponent
    /// </summary>
    public sealed class UXBGoldDropEffectDisplayController
        : UXDisplayClonelistController<UXBGoldDropEffectElement>
    {
        /// <summary>
        /// use this method to start to display
        /// </summary>
        public void RequestDisplay()
        {
            // The returned element is ignored. When no clone can be used, the request shows
            // nothing.
            this.StartDisplay();
        }

    }
}
