/*
 * Carries out one-off system actions picked by an ID at act events. Each action reads up to four
 * float values whose meaning depends on that ID. OnEvent acts only when the actor and its playback
 * exist. SystemSwithing then switches on the ID, covering actor removal, physics and controller
 * toggles, freeze axes through the runtime spec, gravity ratio, camera messages, pad vibration and
 * the air attack counter. An ID with no case does nothing.
 */
using App.Core;
using App.ActorCartridge;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using System;

namespace App
{
	/// <summary>
	/// Systemのスイッチ　基本的にこの機能で実装するのはマズイ機能の実装を行う
	/// ・バックスタブ
	/// ・Actor依存の機能等など
	/// </summary>
	public class ActPlaybackSystemSwitch : ActPlaybackBase<ActPlaybackSystemSwitch.Parameter>
	{
		/// <summary>
		/// The four floats are generic slots: one ID reads value00 as an on/off flag, another as a
		/// ratio or strength, and others read more of the values.
		/// </summary>
		[Serializable]
		public struct SystemSwitchParameter
		{
			public DataTableActSystemSwitch.ID	id;
			public float						value00;
			public float						value01;
			public float						value02;
			public float						value03;

			public void Initialize()
			{
				this.id			= DataTableActSystemSwitch.ID.NONE;
				this.value00	= 0.0f;
				this.value01	= 0.0f;
				this.value02	= 0.0f;
				this.value03	= 0.0f;
			}
			/// <summary>
			/// Prints the ID and all four values on one line.
			/// </summary>
			public override string ToString()
			{
				return string.Format("id:{0} value00:{1} value01:{2} value02:{3} value03:{4} ", this.id, this.value00, this.value01, this.value02, this.value03);
			}
		}

		[Serializable]
		public struct Parameter : IActPlaybackParameter, IComparable<Parameter>
		{
			public SystemSwitchParameter systemSwitchParameter;
			// システムで使用する情報
			public ActPlaybackSystemParameter systemData;
			/// <summary>
			/// Resets only the switch fields; systemData keeps its value.
			/// </summary>
			public void Initialize()
			{
				this.systemSwitchParameter.Initialize();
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
			this.SetArray(collection.dataSystemSwitch);
		}

		protected override void OnEvent(in Parameter current, int dataIndex)
		{
			if(this.actor != null && this.actor.actPlayback != null)
			{
				this.SystemSwithing(current.systemSwitchParameter);
			}
		}

		protected override void OnExit()
		{
			// 終了時ノータッチ
		}

		/// <summary>
		/// IDに応じてシステム機能を切り替える
		/// </summary>
		private void SystemSwithing(in SystemSwitchParameter sp)
		{
			// Any positive value00 means on; 0 and negative values mean off. For example, 0.5
			// gives true and -1 gives false.
			var isFlag = sp.value00 > 0.0f;

			switch (sp.id)
			{
				case DataTableActSystemSwitch.ID.DeleteActor:
				{
					// The removal request uses this actor, and nothing later in this method
					// touches the actor.
					ActorManager.Instance.RemoveActor(this.actor);
					break;
				}
				case DataTableActSystemSwitch.ID.UnityRigidbodyIsGravity:
				{
					this.actor.SetUnityUseGravity(isFlag);
					break;
				}
				case DataTableActSystemSwitch.ID.UnityRigidbodyIsTrigger:
				{
					this.actor.SetColliderIsTrigger(isFlag);
					break;
				}
				case DataTableActSystemSwitch.ID.BaggagePut:
				{
					this.actor.UnsetBaggage();
					break;
				}
				case DataTableActSystemSwitch.ID.CharacterController:
				{
					this.actor.SetCharacterController(isFlag);
					break;
				}
				case DataTableActSystemSwitch.ID.VelocityManger:
				{
					this.actor.SetVelocityManager(isFlag);
					break;
				}
				case DataTableActSystemSwitch.ID.FreezeRotation:
				{
					var rx		= isFlag;
					var ry		= sp.value01 > 0.0f;
					var rz		= sp.value02 > 0.0f;

					// All three axis bits are cleared first, so an axis whose value is not
					// positive ends up unfrozen. For example, value00 1, value01 0 and value02 1
					// freeze X and Z and leave Y free.
					this.actor.ClearRuntimeSpec(Actor.Spec.FreezeRotaionX | Actor.Spec.FreezeRotaionY | Actor.Spec.FreezeRotaionZ);

					if(rx)
					{
						this.actor.SetRuntimeSpec(Actor.Spec.FreezeRotaionX);
					}
					if(ry)
					{
						this.actor.SetRuntimeSpec(Actor.Spec.FreezeRotaionY);
					}
					if(rz)
					{
						this.actor.SetRuntimeSpec(Actor.Spec.FreezeRotaionZ);
					}

					// Applies the spec only after all three bits are updated, so the result
					// matches the full spec.
					this.actor.SetFreezeSettingFromSpec();
					break;
				}

				case DataTableActSystemSwitch.ID.FreezePosition:
				{
					// アクター毎に状態が違うため
					// 敵毎に適切なパラメータを入れること

					var px		= isFlag;
					var py		= sp.value01 > 0.0f;
					var pz		= sp.value02 > 0.0f;

					// Same scheme as FreezeRotation: value00, value01 and value02 select X, Y and
					// Z, and unselected axes are freed.
					this.actor.ClearRuntimeSpec(Actor.Spec.FreezePositionX | Actor.Spec.FreezePositionY | Actor.Spec.FreezePositionZ);
					if(px)
					{
						this.actor.SetRuntimeSpec(Actor.Spec.FreezePositionX);
					}
					if(py)
					{
						this.actor.SetRuntimeSpec(Actor.Spec.FreezePositionY);
					}
					if(pz)
					{
						this.actor.SetRuntimeSpec(Actor.Spec.FreezePositionZ);
					}

					this.actor.SetFreezeSettingFromSpec();
					break;
				}

				case DataTableActSystemSwitch.ID.UnityRigidbodyIsKinematic:
				{
					this.actor.SetRigidbodyIsKinematic(isFlag);
					break;
				}

				case DataTableActSystemSwitch.ID.CCGravityRatio:
				{
					// Uses value00 as a number, not as the on/off flag.
					this.actor.gravityRatio = sp.value00;
					break;
				}

				// カメラをシェイクさせる
				// param00 = シェイク強度
				// param01 = 横方向の揺れ幅
				// param02 = 縦方向の揺れ幅
				case DataTableActSystemSwitch.ID.CameraShake:
				{
					// The strength is truncated to int, so 2.7 becomes 2. value01 to value03 go in
					// the vector.
					GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_RequestCameraShake01, (int)sp.value00, new Vector3(sp.value01, sp.value02, sp.value03)));
					break;
				}
				// カメラをズームさせる
				// param00 = ズーム位置 (0 or 0以上で近くになる)
				// param01 = ズーム速度 (m/s)
				// param02 = ズーム回転 (rad)
				case DataTableActSystemSwitch.ID.CameraZoom:
				{
					// The int argument is fixed at 0, and all three zoom values travel in the
					// vector.
					GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_RequestCameraZoom01, (int)0, new Vector3(sp.value00, sp.value01, sp.value02)));
					break;
				}
				case DataTableActSystemSwitch.ID.ControllerVibration:
				{
					GFCInput.VibrationType type = GFCInput.VibrationType.Low;
					// Examples: value01 of 2.0 or more gives High, 1.5 gives Middle, and anything
					// below 1, including negatives, stays Low. value00 is passed as the second
					// argument.
					if(sp.value01 >= 2.0f)
					{
						type = GFCInput.VibrationType.High;
					}
					else if(sp.value01 >= 1.0f)
					{
						type = GFCInput.VibrationType.Middle;
					}

					GFCInput.Instance.RequestVibration(type, sp.value00, GFCInput.VibrationPriority.Low);
					break;
				}
				case DataTableActSystemSwitch.ID.AddAirActionCounter:
				{
					// Ignores all four values and only calls UseAirAttack on the controller.
					this.actor.controller.UseAirAttack();
					break;
				}
			}
		}
	}
}
