namespace Rensaren.Core
{
    /// <summary>
    /// Only reading and clearing the ready flag are defined here; nothing in the contract sets it
    /// to true.
    /// </summary>
    public interface IReadyStatus
    {
        /// <summary>
        /// 準備完了フラグがtrueかを返す。
        /// </summary>
        bool IsReady();
        /// <summary>
        /// 準備完了フラグをfalseにする。
        /// </summary>
        void ResetReady();
    }
}
