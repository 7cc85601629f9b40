/*
 * Holds the weapon-level table: an ID enum with one literal constant per level row, a DataPack,
 * and EnumCompare as the base class's key comparer. The DataPack holds a level number, a
 * next-level link, a price, seven float values, two actor references and four skill references.
 * SetDataFromTableDataPack converts string rows into the parallel arrays m_keys and m_datas, where
 * slot i of each comes from row i. Column 0 is hashed into the key and reference columns are
 * hashed with ComputeIntWithCheck. Numeric columns are parsed with System.Convert. Rows can point
 * at one another through nextLevelID, and DataTableWeapon.weaponLevelStartID names one of these
 * rows.
 */
namespace App
{
    /// <summary>
    /// <see/>武器レベル<br/>
    /// ※コード修正によりComputeIDが変更されるかも
    /// </summary>
    public class DataTableWeaponLevel : Rensaren.Tool.DataTable.BaseClass<DataTableWeaponLevel, DataTableWeaponLevel.DataPack, DataTableWeaponLevel.ID, DataTableWeaponLevel.EnumCompare>
    {
        /// <summary>
        /// ID for <see cref="DataTableWeaponLevel"/>
        /// </summary>
        #region
        public enum ID
        {
            /// <summary>
            /// Uses the same literal as NONE in the other data tables here. The loader does not
            /// insert it, so it reaches m_keys only through a row whose column 0 hashes to this
            /// value.
            /// </summary>
            NONE = 1225125243,
            /// <summary>
            /// Denkotaimato has this single level member. The six sword-like groups that follow
            /// have thirty members each, and the nine groups ending in Kunai, Tekkou, Raikou or
            /// Tuti have ten each.
            /// </summary>
            Denkotaimato_Level01 = 50629830,
            /// <summary>
            /// HamanoKen_Level01 to HamanoKen_Level30 form one unbroken group; the two-digit suffix
            /// keeps names of one group the same length.
            /// </summary>
            HamanoKen_Level01 = 1343014418,
            /// <summary>
            /// Above int.MaxValue, so it is stored as 3372586920 − 4294967296 = −922380376.
            /// </summary>
            HamanoKen_Level02 = unchecked((int)3372586920),
            HamanoKen_Level03 = unchecked((int)3187844926),
            HamanoKen_Level04 = 543568541,
            HamanoKen_Level05 = 1465975307,
            HamanoKen_Level06 = unchecked((int)3462943665),
            HamanoKen_Level07 = unchecked((int)3111084839),
            HamanoKen_Level08 = 701529782,
            HamanoKen_Level09 = 1591168544,
            /// <summary>
            /// Values inside a group follow no numeric order. Level09 is 1591168544 and Level10 is
            /// 1041287109, so level order comes from the names and from nextLevelID, not from the
            /// enum values.
            /// </summary>
            HamanoKen_Level10 = 1041287109,
            HamanoKen_Level11 = 1226307411,
            HamanoKen_Level12 = unchecked((int)3491669737),
            HamanoKen_Level13 = unchecked((int)2803471999),
            HamanoKen_Level14 = 964494300,
            HamanoKen_Level15 = 1316631370,
            HamanoKen_Level16 = unchecked((int)3614663408),
            HamanoKen_Level17 = unchecked((int)2691977830),
            HamanoKen_Level18 = 818630647,
            HamanoKen_Level19 = 1204584289,
            HamanoKen_Level20 = 356357126,
            HamanoKen_Level21 = 1648010384,
            /// <summary>
            /// 4214486314 wraps to 4214486314 − 4294967296 = −80480982.
            /// </summary>
            HamanoKen_Level22 = unchecked((int)4214486314),
            HamanoKen_Level23 = unchecked((int)2352268732),
            HamanoKen_Level24 = 307253279,
            HamanoKen_Level25 = 1700225161,
            HamanoKen_Level26 = unchecked((int)4234031411),
            HamanoKen_Level27 = unchecked((int)2337866149),
            HamanoKen_Level28 = 468065332,
            HamanoKen_Level29 = 1826696354,
            HamanoKen_Level30 = 203859271,
            /// <summary>
            /// The MetumanoKen group runs Level01 to Level30 with no gaps.
            /// </summary>
            MetumanoKen_Level01 = unchecked((int)2751830703),
            MetumanoKen_Level02 = 1024248597,
            MetumanoKen_Level03 = 1242299267,
            MetumanoKen_Level04 = unchecked((int)3564072480),
            MetumanoKen_Level05 = unchecked((int)2741526198),
            MetumanoKen_Level06 = 979439372,
            MetumanoKen_Level07 = 1298546586,
            MetumanoKen_Level08 = unchecked((int)3721994763),
            MetumanoKen_Level09 = unchecked((int)2866680477),
            MetumanoKen_Level10 = unchecked((int)3390675832),
            MetumanoKen_Level11 = unchecked((int)3172903918),
            MetumanoKen_Level12 = 605551188,
            MetumanoKen_Level13 = 1393609410,
            MetumanoKen_Level14 = unchecked((int)3446955873),
            MetumanoKen_Level15 = unchecked((int)3128127479),
            MetumanoKen_Level16 = 595213901,
            MetumanoKen_Level17 = 1417481947,
            MetumanoKen_Level18 = unchecked((int)3301053258),
            MetumanoKen_Level19 = unchecked((int)3016041436),
            MetumanoKen_Level20 = unchecked((int)3778332859),
            MetumanoKen_Level21 = unchecked((int)2519988269),
            MetumanoKen_Level22 = 255502743,
            MetumanoKen_Level23 = 2017302785,
            MetumanoKen_Level24 = unchecked((int)3864595618),
            MetumanoKen_Level25 = unchecked((int)2438872116),
            MetumanoKen_Level26 = 139947406,
            MetumanoKen_Level27 = 2135973144,
            MetumanoKen_Level28 = unchecked((int)4025434249),
            MetumanoKen_Level29 = unchecked((int)2565369887),
            MetumanoKen_Level30 = unchecked((int)4163893754),
            /// <summary>
            /// The KaimanoKen group runs Level01 to Level30 with no gaps.
            /// </summary>
            KaimanoKen_Level01 = unchecked((int)2242171524),
            KaimanoKen_Level02 = 481133374,
            KaimanoKen_Level03 = 1806349224,
            KaimanoKen_Level04 = unchecked((int)4123928075),
            KaimanoKen_Level05 = unchecked((int)2194216605),
            KaimanoKen_Level06 = 465585959,
            KaimanoKen_Level07 = 1825011633,
            KaimanoKen_Level08 = unchecked((int)4235749920),
            KaimanoKen_Level09 = unchecked((int)2340379318),
            KaimanoKen_Level10 = unchecked((int)3954758483),
            KaimanoKen_Level11 = unchecked((int)2629821381),
            KaimanoKen_Level12 = 95859327,
            KaimanoKen_Level13 = 1924236009,
            KaimanoKen_Level14 = unchecked((int)3973388106),
            KaimanoKen_Level15 = unchecked((int)2614241244),
            KaimanoKen_Level16 = 47937126,
            KaimanoKen_Level17 = 1977370352,
            KaimanoKen_Level18 = unchecked((int)3848493921),
            KaimanoKen_Level19 = unchecked((int)2456054775),
            KaimanoKen_Level20 = unchecked((int)3231023248),
            KaimanoKen_Level21 = unchecked((int)3079843846),
            KaimanoKen_Level22 = 781967804,
            KaimanoKen_Level23 = 1503449386,
            KaimanoKen_Level24 = unchecked((int)3354936457),
            KaimanoKen_Level25 = unchecked((int)2969531423),
            KaimanoKen_Level26 = 703997349,
            KaimanoKen_Level27 = 1592857907,
            KaimanoKen_Level28 = unchecked((int)3461220514),
            KaimanoKen_Level29 = unchecked((int)3108583476),
            KaimanoKen_Level30 = unchecked((int)3650007505),
            /// <summary>
            /// The HamanoJyuKen group runs Level01 to Level30 with no gaps.
            /// </summary>
            HamanoJyuKen_Level01 = 1382367743,
            HamanoJyuKen_Level02 = unchecked((int)3412856901),
            HamanoJyuKen_Level03 = unchecked((int)3161137363),
            HamanoJyuKen_Level04 = 571454832,
            HamanoJyuKen_Level05 = 1426621926,
            HamanoJyuKen_Level06 = unchecked((int)3422671964),
            HamanoJyuKen_Level07 = unchecked((int)3137791178),
            HamanoJyuKen_Level08 = 733608283,
            HamanoJyuKen_Level09 = 1556007373,
            HamanoJyuKen_Level10 = 1014579240,
            HamanoJyuKen_Level11 = 1266577598,
            HamanoJyuKen_Level12 = unchecked((int)3531022596),
            HamanoJyuKen_Level13 = unchecked((int)2775585170),
            HamanoJyuKen_Level14 = 991200305,
            HamanoJyuKen_Level15 = 1276359847,
            HamanoJyuKen_Level16 = unchecked((int)3575309597),
            HamanoJyuKen_Level17 = unchecked((int)2719864203),
            HamanoJyuKen_Level18 = 849528858,
            HamanoJyuKen_Level19 = 1168504972,
            HamanoJyuKen_Level20 = 391386091,
            HamanoJyuKen_Level21 = 1616061309,
            HamanoJyuKen_Level22 = unchecked((int)4183454407),
            HamanoJyuKen_Level23 = unchecked((int)2388476497),
            HamanoJyuKen_Level24 = 272226290,
            HamanoJyuKen_Level25 = 1732175716,
            HamanoJyuKen_Level26 = unchecked((int)4265064158),
            HamanoJyuKen_Level27 = unchecked((int)2301658696),
            HamanoJyuKen_Level28 = 428841945,
            HamanoJyuKen_Level29 = 1854450511,
            HamanoJyuKen_Level30 = 240067242,
            /// <summary>
            /// 4029777588 wraps to 4029777588 − 4294967296 = −265189708.
            /// </summary>
            MetumanoJyuKen_Level01 = unchecked((int)4029777588),
            MetumanoJyuKen_Level02 = 1765332750,
            MetumanoJyuKen_Level03 = 507504536,
            MetumanoJyuKen_Level04 = unchecked((int)2153476667),
            MetumanoJyuKen_Level05 = unchecked((int)4150018733),
            MetumanoJyuKen_Level06 = 1851069207,
            MetumanoJyuKen_Level07 = 424813441,
            MetumanoJyuKen_Level08 = unchecked((int)2314026512),
            MetumanoJyuKen_Level09 = unchecked((int)4276752006),
            MetumanoJyuKen_Level10 = unchecked((int)2653783907),
            MetumanoJyuKen_Level11 = unchecked((int)3911890933),
            MetumanoJyuKen_Level12 = 1881400911,
            MetumanoJyuKen_Level13 = 119854809,
            MetumanoJyuKen_Level14 = unchecked((int)2571125626),
            MetumanoJyuKen_Level15 = unchecked((int)3997660140),
            MetumanoJyuKen_Level16 = 2001609302,
            /// <summary>
            /// Small positive literals such as 4788928 sit beside wrapped negatives; any 32-bit
            /// value is possible, so no sign or range separates groups.
            /// </summary>
            MetumanoJyuKen_Level17 = 4788928,
            MetumanoJyuKen_Level18 = unchecked((int)2432044881),
            MetumanoJyuKen_Level19 = unchecked((int)3891347399),
            MetumanoJyuKen_Level20 = unchecked((int)3036730528),
            MetumanoJyuKen_Level21 = unchecked((int)3255297078),
            MetumanoJyuKen_Level22 = 1527690636,
            MetumanoJyuKen_Level23 = 738821402,
            MetumanoJyuKen_Level24 = unchecked((int)2993492153),
            MetumanoJyuKen_Level25 = unchecked((int)3312066607),
            MetumanoJyuKen_Level26 = 1550021013,
            MetumanoJyuKen_Level27 = 727990531,
            MetumanoJyuKen_Level28 = unchecked((int)3151715474),
            MetumanoJyuKen_Level29 = unchecked((int)3436997636),
            MetumanoJyuKen_Level30 = unchecked((int)2887509473),
            /// <summary>
            /// KaimanoJyuKen is the last thirty-level group.
            /// </summary>
            KaimanoJyuKen_Level01 = 1566079463,
            KaimanoJyuKen_Level02 = unchecked((int)3293653085),
            KaimanoJyuKen_Level03 = unchecked((int)3008764107),
            KaimanoJyuKen_Level04 = 758287720,
            KaimanoJyuKen_Level05 = 1513471486,
            KaimanoJyuKen_Level06 = unchecked((int)3275549764),
            KaimanoJyuKen_Level07 = unchecked((int)3023822034),
            KaimanoJyuKen_Level08 = 612680003,
            KaimanoJyuKen_Level09 = 1401156053,
            KaimanoJyuKen_Level10 = 860125232,
            KaimanoJyuKen_Level11 = 1145260198,
            KaimanoJyuKen_Level12 = unchecked((int)3712620828),
            KaimanoJyuKen_Level13 = unchecked((int)2857183626),
            KaimanoJyuKen_Level14 = 875150377,
            KaimanoJyuKen_Level15 = 1127124159,
            KaimanoJyuKen_Level16 = unchecked((int)3660045573),
            KaimanoJyuKen_Level17 = unchecked((int)2904616339),
            KaimanoJyuKen_Level18 = 1033891842,
            KaimanoJyuKen_Level19 = 1251524756,
            KaimanoJyuKen_Level20 = 409545715,
            KaimanoJyuKen_Level21 = 1869486949,
            KaimanoJyuKen_Level22 = unchecked((int)4133964511),
            KaimanoJyuKen_Level23 = unchecked((int)2170583625),
            KaimanoJyuKen_Level24 = 520417258,
            KaimanoJyuKen_Level25 = 1745084284,
            KaimanoJyuKen_Level26 = unchecked((int)4044000966),
            KaimanoJyuKen_Level27 = unchecked((int)2249047632),
            KaimanoJyuKen_Level28 = 380806081,
            KaimanoJyuKen_Level29 = 1639289687,
            KaimanoJyuKen_Level30 = 24255154,
            /// <summary>
            /// From here, member names drop the _Level separator, as in KasenKunai01, and each
            /// group runs 01 to 10.
            /// </summary>
            KasenKunai01 = 342947405,
            KasenKunai02 = unchecked((int)2373560311),
            KasenKunai03 = unchecked((int)4202600289),
            KasenKunai04 = 1679426242,
            KasenKunai05 = 320680532,
            KasenKunai06 = unchecked((int)2316592110),
            KasenKunai07 = unchecked((int)4245902200),
            KasenKunai08 = 1840008937,
            KasenKunai09 = 447446655,
            KasenKunai10 = 2053961626,
            /// <summary>
            /// The RekkaKunai group runs 01 to 10.
            /// </summary>
            RekkaKunai01 = 277043840,
            RekkaKunai02 = unchecked((int)2307525434),
            RekkaKunai03 = unchecked((int)4270668716),
            RekkaKunai04 = 1625927183,
            RekkaKunai05 = 401514137,
            RekkaKunai06 = unchecked((int)2397556515),
            RekkaKunai07 = unchecked((int)4192272309),
            RekkaKunai08 = 1767891492,
            RekkaKunai09 = 509137586,
            RekkaKunai10 = 2124372823,
            /// <summary>
            /// The GurenKunai group runs 01 to 10.
            /// </summary>
            GurenKunai01 = unchecked((int)3768018875),
            GurenKunai02 = 2040411649,
            GurenKunai03 = 244909719,
            GurenKunai04 = unchecked((int)2432537396),
            GurenKunai05 = unchecked((int)3891962786),
            GurenKunai06 = 2129916440,
            GurenKunai07 = 167035534,
            GurenKunai08 = unchecked((int)2571886367),
            GurenKunai09 = unchecked((int)3998019465),
            /// <summary>
            /// 2391500396 wraps to 2391500396 − 4294967296 = −1903466900.
            /// </summary>
            GurenKunai10 = unchecked((int)2391500396),
            /// <summary>
            /// The DenkaTekkou group runs 01 to 10.
            /// </summary>
            DenkaTekkou01 = unchecked((int)2581081445),
            DenkaTekkou02 = 13728991,
            DenkaTekkou03 = 2010532937,
            DenkaTekkou04 = unchecked((int)3920812522),
            DenkaTekkou05 = unchecked((int)2662721916),
            DenkaTekkou06 = 129808582,
            DenkaTekkou07 = 1891338320,
            DenkaTekkou08 = unchecked((int)3758396865),
            DenkaTekkou09 = unchecked((int)2533598551),
            DenkaTekkou10 = unchecked((int)4156828850),
            /// <summary>
            /// The JinraiTekkou group runs 01 to 10.
            /// </summary>
            JinraiTekkou01 = 1498403858,
            JinraiTekkou02 = unchecked((int)3225847208),
            JinraiTekkou03 = unchecked((int)3074536766),
            JinraiTekkou04 = 690299037,
            JinraiTekkou05 = 1579290635,
            JinraiTekkou06 = unchecked((int)3341500849),
            JinraiTekkou07 = unchecked((int)2955702567),
            JinraiTekkou08 = 546532534,
            JinraiTekkou09 = 1469340704,
            JinraiTekkou10 = 928241093,
            /// <summary>
            /// The SidenRaikou group runs 01 to 10.
            /// </summary>
            SidenRaikou01 = 160557855,
            SidenRaikou02 = unchecked((int)2425928357),
            SidenRaikou03 = unchecked((int)3885992499),
            SidenRaikou04 = 2046500752,
            SidenRaikou05 = 251408134,
            SidenRaikou06 = unchecked((int)2549448380),
            SidenRaikou07 = unchecked((int)3773976106),
            SidenRaikou08 = 1884115899,
            SidenRaikou09 = 122315565,
            SidenRaikou10 = 1737353928,
            /// <summary>
            /// The SekkaTuti group runs 01 to 10.
            /// </summary>
            SekkaTuti01 = 1217263051,
            SekkaTuti02 = unchecked((int)3515130993),
            SekkaTuti03 = unchecked((int)2793641191),
            SekkaTuti04 = 954663236,
            SekkaTuti05 = 1340092882,
            SekkaTuti06 = unchecked((int)3605618792),
            SekkaTuti07 = unchecked((int)2716750078),
            SekkaTuti08 = 827411823,
            SekkaTuti09 = 1180073465,
            SekkaTuti10 = 647099420,
            /// <summary>
            /// The BouhyouTuti group runs 01 to 10.
            /// </summary>
            BouhyouTuti01 = unchecked((int)2773731272),
            BouhyouTuti02 = 1012569714,
            BouhyouTuti03 = 1264428772,
            BouhyouTuti04 = unchecked((int)3577295687),
            BouhyouTuti05 = unchecked((int)2721973201),
            BouhyouTuti06 = 993481323,
            BouhyouTuti07 = 1278239485,
            BouhyouTuti08 = unchecked((int)3700391788),
            BouhyouTuti09 = unchecked((int)2877837306),
            /// <summary>
            /// 3411002911 wraps to 3411002911 − 4294967296 = −883964385.
            /// </summary>
            BouhyouTuti10 = unchecked((int)3411002911),
            HyouteiTuti01 = 584151744,
            HyouteiTuti02 = unchecked((int)3151504250),
            HyouteiTuti03 = unchecked((int)3437171692),
            HyouteiTuti04 = 1388021327,
            HyouteiTuti05 = 633124569,
            HyouteiTuti06 = unchecked((int)3166037859),
            HyouteiTuti07 = unchecked((int)3417495541),
            HyouteiTuti08 = 1527630436,
            HyouteiTuti09 = 738917106,
            /// <summary>
            /// Last member. The enum holds 272 members: NONE, one Denkotaimato level, six groups of
            /// thirty and nine groups of ten.
            /// </summary>
            HyouteiTuti10 = 1288532759,
        }
        #endregion // end of ID

        /// <summary>
        /// 参照するデータ構造 for <see cref="DataTableWeaponLevel"/>
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        #region
        public struct DataPack
        {
            /// <summary>
            /// 1始まりのレベル
            /// </summary>
            public int intLevel;
            /// <summary>
            /// 次のレベル<br/>
            /// / <see cref="App.DataTableWeaponLevel"/>
            /// / foreign key(<see cref="App.DataTableWeaponLevel"/>, <see cref="App.DataTableWeaponLevel"/>.ID)
            /// </summary>
            public int nextLevelID;
            /// <summary>
            /// レベルアップするのに必要な金額<br/>
            /// </summary>
            public int levelUpMoney;
            /// <summary>
            /// 通常攻撃の攻撃力
            /// </summary>
            public float attackPoint;
            /// <summary>
            /// 通常攻撃の物理力
            /// </summary>
            public float attackPhysicsPoint;
            /// <summary>
            /// 通常攻撃のスタン蓄積値
            /// </summary>
            public float attackStunPoint;
            /// <summary>
            /// 通常攻撃の火属性蓄積値
            /// </summary>
            public float attackFirePoint;
            /// <summary>
            /// 通常攻撃の氷属性蓄積値
            /// </summary>
            public float attackIcePoint;
            /// <summary>
            /// 通常攻撃の雷属性蓄積値
            /// </summary>
            public float attackElectricPoint;
            /// <summary>
            /// メインキャラクの武器が敵に当たった時のヒットストップの大きさ
            /// </summary>
            public float hitPoint;
            /// <summary>
            /// <see cref="DataTableActors"/>
            /// / Foreign key
            /// </summary>
            public int actorID;
            /// <summary>
            /// <see cref="DataTableActors"/>
            /// / Foreign key
            /// </summary>
            public int actorID2;
            /// <summary>
            /// <see cref="DataTableWeaponSkills"/>
            /// / 武器スキルA / Foreign key
            /// </summary>
            public int skillAID;
            /// <summary>
            /// <see cref="DataTableWeaponSkills"/>
            /// / 武器スキルB / Foreign key
            /// </summary>
            public int skillBID;
            /// <summary>
            /// <see cref="DataTableWeaponSkills"/>
            /// / 武器スキルC / Foreign key
            /// </summary>
            public int skillCID;
            /// <summary>
            /// <see cref="DataTableWeaponSkills"/>
            /// / 武器スキルD / Foreign key
            /// </summary>
            public int skillDID;


            /// <summary>
            /// Takes sixteen values in declaration order. Every field is a 4-byte int or float, so
            /// with sequential layout and Pack = 4 the unmanaged offsets run 0, 4, …, 60 with no
            /// padding, for a size of 64 bytes.
            /// </summary>
            public DataPack(int _intLevel, int _nextLevelID, int _levelUpMoney, float _attackPoint, float _attackPhysicsPoint, float _attackStunPoint, float _attackFirePoint, float _attackIcePoint, float _attackElectricPoint, float _hitPoint, int _actorID, int _actorID2, int _skillAID, int _skillBID, int _skillCID, int _skillDID)
            {
                // The loader passes column k+1 to parameter k, so intLevel comes from column 1 and
                // skillDID from column 16.
                intLevel = _intLevel;
                // Holds the ComputeIntWithCheck hash of column 2, not an array position or a level
                // number.
                nextLevelID = _nextLevelID;
                // Parsed with Convert.ToInt32, so a price past 2147483647 throws OverflowException
                // in the loader.
                levelUpMoney = _levelUpMoney;
                // The seven float fields starting here come from columns 4 to 10 through
                // Convert.ToSingle.
                attackPoint = _attackPoint;
                attackPhysicsPoint = _attackPhysicsPoint;
                attackStunPoint = _attackStunPoint;
                attackFirePoint = _attackFirePoint;
                attackIcePoint = _attackIcePoint;
                attackElectricPoint = _attackElectricPoint;
                // hitPoint is the last of the seven floats and comes from column 10.
                hitPoint = _hitPoint;
                // actorID and actorID2 are the hashes of columns 11 and 12.
                actorID = _actorID;
                actorID2 = _actorID2;
                // skillAID to skillDID are the hashes of columns 13 to 16, in that order.
                skillAID = _skillAID;
                skillBID = _skillBID;
                skillCID = _skillCID;
                skillDID = _skillDID;
            }
        };
        #endregion // end of DataPack

        #region
        /// <summary>
        /// Compares IDs by value and is passed to the base class as its comparer type argument.
        /// </summary>
        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            /// <summary>
            /// The hash is the member's int value, so HamanoKen_Level02 hashes to −922380376.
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
            // Records each key hash of this call, so a second row with the same column 0 text is
            // reported.
            System.Collections.Generic.HashSet<uint> temporaryHash = new System.Collections.Generic.HashSet<uint>();
            {
                // Both arrays are replaced before the loop. An empty list leaves them empty, a
                // null list throws on rows.Count, and a failing row leaves later slots at their
                // defaults.
                this.m_keys = new ID[rows.Count];
                this.m_datas = new DataPack[rows.Count];
                // Shared position into m_keys and m_datas, advanced once per row.
                int index = 0;
                //--------------------------------
                uint noneComputeCache = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
                {
                    try
                    {
                        foreach (System.Collections.Generic.List<string> row in rows)
                        {
                            // Column 0 is both the source of the key and the text shown in the
                            // duplicate message.
                            string localizeName = row[0];
                            uint computedID = Rensaren.Core.CRC32.ComputeWithCheck(localizeName);
                            // The cast keeps all 32 bits and accepts values outside ID, so a level
                            // name not listed above still gets a key.
                            this.m_keys[index] = (ID)computedID;
                            //--------------------------------
                            Rensaren.Core.ExceptionCheck.Argument(temporaryHash.Add(computedID), "重複したIDが使用されています[{0}][{1}]", computedID, localizeName);
                            //--------------------------------
                            DataPack pack = new DataPack(
                                System.Convert.ToInt32(row[1])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[2])
                                , System.Convert.ToInt32(row[3])
                                , System.Convert.ToSingle(row[4])
                                , System.Convert.ToSingle(row[5])
                                , System.Convert.ToSingle(row[6])
                                , System.Convert.ToSingle(row[7])
                                , System.Convert.ToSingle(row[8])
                                , System.Convert.ToSingle(row[9])
                                , System.Convert.ToSingle(row[10])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[11])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[12])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[13])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[14])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[15])
                                , Rensaren.Core.CRC32.ComputeIntWithCheck(row[16])
                                );
                            // Column 1 is parsed into intLevel, column 2 hashed into nextLevelID
                            // and column 3 parsed into levelUpMoney. Columns 4 to 10 go through
                            // Convert.ToSingle, and columns 11 to 16 are hashed. A row needs at
                            // least 17 entries. Convert.ToSingle reads the current culture's
                            // decimal separator, so "0.5" may fail or give a different number
                            // where the separator is a comma.
                            this.m_datas[index] = pack;
                            // After the loop, index equals rows.Count, so both arrays are fully
                            // written.
                            ++index;
                        }
                    }
                    catch (System.Exception)
                    {
                        // Rethrows the original exception with its stack trace. This covers
                        // FormatException from a non-numeric cell, OverflowException, and
                        // ArgumentOutOfRangeException from a short row.
                        throw;
                    }
                }
            }
        }
    }
}
