/*
 * Cut-in enums: the cut-in kind, which duration drives playback, the location slot, and trigger
 * flags.
 */
namespace RealTimeCutIn
{
    public enum CutInType
    {
        None,
        Battle,
        MissionStart,
        Result
    }

    public enum PlaybackTime
    {
        Original,
        ClipDuration,
        TimelineDuration,
    }

    public enum CutInLocationIndex
    {
        Root,
        PlayerLocation,
        BuddyLocation_01,
        BuddyLocation_02,
        BuddyLocation_03
    }

    public enum RtTriggerFlag
    {
        /// <summary>
        /// Each value is a distinct bit, so flags can be OR-ed together.
        /// </summary>
        Pause = 0x0001,
        Trigger1 = 0x0002,
        Trigger2 = 0x0004,
        Trigger3 = 0x0008,
        Trigger4 = 0x0010
    }
}
