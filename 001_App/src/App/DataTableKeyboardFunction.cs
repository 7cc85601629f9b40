/*
 * Loads the keyboard action table. For each action key it records a display index, a gamepad key
 * type, default key sprite types for in-game and out-of-game screens, and a text ID. The loader
 * hashes each row's name into the inherited m_keys, builds the matching DataPack into m_datas at
 * the same position, and checks for repeated keys as it goes. ID names the known actions by hash,
 * and EnumCompare gives the base class equality and hashing over them.
 */
using Rensaren.Core;
using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace App
{
	/// <summary>
	/// キーボードFunctionデータテーブル
	/// </summary>
	public class DataTableKeyboardFunction : BaseClass<DataTableKeyboardFunction, DataTableKeyboardFunction.DataPack, DataTableKeyboardFunction.ID, DataTableKeyboardFunction.EnumCompare>
	{
		[System.Serializable]
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			/// <summary>
			/// インデックス
			/// </summary>
			public int index;
			/// <summary>
			/// ゲームパッドキータイプID
			/// </summary>
			public int gamepadKeyTypeID;
			/// <summary>
			/// インゲーム内でのデフォルトのキーSpriteType
			/// </summary>
			public int defaultInGameKeySpriteType;
			/// <summary>
			/// アウトゲーム内でのデフォルトのキーSpriteType
			/// </summary>
			public int defaultOutGameKeySpriteType;
			/// <summary>
			/// テキストID
			/// </summary>
			public int textID;

			public DataPack(int _index,int _gamepadKeyTypeID,int _defaultInGameKeySpriteType,int _defaultOutGameKeySpriteType,int _textID)
			{
				index = _index;
				gamepadKeyTypeID = _gamepadKeyTypeID;
				defaultInGameKeySpriteType = _defaultInGameKeySpriteType;
				defaultOutGameKeySpriteType = _defaultOutGameKeySpriteType;
				textID = _textID;
			}
		}
	
		/// <summary>
		/// Member values follow the loader's hash. An action added to the data without a member
		/// here is still stored, but code can only name it by casting the number.
		/// </summary>
		public enum ID
		{
			NONE = 1225125243,// lround(CRC32.ComputeWithCheck(@"NONE"))
			BuddyChangeRegress = 2086806923,// lround(CRC32.ComputeWithCheck(@"BuddyChangeRegress"))
			BuddyChangeAdvance = 1281851103,// lround(CRC32.ComputeWithCheck(@"BuddyChangeAdvance"))
			ItemChangeRegress = -504916657,// lround(CRC32.ComputeWithCheck(@"ItemChangeRegress"))
			ItemChangeAdvance = -773665253,// lround(CRC32.ComputeWithCheck(@"ItemChangeAdvance"))
			Jump = 125937960,// lround(CRC32.ComputeWithCheck(@"Jump"))
			ShinobiAttack = -1890979170,// lround(CRC32.ComputeWithCheck(@"ShinobiAttack"))
			LightAttack = 1218592651,// lround(CRC32.ComputeWithCheck(@"LightAttack"))
			HeavyAttack = -1715759148,// lround(CRC32.ComputeWithCheck(@"HeavyAttack"))
			Ninjutsu = -1929168670,// lround(CRC32.ComputeWithCheck(@"Ninjutsu"))
			MovementForward = 888836411,// lround(CRC32.ComputeWithCheck(@"MovementForward"))
			MovementBackward = -410572834,// lround(CRC32.ComputeWithCheck(@"MovementBackward"))
			MovementLeft = -1404351748,// lround(CRC32.ComputeWithCheck(@"MovementLeft"))
			MovementRight = 1132334820,// lround(CRC32.ComputeWithCheck(@"MovementRight"))
			CameraUp = 363047074,// lround(CRC32.ComputeWithCheck(@"CameraUp"))
			CameraDown = 810452276,// lround(CRC32.ComputeWithCheck(@"CameraDown"))
			CameraLeft = 1456927335,// lround(CRC32.ComputeWithCheck(@"CameraLeft"))
			CameraRight = 609868176,// lround(CRC32.ComputeWithCheck(@"CameraRight"))
			LockOn = 1656809617,// lround(CRC32.ComputeWithCheck(@"LockOn"))
			ShinobiAttackShift = -440180265,// lround(CRC32.ComputeWithCheck(@"ShinobiAttackShift"))
			BuddyChangeShift = 625337518,// lround(CRC32.ComputeWithCheck(@"BuddyChangeShift"))
			Parry = 504284770,// lround(CRC32.ComputeWithCheck(@"Parry"))
			LoyaltyAttackDirect = 756338146,// lround(CRC32.ComputeWithCheck(@"LoyaltyAttackDirect"))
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
		/// Editor-only: calls vanish from builds that do not define UNITY_EDITOR.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(List<List<string>> rows)
		{
			HashSet<uint> usedKeyHash = new HashSet<uint>();
			// Both arrays are sized from rows.Count up front, so each row fills exactly one slot
			// and keys and packs stay paired by index.
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];
			int idx = 0;
			uint hash = CRC32.ComputeWithCheck("NONE");
			try
			{
				foreach (var row in rows)
				{
					string keyStr = row[0];
					uint key = CRC32.ComputeWithCheck(keyStr);
					m_keys[idx] = (ID)key;
					ExceptionCheck.Argument(usedKeyHash.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyStr);
					// A row needs six cells. row[1] is parsed as an integer, so a cell such as
					// "12" gives index 12 and a non-numeric cell throws, while a null cell gives
					// 0. Cells 2 to 5 are hashed in field order: gamepad key type, in-game sprite
					// type, out-game sprite type, text ID.
					DataPack data = new DataPack(Convert.ToInt32(row[1]),CRC32.ComputeIntWithCheck(row[2]),CRC32.ComputeIntWithCheck(row[3]),CRC32.ComputeIntWithCheck(row[4]),CRC32.ComputeIntWithCheck(row[5]));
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
