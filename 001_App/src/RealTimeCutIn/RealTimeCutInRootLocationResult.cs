/*
 * A root location for CutInType.Result that exposes a player transform and an inspector-set array
 * of buddy transforms.
 */
using App;
using UnityEngine;

namespace RealTimeCutIn
{
    /// <summary>
    /// 1カット中のカメラの親のトランスフォーム
    /// 毎回カメラの親を変えることにより、キャラクターのいるトランスフォームに対して独立して動くことができる
    /// リザルト
    /// </summary>
    public class RealTimeCutInRootLocationResult : RootLocationBase
    {
        [SerializeField] private Transform playerLocation;
        public Transform PlayerLocation => playerLocation;

        /// <summary>
        /// 一番順位の良いやつがindex = 0 を参照
        /// </summary>
        public Transform[] BuddyLocations => buddyLocations;
        
        /// <summary>
        /// The array defaults to three slots, but the inspector can change its length, so it is not
        /// fixed at three.
        /// </summary>
        [SerializeField] Transform[] buddyLocations =  new Transform[3];
        
        public RealTimeCutInRootLocationResult() : base(CutInType.Result) { }
    }
}
