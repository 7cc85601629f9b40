/*
 * Loads the key sprite type table from editor text rows. SetDataFromTableDataPack hashes each
 * row's first cell into an ID key and builds a DataPack by parsing one decimal column, hashing one
 * column, keeping one path string and parsing one boolean. It then stores key and record at the
 * same index of the inherited m_keys and m_datas. Key hashes already seen earlier in the same call
 * are passed to ExceptionCheck.Argument as a failed condition, and EnumCompare supplies equality
 * and hashing for ID.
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
 public class DataTableKeySpriteType : Rensaren.Tool.DataTable.BaseClass<DataTableKeySpriteType, global::App.DataTableKeySpriteType.DataPack, global::App.DataTableKeySpriteType.ID, global::App.DataTableKeySpriteType.EnumCompare>
 {
  [Serializable]
  [StructLayout(LayoutKind.Sequential, Pack= 4)]
  public struct DataPack
  {
   /// <summary>
   /// Parsed from column 1 as decimal text, so "12" gives 12. Text such as "12a" or "1.5" throws
   /// FormatException, and a null cell gives 0.
   /// </summary>
   public int characterTableIndex;
   /// <summary>
   /// The only hashed data cell: column 2 passed through CRC32.ComputeIntWithCheck, so it holds a
   /// hash, not a count.
   /// </summary>
   public int inputDeviceType;
   /// <summary>
   /// Column 3 is copied unchanged.
   /// </summary>
   public System.String inputSystemPath;
   /// <summary>
   /// Read from column 4 through Convert.ToBoolean. "true" and "FALSE" both parse, a null cell
   /// gives false, and "0" throws FormatException.
   /// </summary>
   public bool disallowAsRebindTarget;
   
   /// <summary>
   /// Parameters follow column order 1 to 4, so reordering columns in the source table requires
   /// reordering the arguments in SetDataFromTableDataPack.
   /// </summary>
   public DataPack(int _characterTableIndex, int _inputDeviceType, System.String _inputSystemPath, bool _disallowAsRebindTarget)
   {
    characterTableIndex = _characterTableIndex;
    inputDeviceType = _inputDeviceType;
    inputSystemPath = _inputSystemPath;
    disallowAsRebindTarget = _disallowAsRebindTarget;
   }
  }
  /// <summary>
  /// Calls disappear from builds that do not define UNITY_EDITOR. Rows must supply columns 0 to 4.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  public void SetDataFromTableDataPack(List<List<System.String>> rows)
  {
   // Tracks key hashes for the current call only. A key repeated across separate calls is not
   // reported.
   HashSet<uint> validator = new HashSet<uint>();
   // rows.Count fixes both lengths. Zero rows give empty arrays, and a null list throws
   // NullReferenceException before any array is replaced.
   m_keys = new App.DataTableKeySpriteType.ID[rows.Count];
   m_datas = new DataPack[rows.Count];
   int index = 0;
   uint buf = global::Rensaren.Core.CRC32.ComputeWithCheck("NONE");
   try
   {
    foreach(List<System.String> row in rows)
    {
     System.String keyString = row[0];
     // The hash of the key text, not the text itself, identifies the row from here on.
     uint key = global::Rensaren.Core.CRC32.ComputeWithCheck(keyString);
     // The cast performs no membership check. A hash at or above 2^31 is stored as a negative ID,
     // and the key is recorded before the duplicate check runs.
     m_keys[index] = (global::App.DataTableKeySpriteType.ID)key;
     // Add returns false when this hash already appeared in an earlier row of the same call. The
     // key and its text are passed along for the message.
     Rensaren.Core.ExceptionCheck.Argument(validator.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
     // Cells are converted left to right. If any conversion throws, m_datas keeps its default at
     // this slot while m_keys already holds the key.
     DataPack pack = new DataPack
     (
      Convert.ToInt32(row[1]), // characterTableIndex
      Rensaren.Core.CRC32.ComputeIntWithCheck(row[2]), // inputDeviceType
      row[3], // inputSystemPath
      Convert.ToBoolean(row[4]) // disallowAsRebindTarget
     );
     // Shares its index with the key stored above, so m_keys[i] and m_datas[i] always describe the
     // same row.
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
  /// A row maps to a named member only if its key hash equals that member's value. Otherwise it is
  /// kept as an unnamed ID.
  /// </summary>
  public enum ID
  {
   /// <summary>
   /// Same value as NONE in the other table enums in this namespace.
   /// </summary>
   NONE = 1225125243,
   SwitchA = 258463242,
   SwitchB = -1771141200,
   SwitchX = 1795981002,
   SwitchY = 470503004,
   SwitchZL = -461068444,
   SwitchZR = 512465415,
   SwitchL = 1909893815,
   SwitchR = -1948674092,
   SwitchPlus = -1001495262,
   SwitchMinus = 657295516,
   SwitchLPush = 1528968444,
   SwitchRPush = -2064507617,
   SwitchDPadUp = 1996406108,
   SwitchDPadDown = -676540751,
   SwitchDPadLeft = -1321944606,
   SwitchDPadRight = -1184084876,
   SwitchDPadNeutral = -1629746183,
   SwitchDPadXAxis = 106927019,
   SwitchDPadYAxis = 994032155,
   SwitchLeftAnalogStickNeutral = 588360701,
   SwitchRightAnalogStickNeutral = 330795935,
   SwitchLeftAnalogStickUp = -1202442437,
   SwitchLeftAnalogStickDown = -485421293,
   SwitchLeftAnalogStickLeft = -2054588352,
   SwitchLeftAnalogStickRight = -2122304655,
   SwitchRightAnalogStickUp = -1851867433,
   SwitchRightAnalogStickDown = -1764607509,
   SwitchRightAnalogStickLeft = -263565640,
   SwitchRightAnalogStickRight = 848530025,
   PlayStationCircle = 533233639,
   PlayStationCross = 1236928137,
   PlayStationTriangle = -851970026,
   PlayStationSquare = 110916151,
   PlayStationL2 = 1327634501,
   PlayStationR2 = -1688000614,
   PlayStationL1 = -701806081,
   PlayStationR1 = 40531488,
   PlayStation4Options = 228026700,
   PlayStation4TouchPad = 499604144,
   PlayStationL3 = 941959379,
   PlayStationR3 = -328984820,
   PlayStationDPadUp = -1975119347,
   PlayStationDPadDown = 845537381,
   PlayStationDPadLeft = 1425905462,
   PlayStationDPadRight = 943166359,
   PlayStationDPadNeutral = -35396152,
   PlayStationDPadXAxis = -2029761464,
   PlayStationDPadYAxis = -1167825416,
   PlayStationLeftAnalogStickNeutral = 1278388920,
   PlayStationRightAnalogStickNeutral = 359538049,
   PlayStationLeftAnalogStickUp = 38739715,
   PlayStationLeftAnalogStickDown = -766035617,
   PlayStationLeftAnalogStickLeft = -1261482484,
   PlayStationLeftAnalogStickRight = -19171076,
   PlayStationRightAnalogStickUp = -1188684423,
   PlayStationRightAnalogStickDown = -376868250,
   PlayStationRightAnalogStickLeft = -1894709963,
   PlayStationRightAnalogStickRight = -1578815809,
   PlayStation5Options = -1052939822,
   PlayStation5TouchPad = 180113139,
   XInputA = -259117579,
   XInputB = 1770486863,
   XInputX = -1796897483,
   XInputY = -471681629,
   XInputLT = -963801965,
   XInputRT = 315405132,
   XInputLB = 844708290,
   XInputRB = -434633187,
   XInputMenu = -1178605064,
   XInputChangeView = -1970399963,
   XInputLPush = -1643640556,
   XInputRPush = 1104683255,
   XInputDPadUp = -655688405,
   XInputDPadDown = -1055994364,
   XInputDPadLeft = -1483294377,
   XInputDPadRight = 41003383,
   XInputDPadNeutral = 1704064464,
   XInputDPadXAxis = -1119717720,
   XInputDPadYAxis = -2145231080,
   XInputLeftAnalogStickNeutral = 1570327241,
   XInputRightAnalogStickNeutral = 847116235,
   XInputLeftAnalogStickUp = -1088648920,
   XInputLeftAnalogStickDown = -1119138028,
   XInputLeftAnalogStickLeft = -606914489,
   XInputLeftAnalogStickRight = 532348050,
   XInputRightAnalogStickUp = 354924463,
   XInputRightAnalogStickDown = 149485064,
   XInputRightAnalogStickLeft = 1852866907,
   XInputRightAnalogStickRight = 185467748,
   /// <summary>
   /// Member values follow no numeric order. F1 is -1239090618 and F12 is -2049147310, with F2
   /// positive, so range checks with &lt; or &gt; on IDs do not select a group of keys; match exact
   /// members instead.
   /// </summary>
   F1 = -1239090618,
   F2 = 791522300,
   F3 = 1479187306,
   F4 = -967962935,
   F5 = -1320599969,
   F6 = 675311589,
   F7 = 1598513011,
   F8 = -805813534,
   F9 = -1191218572,
   F10 = 1808932734,
   F11 = 483733480,
   F12 = -2049147310,
   Home = -773544978,
   End = 951154001,
   PageUp = 1715137013,
   PageDown = -999338952,
   Alpha1 = 700941054,
   Alpha2 = -1328622780,
   Alpha3 = -943070254,
   Alpha4 = 1504540273,
   Alpha5 = 782911207,
   Alpha6 = -1214048419,
   Alpha7 = -1062983733,
   Alpha8 = 1343961690,
   Alpha9 = 656149196,
   Alpha0 = 1589686888,
   Underscore = 392748745,
   Caret = 1115476763,
   VerticalBar = -837653414,
   Delete = 1035893169,
   Backspace = 1024524492,
   InsertKey = -30148837,
   Q_Key = 497236681,
   W_Key = -1830563991,
   E_Key = -2000483445,
   R_Key = 1510162457,
   T_Key = -716982855,
   Y_Key = 768831752,
   U_Key = -400319479,
   I_Key = 1295246986,
   O_Key = -1032645846,
   P_Key = 549655417,
   AtSign = 1738334137,
   LeftBracket = -1800973768,
   PrintScreen = -1524527738,
   Pause = 375111145,
   ScrollLock = 1656880380,
   A_Key = 2101587275,
   S_Key = 1734568361,
   D_Key = -1247600069,
   F_Key = -815566501,
   G_Key = -234661653,
   H_Key = 1884540730,
   J_Key = 177445978,
   K_Key = 938718698,
   L_Key = -2049742342,
   Semicolon = 1144149966,
   Colon = -1281999966,
   RightBracket = 1867106578,
   Z_Key = 1785924568,
   X_Key = 280189112,
   C_Key = 126090795,
   V_Key = -1350310183,
   B_Key = 988010395,
   N_Key = -15517030,
   M_Key = -1196212150,
   Comma = 282930822,
   AlphaPeriod = 438310636,
   AlphaForwardSlash = 1763930617,
   Backslash = 330139143,
   NumPad1 = 1631780600,
   NumPad2 = -129257662,
   NumPad3 = -1890803756,
   NumPad4 = 287836791,
   NumPad5 = 1714371297,
   NumPad6 = -14259365,
   NumPad7 = -2011079731,
   NumPad8 = 413025884,
   NumPad9 = 1872328394,
   NumPad0 = 373673582,
   NumPadPeriod = 1809309710,
   NumPadPlus = 258480259,
   NumPadMinus = -2043200097,
   NumPadAsterisk = -1405112713,
   NumPadForwardSlash = -1151778060,
   NumEnter = -308480823,
   Esc = 1505332462,
   LeftTab = 4077378,
   CapsLock = 1549279684,
   LeftShift = -1667653834,
   LeftCtrl = -1825193831,
   LeftAlt = 1537842629,
   RightShift = -24703401,
   RightCtrl = 1354333893,
   RightAlt = -610705352,
   Space = -390861250,
   Enter = 2024927082,
   UpArrow = 947331720,
   LeftArrow = -509261235,
   DownArrow = -1470545382,
   RightArrow = -2084840660,
   MouseLeftButton = -27598391,
   MouseRightButton = -1504096418,
   MouseCenterButton = -364980217,
   MouseButton4 = -1371161861,
   MouseButton5 = -649950611,
   MouseButton6 = 1078713303,
   MouseButton7 = 927787841,
   MouseButton8 = -1477183792
  }
  
  /// <summary>
  /// Supplies the ID equality used by the base class through its fourth type argument.
  /// </summary>
  public class EnumCompare : IEqualityComparer<global::App.DataTableKeySpriteType.ID>
  {
   
   public bool Equals(global::App.DataTableKeySpriteType.ID x, global::App.DataTableKeySpriteType.ID y)
   {
    // Compares the underlying values directly, so two IDs are equal exactly when their hashes are.
    return x == y;
   }
   
   public int GetHashCode(global::App.DataTableKeySpriteType.ID obj)
   {
    // Returns the ID's underlying int unchanged, consistent with Equals.
    return (int)obj;
   }
  }
 }
}
