/*
 * Keeps the player's best record for each mission and difficulty pair, and rates records against
 * per-mission borders taken from the mission data table. In memory the records live in a list of
 * Data objects. Unity serialization copies them to and from a flat array of short-named structs.
 * Borders are never saved; SetupBorder rebuilds them on demand once AcquireDataTable finds the
 * table ready. GetMissionClearData returns the stored entry itself, SetMissionClearData merges a
 * new result into it and then checks every non-debug mission for an S rank to advance a trophy,
 * and the Calc methods rate copies or temporary records so the saved ones stay unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rensaren.GameFrame;
using App.Core;

/// <summary>プレイヤーデータ：ミッションクリアデータ群です。</summary>
[System.Serializable]
public class MissionClearData : ISerializationCallbackReceiver
{
	// -----------------------------------------------
	// ■ private：セーブデータ

	[SerializeField]
	private SerializeData[] m_serializedDatas;

	/// <summary>セーブデータ1件分</summary>
	[System.Serializable]
	private struct SerializeData
	{
		/// <summary>ミッションID</summary>
		public int mi;
		/// <summary>難易度ID</summary>
		public int df;
		/// <summary>クリア時間</summary>
		public float mt;
		/// <summary>報奨金</summary>
		public int mm;
		/// <summary>キル数</summary>
		public int md;
	}

	/// <summary>個別のミッションクリアデータ</summary>
	public class Data
	{
		/// <summary>クリア時間（残りゲーム内時間で記録している）</summary>
		public float clearTime;
		/// <summary>報奨金</summary>
		public int money;
		/// <summary>居合キル数</summary>
		public int defeats;

		/// <summary>秒単位のクリア時間</summary>
		public int clearTimeInt
		{
			// The seconds value feeds clearTimeMin and clearTimeSec below; for example, 125
			// seconds gives 2 minutes and 5 seconds.
			get
			{
				// 切り捨てで秒単位に変換
				return UXBRootUIController.ConvertRawRemainingMissionTimeToSecs(clearTime);
			}
		}
		/// <summary>クリア時間の分</summary>
		public int clearTimeMin { get { return clearTimeInt / 60; } }
		/// <summary>クリア時間の秒</summary>
		public int clearTimeSec { get { return clearTimeInt % 60; } }

		/// <summary>ミッションID</summary>
		public App.DataTableMission.ID MissionID { get => m_missionId; }
		/// <summary>難易度ID</summary>
		public App.DataTableDifficulty.ID DifficultyID { get => m_difficultyId; }
		/// <summary>ミッションのクリア条件項目</summary>
		public MissionResultBorder ResultBorder { get => m_border; }

		// ミッションID
		private App.DataTableMission.ID m_missionId = App.DataTableMission.ID.NONE;
		// 難易度ID
		private App.DataTableDifficulty.ID m_difficultyId = App.DataTableDifficulty.ID.NONE;
		// ミッションのクリア条件項目
		private MissionResultBorder m_border = null;

		/// <summary>
		/// 初期化
		/// </summary>
		public Data(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, float time, int money, int defeats)
		{
			// This constructor leaves m_border null, and the SubRank and OverallRank properties
			// dereference it. So SetupBorder must run, or the record must be copied from an entry
			// that has a border, before any rating is read.
			m_missionId = missionId;
			m_difficultyId = difficultyId;
			this.clearTime = time;
			this.money = money;
			this.defeats = defeats;
		}


		/// <summary>
		/// クリア条件評価を操作するため、おおもとのセーブデータから複製してくるコンストラクタ
		/// </summary>
		public Data(Data data)
		{
			m_missionId = data.m_missionId;
			m_difficultyId = data.m_difficultyId;
			this.clearTime = data.clearTime;
			this.money = data.money;
			this.defeats = data.defeats;
			// The border object is shared, not rebuilt, so the copy can be rated at once, and
			// changing the copy's clearTime, money or defeats leaves the stored entry untouched.
			m_border = data.m_border;
		}


		/// <summary>クリア条件項目の値を取得する</summary>
		public void SetupBorder(App.DataTableMission missionTable)
		{
			// クリア条件項目の取得
			m_border = new MissionResultBorder();
			// Each call builds a fresh MissionResultBorder from the mission's row and this
			// record's difficulty and replaces the old reference; copies made earlier keep the
			// previous object.
			m_border.SetBorder(missionTable.Data(this.m_missionId).resultBorder, this.m_difficultyId);
		}

		// -------------------------------------------------
		// ■ 評価（クリアタイムの）

		/// <summary>この記録のサブランク</summary>
		public App.DataTableSubRank.ID SubRankClearTime
		{
			// Walks TimeBorder from the last index down and takes the first index whose limit the
			// time in seconds does not exceed; index 0 is taken whatever the time. Indices 2, 1
			// and 0 map to Primary, Secondary and Tertiary. For example, with borders {600, 300,
			// 120} a time of 250 fails index 2 and passes index 1, giving Secondary. An empty
			// array returns NONE, and a match above index 2 has no case, so the loop keeps going
			// down.
			get
			{
				// 切り捨てて秒単位に変換
				int nClearTimeInt = UXBRootUIController.ConvertRawRemainingMissionTimeToSecs(this.clearTime);

				// サブランクの評価
				for (int nIdx = m_border.TimeBorder.Length - 1; 0 <= nIdx; nIdx--)
				{
					if (nClearTimeInt <= m_border.TimeBorder[nIdx]
					|| 0 >= nIdx)
					{
						switch (nIdx)
						{
							case 2: return App.DataTableSubRank.ID.Primary;
							case 1: return App.DataTableSubRank.ID.Secondary;
							case 0: return App.DataTableSubRank.ID.Tertiary;
						}
					}
				}
				return App.DataTableSubRank.ID.NONE;
			}
		}

		// -------------------------------------------------
		// ■ 評価（報酬金額の）

		/// <summary>この記録のサブランク</summary>
		public App.DataTableSubRank.ID SubRankMoney
		{
			// Scans ScoreBorder from index 1 upward, stops at the first limit the money is below,
			// and rates by the index before it. Running past the end rates by the last index, and
			// index 0 is never compared. For example, with {0, 1000, 5000}, 3000 gives Secondary,
			// 6000 gives Primary and 500 gives Tertiary. An empty array returns NONE.
			get
			{
				// サブランクの評価
				for (int nIdx = 1; nIdx < m_border.ScoreBorder.Length + 1; nIdx++)
				{
					if (nIdx >= m_border.ScoreBorder.Length
						|| this.money < m_border.ScoreBorder[nIdx])
					{
						switch (nIdx - 1)
						{
							case 2: return App.DataTableSubRank.ID.Primary;
							case 1: return App.DataTableSubRank.ID.Secondary;
							case 0: return App.DataTableSubRank.ID.Tertiary;
						}
					}
				}
				return App.DataTableSubRank.ID.NONE;
			}
		}

		// -------------------------------------------------
		// ■ 評価（抜刀キル数）

		/// <summary>この記録のサブランク</summary>
		public App.DataTableSubRank.ID SubRankDefeats
		{
			// Same scan as SubRankMoney, using KillBorder and the kill count; a count equal to a
			// limit passes it, because only a count below the limit stops the scan.
			get
			{
				// サブランクの評価
				for (int nIdx = 1; nIdx < m_border.KillBorder.Length + 1; nIdx++)
				{
					if (nIdx >= m_border.KillBorder.Length
						|| this.defeats < m_border.KillBorder[nIdx])
					{
						switch (nIdx - 1)
						{
							case 2: return App.DataTableSubRank.ID.Primary;
							case 1: return App.DataTableSubRank.ID.Secondary;
							case 0: return App.DataTableSubRank.ID.Tertiary;
						}
					}
				}
				return App.DataTableSubRank.ID.NONE;
			}
		}

		// -------------------------------------------------
		// ■ 評価（総合）

		/// <summary>この記録の総合ランク</summary>
		public App.DataTableRank.ID OverallRank
		{
			// Only Primary and Secondary are counted; Tertiary and NONE add nothing, so a NONE sub
			// rank rates the same as Tertiary.
			get
			{
				int nPrimaryNum = 0;
				int nSecondaryNum = 0;

				App.DataTableSubRank.ID subRank = SubRankClearTime;
				switch (subRank)
				{
					case App.DataTableSubRank.ID.Secondary:
						++nSecondaryNum;
						break;
					case App.DataTableSubRank.ID.Primary:
						++nPrimaryNum;
						break;
				}

				subRank = SubRankMoney;
				switch (subRank)
				{
					case App.DataTableSubRank.ID.Secondary:
						++nSecondaryNum;
						break;
					case App.DataTableSubRank.ID.Primary:
						++nPrimaryNum;
						break;
				}

				subRank = SubRankDefeats;
				switch (subRank)
				{
					case App.DataTableSubRank.ID.Secondary:
						++nSecondaryNum;
						break;
					case App.DataTableSubRank.ID.Primary:
						++nPrimaryNum;
						break;
				}


				// The checks run from best to worst, so the first rule met decides the rank. For
				// example, Primary, Primary, Tertiary gives B, and so does Primary, Secondary,
				// Tertiary. Three Secondary give C, and one Secondary with two Tertiary gives D.
				if (nPrimaryNum >= 3) return App.DataTableRank.ID.S_Rank;
				if (nPrimaryNum >= 2 && nSecondaryNum >= 1) return App.DataTableRank.ID.A_Rank;
				if (nPrimaryNum >= 2 || (nPrimaryNum >= 1 && nSecondaryNum >= 1)) return App.DataTableRank.ID.B_Rank;
				if (nPrimaryNum >= 1 || nSecondaryNum >= 2) return App.DataTableRank.ID.C_Rank;
				return App.DataTableRank.ID.D_Rank;
			}
		}
	}

	// ミッションクリアデータ群
	private List<Data> m_missionClearDatas = null;

	/// <summary>
	/// 初期化
	/// </summary>
	public MissionClearData()
	{
		// Seeds the list so it is never null; OnBeforeSerialize reads its Count without a check.
		CreateNewDatas();
	}


	/// <summary>
	/// データテーブルの取得
	/// </summary>
	/// <returns><see langword="true"/>：クリア条件データの取得に成功</returns>
	private bool AcquireDataTable()
	{
		// データテーブルの取得
		if(m_missionTable == null)
        {
			// The table is cached after the first success and these checks are skipped from then
			// on; until then every call retries, and a false result leaves m_missionTable null.
			if(!CartridgeBase<DataTable>.isInstancing || !CartridgeBase<DataTable>.Instance.IsReady())
            {
				// まだデータテーブル利用不能
				return false;
            }

			// データテーブルの取得
			m_missionTable = CartridgeBase<DataTable>.Instance.GetTable<App.DataTableMission>();
			if(m_missionTable == null)
            {
				return false;
            }
        }

		return true;
	}


	// -----------------------------------------------------
	// ■ ISerializationCallbackReceiver の実装

	/// <summary>セーブする直前（インスタンスからセーブデータに内容を書き込む）の呼び出し</summary>
	public void OnBeforeSerialize()
	{
		// セーブデータの生成
		m_serializedDatas = new SerializeData[m_missionClearDatas.Count];
		// Only the IDs and the three stored values are written; borders are rebuilt after load.
		for(int nIdx = 0; nIdx < m_missionClearDatas.Count; nIdx++)
        {
			m_serializedDatas[nIdx].mi = (int)m_missionClearDatas[nIdx].MissionID;
			m_serializedDatas[nIdx].df = (int)m_missionClearDatas[nIdx].DifficultyID;
			m_serializedDatas[nIdx].mt = m_missionClearDatas[nIdx].clearTime;
			m_serializedDatas[nIdx].mm = m_missionClearDatas[nIdx].money;
			m_serializedDatas[nIdx].md = m_missionClearDatas[nIdx].defeats;
		}
	}


	/// <summary>ロードした直後（セーブデータからインスタンスに内容を読み込む）の呼び出し</summary>
	public void OnAfterDeserialize()
	{
		// ロード不能なので、新規生成する
		if(m_serializedDatas == null || m_serializedDatas.Length == 0) {
			// A missing or empty array falls back to the default seeding, so every mission and
			// difficulty pair gets a placeholder record.
			CreateNewDatas();
			return;
		}

        // データ生成
		m_missionClearDatas = new List<Data>(m_serializedDatas.Length);
		// Saved entries come back in saved order with no border. Pairs absent from the save get no
		// placeholder here; SetMissionClearData adds them when they are first set. Integers
		// matching no enum member are still cast and kept.
		foreach(SerializeData serializeData in m_serializedDatas)
        {
			m_missionClearDatas.Add(new Data(
				(App.DataTableMission.ID)serializeData.mi
			,	(App.DataTableDifficulty.ID)serializeData.df
			,	serializeData.mt
			,	serializeData.mm
			,	serializeData.md));
		}
    }


	/// <summary>ロード・セーブ失敗時のフォールバック。新規データ生成ルーチン</summary>
	private void CreateNewDatas()
	{
		// Every mission ID is paired with every difficulty ID, skipping NONE on either side. The
		// capacity below is the sum of the two counts, not their product, so it is only a starting
		// size and the list grows as needed.
		var missions		= (App.DataTableMission.ID[]    )Enum.GetValues(typeof(App.DataTableMission.ID));
		var missionLevels	= (App.DataTableDifficulty.ID[] )Enum.GetValues(typeof(App.DataTableDifficulty.ID));

		// 初期容量はミッション数＋難易度数。
		// なお、NONE値の敷かれているIDの数は -1 とする。
		m_missionClearDatas = new List<Data>((missions.Length - 1) + (missionLevels.Length - 1));

		// 初期値の入力
		// ミッション
		foreach(App.DataTableMission.ID missionId in missions)
        {
			// ミッションが未設定値なら、次のループへ（以下略）
			if(missionId == App.DataTableMission.ID.NONE) continue;
			// 難易度ごとに
			foreach(App.DataTableDifficulty.ID difficultyId in missionLevels)
			{
				// Placeholders start with a clear time of 9999 and zero money and kills.
				// SetMissionClearData keeps the smaller time and the larger counts, so a first
				// real time below 9999 and any positive money or kills replace them.
				if(difficultyId == App.DataTableDifficulty.ID.NONE) continue;
				// ミッションクリアデータの生成
				m_missionClearDatas.Add(new Data(missionId, difficultyId, 9999.0f, 0, 0));
			}
		}
	}


	// -----------------------------------------------------
	// ■ クリアデータの取得・セット

	/// <summary>ミッションクリアデータの取得（設定されていなければnull）</summary>
	public Data GetMissionClearData(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId)
	{
		// データテーブルの取得
		bool bAcquired = AcquireDataTable();

		// 該当するミッションIDと難易度IDデータの探索
		foreach(Data data in m_missionClearDatas)
        {
			// Linear search; if a pair appears twice, only the first entry is ever returned. The
			// entry is returned by reference, so a caller that changes it changes the saved data.
			if(data.MissionID == missionId && data.DifficultyID == difficultyId)
            {
                // クリア条件データを取得していなければ、取得する
                if (data.ResultBorder == null && bAcquired) data.SetupBorder(m_missionTable);
				// When the table is not ready, the entry comes back with a null ResultBorder and
				// must not be rated until a later call sets the border.
				return data;
            }
		}

		return null;
	}


	/// <summary>ミッションクリアデータの上書き。</summary>
	/// <returns>上書き可能なら上書きした値。そうでなければ参考値であることをお忘れなく。</returns>
	public Data SetMissionClearData(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, float clearTime, int money, int defeats)
	{
		// 現在のセーブデータを取得する（現在の値は無論参考程度にとどめる）
		Data theData = GetMissionClearData(missionId, difficultyId);

		// 初記録の更新
        if (theData == null)
        {
			theData = new Data(missionId, difficultyId, clearTime, money, defeats);
			m_missionClearDatas.Add(theData);
        }
		else
		{
			// Merges each field on its own: the smaller clear time, the larger money and the
			// larger kill count are kept, so the record can mix values from different plays. For
			// example, stored (300, 1000, 5) and new (280, 800, 7) give (280, 1000, 7).
			theData.clearTime = theData.clearTime < clearTime ? theData.clearTime : clearTime;
			theData.money = theData.money > money ? theData.money : money;
			theData.defeats = theData.defeats > defeats ? theData.defeats : defeats;
		}

		// データテーブルの取得
		bool bAcquired = AcquireDataTable();
		if (bAcquired) theData.SetupBorder(m_missionTable);

		// 以下、各データのクリア条件を取得する
		bool bAllMissionCleared = bAcquired;
		// When the table is unavailable the flag already starts false and the loop exits on its
		// first pass. Otherwise every non-debug entry, untouched placeholders included, must rate
		// S. An empty list, or one holding only debug missions, leaves the flag true.
		foreach (Data data in m_missionClearDatas)
		{
			// クリア条件を取得ミッションの取得
			if (!bAcquired) break;
			if(m_missionTable.Data(data.MissionID).debugMission)
            {
				// デバッグミッションをクリアしていようとしていまいとクリア条件を取得しない
				continue;
            }

			// クリア条件データを取得していなければ、取得する
			if (data.ResultBorder == null && bAcquired) data.SetupBorder(m_missionTable);

			// Sランクでなければ、クリアなしと判定する
			if (data.OverallRank != App.DataTableRank.ID.S_Rank)
			{
				bAllMissionCleared = false;
				break;
			}
		}

		// すべてのミッションSランククリア条件処理
		if (bAllMissionCleared)
		{
			// The trophy is advanced on every call that finds all ratings at S, not only the first
			// such call.
			CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.AdvanceTrophy(App.DataTableTrophy.ID.MaxRankOnAllMissions);
		}

		// Returns the stored, merged entry, so its values may differ from the arguments passed in.
		return theData;
	}


	// -----------------------------------------------------
	// ■ おおもとのクリアデータからランク評価を取得

	/// <summary>この記録のサブランク</summary>
	public App.DataTableSubRank.ID GetSubRankClearTime(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId)
	{
		// Acquiring the table first makes GetMissionClearData set the border before the rating is
		// read. NONE means the table is not ready or no record exists for the pair; the next three
		// Get methods follow the same pattern.
		if (!AcquireDataTable()) return App.DataTableSubRank.ID.NONE;

		Data theData = GetMissionClearData(missionId, difficultyId);
		if(theData == null)
        {
			return App.DataTableSubRank.ID.NONE;
        }

		return theData.SubRankClearTime;
	}

	/// <summary>この記録のサブランク</summary>
	public App.DataTableSubRank.ID GetSubRankMoney(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId)
	{
		if (!AcquireDataTable()) return App.DataTableSubRank.ID.NONE;

		Data theData = GetMissionClearData(missionId, difficultyId);
		if (theData == null)
		{
			return App.DataTableSubRank.ID.NONE;
		}

		return theData.SubRankMoney;
	}

	/// <summary>この記録のサブランク</summary>
	public App.DataTableSubRank.ID GetSubRankDefeats(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId)
	{
		if (!AcquireDataTable()) return App.DataTableSubRank.ID.NONE;

		Data theData = GetMissionClearData(missionId, difficultyId);
		if (theData == null)
		{
			return App.DataTableSubRank.ID.NONE;
		}

		return theData.SubRankDefeats;
	}

	/// <summary>この記録の総合ランク</summary>
	public App.DataTableRank.ID GetOverallRank(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId)
	{
		if (!AcquireDataTable()) return App.DataTableRank.ID.NONE;

		Data theData = GetMissionClearData(missionId, difficultyId);
		if (theData == null)
		{
			return App.DataTableRank.ID.NONE;
		}

		return theData.OverallRank;
	}


	// -----------------------------------------------------
	// ■ クリアデータによらないランク評価の取得

	/// <summary>指定クリア時間のサブランク</summary>
	public App.DataTableSubRank.ID CalcSubRankClearTime(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, float clearTime)
	{
		// Rates a hypothetical time without touching the saved record. It reuses the border
		// through a copy of the stored entry, or, when no entry exists, builds a temporary record
		// and gives it a border from the cached table.
		if (!AcquireDataTable()) return App.DataTableSubRank.ID.NONE;

		// ひな形となるクリアデータの取得
		// クリア判定をカスタマイザしたものを生成
		// サブランクの生成
		Data src = GetMissionClearData(missionId, difficultyId);
		Data data = null;
		if (src == null)
        {
			data = new Data(missionId, difficultyId, clearTime, 0, 0);
			data.SetupBorder(m_missionTable);
		}
		else
        {
			data = new Data(src);
		}

		// 設定と評価
		data.clearTime = clearTime;
		return data.SubRankClearTime;
	}


	/// <summary>指定報奨金のサブランク</summary>
	public App.DataTableSubRank.ID CalcSubRankMoney(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, int money)
	{
		if (!AcquireDataTable()) return App.DataTableSubRank.ID.NONE;

		// ひな形となるクリアデータの取得
		// クリア判定をカスタマイザしたものを生成
		// サブランクの生成
		Data src = GetMissionClearData(missionId, difficultyId);
		Data data = null;
		if (src == null)
		{
			data = new Data(missionId, difficultyId, 0.0f, money, 0);
			data.SetupBorder(m_missionTable);
		}
		else
		{
			data = new Data(src);
		}

		// 設定と評価
		data.money = money;
		return data.SubRankMoney;
	}

	/// <summary>指定キル数のサブランク</summary>
	public App.DataTableSubRank.ID CalcSubRankDefeats(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, int defeats)
	{
		if (!AcquireDataTable()) return App.DataTableSubRank.ID.NONE;

		// ひな形となるクリアデータの取得
		// クリア判定をカスタマイザしたものを生成
		// サブランクの生成
		Data src = GetMissionClearData(missionId, difficultyId);
		Data data = null;
		if (src == null)
		{
			data = new Data(missionId, difficultyId, 0.0f, 0, defeats);
			data.SetupBorder(m_missionTable);
		}
		else
		{
			data = new Data(src);
		}

		// 設定と評価
		data.defeats = defeats;
		return data.SubRankDefeats;
	}

	/// <summary>指定記録の総合ランク</summary>
	public App.DataTableRank.ID CalcOverallRank(App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, float clearTime, int money, int defeats)
	{
		// All three values are overwritten on the copy, so the stored values do not affect the
		// result; only the stored border is reused.
		if (!AcquireDataTable()) return App.DataTableRank.ID.NONE;

		// ひな形となるクリアデータの取得
		// クリア判定をカスタマイザしたものを生成
		// サブランクの生成
		Data src = GetMissionClearData(missionId, difficultyId);
		Data data = null;
		if (src == null)
		{
			data = new Data(missionId, difficultyId, clearTime, money, defeats);
			data.SetupBorder(m_missionTable);
		}
		else
		{
			data = new Data(src);
		}

		// 設定と評価
		data.clearTime = clearTime;
		data.money = money;
		data.defeats = defeats;
		return data.OverallRank;
	}


	// -----------------------------------------------------
	// ■ スクリプトから使うためのスタティック関数

	// ミッションテーブル
	private App.DataTableMission m_missionTable = null;

	/// <summary>指定クリア時間のサブランク</summary>
	public static App.DataTableSubRank.ID CalcSubRankClearTime(App.DataTableMission missionTable
		, App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, float clearTime)
	{
		// 仮セーブデータの生成
		Data data = new Data(missionId, difficultyId, clearTime, 0, 0);

		// クリア条件項目の設定
		data.SetupBorder(missionTable);

		// 評価
		return data.SubRankClearTime;
	}


	/// <summary>指定報奨金のサブランク</summary>
	public static App.DataTableSubRank.ID CalcSubRankMoney(App.DataTableMission missionTable
		, App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, int money)
	{
		// 仮セーブデータの生成
		Data data = new Data(missionId, difficultyId, 0.0f, money, 0);

		// クリア条件項目の設定
		data.SetupBorder(missionTable);

		// 評価
		return data.SubRankMoney;
	}

	/// <summary>指定キル数のサブランク</summary>
	public static App.DataTableSubRank.ID CalcSubRankDefeats(App.DataTableMission missionTable
		, App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, int defeats)
	{
		// 仮セーブデータの生成
		Data data = new Data(missionId, difficultyId, 0.0f, 0, defeats);

		// クリア条件項目の設定
		data.SetupBorder(missionTable);

		// 評価
		return data.SubRankDefeats;
	}

	/// <summary>指定記録の総合ランク</summary>
	public static App.DataTableRank.ID CalcOverallRank(App.DataTableMission missionTable
		, App.DataTableMission.ID missionId, App.DataTableDifficulty.ID difficultyId, float clearTime, int money, int defeats)
	{
		// 仮セーブデータの生成
		Data data = new Data(missionId, difficultyId, clearTime, money, defeats);

		// クリア条件項目の設定
		data.SetupBorder(missionTable);

		// 評価
		return data.OverallRank;
	}
}
