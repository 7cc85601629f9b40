/*
 * Holds which staff roll entry to play; it starts as NONE.
 */
using UnityEngine;


namespace App.Core
{
    public sealed class StaffRollGameManager
    {
        public DataTableStaffRoll.ID PlayID { get; set; } = DataTableStaffRoll.ID.NONE;
    }
}
