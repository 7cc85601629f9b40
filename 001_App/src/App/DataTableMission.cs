using System;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Cysharp.Text;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTableMission : BaseClass<DataTableMission, DataTableMission.DataPack, DataTableMission.ID, DataTableMission.EnumCompare>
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
                        _stageSceneID: CRC32.ComputeIntWithCheck(data[1]),
                        _stageSectionSceneID: CRC32.ComputeIntWithCheck(data[2]),
                        _transSceneKey: data[3],
                        _transSceneKeyH: data[4],
                        _transSceneKeyD: data[5],
                        _baseLevelNormal: System.Convert.ToInt32(data[6]),
                        _baseLevelHard: System.Convert.ToInt32(data[7]),
                        _baseLevelVHard: System.Convert.ToInt32(data[8]),
                        _wetState: System.Convert.ToBoolean(data[9]),
                        _enableBuddyA: System.Convert.ToBoolean(data[10]),
                        _enableBuddyB: System.Convert.ToBoolean(data[11]),
                        _enableBuddyC: System.Convert.ToBoolean(data[12]),
                        _startingBuddy: CRC32.ComputeIntWithCheck(data[13]),
                        _rtCutInMissionStart_Buddy: CRC32.ComputeIntWithCheck(data[14]),
                        _rtCutInResult: CRC32.ComputeIntWithCheck(data[15]),
                        _bgmList: new int[] { CRC32.ComputeIntWithCheck(data[16]), CRC32.ComputeIntWithCheck(data[17]), CRC32.ComputeIntWithCheck(data[18]), CRC32.ComputeIntWithCheck(data[19]) },
                        _overrideInitCamDist: System.Convert.ToSingle(data[20]),
                        _tboxMoney: new int[] { System.Convert.ToInt32(data[21]), System.Convert.ToInt32(data[22]), System.Convert.ToInt32(data[23]) },
                        _tboxItemN: new int[] { CRC32.ComputeIntWithCheck(data[24]), CRC32.ComputeIntWithCheck(data[25]), CRC32.ComputeIntWithCheck(data[26]), CRC32.ComputeIntWithCheck(data[27]), CRC32.ComputeIntWithCheck(data[28]), CRC32.ComputeIntWithCheck(data[29]), CRC32.ComputeIntWithCheck(data[30]), CRC32.ComputeIntWithCheck(data[31]), CRC32.ComputeIntWithCheck(data[32]), CRC32.ComputeIntWithCheck(data[33]) },
                        _tboxItemH: new int[] { CRC32.ComputeIntWithCheck(data[34]), CRC32.ComputeIntWithCheck(data[35]), CRC32.ComputeIntWithCheck(data[36]), CRC32.ComputeIntWithCheck(data[37]), CRC32.ComputeIntWithCheck(data[38]), CRC32.ComputeIntWithCheck(data[39]), CRC32.ComputeIntWithCheck(data[40]), CRC32.ComputeIntWithCheck(data[41]), CRC32.ComputeIntWithCheck(data[42]), CRC32.ComputeIntWithCheck(data[43]) },
                        _tboxItemD: new int[] { CRC32.ComputeIntWithCheck(data[44]), CRC32.ComputeIntWithCheck(data[45]), CRC32.ComputeIntWithCheck(data[46]), CRC32.ComputeIntWithCheck(data[47]), CRC32.ComputeIntWithCheck(data[48]), CRC32.ComputeIntWithCheck(data[49]), CRC32.ComputeIntWithCheck(data[50]), CRC32.ComputeIntWithCheck(data[51]), CRC32.ComputeIntWithCheck(data[52]), CRC32.ComputeIntWithCheck(data[53]) },
                        _orderIndex: System.Convert.ToInt32(data[54]),
                        _debugMission: System.Convert.ToBoolean(data[55]),
                        _chapterName: CRC32.ComputeIntWithCheck(data[56]),
                        _missionName: CRC32.ComputeIntWithCheck(data[57]),
                        _locationName: CRC32.ComputeIntWithCheck(data[58]),
                        _flavorText: CRC32.ComputeIntWithCheck(data[59]),
                        _objectiveText: CRC32.ComputeIntWithCheck(data[60]),
                        _previewImageAddress: data[61],
                        _worldMapID: CRC32.ComputeIntWithCheck(data[62]),
                        _focalBuddy: CRC32.ComputeIntWithCheck(data[63]),
                        _campMapID: CRC32.ComputeIntWithCheck(data[64]),
                        _isBuddyAReadyPreMission: System.Convert.ToBoolean(data[65]),
                        _isBuddyBReadyPreMission: System.Convert.ToBoolean(data[66]),
                        _isBuddyCReadyPreMission: System.Convert.ToBoolean(data[67]),
                        _preMissionTalkEventID: CRC32.ComputeIntWithCheck(data[68]),
                        _postMissionTalkEventIDA: CRC32.ComputeIntWithCheck(data[69]),
                        _postMissionTalkEventIDB: CRC32.ComputeIntWithCheck(data[70]),
                        _clearNormalUDSSubTaskID: data[71],
                        _clearHardUDSSubTaskID: data[72],
                        _clearDemonicUDSSubTaskID: data[73],
                        _unlockedBySkillID: CRC32.ComputeIntWithCheck(data[74]),
                        _isPlayGoInitialChunk: System.Convert.ToBoolean(data[75]),
                        _resultBorder: new int[] { System.Convert.ToInt32(data[76]), System.Convert.ToInt32(data[77]), System.Convert.ToInt32(data[78]), System.Convert.ToInt32(data[79]), System.Convert.ToInt32(data[80]), System.Convert.ToInt32(data[81]), System.Convert.ToInt32(data[82]), System.Convert.ToInt32(data[83]), System.Convert.ToInt32(data[84]), System.Convert.ToInt32(data[85]), System.Convert.ToInt32(data[86]), System.Convert.ToInt32(data[87]), System.Convert.ToInt32(data[88]), System.Convert.ToInt32(data[89]), System.Convert.ToInt32(data[90]), System.Convert.ToInt32(data[91]), System.Convert.ToInt32(data[92]), System.Convert.ToInt32(data[93]), System.Convert.ToInt32(data[94]), System.Convert.ToInt32(data[95]), System.Convert.ToInt32(data[96]), System.Convert.ToInt32(data[97]), System.Convert.ToInt32(data[98]), System.Convert.ToInt32(data[99]), System.Convert.ToInt32(data[100]), System.Convert.ToInt32(data[101]), System.Convert.ToInt32(data[102]) },
                        _getWeaponIdN: CRC32.ComputeIntWithCheck(data[103]),
                        _getWeaponIdH: CRC32.ComputeIntWithCheck(data[104]),
                        _getWeaponIdD: CRC32.ComputeIntWithCheck(data[105]),
                        _rtCutInMissionStart_Player: CRC32.ComputeIntWithCheck(data[106])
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
            NONE                            = 1225125243,
            MISSION_0001                    = 817419083,
            MISSION_0002                    = -1447984399,
            MISSION_0003                    = -558452121,
            MISSION_0004                    = 1087514564,
            MISSION_0005                    = 936712018,
            MISSION_0006                    = -1361295640,
            MISSION_0007                    = -639928706,
            MISSION_0008                    = 1231317999,
            MISSION_0009                    = 1046698873,
            MISSION_0010                    = 1587860124,
            MISSION_0011                    = 698606090,
            MISSION_0012                    = -1330990160,
            MISSION_0013                    = -944930010,
            MISSION_0014                    = 1506350725,
            MISSION_0015                    = 785262099,
            MISSION_0016                    = -1211664471,
            MISSION_0017                    = -1061140673,
            MISSION_0018                    = 1350523566,
            MISSION_0019                    = 662202936,
            MISSION_0020                    = 1971945823,
            MISSION_0021                    = 42906057,
            MISSION_0022                    = -1685593997,
            MISSION_0023                    = -327102235,
            MISSION_0024                    = 1927562566,
            MISSION_0025                    = 98792912,
            MISSION_0026                    = -1662376854,
            MISSION_0027                    = -336784132,
            SUBMISSION_A01                  = 165243753,
            SUBMISSION_B01                  = 195024176,
            SUBMISSION_C01                  = 173915911,
            SUBMISSION_A02                  = -1865401645,
            SUBMISSION_B02                  = -1835629430,
            SUBMISSION_C02                  = -1823150403,
            SUBMISSION_A03                  = -405337531,
            SUBMISSION_B03                  = -443436004,
            SUBMISSION_C03                  = -464265685,
            SUBMISSION_A04                  = 2041815014,
            SUBMISSION_B04                  = 2079662527,
            SUBMISSION_C04                  = 2050444168,
            SUBMISSION_A05                  = 246722416,
            SUBMISSION_B05                  = 217190697,
            SUBMISSION_C05                  = 221281054,
            MISSION_ALPHA2                  = -262049963,
            MISSION_10004                   = 921903874,
            MISSION_10006                   = -654491090,
            MISSION_0004_FORSWITCH          = -70348939,
            MISSION_0006_FORSWITCH          = -1549650252,
            MISSION_STAGE_0010              = -475386034,
            MISSION_STAGE_0020              = -930644851,
            MISSION_STAGE_0110              = -496482951,
            MISSION_STAGE_0120              = -918219078,
            MISSION_STAGE_0210              = -533791968,
            MISSION_STAGE_0220              = -888952605,
            MISSION_STAGE_0310              = -504590057,
            MISSION_STAGE_0320              = -893271340,
            MISSION_STAGE_0330              = -740625515,
            MISSION_STAGE_0010_ALL          = -974789665,
            MISSION_STAGE_0020_ALL          = 1131516273,
            MISSION_STAGE_0011_ALL          = -125449617,
            MISSION_STAGE_0021_ALL          = 2115090625,
            MISSION_STAGE_0110_ALL          = 1670572139,
            MISSION_STAGE_0120_ALL          = -452551995,
            MISSION_STAGE_0111_ALL          = 1592967643,
            MISSION_STAGE_0121_ALL          = -664358027,
            MISSION_STAGE_0210_ALL          = 1383789302,
            MISSION_STAGE_0220_ALL          = -722567080,
            MISSION_STAGE_0211_ALL          = 1864031046,
            MISSION_STAGE_0221_ALL          = -376526360,
            MISSION_STAGE_0310_ALL          = -200410814,
            MISSION_STAGE_0320_ALL          = 1922665452,
            MISSION_STAGE_0330_ALL          = -1178249143,
            MISSION_STAGE_1010_ALL          = 156230465,
            MISSION_STAGE_1070_ALL          = -552206244,
            MISSION_STAGE_1080_ALL          = 775991945,
            MISSION_STAGE_1090_ALL          = -451124948,
            MISSION_STAGE_1100_ALL          = 1684290384,
            MISSION_STAGE_1110_ALL          = -1355224843,
            MISSION_STAGE_2010_ALL          = -2017401694,
            MISSION_STAGE_2020_ALL          = 22320652,
            MISSION_STAGE_2030_ALL          = -905427543,
            MISSION_STAGE_2040_ALL          = -686983919,
            MISSION_STAGE_2050_ALL          = 475113140,
            MISSION_STAGE_2060_ALL          = -1698311142,
            MISSION_STAGE_2070_ALL          = 1368983487,
            MISSION_STAGE_2080_ALL          = -1597000342,
            MISSION_STAGE_2090_ALL          = 1804822223,
            MISSION_STAGE_2100_ALL          = -353682253,
            MISSION_STAGE_2110_ALL          = 565702422,
            MISSION_STAGE_2120_ALL          = -1490838088,
            MISSION_STAGE_2130_ALL          = 1820282397,
            MISSION_STAGE_2140_ALL          = 1903853221,
            MISSION_STAGE_2150_ALL          = -1171870464,
            TEST_MISSION_ALLIN              = 937717285,
            TEST_MISSION_ALLIN_NOSPLIT      = 2002141610,
            TEST_MISSION_SIMPLE             = -2147165373,
            TEST_MISSION_SAMPLE             = -1334538110,
            TEST_MISSION_REFMAP             = -1792751517,
            TEST_MISSION_PRGTEST            = -550270982,
            TEST_MISSION_ENEMYTEST          = 2061542239,
            TEST_MISSION_UNITSTEST          = 2146025640,
            TEST_MISSION_SWITCHTEST         = 1921138160,
            TEST_MISSION_NAVMESH            = 151054900,
            TEST_MISSION_SPLIT_SAMPLE       = 1319602012,
            TEST_MISSION_SPLIT_SAMPLE_ENEMY = 1421955581,
            TEST_MISSION_SPLIT_SAMPLE_EVENT = -1796210189,
            TEST_MISSION_SPLIT_SAMPLE_ALL   = -178794229,
        }

        /// <summary>
        /// ・1行分のデータ構造体
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = sizeof(uint))]
        public struct DataPack
        {
            /// ステージシーンID
            public int stageSceneID;
            /// ステージセクションシーンID
            public int stageSectionSceneID;
            /// 次に移動するシーン名
            public string transSceneKey;
            /// 次に移動するシーン名（難易度ハード）
            public string transSceneKeyH;
            /// 次に移動するシーン名（難易度大変）
            public string transSceneKeyD;
            /// 敵統一レベル_ノーマル
            public int baseLevelNormal;
            /// 敵統一レベル_ハード
            public int baseLevelHard;
            /// 敵統一レベル_メチャムズ
            public int baseLevelVHard;
            /// 雨降り状態かどうか
            public bool wetState;
            /// 随伴者A出現可否
            public bool enableBuddyA;
            /// 随伴者B出現可否
            public bool enableBuddyB;
            /// 随伴者C出現可否
            public bool enableBuddyC;
            /// 出撃させるBuddyの初期値
            public int startingBuddy;
            /// ゲーム開始シネマティック_バディ
            public int rtCutInMissionStart_Buddy;
            /// リザルトシネマティック
            public int rtCutInResult;
            /// バトル（Battle）BGM
            public int[] bgmList;
            /// オーバーライド 初期カメラ距離
            public float overrideInitCamDist;
            /// 宝箱配置参照位置01_マニー
            public int[] tboxMoney;
            /// 宝箱配置参照位置01_アイテム_ノーマル
            public int[] tboxItemN;
            /// 宝箱配置参照位置01_アイテム_ハード
            public int[] tboxItemH;
            /// 宝箱配置参照位置01_アイテム_メチャムズ
            public int[] tboxItemD;
            /// ミッション順序
            public int orderIndex;
            /// デバッグ用ミッションか？
            public bool debugMission;
            /// チャプター名（ローカライズ）
            public int chapterName;
            /// ミッション名（ローカライズ）
            public int missionName;
            /// ロケーション名（ローカライズ）
            public int locationName;
            /// フレーバーテキスト（ローカライズ）
            public int flavorText;
            /// ミッション目的（ローカライズ）
            public int objectiveText;
            /// UI用プレビュー画像_mission
            public string previewImageAddress;
            /// ワールドマップID
            public int worldMapID;
            /// 随伴者紹介
            public int focalBuddy;
            /// キャンプマップID
            public int campMapID;
            /// 出撃前に随伴者A準備済みかどうか
            public bool isBuddyAReadyPreMission;
            /// 出撃前に随伴者B準備済みかどうか
            public bool isBuddyBReadyPreMission;
            /// 出撃前に随伴者C準備済みかどうか
            public bool isBuddyCReadyPreMission;
            /// ミッション事前会話イベントID
            public int preMissionTalkEventID;
            /// ミッション事後会話イベントID_随伴者A
            public int postMissionTalkEventIDA;
            /// ミッション事後会話イベントID_随伴者B
            public int postMissionTalkEventIDB;
            /// ミッション完了条件達成でクリアするサブタスク_ノーマル
            public string clearNormalUDSSubTaskID;
            /// ミッション完了条件達成でクリアするサブタスク_ハード
            public string clearHardUDSSubTaskID;
            /// ミッション完了条件達成でクリアするサブタスク_メチャムズ
            public string clearDemonicUDSSubTaskID;
            /// 解放条件のスキルID
            public int unlockedBySkillID;
            /// InitialChunk扱いするかどうか
            public bool isPlayGoInitialChunk;
            /// リザルトボーダー
            public int[] resultBorder;
            /// 武器獲得_ノーマル
            public int getWeaponIdN;
            /// 武器獲得_ハード
            public int getWeaponIdH;
            /// 武器獲得_メチャムズ
            public int getWeaponIdD;
            /// ミッション開始シネマティック_プレイヤー
            public int rtCutInMissionStart_Player;

            public DataPack(
                int _stageSceneID,
                int _stageSectionSceneID,
                string _transSceneKey,
                string _transSceneKeyH,
                string _transSceneKeyD,
                int _baseLevelNormal,
                int _baseLevelHard,
                int _baseLevelVHard,
                bool _wetState,
                bool _enableBuddyA,
                bool _enableBuddyB,
                bool _enableBuddyC,
                int _startingBuddy,
                int _rtCutInMissionStart_Buddy,
                int _rtCutInResult,
                int[] _bgmList,
                float _overrideInitCamDist,
                int[] _tboxMoney,
                int[] _tboxItemN,
                int[] _tboxItemH,
                int[] _tboxItemD,
                int _orderIndex,
                bool _debugMission,
                int _chapterName,
                int _missionName,
                int _locationName,
                int _flavorText,
                int _objectiveText,
                string _previewImageAddress,
                int _worldMapID,
                int _focalBuddy,
                int _campMapID,
                bool _isBuddyAReadyPreMission,
                bool _isBuddyBReadyPreMission,
                bool _isBuddyCReadyPreMission,
                int _preMissionTalkEventID,
                int _postMissionTalkEventIDA,
                int _postMissionTalkEventIDB,
                string _clearNormalUDSSubTaskID,
                string _clearHardUDSSubTaskID,
                string _clearDemonicUDSSubTaskID,
                int _unlockedBySkillID,
                bool _isPlayGoInitialChunk,
                int[] _resultBorder,
                int _getWeaponIdN,
                int _getWeaponIdH,
                int _getWeaponIdD,
                int _rtCutInMissionStart_Player)
            {
                this.stageSceneID = _stageSceneID;
                this.stageSectionSceneID = _stageSectionSceneID;
                this.transSceneKey = _transSceneKey;
                this.transSceneKeyH = _transSceneKeyH;
                this.transSceneKeyD = _transSceneKeyD;
                this.baseLevelNormal = _baseLevelNormal;
                this.baseLevelHard = _baseLevelHard;
                this.baseLevelVHard = _baseLevelVHard;
                this.wetState = _wetState;
                this.enableBuddyA = _enableBuddyA;
                this.enableBuddyB = _enableBuddyB;
                this.enableBuddyC = _enableBuddyC;
                this.startingBuddy = _startingBuddy;
                this.rtCutInMissionStart_Buddy = _rtCutInMissionStart_Buddy;
                this.rtCutInResult = _rtCutInResult;
                this.bgmList = _bgmList;
                this.overrideInitCamDist = _overrideInitCamDist;
                this.tboxMoney = _tboxMoney;
                this.tboxItemN = _tboxItemN;
                this.tboxItemH = _tboxItemH;
                this.tboxItemD = _tboxItemD;
                this.orderIndex = _orderIndex;
                this.debugMission = _debugMission;
                this.chapterName = _chapterName;
                this.missionName = _missionName;
                this.locationName = _locationName;
                this.flavorText = _flavorText;
                this.objectiveText = _objectiveText;
                this.previewImageAddress = _previewImageAddress;
                this.worldMapID = _worldMapID;
                this.focalBuddy = _focalBuddy;
                this.campMapID = _campMapID;
                this.isBuddyAReadyPreMission = _isBuddyAReadyPreMission;
                this.isBuddyBReadyPreMission = _isBuddyBReadyPreMission;
                this.isBuddyCReadyPreMission = _isBuddyCReadyPreMission;
                this.preMissionTalkEventID = _preMissionTalkEventID;
                this.postMissionTalkEventIDA = _postMissionTalkEventIDA;
                this.postMissionTalkEventIDB = _postMissionTalkEventIDB;
                this.clearNormalUDSSubTaskID = _clearNormalUDSSubTaskID;
                this.clearHardUDSSubTaskID = _clearHardUDSSubTaskID;
                this.clearDemonicUDSSubTaskID = _clearDemonicUDSSubTaskID;
                this.unlockedBySkillID = _unlockedBySkillID;
                this.isPlayGoInitialChunk = _isPlayGoInitialChunk;
                this.resultBorder = _resultBorder;
                this.getWeaponIdN = _getWeaponIdN;
                this.getWeaponIdH = _getWeaponIdH;
                this.getWeaponIdD = _getWeaponIdD;
                this.rtCutInMissionStart_Player = _rtCutInMissionStart_Player;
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
