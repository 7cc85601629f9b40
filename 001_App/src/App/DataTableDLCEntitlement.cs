/*
 * Rebuilds the DLC entitlement table from rows of text cells in editor builds. Each row gives a
 * CRC32 key in m_keys and a DataPack at the same index in m_datas. Columns 1 and 10 are parsed as
 * integers, columns 2 and 3 keep only the CRC32 int of their text, and columns 4 to 9 are copied
 * as raw text. A failure is logged and not rethrown, so the table can be left partly filled.
 */
using Rensaren.Tool.DataTable;

using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace App {
/// <summary>
/// データテーブル DLC権限
/// </summary>
public class DataTableDLCEntitlement : BaseClass<DataTableDLCEntitlement, DataTableDLCEntitlement.DataPack, DataTableDLCEntitlement.ID, DataTableDLCEntitlement.EnumCompare>
{
	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	public void SetDataFromTableDataPack( List<List<string>> rows )
	{
		HashSet<uint> hash = new HashSet<uint>();
		// Both arrays get one slot per row before parsing starts, so slots for rows never reached
		// keep default values.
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
				// The key is set before the row's data is parsed, so a row that fails keeps its
				// key while its data slot stays default.
				m_keys[ i ]		= (ID)_ID_crc;

				ExceptionCheck.Argument( hash.Add( _ID_crc ), "重複したIDが使用されています[{0}][{1}]", _ID_crc, _ID );

				var data 										= new DataPack();
				data.index 										= System.Convert.ToInt32(row[ 1 ]);	//使用順
				data.unlockDialogATextID 						= CRC32.ComputeIntWithCheck( row[ 2 ] );	//解放時ダイアログ 本文A
				data.unlockDialogBTextID 						= CRC32.ComputeIntWithCheck( row[ 3 ] );	//解放時ダイアログ 本文B
				data.psEntitlementLabel 						= row[ 4 ];	//エンタイトルメントラベル
				// The five title cells are stored as plain strings with no conversion, so an empty
				// cell stays empty.
				data.psTitleJPN 								= row[ 5 ];	////タイトルCSV_日本語
				data.psTitleENG 								= row[ 6 ];	////タイトルCSV_英語
				data.psTitleCHT 								= row[ 7 ];	////タイトルCSV_繁体字中国語
				data.psTitleCHS 								= row[ 8 ];	////タイトルCSV_簡体字中国語
				data.psTitleKOR 								= row[ 9 ];	////タイトルCSV_韓国語
				// Column 10 must be decimal text within int range; otherwise Convert.ToInt32
				// throws and the catch below ends loading at this row.
				data.switchEntitlementIndex 					= System.Convert.ToInt32(row[ 10 ]);	//対応するSwitch権限
				m_datas[ i ] = data;
		
                i++;
			}
		}
		catch( Exception e )
		{
			// The method returns normally after this log. i still holds the failing row because it
			// advances only after both arrays are written. For example, "x" in column 1 of row 3
			// logs row 3, leaving m_keys[3] set, m_datas[3] default and every later slot default.
			Debug.LogErrorFormat( "DataTableDLCEntitlement: failed to load row {0}: {1}", i, e );
		}
	}

	public enum ID
	{
		NONE = 1225125243,	//CRC32
		FirstRun_Tsumugi_A = 158981017,	//CRC32 FirstRun_Tsumugi_A
		FirstRun_Tsumugi_B = -1871672797,	//CRC32 FirstRun_Tsumugi_B
		FirstRun_Iyo = -1696009456,	//CRC32 FirstRun_Iyo
		FirstRun_Hagane = -1544751316,	//CRC32 FirstRun_Hagane
		FirstRun_Komimi = -646081065,	//CRC32 FirstRun_Komimi
		SwimsuitSet_Tsumugi = -475240918,	//CRC32 SwimsuitSet_Tsumugi
		SwimsuitSet_Iyo = -554186813,	//CRC32 SwimsuitSet_Iyo
		SwimsuitSet_Hagane = 436306435,	//CRC32 SwimsuitSet_Hagane
		SwimsuitSet_Komimi = 1620107512,	//CRC32 SwimsuitSet_Komimi
		FemaleSamuraiCostumeSet_Tsumugi = -1106288948,	//CRC32 FemaleSamuraiCostumeSet_Tsumugi
		SchoolUniformSet_Iyo = 787907045,	//CRC32 SchoolUniformSet_Iyo
		SchoolUniformSet_Hagane = -135962444,	//CRC32 SchoolUniformSet_Hagane
		SchoolUniformSet_Komimi = -1921777073,	//CRC32 SchoolUniformSet_Komimi
		BeamSword = -1966353101,	//CRC32 BeamSword
		BGM_BloomingSolo_Tsumugi = -1500230271,	//CRC32 BGM_BloomingSolo_Tsumugi
		BGM_BloomingSolo_Iyo = 136821797,	//CRC32 BGM_BloomingSolo_Iyo
		BGM_BloomingSolo_Hagane = -42574802,	//CRC32 BGM_BloomingSolo_Hagane
		BGM_BloomingSolo_Komimi = -2014888235,	//CRC32 BGM_BloomingSolo_Komimi
		BGM_BGSeriesSet = 1498291704,	//CRC32 BGM_BGSeriesSet
	}

	[System.Serializable]
	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public int index;	//使用順
		public int unlockDialogATextID;	//解放時ダイアログ 本文A
		public int unlockDialogBTextID;	//解放時ダイアログ 本文B
		public string psEntitlementLabel;	//エンタイトルメントラベル
		public string psTitleJPN;	////タイトルCSV_日本語
		public string psTitleENG;	////タイトルCSV_英語
		public string psTitleCHT;	////タイトルCSV_繁体字中国語
		public string psTitleCHS;	////タイトルCSV_簡体字中国語
		public string psTitleKOR;	////タイトルCSV_韓国語
		public int switchEntitlementIndex;	//対応するSwitch権限
	
		public DataPack(int _index, int _unlockDialogATextID, int _unlockDialogBTextID, string _psEntitlementLabel, string _psTitleJPN, string _psTitleENG, string _psTitleCHT, string _psTitleCHS, string _psTitleKOR, int _switchEntitlementIndex)
		{
			index = _index;
			unlockDialogATextID = _unlockDialogATextID;
			unlockDialogBTextID = _unlockDialogBTextID;
			psEntitlementLabel = _psEntitlementLabel;
			psTitleJPN = _psTitleJPN;
			psTitleENG = _psTitleENG;
			psTitleCHT = _psTitleCHT;
			psTitleCHS = _psTitleCHS;
			psTitleKOR = _psTitleKOR;
			switchEntitlementIndex = _switchEntitlementIndex;
		}
	}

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
