/*
 * Loads help-bar profiles, each a set of twelve cells, from editor text rows.
 * SetDataFromTableDataPack hashes column 0 of each row into an ID key and hashes the next 24 cells
 * into a DataPack. It stores key and record at matching indices of the inherited m_keys and
 * m_datas, in row order. Every data cell is reduced to an int by CRC32.ComputeIntWithCheck; none
 * is parsed as a number or kept as text. EnumCompare gives the base class ID equality and hashing.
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
 public class DataTableHelpBarProfile : Rensaren.Tool.DataTable.BaseClass<DataTableHelpBarProfile, global::App.DataTableHelpBarProfile.DataPack, global::App.DataTableHelpBarProfile.ID, global::App.DataTableHelpBarProfile.EnumCompare>
 {
  /// <summary>
  /// Sequential layout with 4-byte packing holds 24 int fields, giving a 96-byte struct with no
  /// padding.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Sequential, Pack= 4)]
  public struct DataPack
  {
   /// <summary>
   /// Cells come in pairs, key type then label. Cell n reads column 2n-1 for its key type and
   /// column 2n for its label, so cell 5 uses columns 9 and 10.
   /// </summary>
   public int cell1DefaultKeyType;
   public int cell1Label;
   public int cell2DefaultKeyType;
   public int cell2Label;
   public int cell3DefaultKeyType;
   public int cell3Label;
   public int cell4DefaultKeyType;
   public int cell4Label;
   public int cell5DefaultKeyType;
   public int cell5Label;
   public int cell6DefaultKeyType;
   public int cell6Label;
   public int cell7DefaultKeyType;
   public int cell7Label;
   public int cell8DefaultKeyType;
   public int cell8Label;
   public int cell9DefaultKeyType;
   public int cell9Label;
   public int cell10DefaultKeyType;
   public int cell10Label;
   public int cell11DefaultKeyType;
   public int cell11Label;
   public int cell12DefaultKeyType;
   public int cell12Label;
   
   /// <summary>
   /// Parameter order follows field order, which follows column order. Inserting a cell therefore
   /// means shifting every later column index in SetDataFromTableDataPack.
   /// </summary>
   public DataPack(int _cell1DefaultKeyType, int _cell1Label, int _cell2DefaultKeyType, int _cell2Label, int _cell3DefaultKeyType, int _cell3Label, int _cell4DefaultKeyType, int _cell4Label, int _cell5DefaultKeyType, int _cell5Label, int _cell6DefaultKeyType, int _cell6Label, int _cell7DefaultKeyType, int _cell7Label, int _cell8DefaultKeyType, int _cell8Label, int _cell9DefaultKeyType, int _cell9Label, int _cell10DefaultKeyType, int _cell10Label, int _cell11DefaultKeyType, int _cell11Label, int _cell12DefaultKeyType, int _cell12Label)
   {
    cell1DefaultKeyType = _cell1DefaultKeyType;
    cell1Label = _cell1Label;
    cell2DefaultKeyType = _cell2DefaultKeyType;
    cell2Label = _cell2Label;
    cell3DefaultKeyType = _cell3DefaultKeyType;
    cell3Label = _cell3Label;
    cell4DefaultKeyType = _cell4DefaultKeyType;
    cell4Label = _cell4Label;
    cell5DefaultKeyType = _cell5DefaultKeyType;
    cell5Label = _cell5Label;
    cell6DefaultKeyType = _cell6DefaultKeyType;
    cell6Label = _cell6Label;
    cell7DefaultKeyType = _cell7DefaultKeyType;
    cell7Label = _cell7Label;
    cell8DefaultKeyType = _cell8DefaultKeyType;
    cell8Label = _cell8Label;
    cell9DefaultKeyType = _cell9DefaultKeyType;
    cell9Label = _cell9Label;
    cell10DefaultKeyType = _cell10DefaultKeyType;
    cell10Label = _cell10Label;
    cell11DefaultKeyType = _cell11DefaultKeyType;
    cell11Label = _cell11Label;
    cell12DefaultKeyType = _cell12DefaultKeyType;
    cell12Label = _cell12Label;
   }
  }
  /// <summary>
  /// Calls are compiled out unless UNITY_EDITOR is defined. Each row needs 25 cells, columns 0 to
  /// 24; a shorter row throws ArgumentOutOfRangeException and extra cells are ignored.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  public void SetDataFromTableDataPack(List<List<System.String>> rows)
  {
   // Collects key hashes for this call only and starts empty, so keys from a previous call are not
   // counted.
   HashSet<uint> validator = new HashSet<uint>();
   // Arrays are replaced on every call with length rows.Count, so the table holds only the latest
   // rows.
   m_keys = new App.DataTableHelpBarProfile.ID[rows.Count];
   m_datas = new DataPack[rows.Count];
   int index = 0;
   uint buf = global::Rensaren.Core.CRC32.ComputeWithCheck("NONE");
   try
   {
    foreach(List<System.String> row in rows)
    {
     System.String keyString = row[0];
     // The key is the hash of the first cell, not its text. Two different strings with the same
     // hash count as a duplicate below.
     uint key = global::Rensaren.Core.CRC32.ComputeWithCheck(keyString);
     // Stored before the duplicate check. A hash of 2^31 or more becomes a negative ID through
     // this cast in an unchecked context.
     m_keys[index] = (global::App.DataTableHelpBarProfile.ID)key;
     // A false result from Add marks a key hash already used by an earlier row. The message
     // receives both the hash and its text.
     Rensaren.Core.ExceptionCheck.Argument(validator.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
     // Arguments are evaluated left to right, so a bad cell throws before later cells are hashed
     // and before this slot of m_datas is written. m_keys already holds the row's key at that
     // point.
     DataPack pack = new DataPack
     (
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[1]), // cell1DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[2]), // cell1Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[3]), // cell2DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[4]), // cell2Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[5]), // cell3DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[6]), // cell3Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[7]), // cell4DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[8]), // cell4Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[9]), // cell5DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[10]), // cell5Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[11]), // cell6DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[12]), // cell6Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[13]), // cell7DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[14]), // cell7Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[15]), // cell8DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[16]), // cell8Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[17]), // cell9DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[18]), // cell9Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[19]), // cell10DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[20]), // cell10Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[21]), // cell11DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[22]), // cell11Label
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[23]), // cell12DefaultKeyType
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[24]) // cell12Label
     );
     // Written at the same index as the key above, which keeps the two arrays parallel.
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
   /// Uses the same value as NONE in every other table enum in this namespace shown alongside.
   /// </summary>
   NONE = 1225125243,
   /// <summary>
   /// The member values are what rows must hash to. Renaming a member without changing its value
   /// keeps existing rows mapped to it.
   /// </summary>
   UI_General_YesNoDialog = 955531883,
   UI_General_OKDialogue = 1475562710,
   UI_General_VerticalLayoutGroupDialogue = 842996592,
   Title_SaveDataSelect = -637001591,
   Title_SaveDataSelect_PS5 = 527444607,
   Camp_Top = -386777423,
   Camp_MissionSelect = 1851901243,
   Camp_MissionPreview = -1815111797,
   Camp_BuddyItemSelectSelectSlot = 1035526945,
   Camp_BuddyItemSelectSelectItem = -1901205928,
   Equipment_EquipmentTop = 611306304,
   Equipment_EquipWeapon = 1698485578,
   Equipment_EquipClothes = -283814851,
   Equipment_StrengthenWeapon = 1599469395,
   Equipment_StrengthenWeaponDialog = -1443840675,
   Equipment_StrengthenWeaponDialogInternal = 362894300,
   Equipment_CharacterViewer = 1060299293,
   SkillBoard_CanUnlock = 603980816,
   SkillBoard_CannotUnlock = -1536563440,
   SkillBoard_List = -409360117,
   Album_List = -810753354,
   Album_StillViewer = -1636407841,
   Tutorial_List = 675453854,
   Options_Top = 22849505,
   Options_SettingList_Game = 841557654,
   Options_SettingList_ControlsGamePad_Console = -1977950704,
   Options_SettingList_ControlsGamePad_Steam = 1699028557,
   Options_SettingList_ControlsKeyboard = 531313134,
   Options_License = 552211061,
   InGame_PauseMenu = 1758980456,
   InGame_PhotoModePhotography = 1123994695,
   InGame_PhotoModePhotography_NoDirectScreenshot = -615107433,
   InGame_PhotoModePanel = 763283213,
   TalkEvent_EventDisplay = -1858989649,
   TalkEvent_Log = -1002652287,
   TalkEvent_Present = -1465164419
  }
  
  public class EnumCompare : IEqualityComparer<global::App.DataTableHelpBarProfile.ID>
  {
   
   public bool Equals(global::App.DataTableHelpBarProfile.ID x, global::App.DataTableHelpBarProfile.ID y)
   {
    return x == y;
   }
   
   public int GetHashCode(global::App.DataTableHelpBarProfile.ID obj)
   {
    // Equal IDs share an underlying int, so returning that int keeps hashing consistent with
    // Equals.
    return (int)obj;
   }
  }
 }
}
