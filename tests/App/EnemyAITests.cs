using System.Reflection;
using App;
using App.ActorCartridge;
using App.AICore;
using App.AIEnemy;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Enemy AI: enemies made by ActorManager from their prefabs, whose brains think from the AI tables.
	public class EnemyAITests
	{
		// the battle HUD built over the camera and the player (the party status pane hears the player's hits)
		static Actor Boot()
		{
			BattleHudTests.BuildCanvas();
			return WorldObjects.Instance.player;
		}

		[Fact]
		public void AnInfantryEnemySeesThePlayerDrawsAnAttackFromItsTableAndAttacks()
		{
			var player = Boot();
			var enemy = BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 3));
			var ai = Assert.IsType<AIEnemyInfantrySword>(enemy.brain.brainClass);

			// with its back to the player (outside its search cone) it does not find it
			Assert.Null(BattleDamageTests.ColliderOf(enemy, 120));
			Assert.False(ai.IsFindPlayer);
			enemy.transform.rotation = Quaternion.Euler(0, 180, 0);

			// the table row's short range draws Attack01 only, whose level action is ENEMY_ATTACK_1_EASY_00
			var collider = BattleDamageTests.ColliderOf(enemy, 200);
			Assert.NotNull(collider);
			Assert.True(ai.IsFindPlayer);
			Assert.Same(player, ai.targetActor);
			Assert.Equal(DataTableAct.ID.ENEMY_ATTACK_1_EASY_00, enemy.actPlayback.activeActID);

			// its hit takes the enemy's attack (10) times its threat level's damage magnification (Lv1: 1.5)
			float hp = player.parameter.actorParameter.hp.t;
			Engine.RaiseTrigger("OnTriggerStay", player.physicsCollider, collider.GetComponent<Collider>());
			Assert.Equal(hp - 15f, player.parameter.actorParameter.hp.t, 3);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// the decoy-aware search run without its owner (no attract-decoy spec) keeps only the player: the enemy's
		// own cone toward the player finds it
		[Fact]
		public void TheDecoySearchWithoutAnOwnerFindsThePlayerInItsCone()
		{
			var player = Boot();
			var enemy = BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 3));
			var search = new SearchRange(enemy.transform.position, Vector3.back, 60f, -1f, 1f, 15f);
			Assert.Same(player, search.SearchTargetDecoy(WorldObjects.Instance.enemyTargetList));
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void AChiefSummonsItsWaveOnSightAgainWhenItsHpConditionHoldsAndAttacksWithATicket()
		{
			Boot();
			// the mission's stage and attack tickets, as MissionInitialize makes them
			var mission = MissionSystem.Instance;
			var f = BindingFlags.Instance | BindingFlags.NonPublic;
			var stageField = typeof(MissionSystem).GetField("curStage", f);
			stageField.SetValue(mission, System.Activator.CreateInstance(stageField.FieldType, true));
			typeof(MissionSystem).GetField("m_missionAttackTicketManager", f).SetValue(mission, new MissionAttackTicketManager());

			// the layout scene: a group with its chief and one wave of one infantry enemy
			var group = new GameObject("group").AddComponent<MissionActorGroup>();
			var chiefAt = new GameObject("chief").AddComponent<MissionActorPositioning>();
			chiefAt.transform.position = new Vector3(0, 0, 4);
			chiefAt.transform.rotation = Quaternion.Euler(0, 180, 0);
			chiefAt.SetActorID(DataTableActor.ID.ENEMY_CHIEF_0001_A_LV1);
			var summon = chiefAt.gameObject.AddComponent<LayoutParameterEnemySummon>();
			summon.limitSummon = 2;
			summon.coolTime = 100f;
			summon.summonWaveTable.Add(new LayoutParameterEnemySummon.SummonWaveTable());
			summon.summonWaveTable[0].waveIndex.Add(new LayoutParameterEnemySummon.SummonWaveIndex());
			summon.conditionTable.Add(new SummonCondition { type = SummonCondition.CONDITION_TYPE.hitpoint, value = 50f });
			var wave = new GameObject("wave").AddComponent<MissionActorWave>();
			var zakoAt = new GameObject("zako").AddComponent<MissionActorPositioning>();
			zakoAt.transform.position = new Vector3(2, 0, 4);
			zakoAt.SetActorID(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1);
			zakoAt.gameObject.AddComponent<LayoutParameterEnemy>().formationAttack.movementPattern = LayoutParameterEnemy.FormationAttack.MovementPattern.ImmedidateToAI;
			wave.Actor.Add(zakoAt);
			group.Wave.Add(wave);
			group.chief = chiefAt;
			typeof(MissionSystem).GetMethod("AssociateGroup", f).Invoke(mission, null);

			Actor chief = null;
			Cysharp.Threading.Tasks.UniTask.Void(async () => chief = await chiefAt.CreateActor(true));
			for (int i = 0; i < 60 && chief == null; i++)
				Engine.Frame();
			chief.SetActive(true);
			var ai = Assert.IsType<AIEnemyChiefSpear>(chief.brain.brainClass);

			// the player in sight: the first summon plays the summon act and the wave comes
			for (int i = 0; i < 300 && ai.staffList.Count == 0; i++)
				Engine.Frame();
			Assert.Equal(1, ai.summonCount);
			var zako = mission.FindActor(ai.staffList[0]);
			Assert.Equal(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, zako.actorID);

			// two other midbosses hold both attack tickets: the attack drawn from the table becomes a side step
			var tickets = mission.MissionAttackTicketManager;
			var held = new[] { tickets.RequestCheckOutMidbossAttackTicket(), tickets.RequestCheckOutMidbossAttackTicket() };
			for (int i = 0; i < 120 && ai.thinkModeActive != ThinkMode.Confront; i++)
				Engine.Frame();
			Assert.Equal(ThinkMode.Confront, ai.thinkModeActive);
			// with a ticket free it attacks, holding the ticket
			foreach (var t in held)
				tickets.RecallMidbossAttackTicket(t);
			Assert.NotNull(BattleDamageTests.ColliderOf(chief, 300));
			Assert.Equal(1, tickets.MidbossAttackTicketFreeCount);

			// at half HP the condition holds and the wave is summoned again (the old one sent off)
			chief.parameter.actorParameter.hp.t = chief.parameter.actorParameter.hp.max * 0.5f;
			for (int i = 0; i < 300 && ai.summonCount < 2; i++)
				Engine.Frame();
			Assert.True(2 == ai.summonCount, "second summon " + ai.thinkModeActive + " " + chief.actPlayback.activeActID);
			Assert.Equal(DataTableAct.ID.DEAD_PLATOON, zako.actPlayback.requestActID == DataTableAct.ID.NONE ? zako.actPlayback.activeActID : zako.actPlayback.requestActID);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
