using Rensaren.Tool.DataTable;

using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace App {
/// <summary>
/// データテーブル 好感度
/// </summary>
public class DataTableAffection : BaseClass<DataTableAffection, DataTableAffection.DataPack, DataTableAffection.ID, DataTableAffection.EnumCompare>
{
	/// <summary>
	/// Editor-only: calls are compiled out of player builds.
	/// </summary>
	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	public void SetDataFromTableDataPack( List<List<string>> rows )
	{
		// Tracks CRCs already used so a repeated level ID throws instead of silently producing two
		// keys.
		HashSet<uint> hash = new HashSet<uint>();
		// Arrays are indexed by sheet row, so level order in the sheet is the order stored here,
		// independent of levelNumeric.
		m_keys = new ID[ rows.Count ];
		m_datas = new DataPack[ rows.Count ];
	
		int i = 0;

		uint rid_NONE = CRC32.ComputeWithCheck("NONE");
	
		try
		{
			foreach( List<string> row in rows )
			{
				var _ID			= row[ 0 ];
				var _ID_crc		= CRC32.ComputeWithCheck( _ID );
				// The uint CRC is reinterpreted as a signed int, so about half of the level IDs
				// below are negative.
				m_keys[ i ]		= (ID)_ID_crc;

				ExceptionCheck.Argument( hash.Add( _ID_crc ), "重複したIDが使用されています[{0}][{1}]", _ID_crc, _ID );

				var data 										= new DataPack();
				// Throws FormatException on text that is not an integer. A null cell yields 0.
				data.levelNumeric 								= System.Convert.ToInt32(row[ 1 ]);	//レベル
				// Affection threshold, parsed the same way as the level number.
				data.affection 									= System.Convert.ToInt32(row[ 2 ]);	//解放に必要な好感度
				// Holds the CRC of another row's ID string, linking each level to the next. Since
				// it goes through the same CRC as column 0, it matches a key only when the cell
				// text exactly equals that row's ID, e.g. "affection_002" for Level2.
				data.nextLevelID 								= CRC32.ComputeIntWithCheck( row[ 3 ] );	//次のID
				m_datas[ i ] = data;
		
                i++;
			}
		}
		catch( Exception e )
		{
			Debug.LogException( e );
		}
	}

	/// <summary>
	/// Member names say LevelN while the hashed strings are affection_NNN with three digits. Keys
	/// come from the sheet text, so the sheet must use the affection_NNN form for rows to match
	/// these members.
	/// </summary>
	public enum ID
	{
		NONE = 1225125243,	//CRC32
		Level1 = 5521811,	//CRC32 affection_001
		Level2 = -1721954263,	//CRC32 affection_002
		Level3 = -296083265,	//CRC32 affection_003
		Level4 = 1883157788,	//CRC32 affection_004
		Level5 = 121210250,	//CRC32 affection_005
		Level6 = -1640967120,	//CRC32 affection_006
		Level7 = -382212954,	//CRC32 affection_007
		Level8 = 2039019831,	//CRC32 affection_008
		Level9 = 244304289,	//CRC32 affection_009
		Level10 = -1646442082,	//CRC32 affection_010
		Level11 = -354780920,	//CRC32 affection_011
		Level12 = 1943218354,	//CRC32 affection_012
		Level13 = 81008676,	//CRC32 affection_013
		Level14 = -1699705465,	//CRC32 affection_014
		Level15 = -306725615,	//CRC32 affection_015
		Level16 = 1958669483,	//CRC32 affection_016
		Level17 = 62512189,	//CRC32 affection_017
		Level18 = -1828273748,	//CRC32 affection_018
		Level19 = -469634758,	//CRC32 affection_019
		Level20 = -1225778595,	//CRC32 affection_020
		Level21 = -1040766261,	//CRC32 affection_021
		Level22 = 1493072753,	//CRC32 affection_022
		Level23 = 804867047,	//CRC32 affection_023
		Level24 = -1315054012,	//CRC32 affection_024
		Level25 = -962924846,	//CRC32 affection_025
		Level26 = 1603518312,	//CRC32 affection_026
		Level27 = 680824830,	//CRC32 affection_027
		Level28 = -1205104017,	//CRC32 affection_028
		Level29 = -819158279,	//CRC32 affection_029
		Level30 = -1343542500,	//CRC32 affection_030
		Level31 = -655615094,	//CRC32 affection_031
		Level32 = 1105545776,	//CRC32 affection_032
		Level33 = 920812198,	//CRC32 affection_033
		Level34 = -1467551995,	//CRC32 affection_034
		Level35 = -545136749,	//CRC32 affection_035
		Level36 = 1183354409,	//CRC32 affection_036
		Level37 = 831504063,	//CRC32 affection_037
		Level38 = -1590648018,	//CRC32 affection_038
		Level39 = -701000776,	//CRC32 affection_039
		Level40 = -525681189,	//CRC32 affection_040
		Level41 = -1750233779,	//CRC32 affection_041
		Level42 = 245685495,	//CRC32 affection_042
		Level43 = 2040786017,	//CRC32 affection_043
		Level44 = -406357566,	//CRC32 affection_044
		Level45 = -1866446508,	//CRC32 affection_045
		Level46 = 164174062,	//CRC32 affection_046
		Level47 = 2127439992,	//CRC32 affection_047
		Level48 = -294570519,	//CRC32 affection_048
		Level49 = -1720318593,	//CRC32 affection_049
		Level50 = -105804646,	//CRC32 affection_050
		Level51 = -1900626932,	//CRC32 affection_051
		Level52 = 398454198,	//CRC32 affection_052
		Level53 = 1622727968,	//CRC32 affection_053
		Level54 = -19117949,	//CRC32 affection_054
		Level55 = -1982105579,	//CRC32 affection_055
		Level56 = 282208687,	//CRC32 affection_056
		Level57 = 1742018873,	//CRC32 affection_057
		Level58 = -144046936,	//CRC32 affection_058
		Level59 = -2140326850,	//CRC32 affection_059
		Level60 = -761471143,	//CRC32 affection_060
		Level61 = -1516507185,	//CRC32 affection_061
		Level62 = 1016249973,	//CRC32 affection_062
		Level63 = 1268092643,	//CRC32 affection_063
		Level64 = -705619136,	//CRC32 affection_064
		Level65 = -1560925226,	//CRC32 affection_065
		Level66 = 1006598764,	//CRC32 affection_066
		Level67 = 1291340538,	//CRC32 affection_067
		Level68 = -599304341,	//CRC32 affection_068
		Level69 = -1421842435,	//CRC32 affection_069
		Level70 = -880284136,	//CRC32 affection_070
		Level71 = -1132405106,	//CRC32 affection_071
		Level72 = 629772084,	//CRC32 affection_072
		Level73 = 1385086882,	//CRC32 affection_073
		Level74 = -857069055,	//CRC32 affection_074
		Level75 = -1142089065,	//CRC32 affection_075
		Level76 = 585386797,	//CRC32 affection_076
		Level77 = 1440971707,	//CRC32 affection_077
		Level78 = -983800278,	//CRC32 affection_078
		Level79 = -1302636868,	//CRC32 affection_079
		Level80 = 1277162199,	//CRC32 affection_080
		Level81 = 991478337,	//CRC32 affection_081
		Level82 = -1575906309,	//CRC32 affection_082
		Level83 = -719936659,	//CRC32 affection_083
		Level84 = 1265776334,	//CRC32 affection_084
		Level85 = 1014302296,	//CRC32 affection_085
		Level86 = -1518577694,	//CRC32 affection_086
		Level87 = -763664524,	//CRC32 affection_087
		Level88 = 1120172773,	//CRC32 affection_088
		Level89 = 901991027,	//CRC32 affection_089
		Level90 = 1426375574,	//CRC32 affection_090
		Level91 = 570684160,	//CRC32 affection_091
		Level92 = -1156930886,	//CRC32 affection_092
		Level93 = -871525844,	//CRC32 affection_093
		Level94 = 1382614927,	//CRC32 affection_094
		Level95 = 627980057,	//CRC32 affection_095
		Level96 = -1134074205,	//CRC32 affection_096
		Level97 = -882878923,	//CRC32 affection_097
		Level98 = 1541360548,	//CRC32 affection_098
		Level99 = 752384818,	//CRC32 affection_099
		Level100 = -470696917,	//CRC32 affection_100
	}

	/// <summary>
	/// Fixed sequential layout with 4-byte packing; all three fields are 4-byte ints, so the struct
	/// is 12 bytes.
	/// </summary>
	[System.Serializable]
	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public int levelNumeric;	//レベル
		public int affection;	//解放に必要な好感度
		public int nextLevelID;	//次のID
	
		/// <summary>
		/// Argument order matches field order and sheet columns 1 to 3.
		/// </summary>
		public DataPack(int _levelNumeric, int _affection, int _nextLevelID)
		{
			levelNumeric = _levelNumeric;
			affection = _affection;
			nextLevelID = _nextLevelID;
		}
	}

	/// <summary>
	/// Hashes by the raw CRC value, which is already well spread, and compares without boxing.
	/// </summary>
	public class EnumCompare : IEqualityComparer< ID >
	{
		public bool Equals( ID x , ID y )
		{
			return x == y;
		}

		public int GetHashCode( ID obj )
		{
			return (int)obj;
		}
	}
}
}
