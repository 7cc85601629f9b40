/*
 * Builds, in editor builds only, a table that maps each hashed bone key to a bone name string.
 * SetDataFromTableDataPack fills m_keys and m_datas in row order, taking the key from column 0 and
 * the name from column 1. Entry i of both arrays therefore describes the same row.
 */
using System.Collections.Generic ;
using System.Diagnostics ;
using System.Runtime.InteropServices ;
using Rensaren.Core ;
using Rensaren.Tool.DataTable ;
namespace App
{
	public class DataTableBoneCollection : BaseClass< DataTableBoneCollection, DataTableBoneCollection.DataPack, DataTableBoneCollection.ID, DataTableBoneCollection.EnumCompare >
	{
		/// <summary>
		/// Conditional keeps this loader, and every call to it, out of builds without UNITY_EDITOR.
		/// </summary>
		[ Conditional( "UNITY_EDITOR" )]
		public void SetDataFromTableDataPack( List<List<string> > rows )
		{
			// Tracks the hashes already used in this load so that duplicates can be reported.
			var check = new HashSet<uint>() ;
			m_keys = new ID[ rows.Count ] ;
			m_datas = new DataPack[ rows.Count ] ;
			var index = 0 ;
			const uint noneCheckHash = 1225125243; var noneCheckString = "NONE" ; ExceptionCheck.Assert( noneCheckHash == CRC32.ComputeWithCheck( noneCheckString ), $"敵対するチーム定義と値が異なる場合エラーとします") ;
			try
			{
				foreach( var cols in rows )
				{
					var strId = cols[ 0 ] ;
					
					var id = CRC32.ComputeWithCheck( strId ) ;
					// Keys are the hash cast to ID. A row whose name hashes to a value outside the
					// enum is still stored.
					m_keys[ index ] = (ID) id ;
					ExceptionCheck.Argument( check.Add( id ), "重複したIDが使用されています[{0}][{1}]", id, strId ) ;
					// Column 1 is copied unchanged, so an empty cell gives an empty bone name. A
					// row with only one cell throws and is handled by the catch.
					var data = new DataPack( cols[ 1 ] ) ;
					m_datas[ index ] = data ;
					++index ;
				}
			}
			catch( System.Exception ex )
			{
				ex.PrintExceptionDetails() ;
				ExceptionCheck.Fatal( ex, "DataTableBoneCollectionの初期化に失敗しました" ) ;
			}
		}

		public enum ID : int
		{
			NONE = 1225125243,
			ROOT_POSITION = -1714680235,
			ROOT = 543233263,
			SPINE = 1704668287,
			CHEST = 202404103,
			NECK = 377764839,
			HEAD = -1855579352,
			L_EYELOOK = -1008519259,
			R_EYELOOK = -1478382010,
			GLASSES = -907565876,
			L_ITEM = 2077303832,
			R_ITEM = 1108166643,
			L_H_ITEM = -1626384840,
			R_H_ITEM = -163678943,
			B_H_ITEM = -1970977782,
			R_ELBOW = 1692361549,
			R_WRIST = -1122868219,
			L_WRIST = -1963752554,
			PRG_EFFECT = 128262835,
			PRG_TARGET = -139813699,
			COLLIDER_CAPSULE_01 = 957608972,
			COLLIDER_CAPSULE_02 = -1608866378,
			COLLIDER_CAPSULE_03 = -685927136,
			COLLIDER_CAPSULE_04 = 1232666755,
			IK_L_ARM = 401724094,
			IK_R_ARM = -937297059,
			IK_L_LEG = -92328859,
			IK_R_LEG = 632227206,
			IK_HIPS = -99494170,
			MESH_SKIN = -160152080,
			MESH_LING = -887621580,
			MESH_CSTM = -767697663,
			MESH_EYES = 1394022776,
			MESH_FACE = -249997687,
			MESH_HAIR = 1761234167,
			MESH_ACCE = 1867168350,
			MESH_BODY = 799352412,
			MESH_ITEM = -350877456,
			PRG_L_AIMROOT = -1105262638,
			PRG_R_AIMROOT = -635593167,
			PRG_L_EYELOOK = 1144539074,
			PRG_R_EYELOOK = 540728865,
			M_ITEM = -1332873283,
			PRG_BREATH = -1946223454,
			FIRE = 1850467451,
			JSPINE0 = -120488886,
			JCORE = -1472397294,
			F_EYELID_UP = 661841363,
			MESH_HIDE = 1351935685,
		}
		/// <summary>
		/// Compares IDs by value and hashes each one to its underlying int; for example, ID.ROOT
		/// gives 543233263.
		/// </summary>
		public class EnumCompare : IEqualityComparer< ID >
		{
			public bool Equals( ID x, ID y ) { return x == y ; }
			public int GetHashCode( ID obj ) { return (int)obj ; }
		}
#region データ構造
		[ System.Serializable, StructLayout( LayoutKind.Sequential, Pack = 4 )]
		public struct DataPack
		{
			
			/// <summary>
			/// Holds the text exactly as it was read from the table row.
			/// </summary>
			public string	boneName ;
			public DataPack( string _boneName  )
			{
				boneName = _boneName ;
			}
		}
#endregion
	}
}
