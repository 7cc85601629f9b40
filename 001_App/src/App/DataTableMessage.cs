namespace App
{
	public partial class DataTableMessage : Rensaren.Tool.DataTable.BaseClass<DataTableMessage, DataTableMessage.DataPack, DataTableMessage.ID, DataTableMessage.EnumCompare>
	{
		/// <summary>
		/// ID
		/// </summary>
		public enum ID : int
		{
			/// <summary>
			/// 全ミッション
			/// </summary>
			Mission_EventDummy = -1665107984,
			/// <summary>
			/// ミッションクリア
			/// </summary>
			Mission_Clear = 127453898,
			/// <summary>
			/// カメラ変更 / 目標物を避けるカメラ移動
			/// </summary>
			Mission_Cam00 = -1064104186,
			/// <summary>
			/// カメラ変更 / 目標物に向かうカメラ移動
			/// </summary>
			Mission_Cam01 = -1215021168,
			/// <summary>
			/// カメラ変更 / 敵を超える高さまでカメラを持ち上げる
			/// </summary>
			Mission_Cam02 = 782069290,
			/// <summary>
			/// カメラ変更 / 定位置に戻す
			/// </summary>
			Mission_Cam03 = 1503289020,
			/// <summary>
			/// カメラ変更 / 最終ボスの入場時巨大化移動
			/// </summary>
			Mission_Cam04 = -939603169,
			/// <summary>
			/// 敵が死亡した時のメッセージキー
			/// </summary>
			Mission_EnemyDead = -569450046,
			/// <summary>
			/// 1日目 死亡で隠し扉
			/// </summary>
			Mission_EnemyDead01 = -511664870,
			/// <summary>
			/// 1日目 死亡で霊力生成
			/// </summary>
			Mission_EnemyDead02 = 2022296736,
			/// <summary>
			/// 1日目 第２ギミック連動死亡
			/// </summary>
			Mission_EnemyDead03 = 261028918,
			/// <summary>
			/// 1日目 第２ギミック砂消去
			/// </summary>
			Mission_EnemyDead04 = -1846908523,
			/// <summary>
			/// 1日目 TRIAL013
			/// </summary>
			Mission_EnemyDead05 = -420652797,
			/// <summary>
			/// 1日目 TRIAL023 飛ぶ透明の敵 001
			/// </summary>
			Mission_EnemyDead06 = 2145650873,
			/// <summary>
			/// 1日目 TRIAL023 飛ぶ透明の敵 002
			/// </summary>
			Mission_EnemyDead07 = 149108783,
			/// <summary>
			/// 2日目 死亡で隠し扉
			/// </summary>
			Mission_EnemyDead10 = -1885561651,
			/// <summary>
			/// 2日目 死亡で霊力生成
			/// </summary>
			Mission_EnemyDead11 = -124015525,
			/// <summary>
			/// 2日目 連動死亡
			/// </summary>
			Mission_EnemyDead12 = 1637023201,
			/// <summary>
			/// 2日目 TRIAL019 死亡で仕掛け解除
			/// </summary>
			Mission_EnemyDead13 = 378916215,
			/// <summary>
			/// 2日目 B-Switch12氷柱登場
			/// </summary>
			Mission_EnemyDead14 = -1997449004,
			/// <summary>
			/// 2日目 800003登場
			/// </summary>
			Mission_EnemyDead15 = -628670,
			/// <summary>
			/// 1日目 32 / 出現 - 無限湧き防止用 - 第二ギミック機械仕掛けの砲台_0_01
			/// </summary>
			Mission_Switch16 = -845219858,
			/// <summary>
			/// 1日目 33 / 移動 - スライドレバー 島内前、横穴開通 - 出現 - 第二ギミック機械仕掛けの砲台_0_01
			/// </summary>
			Mission_Switch17 = -1164327048,
			/// <summary>
			/// 1日目 34 / 起動 - 第二ギミック機械仕掛けの砲台_0_01
			/// </summary>
			Mission_Switch18 = 707189481,
			/// <summary>
			/// 1日目 35 / 起動 - 第二ギミック機械仕掛けの砲台_0_01
			/// </summary>
			Mission_Switch19 = 1562503807,
			/// <summary>
			/// 1日目 36 / ライド解除 - 滑空出来なくしてGDタイドライド - 第二ギミック機械仕掛けの砲台_0_01
			/// </summary>
			Mission_Switch20 = 265290008,
			/// <summary>
			/// 1日目 37 / ライド解除 - 滑空出来なくしてGDタイドライド - 第二ギミック機械仕掛けの砲台_0_01
			/// </summary>
			Mission_Switch21 = 2027368846,
			/// <summary>
			/// 1日目 38 / 出現 - 無限湧き防止用 - 第二ギミック機械仕掛けの砲台_1_01
			/// </summary>
			Mission_Switch22 = -505520076,
			/// <summary>
			/// 1日目 39 / 移動 - スライドレバー 島内前、横穴開通 - 出現 - 第二ギミック機械仕掛けの砲台_1_01
			/// </summary>
			Mission_Switch23 = -1764142942,
			/// <summary>
			/// 1日目 40 / 起動 - 第二ギミック機械仕掛けの砲台_1_01
			/// </summary>
			Mission_Switch24 = 146654465,
			/// <summary>
			/// 1日目 41 / 起動 - 第二ギミック機械仕掛けの砲台_1_01
			/// </summary>
			Mission_Switch25 = 2142958999,
			/// <summary>
			/// 1日目 42 / ライド解除 - 滑空出来なくしてGDタイドライド - 第二ギミック機械仕掛けの砲台_1_01
			/// </summary>
			Mission_Switch26 = -424434643,
			/// <summary>
			/// 1日目 43 / ライド解除 - 滑空出来なくしてGDタイドライド - 第二ギミック機械仕掛けの砲台_1_01
			/// </summary>
			Mission_Switch27 = -1850436421,
			/// <summary>
			/// 1日目 44 / 出現 - 無限湧き防止用 - 第二ギミック機械仕掛けの砲台_2_01
			/// </summary>
			Mission_Switch28 = 17533226,
			/// <summary>
			/// 1日目 45 / 移動 - スライドレバー 島内前、横穴開通 - 出現 - 第二ギミック機械仕掛けの砲台_2_01
			/// </summary>
			Mission_Switch29 = 1980545468,
			/// <summary>
			/// 1日目 46 / 起動 - 第二ギミック機械仕掛けの砲台_2_01
			/// </summary>
			Mission_Switch30 = 382414937,
			/// <summary>
			/// 1日目 47 / 起動 - 第二ギミック機械仕掛けの砲台_2_01
			/// </summary>
			Mission_Switch31 = 1640759503,
			/// <summary>
			/// 1日目 48 / ライド解除 - 滑空出来なくしてGDタイドライド - 第二ギミック機械仕掛けの砲台_2_01
			/// </summary>
			Mission_Switch32 = -121286283,
			/// <summary>
			/// 1日目 49 / ライド解除 - 滑空出来なくしてGDタイドライド - 第二ギミック機械仕掛けの砲台_2_01
			/// </summary>
			Mission_Switch33 = -1883086365,
			/// <summary>
			/// 1日目 50 / 出現 - 無限湧き防止用 - 第二ギミック機械仕掛けの砲台_3_01
			/// </summary>
			Mission_Switch34 = 296154176,
			/// <summary>
			/// 1日目 51 / 移動 - スライドレバー 島内前、横穴開通 - 出現 - 第二ギミック機械仕掛けの砲台_3_01
			/// </summary>
			Mission_Switch35 = 1721877718,
			/// <summary>
			/// 1日目 52 / 起動 - 第二ギミック機械仕掛けの砲台_3_01
			/// </summary>
			Mission_Switch36 = -5728916,
			/// <summary>
			/// 1日目 53 / 起動 - 第二ギミック機械仕掛けの砲台_3_01
			/// </summary>
			Mission_Switch37 = -2001754630,
			/// <summary>
			/// 1日目 54 / ライド解除 - 滑空出来なくしてGDタイドライド - 第二ギミック機械仕掛けの砲台_3_01
			/// </summary>
			Mission_Switch38 = 403748971,
			/// <summary>
			/// 1日目 55 / ライド解除 - 滑空出来なくしてGDタイドライド - 第二ギミック機械仕掛けの砲台_3_01
			/// </summary>
			Mission_Switch39 = 1863813373,
			/// <summary>
			/// 1日目 56 / 出現 - 無限湧き防止用 - 第二ギミック機械仕掛けの砲台_4_01
			/// </summary>
			Mission_Switch40 = 1502258846,
			/// <summary>
			/// 1日目 57 / ノックバック出現
			/// </summary>
			Mission_Switch41 = 781030920,
			/// <summary>
			/// 1日目 エレベーター運動
			/// </summary>
			Mission_Switch42 = -1216034894,
			/// <summary>
			/// 第01島 / バトル開始
			/// </summary>
			Mission_BattleSart00 = -1300279110,
			/// <summary>
			/// 第02島 / バトル開始
			/// </summary>
			Mission_BattleSart01 = -981966804,
			/// <summary>
			/// 第03島 / バトル開始
			/// </summary>
			Mission_BattleSart02 = 1550922134,
			/// <summary>
			/// 第04島 / バトル開始
			/// </summary>
			Mission_BattleSart03 = 729153792,
			/// <summary>
			/// 第05島 / バトル開始
			/// </summary>
			Mission_BattleSart04 = -1257073501,
			/// <summary>
			/// 第06島 / バトル開始
			/// </summary>
			Mission_BattleSart05 = -1038769099,
			/// <summary>
			/// 第07島 / バトル開始
			/// </summary>
			Mission_BattleSart06 = 1528624527,
			/// <summary>
			/// 第08島 / バトル開始
			/// </summary>
			Mission_BattleSart07 = 740017433,
			/// <summary>
			/// 第09島 / バトル開始
			/// </summary>
			Mission_BattleSart08 = -1130047352,
			/// <summary>
			/// 第10島 / バトル開始
			/// </summary>
			Mission_BattleSart09 = -878450658,
			/// <summary>
			/// 第11島 / バトル開始
			/// </summary>
			Mission_BattleSart10 = -1419484677,
			/// <summary>
			/// 第12島 / バトル開始
			/// </summary>
			Mission_BattleSart11 = -597470867,
			/// <summary>
			/// 第13島 / バトル開始
			/// </summary>
			Mission_BattleSart12 = 1164574935,
			/// <summary>
			/// 第14島 / バトル開始
			/// </summary>
			Mission_BattleSart13 = 846016577,
			/// <summary>
			/// 第01島 / ルーム終了
			/// </summary>
			Room_00_End = -2016025559,
			/// <summary>
			/// 第01島 / ルーム開始
			/// </summary>
			Room_00_Start = 1045861827,
			/// <summary>
			/// 第01島 / 戻ってきた時閉まる
			/// </summary>
			Room_00_Close = -1305591416,
			/// <summary>
			/// 第02島 / ルーム終了
			/// </summary>
			Room_01_End = -1162490471,
			/// <summary>
			/// 第02島 / ルーム開始
			/// </summary>
			Room_01_Start = -1742627209,
			/// <summary>
			/// 第02島 / 戻ってきた時閉まる
			/// </summary>
			Room_01_Close = 341396028,
			/// <summary>
			/// 第03島 / ルーム終了
			/// </summary>
			Room_02_End = -48908471,
			/// <summary>
			/// 第03島 / ルーム開始
			/// </summary>
			Room_02_Start = -1446411030,
			/// <summary>
			/// 第03島 / 戻ってきた時閉まる
			/// </summary>
			Room_02_Close = 632377505,
			/// <summary>
			/// 第04島 / ルーム終了
			/// </summary>
			Room_03_End = -1066033415,
			/// <summary>
			/// 第04島 / ルーム開始
			/// </summary>
			Room_03_Start = 264146782,
			/// <summary>
			/// 第04島 / 戻ってきた時閉まる
			/// </summary>
			Room_03_Close = -2084152555,
			/// <summary>
			/// 第05島 / ルーム終了
			/// </summary>
			Room_04_End = 1918190313,
			/// <summary>
			/// 第05島 / ルーム開始
			/// </summary>
			Room_04_Start = -904285744,
			/// <summary>
			/// 第05島 / 戻ってきた時閉まる
			/// </summary>
			Room_04_Close = 1180788123,
			/// <summary>
			/// 第06島 / ルーム終了
			/// </summary>
			Room_05_End = 1328900953,
			/// <summary>
			/// 第06島 / ルーム開始
			/// </summary>
			Room_05_Start = 1819196004,
			/// <summary>
			/// 第06島 / 戻ってきた時閉まる
			/// </summary>
			Room_05_Close = -535400913,
			/// <summary>
			/// 第07島 / ルーム終了
			/// </summary>
			Room_06_End = 143987081,
			/// <summary>
			/// 第07島 / ルーム開始
			/// </summary>
			Room_06_Start = 1569104121,
			/// <summary>
			/// 第07島 / 戻ってきた時閉まる
			/// </summary>
			Room_06_Close = -771853134,
			/// <summary>
			/// 第08島 / ルーム終了
			/// </summary>
			Room_07_End = 905263161,
			/// <summary>
			/// 第08島 / ルーム開始
			/// </summary>
			Room_07_Start = -68048051,
			/// <summary>
			/// 第08島 / 戻ってきた時閉まる
			/// </summary>
			Room_07_Close = 2005499654,
			/// <summary>
			/// 第09島 / ルーム終了
			/// </summary>
			Room_08_End = -1213878296,
			/// <summary>
			/// 第09島 / ルーム開始
			/// </summary>
			Room_08_Start = 230284196,
			/// <summary>
			/// 第09島 / 戻ってきた時閉まる
			/// </summary>
			Room_08_Close = -2118053905,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch00 = 1038508954,
			/// <summary>
			/// 梯子までトランポリンする
			/// </summary>
			Mission_Switch01 = 1256280844,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch02 = -739769674,
			/// <summary>
			/// 梯子までトランポリンする
			/// </summary>
			Mission_Switch03 = -1527827936,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch04 = 982230915,
			/// <summary>
			/// 梯子までトランポリンする
			/// </summary>
			Mission_Switch05 = 1301059349,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch06 = -729430353,
			/// <summary>
			/// 梯子までトランポリンする
			/// </summary>
			Mission_Switch07 = -1551698375,
			/// <summary>
			/// 氷の壁を登る
			/// </summary>
			Mission_Switch08 = 859696040,
			/// <summary>
			/// 氷のブロックに移動する
			/// </summary>
			Mission_Switch09 = 1144707902,
			/// <summary>
			/// 足場を超えれるまで移動する
			/// </summary>
			Mission_Switch10 = 620581595,
			/// <summary>
			/// G・Dタイドイド移動
			/// </summary>
			Mission_Switch11 = 1408918093,
			/// <summary>
			/// 梯子捕まる
			/// </summary>
			Mission_Switch12 = -890031113,
			/// <summary>
			/// 梯子捕まる
			/// </summary>
			Mission_Switch13 = -1108081823,
			/// <summary>
			/// 足場を再現された高さまで登る
			/// </summary>
			Mission_Switch14 = 596678338,
			/// <summary>
			/// 足場を再現された高さまで登る
			/// </summary>
			Mission_Switch15 = 1419224660,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch43 = -1065093340,
			/// <summary>
			/// トランポリン
			/// </summary>
			Mission_Switch44 = 1592222343,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch45 = 702566929,
			/// <summary>
			/// トランポリン
			/// </summary>
			Mission_Switch46 = -1326906453,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch47 = -940690627,
			/// <summary>
			/// トランポリン
			/// </summary>
			Mission_Switch48 = 1464938156,
			/// <summary>
			/// Night-Switch2滑空する
			/// </summary>
			Mission_Switch49 = 542514746,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch50 = 1083283423,
			/// <summary>
			/// トランポリン
			/// </summary>
			Mission_Switch51 = 932620105,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch52 = -1365248269,
			/// <summary>
			/// トランポリン
			/// </summary>
			Mission_Switch53 = -644299163,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch54 = 1207718854,
			/// <summary>
			/// トランポリン
			/// </summary>
			Mission_Switch55 = 821781328,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch56 = -1443745046,
			/// <summary>
			/// トランポリン
			/// </summary>
			Mission_Switch57 = -554368388,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch58 = 1313480685,
			/// <summary>
			/// トランポリン
			/// </summary>
			Mission_Switch59 = 961359739,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_Switch60 = 1807533084,
			/// <summary>
			/// トランポリン
			/// </summary>
			Mission_Switch61 = 482079882,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_RecSwitch00 = 526998942,
			/// <summary>
			/// 梯子までトランポリンする
			/// </summary>
			Mission_RecSwitch01 = 1752067336,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_RecSwitch02 = -244892494,
			/// <summary>
			/// 梯子までトランポリンする
			/// </summary>
			Mission_RecSwitch03 = -2040525788,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_RecSwitch04 = 402954631,
			/// <summary>
			/// 梯子までトランポリンする
			/// </summary>
			Mission_RecSwitch05 = 1862510865,
			/// <summary>
			/// 梯子まで滑空する
			/// </summary>
			Mission_RecSwitch06 = -167053141,
			/// <summary>
			/// 梯子までトランポリンする
			/// </summary>
			Mission_RecSwitch07 = -2129803203,
			/// <summary>
			/// 氷の壁を登る
			/// </summary>
			Mission_RecSwitch08 = 296932780,
			/// <summary>
			/// 氷のブロックに移動する
			/// </summary>
			Mission_RecSwitch09 = 1723196730,
			/// <summary>
			/// 足場を超えれるまで移動する
			/// </summary>
			Mission_RecSwitch10 = 108162271,
			/// <summary>
			/// G・Dタイドイド移動
			/// </summary>
			Mission_RecSwitch11 = 1903516745,
			/// <summary>
			/// 梯子捕まる
			/// </summary>
			Mission_RecSwitch12 = -394523149,
			/// <summary>
			/// 梯子捕まる
			/// </summary>
			Mission_RecSwitch13 = -1619313307,
			/// <summary>
			/// 足場を再現された高さまで登る
			/// </summary>
			Mission_RecSwitch14 = 18852038,
			/// <summary>
			/// 足場を再現された高さまで登る
			/// </summary>
			Mission_RecSwitch15 = 1981323344,
			/// <summary>
			/// 第01島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn00 = -1986115400,
			/// <summary>
			/// 第02島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn01 = -23496658,
			/// <summary>
			/// 第03島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn02 = 1737501076,
			/// <summary>
			/// 第04島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn03 = 278337794,
			/// <summary>
			/// 第05島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn04 = -1896641375,
			/// <summary>
			/// 第06島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn05 = -101401545,
			/// <summary>
			/// 第07島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn06 = 1627254157,
			/// <summary>
			/// 第08島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn07 = 402316571,
			/// <summary>
			/// 第09島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn08 = -2025471862,
			/// <summary>
			/// 第01島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn09 = -264048612,
			/// <summary>
			/// 第02島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn10 = -1870300679,
			/// <summary>
			/// 第03島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn11 = -410891921,
			/// <summary>
			/// 第04島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn12 = 2123045077,
			/// <summary>
			/// 第05島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn13 = 160180291,
			/// <summary>
			/// 第06島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn14 = -1746354720,
			/// <summary>
			/// 第07島 / リスポーン変更
			/// </summary>
			Mission_PlayerRespawn15 = -521171594,
			/// <summary>
			/// 001ライド、後013エフェクト
			/// </summary>
			Mission_Event00 = 1871806321,
			/// <summary>
			/// 002出現、後004移動
			/// </summary>
			Mission_Event01 = 412504039,
			/// <summary>
			/// 002、発生
			/// </summary>
			Mission_Event02 = -2120278435,
			/// <summary>
			/// 00５起動、後006ライド解除
			/// </summary>
			Mission_Event03 = -157798709,
			/// <summary>
			/// 008ライド
			/// </summary>
			Mission_Event04 = 1761393512,
			/// <summary>
			/// 009出現、後012移動
			/// </summary>
			Mission_Event05 = 536579070,
			/// <summary>
			/// 011発生
			/// </summary>
			Mission_Event06 = -2030904764,
			/// <summary>
			/// 014起動、後015ライド解除
			/// </summary>
			Mission_Event07 = -235541806,
			/// <summary>
			/// 016ライド、後028エフェクト
			/// </summary>
			Mission_Event08 = 1632302915,
			/// <summary>
			/// 017出現、後019移動
			/// </summary>
			Mission_Event09 = 374196181,
			/// <summary>
			/// 017発生
			/// </summary>
			Mission_Event10 = 1988775472,
			/// <summary>
			/// 020起動、後021ライド解除
			/// </summary>
			Mission_Event11 = 26050214,
			/// <summary>
			/// 023ライド
			/// </summary>
			Mission_Event12 = -1736167652,
			/// <summary>
			/// 024出現、後027移動
			/// </summary>
			Mission_Event13 = -276619382,
			/// <summary>
			/// 026発生
			/// </summary>
			Mission_Event14 = 1910999593,
			/// <summary>
			/// 029起動、後030ライド解除
			/// </summary>
			Mission_Event15 = 115391167,
			/// <summary>
			/// 031ライド、後043エフェクト
			/// </summary>
			Mission_Event16 = -1612059899,
			/// <summary>
			/// 032出現、後034移動
			/// </summary>
			Mission_Event17 = -386999405,
			/// <summary>
			/// 032発生
			/// </summary>
			Mission_Event18 = 2018625026,
			/// <summary>
			/// 035起動、後036ライド解除
			/// </summary>
			Mission_Event19 = 257357460,
			/// <summary>
			/// 038ライド
			/// </summary>
			Mission_Event20 = 1571233267,
			/// <summary>
			/// 039出現、後042移動
			/// </summary>
			Mission_Event21 = 715140453,
			/// <summary>
			/// 041発生
			/// </summary>
			Mission_Event22 = -1280738081,
			/// <summary>
			/// 044起動、後045ライド解除
			/// </summary>
			Mission_Event23 = -995210167,
			/// <summary>
			/// 046ライド、後058エフェクト
			/// </summary>
			Mission_Event24 = 1523243498,
			/// <summary>
			/// 047出現、後049移動
			/// </summary>
			Mission_Event25 = 768469372,
			/// <summary>
			/// 047発生
			/// </summary>
			Mission_Event26 = -1262176058,
			/// <summary>
			/// 050起動、後051ライド解除
			/// </summary>
			Mission_Event27 = -1010595760,
			/// <summary>
			/// 053ライド
			/// </summary>
			Mission_Event28 = 1400673729,
			/// <summary>
			/// 054出現、後057移動
			/// </summary>
			Mission_Event29 = 612083031,
			/// <summary>
			/// 056発生
			/// </summary>
			Mission_Event30 = 1153182898,
			/// <summary>
			/// 059起動、後060ライド解除
			/// </summary>
			Mission_Event31 = 867900452,
			/// <summary>
			/// 061ライド、後073エフェクト
			/// </summary>
			Mission_Event32 = -1431155298,
			/// <summary>
			/// 062出現、後064移動
			/// </summary>
			Mission_Event33 = -575308536,
			/// <summary>
			/// 062発生
			/// </summary>
			Mission_Event34 = 1137830059,
			/// <summary>
			/// 065起動、後066ライド解除
			/// </summary>
			Mission_Event35 = 886495293,
			/// <summary>
			/// 068ライド
			/// </summary>
			Mission_Event36 = -1377859193,
			/// <summary>
			/// 069出現、後072移動
			/// </summary>
			Mission_Event37 = -623331055,
			/// <summary>
			/// 071発生
			/// </summary>
			Mission_Event38 = 1248306304,
			/// <summary>
			/// 074起動、後075ライド解除
			/// </summary>
			Mission_Event39 = 1029739542,
			/// <summary>
			/// 076ライド、後088エフェクト
			/// </summary>
			Mission_Event40 = 201177717,
			/// <summary>
			/// 077出現、後079移動
			/// </summary>
			Mission_Event41 = 2096794339,
			/// <summary>
			/// 077発生
			/// </summary>
			Mission_Event42 = -437003431,
			/// <summary>
			/// 080起動、後081ライド解除
			/// </summary>
			Mission_Event43 = -1829442609,
			/// <summary>
			/// 083ライド
			/// </summary>
			Mission_Event44 = 210796140,
			/// <summary>
			/// 084出現、後087移動
			/// </summary>
			Mission_Event45 = 2073513722,
			/// <summary>
			/// 086発生
			/// </summary>
			Mission_Event46 = -492953792,
			/// <summary>
			/// 089起動、後090ライド解除
			/// </summary>
			Mission_Event47 = -1785122858,
			/// <summary>
			/// 091ライド、後103エフェクト
			/// </summary>
			Mission_Event48 = 86389319,
			/// <summary>
			/// 092出現、後094移動
			/// </summary>
			Mission_Event49 = 1914766033,
			/// <summary>
			/// 092発生
			/// </summary>
			Mission_Event50 = 317098804,
			/// <summary>
			/// 095起動、後096ライド解除
			/// </summary>
			Mission_Event51 = 1709292450,
			/// <summary>
			/// 098ライド
			/// </summary>
			Mission_Event52 = -51844584,
			/// <summary>
			/// 099出現、後102移動
			/// </summary>
			Mission_Event53 = -1947215218,
			/// <summary>
			/// 101発生
			/// </summary>
			Mission_Event54 = 361451309,
			/// <summary>
			/// 104起動、後105ライド解除
			/// </summary>
			Mission_Event55 = 1653374907,
			/// <summary>
			/// 106ライド、後118エフェクト
			/// </summary>
			Mission_Event56 = -75158015,
			/// <summary>
			/// 107出現、後109移動
			/// </summary>
			Mission_Event57 = -1937629545,
			/// <summary>
			/// 107発生
			/// </summary>
			Mission_Event58 = 473760518,
			/// <summary>
			/// 110起動、後111ライド解除
			/// </summary>
			Mission_Event59 = 1798976400,
			/// <summary>
			/// 113ライド
			/// </summary>
			Mission_Event60 = 969660663,
			/// <summary>
			/// 114出現、後117移動
			/// </summary>
			Mission_Event61 = 1322051681,
			/// <summary>
			/// 116発生
			/// </summary>
			Mission_Event62 = -674907685,
			/// <summary>
			/// 119起動、後120ライド解除
			/// </summary>
			Mission_Event63 = -1597863603,
			/// <summary>
			/// 121ライド、後133エフェクト
			/// </summary>
			Mission_Event64 = 1051073774,
			/// <summary>
			/// 122出現、後124移動
			/// </summary>
			Mission_Event65 = 1235299448,
			/// <summary>
			/// 122発生
			/// </summary>
			Mission_Event66 = -794264126,
			/// <summary>
			/// 125起動、後126ライド解除
			/// </summary>
			Mission_Event67 = -1481683628,
			/// <summary>
			/// 128ライド
			/// </summary>
			Mission_Event68 = 923816133,
			/// <summary>
			/// 129出現、後132移動
			/// </summary>
			Mission_Event69 = 1075273811,
			/// <summary>
			/// 空
			/// </summary>
			System_Dummy00 = 1568792463,
			/// <summary>
			/// ポーズメニュー
			/// </summary>
			System_Pause = 1520827787,
			/// <summary>
			/// バディにプレイヤーが危ない時は攻撃して欲しい
			/// </summary>
			InGame_RequestBuddyAttack = -1406315970,
			/// <summary>
			/// 多分使わない
			/// </summary>
			InGame_RequestBuddyAction = -1407061097,
			/// <summary>
			/// 多分使わない
			/// </summary>
			InGame_RequestBuddyActionWait = 423019119,
			/// <summary>
			/// カメラを揺らす
			/// </summary>
			InGame_RequestCameraShake01 = -2015246945,
			/// <summary>
			/// カメラ変更 / カメラズームを通常時にする
			/// </summary>
			InGame_RequestCameraZoom01 = 666509912,
			/// <summary>
			/// 遠くに繋がる場所に飛べるようにする
			/// </summary>
			InGame_RequestCameraZoom02 = -1095535646,
			/// <summary>
			/// ゲームイベントエリアに入った際にイベントを実行
			/// </summary>
			InGame_SwitchCamera = -1293758816,
			/// <summary>
			/// カメラ距離
			/// </summary>
			InGame_SetCameraDistance = 1461451564,
			/// <summary>
			/// プレイヤーが倒れたとき
			/// </summary>
			InGame_PlayerDead = 1863724095,
			/// <summary>
			/// プレイヤーが落下したとき
			/// </summary>
			InGame_PlayerFall = 2036578839,
			/// <summary>
			/// プレイヤーが高所から落下したとき
			/// </summary>
			InGame_PlayerFallHard = 53040624,
			/// <summary>
			/// プレイヤーが溶岩に落下したとき
			/// </summary>
			InGame_PlayerLava = -666706923,
			/// <summary>
			/// 現在寝て欲しくないのでスルーしてください
			/// </summary>
			InGame_Continue = -775483516,
			/// <summary>
			/// 現在寝て欲しくないのでスルーしてください
			/// </summary>
			InGame_GameOver = -2133122301,
			/// <summary>
			/// ボス倒して終点の光のポータルが出てきた時
			/// </summary>
			InGame_MissionClear = -165720956,
			/// <summary>
			/// 宝箱取得（ギミックで落とした宝箱では発生しない。拾った場合のみ発生
			/// </summary>
			InGame_ItemGetTBOX = -1504157487,
			/// <summary>
			/// チュートリアル進行確認
			/// </summary>
			InGame_Tutorial = 72342194,
			/// <summary>
			/// エキスパートイベント（ギミック制作者がつかうやーっｔ
			/// </summary>
			InGameEvent_StepMaterial = 761040089,
			/// <summary>
			/// 横橋仕掛け起動する予定
			/// </summary>
			InGameEvent_AcrossStage = -1521252898,
			/// <summary>
			/// 最終ボスの居る上に通常カメラするエリア
			/// </summary>
			InGameEvent_SectionArea = -965198422,
			/// <summary>
			/// ゾーンを外すエリア
			/// </summary>
			InGameEvent_Zone = 1666822053,
			/// <summary>
			/// 背景に下のエフェクト出す？
			/// </summary>
			InGameEvent_EmissionEffect = 981612849,
			/// <summary>
			/// ミッションスクリプトごとにエリアに入った際にイベントを実行エリアに入った際にイベントを実行
			/// </summary>
			InGameEvent_MissionScript = -494134461,
			/// <summary>
			/// DSPスナップショットエリア。ハマリなどで利用します
			/// </summary>
			InGameEvent_DSPSnapshot = 1015801141,
			/// <summary>
			/// 環境透視音処理
			/// </summary>
			InGameEvent_EnvSEStart = -1798537615,
			/// <summary>
			/// 環境透視音処理
			/// </summary>
			InGameEvent_EnvSEArea = -1184832857,
			/// <summary>
			/// あめみずのイベント
			/// </summary>
			InGameEvent_Wet = 1610387197,
			/// <summary>
			/// ダミー
			/// </summary>
			InGameEvent_Dummy = 2012185236,
			/// <summary>
			/// 生成トリガー
			/// </summary>
			ActEventGimmickSpawn = 1519264046,
			/// <summary>
			/// 絵理株際てい
			/// </summary>
			ActEventGimmickLaunch = -1681543921,
			/// <summary>
			/// アクションイベント00
			/// </summary>
			ActEventTrigger00 = 1581827839,
			/// <summary>
			/// アクションイベント01
			/// </summary>
			ActEventTrigger01 = 693106281,
			/// <summary>
			/// アクションイベント02
			/// </summary>
			ActEventTrigger02 = -1337546797,
			/// <summary>
			/// Enum members have explicit values, so where NONE sits in the list does not affect
			/// any value. Its value must still match the hash of its ID text, like every other
			/// member.
			/// </summary>
			NONE = 1225125243,
			/// <summary>
			/// 第十島 ギミック使用
			/// </summary>
			Mission_GimmickUsed = -1740481294,
			/// <summary>
			/// ボスのHPが半分を切った時のイベント
			/// </summary>
			Mission_BossEvent_HalfHP = -933477171,
			/// <summary>
			/// 第14島ボス前演出
			/// </summary>
			Mission_BossEvent00 = -2069819019,
			/// <summary>
			/// 第14島ボス前演出
			/// </summary>
			Mission_BossEvent01 = -207216157,
			/// <summary>
			/// 第14島ボス演出
			/// </summary>
			Mission_BossEvent02 = 1789882457,
			/// <summary>
			/// 第14島ボス演出
			/// </summary>
			Mission_BossEvent03 = 497565903,
			/// <summary>
			/// 救助成功
			/// </summary>
			Mission_Rivive01 = -1270520958,
			/// <summary>
			/// 再度遭難中
			/// </summary>
			Mission_Rivive02 = 759968312,
			/// <summary>
			/// 救助依頼
			/// </summary>
			Mission_Rivive03 = 1514865326,
			/// <summary>
			/// 救助成功
			/// </summary>
			Mission_Rivive04 = -1003514099,
			/// <summary>
			/// 救助失敗目を閉じる
			/// </summary>
			Mission_Rivive05 = -1289181285,
			END = -1772392133,
			NoLoad_EventAssembly = -1739875654,
		}

		/// <summary>
		/// ソート用比較クラス
		/// </summary>
		public class EnumCompare : System.Collections.Generic.IEqualityComparer<DataTableMessage.ID>
		{
			/// <summary>
			/// Equality is a plain comparison of the underlying int values.
			/// </summary>
			public bool Equals(DataTableMessage.ID x, DataTableMessage.ID y)
			{
				return (x == y);
			}

			/// <summary>
			/// The enum value is itself the text hash, so it serves directly as the hash code.
			/// </summary>
			public int GetHashCode(DataTableMessage.ID obj)
			{
				return (int)obj;
			}
		}

		/// <summary>
		/// SetDataFromTableDataPack
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
		{
			// This set tracks the keys already loaded in this call. A second Add of the same key
			// returns false, and the duplicate-ID check uses that result.
			System.Collections.Generic.HashSet<System.UInt32> keyCheck = new System.Collections.Generic.HashSet<System.UInt32>();
			// Only keys are loaded for this table. The array has one slot per spreadsheet row, in
			// row order.
			m_keys = new ID[rows.Count];

			int index = 0;
			System.UInt32 noneKeyCrc = Rensaren.Core.CRC32.ComputeWithCheck(@"NONE");

			try
			{
				foreach (var row in rows)
				{
				
					var id =  row[0];
					// Two different texts with the same hash count as a duplicate, just like
					// repeated text.
					var key = Rensaren.Core.CRC32.ComputeWithCheck(id);
					// The unsigned hash is cast to the int enum without a range check. Values
					// above int.MaxValue wrap to negative, which is why many members are negative.
					m_keys[index] = (ID)key;
					Rensaren.Core.ExceptionCheck.Argument(keyCheck.Add(key), "重複したIDが使用されています[{0}][{1}]", key, id);
				
					++index;
				}
			}
			catch(System.Exception)
			{
				throw;
			}

		}
		/// <summary>
		/// This table carries keys only: its rows hold no data, so the pack has no fields.
		/// </summary>
		[System.Serializable]
		public struct DataPack
		{
		}
	}
}
