/*
 * Holds the weapon table: an ID enum with one literal constant per weapon plus NONE, a DataPack of
 * fourteen fields, and EnumCompare as the base class's key comparer. SetDataFromTableDataPack
 * converts string rows into the parallel arrays m_keys and m_datas, keeping row order. Column 0 is
 * hashed into the key. The other columns are handled in three ways: reference columns are hashed
 * with ComputeIntWithCheck, three numeric columns are parsed with System.Convert.ToInt32, and the
 * name and two image addresses are copied as raw strings. weaponLevelStartID names a row of
 * DataTableWeaponLevel, the table whose level IDs share prefixes with these member names.
 */
namespace App
{
    /// <summary>
    /// <see/>武器<br/>
    /// ※コード修正によりComputeIDが変更されるかも
    /// </summary>
    public class DataTableWeapon : Rensaren.Tool.DataTable.BaseClass<DataTableWeapon, DataTableWeapon.DataPack, DataTableWeapon.ID, DataTableWeapon.EnumCompare>
    {
        /// <summary>
        /// ID for <see cref="DataTableWeapon"/>
        /// </summary>
        #region
        public enum ID
        {
            /// <summary>
            /// NONE carries the same literal as the NONE members of the other data tables here. The
            /// loader adds no NONE row of its own.
            /// </summary>
            NONE = 1225125243,
            HamanoKen = 1036221355,
            /// <summary>
            /// Stored as 2863352098 − 4294967296 = −1431615198, the signed form of the same 32
            /// bits.
            /// </summary>
            MetumanoKen = unchecked((int)2863352098),
            KaimanoKen = unchecked((int)2746078313),
            HamanoJyuKen = unchecked((int)3285291197),
            MetumanoJyuKen = unchecked((int)2200702270),
            KaimanoJyuKen = unchecked((int)3530505844),
            Denkotaimato = 675977790,
            KasenKunai = unchecked((int)2120533531),
            RekkaKunai = unchecked((int)4127514147),
            GurenKunai = 1507734902,
            DenkaTekkou = unchecked((int)2723914235),
            JinraiTekkou = 896422660,
            SidenRaikou = unchecked((int)3231118638),
            SekkaTuti = 325396985,
            BouhyouTuti = unchecked((int)2759680803),
            HyouteiTuti = unchecked((int)3614318136),
        }
        #endregion // end of ID

        /// <summary>
        /// 参照するデータ構造 for <see cref="DataTableWeapon"/>
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        #region
        public struct DataPack
        {
            /// <summary>
            /// 武器レベルの最初のレベル<br/>
            /// / <see cref="DataTableWeaponLevel"/>
            /// / foreign key(DataTableWeaponLevel, DataTableWeaponLevel.ID)
            /// </summary>
            public int weaponLevelStartID;
            /// <summary>
            /// 鍵となる名称（日本語）<br/>
            /// </summary>
            public string name;
            /// <summary>
            /// 元々装備している忍<br/>
            /// / <see cref="DataTableShinobis"/>
            /// / foreign key(DataTableShinobis, DataTableShinobis.ID)
            /// </summary>
            public int equipCharacter;
            /// <summary>
            /// ソフト的なレベルの上限<br/>
            /// ハードレベルの上限はなく心杭使用で無限レベルアップ可<br/>
            /// </summary>
            public int softLevelCap;
            /// <summary>
            /// 武器種<br/>
            /// / <see cref="DataTableWeaponTypes"/>
            /// / foreign key(DataTableWeaponTypes, DataTableWeaponTypes.ID)
            /// </summary>
            public int weaponType;
            /// <summary>
            /// 通し番号<br/>
            /// </summary>
            public int index;
            /// <summary>
            /// 通常攻撃の敵スタン蓄積値がスタン状態の敵に当たった時の追加で出す演出の、武器レベルからみた表示段<br/>
            /// 旧：武器レベル表示段
            /// ex) レベル90の時のみ表示する設定は、90（キザミレベルではなくin-game表記のレベル）
            /// </summary>
            public int stunAddedEffectDisplayLevelID;
            /// <summary>
            /// 通常攻撃の属性蓄積値が溜まった時の追加で出す演出の、武器レベルからみた表示段<br/>
            /// 旧：武器レベル表示段<br/>
            /// ex) レベル90の時のみ表示する設定は、90（キザミレベルではなくin-game表記のレベル）
            /// </summary>
            public int elementalAddedEffectDisplayLevelID;
            /// <summary>
            /// ギミックアクター<br/>
            /// / <see cref="DataTableGimmickActors"/>
            /// / foreign key(DataTableGimmickActors, DataTableGimmickActors.ID)
            /// </summary>
            public int gimmickActor;
            /// <summary>
            /// 名称参照を共通データベースから取るための一覧
            /// </summary>
            public int nameTextID;
            /// <summary>
            /// ギミックアクションの装備可能カテゴリID<br/>
            /// / <see cref="DataTableGimmickActionCategory"/>
            /// / foreign key(DataTableGimmickActionCategory, DataTableGimmickActionCategory.ID)
            /// </summary>
            public int equipableItemCategoryID;
            /// <summary>
            /// 武器プレビューアイコンシートの指定(アドレス）を取得する
            /// </summary>
            public string previewImageAddress;
            /// <summary>
            /// 武器プレビュー高解像度画像シートの指定(アドレス）を取得する
            /// </summary>
            public string expansionImageAddress;
            /// <summary>
            /// <see cref="DataTableDLCItem"/>
            /// / <see cref="ShopEntranceType.TakeWeaponType"/>
            /// / foreign key(<see cref="DataTableDLCItem"/>, <see cref="DataTableDLCItem"/>.ID)
            /// </summary>
            public int unlockDLCEntitlementID;


            /// <summary>
            /// Takes fourteen values in declaration order and assigns each to the field of the same
            /// name. The loader feeds column k+1 to parameter k.
            /// </summary>
            public DataPack(int _weaponLevelStartID, string _name, int _equipCharacter, int _softLevelCap, int _weaponType, int _index, int _stunAddedEffectDisplayLevelID, int _elementalAddedEffectDisplayLevelID, int _gimmickActor, int _nameTextID, int _equipableItemCategoryID, string _previewImageAddress, string _expansionImageAddress, int _unlockDLCEntitlementID)
            {
                weaponLevelStartID = _weaponLevelStartID;
                name = _name;
                equipCharacter = _equipCharacter;
                softLevelCap = _softLevelCap;
                weaponType = _weaponType;
                index = _index;
                stunAddedEffectDisplayLevelID = _stunAddedEffectDisplayLevelID;
                elementalAddedEffectDisplayLevelID = _elementalAddedEffectDisplayLevelID;
                gimmickActor = _gimmickActor;
                nameTextID = _nameTextID;
                equipableItemCategoryID = _equipableItemCategoryID;
                previewImageAddress = _previewImageAddress;
                expansionImageAddress = _expansionImageAddress;
                unlockDLCEntitlementID = _unlockDLCEntitlementID;
            }
        };
        #endregion // end of DataPack

        #region
        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            /// <summary>
            /// Uses the enum's int value as its hash, so MetumanoKen hashes to −1431615198.
            /// </summary>
            public int GetHashCode(ID obj) { return (int)obj; }
        }
        #endregion // end of EnumCompare

        /// <summary>
        /// Calls to this method are dropped unless UNITY_EDITOR is defined at the call site, so it
        /// only rebuilds the table in builds that define that symbol.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>/*row!column!item*/> rows)
        {
            // Tracks the key hashes seen in this call only, so duplicates are detected within one
            // rows list.
            System.Collections.Generic.HashSet<uint> temporaryHash = new System.Collections.Generic.HashSet<uint>();
            {
                // Replaces both arrays up front. If a later row throws, the fields keep arrays of
                // full length filled only up to that row.
                this.m_keys = new ID[rows.Count];
                this.m_datas = new DataPack[rows.Count];
                // This loop counter is unrelated to DataPack.index, which is read from column 6 of
                // each row.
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
                            // The cast accepts any 32-bit value, so a weapon name missing from ID
                            // still gets a key. The duplicate check that follows runs after this
                            // slot is written.
                            this.m_keys[index] = (ID)computedID;
                            //--------------------------------
                            Rensaren.Core.ExceptionCheck.Argument(temporaryHash.Add(computedID), "重複したIDが使用されています[{0}][{1}]", computedID, localizeName);
                            //--------------------------------
                            DataPack pack = new DataPack(
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[1])
                                , row[2]//string
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[3])
                                , System.Convert.ToInt32(row[4])
                                , System.Convert.ToInt32(row[5])
                                , System.Convert.ToInt32(row[6])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[7])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[8])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[9])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[10])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[11])
                                , row[12]//string
                                , row[13]//string
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[14])
                                );
                            // Column 1 is hashed into weaponLevelStartID and column 2 is copied as
                            // name. Column 3 is hashed into equipCharacter. Columns 4 to 6 are
                            // parsed as integers into softLevelCap, weaponType and index. Columns
                            // 7 to 11 are hashed into the two display-level fields, gimmickActor,
                            // nameTextID and equipableItemCategoryID. Columns 12 and 13 are copied
                            // as the image addresses, and column 14 is hashed into
                            // unlockDLCEntitlementID. A row therefore needs at least 15 entries.
                            this.m_datas[index] = pack;
                            // After the last row, index equals rows.Count, so every slot of both
                            // arrays has been written.
                            ++index;
                        }
                    }
                    catch (System.Exception)
                    {
                        // Rethrows the original exception. Convert.ToInt32 throws FormatException
                        // on an empty or non-numeric cell and OverflowException beyond the int
                        // range, and returns 0 for a null cell.
                        throw;
                    }
                }
            }
        }
    }
}
