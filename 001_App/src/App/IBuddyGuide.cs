namespace App
{
    /// <summary>
    /// バディアクションのガイド（GuideManager が読み込んで持つ）
    /// </summary>
    public interface IBuddyGuide
    {
        /// <summary>
        /// ガイドを出す
        /// </summary>
        void EnableGuide();

        /// <summary>
        /// ガイドが出ているか
        /// </summary>
        bool IsEnableGuide();

        /// <summary>
        /// ガイドを消す
        /// </summary>
        void DisableGuide();
    }
}
