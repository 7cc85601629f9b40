/*
 * Builds, in editor builds only, a key-only table. SetDataFromTableDataPack hashes the first cell
 * of each row into m_keys and never fills m_datas, so the key array and the ID enum are all this
 * table supplies.
 */
using System.Collections.Generic ;
using System.Diagnostics ;
using Rensaren.Core ;
using Rensaren.Tool.DataTable ;
namespace App
{
	public partial class DataTableActorType : BaseClass< DataTableActorType, DataTableActorType.DataPack, DataTableActorType.ID, DataTableActorType.EnumCompare >
	{
		[ Conditional( "UNITY_EDITOR" )]
		public void SetDataFromTableDataPack( List<List<string> > rows )
		{
			var check = new HashSet<uint>() ;
			m_keys = new ID[ rows.Count ] ;
			var index = 0 ;
			const uint noneCheckHash = 1225125243; var noneCheckString = "NONE" ; ExceptionCheck.Assert( noneCheckHash == CRC32.ComputeWithCheck( noneCheckString ), $"敵対するチーム定義と値が異なる場合エラーとします") ;
			try
			{
				foreach( var cols in rows )
				{
					var strId = cols[ 0 ] ;
					
					// Only column 0 is read; any further cells in a row are ignored.
					var id = CRC32.ComputeWithCheck( strId ) ;
					m_keys[ index ] = (ID) id ;
					// A repeated name makes Add return false, and that false is passed to the
					// Argument check after the key has already been stored.
					ExceptionCheck.Argument( check.Add( id ), "重複したIDが使用されています[{0}][{1}]", id, strId ) ;
					++index ;
				}
			}
			catch( System.Exception ex )
			{
				// Errors are printed first and then passed to Fatal together with the table's
				// name.
				ex.PrintExceptionDetails() ;
				ExceptionCheck.Fatal( ex, "DataTableActorTypeの初期化に失敗しました" ) ;
			}
		}

		public enum ID : int
		{
			NONE = 1225125243,
			PLAYER = 1759624675,
			ENEMY = 214669337,
			BUDDY = -369932823,
			GIMMICK = -1197743708,
			GIMMICK_ATTACK = 1592214032,
			GIMMICK_ATTACKWEAPON = -1784409111,
			SYSTEM = 968218125,
		}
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
