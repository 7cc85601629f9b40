namespace App.AIEnemy
{
    /// <summary>
    /// 思考のローカルステート番号（ThinkBase.InternalEntry は思考の開始時に 0 を要求し、
    /// RequestNextLocalState で 1 つずつ進む）
    /// </summary>
    public enum LocalStateActive
    {
        /// <summary>
        /// 思考に入った最初のステート
        /// </summary>
        ACTIVE = 0,
    }

    /// <summary>
    /// 準備してから走る思考のローカルステート番号
    /// </summary>
    public enum LocalStateID
    {
        /// <summary>
        /// 思考に入った最初のステート：アクトを要求して次へ
        /// </summary>
        GET_READY = 0,
        /// <summary>
        /// 以降
        /// </summary>
        RUNNING = 1,
    }

    /// <summary>
    /// アクトを要求してから様子を見る思考のローカルステート番号
    /// </summary>
    public enum ActState
    {
        /// <summary>
        /// 思考に入った最初のステート：最初のアクトを要求して次へ
        /// </summary>
        Prepare = 0,
    }
}
