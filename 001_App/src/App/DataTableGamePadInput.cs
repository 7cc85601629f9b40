/*
 * Holds the controller-input table: an ID enum of literal int constants, a DataPack with two
 * references into DataTableContentKeyType, and EnumCompare as the base class's key comparer.
 * SetDataFromTableDataPack reads string rows into the parallel arrays m_keys and m_datas, one slot
 * per row and in row order. Column 0 is hashed into the key, and columns 1 and 2 are hashed into
 * the type A and type B fields. A hash repeated within the same call is handed to
 * ExceptionCheck.Argument as a failed condition, with the hash and the column 0 text in the
 * message.
 */
namespace App
{
    /// <summary>
    /// <see/>コントローラの入力<br/>
    /// ※コード修正によりComputeIDが変更されるかも
    /// </summary>
    public class DataTableGamePadInput : Rensaren.Tool.DataTable.BaseClass<DataTableGamePadInput, DataTableGamePadInput.DataPack, DataTableGamePadInput.ID, DataTableGamePadInput.EnumCompare>
    {
        /// <summary>
        /// ID for <see cref="DataTableGamePadInput"/>
        /// </summary>
        #region
        public enum ID
        {
            NONE = 1225125243,
            /// <summary>
            /// 2780566369 exceeds int.MaxValue, so the unchecked cast stores it as 2780566369 −
            /// 4294967296 = −1514400927.
            /// </summary>
            PadUp = unchecked((int)2780566369),
            PadDown = unchecked((int)2351618978),
            PadLeft = unchecked((int)3937578225),
            PadRight = 1032424383,
            ButtonCross = 1869008043,
            ButtonCircle = unchecked((int)3398361801),
            ButtonSquare = unchecked((int)3554340633),
            ButtonTriangle = 1217317765,
            LeftAnalog = 1857628131,
            RightAnalog = 1416521916,
            ButtonL1 = 3534305,
            ButtonL2 = unchecked((int)2570894427),
            ButtonR1 = unchecked((int)3564425790),
            ButtonR2 = 1300071300,
        }
        #endregion // end of ID

        /// <summary>
        /// 参照するデータ構造 for <see cref="DataTableGamePadInput"/>
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        #region
        public struct DataPack
        {
            /// <summary>
            /// コンテンツのキー割当：タイプA<br/>
            /// / <see cref="DataTableContentKeyType"/>
            /// / foreign key(DataTableContentKeyType, DataTableContentKeyType.ID)
            /// </summary>
            public int contentKeyTypeAID;
            /// <summary>
            /// コンテンツのキー割当：タイプB<br/>
            /// / <see cref="DataTableContentKeyType"/>
            /// / foreign key(DataTableContentKeyType, DataTableContentKeyType.ID)
            /// </summary>
            public int contentKeyTypeBID;


            /// <summary>
            /// Parameter order matches field order. The loader passes column 1 first and column 2
            /// second, so every row needs at least three entries.
            /// </summary>
            public DataPack(int _contentKeyTypeAID, int _contentKeyTypeBID)
            {
                contentKeyTypeAID = _contentKeyTypeAID;
                contentKeyTypeBID = _contentKeyTypeBID;
            }
        };
        #endregion // end of DataPack

        #region
        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            /// <summary>
            /// The hash is the enum's own int value, so PadUp hashes to −1514400927.
            /// </summary>
            public int GetHashCode(ID obj) { return (int)obj; }
        }
        #endregion // end of EnumCompare

        /// <summary>
        /// Calls to this method are dropped unless UNITY_EDITOR is defined at the call site.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>/*row!column!item*/> rows)
        {
            // The set lives only for this call. A name repeated within one rows list is caught,
            // but the set keeps nothing between calls.
            System.Collections.Generic.HashSet<uint> temporaryHash = new System.Collections.Generic.HashSet<uint>();
            {
                this.m_keys = new ID[rows.Count];
                // m_keys and m_datas are both sized to rows.Count here. With an empty list they
                // stay empty, and with a null list rows.Count throws before the loop.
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
                            // Written before the duplicate test, so on a repeated name the slot
                            // already holds the repeated key when ExceptionCheck.Argument is
                            // reached.
                            this.m_keys[index] = (ID)computedID;
                            //--------------------------------
                            Rensaren.Core.ExceptionCheck.Argument(temporaryHash.Add(computedID), "重複したIDが使用されています[{0}][{1}]", computedID, localizeName);
                            //--------------------------------
                            DataPack pack = new DataPack(
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[1])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[2])
                                );
                            // The pack holds the ComputeIntWithCheck hashes of columns 1 and 2. A
                            // row with fewer than three entries throws ArgumentOutOfRangeException
                            // from the List indexer.
                            this.m_datas[index] = pack;
                            ++index;
                        }
                    }
                    catch (System.Exception)
                    {
                        // Rethrows unchanged, so the caller sees the original exception and the
                        // arrays keep whatever rows were stored before it.
                        throw;
                    }
                }
            }
        }
    }
}
