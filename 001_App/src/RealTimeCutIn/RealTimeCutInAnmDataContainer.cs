/*
 * Serialized holder for the main and secondary animator controllers a cut-in uses, exposed
 * read-only; when the component is destroyed it destroys both controllers and clears the fields,
 * skipping either one left unset.
 */
using System;
using UnityEngine;
using CutinUtils;


namespace RealTimeCutIn
{
    /// <summary>
    /// カットインで使用する AnimatorController を束ねるデータ
    /// </summary>
    [Serializable]
    public class RealTimeCutInAnmDataContainer : MonoBehaviour
    {
        [SerializeField]
        private RuntimeAnimatorController animatorController;

        [SerializeField]
        private RuntimeAnimatorController animatorControllerSecondary;

        public RuntimeAnimatorController AnimatorController
        {
            get { return this.animatorController; }
        }

        public RuntimeAnimatorController AnimatorControllerSub
        {
            get { return this.animatorControllerSecondary; }
        }

        private void OnDestroy()
        {
            Utils.SafeDestroy(ref animatorController);
            Utils.SafeDestroy(ref animatorControllerSecondary);
        }
    }
} // namespace RealTimeCutIn
