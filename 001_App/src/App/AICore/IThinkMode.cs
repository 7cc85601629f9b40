namespace App.AICore
{
	// 思考モード番号
	public enum ThinkMode
	{
		/// <summary>
		/// The groups start at multiples of 256, so mode / 256 gives the category. For example,
		/// Attack03 = 2050, and 2050 / 256 = 8, which is the attack group.
		/// </summary>
		None       = -1,	// モード未設定
		Entrance   = 0,		// エントランス

		Wait       = 256,	// 待機
		BuddyAttack,		// バディ攻撃
		BuddyAction,		// バディアクション

		GoHome     = 512,	// ホームへ帰還
		Summon     = 768,	// 召喚
		Trace      = 1024,	// 追跡

        Confront   = 1280,  // 対峙

        Attack01   = 2048,	// 攻撃パターン01
		Attack02,			// 攻撃パターン02
		Attack03,			// 攻撃パターン03
		Attack04,			// 攻撃パターン04
		Attack05,			// 攻撃パターン05
		Attack06,			// 攻撃パターン06
		Attack07,			// 攻撃パターン07
		Attack08,			// 攻撃パターン08
		Attack09,			// 攻撃パターン09
		Attack10,           // 攻撃パターン10
        Attack11,           // 攻撃パターン11
        Attack12,           // 攻撃パターン12
        Attack13,           // 攻撃パターン13
        Attack14,           // 攻撃パターン14
        Attack15,           // 攻撃パターン15
        /// <summary>
        /// The explicit 2079 sits well past the implicit 2048 to 2062 that runs before it. kWorkMax
        /// (16) matches the count of Attack01 to Attack15 plus Attack16.
        /// </summary>
        Attack16   = 2079,  // 攻撃パターン16
	};

	internal static class ThinkModeDefine
	{
		public const int kWorkMax = 16;
	}
}
