namespace App.AICore
{
    // AI種別
    public enum AIType
    {
        Buddy,  // バディ
        Enemy,  // エネミー
        Gimmick,// ギミック
    };

    /// <summary>
    /// AIGeType is the actual member name. Implementations must use that spelling.
    /// </summary>
    public interface IAIBase
    {
        // AI開始
        void AIInitialize(bool fromPool);

        // AI更新
        void AIUpdate(float deltaTime);

        // AI種別取得
        AIType AIGeType();
    }
}
