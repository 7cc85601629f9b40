/*
 * Static entry points that forward actor creation, registration, state, sound, NavMesh, camera,
 * talk, cut-in and revive requests to the active Mission.mission. The status queries IsMission,
 * HasRevivedDuringMission, IsMissionUpdate, IsMissionReload and IsMissionRespawn check for a
 * missing mission first, and so do the snapshot, BGM, camera and revive-backup calls. With no
 * mission, those return false or NONE or do nothing. All other calls use Mission.mission directly
 * and need a mission to be assigned. EntryScript is also skipped while a respawn is in progress.
 */
using App;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

using UnityEngine;

/// <summary>
///     ミッション用ユーティリティ
/// </summary>
class MissionUnitility
{
    //! アクター作成
    public static async UniTask<Actor> CreateActor(DataTableActor.ID ID, MissionActorPositioning position, bool active = true)
        => await Mission.mission.CreateActor(ID, position, active);

        // アクター破棄
        public static void DeleteActor( Actor actor )
        {
                Mission.mission.DeleteActor( actor );
        }

        // アクター作成リクエスト
        public static void RequestActor( MissionActorPositioning actorPositioning )
        {
                // Called from MissionActorPositioning.Awake for points flagged initSet.
                Mission.mission.RequestActor( actorPositioning );
        }

        //! 登録
        public static void EntryGroup( MissionActorGroup group )
        {
                // EntryGroup is called from MissionActorGroup.Awake and EntryWave from
                // MissionActorWave.Awake, so both need a mission assigned before those objects
                // awake.
                Mission.mission.EntryGroup(group);
        }
        public static void EntryWave( MissionActorWave wave )
        {
                Mission.mission.EntryWave(wave);
        }
        public static Actor FindActor( int actorUniqueID )
        {
                // Looks up an actor by an integer unique ID, such as the one
                // MissionActorPositioning stores after CreateActor; the overload below looks up by
                // name.
                return Mission.mission.FindActor(actorUniqueID);
        }
        public static Actor FindActor( string actorName )
        {
                return Mission.mission.FindActor(actorName);
        }

        //! ステート制御用
        public static void MissionState(MissionSystem.MISSION_STATE state)
        {
                // Only writes the requested state into state_req; nothing here changes the current
                // state.
                Mission.mission.state_req = state;
        }

        public static void EntryScript(MissionScriptableObject scriptObject)
        {
                // リスポーン時は読んではダメ（初期化が走る為 ）
                if (IsMissionRespawn())
                {
                        return;
                }

                Mission.mission.EntryScript(scriptObject);
        }

        //! スナップショット制御用
        public static void SetDefaultSnapshot( StageDSPSnapshot dspSnapshotObject)
        {
            // With no mission, the snapshot and BGM setters do nothing, and GetDefaultBGM reports
            // NONE.
            if(null == Mission.mission){ return; }
            Mission.mission.SetDefaultSnapshot( dspSnapshotObject );
        }

        //! BGM制御用
        public static void SetDefaultBGM(DataTableBGM.ID id)
        {
            if(null == Mission.mission){ return; }
            Mission.mission.SetDefaultBGM(id);
        }

        public static DataTableBGM.ID GetDefaultBGM()
        {
            if(null == Mission.mission){ return DataTableBGM.ID.NONE; }
            return Mission.mission.GetDefaultBGM();
        }

        /// <summary>
        /// 既定BGMID指定によるBGM再生
        /// </summary>
        /// <param name="_eCheckBGMID">指定したID以外ならば何もしない</param>
        public static void RestartDefaultBGMIfPlaying(DataTableBGM.ID _eCheckBGMID)
        {
            if (null == Mission.mission) { return; }
            // Example: if the most recently started BGM is the given ID, the mission's default BGM
            // is played again; if it is any other ID, playback is left alone.
            if (Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.MostRecentlyStartedBGMID != _eCheckBGMID) { return; }
            Mission.mission.PlayDefaultBGM();
        }

        //! NavMesh制御用
        public static void EntryNavmesh(MissionNavMeshSurface navMeshSurface)
        {
            // NavMesh registration and the NavMesh build have no null guard, so they need an
            // active mission.
            Mission.mission.EntryNavMeshSurface(navMeshSurface);
        }

        public static void BuildNavMesh()
        {
            Mission.mission.BuildNavMesh();
        }

        //! ゲーム内カメラ情報
        public static void ResetInGameCamera()
        {
            if(null == Mission.mission){ return; }
            Mission.mission.ResetInGameCamera();
        }

        //! ミッション登録状態確認
        public static bool IsMission()
        {
            // True exactly when a MissionSystem is assigned, whatever state that mission is in.
            if (null == Mission.mission) { return false; }
            return true;
        }

        // プレイ中にリスポーンされたか？
        public static bool HasRevivedDuringMission()
        {
            if (null == Mission.mission) { return false; }
            return Mission.mission.HasRevivedDuringMission;
        }

        /// <summary>
        /// 復帰情報のバックアップ
        /// </summary>
        public static void BackupMissionReviveInfo()
        {
            if (null == Mission.mission) { return; }

            Mission.mission.BackupMissionReviveInfo();
        }

        /// <summary>
        /// ミッション中か
        /// </summary>
        public static bool IsMissionUpdate() 
        {
                if ( Mission.mission == null ) { return false; }
                return Mission.mission.IsMissionUpdate();
        }

        /// <summary>
        /// ミッションリロード制御中か
        /// </summary>
        public static bool IsMissionReload()
        {
                if ( Mission.mission == null ) { return false; }
                return Mission.mission.IsMissionReload();
        }

        /// <summary>
        /// ミッションリスポーン制御中か
        /// </summary>
        public static bool IsMissionRespawn()
        {
                if ( Mission.mission == null ) { return false; }
                // Used by EntryScript and by MissionActorPositioning.Awake. With no mission it
                // returns false, so those callers treat the start as a fresh one.
                return Mission.mission.IsMissionRespawn();
        }

        /// <summary>
        /// トークイベント再生要求
        /// </summary>
        public static void TalkEvent(DataTableTalkEvent.ID id, bool _isFadein)
        {
                Mission.mission.TalkEvent(id, _isFadein);
        }

        /// <summary>
        /// トーク中かどうか
        /// </summary>
        public static bool IsTalkEvent()
        {
                // Unlike the status queries above, the talk and cut-in queries do not check for a
                // missing mission.
                return Mission.mission.IsTalkEvent();
        }

        /// <summary>
        /// リアルタイムカットインイベント再生要求
        /// </summary>
        public static void RealtimeCutinEvent(DataTableRealTimeCutIn.ID id)
        {
                Mission.mission.RealtimeCutinEvent(id);
        }

        /// <summary>
        /// リアルタイムカットイン再生中かどうか
        /// </summary>
        public static bool IsRealtimeCutinEvent()
        {
                return Mission.mission.IsRealtimeCutinEvent();
        }
    
        /// <summary>
        /// トーク機構の取得
        /// </summary>
        public static MissionTalkSystem TalkSystem()
                => Mission.mission.missionTalkSystem;

        /// <summary>
        /// 指定復帰ポイントへ移動
        /// </summary>
        /// <param name="no"> 復帰ポイント番号 </param>
        public static void WarpRevivePoint(int no)
        {
            // Passes the point number on unchanged, with no range check here.
            Mission.mission.WarpRevivePoint(no);
        }

} // MissionUnitility
