/*
 * Records combo follow-ups that the player may branch into during an act. When an act reaches an
 * entry that names a target act, OnEvent adds it to the actor's ComboShiftEventPool. Each added
 * entry is stamped with the active act's ID and the pool's running clock. The pool is a fixed
 * buffer of 32 items: the clock advances through AddTimer, and DisableByActID switches off items
 * without removing them. Clear empties the pool and restarts the clock. Actors without a pool skip
 * registration because of the null-conditional call.
 */
using System;
using UnityEngine;
using App.ActorCartridge;

namespace App
{
	/// <summary>
	/// コンボ派生：アクトの途中で、入力があれば派生するアクトを受付プールに登録する
	/// </summary>
	public class ActPlaybackComboShift : ActPlaybackBase<ActPlaybackComboShift.Parameter>
	{
		/// <summary>
		/// 入力フラグ（同じフレームの複数入力はまとめて 1 つのコマンドになる）
		/// </summary>
		[Flags]
		public enum ButtonFlag
		{
			/// <summary>
			/// These are bit flags, so one command can combine buttons and stick directions. For
			/// example, Triangle|StickFront is 0b010001.
			/// </summary>
			None		= 0,
			Triangle	= 1 << 0,
			Circle		= 1 << 1,
			Cross		= 1 << 2,
			Square		= 1 << 3,
			StickFront	= 1 << 4,
			StickBack	= 1 << 5,

			/// <summary>
			/// StickMask covers both stick bits, so it can set or clear the stick direction in one
			/// call.
			/// </summary>
			StickMask	= StickFront | StickBack,
		}

		/// <summary>
		/// コンボ派生の設定
		/// </summary>
		[Serializable]
		public struct ComboShiftParameter
		{
			/// <summary>
			/// 派生先のアクト
			/// </summary>
			public DataTableAct.ID actionID;
			/// <summary>
			/// 派生の入力
			/// </summary>
			public ButtonFlag input;
			/// <summary>
			/// 受付開始：登録時刻より何秒前の入力から受け付けるか（ホールドの場合は必要なホールド時間）
			/// </summary>
			public float beforeTime;
			/// <summary>
			/// 受付終了：登録時刻より何秒後の入力まで受け付けるか
			/// </summary>
			public float afterTime;
			/// <summary>
			/// ボタンホールドで派生する
			/// </summary>
			public bool buttonHold;

			/// <summary>
			/// check のフラグがすべて入っているか（None は一致しない）
			/// </summary>
			public static bool IsInputFlag(ButtonFlag input, ButtonFlag check)
			{
				// Every bit of check must be present in input. For example, with input
				// Triangle|StickFront, check Triangle gives true, but check Triangle|Circle gives
				// false because 0x11 & 0x03 is 0x01.
				if (check == ButtonFlag.None) { return false; }
				return (input & check) == check;
			}

			/// <summary>
			/// Sets or clears the apply bits and leaves the others alone. For example, clearing
			/// StickMask from Triangle|StickFront leaves only Triangle.
			/// </summary>
			public static ButtonFlag SetInputFlag(bool onoff, ButtonFlag input, ButtonFlag apply)
			{
				if (onoff) return input | apply;	// フラグアップ
				return input & ~apply;				// フラグダウン
			}
		}

		[Serializable]
		public struct Parameter : IActPlaybackParameter, IComparable<Parameter>
		{
			public ComboShiftParameter combo;

			// システムで使用する情報
			public ActPlaybackSystemParameter systemData;

			/// <summary>
			/// A cleared entry has no target act and no input, so OnEvent ignores it until it is
			/// filled in.
			/// </summary>
			public void Initialize()
			{
				this.combo.actionID = DataTableAct.ID.NONE;
				this.combo.input = ButtonFlag.None;
				this.combo.beforeTime = 0.0f;
				this.combo.afterTime = 0.0f;
				this.combo.buttonHold = false;
			}

			public double startTime => this.systemData.start;
			public void SetSystemData(double start, double end, int trackIndex)
			{
				this.systemData.SetData(start, end, trackIndex);
			}
			public int CompareTo(Parameter b)
			{
				return this.systemData.CompareTo(b.systemData);
			}
		}

		/// <summary>
		/// コンボ派生の受付プール（プレイヤーのみ）
		/// 攻撃アクトの間は時間を積み、攻撃以外になればクリアされる
		/// </summary>
		public class ComboShiftEventPool
		{
			public struct Item
			{
				public ComboShiftParameter combo;
				/// <summary>
				/// 登録したアクト
				/// </summary>
				public DataTableAct.ID actID;
				/// <summary>
				/// 登録時刻（プールの時間）
				/// </summary>
				public float generateTime;
				public bool enable;
			}

			/// <summary>
			/// This is the fixed capacity. Once 32 items are added, Add refuses more until Clear
			/// runs, even if some items have been disabled.
			/// </summary>
			public const int kPoolMax = 32;

			/// <summary>
			/// Slots at or past length may hold old data from before Clear. Only the first length
			/// items are live.
			/// </summary>
			private Item[] m_buffer = new Item[kPoolMax];
			private int m_length = 0;
			private float m_currentTime = 0.0f;

			public Item[] buffer => m_buffer;
			public int length => m_length;
			public float currentTime => m_currentTime;

			/// <summary>
			/// Only the count and the clock are reset. The buffer contents stay in place and are
			/// overwritten by later Adds.
			/// </summary>
			public void Clear()
			{
				m_length = 0;
				m_currentTime = 0.0f;
			}

			/// <summary>
			/// generateTime in Add is taken from this clock, so the caller must advance it for the
			/// before/after windows to mean elapsed seconds.
			/// </summary>
			public void AddTimer(float deltaTime)
			{
				m_currentTime += deltaTime;
			}

			/// <summary>
			/// 派生を登録する（満杯なら登録しない）
			/// </summary>
			public bool Add(in ComboShiftParameter combo, DataTableAct.ID actID)
			{
				// When the pool is full, the entry is dropped and false is returned. The caller in
				// OnEvent ignores the result.
				if (m_length >= m_buffer.Length)
				{
					return false;
				}

				m_buffer[m_length].combo = combo;
				m_buffer[m_length].actID = actID;
				// Stores the pool time at registration. beforeTime and afterTime are measured from
				// this stamp.
				m_buffer[m_length].generateTime = m_currentTime;
				m_buffer[m_length].enable = true;
				m_length++;
				return true;
			}

			/// <summary>
			/// 指定アクトで登録された派生を無効にする
			/// </summary>
			public void DisableByActID(DataTableAct.ID actID)
			{
				// Items from that act stay in the buffer with enable false. The length is
				// unchanged, so they still use up capacity.
				for (int i = 0; i < m_length; i++)
				{
					if (m_buffer[i].actID == actID)
					{
						m_buffer[i].enable = false;
					}
				}
			}
		}

		protected override void OnEntry(in ActPlaybackDataCollection collection)
		{
			this.SetArray(collection.dataComboShift);
		}

		protected override void OnEvent(in Parameter current, int dataIndex)
		{
			// Both NONE and a raw 0 count as "no target act", so such entries are not registered.
			if (current.combo.actionID == DataTableAct.ID.NONE || current.combo.actionID == 0)
			{
				return;
			}

			// プールを持つのはプレイヤーのみ
			this.actPlayback.comboShiftEventPool?.Add(current.combo, this.actPlayback.activeActID);
		}

		protected override void OnExit()
		{
			// 終了時ノータッチ：派生はコンボが続く間プールに残る
		}
	}
}
