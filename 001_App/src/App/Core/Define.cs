namespace App.Core
{
    /// <summary>
    /// 共通定義
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// ステージとアクターのレイヤー番号（CharacterControllerManager のマスクと同じ番号：
        /// 0 と 9 は立てる面、0 と 19 は押し出して滑る面）
        /// </summary>
        public enum Layer
        {
            Default = 0,
            /// <summary>
            /// 固い物（壁・柱などのギミック）
            /// </summary>
            SolidObject = 7,
            /// <summary>
            /// 触れる物（運べる・乗れる物理で動くギミック）
            /// </summary>
            Interact = 9,
            /// <summary>
            /// アクターの体（ActorController の LAYER_ACTOR_BODY と同じ番号）
            /// </summary>
            ActorCollider = 30,
            /// <summary>
            /// 物理の壁（押し出して滑るだけの面）
            /// </summary>
            PhysicsObject = 19,
        }
    }
}
