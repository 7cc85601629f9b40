/*
 * Inspector-filled data holder: a zone event ID, an int, a string defaulting to "none", and two
 * MonoBehaviour references.
 */
namespace App
{
    using Rensaren.Core;
    using Rensaren.GameFrame;
    using UnityEngine;

    public class ZoneEventArg : GameFrameBehaviour
    {
        [SerializeField]
        public DataTableZoneEvent.ID eventID = DataTableZoneEvent.ID.NONE;
        [SerializeField]
        public int argInt;
        [SerializeField]
        public string argString = "none";
        [SerializeField]
        public MonoBehaviour monoBehaviour00;
        [SerializeField]
        public MonoBehaviour monoBehaviour01;
    }
}
