using System;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Cysharp.Text;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTablePerPlatformAsset : BaseClass<DataTablePerPlatformAsset, DataTablePerPlatformAsset.DataPack, DataTablePerPlatformAsset.ID, DataTablePerPlatformAsset.EnumCompare>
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
                        _assetAddressPS4: data[1],
                        _assetAddressPS5: data[2],
                        _assetAddressSteam: data[3],
                        _assetAddressSwitch: data[4]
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
            Options_GamePadImage = -2131902255,
        }

        /// <summary>
        /// ・1行分のデータ構造体
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = sizeof(uint))]
        public struct DataPack
        {
            /// アセットアドレスPS4
            public string assetAddressPS4;
            /// アセットアドレスPS5
            public string assetAddressPS5;
            /// アセットアドレスSteam
            public string assetAddressSteam;
            /// アセットアドレスSwitch
            public string assetAddressSwitch;

            public DataPack(
                string _assetAddressPS4,
                string _assetAddressPS5,
                string _assetAddressSteam,
                string _assetAddressSwitch)
            {
                this.assetAddressPS4 = _assetAddressPS4;
                this.assetAddressPS5 = _assetAddressPS5;
                this.assetAddressSteam = _assetAddressSteam;
                this.assetAddressSwitch = _assetAddressSwitch;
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
