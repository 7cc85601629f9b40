using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using UnityEngine.InputSystem;

namespace App
{
	/// <summary>
	/// 戒モジュールのGameFrame共通入力クラス.
	/// </summary>
	public class InputSupport
	{
		/// <summary>
		/// フレーム情報を記録している数.
		/// </summary>
		private const int kHistoryMax = 10;

		/// <summary>
		/// ボタンの状態を記録するバッファ.
		/// </summary>
		private GFCInputButton.ButtonBuffer[] m_buttonBuffer;

		/// <summary>
		/// カレントフレームに対して n フレーム前の入力情報.
		/// </summary>
		private GFCInputButton.ButtonBuffer[][] m_history;

		/// <summary>
		///記録カレントフレーム.
		/// </summary>
		private int m_historyCurrent;

		/// <summary>
		/// マウスホイールのイベントが変化した直後のフレーム.
		/// </summary>
		private bool m_bMouseWheelScroll;

		/// <summary>
		/// マウスの中ボタンが押された.
		/// </summary>
		private bool m_bMouseWheelDown;

		/// <summary>
		/// マウスホイールの前回値.
		/// </summary>
		private Vector2 oldMouseWheelvalue;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public InputSupport()
		{
			// 初期化.
			InitializeButtonBUffer();
		}

		/// <summary>
		/// ボタンが押された最初のフレーム.
		/// </summary>
		/// <param name="buttonType">ボタンの種別.</param>
		/// <param name="referenceHistory">指定フレーム前の履歴.</param>
		/// <returns>bool型 指定したボタンが押されたフレームならtrue.</returns>
		public bool ButtonDown( GFCInput.ButtonType buttonType, int referenceHistory = 0 )
		{
			// referenceHistory is ignored; the current buffer is always read, and the same holds
			// for Button and ButtonRelease.
			return m_buttonBuffer[GFCInput.ButtonTypeToInt( buttonType )].checkStatus( GFCInputButton.ButtonStausTrigger );
		}

		/// <summary>
		/// 引数で指定したボタン以外が押された "最初のフレーム" である.
		/// </summary>
		/// <param name="buttonType"></param>
		/// <returns>bool型 指定したボタンが押されていないフレームならtrue.</returns>
		public bool IgnoreButtonDown( GFCInput.ButtonType buttonType )
		{
			// 押されていない.
			if( true == ButtonDown( buttonType ) ) return false;

			// Casting the index to ButtonType assumes the enum values run 0..ButtonNum-1 in buffer
			// order.
			for( int n = 0; n < m_buttonBuffer.Length; n++ )
			{
				GFCInput.ButtonType type = (GFCInput.ButtonType)n;
				if( type != buttonType )
				{
					if( true == ButtonDown( type ) ) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// ボタンが押されているフレーム.
		/// </summary>
		/// <param name="buttonType">ボタンの種別.</param>
		/// <param name="referenceHistory">指定フレーム前の履歴.参照しない<=0.</param>
		/// <returns>bool型 指定したボタンが押下フレームならtrue.</returns>
		public bool Button( GFCInput.ButtonType buttonType, int referenceHistory = 0 )
		{
			return m_buttonBuffer[GFCInput.ButtonTypeToInt( buttonType )].checkStatus( GFCInputButton.ButtonStausHold );
		}

		/// <summary>
		/// ボタンを離したフレーム.
		/// </summary>
		/// <param name="buttonType">ボタンの種別.</param>
		/// <param name="referenceHistory">指定フレーム前の履歴.</param>
		/// <returns>bool型 指定したボタンを離したフレームならtrue.</returns>
		public bool ButtonRelease( GFCInput.ButtonType buttonType, int referenceHistory = 0 )
		{
			return m_buttonBuffer[GFCInput.ButtonTypeToInt( buttonType )].checkStatus( GFCInputButton.ButtonStausRelease );
		}

		/// <summary>
		/// 軸入力を取得.
		/// </summary>
		/// <param name="axisType"></param>
		/// <returns>Vector2型 軸入力情報.</returns>
		public Vector2 Axis( GFCInput.AxisType axisType )
		{
			return CartridgeBase<GFCInput>.Instance.axisBuffer[GFCInput.AxisTypeToInt( axisType )].status;
		}

		/// <summary>
		/// マウスホイールが動いたか.
		/// </summary>
		/// <returns>bool型 マウスホイールが入力した最初の１フレームはtrue.</returns>
		public bool IsMouseWheelScroll()
		{
			return m_bMouseWheelScroll;
		}

		/// <summary>
		/// マウスホイール入力を後押ししたか.
		/// </summary>
		/// <returns>bool型 マウスホイールが入力した最初の１フレームはtrue.</returns>
		public bool IsMouseWheelDown()
		{
			return m_bMouseWheelDown;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public void Update()
		{
			if( !CartridgeBase<GFCInput>.isInstancing ) return;

			Vector2 eventWheel = GFCInput.MouseWheel();
			// Set on the frame the wheel starts moving: a zero y last frame and nonzero now.
			if( 0.0f == oldMouseWheelvalue.y && 0.0f != eventWheel.y )
			{
				m_bMouseWheelScroll = true;
			}
			else
			{
				m_bMouseWheelScroll = false;
			};
			// MouseWheel is read a second time here instead of storing eventWheel, so the value
			// saved may differ from the one just tested.
			oldMouseWheelvalue = GFCInput.MouseWheel();

			m_bMouseWheelDown = CartridgeBase<GFCInput>.Instance.MouseButtonDown( GFCInput.MouseButtonType.Center );

			for( int i = 0; i < GFCInput.ButtonNum; ++i )
			{
				if( true == CartridgeBase<GFCInput>.Instance.buttonBuffer[i].checkStatus( GFCInputButton.ButtonStausHold ) )
				{
					m_buttonBuffer[i].setStatus( GFCInputButton.ButtonStausHold );
				}
				else
				{
					m_buttonBuffer[i].clearStatus( GFCInputButton.ButtonStausHold );
				}
				// Trigger and release are only ever set here, never cleared; they stay set until
				// ClearFixedupdateFirstFrameLast runs.
				if( true == CartridgeBase<GFCInput>.Instance.buttonBuffer[i].checkStatus( GFCInputButton.ButtonStausTrigger ) )
				{
					m_buttonBuffer[i].setStatus( GFCInputButton.ButtonStausTrigger );
				}
				if( true == CartridgeBase<GFCInput>.Instance.buttonBuffer[i].checkStatus( GFCInputButton.ButtonStausRelease ) )
				{
					m_buttonBuffer[i].setStatus( GFCInputButton.ButtonStausRelease );
				}
			}

			// The snapshot is taken after the buffer is updated, so the history holds this frame's
			// state.
			UpdateHistory();
		}

		/// <summary>
		/// 更新で1度きりの入力情報をクリアする.
		/// </summary>
		public void ClearFixedupdateFirstFrameLast()
		{
			for( int i = 0; i < GFCInput.ButtonNum; ++i )
			{
				// Hold is left alone here because Update sets or clears it from the live state
				// every call.
				m_buttonBuffer[i].clearStatus( GFCInputButton.ButtonStausTrigger |
											   GFCInputButton.ButtonStausRelease );
			}

			// FixedUpdateで終わったらフラグを殺す.
			m_bMouseWheelScroll = false;
			m_bMouseWheelDown = false;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public void UpdateHistory()
		{
			// ButtonBuffer elements are copied into the preallocated slot, so history rows do not
			// share arrays with the live buffer.
			System.Array.Copy( m_buttonBuffer, m_history[m_historyCurrent], GFCInput.ButtonNum );
			m_historyCurrent++;
			// A ring of ten frames: after a snapshot into slot 9 the index wraps back to 0.
			if( m_historyCurrent >= kHistoryMax )
			{
				m_historyCurrent = 0;
			}
		}

		/// <summary>
		/// 入力情報取得.
		/// </summary>
		/// <param name="index">カレントフレームから-nの位置.</param>
		/// <returns></returns>
		public GFCInputButton.ButtonBuffer[] GetHistoryButtonBuffer( int index )
		{
			// The slot before m_historyCurrent holds the newest snapshot, so index 0 gives the
			// current frame and 9 the oldest; with current 3, index 0 gives slot 2.
			int pos = MathUtils.Repeat( m_historyCurrent - 1 - index, kHistoryMax );
			return m_history[pos];
		}

		/// <summary>
		/// バッファ初期化.
		/// </summary>
		public void InitializeButtonBUffer()
		{
			// Buffer elements are structs, so Reset is called on each array element in place.
			m_buttonBuffer = new GFCInputButton.ButtonBuffer[GFCInput.ButtonNum];
			for( int i = 0; i < GFCInput.ButtonNum; ++i )
			{
				m_buttonBuffer[i].Reset();
			}

			m_history = new GFCInputButton.ButtonBuffer[kHistoryMax][];
			for( int i = 0; i < kHistoryMax; ++i )
			{
				m_history[i] = new GFCInputButton.ButtonBuffer[GFCInput.ButtonNum];
				for( int j = 0; j < GFCInput.ButtonNum; ++j )
				{
					m_history[i][j].Reset();
				}
			}
		}
	}
}
