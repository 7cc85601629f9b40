using System;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Cysharp.Text;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTableRank : BaseClass<DataTableRank, DataTableRank.DataPack, DataTableRank.ID, DataTableRank.EnumCompare>
    {
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
#pragma warning disable 219
            var alreadyRegistered = new HashSet<uint>();

            m_keys = new ID[rows.Count];
            m_datas = new DataPack[rows.Count];
            int cnt = 0;
            uint tempCRC;
            tempCRC = CRC32.ComputeWithCheck("NONE");

            try
            {
                foreach(var data in rows)
                {
                    var strCrcKey = data[0];
                    tempCRC = CRC32.ComputeWithCheck(strCrcKey);
                    m_keys[cnt] = (ID)tempCRC;

                    ExceptionCheck.Argument(alreadyRegistered.Add(tempCRC), "重複したIDが使用されています[{0}][{1}]", tempCRC, strCrcKey);
					
                    DataPack pack = new DataPack(
                        _index: System.Convert.ToInt32(data[1]),
                        _standardLocalizedIconID: CRC32.ComputeIntWithCheck(data[2]),
                        _worldMapLocalizedIconID: CRC32.ComputeIntWithCheck(data[3]),
                        _resultVoiceA: CRC32.ComputeIntWithCheck(data[4]),
                        _resultVoiceB: CRC32.ComputeIntWithCheck(data[5]),
                        _resultVoiceC: CRC32.ComputeIntWithCheck(data[6])
                        );
                    m_datas[cnt]  = pack;

                    cnt++;
                }
            }
            catch(Exception ex)
            {
#if UNITY_EDITOR
                Debug.LogWarning(ex.Message);
#endif
            }
        }
        #region IDデータへのアクセッサ

        ///
        /// IDの種類
        ///
        public enum ID
        {
            NONE = 1225125243,
            S_Rank = -2003559641,
            A_Rank = -963987273,
            B_Rank = 1075759641,
            C_Rank = -1958602308,
            D_Rank = -1773721340,
        }

        /// <summary>
        /// ・1行分のデータ構造体
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = sizeof(uint))]
        public struct DataPack
        {
            /// インデックス
            public int index;
            /// スタンダードローカライズアイコンID（ローカライズ）
            public int standardLocalizedIconID;
            /// ワールドローカライズアイコンID（ローカライズ）
            public int worldMapLocalizedIconID;
            /// リザルト音声A
            public int resultVoiceA;
            /// リザルト音声B
            public int resultVoiceB;
            /// リザルト音声C
            public int resultVoiceC;

            public DataPack(
                int _index,
                int _standardLocalizedIconID,
                int _worldMapLocalizedIconID,
                int _resultVoiceA,
                int _resultVoiceB,
                int _resultVoiceC)
            {
                this.index = _index;
                this.standardLocalizedIconID = _standardLocalizedIconID;
                this.worldMapLocalizedIconID = _worldMapLocalizedIconID;
                this.resultVoiceA = _resultVoiceA;
                this.resultVoiceB = _resultVoiceB;
                this.resultVoiceC = _resultVoiceC;
            }

            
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
        #endregion //IDデータへのアクセッサ
    }
}
