/*
 * Loads controller presets, each a row naming a preset and giving a display index, a text ID and
 * one function ID per pad button, stick and shoulder control. SetDataFromTableDataPack walks the
 * rows once, hashing the key column into the inherited m_keys array and building a DataPack for
 * m_datas at the same index. ID lists the preset keys whose values match what that loop stores,
 * and EnumCompare supplies equality and hashing over those values to the base class.
 */
using Rensaren.Core;
using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;

namespace App
{
	/// <summary>
	/// GamePadPresetデータテーブル
	/// </summary>
	public class DataTableGamePadPreset : BaseClass<DataTableGamePadPreset, DataTableGamePadPreset.DataPack, DataTableGamePadPreset.ID, DataTableGamePadPreset.EnumCompare>
	{
		/// <summary>
		/// With sequential layout and 4-byte packing, the sixteen int fields sit in declaration
		/// order, four bytes apart, for 64 bytes in all.
		/// </summary>
		[System.Serializable]
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			/// <summary>
			/// インデックス
			/// </summary>
			public int index;
			/// <summary>
			/// テキストID
			/// </summary>
			public int textID;
			/// <summary>
			/// PadUp機能ID
			/// </summary>
			public int padUpFunctionID;
			/// <summary>
			/// PadDown機能ID
			/// </summary>
			public int padDownFunctionID;
			/// <summary>
			/// PadLeft機能ID
			/// </summary>
			public int padLeftFunctionID;
			/// <summary>
			/// PadRight機能ID
			/// </summary>
			public int padRightFunctionID;
			/// <summary>
			/// Cross機能ID
			/// </summary>
			public int crossFunctionID;
			/// <summary>
			/// Circle機能ID
			/// </summary>
			public int circleFunctionID;
			/// <summary>
			/// Square機能ID
			/// </summary>
			public int squareFunctionID;
			/// <summary>
			/// Triangle機能ID
			/// </summary>
			public int triangleFunctionID;
			/// <summary>
			/// LeftAnalog機能ID
			/// </summary>
			public int leftAnalogFunctionID;
			/// <summary>
			/// RightAnalog機能ID
			/// </summary>
			public int rightAnalogFunctionID;
			/// <summary>
			/// L1機能ID
			/// </summary>
			public int l1FunctionID;
			/// <summary>
			/// L2機能ID
			/// </summary>
			public int l2FunctionID;
			/// <summary>
			/// R1機能ID
			/// </summary>
			public int r1FunctionID;
			/// <summary>
			/// R2機能ID
			/// </summary>
			public int r2FunctionID;

			public DataPack(int _index,int _textID,int _padUpFunctionID,int _padDownFunctionID,int _padLeftFunctionID,int _padRightFunctionID,int _crossFunctionID,int _circleFunctionID,int _squareFunctionID,int _triangleFunctionID,int _leftAnalogFunctionID,int _rightAnalogFunctionID,int _l1FunctionID,int _l2FunctionID,int _r1FunctionID,int _r2FunctionID)
			{
				index = _index;
				textID = _textID;
				padUpFunctionID = _padUpFunctionID;
				padDownFunctionID = _padDownFunctionID;
				padLeftFunctionID = _padLeftFunctionID;
				padRightFunctionID = _padRightFunctionID;
				crossFunctionID = _crossFunctionID;
				circleFunctionID = _circleFunctionID;
				squareFunctionID = _squareFunctionID;
				triangleFunctionID = _triangleFunctionID;
				leftAnalogFunctionID = _leftAnalogFunctionID;
				rightAnalogFunctionID = _rightAnalogFunctionID;
				l1FunctionID = _l1FunctionID;
				l2FunctionID = _l2FunctionID;
				r1FunctionID = _r1FunctionID;
				r2FunctionID = _r2FunctionID;
			}
		}
	
		/// <summary>
		/// Each member value must equal the hash the loader computes for that key name, because
		/// rows are stored by casting that hash to ID. A row whose name has no member here is still
		/// stored, only without a name.
		/// </summary>
		public enum ID
		{
			NONE = 1225125243,// lround(CRC32.ComputeWithCheck(@"NONE"))
			PresetA = -727733901,// lround(CRC32.ComputeWithCheck(@"PresetA"))
			PresetB = 1301739721,// lround(CRC32.ComputeWithCheck(@"PresetB"))
			PresetC = 982632543,// lround(CRC32.ComputeWithCheck(@"PresetC"))
		}

		public class EnumCompare : IEqualityComparer<ID>
		{
		    public bool Equals(ID x, ID y)
		    {
		        return x == y;
		    }

		    public int GetHashCode(ID obj)
		    {
		        return (int)obj;
		    }
		}

		/// <summary>
		/// Compiled in only for UNITY_EDITOR builds.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(List<List<string>> rows)
		{
			HashSet<uint> usedKeyHash = new HashSet<uint>();
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];
			int idx = 0;
			uint hash = CRC32.ComputeWithCheck("NONE");
			try
			{
				foreach (var row in rows)
				{
					// Each row needs 17 cells: the key, the index, the text, then the 14 control
					// cells in the order the DataPack fields are declared.
					string keyStr = row[0];
					uint key = CRC32.ComputeWithCheck(keyStr);
					m_keys[idx] = (ID)key;
					ExceptionCheck.Argument(usedKeyHash.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyStr);
					// Only row[1] is parsed as a decimal number by Convert.ToInt32, which throws
					// FormatException on text such as "A"; the other cells are hashed. Because
					// every argument is an int, swapping two of them here still compiles and
					// silently swaps two buttons. For example, row[7] must stay crossFunctionID.
					DataPack data = new DataPack(Convert.ToInt32(row[1]),CRC32.ComputeIntWithCheck(row[2]),CRC32.ComputeIntWithCheck(row[3]),CRC32.ComputeIntWithCheck(row[4]),CRC32.ComputeIntWithCheck(row[5]),CRC32.ComputeIntWithCheck(row[6]),CRC32.ComputeIntWithCheck(row[7]),CRC32.ComputeIntWithCheck(row[8]),CRC32.ComputeIntWithCheck(row[9]),CRC32.ComputeIntWithCheck(row[10]),CRC32.ComputeIntWithCheck(row[11]),CRC32.ComputeIntWithCheck(row[12]),CRC32.ComputeIntWithCheck(row[13]),CRC32.ComputeIntWithCheck(row[14]),CRC32.ComputeIntWithCheck(row[15]),CRC32.ComputeIntWithCheck(row[16]));
					m_datas[idx] = data;
					++idx;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
