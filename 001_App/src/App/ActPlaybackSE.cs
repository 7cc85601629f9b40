/*
 * Plays or stops sound effects at act events and tracks looping ones in the actor's three-entry
 * handle array. A play event starts the table ID at the actor's position. When a slot is named,
 * the handle is stored in that slot, replacing and stopping any earlier one, and it follows the
 * actor's transform. A stop event clears one named slot, or every slot when none is named. Exit
 * does not touch the slots.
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
	/// アクション単位サウンドエフェクト
	/// </summary>
	public class ActPlaybackSE : ActPlaybackBase<ActPlaybackSE.Parameter>
	{
		[Serializable]
		public struct Parameter : IActPlaybackParameter, IComparable<Parameter>
		{
			// SE
			[EnumHierachy] public DataTableSE.ID id ;

			// LOOP SE
			// スロットNO
			public LoopSESlot loopSESlot;
			// true:loop SE停止 false:loop SE再生
			public bool loopSEStop;
			/// <summary>loopSESlotでスロットを指定してSE再生したときに指定先のスロットが空いていなかった場合にSEの再生を見送る</summary>
			public bool usedSlotSkip;
			// システムで使用する情報
			public ActPlaybackSystemParameter systemData;
			/// <summary>
			/// Equals the highest slot value; slot values 1 to 3 map to array indices 0 to 2.
			/// </summary>
			public static readonly int LoopSESlotMax = 3;

			/// <summary>
			/// Resets id, slot and stop flag only; usedSlotSkip and systemData keep their values.
			/// </summary>
			public void Initialize()
			{
				this.id				= DataTableSE.ID.NONE;
				this.loopSESlot		= LoopSESlot.None;
				this.loopSEStop		= false;
			}

			public double startTime => this.systemData.start;
			public void SetSystemData(double start, double end, int trackIndex)
			{
				this.systemData.SetData(start, end, trackIndex);
			}
			/// <summary>
			/// Events are ordered by their system data alone.
			/// </summary>
			public int CompareTo(Parameter b)
			{
				return this.systemData.CompareTo(b.systemData);
			}

			public enum LoopSESlot
			{
				None	= 0,
				Slot01	= 1,
				Slot02	= 2,
				Slot03	= 3,
			}
		}

		protected override void OnEntry(in ActPlaybackDataCollection collection)
		{
			this.SetArray(collection.dataSE);
		}

		protected override void OnEvent(in Parameter current, int dataIndex)
		{
			// For a play event with Slot02, slotIndex is 2 - 1 = 1. For None it is -1, but each
			// array read below first checks for None, so -1 never indexes the array.
			if (!current.loopSEStop)
			{
				// SE再生

				// LoopSESlotのスロット番号を、0～2に変換して配列の添え字として使用
				int slotIndex = ((int)current.loopSESlot)-1;

				// LoopSESlotに先約があって、usedSlotSkipが有効になっている場合は再生できなかったものと見なして何も処理しない
				if (current.loopSESlot != ActPlaybackSE.Parameter.LoopSESlot.None && current.usedSlotSkip && this.actor.actPlayback.seHandles[slotIndex] != null)
				{
					// The skip happens before any sound is started, so a skipped event creates no
					// handle.
					return;
				}

				CriAtomSourceController handle = SoundPlayerGF.Instance.PlaySEFromTableID(current.id, this.actor.transform.position, _bOverrideLoop: false);
				// A null handle ends the event without changing any slot.
				if (handle == null)
				{
					return;
				}


				if
				(
					current.loopSESlot != ActPlaybackSE.Parameter.LoopSESlot.None
				)
				{
					// An occupied slot is stopped and cleared before the new handle takes it, so
					// each slot holds at most one handle.
					if (this.actor.actPlayback.seHandles[slotIndex] != null)
					{
						this.actor.actPlayback.seHandles[slotIndex].Stop();
						this.actor.actPlayback.seHandles[slotIndex] = null;
					}

					this.actor.actPlayback.seHandles[slotIndex] = handle;
					// Only slotted sounds are set to follow the actor's transform here.
					handle.RequestStartAutoFollow(this.actor.transform);
				}
			}
			else
			{
				// SE停止

				if (current.loopSESlot == ActPlaybackSE.Parameter.LoopSESlot.None)
				{
					// LoopSESlotでの指定がない場合は、アクション中で設定された全てのSEを止める
					for (int i=0; i<this.actor.actPlayback.seHandles.Length; i++)
					{
						// Every slot is set to null, whether it held a handle or not.
						if (this.actor.actPlayback.seHandles[i] != null)
						{
							this.actor.actPlayback.seHandles[i].Stop();
						}

						this.actor.actPlayback.seHandles[i] = null;
					}
				}
				else
				{
					// LoopSESlotのスロット番号を、0～2に変換して配列の添え字として使用
					int slotIndex = ((int)current.loopSESlot)-1;

					// それぞれのスロットの指定がある場合は、その指定のスロットのSEを止める
					if (this.actor.actPlayback.seHandles[slotIndex] != null)
					{
						this.actor.actPlayback.seHandles[slotIndex].Stop();
						this.actor.actPlayback.seHandles[slotIndex] = null;
					}
				}
			}
		}

		/// <summary>
		/// Handles in the slots are left as they are when the act ends.
		/// </summary>
		protected override void OnExit()
		{
			// 終了時ノータッチ
		}
	}
}
