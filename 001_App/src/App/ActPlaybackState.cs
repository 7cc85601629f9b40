/*
 * Changes the state flags on the actor's playback at act events. An event can be held back until
 * the player's saved data shows a required skill. Each event clears the clearState bits and then
 * sets the onState bits. Two static helpers test and change flag sets.
 */
using System;
using UnityEngine;
using Rensaren.Core;
using App.Core;
using App.ActorCartridge;
using DG.Tweening;

namespace App
{
	/// <summary>
	/// 状態変更
	/// </summary>
	public class ActPlaybackState : ActPlaybackBase<ActPlaybackState.Parameter>
	{
		[Serializable]
		public struct Parameter : IActPlaybackParameter, IComparable<Parameter>
		{
			public State onState;
			public State clearState;

			[EnumHierachy] public DataTableSkill.ID needSkillID ;

			// 以下システムで使用する情報

			public ActPlaybackSystemParameter systemData;
			public void Initialize()
			{
				this.onState				= State.None;
				this.clearState			= State.None;
				this.needSkillID			= DataTableSkill.ID.NONE;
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
		/// Bits 14, 15 and 19 to 22 are unassigned. ActTypeCarry takes bit 31, the sign bit of int,
		/// so its value is negative.
		/// </summary>
		[Flags]
		public enum State
		{
			None					= 0,

			Idle_Shift				= (1 << 0),		//【状態】待機アクションへ遷移可能
			Attack_Shift			= (1 << 1),		//【状態】攻撃アクションへ遷移可能
			NoFall_Shift			= (1 << 2),		//【状態】落下アクションを除く、何も指定されていない場合に遷移
			Dead					= (1 << 3),		//【状態】死亡アクションへ遷移可能
			Dodge_Shift				= (1 << 4),		//【状態】回避アクションへ遷移可能
			InnerState00			= (1 << 5),		//【状態】Actor固有　着地制御等
			InnerState01			= (1 << 6),		//【状態】Actor固有　攻撃制御等
			InnerState02			= (1 << 7),		//【状態】Actor固有　移動制御等

			GravityOff				= (1 << 8),		// 重力を切る
			ApplyActVelocity		= (1 << 9),		// ActVeclocityを適応
			IgnoreMotionVelocity	= (1 << 10),	// コードで遷移させている場合、行動アニメーションに含まれるルートモーション量を無視する
			RecoveryDown_Shift		= (1 << 11),	// ダウン起き上がりアクションへ遷移可能
			RecoveryAir_Shift		= (1 << 12),	// 空中起き上がりアクションへ遷移可能
			BuddyAction_Shift		= (1 << 13),	// バディと掛け合うアクションへ遷移可能

			// アーマータイプ
			ArmorTypeSuper			= (1 << 16),
			ArmorTypeInvincible		= (1 << 17),
			ArmorTypeFakeStun		= (1 << 18),

			// 汎用遷移コントロールデータ(通常攻撃チャージとかの区別をするため、ビットフラグとして持つ
			ActTypeCharge			= (1 << 23),
			ActTypeAttack			= (1 << 24),
			ActTypeAir				= (1 << 25),
			ActTypeDown				= (1 << 26),
			ActTypeDamage			= (1 << 27),
			ActTypeStun				= (1 << 28),
			ActTypeDead				= (1 << 29),
			ActTypeAttackFirst		= (1 << 30),
			ActTypeCarry			= unchecked((int)(1 << 31)),

		}

		/// <summary>
		/// Returns true when any bit of check_state is set, not all of them. For example,
		/// Idle_Shift|Attack_Shift tested against Attack_Shift|Dead gives true.
		/// </summary>
		public static bool isStateFlag(State state, State check_state)
		{
			if( (state & check_state) == 0 ) { return false; }
			return true;
		}

		/// <summary>
		/// Returns a new value and leaves its arguments unchanged. With onoff false, only the
		/// applyState bits are removed.
		/// </summary>
		public static State setStateFlag(bool onoff, State state, State applyState)
		{
			if( onoff ) return state | applyState;	// フラグアップ
			return state & ~applyState; // フラグダウン
		}

		protected override void OnEntry(in ActPlaybackDataCollection collection)
		{
			this.SetArray(collection.dataState);
		}

		protected override void OnEvent(in Parameter current, int dataIndex)
		{
			// 必要技が条件を満たしていない場合は、ステートを変更しない
			if(current.needSkillID != 0 && current.needSkillID != DataTableSkill.ID.NONE )
			{
				// そもそもスキルがない場合は何もしない
				if (!SaveDataOrganizer.Instance.saveData.playerBasic.IsSkillAvailable(current.needSkillID))
				{
					return;
				}
			}

			// Clearing runs before setting, so a bit named in both clearState and onState ends up
			// set.
			this.actPlayback.setState(false, current.clearState);
			this.actPlayback.setState(true, current.onState);
		}

		/// <summary>
		/// Flags set by this act are left as they are when the act ends.
		/// </summary>
		protected override void OnExit()
		{
			// 終了時ノータッチ
		}
	}
}
