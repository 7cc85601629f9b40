/*
 * Turns act events into act transitions and into follow-up acts registered on the actor's
 * playback. Each event first tries a random explosion shift, then a same-action combo. Either one
 * requests its act and ends the event early. Otherwise the event requests nextAction and registers
 * the fall, ground-touch and four button-release acts. Each of these happens only when its field
 * is not NONE.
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
	/// 遷移アクション
	/// </summary>
	public class ActPlaybackShift : ActPlaybackBase<ActPlaybackShift.Parameter>
	{
		[Serializable]
		public struct Parameter : IActPlaybackParameter, IComparable<Parameter>
		{
			public DataTableAct.ID nextAction;
			public DataTableAct.ID fallAction;
			public DataTableAct.ID groundTouchAction;
			public DataTableAct.ID releaseButtonTriangleAction;
			public DataTableAct.ID releaseButtonCircleAction;
			public DataTableAct.ID releaseButtonCrossAction;
			public DataTableAct.ID releaseButtonSquareAction;
			public DataTableAct.ID randomShiftAction;
			public float randomShiftPercent;
			public DataTableAct.ID sameAction;
			public int sameActionCounter;

			// システムで使用する情報
			public ActPlaybackSystemParameter systemData;

			/// <summary>
			/// Resets every ID, percent and counter field; systemData keeps its value.
			/// </summary>
			public void Initialize()
			{
				this.nextAction					= DataTableAct.ID.NONE;
				this.fallAction					= DataTableAct.ID.NONE;
				this.groundTouchAction			= DataTableAct.ID.NONE;
				this.releaseButtonTriangleAction = DataTableAct.ID.NONE;
				this.releaseButtonCircleAction	 = DataTableAct.ID.NONE;
				this.releaseButtonCrossAction	 = DataTableAct.ID.NONE;
				this.releaseButtonSquareAction	 = DataTableAct.ID.NONE;
				this.randomShiftPercent			 = 0.0f;
				this.randomShiftAction			 = DataTableAct.ID.NONE;
				this.sameActionCounter			 = 0;
				this.sameAction					 = DataTableAct.ID.NONE;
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

		protected override void OnEntry(in ActPlaybackDataCollection collection)
		{
			this.SetArray(collection.dataActShift);
		}

		protected override void OnEvent(in Parameter current, int dataIndex)
		{
			// 確率により直アクション
			if(current.randomShiftPercent > 0.0f && current.randomShiftAction != DataTableAct.ID.NONE)
			{
				// Only these two explosion IDs take the random roll; any other randomShiftAction
				// is ignored and falls through to the later checks.
				if
				(
					current.randomShiftAction == DataTableAct.ID.DEAD_EXPLOSION ||
					current.randomShiftAction == DataTableAct.ID.DEAD_EXPLOSION_DOWN
				)
				{
					// 起爆の確率は Actor 毎に設定されている
					if(Constants.kDeadBombPercentDictionary.TryGetValue(this.actor.actorID, out var value))
					{
						// Example: randomShiftPercent 0.5 with an actor value of 40 gives 20.
						// Range(0, 100) on ints yields 0 to 99, so roll <= 20 accepts 21 of 100
						// outcomes. A resulting value of 0 still accepts a roll of 0.
						value = current.randomShiftPercent * value;
						var randam = UnityEngine.Random.Range(0, 100);
						if(randam <= value)
						{
							this.actor?.actPlayback.RequestAct(current.randomShiftAction);
							return;
						}
					}
				}
			}

			// 連続技
			if(current.sameAction != DataTableAct.ID.NONE&& current.sameAction != 0)
			{
				// 連続技数が設定されている場合は連続技へ、それ以外は抜けて次折の選択を行う
				if(this.actor?.actPlayback.sameActionCounter > current.sameActionCounter)
				{
					// Taken only when the actor's counter is strictly greater than
					// sameActionCounter, for example counter 3 against 2. With a null actor, the
					// lifted comparison is false and this is skipped.
					this.actor?.actPlayback.RequestAct(current.sameAction);
					return;
				}
			}

			if(current.nextAction != DataTableAct.ID.NONE)
			{
				// Requesting nextAction does not return, so the setters below still run in the
				// same event.
				this.actor?.actPlayback.RequestAct(current.nextAction);
			}
			if( current.fallAction != DataTableAct.ID.NONE)
			{
				// A NONE field skips its setter, so an act registered by an earlier event stays
				// registered.
				this.actor?.actPlayback.SetFallAct(current.fallAction);
			}

			if( current.groundTouchAction != DataTableAct.ID.NONE)
			{
				this.actor?.actPlayback.SetGroundTouchAct(current.groundTouchAction);
			}

			if(current.releaseButtonTriangleAction != DataTableAct.ID.NONE)
			{
				this.actor?.actPlayback.SetReleaseButtonTriangleAct(current.releaseButtonTriangleAction);
			}
			if(current.releaseButtonSquareAction!= DataTableAct.ID.NONE)
			{
				this.actor?.actPlayback.SetReleaseButtonSquareAct(current.releaseButtonSquareAction);
			}
			if(current.releaseButtonCircleAction!= DataTableAct.ID.NONE)
			{
				this.actor?.actPlayback.SetReleaseButtonCircleAct(current.releaseButtonCircleAction);
			}
			if(current.releaseButtonCrossAction!= DataTableAct.ID.NONE)
			{
				this.actor?.actPlayback.SetReleaseButtonCrossAct(current.releaseButtonCrossAction);
			}
		}

		/// <summary>
		/// Registered follow-up acts are not reset when the act ends.
		/// </summary>
		protected override void OnExit()
		{
			// 終了時ノータッチ
		}
	}
}
