/*
 * Small helpers for enemy AI movement and timing. MoveStep chooses a side for sideways moves from
 * the enemy's bearing in camera space, and keeps a step value that rises from 0 to 1 at a rate set
 * when a move is set up. CoolTimeProc counts down one cooldown, and CoolTimeProcList keeps one per
 * attack think mode, filling the durations from the enemy AI data tables.
 * ActVelocityLinearInterpolater blends an actor's playback velocity toward a target over a given
 * time, driven by calls to its Update.
 */
using App.ActorCartridge;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.AIEnemy.Utility
{
	/// <summary>
	/// 自由移動の場合、移動ステップ初期化がすぐやられると、「前進→移動→前進→移動」や「後退→移動→後退→移動」のように見えてしまう
	/// なのでそれを防ぐ機能（防ぐとは言ってない）
	/// </summary>
	internal class MoveStep
	{
		private const float TryToMaintainCameraSweepDeg      = 60f;
		/// <summary>
		/// Half of the sweep is used as a symmetric limit, so an enemy within ±30° of the camera's
		/// forward axis counts as in front of it.
		/// </summary>
		private const float HalfTryToMaintainCameraSweepDeg = TryToMaintainCameraSweepDeg /2;

		private DirectionType lastDirType;
		private float moveStep = 0f;
		private bool isFirstReset = false;

		public float Step { get { return moveStep; } }

		/// <summary>
		/// Amount added per fixed timestep in UpdateMoveStep; 0.1 reaches 1 in 10 fixed steps and
		/// 0.005 needs 200, which is 0.2 s against 4 s at a 0.02 s fixed step.
		/// </summary>
		private float moveStepDelta = 1f;

		private const bool c_bMoveTowardsTargetActor = true;

		private static DirectionType SelectRandomSideDirectionType()
		{
			// The integer overload of Random.Range excludes its upper bound, so the roll is 0 or 1
			// and each side has an even chance.
			return ((0 == UnityEngine.Random.Range(0, 2)) ? DirectionType.Left : DirectionType.Right);
		}

		/// <summary>
		/// Returns false only when the target is the player and the enemy either lies within the
		/// 30° half-cone of the camera's forward axis or, outside it, is closer to the player than
		/// BattleCameraDistance minus the AI's leeway; a missing WorldObjects, another target or a
		/// missing InGameCamera all give true.
		/// </summary>
		public static bool IsBehindCamera(AICore.AIBase _aiBase)
		{
			WorldObjects worldObjects = CartridgeBase<WorldObjects>.Instance;

			if (null == worldObjects)
			{
				return true; // Within camera sights, since there is no camera
			}
			
			Actor targetActor = _aiBase.targetActor;

			if (worldObjects.player != targetActor)
			{
				return true; // Only check angle difference for player
			}
			
			Vector3 myPosition = _aiBase.myPosition;
			Vector3 cameraSpacePosition = worldObjects.camera.transform.InverseTransformPoint(myPosition);
			// Atan2(x, z) gives the horizontal bearing from the camera's forward axis, negative to
			// the left; x=0.5, z=2 gives about 14°, inside the cone, while x=1, z=1 gives 45° and
			// goes on to the distance check.
			float angleDifferenceBetweenCameraAndEnemy = Mathf.Atan2(cameraSpacePosition.x, cameraSpacePosition.z) * Mathf.Rad2Deg;
			Debug.Log($"fAngleDifferenceBetweenCameraAndEnemy: {angleDifferenceBetweenCameraAndEnemy}");
			
			// if camera will be almost be looking directly at the enemy
			if (Mathf.Abs(angleDifferenceBetweenCameraAndEnemy) < HalfTryToMaintainCameraSweepDeg)  
			{
				return false; // Do avoid
			}
			else // Add player distance condition to avoid situations where it is behind camera target, but enemy is high and close
			{	
				InGameCamera inGameCamera = worldObjects.camera?.GetComponent<InGameCamera>();

				if (null != inGameCamera)
				{
					float sideMoveStepGiveUpCameraToEnemyLeeway = _aiBase.IsBehindCameraDistanceLeeway; 

					Vector3 playerPosition = worldObjects.player.transform.position;
					
					// Despite its name, this value is the distance from the enemy to the player.
					float distanceBetweenCameraAndEnemy = Vector3.Magnitude(myPosition - playerPosition);

					Debug.Log($"Enemy player distance: {distanceBetweenCameraAndEnemy}, camera player distance: {inGameCamera.BattleCameraDistance - sideMoveStepGiveUpCameraToEnemyLeeway}, diff: {distanceBetweenCameraAndEnemy - (inGameCamera.BattleCameraDistance - sideMoveStepGiveUpCameraToEnemyLeeway)}");
					
					// With BattleCameraDistance 8 and leeway 2 the limit is 6, so an enemy 5 units
					// from the player gives false.
					if (distanceBetweenCameraAndEnemy < (inGameCamera.BattleCameraDistance - sideMoveStepGiveUpCameraToEnemyLeeway))
						return false; // Do avoid
				}
			}

			return true; // Don't avoid
		}
		
		/// <summary>
		/// An enemy near the camera's centre picks a random side; otherwise it moves toward the
		/// side it already lies on, Left for a negative bearing and Right for zero or positive. The
		/// repeated WorldObjects and player checks matter because IsBehindCamera also returns true
		/// in those cases.
		/// </summary>
		public static DirectionType CalcMoveSide(AICore.AIBase _aiBase)
		{
			if (false == IsBehindCamera(_aiBase))
				return SelectRandomSideDirectionType();
			
			WorldObjects worldObjects = CartridgeBase<WorldObjects>.Instance;

			if (null == worldObjects)
			{
				return SelectRandomSideDirectionType(); // No camera
			}

			Actor targetActor = _aiBase.targetActor;

			if (worldObjects.player != targetActor)
			{
				return SelectRandomSideDirectionType(); // Only for Player
			}

			Vector3 positionRelativeToCamera = worldObjects.camera.transform.InverseTransformPoint(_aiBase.myPosition);
			float angle = Mathf.Atan2(positionRelativeToCamera.x, positionRelativeToCamera.z) * Mathf.Rad2Deg;

			if (angle < 0.0f)
			{
				Debug.Log($"Move negative");
				return DirectionType.Left;
			}
			else
			{
				Debug.Log($"Move positive");
				return DirectionType.Right;
			}
		}

		/// <summary>
		/// Converts the chosen side into a yaw offset: Left is −90° and Right is +90°.
		/// </summary>
		public static float CalcMoveSideAngleDeg(AICore.AIBase _aiBase)
		{
			DirectionType selectedDirectionType = CalcMoveSide(_aiBase);

			switch (selectedDirectionType)
			{
				case DirectionType.Left:
					return -90.0f;

				case DirectionType.Right:
					return 90.0f;
				
				default:
					Debug.LogError($"Unsupported eDirectionType: {selectedDirectionType}");
					return 0.0f;
			}
		}

		public static DirectionType CreateDirectionType(AIEnemyBase.LotsBehavior _eBehavior, AICore.AIBase _aiBase)
		{
			// Behaviours other than the three moves leave the result as Wait.
			DirectionType newType = DirectionType.Wait;
			switch (_eBehavior)
			{
				case AIEnemyBase.LotsBehavior.MoveForward:
					newType = DirectionType.Forward;
					break;
				case AIEnemyBase.LotsBehavior.MoveBack:
					newType = DirectionType.Back;
					break;
				case AIEnemyBase.LotsBehavior.MoveSide:
					newType = CalcMoveSide(_aiBase);
					break;
			}
			return newType;
		}

		/// <summary>
		/// 自由移動ステップをセットアップする
		/// </summary>
		/// <param name="newType">移動方向</param>
		/// <param name="isChangeThinkMode">ThinkMode切り替えによる自由移動ステップ切り替えならtrue</param>
		public void SetupMoveStep(DirectionType newType, bool isChangeThinkMode = false)
		{
			// A think-mode change always takes the slow rate, whatever the previous direction.
			if (isChangeThinkMode)
			{
				moveStepDelta = 0.005f;
			}
			else
			{
				if (lastDirType == newType)
				{
					// 連続した移動方向だった場合は初期化間隔を短くする
					moveStepDelta = 0.1f;
				}
				else
				{
					// 初期化間隔を長くして「前進→移動→前進→移動」などのような動作を防ぐ
					moveStepDelta = 0.005f;
				}
			}

			lastDirType = newType;
			// Restarting the step and clearing the flag lets the next MoveStepResetOnce zero the
			// step once more.
			moveStep = 0f;
			isFirstReset = false;
		}

		/// <summary>
		/// セットアップ後1回目の自由移動初期化。
		/// </summary>
		public void MoveStepResetOnce()
		{
			// Only the first call after SetupMoveStep zeroes the step; later calls leave it
			// unchanged until the next setup.
			if (false == isFirstReset)
			{
				moveStep = 0f;
			}
			isFirstReset = true;
		}

		/// <summary>
		/// 自由移動値が指定値以上であれば、指定値を超えないように自由移動値を初期化する。
		/// 自由移動不能になったら自由移動値を使って自由移動時間を伸ばすが、無限に伸ばさないようにする
		/// </summary>
		/// <param name="thStep">制限をかける閾値</param>	
		public void MoveStepReset(float thStep = 0.5f)
		{
			// Caps the value instead of lowering it by a fixed amount: 0.8 becomes 0.5, while 0.3
			// stays at 0.3.
			moveStep = Mathf.Min(moveStep, thStep);
		}

		/// <summary>
		/// 自由移動値を更新する
		/// </summary>
		/// <param name="deltatime">Time.deltaTimeなど</param>
		/// <returns>現在の自由移動値を返す</returns>
		public float UpdateMoveStep(float deltatime)
		{
			if(moveStep < 1f)
			{
				// Scaling by deltatime over fixedDeltaTime makes the rate per fixed step
				// independent of frame time; with rate 0.1 a frame of twice the fixed step adds
				// 0.2. Clamp01 holds the value at 1, after which it stops changing.
				moveStep = Mathf.Clamp01(moveStep + (moveStepDelta * (deltatime / Time.fixedDeltaTime)));
			}
			return moveStep;
		}
	}

	#region クールタイム

	/// <summary>
	/// クールタイム処理用のクラス。
	/// </summary>
	public class CoolTimeProc
	{
		protected float coolTime;
		protected float coolTimeRemain;
		protected bool isExec;
		/// <summary>
		/// True straight after Initialize or Reset, because the remaining time is then 0.
		/// </summary>
		public bool IsElapsed => coolTimeRemain <= 0.0f;

		public CoolTimeProc() { }

		/// <summary>
		/// クールタイム処理の初期化
		/// </summary>
		/// <param name="ctime">クールタイム</param>
		public void Initialize(float ctime = 0.0f)
		{
			coolTime = ctime;
			coolTimeRemain = 0.0f;
			isExec = false;
		}

		/// <summary>
		/// クールタイム時間更新
		/// </summary>
		/// <param name="deltaTime">Time.deltaTimeなど</param>
		public void Update(float deltaTime)
		{
			if (isExec)
			{
				if (coolTimeRemain > 0.0f)
				{
					coolTimeRemain -= deltaTime;
				}
				// The remainder can drop below zero on the last tick; the countdown ends as soon
				// as it reaches 0 or less.
				isExec = !this.IsElapsed;
			}
		}

		/// <summary>
		/// クールタイム開始
		/// </summary>
		public virtual void Start()
		{
			// Start is ignored while a countdown is running, so a repeated Start never lengthens
			// it. With a cool time of 0 the run ends on the next Update.
			if (!isExec)
			{
				coolTimeRemain = coolTime;
				isExec = true;
			}
		}

		/// <summary>
		/// クールタイムを初期化する
		/// </summary>
		public void Reset()
		{
			coolTimeRemain = 0.0f;
			// Stops the countdown but keeps the configured cool time for the next Start.
			isExec = false;
		}
	}

	/// <summary>
	/// 各攻撃モードに対応する CoolTimeProc のリスト
	/// </summary>
	public class CoolTimeProcList
	{
		protected System.Collections.Generic.Dictionary<AICore.ThinkMode, CoolTimeProc> coolTimeProcList;

		public CoolTimeProcList()
		{
			// One CoolTimeProc per entry of AttackModeList; a mode listed twice keeps the last
			// instance.
			coolTimeProcList = new System.Collections.Generic.Dictionary<AICore.ThinkMode, CoolTimeProc>(AIEnemyBase.AttackModeList.Length);

			// 攻撃モード数分 CoolTimeProc を作成
			coolTimeProcList.Clear();
			foreach (var mode in AIEnemyBase.AttackModeList)
			{
				var ctimeproc = new CoolTimeProc();
				coolTimeProcList[mode] = ctimeproc;
			}
		}

		/// <summary>
		/// Uses the first think parameter ID of the enemy's row; when the enemy has no row the NONE
		/// ID is looked up, and when that lookup also fails every mode gets a cool time of 0.
		/// </summary>
		public void Initialize(DataTableActor.ID actorId)
		{
			DataTableEnemyAIParameter tbl = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableEnemyAIParameter>();
			DataTableEnemyAIThinkParameter tbl2 = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableEnemyAIThinkParameter>();

			// クールタイムデータ設定
			foreach (var mode in AIEnemyBase.AttackModeList)
			{
				float cooltime = 0.0f;

				// 敵IDから、使用する思考パターンIDを取得する。
				DataTableEnemyAIParameter.DataPack actorParam;
				DataTableEnemyAIThinkParameter.ID id = DataTableEnemyAIThinkParameter.ID.NONE;
				if (tbl.TryGetData((DataTableEnemyAIParameter.ID)actorId, out actorParam))
				{
					id = (DataTableEnemyAIThinkParameter.ID)actorParam.thinkParameterID[0];
				}

				DataTableEnemyAIThinkParameter.DataPack thinkParam;
				if (tbl2.TryGetData(id, out thinkParam))
				{
					// Each pair of modes reads one parameter array, the odd mode index 0 and the
					// even mode index 1; for example Attack05 takes Attack11Params[0] and Attack06
					// takes Attack11Params[1]. Modes outside the switch keep 0.
					switch (mode)
					{
						case AICore.ThinkMode.Attack01: cooltime = thinkParam.Attack09Params[0]; break;
						case AICore.ThinkMode.Attack02: cooltime = thinkParam.Attack09Params[1]; break;

						case AICore.ThinkMode.Attack03: cooltime = thinkParam.Attack10Params[0]; break;
						case AICore.ThinkMode.Attack04: cooltime = thinkParam.Attack10Params[1]; break;

						case AICore.ThinkMode.Attack05: cooltime = thinkParam.Attack11Params[0]; break;
						case AICore.ThinkMode.Attack06: cooltime = thinkParam.Attack11Params[1]; break;

						case AICore.ThinkMode.Attack07: cooltime = thinkParam.Attack12Params[0]; break;
						case AICore.ThinkMode.Attack08: cooltime = thinkParam.Attack12Params[1]; break;

						case AICore.ThinkMode.Attack09: cooltime = thinkParam.Attack13Params[0]; break;
						case AICore.ThinkMode.Attack10: cooltime = thinkParam.Attack13Params[1]; break;

						case AICore.ThinkMode.Attack11: cooltime = thinkParam.Attack14Params[0]; break;
						case AICore.ThinkMode.Attack12: cooltime = thinkParam.Attack14Params[1]; break;

						case AICore.ThinkMode.Attack13: cooltime = thinkParam.Attack15Params[0]; break;
						case AICore.ThinkMode.Attack14: cooltime = thinkParam.Attack15Params[1]; break;

						case AICore.ThinkMode.Attack15: cooltime = thinkParam.Attack16Params[0]; break;
						case AICore.ThinkMode.Attack16: cooltime = thinkParam.Attack16Params[1]; break;
					}
				}
				coolTimeProcList[mode].Initialize(cooltime);
			}
		}

		public void Initialize(AICore.ThinkMode thinkMode, DataTableEnemyAIBossAction.ID id)
		{
			float cooltime = 0.0f;

			DataTableEnemyAIBossAction.DataPack thinkParam;
			if (CartridgeBase<Core.DataTable>.Instance.GetTable<DataTableEnemyAIBossAction>().TryGetData(id, out thinkParam))
			{
				cooltime = thinkParam.Params[0];
			}
			// The dictionary indexer throws KeyNotFoundException when thinkMode is not in
			// AttackModeList.
			coolTimeProcList[thinkMode].Initialize(cooltime);
		}

		/// <summary>
		/// クールタイム更新
		/// attackModes@AIEnemyBaseで定数定義済み
		/// クールタイム中でない場合は更新しない
		/// </summary>
		/// <param name="deltaTime">Time.deltaTimeなど</param>
		public void UpdateCoolTime(float deltaTime)
		{
			foreach (var ctimeProc in coolTimeProcList) 
			{ 
				ctimeProc.Value.Update(deltaTime);
			}
		}

		public void StartCoolTime(AICore.ThinkMode thinkMode)
		{
			// An unknown mode is ignored without error.
			if (coolTimeProcList.TryGetValue(thinkMode, out var ctimeProc))
			{
				ctimeProc.Start();
			}
		}

		public bool IsElapsed(AICore.ThinkMode thinkMode)
		{
			if (coolTimeProcList.TryGetValue(thinkMode, out var ctimeProc))
			{
				return ctimeProc.IsElapsed;
			}
			// A mode with no entry counts as ready.
			return true;
		}
	}

	#endregion クールタイム


	/// <summary>
	/// Moves the actor's actPlayback.actVelocity linearly from its value at Start to the target
	/// over targetTime; Update must be called each frame to apply it.
	/// </summary>
	internal class ActVelocityLinearInterpolater
	{
		private Vector3 m_targetVelocity = Vector3.zero;
		private Vector3 m_startVelocity = Vector3.zero;
		private AIEnemyBase ai = null;
		private float m_targetTime = 0.0f;
		private float m_elepsedTime = 0.0f;

		public void Start(AIEnemyBase ai, float targetTime, Vector3 targetVelocity)
		{
			if (ai != null && ai.actor.actPlayback != null)
			{
				//開始時の速度
				var startVelocity = ai.actor.actPlayback.actVelocity;
				//終了時の速度と比較
				if ((startVelocity - targetVelocity).sqrMagnitude > float.Epsilon)
				{
					//速度が違うので変化開始する
					this.ai = ai;
					this.m_targetTime = targetTime;
					this.m_targetVelocity = targetVelocity;
					this.m_startVelocity = startVelocity;
					this.m_elepsedTime = 0.0f;
					return;
				}
			}

			//速度が同じだったので変化しない
			//終了時間の経過時間を目標時間に設定することで変化が終了したことにしている
			this.ai = null;
			// Equal elapsed and target times make IsComplete true at once, and the null AI makes
			// Update do nothing.
			this.m_targetTime = this.m_elepsedTime = targetTime;
		}

		public void Update(float deltaTime)
		{
			if (ai == null)
			{
				return;
			}

			if (m_elepsedTime < m_targetTime)
			{
				m_elepsedTime += deltaTime;
				// With targetTime 0.5 and 0.2 elapsed, progress is 0.4; an overshoot such as 0.55
				// gives 1.1, which Clamp01 brings to exactly the target. When targetTime is 0 the
				// outer check fails, so the velocity is never written.
				float progress = m_elepsedTime * (1.0f / m_targetTime);
				ai.actor.actPlayback.actVelocity = Vector3.Lerp(
					m_startVelocity,
					m_targetVelocity,
					Mathf.Clamp01(progress)
				);
			}
		}

		public void Reset()
		{
			ai = null;
			// Zeroing both times leaves IsComplete true.
			m_targetTime = m_elepsedTime = 0.0f;
		}

		public bool IsComplete
		{
			get
			{
				return this.m_elepsedTime >= this.m_targetTime;
			}
		}
	}
}
