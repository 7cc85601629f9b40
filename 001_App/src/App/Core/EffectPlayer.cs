/*
 * Owns a pool of effect objects built from the effect data table and hands out pooled instances
 * for playback. Setup waits for the boot minimal load and marks the cartridge ready, then builds
 * the pool in the background once every cartridge and the needed singletons exist, so
 * IsReadyToPlay can be false while IsReady is true. The pool preloads each effect ID with a
 * positive pool count and is published to m_effectPool only after loading ends. Gold effects are
 * checked out, placed, aimed at a screen point and wired to completion callbacks, one at once or
 * several spaced by short delays.
 */
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

namespace App.Core
{
	/// <summary>
	/// エフェクトの再生制御を担う
	/// </summary>
	public class EffectPlayer : CartridgeBase<EffectPlayer>
	{
		/// <summary>
		/// エフェクトのプール
		/// </summary>
		private DataTableAddressablePoolEffect m_effectPool = null;

		public override void Entry(Rensaren.GameFrame.GameFrame gameFrame)
		{
			AsyncLoadSetting(Rensaren.GameFrame.GameFrame.appCoreCancelToken).Forget();
		}

		public override void Remove()
		{

		}

		private async UniTaskVoid AsyncLoadSetting(CancellationToken ctoken)
		{
			await UniTask.WaitUntil(() => PersistentUIControllerGF.IsBootMinimalLoadComplete);

			InitializeEffectPool().Forget();

			// Runs before the pool exists; the pool build continues in the background after this.
			base.SetReady();
		}

		private async UniTaskVoid InitializeEffectPool()
		{
			// Waits for all cartridges, DataTable included, so GetTable below finds the loaded
			// effect table.
			await UniTask.WaitUntil(() => Rensaren.GameFrame.GameFrame.IsAllReady());
			await UniTask.WaitUntil(() => DataTable.isInstancing && WorldObjects.isInstancing&& DataTableAddressablePoolManager.isInstancing);

			//本体はColumns定義に依存しないので気にしない.
			var table = DataTable.Instance;
			var effectTable = table.GetTable<DataTableEffect>();

			//エフェクトの管理生成
			var effectPool = DataTableAddressablePoolEffect.Create((DataTableEffect.ID eID) =>
			{
				if (DataTableEffect.ID.NONE == eID)
				{
					Debug.LogError("Called with ID.NONE!");
					return string.Empty;
				}

				return effectTable.Data(eID).prefabAddress;
			}, WorldObjects.Instance.effectPoolRoot.transform);

			var dic = effectTable.dictionary();
			List<(DataTableEffect.ID, int)> instancingTargets = new List<(DataTableEffect.ID, int)>(dic.Count);
			foreach (var iter in dic)
			{
				// NONE is skipped so no entry is preloaded for it.
				if (DataTableEffect.ID.NONE == iter.Key)
				{
					continue;
				}
				int count = effectTable.Data(iter.Key).GetPoolCount();
				// Only IDs with a pool count above zero are preloaded; counts {A: 3, B: 0} give
				// the single target (A, 3).
				if (0 < count)
				{
					instancingTargets.Add(new(iter.Key, count));
				}
			}

			//プール管理マネージャーに登録して特定タイミングで破棄が出来るようにする
			DataTableAddressablePoolManager.Instance.Register(effectPool);

			//生成予約
			effectPool.RequestLoadObjects(instancingTargets.ToArray());

			//読み込み待ち
			await UniTask.WaitUntil(() => (!effectPool.IsLoading));

			// Assigned last, after loading ends, so callers never get a pool that is still
			// loading.
			m_effectPool = effectPool;
		}

		public bool IsReadyToPlay()
		{
			return m_effectPool != null;
		}

		/// <summary>
		/// 単純エフェクトを再生する.
		/// </summary>
		/// <param name="effid"></param>
		/// <returns></returns>
		public GameObject Play(DataTableEffect.ID effid)
		{
			// Returns null before the pool is published or for NONE; callers must handle null.
			if (false == IsReadyToPlay()){ return null; }

			if (DataTableEffect.ID.NONE == effid)
			{
				return null;
			}

			var particle = m_effectPool.RequestCheckOutSingle(effid);

			return particle;
		}

		public void PlayGoldEffect(Vector3 instancePosition, Vector2 targetScreenPosition, int instancingCount = 1, UnityAction onComplete = null, UnityAction<GoldEffectController> onInitialize = null)
		{
			// Checks cartridge readiness, not the pool; if the pool is not yet published,
			// CheckOutGoldEffect still runs and handles the null from Play.
			if (false == base.IsReady()) { return; }

			//長いので改行にしているだけで分岐はしないのでswitch文にはしない
			if (instancingCount == 1)
			{
				CheckOutGoldEffect(instancePosition, targetScreenPosition, onComplete, onInitialize: onInitialize);
			}
			else
			{
				PlayGoldEffectMultiple(instancePosition, targetScreenPosition, instancingCount, onComplete, onInitialize).Forget();
			}
		}

		/// <summary>
		/// 完了時にint渡しの処理を叩く
		/// 引数は決め打ち、
		/// </summary>
		/// <param name="instancePosition"></param>
		/// <param name="targetScreenPosition"></param>
		/// <param name="instancingCount"></param>
		/// <param name="onComplete"></param>
		public void PlayGoldEffect(Vector3 instancePosition, Vector2 targetScreenPosition, int instancingCount, UnityAction<int> onComplete, int completeArg, UnityAction<GoldEffectController> onInitialize = null)
		{
			if (false == base.IsReady()) { return; }

			//長いので改行にしているだけで分岐はしないのでswitch文にはしない
			if (instancingCount == 1)
			{
				CheckOutGoldEffect(instancePosition, targetScreenPosition, onCompleteInt: onComplete, completeArg: completeArg, onInitialize: onInitialize);
			}
			else
			{
				PlayGoldEffectMultiple(instancePosition, targetScreenPosition, instancingCount, onComplete, completeArg, onInitialize).Forget();
			}
		}

		private async UniTaskVoid PlayGoldEffectMultiple(Vector3 instancePosition, Vector2 targetScreenPosition, int instancingCount, UnityAction onComplete = null,  UnityAction<GoldEffectController> onInitialize = null)
		{
			for (int i = 0; i < instancingCount; i++)
			{
				// Each instance waits 10 ms after the previous one, so three instances appear
				// roughly 10, 20 and 30 ms after the call.
				await UniTask.Delay(10);
				CheckOutGoldEffect(instancePosition, targetScreenPosition, onComplete, onInitialize: onInitialize);
			}
		}

		private async UniTaskVoid PlayGoldEffectMultiple(Vector3 instancePosition, Vector2 targetScreenPosition, int instancingCount,  UnityAction<int> onCompleteInt = null, int completeArg = 0, UnityAction<GoldEffectController> onInitialize = null)
		{
			for (int i = 0; i < instancingCount; i++)
			{
				await UniTask.Delay(10);
				// Passes null for the plain callback so only the int callback is wired.
				CheckOutGoldEffect(instancePosition, targetScreenPosition, null, onCompleteInt, completeArg, onInitialize: onInitialize);
			}
		}

		private void CheckOutGoldEffect(Vector3 instancePosition, Vector3 targetScreenPosition, UnityAction onComplete = null, UnityAction<int> onCompleteInt = null, int completeArg = 0, UnityAction<GoldEffectController> onInitialize = null)
		{
			var effid = DataTableEffect.ID.EFF_MONEY;
			var particle = Play(effid);
			// When the pool is not loaded yet or no object can be checked out, the int callback is
			// still invoked once so a caller counting arrivals does not stall; the plain onComplete
			// is not called.
			if (particle == null)
			{
				onCompleteInt?.Invoke(completeArg);
				return;
			}

			particle.transform.position = instancePosition;
			// Position is set first; SetParent keeps the world position by default, so the
			// placement survives reparenting.
			particle.transform.SetParent(WorldObjects.Instance.worldObjectRoot.transform);
			particle.SetActive(true);

			var fx = particle.SafeGetComponent<GoldEffectController>();
			fx.SetTargetPoint(targetScreenPosition);

			if(onComplete != null)
			{
				fx.OnCompleteEvent.AddListener(onComplete);
			}

			if (onCompleteInt != null)
			{
				fx.OnCompleteEventInt.AddListener(onCompleteInt);
				fx.CompleteEventIntArg = completeArg;
			}

			// Target and listeners are set before Initialize, and onInitialize runs after it, so
			// the caller receives an initialized controller.
			fx.Initialize();

			onInitialize?.Invoke(fx);
		}


		/// <summary>
		/// 指定のオブジェクトを削除してメモリプールに戻す.
		/// </summary>
		/// <param name="go"></param>
		public bool RemoveAndToPool(GameObject go)
		{
			// Returns whether the pool took the object back; the pool must already be published
			// (IsReadyToPlay true) before this or RemoveAllAndToPool is called.
			return m_effectPool.RequestRecallTarget(go);  //このメモリプールが保有するかを確認している
		}

		/// <summary>
		/// エフェクトを全回収する
		/// </summary>
		public void RemoveAllAndToPool()
		{
            m_effectPool.RequestRecallAllObjects();
		}
	}
}
