/*
 * Stores enemy AI level entries keyed by an ID enum, each made of sixteen integer arrays filled
 * from consecutive groups of columns in a text row. SetDataFromTableDataPack hashes column 0 of
 * each row into the key. It then hashes every cell from column 1 to 81 into an int and splits
 * those values into Attack01 through Attack16. Key and data go to the same index in the inherited
 * m_keys and m_datas arrays. The row struct, ID enum and EnumCompare comparer are the type
 * arguments given to BaseClass.
 */
namespace App
{
    /// <summary>
    /// Passes itself as the first type argument, so BaseClass is specialised on this concrete table
    /// type together with its row struct, key enum and key comparer.
    /// </summary>
    public class DataTableEnemyAILevelAction : Rensaren.Tool.DataTable.BaseClass<DataTableEnemyAILevelAction, DataTableEnemyAILevelAction.DataPack, DataTableEnemyAILevelAction.ID, DataTableEnemyAILevelAction.EnumCompare>
    {
        /// <summary>
        /// Row payload of sixteen int arrays. The loader gives Attack05 six entries and every other
        /// field five, so a fixed length of five holds for all fields except Attack05.
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            /// <summary>
            /// Columns 1 to 5 in order, so Attack01[0] is column 1 and Attack01[4] is column 5;
            /// each element is a hash of the cell text, not a parsed number.
            /// </summary>
            public int[] Attack01;
            public int[] Attack02;
            public int[] Attack03;
            public int[] Attack04;
            /// <summary>
            /// Columns 21 to 26, the only six-entry group; each group after it starts one column
            /// later than a plain stride of five would put it.
            /// </summary>
            public int[] Attack05;
            /// <summary>
            /// Starts at column 27: five groups of five from column 1 reach column 26, and
            /// Attack05's extra entry pushes the start one further.
            /// </summary>
            public int[] Attack06;
            public int[] Attack07;
            public int[] Attack08;
            public int[] Attack09;
            public int[] Attack10;
            public int[] Attack11;
            public int[] Attack12;
            public int[] Attack13;
            public int[] Attack14;
            public int[] Attack15;
            /// <summary>
            /// Columns 77 to 81, the last cells the loader reads, so every row needs at least 82
            /// cells.
            /// </summary>
            public int[] Attack16;

            /// <summary>
            /// Stores each array reference as given, without copying, so the struct and the caller
            /// share all sixteen arrays and a later write through either side is seen by the other.
            /// </summary>
            public DataPack
            (
                int[] _Attack01,
                int[] _Attack02,
                int[] _Attack03,
                int[] _Attack04,
                int[] _Attack05,
                int[] _Attack06,
                int[] _Attack07,
                int[] _Attack08,
                int[] _Attack09,
                int[] _Attack10,
                int[] _Attack11,
                int[] _Attack12,
                int[] _Attack13,
                int[] _Attack14,
                int[] _Attack15,
                int[] _Attack16
            )
            {
                Attack01 = _Attack01;
                Attack02 = _Attack02;
                Attack03 = _Attack03;
                Attack04 = _Attack04;
                Attack05 = _Attack05;
                Attack06 = _Attack06;
                Attack07 = _Attack07;
                Attack08 = _Attack08;
                Attack09 = _Attack09;
                Attack10 = _Attack10;
                Attack11 = _Attack11;
                Attack12 = _Attack12;
                Attack13 = _Attack13;
                Attack14 = _Attack14;
                Attack15 = _Attack15;
                Attack16 = _Attack16;
            }
        }


        /// <summary>
        /// Compares ID keys by value and hashes them by their underlying int, so equal IDs always
        /// share a hash code and distinct values never produce the same one.
        /// </summary>
        public class EnumCompare : System.Collections.Generic.IEqualityComparer<DataTableEnemyAILevelAction.ID>
        {
            public bool Equals(DataTableEnemyAILevelAction.ID x, DataTableEnemyAILevelAction.ID y)
            {
                return (x == y);
            }

            public int GetHashCode(DataTableEnemyAILevelAction.ID obj)
            {
                // The underlying int is the hash itself: HARD, holding -142544282, hashes to
                // -142544282.
                return (int)obj;
            }
        }


        /// <summary>
        /// Row keys with fixed int values. The loader casts a computed hash to this type, so a row
        /// matches one of these four members only when its hash equals that member's value; any
        /// other hash still becomes a legal but unnamed ID value.
        /// </summary>
        public enum ID
        {
            NONE = 1225125243,
            EASY = 2146924323,
            NORMAL = -780292254,
            HARD = -142544282,
        }


        /// <summary>
        /// Calls to this method are compiled out unless the calling code defines UNITY_EDITOR, so
        /// without that symbol the inherited arrays are not filled here; the attribute is only
        /// allowed because the method returns void.
        /// </summary>
        [System.Diagnostics.ConditionalAttribute("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
        {
            // Holds hashes rather than names, so two different names that hash to the same value
            // are also caught as duplicates.
            System.Collections.Generic.HashSet<uint> idDuplicateCheck = new System.Collections.Generic.HashSet<uint>();

            // Both arrays match the row count and are written at the same index, so m_keys[i] is
            // always the key of m_datas[i]; an empty list yields two zero-length arrays.
            m_keys = new ID[rows.Count];
            m_datas = new DataPack[rows.Count];
            // Shared index into both arrays, advanced only once a row's key and data are both
            // stored.
            int count = 0;
            uint noneNameCrc = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
            try
            {
            

                foreach (var row in rows)
                {
                    // Column 0 is the row's name; a row with no cells throws from the list indexer
                    // here.
                    string rowId = row[0];

                    uint id = Rensaren.Core.CRC32.ComputeWithCheck(rowId);

                    // In the default unchecked context the uint hash is reinterpreted as the
                    // enum's int, so a hash above int.MaxValue turns negative: 3000000000 becomes
                    // -1294967296.
                    m_keys[count] = (ID)id;

                    // The key is already stored above; HashSet.Add returns false for a repeated
                    // hash, and that result goes to ExceptionCheck.Argument with a duplicate-ID
                    // message and the hash and row name as format arguments.
                    Rensaren.Core.ExceptionCheck.Argument(idDuplicateCheck.Add(id), "重複したIDが使用されています[{0}][{1}]", new object[] { id, rowId });

                    // Splits columns 1 to 81 into sixteen groups in order. The first four groups
                    // take five cells each, covering columns 1 to 20. The fifth takes six, columns
                    // 21 to 26. The remaining eleven take five each, ending at column 81. A row
                    // shorter than 82 cells throws from the list indexer partway through.
                    DataPack dataPack = new DataPack(
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[1]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[2]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[3]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[4]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[5]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[6]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[7]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[8]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[9]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[10]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[11]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[12]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[13]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[14]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[15]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[16]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[17]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[18]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[19]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[20]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[21]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[22]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[23]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[24]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[25]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[26]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[27]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[28]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[29]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[30]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[31]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[32]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[33]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[34]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[35]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[36]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[37]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[38]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[39]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[40]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[41]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[42]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[43]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[44]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[45]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[46]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[47]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[48]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[49]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[50]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[51]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[52]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[53]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[54]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[55]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[56]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[57]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[58]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[59]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[60]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[61]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[62]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[63]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[64]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[65]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[66]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[67]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[68]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[69]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[70]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[71]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[72]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[73]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[74]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[75]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[76]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[77]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[78]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[79]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[80]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[81]),
                        }
                        );

                    // Written at the same index as the key stored above, keeping the two arrays
                    // aligned row by row.
                    m_datas[count] = dataPack;

                    // A row that throws leaves the loop before this increment, so every later slot
                    // in both arrays keeps its default value.
                    ++count;
                }
            }
            catch(System.Exception)
            {
                throw;
            }
        }
    }
}
