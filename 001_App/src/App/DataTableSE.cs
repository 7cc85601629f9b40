/*
 * Builds the sound effect table from sheet rows. Column 0 becomes the row's hashed ID, and columns
 * 1 to 5 are parsed into a DataPack stored at the same index, so m_keys[i] and m_datas[i] describe
 * one row. Keys are checked for repeats as they are added. Any parse or check failure is logged
 * and ends the loop, leaving the remaining rows at default values. The ID enum lists the hashed
 * keys, and EnumCompare compares and hashes them by their int value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace App
{
    /// <summary>
    /// Sound effect table. Each row gives the cue sheet, the cue, a loop flag, a fixed volume and
    /// whether the cue plays positioned in 3D.
    /// </summary>
    public class DataTableSE : Rensaren.Tool.DataTable.BaseClass<
            DataTableSE,
            DataTableSE.DataPack,
            DataTableSE.ID,
            DataTableSE.EnumCompare>
    {
        /// <summary>
        /// Calls to this method are compiled away unless UNITY_EDITOR is defined at the call site,
        /// so the table is filled here only in editor builds.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(
            List<List<string>> rows)
        {
            var uniqueKeyCheck = new System.Collections.Generic.HashSet<uint>();

            m_keys            = new DataTableSE.ID[rows.Count];
            m_datas            = new DataTableSE.DataPack[rows.Count];

            var i = 0;

            try
            {
                // Each row needs at least six cells; a shorter row throws when it is indexed and
                // stops the fill at that row.
                foreach (List<string> row in rows)
                {
                    // ID
                    var rowKey    = row[0];
                    var crcValue  = Rensaren.Core.CRC32.ComputeWithCheck(rowKey);
                    m_keys[i] = (DataTableSE.ID) crcValue;
                    Rensaren.Core.ExceptionCheck.Argument(uniqueKeyCheck.Add(crcValue), "重複したIDが使用されています[{0}][{1}]", crcValue, rowKey);

                    // データ部分
                    var dataPack = new DataTableSE.DataPack(
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 1]),
                                Convert.ToInt32(row[ 2]),
                                Convert.ToBoolean(row[ 3]),
                                Convert.ToSingle(row[ 4]),
                                Convert.ToBoolean(row[ 5])
                            );
                    // Convert.ToBoolean accepts only True or False text, in any letter case.
                    // Convert.ToInt32 and Convert.ToSingle parse with the current culture, so a
                    // value like 0.5 can fail or parse differently where the decimal separator is
                    // a comma. Any such failure skips this store.
                    m_datas[i] = dataPack;
                    i++;
                }
            }
            catch (Exception e)
            {
                // 消してはいけないcatch節
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// Sequential layout with 4-byte packing. Field order follows the column order: 1 sheetID
        /// (hashed), 2 cueId, 3 loop, 4 staticVolume, 5 is3D.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            /// <summary>
            /// Holds column 1 hashed by CRC32.ComputeIntWithCheck rather than the text itself.
            /// </summary>
            public Int32 sheetID; // sheetのcrc
            public Int32 cueId; // キュー番号
            public Boolean loop; // ループするかどうか
            public Single staticVolume; // ボリュームによって調整
            public Boolean is3D; // 3D再生するかどうか

            public DataPack(
                Int32 _sheetID,
                Int32 _cueId,
                Boolean _loop,
                Single _staticVolume,
                Boolean _is3D)
            {
                sheetID = _sheetID;
                cueId = _cueId;
                loop = _loop;
                staticVolume = _staticVolume;
                is3D = _is3D;
            }
        }

        public enum ID
        {
            NONE = 1225125243,
            /// <summary>
            /// Members with negative values come from hashes of 2^31 or more, kept bit for bit by
            /// the cast into ID.
            /// </summary>
            SE_BUDDYATTACKSTART = -1241060568,
            SE_CUTIN_ROYALATTACK_START = 2040664251,
            SE_HIT_SMALL = -489032166,
            SE_RECOVERY = 267491430,
            SE_RESULT_CAMERA_SHUTTER = -812069160,
            SE_RESULT_DEARNESSGAUGE_UP = 1103437119,
            SE_RESULT_DEARNESS_UP = -391091256,
            SE_RESULT_GET_WEAPON = -1522088162,
            SE_RESULT_SHOW_PARAMETER = 707220375,
            SE_RESULT_SHOW_RANKBADGE = -1513756034,
            SE_RESULT_SHOW_RESULT = -1149121686,
            SE_RESULT_SHOW_TOTALRANK = 1817015189,
            SE_RESULT_VALUE_COUNTUP = 2087523423,
            SE_RESULT_ZOOM_TOTALRANK = -214886718,
            SE_SWORD_FOLEY = 2000766531,
            SE_UI_BUDDYGAUGE = 1509589470,
            SE_UI_CANCEL = 328646925,
            SE_UI_CHANGEVALUE = 1275782061,
            SE_UI_CURSOR = -2130743567,
            SE_UI_GETITEM = 1121469328,
            SE_UI_MISSIONSTART = -1894076711,
            SE_UI_OK = -1300218141,
            SE_UI_POWERUP = 1627719140,
            SE_UI_SHOWTUTORIAL = -1317727179,
            SE_VCE_DMAGE_EYE_NOBUNAGADEMON = 1647835205,
            SE_VCE_PARTICIPATIONREQUEST = 958590604,
        }

        public class EnumCompare : IEqualityComparer<DataTableSE.ID>
        {
            public bool Equals(DataTableSE.ID x, DataTableSE.ID y) => x == y;
            /// <summary>
            /// Uses the underlying int as the hash, which is the same value the key was stored
            /// under.
            /// </summary>
            public int GetHashCode(DataTableSE.ID obj) => (int) obj;
        }
    }
}
