/*
 * Holds the controller-function table: an ID enum of literal int constants, a DataPack carrying
 * one text reference per row, and EnumCompare, which the base class receives as its key comparer.
 * SetDataFromTableDataPack turns a list of string rows into the parallel arrays m_keys and
 * m_datas, so slot i of both describes row i. Column 0 becomes the key through
 * CRC32.ComputeWithCheck, and column 1 becomes textID through CRC32.ComputeIntWithCheck.
 */
namespace App
{
    /// <summary>
    /// <see/>コントローラの機能<br/>
    /// ※コード修正によりComputeIDが変更されるかも
    /// </summary>
    public class DataTableGamePadFunction : Rensaren.Tool.DataTable.BaseClass<DataTableGamePadFunction, DataTableGamePadFunction.DataPack, DataTableGamePadFunction.ID, DataTableGamePadFunction.EnumCompare>
    {
        /// <summary>
        /// ID for <see cref="DataTableGamePadFunction"/>
        /// </summary>
        #region
        public enum ID
        {
            NONE = 1225125243,
            BuddyChangeRegress = unchecked((int)2086806923),
            BuddyChangeAdvance = 1281851103,
            /// <summary>
            /// Constants above int.MaxValue are written as unchecked((int)value), which keeps the
            /// 32 bits and wraps the sign: 3790050639 − 4294967296 gives the stored value
            /// −504916657.
            /// </summary>
            ItemChangeRegress = unchecked((int)3790050639),
            ItemChangeAdvance = unchecked((int)3521302043),
            Jump = 125937960,
            ShinobiAttack = unchecked((int)2403988126),
            LightAttack = 1218592651,
            HeavyAttack = unchecked((int)2579208148),
            Movement = 229373857,
            CameraLockOn = unchecked((int)2401843506),
            ShinobiAttackShift = unchecked((int)3854787031),
            BuddyChangeShift = 625337518,
            ParryRoll = unchecked((int)3993393255),
            Ninjutsu = unchecked((int)2365798626),
        }
        #endregion // end of ID

        /// <summary>
        /// 参照するデータ構造 for <see cref="DataTableGamePadFunction"/>
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        #region
        public struct DataPack
        {
            /// <summary>
            /// ボタン説明の内容
            /// </summary>
            public int textID;


            public DataPack(int _textID)
            {
                textID = _textID;
            }
        };
        #endregion // end of DataPack

        #region
        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            /// <summary>
            /// Returns the underlying int unchanged, so ItemChangeRegress hashes to −504916657 and
            /// equal IDs always share a hash.
            /// </summary>
            public int GetHashCode(ID obj) { return (int)obj; }
        }
        #endregion // end of EnumCompare

        /// <summary>
        /// Calls to this method are dropped unless UNITY_EDITOR is defined where the call is
        /// written, so builds without that symbol never rebuild the arrays.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>/*row!column!item*/> rows)
        {
            System.Collections.Generic.HashSet<uint> temporaryHash = new System.Collections.Generic.HashSet<uint>();
            {
                // Both arrays are replaced before any row is read. An empty list leaves them at
                // length 0, a null list throws on rows.Count, and a row that fails leaves them
                // filled only up to that row.
                this.m_keys = new ID[rows.Count];
                this.m_datas = new DataPack[rows.Count];
                int index = 0;
                //--------------------------------
                uint noneComputeCache = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
                {
                    try
                    {
                        foreach (System.Collections.Generic.List<string> row in rows)
                        {
                            string localizeName = row[0];
                            uint computedID = Rensaren.Core.CRC32.ComputeWithCheck(localizeName);
                            // The uint-to-ID cast keeps the bits and does not test for a declared
                            // member, so an unlisted name still yields a key. The duplicate test
                            // runs after this slot is written.
                            this.m_keys[index] = (ID)computedID;
                            //--------------------------------
                            Rensaren.Core.ExceptionCheck.Argument(temporaryHash.Add(computedID), "重複したIDが使用されています[{0}][{1}]", computedID, localizeName);
                            //--------------------------------
                            DataPack pack = new DataPack(
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[1])
                                );
                            // textID is the ComputeIntWithCheck hash of column 1, not a number
                            // parsed from it.
                            this.m_datas[index] = pack;
                            ++index;
                        }
                    }
                    catch (System.Exception)
                    {
                        // throw; rethrows the original exception with its stack trace, so a
                        // missing column or any other failure in the loop reaches the caller.
                        throw;
                    }
                }
            }
        }
    }
}
