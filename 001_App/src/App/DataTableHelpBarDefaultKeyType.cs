/*
 * Loads the help-bar default key type table from editor text rows. For each row,
 * SetDataFromTableDataPack hashes column 0 into an ID key, hashes four sprite-type cells into
 * ints, parses a flag with Convert.ToBoolean and keeps a path string. It then stores key and
 * record at the same position of the inherited m_keys and m_datas. A key hash repeated within one
 * call goes to ExceptionCheck.Argument as a failed condition, and EnumCompare supplies ID equality
 * and hashing to the base class.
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
 public class DataTableHelpBarDefaultKeyType : Rensaren.Tool.DataTable.BaseClass<DataTableHelpBarDefaultKeyType, global::App.DataTableHelpBarDefaultKeyType.DataPack, global::App.DataTableHelpBarDefaultKeyType.ID, global::App.DataTableHelpBarDefaultKeyType.EnumCompare>
 {
  [Serializable]
  [StructLayout(LayoutKind.Sequential, Pack= 4)]
  public struct DataPack
  {
   /// <summary>
   /// These four fields hold CRC32.ComputeIntWithCheck of columns 1 to 4, in the order DualShock4,
   /// DualSense, XInput, Switch, so swapping two columns in the source table silently swaps the
   /// fields.
   /// </summary>
   public int keySpriteTypeDualShock4;
   public int keySpriteTypeDualSense;
   public int keySpriteTypeXInput;
   public int keySpriteTypeSwitch;
   /// <summary>
   /// Parsed from column 5 by Convert.ToBoolean, which accepts True or False in any letter case and
   /// gives false for a null cell. Text such as 1 or yes throws FormatException.
   /// </summary>
   public bool isGamepadReassignSafe;
   /// <summary>
   /// Column 6 is stored as-is, as text.
   /// </summary>
   public System.String inputSystemPath;
   
   public DataPack(int _keySpriteTypeDualShock4, int _keySpriteTypeDualSense, int _keySpriteTypeXInput, int _keySpriteTypeSwitch, bool _isGamepadReassignSafe, System.String _inputSystemPath)
   {
    keySpriteTypeDualShock4 = _keySpriteTypeDualShock4;
    keySpriteTypeDualSense = _keySpriteTypeDualSense;
    keySpriteTypeXInput = _keySpriteTypeXInput;
    keySpriteTypeSwitch = _keySpriteTypeSwitch;
    isGamepadReassignSafe = _isGamepadReassignSafe;
    inputSystemPath = _inputSystemPath;
   }
  }
  /// <summary>
  /// Exists only in builds that define UNITY_EDITOR, because the compiler drops calls to it
  /// elsewhere. Each row needs cells 0 to 6.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  public void SetDataFromTableDataPack(List<List<System.String>> rows)
  {
   HashSet<uint> validator = new HashSet<uint>();
   // Each call discards the previous arrays, and the row count fixes both lengths.
   m_keys = new App.DataTableHelpBarDefaultKeyType.ID[rows.Count];
   m_datas = new DataPack[rows.Count];
   int index = 0;
   uint buf = global::Rensaren.Core.CRC32.ComputeWithCheck("NONE");
   try
   {
    foreach(List<System.String> row in rows)
    {
     System.String keyString = row[0];
     uint key = global::Rensaren.Core.CRC32.ComputeWithCheck(keyString);
     // The cast does no range check, so a hash matching no named member is still stored. Hashes of
     // 2^31 or more become negative values.
     m_keys[index] = (global::App.DataTableHelpBarDefaultKeyType.ID)key;
     // Compares hashes, not strings, so two different key texts with equal hashes would also be
     // reported here.
     Rensaren.Core.ExceptionCheck.Argument(validator.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
     DataPack pack = new DataPack
     (
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[1]), // keySpriteTypeDualShock4
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[2]), // keySpriteTypeDualSense
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[3]), // keySpriteTypeXInput
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[4]), // keySpriteTypeSwitch
      Convert.ToBoolean(row[5]), // isGamepadReassignSafe
      row[6] // inputSystemPath
     );
     // Both arrays were allocated before the loop. If a row throws, the slots after it keep
     // default values: ID 0 and an all-default DataPack.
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
  /// Member values are neither contiguous nor sorted, so an ID cannot serve as an array index. A
  /// row's key matches a member only when its hash equals that member's value.
  /// </summary>
  public enum ID
  {
   NONE = 1225125243,
   PadMultidirectional = -607687741,
   PadHorizontal = -1429152826,
   PadVertical = 414259853,
   ButtonCross = 1869008043,
   ButtonCircle = -896605495,
   ButtonSquare = -740626663,
   ButtonTriangle = 1217317765,
   ButtonL1 = 3534305,
   ButtonR1 = -730541506,
   ButtonL2 = -1724072869,
   ButtonR2 = 1300071300,
   LeftAnalog = 1857628131,
   RightAnalog = 1416521916,
   PadUp = -1514400927,
   PadDown = -1943348318,
   PadLeft = -357389071,
   PadRight = 1032424383,
   ButtonOption = 1153402624,
   Touchpad = -795359315,
   ButtonL3 = -298087219,
   ButtonR3 = 981119762,
   LeftAnalogUp = 105492783,
   LeftAnalogDown = -636954600,
   LeftAnalogLeft = -1131368629,
   LeftAnalogRight = 376173358,
   RightAnalogUp = -586574238,
   RightAnalogDown = 987072379,
   RightAnalogLeft = 1548611624,
   RightAnalogRight = -1037033837,
   SteamDummyKeyA = -989444323
  }
  
  public class EnumCompare : IEqualityComparer<global::App.DataTableHelpBarDefaultKeyType.ID>
  {
   
   public bool Equals(global::App.DataTableHelpBarDefaultKeyType.ID x, global::App.DataTableHelpBarDefaultKeyType.ID y)
   {
    return x == y;
   }
   
   public int GetHashCode(global::App.DataTableHelpBarDefaultKeyType.ID obj)
   {
    // Uses the underlying int as the hash, so it stays consistent with the == test in Equals.
    return (int)obj;
   }
  }
 }
}
