/*
 * Turns editor-supplied text rows into a keyed table of difficulty settings.
 * SetDataFromTableDataPack hashes each row's first cell with CRC32.ComputeWithCheck into an ID key
 * and builds a DataPack from the remaining cells. It fills the inherited m_keys and m_datas arrays
 * in row order, so slot i of each describes the same row. EnumCompare gives the BaseClass generic
 * arguments equality and hashing for ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;
using BurstMode = Unity.Burst.BurstCompileAttribute;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.Tool.DataTable;
namespace App
{
 public class DataTableDifficulty : Rensaren.Tool.DataTable.BaseClass<DataTableDifficulty, global::App.DataTableDifficulty.DataPack, global::App.DataTableDifficulty.ID, global::App.DataTableDifficulty.EnumCompare>
 {
  [Serializable]
  [StructLayout(LayoutKind.Sequential, Pack= 4)]
  public struct DataPack
  {
   /// <summary>
   /// Parsed from column 1 as decimal text by Convert.ToInt32, so "2" gives 2, non-numeric text
   /// throws FormatException and a null cell gives 0.
   /// </summary>
   public int index;
   public int localizedIconID;
   public int localizedListIconID;
   public int lockedErrorID;
   public int unlockOnClearMainCampaignTrophyID;
   /// <summary>
   /// Taken from column 6 as text, with no conversion.
   /// </summary>
   public System.String UDSTaskID;
   public int continuePointExtraLifeCount;
   
   public DataPack(int _index, int _localizedIconID, int _localizedListIconID, int _lockedErrorID, int _unlockOnClearMainCampaignTrophyID, System.String _UDSTaskID, int _continuePointExtraLifeCount)
   {
    index = _index;
    localizedIconID = _localizedIconID;
    localizedListIconID = _localizedListIconID;
    lockedErrorID = _lockedErrorID;
    unlockOnClearMainCampaignTrophyID = _unlockOnClearMainCampaignTrophyID;
    UDSTaskID = _UDSTaskID;
    continuePointExtraLifeCount = _continuePointExtraLifeCount;
   }
  }
  /// <summary>
  /// Calls to this method are removed at compile time from builds that do not define UNITY_EDITOR.
  /// Each row needs at least eight cells, columns 0 to 7; later cells are ignored, and a shorter
  /// row throws ArgumentOutOfRangeException from the list indexer.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  public void SetDataFromTableDataPack(List<List<System.String>> rows)
  {
   HashSet<uint> validator = new HashSet<uint>();
   // Both arrays are replaced rather than appended to, and are sized to the row count, so an empty
   // list leaves the table empty.
   m_keys = new App.DataTableDifficulty.ID[rows.Count];
   m_datas = new DataPack[rows.Count];
   int index = 0;
   uint buf = global::Rensaren.Core.CRC32.ComputeWithCheck("NONE");
   try
   {
    foreach(List<System.String> row in rows)
    {
     System.String keyString = row[0];
     uint key = global::Rensaren.Core.CRC32.ComputeWithCheck(keyString);
     // The key is stored before the duplicate check, so a repeated key is already in m_keys when
     // the check receives false. In an unchecked context the cast reads the 32-bit hash as the
     // enum's signed int, so hashes of 2^31 or more appear as negative IDs.
     m_keys[index] = (global::App.DataTableDifficulty.ID)key;
     // HashSet.Add returns false for a key hash seen in an earlier row. That false goes to
     // ExceptionCheck.Argument along with the key and its text for the message.
     Rensaren.Core.ExceptionCheck.Argument(validator.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
     DataPack pack = new DataPack
     (
      Convert.ToInt32(row[1]), // index
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[2]), // localizedIconID
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[3]), // localizedListIconID
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[4]), // lockedErrorID
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[5]), // unlockOnClearMainCampaignTrophyID
      row[6], // UDSTaskID
      Convert.ToInt32(row[7]) // continuePointExtraLifeCount
     );
     m_datas[index] = pack;
     ++index;
    }
   }
   catch(System.Exception)
   {
    throw;
   }
  }
  /// <summary>
  /// A row's key maps to a named member only if its hash equals that member's value. Any other hash
  /// is still stored as an unnamed ID value, because the cast does not check membership.
  /// </summary>
  public enum ID
  {
   NONE = 1225125243,
   Normal = 640249298,
   Hard = 1629991148,
   Demonic = 1429946994,
   NormalMission = -1637582625,
  }
  
  public class EnumCompare : IEqualityComparer<global::App.DataTableDifficulty.ID>
  {
   
   public bool Equals(global::App.DataTableDifficulty.ID x, global::App.DataTableDifficulty.ID y)
   {
    return x == y;
   }
   
   public int GetHashCode(global::App.DataTableDifficulty.ID obj)
   {
    // Returns the underlying value, so IDs that Equals treats as equal always hash alike.
    return (int)obj;
   }
  }
 }
}
