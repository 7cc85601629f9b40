/*
 * Drives a boss body that spawns a separate head actor at initialization and gives the head's
 * brain the head anchor, the body actor, both eye actors and the grasp anchor. The body reads the
 * head's battle state through IsFirstBattle and notifies the head when the body actor is removed.
 * Summon requests go through think mode Attack04, which is overridden with a summon think on
 * non-pooled initialization.
 */
namespace App.AIEnemy
{
	using Cysharp.Threading.Tasks;
	using UnityEngine;

	// 盾を持った骸神侍祭
	[System.Serializable]
	public class AIEnemyBossLastBody : AIEnemyBossBase
	{
		/// <summary>
		/// Assigned only after CreateHead's await completes, so it is null for at least the first
		/// frames after AIInitialize.
		/// </summary>
		private App.ActorCartridge.Actor m_headActor = null;				// 頭のActor.
		[UnityEngine.SerializeField] private App.ActorCartridge.Actor m_eyeL = null;						// 左目のActor.
		[UnityEngine.SerializeField] private App.ActorCartridge.Actor m_eyeR = null;						// 右目のActor.
		[UnityEngine.SerializeField] private Transform m_graspTargetRoot = null;			// 盾掴む時の固定位置のTransform
		[UnityEngine.SerializeField] private Transform m_headRoot = null;

		public DataTableEnemyAILevelAction.DataPack AILevelAct => this.aiLevelAction;
		public DataTableAct.ID ActiveActId => this.activeActID;
		/// <summary>
		/// Needs the head to exist and its brain to be AIEnemyBossLastHead; before CreateHead
		/// finishes, m_headActor is still null.
		/// </summary>
		public bool IsFirstBattle => (m_headActor.brain.brainClass as AIEnemyBossLastHead).IsFirstBattle;
		public App.ActorCartridge.Actor EyeLActor => m_eyeL;
		public App.ActorCartridge.Actor EyeRActor => m_eyeR;
		public App.ActorCartridge.Actor HeadActor => m_headActor;

		// 攻撃Actを開始.
		public bool RequestAttackAct(DataTableAct.ID actId)
		{
			return this.RequestAttackAct(actId, false);
		}
		// ActIdに対応した待機アクトをリクエスト.
		public bool RequestIdleAct(DataTableAct.ID actId)
		{
			return this.RequestIdleAct(actId, false);
		}

		// 頭生成.
		private async UniTaskVoid CreateHead()
		{
			var headActor = await Rensaren.GameFrame.CartridgeBase<App.Core.ActorManager>.Instance.CreateActor(App.DataTableActor.ID.ENEMY_BOSS_0002_B_LV1, false, true);
			m_headActor = headActor;
			// フレームワークの内部でフレーム待ちを入れているので、初期化可能になるまで間を開けます
			await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
			// BRAINの初期化
			((m_headActor.brain.brainClass) as AIEnemyBossLastHead).CustomInitialize(m_headRoot, this.actor, m_eyeL, m_eyeR, m_graspTargetRoot);
		}

		public override void AIInitialize(bool fromPool)
		{
			base.AIInitialize(fromPool);
			// Fire-and-forget: AIInitialize returns before the head actor exists.
			this.CreateHead().Forget();
			
			// Pool-reused actors skip the summon override and the look-at setup.
			if (!fromPool)
			{
				// 召喚モード変更.
				this.OverrideThinkMode(App.AICore.ThinkMode.Attack04, new App.AIEnemy.AIEnemyBossBase.ThinkAttack04Summon());

				// ターゲットの追跡開始.
				actor.controller.targetLookAt.Initialize(this.actor);
			}
			
			// Subscribed on every initialization; OnRemove unsubscribes itself, so each
			// initialization pairs with one removal.
			actor.onRemoveActor += this.OnRemove;
		}
		
		private void OnRemove(App.ActorCartridge.Actor actor, bool isSystemRemove)
		{
			// The check covers removal before CreateHead has assigned the head; clearing the field
			// keeps the head from being notified twice.
			if (m_headActor != null)
			{
				(m_headActor.brain.brainClass as AIEnemyBossLastHead).OnRemove();
				m_headActor = null;
			}

			actor.onRemoveActor -= this.OnRemove;
		}

		// 召喚リクエスト(最大同時召喚数確認後に👁Yに命令する).
		public void RequestSummon()
		{
			this.clearSummonFlag();	// 👁Yには召喚の命令をしない.
			// 召喚
			this.RequestThinkMode(App.AICore.ThinkMode.Attack04, null);
		}
		
		// 召喚可能かどうか.
		public bool CheckEnableSummon()
		{
			return this.checkEnableSummon();
		}
		
	}	// AIEnemyBossLastBody's class.
}	// App.AIEnemy's namespace.
