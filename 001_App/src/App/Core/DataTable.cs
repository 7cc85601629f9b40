/*
 * Loads the table register from Addressables at startup, then starts the builtin and bundle table
 * loaders side by side. Each loader initializes every table that loads successfully and indexes it
 * by its runtime type. The bundle loader waits for its own loads and then for the builtin flag, so
 * m_isLoadedAllTable is set only after both lists finish. AsyncLoadSetting polls that flag before
 * marking the cartridge ready.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using Rensaren.Tool.DataTable;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace App.Core
{
	/// <summary>
	/// テーブルデータの管理
	/// </summary>
	public class DataTable : Rensaren.GameFrame.CartridgeBase<DataTable>
    {
		/// <summary>
		/// Addressables key of the DataTableRegister asset that lists which tables to load.
		/// </summary>
		private const string AADDRESS_DATATABLE = "BUILTINSCO_DATATABLEREGISTER";

		private DataTableRegister m_settings = null;

		private bool m_isLoadedBuiltinTable = false;
		private bool m_isLoadedAllTable = false;

		/// <summary>
		/// Keyed by each table's concrete runtime type, so at most one table per type; a second
		/// table of the same type makes Add throw inside the load callback.
		/// </summary>
		private Dictionary<System.Type, DataTableScriptableObject> m_dictionary = new();

		public override void Entry(Rensaren.GameFrame.GameFrame gameFrame)
		{
			// Fire-and-forget; readiness is signaled later by SetReady, not by Entry returning.
			AsyncLoadSetting(Rensaren.GameFrame.GameFrame.appCoreCancelToken).Forget();
		}

		public override void Remove()
		{

		}

		private async UniTaskVoid AsyncLoadSetting(System.Threading.CancellationToken ctoken)
		{
			// m_settings must be assigned before either loader starts, because both read their
			// lists from it.
			m_settings = await Addressables.LoadAssetAsync<DataTableRegister>(AADDRESS_DATATABLE).WithCancellation(ctoken);

			AsyncLoadBuiltInTables(ctoken).Forget();
			AsyncLoadBundleTables(ctoken).Forget();

			await UniTask.WaitUntil(() =>
			{
				return m_isLoadedAllTable;
			});

			base.SetReady();
		}

		public async UniTaskVoid AsyncLoadBundleTables(System.Threading.CancellationToken ctoken)
		{
			List<AssetReferenceDataTable> list = m_settings.bundleTables;

			// Counts outstanding loads; with an empty list it starts at zero and the wait below
			// passes without any loads.
			var loadCount = list.Count;
			for (int i = 0; i < list.Count; i++)
			{
				var ahandle = Addressables.LoadAssetAsync<DataTableScriptableObject>(list[i]);

				ahandle.Completed += (AsyncOperationHandle<DataTableScriptableObject> obj) =>
				{
					if (obj.Status == AsyncOperationStatus.Succeeded && obj.Result != null)
					{
						obj.Result.RuntimeInitialize();
						// GetType gives the concrete subclass, which is the key GetTable<T>
						// matches against typeof(T).
						m_dictionary.Add(obj.Result.GetType(), obj.Result);
					}

					// Decremented in Completed for both success and failure, so a failed load
					// still lets loadCount reach zero.
					loadCount--;
				};
			}

			await UniTask.WaitUntil(() =>
			{
				return loadCount == 0;
			});

			// Ordering point: the all-loaded flag must not be set until the builtin loader has
			// also finished.
			await UniTask.WaitUntil(() =>
			{
				return m_isLoadedBuiltinTable;
			});

			m_isLoadedAllTable = true;
		}

		private async UniTaskVoid AsyncLoadBuiltInTables(System.Threading.CancellationToken ctoken)
		{
			List<AssetReferenceDataTable> list = m_settings.builtinTables;

			var loadCount = list.Count;
			for (int i = 0; i < list.Count; i++)
			{
				var ahandle = Addressables.LoadAssetAsync<DataTableScriptableObject>(list[i]);

				ahandle.Completed += (AsyncOperationHandle<DataTableScriptableObject> obj) =>
				{
					if (obj.Status == AsyncOperationStatus.Succeeded && obj.Result != null)
					{
						obj.Result.RuntimeInitialize();
						m_dictionary.Add(obj.Result.GetType(), obj.Result);
					}

					loadCount--;
				};
			}

			await UniTask.WaitUntil(() =>
			{
				return loadCount == 0;
			});

			m_isLoadedBuiltinTable = true;
		}

		/// <summary>
		/// The loaded table of type T, or null when no table of that type was registered or it
		/// has not loaded yet.
		/// </summary>
		public T GetTable<T>() where T : DataTableScriptableObject
		{
			// Lookup is by exact type, so asking for a base class of a registered table finds
			// nothing.
			if (m_dictionary.TryGetValue(typeof(T), out var table))
			{
				return (T)table;
			}
			return null;
		}
	}
}
