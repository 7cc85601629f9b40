/*
 * Builds, in editor builds only, a table of five float stats per actor, keyed by the hash of each
 * row's first cell. SetDataFromTableDataPack sizes m_keys and m_datas to the row count and fills
 * them side by side, so index i in both arrays comes from row i. The ID enum names the expected
 * keys, and EnumCompare compares and hashes them by their underlying int.
 */
using System.Collections.Generic ;
using System.Diagnostics ;
using System.Runtime.InteropServices ;
using Rensaren.Core ;
using Rensaren.Tool.DataTable ;
namespace App
{
	public class DataTableActorParameter : BaseClass< DataTableActorParameter, DataTableActorParameter.DataPack, DataTableActorParameter.ID, DataTableActorParameter.EnumCompare >
	{
		[ Conditional( "UNITY_EDITOR" )]
		public void SetDataFromTableDataPack( List<List<string> > rows )
		{
			// Collects every hash seen so far in this load; it is used only by the duplicate check
			// below.
			var check = new HashSet<uint>() ;
			m_keys = new ID[ rows.Count ] ;
			m_datas = new DataPack[ rows.Count ] ;
			var index = 0 ;
			// The load fails its assertion when the hash computed for "NONE" differs from the
			// constant that ID.NONE also carries.
			const uint noneCheckHash = 1225125243; var noneCheckString = "NONE" ; ExceptionCheck.Assert( noneCheckHash == CRC32.ComputeWithCheck( noneCheckString ), $"敵対するチーム定義と値が異なる場合エラーとします") ;
			try
			{
				foreach( var cols in rows )
				{
					var strId = cols[ 0 ] ;
					
					// The row name is hashed and cast directly to ID. A key equals an ID member
					// only when its hash equals that member's value, and names with no matching
					// member are still stored.
					var id = CRC32.ComputeWithCheck( strId ) ;
					m_keys[ index ] = (ID) id ;
					ExceptionCheck.Argument( check.Add( id ), "重複したIDが使用されています[{0}][{1}]", id, strId ) ;
					// Convert.ToSingle parses with the current culture, so a cell such as "1.5"
					// reads differently where the decimal separator is a comma. A non-numeric cell
					// throws FormatException, and a null cell gives 0.
					var data = new DataPack( System.Convert.ToSingle( cols[ 1 ] ),System.Convert.ToSingle( cols[ 2 ] ),System.Convert.ToSingle( cols[ 3 ] ),System.Convert.ToSingle( cols[ 4 ] ),System.Convert.ToSingle( cols[ 5 ] ) ) ;
					m_datas[ index ] = data ;
					++index ;
				}
			}
			catch( System.Exception ex )
			{
				// Any failure, including a row with fewer than six cells, is printed and then
				// passed to Fatal. Rows after the failing one keep default keys and zeroed packs.
				ex.PrintExceptionDetails() ;
				ExceptionCheck.Fatal( ex, "DataTableActorParameterの初期化に失敗しました" ) ;
			}
		}

		public enum ID : int
		{
			NONE = 1225125243,
			DEFAULT = -602145083,
			PLAYER00 = 2026181471,
			BUDDY_A = -198494677,
			BUDDY_B = 1830971281,
			BUDDY_C = 438654727,
			GIMMICK_CHAR_011 = -803104426,
			GIMMICK_CHAR_001 = -918902761,
			GIMMICK_ENMY_001 = 1821861312,
			GIMMICK_ENMY_002 = -174181254,
			GIMMICK_ANCHOR_000 = 286241864,
			GIMMICK_ITEMBOX_000 = 847435133,
			GIMMICK_CHAR_021 = -83047787,
			GIMMICK_ENMY_004 = 486379855,
			ENEMY_ZAKO_0000_A_LV1 = 559129427,
			ENEMY_ZAKO_0000_B_LV1 = 1727256963,
			ENEMY_ZAKO_0000_C_LV1 = 1536421939,
			ENEMY_ZAKO_0001_B_LV1 = -1065037257,
			ENEMY_ZAKO_0001_B_LV2 = 1502446477,
			ENEMY_ZAKO_0001_B_LV3 = 780841755,
			ENEMY_ZAKO_0002_A_LV1 = -1228098950,
			ENEMY_ZAKO_0002_A_LV2 = 801498048,
			ENEMY_ZAKO_0002_A_LV3 = 1489163094,
			ENEMY_ZAKO_0002_B_LV1 = -244528982,
			ENEMY_ZAKO_0002_B_LV2 = 1751488784,
			ENEMY_ZAKO_0002_B_LV3 = 526559622,
			ENEMY_ZAKO_0002_C_LV1 = -871571174,
			ENEMY_ZAKO_0002_C_LV2 = 1426436256,
			ENEMY_ZAKO_0002_C_LV3 = 570589238,
			ENEMY_ZAKO_0003_A_LV1 = 280738254,
			ENEMY_ZAKO_0003_A_LV2 = -1984763788,
			ENEMY_ZAKO_0003_A_LV3 = -21636894,
			ENEMY_ZAKO_0003_B_LV1 = 1461437214,
			ENEMY_ZAKO_0003_B_LV2 = -837643612,
			ENEMY_ZAKO_0003_B_LV3 = -1189764558,
			ENEMY_ZAKO_0003_C_LV1 = 1786505902,
			ENEMY_ZAKO_0003_C_LV2 = -210584812,
			ENEMY_ZAKO_0003_C_LV3 = -2072671358,
			ENEMY_ZAKO_0003_D_LV1 = -665110850,
			ENEMY_ZAKO_0003_D_LV2 = 1095919364,
			ENEMY_ZAKO_0003_D_LV3 = 911562642,
			ENEMY_CHIEF_0002_A_LV1 = -1059993353,
			ENEMY_CHIEF_0002_A_LV2 = 1507367245,
			ENEMY_CHIEF_0002_A_LV3 = 786409947,
			ENEMY_CHIEF_0003_A_LV1 = 1722204995,
			ENEMY_CHIEF_0003_A_LV2 = -5270791,
			ENEMY_CHIEF_0003_A_LV3 = -2002214289,
			ENEMY_BOSS_0001_A_LV1 = 541227877,
			ENEMY_BOSS_0002_A_LV1 = 296378872,
			ENEMY_BOSS_0002_B_LV1 = 1443502888,
			ENEMY_BOSS_0002_C_LV1 = 1802121880,
			ENEMY_BOSS_0003_A_LV1 = -1210226100,
			ENEMY_BOSS_0004_A_LV1 = 1920619714,
			ENEMY_ZAKO_0001_A_LV1 = -2027640601,
			ENEMY_ZAKO_0001_A_LV2 = 506329437,
			ENEMY_ZAKO_0001_A_LV3 = 1764411851,
			ENEMY_ZAKO_0001_C_LV1 = -35325049,
			ENEMY_ZAKO_0001_C_LV2 = 1693297213,
			ENEMY_ZAKO_0001_C_LV3 = 334142123,
			ENEMY_CHIEF_0001_A_LV1 = -247868822,
			ENEMY_CHIEF_0001_A_LV2 = 1748009936,
			ENEMY_CHIEF_0001_A_LV3 = 523744070,
		}
		/// <summary>
		/// Compares IDs by value and uses the enum's int as the hash; for example, ID.DEFAULT
		/// hashes to -602145083.
		/// </summary>
		public class EnumCompare : IEqualityComparer< ID >
		{
			public bool Equals( ID x, ID y ) { return x == y ; }
			public int GetHashCode( ID obj ) { return (int)obj ; }
		}
#region データ構造
		/// <summary>
		/// Sequential layout with 4-byte packing keeps the five floats in declaration order, 20
		/// bytes in all.
		/// </summary>
		[ System.Serializable, StructLayout( LayoutKind.Sequential, Pack = 4 )]
		public struct DataPack
		{
			
			public float	hp ;
			public float	stun ;
			public float	stamina ;
			public float	attack ;
			public float	attackStun ;
			public DataPack( float _hp , float _stun , float _stamina , float _attack , float _attackStun  )
			{
				hp = _hp ;
				stun = _stun ;
				stamina = _stamina ;
				attack = _attack ;
				attackStun = _attackStun ;
			}
		}
#endregion
	}
}
