/*
 * Contract for one think state: OnEntry with an IThinkBase callback, OnUpdate by delta time and
 * OnExit, mirrored by Internal calls whose entry receives the owning IAIBase, plus read-only
 * elapsed seconds and an integer state number.
 */
using System;

namespace App.AICore
{
	public interface IThinkBase
	{
        //------------------------------------------------
        // 思考メソッド
        //------------------------------------------------

		// 思考開始
		void OnEntry(Action<IThinkBase> entryCallback);

		// 思考更新
		void OnUpdate(float deltaTime);

		// 思考終了
		void OnExit();


        //--------------------------------------------

        // 思考開始
        void InternalEntry(IAIBase ai);

        // 思考更新
        void InternalUpdate(float deltaTime);

        // 思考終了
        void InternalExit();


        //------------------------------------------------

		// 思考ステート変数[ 実行秒数 ]
		float localStateTime { get; }

		// 思考ステート変数[ 状態番号 ]
		int localStateActive { get; }
	}
}
