using Rensaren.Tool.DataTable;

using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace App {
/// <summary>
/// データテーブル 累積ラベル
/// </summary>
public class DataTableCumulativeType : BaseClass<DataTableCumulativeType, DataTableCumulativeType.DataPack, DataTableCumulativeType.ID, DataTableCumulativeType.EnumCompare>
{
	/// <summary>
	/// Only keys are built here; this table carries no per-row data, so it serves as a set of
	/// statistic labels.
	/// </summary>
	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	public void SetDataFromTableDataPack( List<List<string>> rows )
	{
		// Catches two rows naming the same statistic.
		HashSet<uint> hash = new HashSet<uint>();
		// Sized to the row count, one key per statistic in sheet order.
		m_keys = new ID[ rows.Count ];
	
		int i = 0;

		uint rid_NONE = CRC32.ComputeWithCheck("NONE");
	
		try
		{
			foreach( List<string> row in rows )
			{
				var _ID			= row[ 0 ];
				var _ID_crc		= CRC32.ComputeWithCheck( _ID );
				// The unsigned CRC is reinterpreted as int, giving the negative members below.
				m_keys[ i ]		= (ID)_ID_crc;

				ExceptionCheck.Argument( hash.Add( _ID_crc ), "重複したIDが使用されています[{0}][{1}]", _ID_crc, _ID );

                i++;
			}
		}
		catch( Exception )
		{
			throw;
		}
	}

	/// <summary>
	/// Each member is the CRC32 of its own name, so code can refer to a statistic without the sheet
	/// loaded. Renaming a member without changing the sheet text, or the other way round, breaks
	/// the match.
	/// </summary>
	public enum ID
	{
		NONE = 1225125243,	//CRC32
		MovingDistance = -1719696705,	//CRC32 MovingDistance
		NumberOfJumps = -967472997,	//CRC32 NumberOfJumps
		NumberOfDowns = -2093901704,	//CRC32 NumberOfDowns
		NumberOfDeaths = -1038681533,	//CRC32 NumberOfDeaths
		NumberOfFalls = 996905528,	//CRC32 NumberOfFalls
		NumberOfDefeats = -301168519,	//CRC32 NumberOfDefeats
		NumberOfDefeatsCommander = -149790338,	//CRC32 NumberOfDefeatsCommander
		NumberOfMissionChallenges = -152866200,	//CRC32 NumberOfMissionChallenges
		PlayTime = -1516585960,	//CRC32 PlayTime
		NumberOfDefeatsBossKenshin = 924957061,	//CRC32 NumberOfDefeatsBossKenshin
		NumberOfDefeatsBossShingen = 1748247441,	//CRC32 NumberOfDefeatsBossShingen
		NumberOfDefeatsBossNobunaga = -1678100087,	//CRC32 NumberOfDefeatsBossNobunaga
		NumberOfDefeatsBossNobunagaFace = -1757171700,	//CRC32 NumberOfDefeatsBossNobunagaFace
		NumberOfDefeatsBossNobunagaBody = 1241497817,	//CRC32 NumberOfDefeatsBossNobunagaBody
		AttackDamages = -581421222,	//CRC32 AttackDamages
		NumberOfBuddyAttackA = -1960535667,	//CRC32 NumberOfBuddyAttackA
		NumberOfBuddyAttackB = 304990263,	//CRC32 NumberOfBuddyAttackB
		NumberOfBuddyAttackC = 1697314977,	//CRC32 NumberOfBuddyAttackC
		NumberOfSpecialSkillA = -1988232490,	//CRC32 NumberOfSpecialSkillA
		NumberOfSpecialSkillB = 276081516,	//CRC32 NumberOfSpecialSkillB
		NumberOfSpecialSkillC = 1735629818,	//CRC32 NumberOfSpecialSkillC
		TotalCurrency = -1559567981,	//CRC32 TotalCurrency
		NumberOfGrantBadCondStun = 629449546,	//CRC32 NumberOfGrantBadCondStun
		NumberOfGrantBadCondFire = -1909556341,	//CRC32 NumberOfGrantBadCondFire
		NumberOfGrantBadCondFrozen = 1321233348,	//CRC32 NumberOfGrantBadCondFrozen
		NumberOfGrantBadCondElectric = -600356190,	//CRC32 NumberOfGrantBadCondElectric
	}

	/// <summary>
	/// Compares and hashes by the raw CRC, which avoids boxing when IDs are dictionary keys.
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
	/// <summary>
	/// This table carries keys only: its rows hold no data, so the pack has no fields.
	/// </summary>
	[System.Serializable]
	public struct DataPack
	{
	}
}
}
