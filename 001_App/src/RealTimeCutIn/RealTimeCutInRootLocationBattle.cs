/*
 * A root location registered under CutInType.Battle; it adds nothing to RootLocationBase.
 */
using App;

namespace RealTimeCutIn
{
    /// <summary>
    /// 1カット中のカメラの親のトランスフォーム
    /// 毎回カメラの親を変えることにより、キャラクターのいるトランスフォームに対して独立して動くことができる
    /// バトル中
    /// </summary>
    public class RealTimeCutInRootLocationBattle : RootLocationBase
    {
        public RealTimeCutInRootLocationBattle() : base(CutInType.Battle) { }
    }
}
