/*
 * Time bomb gimmick that makes its mesh blink faster and faster while its EX_PHASE000 phase runs,
 * then clears the blink in EX_PHASE001. AIInitialize finds the model mesh, gives it a private
 * material copy once per brain instance, and resets the elapsed-time counter. Each phase-000 step
 * turns the elapsed time into a shader float through Mathf.PingPong. Damage hits are subscribed
 * but take no effect.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Rensaren.GameFrame;
using App.ActorCartridge;
using App.Core;

namespace App
{
	/// <summary>
	/// ノンプレイヤギミック：TimeBomクラス
	/// </summary>
	public class ActorBrainGimmickTimeBom : App.Gimmick.AIGimmickLayoutBase
	{
		private static readonly string MODEL_STR = "var_gimmick_char";
		private static readonly string MESH_PATH_STR = "MeshGrp/Mesh_Item";
		private static readonly string BLINKING_STR = "_SpecialEffect";

		/// <summary>
		/// Seconds until the blink rate stops rising; the elapsed time is held at this value.
		/// </summary>
		private const float EXPLOSION_TIME = 5f;
		private const float MAX_BPM = 2000f;

		private LayoutParameterGimmickBom layout = null;
		/// <summary>
		/// Reset on every AIInitialize, so a pooled bomb starts its blink from the beginning.
		/// </summary>
		private float executeTimeBomTime = 0f;
		private Material mat = null;
		
		public override void AIInitialize(bool fromPool)
		{
			this.layout = this.actor.layoutParameter as LayoutParameterGimmickBom;
			base.AIInitialize(fromPool);
			this.actor.onDamageEnter += this.OnDamageGimmickEnter;

			this.executeTimeBomTime = 0f;

			// The material is copied only once, so a pooled reuse keeps the same copy. The setup
			// expects a child whose name contains MODEL_STR, with a MeshRenderer at MESH_PATH_STR
			// under it.
			if (mat == null)
            {
				Transform modelRootTr = null;
				for (int i = 0; i < actor.transform.childCount; i++)
                {
					Transform tr = actor.transform.GetChild(i);
					if (tr.name.Contains(MODEL_STR))
                    {
						modelRootTr = tr;
						break;
                    }
                }

				MeshRenderer mr = modelRootTr.Find(MESH_PATH_STR).GetComponent<MeshRenderer>();
				// The copy stops the blink float from changing other renderers that share the
				// source material.
				this.mat = UnityEngine.Object.Instantiate(mr.material);
				mr.material = mat;
			}
		}

        public override void AIUpdate(float deltaTime)
        {
			base.AIUpdate(deltaTime);
		}

        protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
		{
            base.OnRemoveActor(actor, isSystemRemove);
			actor.onDamageEnter -= this.OnDamageGimmickEnter;
		}

		protected override void EXPhase000Gimmick(float deltaTime)
		{
			base.EXPhase000Gimmick(deltaTime);
			executeTimeBomTime += deltaTime;
			if(executeTimeBomTime >= EXPLOSION_TIME)
            {
				executeTimeBomTime = 5f;
			}
			float param = executeTimeBomTime / EXPLOSION_TIME;
			// This works out to MAX_BPM * param² / 60, so the value grows with the square of the
			// time. At 2.5 s, param is 0.5 and bpm is 8.33. PingPong(8.33, 1) then gives 0.33. At
			// 5 s the value stays at 33.33.
			float bpm = MAX_BPM * param / (60f / param);
			float blink = Mathf.PingPong(bpm, 1f);

			mat.SetFloat(BLINKING_STR, blink);
		}
		protected override void EXPhase001Gimmick(float deltaTime)
        {
			base.EXPhase001Gimmick(deltaTime);
			// Zero turns the blink off when the next phase begins.
			mat.SetFloat(BLINKING_STR, 0);
		}

		//---

		private bool OnDamageGimmickEnter(Actor actor, AttackCollider attack)
		{
			return false;
		}
	}
}
