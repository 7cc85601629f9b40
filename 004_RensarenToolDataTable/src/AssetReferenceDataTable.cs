/*
 * Addressable asset reference typed to data table assets, created from an asset GUID.
 */
using System;
using UnityEngine.AddressableAssets;

namespace Rensaren.Tool.DataTable
{
    [Serializable]
    public class AssetReferenceDataTable : AssetReferenceT<DataTableScriptableObject>
    {
        public AssetReferenceDataTable(string guid) : base(guid)
        {
        }
    }
}
