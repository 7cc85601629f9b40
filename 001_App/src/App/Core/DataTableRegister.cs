/*
 * Serialized asset holding the two lists of table references, builtinTables and bundleTables, that
 * DataTable loads at startup before it reports ready.
 */
using Rensaren.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace App.Core
{
	[CreateAssetMenu(menuName = "ポラリス/スクリプタブルオブジェクト作成/アプリ用/[DataTableRegister]を作成します")]
	public class DataTableRegister : ScriptableObjectBase<DataTableRegister>
	{
        /// <summary>
        /// ビルドイン管理テーブル
        /// </summary>
        [SerializeField]
        public List<Rensaren.Tool.DataTable.AssetReferenceDataTable> builtinTables = null;

		[SerializeField]
		public List<Rensaren.Tool.DataTable.AssetReferenceDataTable> bundleTables = null;
	}
}
