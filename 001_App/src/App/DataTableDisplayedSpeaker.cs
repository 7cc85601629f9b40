/*
 * Builds the speaker table from editor text rows. Each row's first cell is hashed into an ID key,
 * and the next eight cells fill a DataPack made of hashed references plus one raw colour string.
 * SetDataFromTableDataPack writes keys and records into the inherited m_keys and m_datas at the
 * same index, in row order, and passes any key hash already seen to ExceptionCheck.Argument.
 * EnumCompare gives the base class equality and hashing for ID.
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
 public class DataTableDisplayedSpeaker : Rensaren.Tool.DataTable.BaseClass<DataTableDisplayedSpeaker, global::App.DataTableDisplayedSpeaker.DataPack, global::App.DataTableDisplayedSpeaker.ID, global::App.DataTableDisplayedSpeaker.EnumCompare>
 {
  [Serializable]
  [StructLayout(LayoutKind.Sequential, Pack= 4)]
  public struct DataPack
  {
   /// <summary>
   /// Every int field in this struct holds CRC32.ComputeIntWithCheck of its cell text, not a number
   /// parsed from that text.
   /// </summary>
   public int menuCharacterID;
   public int nameTextID;
   /// <summary>
   /// The only field kept as the cell's own text, taken from column 3 without parsing.
   /// </summary>
   public System.String themeColor;
   public int neutralFaceIconID;
   public int painedFaceIconID;
   public int joyfulFaceIconID;
   public int angeredFaceIconID;
   public int sorrowfulFaceIconID;
   
   public DataPack(int _menuCharacterID, int _nameTextID, System.String _themeColor, int _neutralFaceIconID, int _painedFaceIconID, int _joyfulFaceIconID, int _angeredFaceIconID, int _sorrowfulFaceIconID)
   {
    menuCharacterID = _menuCharacterID;
    nameTextID = _nameTextID;
    themeColor = _themeColor;
    neutralFaceIconID = _neutralFaceIconID;
    painedFaceIconID = _painedFaceIconID;
    joyfulFaceIconID = _joyfulFaceIconID;
    angeredFaceIconID = _angeredFaceIconID;
    sorrowfulFaceIconID = _sorrowfulFaceIconID;
   }
  }
  /// <summary>
  /// Compiled out of builds that lack the UNITY_EDITOR symbol. Expects at least nine cells per row,
  /// columns 0 to 8, read in the order of the DataPack constructor's parameters.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  public void SetDataFromTableDataPack(List<List<System.String>> rows)
  {
   HashSet<uint> validator = new HashSet<uint>();
   // A null list throws NullReferenceException here, before either inherited array is assigned. An
   // empty list yields two empty arrays.
   m_keys = new App.DataTableDisplayedSpeaker.ID[rows.Count];
   m_datas = new DataPack[rows.Count];
   int index = 0;
   uint buf = global::Rensaren.Core.CRC32.ComputeWithCheck("NONE");
   try
   {
    foreach(List<System.String> row in rows)
    {
     System.String keyString = row[0];
     uint key = global::Rensaren.Core.CRC32.ComputeWithCheck(keyString);
     // Written ahead of the duplicate check below, so a repeated key lands in m_keys before the
     // check sees it.
     m_keys[index] = (global::App.DataTableDisplayedSpeaker.ID)key;
     // validator holds every key hash from earlier rows of this call. Add returns false on a
     // repeat, and that false is the condition ExceptionCheck.Argument receives.
     Rensaren.Core.ExceptionCheck.Argument(validator.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
     DataPack pack = new DataPack
     (
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[1]), // menuCharacterID
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[2]), // nameTextID
      row[3], // themeColor
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[4]), // neutralFaceIconID
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[5]), // painedFaceIconID
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[6]), // joyfulFaceIconID
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[7]), // angeredFaceIconID
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[8]) // sorrowfulFaceIconID
     );
     // index advances once per row. For example, after three rows, slots 0, 1 and 2 of m_keys and
     // m_datas each pair one key with its record.
     m_datas[index] = pack;
     ++index;
    }
   }
   catch(System.Exception)
   {
    throw;
   }
  }
  public enum ID
  {
   /// <summary>
   /// Has the same value as NONE in DataTableDifficulty, DataTableHelpBarDefaultKeyType,
   /// DataTableHelpBarProfile and DataTableKeySpriteType.
   /// </summary>
   NONE = 1225125243,
   Tsumugi = 1943446515,
   Iyo = -1543843541,
   Hagane = -539375092,
   Komimi = -1521964809,
   Nobunaga = -769622051,
   Takeda = 462435099,
   Uesugi = -1993260657,
   DemonLord = 220357713
  }
  
  public class EnumCompare : IEqualityComparer<global::App.DataTableDisplayedSpeaker.ID>
  {
   
   public bool Equals(global::App.DataTableDisplayedSpeaker.ID x, global::App.DataTableDisplayedSpeaker.ID y)
   {
    return x == y;
   }
   
   public int GetHashCode(global::App.DataTableDisplayedSpeaker.ID obj)
   {
    // The hash is the ID's underlying int itself, which agrees with the == used by Equals.
    return (int)obj;
   }
  }
 }
}
