/*
 * Builds, in editor builds only, a lookup table that pairs the hash of each row's name with nine
 * int effect values. SetDataFromTableDataPack fills m_keys and m_datas in row order, so entry i in
 * both arrays comes from row i. ID, EnumCompare and DataPack are the key type, its equality rule
 * and the per-row record that the base class is built on.
 */
using System.Collections.Generic ;
using System.Diagnostics ;
using System.Runtime.InteropServices ;
using Rensaren.Core ;
using Rensaren.Tool.DataTable ;
namespace App
{
	public class DataTableActorEffect : BaseClass< DataTableActorEffect, DataTableActorEffect.DataPack, DataTableActorEffect.ID, DataTableActorEffect.EnumCompare >
	{
		/// <summary>
		/// Conditional removes every call to this method unless UNITY_EDITOR is defined, so builds
		/// without that symbol never run it.
		/// </summary>
		[ Conditional( "UNITY_EDITOR" )]
		public void SetDataFromTableDataPack( List<List<string> > rows )
		{
			var check = new HashSet<uint>() ;
			m_keys = new ID[ rows.Count ] ;
			m_datas = new DataPack[ rows.Count ] ;
			var index = 0 ;
			// Asserts that the hashing routine maps "NONE" to the same constant that ID.NONE uses.
			// If it did not, no computed key would line up with the enum.
			const uint noneCheckHash = 1225125243; var noneCheckString = "NONE" ; ExceptionCheck.Assert( noneCheckHash == CRC32.ComputeWithCheck( noneCheckString ), $"敵対するチーム定義と値が異なる場合エラーとします") ;
			try
			{
				foreach( var cols in rows )
				{
					var strId = cols[ 0 ] ;
					
					var id = CRC32.ComputeWithCheck( strId ) ;
					m_keys[ index ] = (ID) id ;
					// The key is stored before this check runs. HashSet.Add returns false for a
					// hash already seen, so a repeated name, or one whose hash collides with an
					// earlier name, reaches the Argument check as false.
					ExceptionCheck.Argument( check.Add( id ), "重複したIDが使用されています[{0}][{1}]", id, strId ) ;
					// Columns 1-9 each go through ComputeIntWithCheck, so a field holds whatever
					// that routine returns for the cell text, not a parsed number. A row with
					// fewer than ten cells throws and is handled by the catch.
					var data = new DataPack( CRC32.ComputeIntWithCheck( cols[ 1 ] ),CRC32.ComputeIntWithCheck( cols[ 2 ] ),CRC32.ComputeIntWithCheck( cols[ 3 ] ),CRC32.ComputeIntWithCheck( cols[ 4 ] ),CRC32.ComputeIntWithCheck( cols[ 5 ] ),CRC32.ComputeIntWithCheck( cols[ 6 ] ),CRC32.ComputeIntWithCheck( cols[ 7 ] ),CRC32.ComputeIntWithCheck( cols[ 8 ] ),CRC32.ComputeIntWithCheck( cols[ 9 ] ) ) ;
					m_datas[ index ] = data ;
					++index ;
				}
			}
			catch( System.Exception ex )
			{
				ex.PrintExceptionDetails() ;
				ExceptionCheck.Fatal( ex, "DataTableActorEffectの初期化に失敗しました" ) ;
			}
		}

		public enum ID : int
		{
			NONE = 1225125243,
			DEFAULT = -602145083,
			PLAYER = 1759624675,
			BUDDY = -369932823,
			ENEMY = 214669337,
		}
		public class EnumCompare : IEqualityComparer< ID >
		{
			public bool Equals( ID x, ID y ) { return x == y ; }
			public int GetHashCode( ID obj ) { return (int)obj ; }
		}
#region データ構造
		[ System.Serializable, StructLayout( LayoutKind.Sequential, Pack = 4 )]
		public struct DataPack
		{
			
			public int	floorWater ;
			public int	recover ;
			public int	conditionStun ;
			public int	conditionFire ;
			public int	conditionElectric ;
			public int	conditionIce ;
			public int	fireSpecialSkill ;
			public int	electricSpecialSkill ;
			public int	iceSpecialSkill ;
			public DataPack( int _floorWater , int _recover , int _conditionStun , int _conditionFire , int _conditionElectric , int _conditionIce , int _fireSpecialSkill , int _electricSpecialSkill , int _iceSpecialSkill  )
			{
				floorWater = _floorWater ;
				recover = _recover ;
				conditionStun = _conditionStun ;
				conditionFire = _conditionFire ;
				conditionElectric = _conditionElectric ;
				conditionIce = _conditionIce ;
				fireSpecialSkill = _fireSpecialSkill ;
				electricSpecialSkill = _electricSpecialSkill ;
				iceSpecialSkill = _iceSpecialSkill ;
			}
		}
#endregion
	}
}
