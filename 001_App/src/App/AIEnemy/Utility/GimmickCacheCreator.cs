/*
 * Collects pairs of actor table ID and count, then, in CreateCache, waits until the owner's
 * parameter reports ready, creates every requested actor one after another through the
 * ActorManager, marks each as owned by the owner and inactive, and at the end passes them all to
 * RemoveActor. The request list is set to null after a run and AddCreateTarget rebuilds it when
 * null, so targets have to be added again before another run.
 */
using System.Collections.Generic;
using Rensaren.GameFrame;
using Cysharp.Threading.Tasks;
using App.Core;
using App.ActorCartridge;

namespace App.AIEnemy.Utility
{
	/// <summary>
	///ギミック生成 生成コストを下げるためのキャッシング
	/// </summary>
	internal class GimmickCacheCreator
	{
		/// <summary>
		/// 生成リスト
		/// </summary>
		private List<CreateParam> _targetList;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="targetNum">ターゲット数</param>
		public GimmickCacheCreator(int targetNum = 5)
		{
			this._targetList = new List<CreateParam>(targetNum);
		}

		/// <summary>
		/// 生成リストに追加
		/// </summary>
		/// <param name="id">生成するギミックのID</param>
		/// <param name="num">生成するギミックの数</param>
		public void AddCreateTarget(DataTableActor.ID id,int num)
		{
			if (null == this._targetList)
			{
				this._targetList = new List<CreateParam>(10);
			}

			this._targetList.Add(new CreateParam(id, num));
		}

		/// <summary>
		/// 生成
		/// </summary>
		public async UniTaskVoid CreateCache(Actor owner)
		{
			//ownerが依存スロットなどを持っているとき、依存スロットの生成が終わってから生成するように待つ
			if (owner != null)
			{
				//ownerのパラメータがready状態になるまで待つ
				await UniTask.WaitUntil(() =>
				{
					if (!owner.parameter.isReady) { return false; }
					return true;
				});
			}

			//容量数がかなり大きいので生成予定数合計値を取得
			int cap = 0;
			// Sums the requested counts so the result list is sized once; targets of 3 and 4 give
			// a capacity of 7.
			this._targetList.ForEach(p => cap += p.num);
			List<Actor> createdList = new List<Actor>(cap);

			ActorManager manager = CartridgeBase<ActorManager>.Instance;

			foreach (CreateParam param in this._targetList)
			{
				int count = 0;
				while (count < param.num)
				{
					Actor actor = await manager.CreateActor(param.id, false, true);
					actor.ownerActor = owner;
					actor.SetActive(false);
					createdList.Add(actor);
					count++;
				}
			}
			// Removal begins only after the last creation has completed, so every requested actor
			// exists at the same time before any is removed.
			createdList.ForEach(a => manager.RemoveActor(a, false));
			createdList.Clear();

			this._targetList.Clear();
			this._targetList = null;
		}
		//CrearCacheひとつでUniTaskが完結しているので UnitaskVoid一択
		//UniTask版を使用するのは外部からシーケンスをコントロールできる意味になっていないので意味がない
		


		/// <summary>
		/// 生成パラメータ
		/// </summary>
		private class CreateParam
		{
			/// <summary>
			/// 生成数
			/// </summary>
			public int num;

			/// <summary>
			///生成するギミック
			/// </summary>
			public DataTableActor.ID id = DataTableActor.ID.NONE;

			public CreateParam(DataTableActor.ID id,int num)
			{
				this.id = id;
				this.num = num;
			}
		}
	}
}
