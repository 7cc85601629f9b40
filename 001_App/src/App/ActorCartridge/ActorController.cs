/*
 * Drives one actor's movement and its reaction to being hit, running once per physics step.
 * Register passes the initialize and late fixed update callbacks to the cartridge base. Actors
 * with the CharacterControll spec build a fresh velocity each step from gravity, animator motion,
 * the velocity manager and act velocity, and hand it to CharacterControllerPlus. After physics
 * runs, they rebuild the ground, fall and gravity flags. Other actors write their Rigidbody
 * velocity directly. OnTriggerStay turns contact with an attack collider into damage, knockback,
 * condition build-up, act requests, rewards, hit stop and hit effects, sharing the state flags and
 * the attack-collider ignore list with the update path.
 */
using System;
using UniRx;
using UnityEngine;
using Rensaren.Core;
using static Rensaren.Core.Tweening;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using App.Core;
using Cysharp.Threading.Tasks;

namespace App.ActorCartridge
{
	/// <summary>
	/// One per GameObject. The update half reads and writes the flags and controllers declared
	/// here, and the trigger callbacks at the end of the class use the same actor to react to
	/// contacts and hits.
	/// </summary>
	[DisallowMultipleComponent]
	public class ActorController : ActorCartridgeBase<ActorController>
	{
		/// <summary>
		/// Bit flags, so several can be set at once. All and ClearStateFlags both cover the low
		/// eight bits, so ClearState(State.All) wipes every defined flag, the placeholder bits
		/// included.
		/// </summary>
		[Flags]
		public enum State
		{
			None				= 0,
			OnGround			= 1 << 0,
			Fall				= 1 << 1,
			NoneGravity			= 1 << 2,
		
			Dummy03				= 1 << 3,
			Dummy04				= 1 << 4,
			Dummy05				= 1 << 5,
			Dummy06				= 1 << 6,
			Dummy07				= 1 << 7,
			
			All					= 0xFF,
			ClearStateFlags		= 0xFF,
		}
		/// <summary>
		/// Rebuilt from the character controller after each physics step by
		/// updateCharacterControllerAfter. It is wiped in every step by updateController, so flags
		/// set from outside last only until the next update.
		/// </summary>
		private ActorController.State	state;
		
		/// <summary>
		/// Accumulated falling speed. applyGravity adds to it while the actor is off stable ground
		/// and zeroes it on landing or when gravity is off. It persists between steps, unlike the
		/// rbVelocity built from zero each step.
		/// </summary>
		private Vector3 gravityVelocity { get; set; } = Vector3.zero;

		/// <summary>
		/// Scales Physics.gravity per second in applyGravity. With the default 2.0 and a 0.02 s
		/// step, each airborne step adds gravity times 0.04 to gravityVelocity.
		/// </summary>
		[SerializeField][Header("ワールドグラビティに乗算するキャラ固有重力加速度")]
		private float					m_mulGravity = 2.0f;

		/// <summary>
		/// Holds timed velocities registered from outside, such as knockback from OnTriggerStay.
		/// Its Update(deltaTime) returns the summed velocity that is added into the movement for
		/// that step.
		/// </summary>
		private VelocityManager			m_velocityManager			= new VelocityManager(8);
		private HomingManager			m_homingManager				= new HomingManager(1);
		private TargetLookAt			m_targetLookAt				= new TargetLookAt();
		/// <summary>
		/// Keeps track of attack colliders that already hit this actor, so OnTriggerStay does not
		/// apply the same hit on every stay event. _lateFixedUpdate advances it with the step time.
		/// </summary>
		private AttackColliderIgnoreManager m_attackColliderIgnoreManager = new AttackColliderIgnoreManager();

		/// <summary>
		/// Serialized so inspector settings are kept. It is initialized only for CharacterControll
		/// actors, and its isGround, isFall and stable-ground results drive gravity, landing and
		/// the state flags.
		/// </summary>
		[SerializeField]
		private CharacterControllerPlus	m_characterController		= new CharacterControllerPlus();

		/// <summary>
		/// Step materials, when present, take priority over the controller's ground data in
		/// GetStageGroundType and GetStageGroundWaterTransform.
		/// </summary>
		private StepMaterialList		m_stepMaterialList			= new StepMaterialList();

		//ヒットエフェクトタイプ（レベル別）
		private readonly DataTableActHitEffectType.ID[] tblHityEffectTypeSlash			= new DataTableActHitEffectType.ID[] { DataTableActHitEffectType.ID.SlashS, DataTableActHitEffectType.ID.SlashM, DataTableActHitEffectType.ID.SlashL };
		/// <summary>
		/// These four tables each hold three entries, indexed 0 to 2 by the effect level chosen in
		/// OnTriggerStay: 0 under super armor, 1 for a normal hit and 2 for a killing hit.
		/// </summary>
		private readonly DataTableActHitEffectType.ID[] tblHityEffectTypeThrust			= new DataTableActHitEffectType.ID[] { DataTableActHitEffectType.ID.ThrustS, DataTableActHitEffectType.ID.ThrustM, DataTableActHitEffectType.ID.ThrustL };
		private readonly DataTableActHitEffectType.ID[] tblHityEffectTypeBlow			= new DataTableActHitEffectType.ID[] { DataTableActHitEffectType.ID.BlowS, DataTableActHitEffectType.ID.BlowM, DataTableActHitEffectType.ID.BlowL };
		private readonly DataTableActHitEffectType.ID[] tblHityEffectTypeOnlyElement	= new DataTableActHitEffectType.ID[] { DataTableActHitEffectType.ID.OnlyElementS, DataTableActHitEffectType.ID.OnlyElementM, DataTableActHitEffectType.ID.OnlyElementL };

		//テーブルIDの未設定値
		private const int				kNoneTableID				= 1225125243;

		/// <summary>
		/// カートリッジ登録関数
		/// </summary>
		public override void Register()
		{
			//キャラクタータイプによって更新していく関数を替える
			System.Action<float> fixedUpdateLastCharacterControll = null;
			// The late callback is passed only when the prefab spec includes CharacterControll.
			// Otherwise null goes in that slot and updateCharacterControllerAfter is never
			// scheduled.
			if (actor.isPrefabSpec(Actor.Spec.CharacterControll))
			{
				fixedUpdateLastCharacterControll = _fixedUpdateLastCharacterControll;
			}
			base.Entry(null, _initialize, null, null, _lateFixedUpdate, fixedUpdateLastCharacterControll, null, null, null);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="fromPool"></param>
		private void _initialize(bool fromPool)
		{
			// CharacterControll actors set up the controller and look-at. All other actors set up
			// homing instead, because updateController is the only path that updates homing.
			if (actor.isSpec(Actor.Spec.CharacterControll))
			{
				m_characterController.Initialize(
					actor, 
					actor.unityRigidbody, 
					actor.bodyInformation,
					actor.physicsCollider
				);
				
				m_targetLookAt.Initialize(actor);
			}
			else
			{
				m_homingManager.Initialize();
			}
						
			//速度管理
			if ( actor.isSpec(Actor.Spec.VelocityManager) )
			{
				m_velocityManager.Initialize();
			}

			//攻撃コライダーイグノア初期化
			m_attackColliderIgnoreManager.Initialize();

			//Rigidbodyがある場合は速度の初期化
			if (actor.unityRigidbody != null)
			{
				actor.unityRigidbody.velocity = Vector3.zero;
			}

			//重力加速
			gravityVelocity = Vector3.zero;
			
			//フラグクリア
			state = State.None;
			
			//Rigidbodyがある場合は速度の初期化
			if (actor.unityRigidbody != null)
			{
				actor.unityRigidbody.velocity = Vector3.zero;
				actor.unityRigidbody.angularVelocity = Vector3.zero;
			}
		}

		/// <summary>
		/// LateFixedUpdate
		/// </summary>
		private void _lateFixedUpdate(float deltaTime)
		{
			// Until act playback has started, nothing moves, the one-shot first velocity stays
			// pending and the ignore list does not advance.
			if( !actor.actPlayback.isPlaybackStart ){ return; }

			//第一テイクの加速度を付与
			if ( onFirstAddVelocity != null)
			{
				// One-shot: the callback receives the stored velocity and drag once, on the first
				// step after playback starts, and is then cleared so later steps skip it.
				onFirstAddVelocity(actor, firstAddVelocity, firstDrag);
				onFirstAddVelocity = null;
			}

			//「CharacterController」を使った移動
			if (actor.isSpec(Actor.Spec.CharacterControll))
			{
				updateCharacterController(deltaTime);
			}
			else//RigidbodyをAddForceして物理エンジンに移動してもらう
			{
				updateController(deltaTime);
			}
			
			// Runs after movement on both paths, so entries in the ignore list age even for actors
			// that are not moved by CharacterControllerPlus.
			m_attackColliderIgnoreManager.Update(deltaTime);
		}
		
		/// <summary>
		/// Scheduled only when Register saw the CharacterControll prefab spec. It still re-checks
		/// the runtime spec before touching the controller.
		/// </summary>
		private void _fixedUpdateLastCharacterControll(float deltaTime)
		{
			if ( actor.isSpec(Actor.Spec.CharacterControll) )
			{
				updateCharacterControllerAfter(deltaTime);
			}
		}

		/// <summary>
		/// ステートが立っているか
		/// </summary>
		/// <param name="s"></param>
		public bool IsState(ActorController.State s)
		{
			// True when any of the given bits is set, not only when all of them are. For example,
			// IsState(OnGround | Fall) is true while only Fall is set.
			return (state & s) != 0;
		}

		/// <summary>
		/// ステートを立てる
		/// </summary>
		/// <param name="s"></param>
		public void SetState(ActorController.State s)
		{
			// ORs the bits in and leaves the other flags as they are.
			state |= s;
		}

		/// <summary>
		/// ステートを落とす
		/// </summary>
		/// <param name="s"></param>
		public void ClearState(ActorController.State s)
		{
			// Clears only the given bits. Passing State.All empties the set.
			state &= ~s;
		}

		/// <summary>
		/// 「CharacterController」を使いつつ、さらに独自実装を加えた方式
		/// </summary>
		/// <param name="deltaTime"></param>
		private void updateCharacterController(float deltaTime)
		{

			// Step order matters here. rbVelocity is rebuilt from zero before each contribution is
			// added, the act hooks below read the controller's ground results from the last
			// physics step, and m_characterController.Update runs last so it uses the velocity
			// summed in this step.
			bool bGravityOff = false;
			if (actor.actPlayback.isState(ActPlaybackState.State.GravityOff))
			{
				bGravityOff = true;
			}
			
			//回転
			Quaternion targetLook;
			if (m_targetLookAt.Update(deltaTime, out targetLook))
			{
				actor.transform.rotation = targetLook;
			}

			//「CharacterController」に与える速度
			m_characterController.rbVelocity = Vector3.zero;

			//重力加速を適用
			applyGravity(bGravityOff, deltaTime);
			// Gravity goes into the vertical velocity scaled by the actor's gravityRatio. The
			// rbVelocity is rebuilt from zero each step, and the vertical velocity is used for that step only.
			m_characterController.verticalVelocity += gravityVelocity * actor.gravityRatio;


			//UnityRigidBodyを利用したアニメーターの移動
			if (!actor.actPlayback.isState(ActPlaybackState.State.IgnoreMotionVelocity))
			{
				m_characterController.rbVelocity += actor.actPlayback.actAnimatorVelocity;
			}
			
			//速度管理
			if ( actor.isSpec(Actor.Spec.VelocityManager) )
			{
				m_characterController.rbVelocity += m_velocityManager.Update(deltaTime);
			}

			//Act速度加算
			if (actor.isSpec(Actor.Spec.ActPlaybackVelocity))
			{
				m_characterController.rbVelocity += actor.actPlayback.actVelocity;
			}

			//座り込みスタン補正
			downLoopStunHook();

			//落下確定時にスゥーッとした移動を入れるかどうか
			shiftFallAction(actor.actPlayback.isState(ActPlaybackState.State.NoFall_Shift));
			
			//着地した時にスゥーッとした移動を入れるかどうか
			shiftGroudTouchAction(bGravityOff);

			//空中にいない＆エリア内にいる際にジャンプ＆攻撃カウンターを回復
			if (m_characterController.isGround && !actor.actPlayback.isState(ActPlaybackState.State.ActTypeAir))
			{
				RestAirJump();
				RestAirAttack();
			}

			//サブアニメーション更新
			secondaryAnimationUpdate();

			//デッドと削除のチェック
			deadAndRemove();
			
			//物理計算するコントローラ更新
			m_characterController.Update(deltaTime, actor.bodyInformation, bGravityOff);
		}
		
		/// <summary>
		/// LastFixedUpdateが必要なコントローラの更新
		/// </summary>
		/// <param name="deltaTime"></param>
		private void updateCharacterControllerAfter(float deltaTime)
		{
			// Runs after physics. The flags are cleared and then set again from this step's
			// controller results, so OnGround, Fall and NoneGravity always reflect the latest
			// physics result. downLoopStunHook reads them in the next step.
			bool bGravityOff = false;
			if (actor.actPlayback.isState(ActPlaybackState.State.GravityOff))
			{
				bGravityOff = true;
			}

			//ステートのクリア
			ClearState(State.All);
			
			// いろいろなステートを設定
			if (m_characterController.isGround)
			{
				SetState( State.OnGround );
			}
			
			if (m_characterController.isFall)
			{
				SetState( State.Fall );
			}
			
			if (bGravityOff)
			{
				SetState( State.NoneGravity );
			}

			//物理計算後の位置取得など色々
			m_characterController.UpdateAfterPhysicsCalculation();
		}

		/// <summary>
		/// 「Rigidbody」にAddForceをして、物理エンジンに移動してもらう方式
		/// </summary>
		/// <param name="deltaTime"></param>
		private void updateController(float deltaTime)
		{
			//速度管理
			if ( actor.isSpec(Actor.Spec.VelocityManager) )
			{
				// With the VelocityManager spec, the Rigidbody velocity is replaced by the
				// manager's output, so earlier physics velocity is discarded. Without it, the
				// existing velocity carries over and act velocity is added on top.
				actor.unityRigidbody.velocity	= Vector3.zero;
				actor.unityRigidbody.velocity	+= m_velocityManager.Update(deltaTime);
			}

			//Act速度加算
			if (actor.isSpec(Actor.Spec.ActPlaybackVelocity))
			{
				actor.unityRigidbody.velocity	+= actor.actPlayback.actVelocity;
			}
			
			//ホーミング更新
			m_homingManager.Update(deltaTime);
			
			//ステートのクリア
			ClearState(State.All);
		}

		/// <summary>
		/// 重力加速を適用
		/// </summary>
		/// <param name="bGravityOff"></param>
		/// <param name="deltaTime"></param>
		private void applyGravity(bool bGravityOff, float deltaTime)
		{
			//重力フラグがONの場合は速度をクリアにして重力を加えない
			if (bGravityOff)
			{
				// With gravity off, the accumulated fall speed is dropped, not just paused, so
				// falling starts again from zero when gravity returns.
				gravityVelocity = Vector3.zero;
				return;
			}
			//重力加速を追加
			if (m_characterController.isStableGround)
			{
				//移動不可能な坂以外に着地している場合
				if ( !m_characterController.wasGround && !m_characterController.wasStableGround )
				{
					//重力加速を解除
					gravityVelocity = Vector3.zero;
				}
			}
			else
			{
				//前フレームが着地してたらグラビティをキャンセル
				if (m_characterController.wasGround)
				{
					// Applied only on the step after leaving the ground. It adds the projection of
					// rbUp onto the horizontal velocity before normal gravity accumulation starts.
					gravityVelocity += Vector3.Project(m_characterController.rbUp, m_characterController.horizontalVelocity);
				}

				//重力加速を適用させます
				float mulGravity = m_mulGravity * deltaTime;
				// Example: with gravity (0, -9.81, 0), m_mulGravity 2 and deltaTime 0.02, each
				// step adds (0, -0.3924, 0). Speed keeps growing until stable ground resets it.
				gravityVelocity += Physics.gravity * mulGravity;
			}
		}

		/// <summary>
		/// セカンダリーアニメーション更新
		/// </summary>
		private void secondaryAnimationUpdate()
		{
			// Actors without a secondary animation skip both the death handling and the HP update
			// below.
			if (actor.secondaryAnimation != null)
			{
				//死亡フラグ管理中は0.0fのまま
				if (actor.actPlayback.isState(ActPlaybackState.State.Dead))
				{
					// While the Dead state holds, this branch runs every step. It pins hitPoint at
					// zero and calls StartDeadTimer each time.
					actor.secondaryAnimation.hitPoint = 0.0f;
					actor.actPlayback.StartDeadTimer();
					return;
				}
	
				//被ダメの更新
				if (actor.parameter.actorParameter.hp.ratio > 0.0f)
				{
					// Only positive ratios are copied. If HP reaches zero without the Dead state,
					// hitPoint keeps its last positive value.
					actor.secondaryAnimation.hitPoint	= actor.parameter.actorParameter.hp.ratio;
				}
			}
		}

		/// <summary>
		/// 死亡処理
		/// </summary>
		private void deadAndRemove()
		{
			//エネミーは消える
			if (actor.actorType == DataTableActorType.ID.ENEMY)
			{
				//削除対象
				if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
				{
					//コライダー削除
					if (actor.pushingCollider != null && actor.pushingCollider.enabled)
					{
						// Only enemies are affected. While the dead act type lasts, the pushing
						// collider is disabled, and the actor is handed to the ActorManager for
						// removal once the dead timer reports its maximum.
						actor.pushingCollider.enabled = false;
					}

					//死亡タイマー確認
					if (actor.actPlayback.IsDeadTimerMax())
					{
						//アクター削除
						ActorManager.Instance.RemoveActor(actor);
					}
				}
				else
				{
					//コライダー生成
					if (actor.pushingCollider != null && !actor.pushingCollider.enabled)
					{
						// When the enemy is not in the dead act type, the pushing collider is
						// enabled again if it was off.
						actor.pushingCollider.enabled = true;
					}
				}
			}
		}
		
		/// <summary>
		/// ダウンループのスタン移動補正
		/// </summary>
		private void downLoopStunHook()
		{
			//パラメーターがなければ処理しない
			if( actor.parameter == null ){ return; }
			// A dead actor gets no stun transitions. Actors without parameters return on the line
			// above.
			if ( actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) ){ return; }

			//被ダメかスタンしてなければ処理しない
			bool bConditionStun				= actor.parameter.isConditionStun;
			bool bStuned					= actor.actPlayback.isState(ActPlaybackState.State.ActTypeStun);
			
			// In the down loop, once the stun condition has ended and the act has run longer than
			// 0.3 seconds, the actor is sent to the loop-to-idle act. For example, at 0.31 s with
			// no stun condition it leaves the loop.
			if ( actor.actPlayback.activeActID == DataTableAct.ID.DMG_DOWN_LOOP )
			{
				//ループモーションに行っても0.3秒でループアニメ解除、スタン解除してなかったら
				if( !bConditionStun && actor.actPlayback.actRealTime > 0.3f )
				{
					actor.actPlayback.RequestAct(DataTableAct.ID.DMG_DOWN_LOOP_TO_IDLE, false);
				}
			}
			else if ( bConditionStun && !bStuned && IsState(State.OnGround) )
			{
				//スタン移動を許可する
				if ( actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift) )
				{
					// A stun condition without the stun act starts the stun only on ground, using
					// last step's OnGround flag, and only while the current act allows an idle
					// shift.
					actor.actPlayback.RequestAct(DataTableAct.ID.STUN_START, false);
				}
			}
			else if ( !bConditionStun & bStuned && IsState(State.OnGround) )
			{
				// The stun act ends once the stun condition has cleared and the actor is on
				// ground.
				actor.actPlayback.RequestAct(DataTableAct.ID.STUN_END, false);
			}
		}

		/// <summary>
		/// 落下確定時にスゥーッとした移動を入れるかどうか
		/// </summary>
		/// <param name="nofallShift"></param>
		private void shiftFallAction(bool nofallShift)
		{
			//明示的に禁止されている場合
			if(nofallShift) { return; }
			
			//完全固定されているもの
			if ( actor.isSpec(Actor.Spec.NoFallShift) ) { return; }

			//落下中に落下モーションへ移行
			if(m_characterController.isFall)
			{
				// Requested on every step while falling. A per-actor fall act, if set, replaces
				// the generic FALL act.
				if(actor.actPlayback.fallActID == DataTableAct.ID.NONE)
				{
					actor.actPlayback.RequestAct(DataTableAct.ID.FALL, false);
				}
				else
				{
					actor.actPlayback.RequestAct(actor.actPlayback.fallActID, false);
				}
			}
		}
		
		/// <summary>
		/// 着地したタイミングでモーション移行
		/// </summary>
		/// <param name="bSkip"></param>
		private void shiftGroudTouchAction(bool bSkip)
		{
			// Skipped while gravity is off, the same flag that zeroes gravity in applyGravity.
			if(bSkip) { return; }
			
			//着地した時にスゥーッとした移動を入れる
			//着地Actが設定されていない場合は何もしない
			if (actor.actPlayback.groundTouchActID == DataTableAct.ID.NONE) { return; }

			//動く坂じゃない場合は通常着地処理
			if ( m_characterController.isStableGround && m_characterController.wasStableGround)
			{
				// The stable-ground condition holds on every step spent on stable ground, not just
				// the landing step, so the landing act is requested again on each such step.
				if ( actor.actPlayback.groundTouchActID != DataTableAct.ID.NONE )
				{
					actor.actPlayback.RequestAct(actor.actPlayback.groundTouchActID, false);
				}
			}
		}

		/// <summary>
		/// 地形判定用データの取得（ステップマテリアルを考慮）
		/// </summary>
		public DataTableStageGroundType.ID GetStageGroundType()
		{
			// A current step material overrides the ground type that the character controller
			// detected.
			StepMaterial stepMaterial = stepMaterialList.currentStepMaterial;
			if (stepMaterial != null)
			{
				return stepMaterial.colliderStepMaterial;
			}

			return m_characterController.stageGroundType;
		}

		/// <summary>
		/// 水面子取得（ステップマテリアルを考慮）
		/// </summary>
		public Transform GetStageGroundWaterTransform()
		{
			// Same priority as GetStageGroundType: the step material's water transform, then the
			// controller's.
			StepMaterial stepMaterial = stepMaterialList.currentStepMaterial;
			if (stepMaterial != null)
			{
				return stepMaterial.waterTransform;
			}

			return m_characterController.stageWaterTransform;
		}
		
		/// <summary>
		/// ステップマテリアルリストの初期化（外から呼ばれるのでパブリック）
		/// </summary>
		public void InitializeStepMaterialList()
		{
			// Called from outside this class. The null-conditional call keeps it from throwing if
			// the list is null.
			stepMaterialList?.Initialize();
		}
		
		/// <summary>
		/// Other actors' hit handling reaches this through actor.controller to register knockback
		/// on both the target and the attacker.
		/// </summary>
		public VelocityManager velocityManager					{ get { return m_velocityManager; } }

		public TargetLookAt targetLookAt							{ get { return m_targetLookAt; } }

		public CharacterControllerPlus characterController		{ get { return m_characterController; } }

		public StepMaterialList stepMaterialList					{ get { return m_stepMaterialList; } }

		public HomingManager homingManager						{ get { return m_homingManager; } }

		/// <summary>
		/// Scales gravity per second in applyGravity. A change takes effect on the next airborne
		/// step.
		/// </summary>
		public float mulGravity
		{
			get { return m_mulGravity; }
			set { m_mulGravity = value; }
		}

		/// <summary>
		/// 第一テイクの加速を一回だけ設定出来る
		/// </summary>
		public System.Action<Actor, Vector3, float> onFirstAddVelocity { get; set; } = null;
		
		/// <summary>
		/// Stored values handed to onFirstAddVelocity on its single call in _lateFixedUpdate. Set
		/// them before playback starts.
		/// </summary>
		public Vector3 firstAddVelocity { get; set; } = Vector3.zero;
		public float firstDrag { get; set; } = 0.0f;
		
		/// <summary>
		/// 空中ジャンプを使った
		/// 着地したときと、エリアに入ったときに回復
		/// </summary>
		private bool				m_airJumpUse				= false;
		
		/// <summary>
		/// 空中ジャンプが残ってるか
		/// </summary>
		public bool				isCanAirJump				{ get { return m_airJumpUse; } }
		
		/// <summary>
		/// 空中ジャンプを使った
		/// </summary>
		public void	UseAirJump()
		{
			// The flag reads true while an air jump is still available. Using one sets it false
			// until a grounded step outside an air act calls RestAirJump.
			m_airJumpUse			= false;
		}
		
		/// <summary>
		/// 空中ジャンプを使ってない状態にする
		/// 着地したときと、エリアに入ったときに回復
		/// </summary>
		public void RestAirJump()
		{
			// Called from updateCharacterController on every grounded step outside an air act, so
			// landing restores the air jump.
			m_airJumpUse			= true;
		}
		
		/// <summary>
		/// 空中攻撃を使った
		/// 着地したときと、エリアに入ったときに回復
		/// </summary>
		private bool				m_airAttackUse				= false;
		
		/// <summary>
		/// 空中攻撃が残ってるか
		/// </summary>
		public bool					isCanAirAttack			{ get { return m_airAttackUse; } }
		
		/// <summary>
		/// 空中攻撃を使った
		/// </summary>
		public void	UseAirAttack()
		{
			// Same rule as the air jump: false until the next grounded, non-air step calls
			// RestAirAttack.
			m_airAttackUse			= false;
		}
		
		/// <summary>
		/// 空中攻撃を使ってない状態にする
		/// 着地したときと、エリアに入ったときに回復
		/// </summary>
		public void	RestAirAttack()
		{
			// Restored together with the air jump in updateCharacterController.
			m_airAttackUse = true;
		}

		/// <summary>
		/// 当り判定イベント
		/// </summary>
		/// <param name="otherCollider"></param>
		void OnTriggerEnter(Collider otherCollider) 
		{
			// Only colliders on layer 30 that carry ActorColliderInfo are handled. The other
			// actor's enter callback receives that actor, the collider and this actor, in that
			// order.
			GameObject otherGameObject = otherCollider.gameObject;

			//自分
			if (this == otherGameObject) { return; }
			
			//アクターレイヤー
			const int LAYER_ACTOR_BODY		= 30; 
			
			//ボディ
			if (otherGameObject.layer == LAYER_ACTOR_BODY)
			{
				ActorColliderInfo actorColliderInfo = otherGameObject.GetComponent<ActorColliderInfo>();
				if (actorColliderInfo == null) { return; }

				//別ActorのonActorEventEnterを叩く
				actorColliderInfo.actor.onActorEventEnter?.Invoke(actorColliderInfo.actor, otherCollider, this.actor);
			}
		}


		/// <summary>
		/// 当り判定イベント
		/// </summary>
		/// <param name="otherCollider"></param>
		void OnTriggerExit(Collider otherCollider) 
		{
			// Mirrors OnTriggerEnter for the exit callback, with the same layer and component
			// checks.
			GameObject otherGameObject = otherCollider.gameObject;
				
			//アクターレイヤー
			const int LAYER_ACTOR_BODY		= 30; 
			
			//ボディ
			if (otherGameObject.layer == LAYER_ACTOR_BODY)
			{
				ActorColliderInfo actorColliderInfo = otherGameObject.GetComponent<ActorColliderInfo>();
				if (actorColliderInfo == null) { return; }

				//別ActorのonActorEventExitを叩く
				actorColliderInfo.actor.onActorEventExit?.Invoke(actorColliderInfo.actor, otherCollider, this.actor);
			}
		}


		/// <summary>
		///  TriggerStay - AttackColliderChecker
		/// </summary>
		/// <param name="collider"></param>
		const int kAttackLayer = 1112064;
		/// <summary>
		/// Order of early returns: the layer mask filter, then invincibility, missing parameters,
		/// zero HP, the ignore list and a hit from this actor's own attack. The collider is added
		/// to the ignore list before the onDamageEnter veto further down, so a vetoed hit is still
		/// recorded.
		/// </summary>
		private void OnTriggerStay(Collider collider)
		{
			//それ以外は無視
			if ( 0 == (kAttackLayer & (1 << collider.gameObject.layer)) ) { return; }

			//ダメージ無効フラグがONの場合は何もしない
			if ( actor.actPlayback.isState(ActPlaybackState.State.ArmorTypeInvincible) ) { return; }
			
			//hpパラメーターがなければダメージ判定はしない
			if (actor.parameter.actorParameter == null) { return; }
			
			//HPが0の場合
			if ( actor.parameter.actorParameter.hp.IsZero() ){ return; }

			//判定中の攻撃コライダーチェック
			AttackCollider attackCollider		= collider.GetComponent<AttackCollider>();
			// The ignore key combines the collider ID, its group, the attacker's playback publish
			// counter and this actor's unique ID. A new publish counter on the attacker therefore
			// makes a new key even for the same collider.
			if ( m_attackColliderIgnoreManager.Contains(attackCollider.colliderID, attackCollider.parameter.group,
				     attackCollider.actor.actPlayback.publishCounter, actor.actorUniqID) ) 
			{ return; }


			//自身の攻撃判定は無視
			if ( attackCollider.actor == actor ) { return; }

			//特定条件でこの攻撃コライダーを無視する（他の攻撃コライダーグループでも）
			m_attackColliderIgnoreManager.Register(attackCollider.colliderID, attackCollider.parameter.group, 
				attackCollider.actor.actPlayback.publishCounter, actor.actorUniqID, attackCollider.parameter.interval);

			//攻撃者
			Actor attackActor					= attackCollider.actor;

			//ダメージ
			ActorActPlayback actPlayback		= actor.actPlayback;

			//アクター位置
			Vector3 attackPos					= attackActor.unityRigidbody.position;
			// The attack direction is horizontal only, from this actor toward the attacker's
			// Rigidbody, with y forced to zero. It is normalized below and used for knockback,
			// facing and the back check.
			Vector3 hitPos						= actor.unityRigidbody.transform.position;
			Vector3 hitForward					= actor.unityRigidbody.transform.forward;
			
			//お互いのベクトルを算出
			Vector3 stratgeyBetweenVector		= new Vector3(attackPos.x - hitPos.x, 0, attackPos.z - hitPos.z);

			//お互いのベクトルを正規化
			Vector3 stratgeyBetweenVectorNorm	= stratgeyBetweenVector.normalized;
			// World up is used for the facing rotations below, whatever the slope under the actor.
			Vector3 hitUpVector					= Vector3.up;

			//ダメージ計算KEYを取得
			var calcFlag						= DamageProcessing.CalculateStateFlag.None;

			//攻撃レベル
			var DamageLevel						= attackCollider.parameter.damageLevel;

			//シャトー判定
			//シャトー中かつ発動8フレーム以内（0フレームから8フレーム）
			if ( (actPlayback.activeActID == DataTableAct.ID.PARRY) && (actPlayback.isState(ActPlaybackState.State.InnerState00)) && 
			     (!attackCollider.isCanNotParryAttack) )
			{
				//判定成功！パリィ成功！
				if ( attackCollider.isParrySuccess )
				{
					// A parry outcome is flagged only while this actor is in the PARRY act with
					// InnerState00 and the collider is parryable. The collider's isParrySuccess
					// picks success or failure.
					calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.ParrySuccess);
				}
				else
				{
					calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.ParryFail);
				}
			}
			
			//空中にいるかどうか
			if ( actPlayback.isState(ActPlaybackState.State.ActTypeAir) )
			{
				calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.Air);
			}
			
			//ダウン中かどうか
			if ( actPlayback.isState(ActPlaybackState.State.ActTypeDown) )
			{
				calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.Down);
			}
			
			//スタン中かどうか
			if ( actPlayback.isState(ActPlaybackState.State.ActTypeStun) || actPlayback.isState(ActPlaybackState.State.ArmorTypeFakeStun) || actor.parameter.isFakeStun )
			{
				calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.Stun);
			}
			
			//被ダメ中
			if ( actPlayback.isState(ActPlaybackState.State.ActTypeDamage) )
			{
				calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.Damage);
			}
			
			//スーパーアーマー中
			if ( actPlayback.isState(ActPlaybackState.State.ArmorTypeSuper) || actor.parameter.isForceSuperArmor )
			{
				calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.SuperArmor);
			}

			//専用攻撃タイプ
			if ( attackCollider.parameter.attackType == DamageProcessing.AttackType.Upper )
			{
				calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.AttackUpper);
			}

			if ( attackCollider.parameter.attackType == DamageProcessing.AttackType.Blow )
			{
				calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.AttackBlow);
			}

			//攻撃は背後から
			if ( Vector3.Dot(hitForward, stratgeyBetweenVectorNorm) < 0.0f )
			{
				// A negative dot product between this actor's forward and the direction to the
				// attacker means the attacker is behind. For example, forward (0,0,1) and
				// direction (0,0,-1) give -1, so Back is set.
				calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.Back);
			}

			//攻撃計算
			var hitBeforeHp = actor.parameter.actorParameter.hp.t;
			
			DamageProcessing.AttackResult attackResult;
			
			// Base attack values come from the collider and this actor. The HP captured just above
			// is the value before this hit's damage is subtracted.
			DamageProcessing.CalculateAttackValue(out attackResult, attackCollider, actor);

			//ギミック判定
			var isGimmick = false;

			// Gimmick types keep their facing later and go into the damage calculation with
			// isGimmick set.
			if ( actor.actorType == DataTableActorType.ID.GIMMICK || 
			     actor.actorType == DataTableActorType.ID.GIMMICK_ATTACK || 
			     actor.actorType == DataTableActorType.ID.GIMMICK_ATTACKWEAPON )
			{
				isGimmick = true;
			}
			
			//バディ判定
			var isBuddy = false;

			if ( actor.actorType == DataTableActorType.ID.BUDDY )
			{
				isBuddy = true;
			}
			
			
			//ダメージ計算
			DamageProcessing.Result damageResult;

			//耐久力を取得
			var deffenceBodyType = DamageProcessing.DeffenceBodyType.None;
			var deffenceType = DamageProcessing.DeffenceType.Light;
			
			// The defence defaults, body None and type Light, apply only when the actor has no
			// parameter object.
			if ( actor.parameter != null )
			{
				deffenceBodyType = actor.parameter.deffenceBodyType;
				deffenceType = actor.parameter.deffenceType;
			}

			//スタン中のダメージ強化
			if ( actor.isSpec(Actor.Spec.StunDamageBuff) && (actor.parameter != null && actor.parameter.isConditionStun) )
			{
				calcFlag = DamageProcessing.setCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.DamageBuff);
			}

			// All state flags, the damage level and the defence values feed one calculation. Its
			// result supplies damage, stun and element damage, the reaction act, flip, hit stop
			// frames and the death decision.
			DamageProcessing.Calculate(out damageResult, attackResult, hitBeforeHp, calcFlag, 
				DamageLevel, deffenceType, deffenceBodyType, isGimmick: isGimmick,
				isBuddy: isBuddy,isExecRatioLimit: actor.parameter.actorParameter.hp.IsExecRatioLimit());

			//ダメージ許可チェック
			if ( actor.onDamageEnter != null )
			{
				//ダメージを無効にする
				if ( actor.onDamageEnter(actor, attackCollider) ) { return; }
			}

			var elementType = DamageProcessing.ElementType.Normal;


			//ノックバック
			float knockBackLength = attackCollider.parameter.knockBackLength;
			float knockBackTime = attackCollider.parameter.knockBackTime;

			float knockBackYLength = attackCollider.parameter.knockBackYLength;
			float knockBackYTime = attackCollider.parameter.knockBackYTime;

			//Comboで次のCommboナンバーに遷移する
			int attackActorBattleWeight = attackCollider.actor.battleWeight;
			int ActorBattleWeight = actor.battleWeight;
			float BattleWeight = attackActorBattleWeight + ActorBattleWeight;
			// Only Normal and Explosion knockback types move anything. Every push is a
			// linear-eased velocity registered in the velocity managers and is applied only when
			// its time is above zero.
			switch (attackCollider.parameter.knockBackType)
			{
				case DamageProcessing.KnockBackType.Normal:
					if (knockBackTime > 0.0f)
					{
						if (attackActorBattleWeight >= ActorBattleWeight)
						{
							actor.controller.velocityManager.Register(ConstantVelocity.Easing(EaseType.Linear,
							knockBackTime, -(stratgeyBetweenVectorNorm * knockBackLength)));
							if (attackCollider.actor.actorType == DataTableActorType.ID.PLAYER)
							{
								WorldObjects.Instance.camera.GetComponent<InGameCamera>().SetLerpLockTimer(0.25f);
							}
						}
						else
						{
							// Reached only when the target outweighs the attacker, so the sum is
							// larger than the attacker's weight. Example: attacker 30, target 70
							// gives backRatio 0.3 and attackRatio 0.7. The target is pushed away
							// 0.3 of the length and the attacker moves away from the target 0.7 of
							// it, both over half the knockback time. A target weight of 1000 or
							// more pushes only the attacker.
							float backRatio = attackActorBattleWeight / BattleWeight;
							if (ActorBattleWeight >= 1000)
							{
								backRatio = 0.0f;
							}
							float attackRatio = 1.0f - backRatio;
							actor.controller.velocityManager.Register(ConstantVelocity.Easing(EaseType.Linear,
							knockBackTime * 0.5f, -(stratgeyBetweenVectorNorm * knockBackLength * backRatio)));
							attackCollider.actor.controller.velocityManager.Register(ConstantVelocity.Easing(EaseType.Linear,
							knockBackTime * 0.5f, stratgeyBetweenVectorNorm * knockBackLength * attackRatio));
							if (attackCollider.actor.actorType == DataTableActorType.ID.PLAYER)
							{
								WorldObjects.Instance.camera.GetComponent<InGameCamera>().SetLerpLockTimer(0.5f);
							}
						}
					}
					// Vertical knockback in Normal needs the attacker to weigh at least as much as
					// the target, and also needs the target in the air or an Upper or Blow attack.
					if (attackActorBattleWeight >= ActorBattleWeight && knockBackYTime > 0.0f)
					{
						//空中にいるかどうか
						if (actPlayback.isState(ActPlaybackState.State.ActTypeAir) || 
						attackCollider.parameter.attackType == DamageProcessing.AttackType.Upper || 
						attackCollider.parameter.attackType == DamageProcessing.AttackType.Blow)
						{
							actor.controller.velocityManager.Register(ConstantVelocity.Easing(EaseType.Linear, knockBackYTime,
							(Vector3.up * knockBackYLength)));
						}
					}
					break;
				// Explosion ignores battle weight. It always pushes the target away from the
				// attacker and applies the same air, Upper or Blow rule to the vertical push.
				case DamageProcessing.KnockBackType.Explosion:
					if (knockBackTime > 0.0f)
					{
						actor.controller.velocityManager.Register(ConstantVelocity.Easing(EaseType.Linear,
							knockBackTime, -(stratgeyBetweenVectorNorm * knockBackLength)));
					}
					if (knockBackYTime > 0.0f)
					{
						//空中にいるかどうか
						if (actPlayback.isState(ActPlaybackState.State.ActTypeAir) || 
						attackCollider.parameter.attackType == DamageProcessing.AttackType.Upper || 
						attackCollider.parameter.attackType == DamageProcessing.AttackType.Blow)
						{
							actor.controller.velocityManager.Register(ConstantVelocity.Easing(EaseType.Linear, knockBackYTime,
							(Vector3.up * knockBackYLength)));
						}
					}
					break;
			}


			//ダメージ反映
			actor.parameter.actorParameter.hp.t -= damageResult.damage;

			//バディは死なない
			if ( actor.actorType == DataTableActorType.ID.BUDDY )
			{	
				// A buddy hit also asks the party pane for a pained expression on the active
				// buddy.
				var gameManager = GameManager.Instance;
				BattleUIManager.Instance.partyStatusPane.RequestBuddyExpression(gameManager.activeBuddy,DataTableBattleBuddyExpression.ID.Pained_Temporary);
				//HPが0になったら1残す
				if( actor.parameter.actorParameter.hp.IsZero() )
				{
					// HP is raised back to 1 before the zero check below, so a buddy never
					// triggers onActorBeginDeath.
					actor.parameter.actorParameter.hp.t = 1.0f;
				}

			}

			if ( actor.actorType == DataTableActorType.ID.PLAYER )
			{	
				var gameManager = GameManager.Instance;
				BattleUIManager.Instance.partyStatusPane.RequestBuddyExpression(gameManager.activeBuddy,DataTableBattleBuddyExpression.ID.Sorrowful_Temporary);
			}
				
			//ダメージを食らったエフェクト関係
			if (actor.parameter.detailEffectParameter != null)
			{
				actor.parameter.detailEffectParameter.damage.t -= damageResult.damage;
				actor.parameter.detailEffectParameter.dirt.t -= damageResult.damage;
			}
			
			// Runs after the buddy floor, so only actors whose HP really stays at zero fire the
			// begin-death callback.
			if ( actor.parameter.actorParameter.hp.IsZero() )
			{
				if (actor.onActorBeginDeath != null) { actor.onActorBeginDeath(actor); }
			}
			
			//体力以外の処理
			if ( actor.actorType != DataTableActorType.ID.BUDDY )
			{
				//状態異常値を反映
				if (actor.parameter.battleDefenseParameter != null)
				{
					//スタン
					if ( !actor.parameter.isConditionStun )
					{
						// Stun build-up is scaled by Clamp01(1 - defenseStunRatio). Example:
						// stunDamage 20 with a ratio of 0.25 takes 15 off. A ratio of 1 or more
						// blocks it. StartStun runs only if this subtraction makes the condition
						// true.
						actor.parameter.battleDefenseParameter.conditionStun.t -= damageResult.stunDamage  * Mathf.Clamp01(1.0f -  actor.parameter.battleDefenseParameter.defenseStunRatio);

						//スタン状態になったら開始
						if ( actor.parameter.isConditionStun )
						{
							actor.parameter.StartStun();
						}
					}

					//火
					if ( !actor.parameter.isConditionFire )
					{
						float value = actor.parameter.battleDefenseParameter.conditionFire.t;
						// The value is saved first so any change in it can mark the hit as Fire
						// for the effect lookup. Reaching zero starts the fire condition.
						actor.parameter.battleDefenseParameter.conditionFire.t -= damageResult.fireDamage  * Mathf.Clamp01(1.0f -  actor.parameter.battleDefenseParameter.defenseFireRatio);

						//火属性ダメージを通した
						if(actor.parameter.battleDefenseParameter.conditionFire.t != value)
						{
							elementType = DamageProcessing.ElementType.Fire;
						}
						
						//状態異常になったら開始
						if ( actor.parameter.battleDefenseParameter.conditionFire.IsZero() )
						{	
							actor.parameter.StartCondition(DamageProcessing.ElementType.Fire);
						}
					}

					//電気
					if (!actor.parameter.isConditionElectric)
					{
						float value = actor.parameter.battleDefenseParameter.conditionElectric.t;
						actor.parameter.battleDefenseParameter.conditionElectric.t -= damageResult.electricDamage * Mathf.Clamp01(1.0f -  actor.parameter.battleDefenseParameter.defenseElectricRatio);

						if(actor.parameter.battleDefenseParameter.conditionElectric.t != value)
						{
							elementType = DamageProcessing.ElementType.Electric;
						}


						//状態異常になったら開始
						if ( actor.parameter.battleDefenseParameter.conditionElectric.IsZero() )
						{
							actor.parameter.StartCondition(DamageProcessing.ElementType.Electric);
						}
					}

					//氷
					if (!actor.parameter.isConditionIce)
					{
						float value = actor.parameter.battleDefenseParameter.conditionIce.t;
						// The elements are checked in the order fire, electric, ice. When several
						// change on one hit, the last one wins, so ice overrides electric and
						// electric overrides fire in elementType.
						actor.parameter.battleDefenseParameter.conditionIce.t -= damageResult.iceDamage * Mathf.Clamp01(1.0f -  actor.parameter.battleDefenseParameter.defenseIceRatio);

						if(actor.parameter.battleDefenseParameter.conditionIce.t != value)
						{
							elementType = DamageProcessing.ElementType.Ice;
						}

						//状態異常になったら開始
						if ( actor.parameter.battleDefenseParameter.conditionIce.IsZero() )
						{
							actor.parameter.StartCondition(DamageProcessing.ElementType.Ice);
						}
					}
				}
			}


			//ダメージ表示
			if (damageResult.damage > 0.0f && actor.actorType == DataTableActorType.ID.ENEMY)
			{
				// Only enemies that took positive damage show a number. The displayed integer, at
				// least 1, is also added to the cumulative damage total.
				int putDamage = PutDamageDisplay(actor, damageResult.damage);
				CumulativeCountDamage(putDamage);
			}
			
			
			//バディ攻撃ゲージに加算
			if (damageResult.damage > 0.0f && actor.actorType == DataTableActorType.ID.ENEMY)
			{
				float attackRatio = attackCollider.parameter.attackRatio;
				
				var playerParameter =   WorldObjects.Instance.player.parameter.playerParameter;	
				// Special-skill charge grows only while the player's special skill timer is at
				// zero. An attack from a buddy, or from anything a buddy owns, adds the buddy
				// amount.
				var isSpecialSkillEnable = !playerParameter.specialSkillTimer.IsZero();
				
				//バディの攻撃者、ダメージのあたり判定が所有もの全員子も含め→与ダメ時
				if ( (attackActor.ownerActor != null && attackActor.ownerActor.actorType == DataTableActorType.ID.BUDDY) 
				     || attackActor.actorType == DataTableActorType.ID.BUDDY )
				{
					if (!isSpecialSkillEnable)
					{
						//与ダメでも変わる
						playerParameter.specialSkillCharge.t += Constants.kSpecialSkillAddBuddyAttack;
					}
				}
				
				//プレイヤーの攻撃
				if (attackActor.actorType == DataTableActorType.ID.PLAYER)
				{
					// Only the player actor itself fills the buddy gauges here, with the
					// collider's attack ratio times the gauge-up ratio from the attack result.
					// Objects the player owns add only special-skill charge.
					AddBuddyAttackPoint(attackRatio * attackResult.buddyGaugeUpRatio);
				}
							
				//プレイヤーの攻撃者、ダメージのあたり判定が所有もの全員子も含め→与ダメ時
				if ( (attackActor.ownerActor != null && attackActor.ownerActor.actorType == DataTableActorType.ID.PLAYER) 
				     || attackActor.actorType == DataTableActorType.ID.PLAYER )
				{
					if (!isSpecialSkillEnable)
					{
						//与ダメでも変わる
						playerParameter.specialSkillCharge.t += Constants.kSpecialSkillAddPlayerAttack;
					}
				}
			}


			//ヒットストップ
			var shouldDead = damageResult.bDead;
			{
				// Death raises the reaction priority to SystemHigh so the death act can override
				// other requests. A dead player also sends the player-dead message.
				ActorActPlayback.ActRequestPriority priority = ActorActPlayback.ActRequestPriority.System;
				
				if (shouldDead)
				{
					priority = ActorActPlayback.ActRequestPriority.SystemHigh;

					if (actor.worldObject.objectType == DataTableWorldObject.ID.PLAYER)
					{
						GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_PlayerDead));
					}
				}


				//ザコ敵死亡モーション
				if (actor.actorID == DataTableActor.ID.ENEMY_ZAKO_0000_A_LV1 || 
				    actor.actorID == DataTableActor.ID.ENEMY_ZAKO_0000_B_LV1 ||
					actor.actorID == DataTableActor.ID.ENEMY_ZAKO_0000_C_LV1
				    )
				{
				    // For these three enemy IDs a kill plays DEAD_F and rewards here, and a hit
				    // that does not kill always plays DMG_GROUND_0F, ignoring the act from the
				    // damage result.
				    if ( shouldDead )
				    {
					    //死ぬとぶっ飛ぶ
					    if(actor.actPlayback.RequestActWithPriority(DataTableAct.ID.DEAD_F, priority))
					    {
						    //ベクトルの反転
						    Vector3 deadVelocity = Rensaren.Core.Vector3Extensions.Random(-Vector3.one, Vector3.one);
						    // A random vector in the cube from -1 to 1 on each axis, minus seven
						    // times the direction to the attacker. The body is therefore thrown
						    // away from the attacker with some random scatter.
						    deadVelocity -= (stratgeyBetweenVectorNorm * 7.0f);
						    actor.actPlayback.RequestActArg(deadVelocity);
					    }
					    
						//倒したお金を追加しつつ
						//お金
					    AddMoney(actor, actor.parameter.enemyParameter.money).Forget();

						//このモブを倒したら好感度上昇
						var playerBasic = SaveDataOrganizer.Instance.saveData.playerBasic;
					    GameManager gameManager = GameManager.Instance;
					    playerBasic.AddAffection(gameManager.activeBuddy, actor.parameter.enemyParameter.affection); 

						//ネクストバトルフィーバーゲージ加算
					    AddBuddyAttackPoint(Constants.kBubbyAttackPointEnemyDieValue);
					    
						//倒した累計
					    CumulativeCountEnemyDead(actor);
					    
				    } else {
					    actor.actPlayback.RequestActWithPriority(DataTableAct.ID.DMG_GROUND_0F, priority);
			    	}
				}
				else
				{
					if (actor.actorType == DataTableActorType.ID.PLAYER||
	                    actor.actorType == DataTableActorType.ID.BUDDY||
	                    actor.actorType == DataTableActorType.ID.ENEMY||
	                    actor.actorType == DataTableActorType.ID.GIMMICK ||
	                    actor.actorType == DataTableActorType.ID.GIMMICK_ATTACK)
				    {
					    // A reaction act is requested only when the damage result names one. A
					    // buddy hit by a warp attack leaves through BUDDY_DMG_EXIT instead.
					    if (damageResult.actID != DataTableAct.ID.NONE)
					    {
						    
							//バディワープ攻撃なら退場
							if(actor.actorType == DataTableActorType.ID.BUDDY && attackCollider.parameter.buddyWarp)
							{
								actor.actPlayback.RequestAct(DataTableAct.ID.BUDDY_DMG_EXIT, false);
							}
							else
							{
								var resultActID = damageResult.actID;
						
								actor.actPlayback.RequestActWithPriority(resultActID, priority); 
							}
				    	}
			    	}
				
				    //死亡時お金加算
				    if ( (shouldDead) && (actor.actorType == DataTableActorType.ID.ENEMY) )
				    {
					    int money = actor.parameter.enemyParameter.money;
					    // Enemy deaths outside the three IDs above get the same rewards: money,
					    // buddy affection, the defeat count and buddy gauge points.
					    AddMoney(actor, money).Forget();

					    //このモブを倒したら好感度上昇
					    var playerBasic = SaveDataOrganizer.Instance.saveData.playerBasic;
					    GameManager gameManager = GameManager.Instance;
					    playerBasic.AddAffection(gameManager.activeBuddy, actor.parameter.enemyParameter.affection); 
					    
					    //倒した累計
					    CumulativeCountEnemyDead(actor);
					    
					    //敵が死亡したらバディゲージ加算
					    AddBuddyAttackPoint(Constants.kBubbyAttackPointEnemyDieValue);
				    
					    // Each of these three boss IDs advances its own trophy by one on death.
					    if (actor.actorID == DataTableActor.ID.ENEMY_BOSS_0003_A_LV1)
					    {
						    PlatformSpecificGF.Instance.GenericManager.AdvanceTrophy(DataTableTrophy.ID.DefeatBossKenshin, 1);
					    }
					    
					    if (actor.actorID == DataTableActor.ID.ENEMY_BOSS_0004_A_LV1)
					    {
						    PlatformSpecificGF.Instance.GenericManager.AdvanceTrophy(DataTableTrophy.ID.DefeatBossShingen, 1);
					    }
					    
					    if (actor.actorID == DataTableActor.ID.ENEMY_BOSS_0002_B_LV1)
					    {
						    PlatformSpecificGF.Instance.GenericManager.AdvanceTrophy(DataTableTrophy.ID.DefeatBossNobunaga, 1);
					    }
				    }
			    }
			
			
				// A collider value of -1 defers to the hit stop frames from the damage result, 0
				// means no hit stop, and any other value is used as the frame count.
				if (attackCollider.parameter.hitStopFrame == -1)
				{
					//フレーム数からヒットストップ
					TimeKeeper.Instance.RequestHitStopByFrame(damageResult.hitStopFrame);
				}
				else if (attackCollider.parameter.hitStopFrame != 0)
				{
					//フレーム数からヒットストップ
					TimeKeeper.Instance.RequestHitStopByFrame(attackCollider.parameter.hitStopFrame);
				}
			}

			//ギミック以外は向きを変える
			if (!isGimmick)
			{
				//方向修正
				if (DamageProcessing.isCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.SuperArmor) ||
				    damageResult.actID == DataTableAct.ID.NONE)
				{
					//スーパーアーマーは超えられない
					//大ダメージ処理もできない
					if (actor.isSpec(Actor.Spec.SuperArmorAddMotion))
					{
						//スーパーアーマー用ステート
						actor.animator.CrossFadeInFixedTime(497627086, 0.0f, 1);
					}
				}
				else if ( damageResult.flip )
				{
					// With flip, the actor turns to face along the direction toward the attacker.
					// Otherwise it turns the opposite way. Both rotations use world up.
					actor.transform.rotation = Quaternion.LookRotation(stratgeyBetweenVectorNorm, hitUpVector);
				}
				else
				{
					actor.transform.rotation = Quaternion.LookRotation(-stratgeyBetweenVectorNorm, hitUpVector);
				}
			}
			
			//パリィ成功判定
			var parrySuccees = DamageProcessing.isCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.ParrySuccess);
			var parryFail    = DamageProcessing.isCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.ParryFail);
			
			{
				// When a parry was flagged and the collider reports success, the attacker is put
				// into DMG_PARRY and the buddy gauge grows by an amount that depends on the flag.
				// Without a parry, the attacker's hit-shift act and onAttackHit callback run
				// instead.
				if ( parrySuccees || parryFail )
				{
					ActorActPlayback.ActRequestPriority priority = ActorActPlayback.ActRequestPriority.System;
					if (attackCollider.isParrySuccess)
					{
						attackCollider.actor.actPlayback.RequestActWithPriority(DataTableAct.ID.DMG_PARRY, priority);
	
						//成功と失敗でゲージ積り方が違う
						if (parrySuccees)
						{
							AddBuddyAttackPoint(Constants.kBubbyAttackPointParryValue);
						}
						else
						{
							AddBuddyAttackPoint(Constants.kBubbyAttackPointGuardValue);
						}
					}
				}
				else
				{
					if( attackCollider.parameter.hitShiftAct != DataTableAct.ID.NONE )
					{
						// The attacker's own follow-up act on a landed hit is requested at
						// SystemHigh.
						attackCollider.actor.actPlayback.RequestActWithPriority(attackCollider.parameter.hitShiftAct, ActorActPlayback.ActRequestPriority.SystemHigh);
					}

					if (attackCollider.actor.onAttackHit != null)
					{
						attackCollider.actor.onAttackHit(attackCollider.actor, actor);
					}
				}
			}
			
			{
				//パリィが成功していいる場合はヒットエフェクトは出さない
				if ( parrySuccees || parryFail )
				{
					// A parry plays only the sword foley sound, with pitch randomized by ±0.1, and
					// no hit effect.
					SoundPlayerGF.Instance.PlaySEFromTableID(DataTableSE.ID.SE_SWORD_FOLEY, hitPos, false, 1.0f + UnityEngine.Random.Range( -0.1f, 0.1f));
				}
				else
				{
					// Level 1 for a normal hit, 2 for a kill, and 0 under super armor. The kill
					// check comes first, so a killing blow under super armor still uses level 2.
					int effectLv = 1;
					if ( shouldDead )
					{
						effectLv = 2;
					}
					else if ( DamageProcessing.isCalculateStateFlag(calcFlag, DamageProcessing.CalculateStateFlag.SuperArmor) ) 
					{
						effectLv = 0;
					}
						
					HitEffectData effectData;
					// The lookup uses the collider's effect type, the actor's defence hit type and
					// the element from the condition step. The sounds below play only when their
					// IDs are not NONE, with pitch randomized by ±0.2.
					hitEffectDataFromRecord(attackCollider.parameter.hitEffectAttackType, actor.parameter.deffenceHitType, elementType, effectLv, out effectData);
					
					if ( effectData.seID != DataTableSE.ID.NONE )
					{
						SoundPlayerGF.Instance.PlaySEFromTableID(effectData.seID, hitPos, false, 1.0f + UnityEngine.Random.Range( -0.2f, 0.2f ));
					}

					//属性SE
					if ( effectData.elementSEID != DataTableSE.ID.NONE )
					{
						SoundPlayerGF.Instance.PlaySEFromTableID(effectData.elementSEID, hitPos, false, 1.0f + UnityEngine.Random.Range( -0.2f, 0.2f ));
					}

					HitMark(attackCollider, effectData);
				}
			}
			
			//パリィ記憶
			if ( parrySuccees )
			{
				//自分自身がプレイヤーだったら
				if (actor.actorType == DataTableActorType.ID.PLAYER)
				{
					//攻撃者はパリったアクター
					(actor.brain.brainClass as ActorBrainPlayer).lastParryActor = attackCollider.actor;
				}
			}
			
			//攻撃したアクターはプレイヤーか
			if (attackCollider.actor.actorType == DataTableActorType.ID.PLAYER)
			{
				//プレイヤーのアクション状態が攻撃かどうか（初撃を与えた敵をターゲット）
				if ( attackCollider.actor.actPlayback.isState(ActPlaybackState.State.ActTypeAttackFirst) )
				{
					//対象のアクターはエネミー
					if (actor.actorType == DataTableActorType.ID.ENEMY)
					{
						// The first enemy hit by the player's opening attack becomes the last
						// attack target. A later hit replaces it only with a strictly higher
						// lock-on priority.
						var actorBrainPlayer = attackCollider.actor.brain.brainClass as ActorBrainPlayer;
						if (actorBrainPlayer.lastAttackActor == null)
						{
							actorBrainPlayer.lastAttackActor = actor;
							actorBrainPlayer.lastAttackActorPriority = actor.lockOnPriority;
						}
						else if (actor.lockOnPriority > actorBrainPlayer.lastAttackActorPriority )
						{
							actorBrainPlayer.lastAttackActor = actor;
							actorBrainPlayer.lastAttackActorPriority = actor.lockOnPriority;
						}
					}
				}
			}
			
			
			if ( !(parrySuccees||parryFail) && actor.actorType == DataTableActorType.ID.PLAYER )
			{
				GFCInput gFCInput			= GFCInput.Instance;
				
				GFCInput.VibrationType type	= GFCInput.VibrationType.Low;
				// Vibration strength follows damage as a share of max HP. With max 1000, 250 gives
				// High, 150 gives Middle and 80 gives Low. Parried hits do not vibrate.
				if (damageResult.damage > (actor.parameter.actorParameter.hp.max * 0.2f) )
				{
					type = GFCInput.VibrationType.High;
				}
				else if (damageResult.damage > (actor.parameter.actorParameter.hp.max * 0.1f) )
				{
					type = GFCInput.VibrationType.Middle;
				}

				gFCInput.RequestVibration(type, 0.2f, GFCInput.VibrationPriority.Middle);
			}
		}

		/// <summary>
		/// ダメージ数を計算する
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		private static int CalculateRound(float v)
		{
			// 小数第3位までで切り上げ
			int decimalAdjust = 1000;
			// The value is truncated at three decimals and then rounded up. 12.3456 becomes 12.345
			// and then 13, while 12.0004 becomes 12.0 and stays 12, so fractions under 0.001 are
			// dropped.
			return Mathf.CeilToInt((int)(v * decimalAdjust) / (float)decimalAdjust); 
		}

		/// <summary>
		/// ダメージを表示させる
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="damage"></param>
		public int PutDamageDisplay(Actor actor, float damage)
		{
			int intDamage = CalculateRound(damage);
			// A positive damage that rounds to zero, such as 0.0004, still shows 1.
			if(intDamage == 0){ intDamage = 1; }

			// The number appears at half the actor's body height above its position. Nothing is
			// shown if the display controller is null, but the value is still returned.
			BattleUIManager.Instance.damageDisplayController?.RequestDisplayDamage(intDamage, actor.transform.position + Vector3.up * actor.bodyInformation.height / 2.0f);

			return intDamage;
		}

		/// <summary>
		/// お金の追加
		/// </summary>
		/// <param name="position"></param>
		/// <param name="addMoney"></param>
		private async UniTask AddMoney(Actor position, int addMoney)
		{
			// Non-positive amounts do nothing: no counter update, no effects.
			if ( addMoney <= 0 ) { return; }
			
			//お金のセーブデータを加算
			ParameterPlayerBasic playerBasic = SaveDataOrganizer.Instance.saveData.playerBasic;
			
			DataTableSkill tableSkill = DataTable.Instance.GetTable<DataTableSkill>();
			float kairinUP = 1.0f;
			// One skill's arg00 is used as a separate factor. The other three multiply together,
			// and the total is the product of both factors.
			if(playerBasic.IsSkillAvailable(DataTableSkill.ID.GoldDropsUp_Tsumugi))
			{
				kairinUP = tableSkill.Data(DataTableSkill.ID.GoldDropsUp_Tsumugi).arg00;
			}

			float pukiuUP = 1.0f;
			{
				DataTableSkill.ID uid = DataTableSkill.ID.GoldDropsUp_Iyo;
				if(playerBasic.IsSkillAvailable(uid))
				{
					pukiuUP *= tableSkill.Data(uid).arg00;
				}

				uid = DataTableSkill.ID.GoldDropsUp_Hagane;
				if(playerBasic.IsSkillAvailable(uid))
				{
					pukiuUP *= tableSkill.Data(uid).arg00;
				}

				uid = DataTableSkill.ID.GoldDropsUp_Komimi;
				if(playerBasic.IsSkillAvailable(uid))
				{
					pukiuUP *= tableSkill.Data(uid).arg00;
				}
			}

			// Rounded up after scaling. Example: base 50 with a combined factor of 1.25 gives 62.5
			// and then 63, which is also what the cumulative money counter receives.
			addMoney = Mathf.CeilToInt(addMoney * pukiuUP*kairinUP);
			CumulativeCountMoney(addMoney);

			// At most ten drops: one per full 100, capped at nine, plus a final drop. Example: 350
			// gives four drops of 100, 100, 100 and 50. 1500 gives nine drops of 100 and a last
			// one of 600, since the final drop takes whatever remains.
			int dropCount = addMoney / 100;
			if (dropCount > 9) { dropCount = 9; }
			dropCount += 1;

			for (int i = 0; i < dropCount; i++)
			{
				int add = 100;
				if (i == dropCount - 1)
				{
					add = addMoney;
				}

				addMoney -= 100;

				// Each gold effect flies toward the mission gold counter. In-game money grows only
				// when the effect's callback runs, not when the drop is created.
				EffectPlayer.Instance.PlayGoldEffect(position.transform.position, BattleUIManager.Instance.missionGoldCounter.DropEffectTargetPos, 1,
					(int value) =>
					{
						var gameManager = GameManager.Instance;
						gameManager.MoneyInGame += value;
					}, add);

				// A 10 ms wait between drops spreads them out. The caller does not await this
				// method, so the hit handling continues meanwhile.
				await UniTask.Delay(10);
			}
		}

		private void AddBuddyAttackPoint(float attackRatio)
		{
			ParameterCollectionPlayer playerCollection = SaveDataOrganizer.Instance.saveData.playerData;
			GameManager gameManager = GameManager.Instance;

			float kariRatio = attackRatio;
			// Every buddy starts with the reduced sub-ratio. The next line raises the active
			// buddy's slot to 1.0, so the active buddy gets the full amount and the other two a
			// reduced share.
			float[] multiCountArray = new float[] { Constants.kBubbyAttackPointSubRatio,Constants.kBubbyAttackPointSubRatio,Constants.kBubbyAttackPointSubRatio };

			// The active buddy's enum value is used as the index, so it must be 0, 1 or 2 to match
			// the three gauges.
			multiCountArray[(int)gameManager.activeBuddy] = 1.0f;

			playerCollection.buddyAAttack.t += Constants.BuddyAttackPointBase(BuddyType.A) * multiCountArray[0] * kariRatio;
			playerCollection.buddyBAttack.t += Constants.BuddyAttackPointBase(BuddyType.B) * multiCountArray[1] * kariRatio;
			playerCollection.buddyCAttack.t += Constants.BuddyAttackPointBase(BuddyType.C) * multiCountArray[2] * kariRatio;
		}

		/// <summary>
		/// The resolved hit effect, its scale, the hit sound and the element sound. The constructor
		/// casts raw table integers into the ID enums.
		/// </summary>
		struct HitEffectData
		{
			public DataTableEffect.ID effectID;
			public float effectScale;
			public DataTableSE.ID seID;
			public DataTableSE.ID elementSEID;

			public HitEffectData(int effectID, int seID, int elementSEID, float effectScale)
			{
				this.effectID = (DataTableEffect.ID)effectID;
				this.effectScale = effectScale;
				this.seID = (DataTableSE.ID)seID;
				this.elementSEID = (DataTableSE.ID)elementSEID;
			}
		}

		/// <summary>
		/// 各データベースを使ったエフェクトデータの取得
		/// </summary>
		/// <param name="hitEffectAttackType"></param>
		/// <param name="deffenceHitType"></param>
		/// <param name="elementType"></param>
		/// <param name="level"></param>
		/// <param name="result"></param>
		private void hitEffectDataFromRecord(ActPlaybackAttackCollider.HitEffectAttackType hitEffectAttackType, DamageProcessing.DeffenceHitType deffenceHitType, DamageProcessing.ElementType elementType,  int level, out HitEffectData result)
		{
			DataTableActHitEffectType tableActHitEffectType = DataTable.Instance.GetTable<DataTableActHitEffectType>();

			// Any defence hit type other than None overrides the attack type and element. It picks
			// a general entry and never plays an element sound.
			if ( deffenceHitType != DamageProcessing.DeffenceHitType.None )
			{
				DataTableActHitEffectType.ID id = DataTableActHitEffectType.ID.NONE;
				
				switch ( deffenceHitType )
				{
				case DamageProcessing.DeffenceHitType.NoEffect:
					id = DataTableActHitEffectType.ID.GeneralNoEffect;
					break;

				case DamageProcessing.DeffenceHitType.NoDamage:
					id = DataTableActHitEffectType.ID.GeneralNoDamage;
					break;
				
				default:
					id = DataTableActHitEffectType.ID.General;
					break;

				}
						
				DataTableActHitEffectType.DataPack p = tableActHitEffectType.Data(id);			
				result = new HitEffectData(p.effectID, p.seID, kNoneTableID, p.effectScale);
				return;
			}

			// If the attack type matches no case, this default pack is used for the element step
			// below.
			DataTableActHitEffectType.DataPack dataPack = new();

			switch ( hitEffectAttackType )
			{
				case ActPlaybackAttackCollider.HitEffectAttackType.None:
					result = new HitEffectData(kNoneTableID, kNoneTableID, kNoneTableID, 1.0f);
					return;
	
				case ActPlaybackAttackCollider.HitEffectAttackType.OnlyElement:
					// The level must be 0, 1 or 2, the size of each three-entry table.
					dataPack = tableActHitEffectType.Data(tblHityEffectTypeOnlyElement[level]);
					break;

				case ActPlaybackAttackCollider.HitEffectAttackType.Slash:
					dataPack = tableActHitEffectType.Data(tblHityEffectTypeSlash[level]);
					break;

				case ActPlaybackAttackCollider.HitEffectAttackType.Thrust:
					dataPack = tableActHitEffectType.Data(tblHityEffectTypeThrust[level]);
					break;

				case ActPlaybackAttackCollider.HitEffectAttackType.Blow:
					dataPack = tableActHitEffectType.Data(tblHityEffectTypeBlow[level]);
					break;
			}

			// The element picks the effect variant and the element sound. The base hit sound and
			// scale come from the same pack for every element.
			switch ( elementType )
			{
				case DamageProcessing.ElementType.Normal:
					result = new HitEffectData(dataPack.effectID, dataPack.seID, kNoneTableID, dataPack.effectScale);
					break;

				case DamageProcessing.ElementType.Fire:
					result = new HitEffectData(dataPack.fireEffectID, dataPack.seID, dataPack.fireEffectSEID, dataPack.effectScale);
					break;

				case DamageProcessing.ElementType.Ice:
					result = new HitEffectData(dataPack.iceEffectID, dataPack.seID, dataPack.iceEffectSEID, dataPack.effectScale);
					break;

				case DamageProcessing.ElementType.Electric:
					result = new HitEffectData(dataPack.electricEffectID, dataPack.seID, dataPack.electricEffectSEID, dataPack.effectScale);
					break;

				default:
					result = new HitEffectData(kNoneTableID, kNoneTableID, kNoneTableID, 1.0f);
					break;
			}

	}

	/// <summary>
	/// ヒットエフェクト
	/// </summary>
	/// <param name="attack"></param>
	/// <param name="effdata"></param>
	private void HitMark(AttackCollider attack, in HitEffectData effdata)
	{
		// Without an effect ID nothing is spawned. The sounds were already played by the caller.
		if(effdata.effectID == DataTableEffect.ID.NONE)
		{
			return;
		}

		var param = attack.parameter;

		//被ヒットエフェクトの座標を調整（攻撃者＆被攻撃者のどちらがプレイヤー・エネミーかでゲーム中の座標が異なるため）
		Vector3 effectPos = actor.transform.position;
		
		// When the attacker is the player or an enemy, the effect keeps this actor's x and z and
		// takes its height from the attacker's mid-body height. Other attackers use the point on
		// the attack collider's bounds closest to this actor raised by half the attacker's height.
		if (attack.actor.actorType == DataTableActorType.ID.PLAYER || attack.actor.actorType == DataTableActorType.ID.ENEMY)
		{
			effectPos.y = attack.actor.transform.position.y + attack.actor.bodyInformation.height * 0.5f;
		}
		else 
		{
			//高さ調整
			const float hitHeightRatio = 0.5f;
			// If the collider has neither a sphere nor a capsule, effectPos stays at this actor's
			// position.
			var atkActorPos = actor.transform.position;
			atkActorPos.y += attack.actor.bodyInformation.height * hitHeightRatio;
			if ( attack.sphereCollider != null)
			{
				effectPos = attack.sphereCollider.ClosestPointOnBounds(atkActorPos);
			}
			else if (attack.capsuleCollider != null)
			{
				effectPos = attack.capsuleCollider.ClosestPointOnBounds(atkActorPos);		
			}
		}
		
		//カメラへのベクトルを作成
		Vector3 hitvecNorm = (WorldObjects.Instance.camera.transform.position - effectPos);

		//ヒットエフェクト
		GameObject eff = EffectPlayer.Instance.Play(effdata.effectID);
		if (eff != null)
		{
			// The effect is pulled toward the camera by twice this actor's body radius, so it
			// draws in front of the body. It is also detached from any parent.
			effectPos += hitvecNorm.normalized * actor.bodyInformation.radius * 2;
			eff.transform.SetParent(null);
			eff.transform.position = effectPos;
			// An effectAngle of exactly 999 selects a random roll between -180 and 180. Any other
			// value turns the effect toward the attacker's forward and then applies the X and Z
			// angles.
			if ( param.effectAngle != 999.0f )
			{
				//攻撃者の向きに合わせて回転
				eff.transform.rotation = Quaternion.LookRotation(attack.actor.transform.forward) * Quaternion.Euler(param.effectXAngle, 0, param.effectAngle);	
			}
			else
			{
				//ランダムに回転
				eff.transform.rotation = Quaternion.Euler(param.effectXAngle, 0, UnityEngine.Random.Range(-180.0f, 180.0f));	
			}
				
			eff.transform.localScale = Vector3.one * effdata.effectScale;			
			
			//エフェクトの寿命管理
			var setEC = eff.ExSafeAddComponent<EffectController>();
			// The controller is added if missing and set up in EffectTime mode with 2.0 for this
			// actor. The effect is activated only after that.
			setEC.StartupInitialize( ActPlaybackEffect.EffectParameter.LifeMode.EffectTime, actor, 2.0f, false);
			eff.SetActive(true);
		}
	}

	/// <summary>
	/// 累計ダメージ計算
	/// </summary>
	/// <param name="damage"></param>
	private void CumulativeCountDamage(int damage)
	{
		// Adds the displayed, rounded damage to the saved running total.
		var cumulativeInformation = SaveDataOrganizer.Instance.saveData.cumulativeInformation;
		cumulativeInformation.Add(DataTableCumulativeType.ID.AttackDamages, damage);
	}

	/// <summary>
	/// 所持金計算
	/// </summary>
	/// <param name="money"></param>
	private void CumulativeCountMoney(int money)
	{
		// Records the money after the skill multipliers, before it is split into drops.
		var cumulativeInformation = SaveDataOrganizer.Instance.saveData.cumulativeInformation;
		cumulativeInformation.Add(DataTableCumulativeType.ID.TotalCurrency, money);
	}

	/// <summary>
	/// 倒した累計
	/// </summary>
	private void CumulativeCountEnemyDead(Actor enemy)
	{
		// Every defeat adds one to the total. The kill-count trophies are then advanced using the
		// new total read back.
		var cumulativeInformation = SaveDataOrganizer.Instance.saveData.cumulativeInformation;
		cumulativeInformation.Add(DataTableCumulativeType.ID.NumberOfDefeats, 1);

		//討伐数トロフィー解放
		PlatformSpecificGF.Instance.GenericManager.AdvanceEnemyDeathCountTrophies(cumulativeInformation.Read(DataTableCumulativeType.ID.NumberOfDefeats));

		// Five boss IDs each keep their own defeat counter. The nine listed commander IDs share
		// one counter, and other enemies add only to the total above.
		switch (actor.actorID)
		{
			case DataTableActor.ID.ENEMY_BOSS_0003_A_LV1:
				cumulativeInformation.Add(DataTableCumulativeType.ID.NumberOfDefeatsBossKenshin, 1);
				break;
			case DataTableActor.ID.ENEMY_BOSS_0004_A_LV1:
				cumulativeInformation.Add(DataTableCumulativeType.ID.NumberOfDefeatsBossShingen, 1);
				break;
			case DataTableActor.ID.ENEMY_BOSS_0001_A_LV1:
				cumulativeInformation.Add(DataTableCumulativeType.ID.NumberOfDefeatsBossNobunaga, 1);
				break;
			case DataTableActor.ID.ENEMY_BOSS_0002_A_LV1:
				cumulativeInformation.Add(DataTableCumulativeType.ID.NumberOfDefeatsBossNobunagaBody, 1);
				break;
			case DataTableActor.ID.ENEMY_BOSS_0002_B_LV1:
				cumulativeInformation.Add(DataTableCumulativeType.ID.NumberOfDefeatsBossNobunagaFace, 1);
				break;
			default:
				if (actor.actorID == DataTableActor.ID.ENEMY_CHIEF_0001_A_LV1 ||
				    actor.actorID == DataTableActor.ID.ENEMY_CHIEF_0001_A_LV2 ||
				    actor.actorID == DataTableActor.ID.ENEMY_CHIEF_0001_A_LV3 ||
				    actor.actorID == DataTableActor.ID.ENEMY_CHIEF_0002_A_LV1 ||
				    actor.actorID == DataTableActor.ID.ENEMY_CHIEF_0002_A_LV2 ||
				    actor.actorID == DataTableActor.ID.ENEMY_CHIEF_0002_A_LV3 ||
				    actor.actorID == DataTableActor.ID.ENEMY_CHIEF_0003_A_LV1 ||
				    actor.actorID == DataTableActor.ID.ENEMY_CHIEF_0003_A_LV2 ||
				    actor.actorID == DataTableActor.ID.ENEMY_CHIEF_0003_A_LV3)
				{
					cumulativeInformation.Add(DataTableCumulativeType.ID.NumberOfDefeatsCommander, 1);
				}
				break;
		}
	}
	}
}
