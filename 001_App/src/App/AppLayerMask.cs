namespace App
{
    /// <summary>
    /// 攻撃コライダーのレイヤー
    /// 攻撃者の種別毎のレイヤーと、当てる相手を決めたレイヤー（どのレイヤー同士が当たるかはプロジェクトの衝突設定）
    /// </summary>
    public static class AppLayerMask
    {
        public enum LayerIndex
        {
            /// <summary>
            /// プレイヤーの攻撃：敵とギミックに当たる
            /// </summary>
            PlayerAttack = 11,
            /// <summary>
            /// バディの攻撃：敵に当たる
            /// </summary>
            BuddyAttack = 12,
            /// <summary>
            /// 敵の攻撃：プレイヤーとギミックに当たる
            /// </summary>
            EnemyAttack = 13,
            /// <summary>
            /// ギミックの攻撃：すべてに当たる
            /// </summary>
            GimmickAttack = 14,
            /// <summary>
            /// 敵とプレイヤーに当たる
            /// </summary>
            ForceToEnemyPlayer = 15,
            /// <summary>
            /// プレイヤーだけに当たる
            /// </summary>
            ForceToPlayer = 20,
        }
    }
}
