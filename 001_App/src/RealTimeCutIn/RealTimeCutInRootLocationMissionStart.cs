/*
 * A root location for CutInType.MissionStart that also exposes, read-only, a player transform and
 * a buddy transform assigned in the inspector.
 */
using App;
using UnityEngine;

namespace RealTimeCutIn
{
    /// <summary>
    /// 1カット中のカメラの親のトランスフォーム
    /// 毎回カメラの親を変えることにより、キャラクターのいるトランスフォームに対して独立して動くことができる
    /// ミッション開始
    /// </summary>
    public class RealTimeCutInRootLocationMissionStart : RootLocationBase
    {

        [SerializeField] private Transform playerLocation;
        public Transform PlayerLocation => playerLocation;

        [SerializeField] private Transform buddyLocation;

        public Transform BuddyLocation => buddyLocation;

        public RealTimeCutInRootLocationMissionStart() : base(CutInType.MissionStart) { }
    }
}
