/*
 * Builds, in editor builds only, a key-only table of world object kinds. Each row's first cell is
 * hashed into m_keys in row order, and no data array is filled.
 */
using System.Collections.Generic ;
using System.Diagnostics ;
using Rensaren.Core ;
using Rensaren.Tool.DataTable ;
namespace App
{
	public partial class DataTableWorldObject : BaseClass< DataTableWorldObject, DataTableWorldObject.DataPack, DataTableWorldObject.ID, DataTableWorldObject.EnumCompare >
	{
		[ Conditional( "UNITY_EDITOR" )]
		public void SetDataFromTableDataPack( List<List<string> > rows )
		{
			var check = new HashSet<uint>() ;
			// Sized to the row count, so each row gets one key slot.
			m_keys = new ID[ rows.Count ] ;
			var index = 0 ;
			// Fails the load when the computed hash of "NONE" differs from the constant that
			// ID.NONE also uses.
			const uint noneCheckHash = 1225125243; var noneCheckString = "NONE" ; ExceptionCheck.Assert( noneCheckHash == CRC32.ComputeWithCheck( noneCheckString ), $"敵対するチーム定義と値が異なる場合エラーとします") ;
			try
			{
				foreach( var cols in rows )
				{
					var strId = cols[ 0 ] ;
					
					var id = CRC32.ComputeWithCheck( strId ) ;
					m_keys[ index ] = (ID) id ;
					// Duplicates are detected by hash, so two different names with equal hashes
					// are also reported.
					ExceptionCheck.Argument( check.Add( id ), "重複したIDが使用されています[{0}][{1}]", id, strId ) ;
					++index ;
				}
			}
			catch( System.Exception ex )
			{
				ex.PrintExceptionDetails() ;
				ExceptionCheck.Fatal( ex, "DataTableWorldObjectの初期化に失敗しました" ) ;
			}
		}

		public enum ID : int
		{
			NONE = 1225125243,
			PLAYER = 1759624675,
			BUDDY_A = -198494677,
			BUDDY_B = 1830971281,
			BUDDY_C = 438654727,
			ENEMY = 214669337,
			CAMERA = -874239613,
			PLAYER_SPAWN = -1109198713,
			GIMMICK = -1197743708,
			ITEM = 697223338,
			GIMMICK_RESIDENT = 412370667,
		}
		/// <summary>
		/// Uses value equality, with the enum's int as the hash.
		/// </summary>
		public class EnumCompare : IEqualityComparer< ID >
		{
			public bool Equals( ID x, ID y ) { return x == y ; }
			public int GetHashCode( ID obj ) { return (int)obj ; }
		}
#region データ構造
		/// <summary>
		/// This table carries keys only: its rows hold no data, so the pack has no fields.
		/// </summary>
		[System.Serializable]
		public struct DataPack
		{
		}
#endregion
	}
}
