namespace App
{
    /// <summary>
    /// ゲームの定数
    /// </summary>
    public static class Defines
    {
        /// <summary>
        /// 1 フレームの秒数（60 フレーム/秒）
        /// </summary>
        public const float SecondsPerFrame = ConstSettings.FixedTimeUnit;
    }
}
