/*
 * Switches Addressables over to one remote content catalog and reports how much must be downloaded
 * for it. CatalogUpdate skips a URL equal to the one recorded. Otherwise it initializes
 * Addressables, clears every resource locator and loads the new catalog. It then records the URL
 * and asks GetNeedDownloadSize for the byte count.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rensaren.Core
{
    public class AddressableAssetsUtility
    {
		/// <summary>
		/// Starts as "default", so the first real catalog URL always goes through the full update.
		/// </summary>
		static string m_current_catalog = "default";
		public static string currentCatalog { get { return m_current_catalog; } private set { m_current_catalog = value; } }

        public static async UniTask CatalogUpdate(string catalog_url, CancellationToken token = default)
        {
			if (currentCatalog == catalog_url)
			{
				Debug.LogWarningFormat("カタログ {0}は すでに登録されています", catalog_url);
				return;
			}
			foreach (var rl in Addressables.ResourceLocators)
			{
				Debug.LogFormat("rl:{0}", rl);
			}
			Debug.LogFormat("===========================================================");	
			await Addressables.InitializeAsync();
			Addressables.ClearResourceLocators();
			await Addressables.LoadContentCatalogAsync(catalog_url);
			currentCatalog = catalog_url;
			var size = await GetNeedDownloadSize();	
			Debug.LogFormat("CatalogUpdate {0} size {1}", catalog_url, size);
			foreach (var rl in Addressables.ResourceLocators)
			{
				Debug.LogFormat("rl:{0}", rl);
			}
		}
		public static async UniTask<long> GetNeedDownloadSize(CancellationToken token = default)
		{
			foreach (var r in Addressables.ResourceLocators)
			{
				// Returns inside the loop, so only the first locator's keys are sized; with no
				// locators the result is 0.
				return await Addressables.GetDownloadSizeAsync(r.Keys);
			}
			return 0;
		}
    }
}
