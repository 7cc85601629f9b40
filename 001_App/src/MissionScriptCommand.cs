/*
 * Command handlers for the mission script, each taking a WorkCommand, reading its positional
 * parameters by index, acting on game systems (actors, UI, BGM, voice, camera, messages) and
 * usually calling command.Next() to move on. A handler that returns without Next does not advance
 * the script, which is how the waiting commands hold. The isInitialized guard in the realtime
 * cut-in handler shows that the same command can be entered again. Condition commands share
 * _IfCall, which dispatches through ifTable. State is shared across calls through messageGroup,
 * pickupActor, bossActor and bossActorTimer, and through each group's talkData, which
 * VoiceGroupBegin creates, the voice commands fill and VoiceGroupEnd submits and clears.
 */
using System;
using System.Linq;
using App;
using App.ActorCartridge;
using App.Core;
using UnityEngine;
using UnityEngine.AI;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using App.AIEnemy;
using Rensaren.GameFrame.Cartridge;

/// <summary>ミッションスクリプト</summary>
public partial class    MissionScript
{
    /// <summary>
    /// 条件判定を実行
    /// </summary>
    /// <param name="command">判定対象</param>
    /// <param name="offset">パラメータのオフセット</param>
    /// <returns>判定結果</returns>
    private bool _IfCall( WorkCommand command , int offset = 0 )
    {
        // The offset shifts which parameters the condition reads, so a command can keep its own
        // leading parameters; _CommandIfGoto passes 1 because parameter 0 holds its label.
        IF_CMD  ifCmd   = command.IfCommand( offset );
        try
        {
            // ifTable is indexed by the enum value. An id past the end of the table throws
            // IndexOutOfRangeException, which is caught and logged, and the condition counts as
            // false.
            return ifTable[( int )ifCmd]( command , offset );
        }catch(IndexOutOfRangeException)
        {
            Debug.LogWarningFormat( "if関数が存在しません If:{0}" , ifCmd );
        }
        return false;
    }

    /// <summary>
    /// 終了
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandEnd( WorkCommand command )
    {
    }

    /// <summary>
    /// 空
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandNull( WorkCommand command )
    {
        // A blank command does nothing except advance.
        command.Next();
    }

    /// <summary>
    /// ログ出力
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandCLog( WorkCommand command )
    {
        string  str;
        command.CommandParam( 0 , out str );
        Debug.Log( str );
        // Next runs even when parameter 0 is absent, so a missing log string never blocks the
        // script.
        command.Next();
   }

    /// <summary>
    /// 余韻表示
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandWait( WorkCommand command )
    {
        // No waiting is done in this handler; it advances at once.
        command.Next();
    }

    /// <summary>
    /// 余韻表示
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandNoWait( WorkCommand command )
    {
        // Advances at once, exactly like _CommandWait in this code.
        command.Next();
    }

    /// <summary>
    /// ラベル
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandLabel( WorkCommand command )
    {
        // Labels are only targets for JumpCommand, so running one just steps past it.
        command.Next();
    }

    /// <summary>
    /// ⇒条件判定を行って成立した場合から進行を再開する
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandIfThrough( WorkCommand command )
    {
        // 条件判定を行って成立した場合から進行を再開する
        if(_IfCall( command ))
        {
            // When the condition is false the handler returns without Next, so the script holds on
            // this command until a later pass finds the condition true.
            command.Next();
        }
        else
        {
            return;
        }
    }
    /// <summary>
    /// ⇒条件判定を行って真の場合は停止します
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandIfStop( WorkCommand command )
    {
        // 条件判定を行って真の場合は停止します
        if(!_IfCall( command ))
        {
            // This is the inverse of _CommandIfThrough: the script advances while the condition is
            // false and holds once it becomes true.
            command.Next();
        }
        else
        {
            return;
        }
    }
    /// <summary>
    /// 条件判定を行って成立した場合は指定ラベルへ飛ぶ
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandIfGoto( WorkCommand command )
    {
        // 条件判定を行って成立した場合は指定ラベルへ飛ぶ
        if(_IfCall( command , 1 ))
        {
            // Parameter 0 is the jump label, which is why the condition was evaluated with offset
            // 1.
            string  labelStr;
            if(command.CommandParam( 0 ,out labelStr ))
            {
                command.group.JumpCommand( labelStr );
            }
        }
        // Next runs whether or not the jump happened, unlike _CommandJump, which advances only
        // when no label parameter is present.
        command.Next();
    }
    /// <summary>
    /// 指定ラベルへジャンプ
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandJump( WorkCommand command )
    {
        string  labelStr;
        // If the label parameter is missing there is nowhere to jump, so the script falls through
        // to the next command.
        if(command.CommandParam( 0 , out labelStr ))
        {
            command.group.JumpCommand( labelStr );
        }else
        {
            command.Next();
        }
    }

    /// <summary>
    /// Parameter 0 resolves to an actor and parameter 1 is the active flag; the flag is pushed to
    /// safetyActive, the WorldObject inactive state and, for enemy AI, a notification.
    /// </summary>
    private void _CommandActive( WorkCommand command )
    {
        Actor  enemy       = command.CommandActor( 0 );
        bool     active      = command.CommandBoolean( 1 );

        if(enemy != null)
        {
            //active の場合のみセーフの可能性のある AI なので彼等にリセットだけやってもらう
            enemy.safetyActive  = active;

            //死亡フラグをスクリプトから直接いじるのは良くないので代わりに
            WorldObject obj = enemy.worldObject;
            if( obj != null )
            {
                obj.SetInactive( WorldObject.INACTIVE_TYPE.SCRIPT , !active );  //ディナイフラグはスクリプトから渡されるはずが反転しているため再反転
            }

            //敵に対しての朗報
            if( enemy.brain != null )
            {
                (enemy.brain.brainClass as AIEnemyBase)?.NotifySetActiveFromScript( active );
            }
        }else
        {
            // When the actor lookup fails, the raw parameter 0 string is logged as the position
            // name, and the script still advances.
            string positionName = command.CommandParamString( 0 );
            Debug.LogError( "配置名:" + positionName + " のアクターが存在しません" );
        }
        command.Next();
    }
    private void _CommandObjActive( WorkCommand command )
    {
        // A missing GameObject is skipped silently, and the command still advances.
        GameObject obj       = command.CommandObject( 0 );
        bool     active      = command.CommandBoolean( 1 );

        if(obj != null)
        {
            obj.SetActive( active );
        }
        command.Next();
    }

    /// <summary>指定のメッセージグループ化</summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandMessageGroup( WorkCommand command )
    {
        string key;
        string val;
        // If parameter 1 is absent, the key is registered under NONE. If parameter 1 fails to
        // parse, an error is logged but the key is still registered, using the id that TryParse
        // left.
        DataTableMessage.ID id  = DataTableMessage.ID.NONE;

        if( command.CommandParam( 1 , out val ) &&
            !System.Enum.TryParse<DataTableMessage.ID>( val , out id ) )
        {
            Debug.LogError( "存在していないメッセージ [" + val + "]が指定されています" );
        }

        // $(param1 名称)
        if( command.CommandParam(0 , out key ))
        {
            // 登録
            messageGroup.Add( id , key );
        }
        command.Next();
    }

    /// <summary>
    /// ナビメッシュの再生成
    /// </summary>
    private void _CommandNavBake( WorkCommand command )
    {
        // The nav mesh rebuild is requested, and the script moves on in the same pass.
        MissionUnitility.BuildNavMesh();
        command.Next();
    }

    /// <summary>
    /// トークイベントの再生
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandTalkEvent( WorkCommand command )
    {
        string              value;
        DataTableTalkEvent.ID id;

        // Parameter 0 names the talk event. Parameter 1 is read as a flag and passed inverted, so
        // true there sends false to TalkEvent.
        if (command.CommandParam( 0, out value )
            && Enum.TryParse<DataTableTalkEvent.ID>(value, out id))
        {
            var next = command.CommandBoolean(1);
            MissionUnitility.TalkEvent(id, !next);
        }

        // The script advances only when no talk event is running. There is no isInitialized guard
        // here, so each pass spent waiting repeats the TalkEvent request.
        if ( !MissionUnitility.IsTalkEvent() )
        {
            command.Next();
        }
    }

    /// <summary>
    /// リアルタイムカットインの再生
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandRealtimeCutin( WorkCommand command )
    {
        string              value;
        DataTableRealTimeCutIn.ID id;

        // isInitialized makes the cut-in start only on the first pass; later passes only poll
        // whether it has finished.
        if (!command.isInitialized
            && command.CommandParam( 0, out value )
            && Enum.TryParse<DataTableRealTimeCutIn.ID>(value, out id))
        {
            MissionUnitility.RealtimeCutinEvent( id );
            command.isInitialized   = true;
        }

        // While the cut-in is still playing, Next is withheld and the script waits on this
        // command.
        if ( !MissionUnitility.IsRealtimeCutinEvent() )
        {
            command.Next();
        }
    }

    private void _CommandTutorial( WorkCommand command )
    {
        string              value;
        DataTableTutorialPage.ID id;

        if( command.CommandParam( 0 , out value )
            && Enum.TryParse<DataTableTutorialPage.ID>(value, out id ) )
        {
            // The tutorial page id is sent as the int payload of an InGame_Tutorial message. An
            // unparsable page name sends nothing, and the script still advances.
            CartridgeBase<GameManager>.Instance.Send
            (
                new GameManagerMessage.Packet( DataTableMessage.ID.InGame_Tutorial ,(int)id )
            );
        }
        command.Next();
    }

    /// <summary>
    /// エネミー視点にしないと名前が出ないエネミーを
    /// 子供のようにスクリプト側で死亡したら視点をエネミーに戻す
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandFinishEnemy( WorkCommand command )
    {
        Actor  enemy   = command.CommandActor( 0 );
        int groupID = command.CommandParamInt( 1 );

        if(enemy != null)
        {
            // Each entry pairs the actor's unique id with the group id from parameter 1.
            pickupActorInfo     pickupData  = new pickupActorInfo( enemy.actorUniqID , groupID );

            // The Contains check before Add keeps an equal entry from being added twice.
            if(!pickupActor.Contains(pickupData))
            {
                pickupActor.Add( pickupData );
            }
        }

        command.Next();
    }

    /// <summary>
    /// 指定のアクターに対してボスゲージを表示開始
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandBossUI( WorkCommand command )
    {
        // Parameter 1 is read as text and passed with the actor to the boss gauge tracker.
        Actor  enemy   = command.CommandActor( 0 );
        string txID    = command.CommandParamText( 1 );

        if( enemy != null )
        {
            CartridgeBase<BattleUIManager>.Instance.bossGroupPane.RequestTrackBoss(enemy, txID);
            bossActor.Add( enemy );

            //削除タイマを無効化
            bossActorTimer = 0.0f;
        }
        command.Next();
    }
    /// <summary>
    /// 最終ボスに対してボスゲージを表示開始
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandLastBossUI( WorkCommand command )
    {
        Actor  enemy   = command.CommandActor( 0 );
        string txID    = command.CommandParamText( 1 );

        // 頭が最終ボスの本体であることは保障されているので、頭に対してだけゲージを出す
        if ( enemy != null )
        {
            // If the given actor's brain is the last boss body, the gauge is redirected to its
            // head actor; any other actor keeps the gauge itself.
            var ebd = enemy.brain.brainClass as AIEnemyBossLastBody;
            if ( ebd != null )
            {
                enemy = ebd.HeadActor;
            }
        }

        // This second null check also covers a body whose HeadActor is null, in which case no
        // gauge is shown.
        if ( enemy != null )
        {
            CartridgeBase<BattleUIManager>.Instance.bossGroupPane.RequestTrackBoss(enemy, txID);
            bossActor.Add( enemy );

            //削除タイマを無効化
            bossActorTimer = 0.0f;
        }
        command.Next();
    }
    /// <summary>
    /// 最終ボスに対してボスゲージを表示開始
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandLastBossEyeLUI( WorkCommand command )
    {
        Actor  enemy   = command.CommandActor( 0 );
        string txID    = command.CommandParamText( 1 );

        // 左目が最終ボスの本体であることは保障されているので、左目対してだけゲージを出す
        if ( enemy != null )
        {
            var ebd = enemy.brain.brainClass as AIEnemyBossLastBody;
            if ( ebd != null )
            {
                // Same redirection as the head variant, but to the body's left-eye actor.
                enemy = ebd.EyeLActor;
            }
        }

        if ( enemy != null )
        {
            CartridgeBase<BattleUIManager>.Instance.bossGroupPane.RequestTrackBoss(enemy, txID);
            bossActor.Add( enemy );

            //削除タイマを無効化
            bossActorTimer = 0.0f;
        }
        command.Next();
    }
    /// <summary>
    /// 最終ボスに対してボスゲージを表示開始
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandLastBossEyeRUI( WorkCommand command )
    {
        Actor  enemy   = command.CommandActor( 0 );
        string txID    = command.CommandParamText( 1 );

        // 右目が最終ボスの本体であることは保障されているので、右目に対してだけゲージを出す
        if ( enemy != null )
        {
            var ebd = enemy.brain.brainClass as AIEnemyBossLastBody;
            if ( ebd != null )
            {
                // Same redirection, to the right-eye actor.
                enemy = ebd.EyeRActor;
            }
        }

        if ( enemy != null )
        {
            CartridgeBase<BattleUIManager>.Instance.bossGroupPane.RequestTrackBoss(enemy, txID);
            bossActor.Add( enemy );

            //削除タイマを無効化
            bossActorTimer = 0.0f;
        }
        command.Next();
    }

    /// <summary>
    /// BossUIの削除
    /// </summary>
    /// <param name="command">実行するコマンド</param>
    private void _CommandBossUIClear( WorkCommand command )
    {
        // Clears the UI gauges and the tracked list together, so the two stay in step.
        CartridgeBase<BattleUIManager>.Instance.bossGroupPane.ClearTrackedBosses();
        bossActor.Clear();
        bossActorTimer  = -1.0f;    //タイマUpdateを止める
        command.Next();
    }

    /// <summary>フェード用の時間取得</summary>
    /// <param name="fadeTime">スクリプト値</param>
    /// <returns>フェード用の時間</returns>
    private static float _BGMFadeTime( int fadeTime )
    {
        // The script value is taken directly as seconds; for example, 3 becomes 3.0f.
        return fadeTime;
    }
    /// <summary>
    /// BGM再生
    /// </summary>
    /// <param name="bgmId">BGM</param>
    /// <param name="fadeTime">フェード時間(秒)</param>
    /// <returns>true : 再生確認完了</returns>
    private static bool _BGMPlay( DataTableBGM.ID bgmId , float fadeTime )
    {
        // There are three cases. If a BGM is already playing, it is faded into the new one with
        // fadeTime passed for both fades. If the sound player is still loading, false is returned.
        // Otherwise the new BGM starts from its table id with no fade.
        if( CartridgeBase<SoundPlayerGF>.Instance.IsPlayingMostRecentlyStartedBGM() )
        {
            CartridgeBase<SoundPlayerGF>.Instance.RequestFadeMostRecentlyStartedBGMIntoNextBGM
            (
                fadeTime ,
                bgmId ,
                fadeTime
            );
        }else
        if (CartridgeBase<SoundPlayerGF>.Instance.IsLoading)
        {
            // BGM読み込み中なら処理を見送りに戻す
            return false;
        }else
        {
            CartridgeBase<SoundPlayerGF>.Instance.PlayBGMFromTableID(
                bgmId
            );
        }
        return true;
    }

    private void _CommandBGMPlay( WorkCommand command )
    {
        string value;
        DataTableBGM.ID bgmId;
        if(command.CommandParam( 0 , out value ) &&
            System.Enum.TryParse<DataTableBGM.ID>( value , out bgmId ) )
        {
            // Parameter 1 is the fade time, as a whole number of seconds.
            float    fadeTime    = _BGMFadeTime( command.CommandParamInt( 1 ) );

            // False means the sound player is loading. Returning without Next retries on the next
            // pass, while an unparsable BGM name skips playback and advances.
            if(!_BGMPlay( bgmId , fadeTime ))
            {
                return;
            }
        }
        command.Next();
    }
    private void _CommandBGMDefault( WorkCommand command )
    {
        DataTableBGM.ID        id  = MissionUnitility.GetDefaultBGM();
        // With no default BGM nothing is played and the command advances.
        if(id == DataTableBGM.ID.NONE)
        {
            command.Next();
            return;
        }

        // Only parameter 1 is read here; the track always comes from the mission default.
        float    fadeTime    = _BGMFadeTime( command.CommandParamInt( 1 ) );

        if(!_BGMPlay( id , fadeTime ))
        {
            return;
        }

        command.Next();
    }

    private void _CommandBGMPlayMission( WorkCommand command )
    {
        // Parameter 0 indexes the current mission's bgmList. An out-of-range value plays nothing
        // and advances; for example, index 2 with a list of length 2 is skipped.
        int                     index   = command.CommandParamInt( 0 );
        float    fadeTime    = _BGMFadeTime( command.CommandParamInt( 1 ) );

        DataTableMission table   = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableMission>();
        // The mission is the one GameManager is currently playing, not one named by the script.
        DataTableMission.ID missionId    = CartridgeBase<GameManager>.Instance.PlayMissionID;
        // ミッションのテーブルから指定のBGMを取ってくる
        DataTableMission.DataPack   pack    = table.Data( missionId );
        if( 0 <= index && index < pack.bgmList.Length )
        {
            // 公開
            if(!_BGMPlay( ( DataTableBGM.ID )pack.bgmList[index] , fadeTime ))
            {
                return;
            }
        }
        command.Next();
    }

    private void _CommandVoiceGroupBegin( WorkCommand command )
    {
        // Starts a voice group: a fresh MissionTalkData is placed on the group, and the voice
        // commands that follow add ids to it until _CommandVoiceGroupEnd.
        command.group.talkData              = new MissionTalkData();

        int                     priority    = command.CommandParamInt( 0 );
        command.group.talkData.priority     = priority;

        // Any nonzero parameter 1 makes the group interrupt current talk instead of queueing
        // behind it.
        command.group.talkDataInterrupt     = command.CommandParamInt(1) != 0;

        command.Next();
    }
    private void _CommandVoiceGroupEnd( WorkCommand command )
    {
        var interrupt   = command.group.talkDataInterrupt;

        MissionTalkData         talkData    = command.group.talkData;
        MissionTalkSystem       talkSys     = MissionUnitility.TalkSystem();


        if(interrupt)
        {
            // The interrupt flag from _CommandVoiceGroupBegin decides whether the data interrupts
            // the talk system or is requested normally.
            talkSys.Interrupt( talkData );
        }else
        {
            talkSys.Request( talkData );
        }
        // Clearing both fields means the next group starts from a clean state.
        command.group.talkData              = null;
        command.group.talkDataInterrupt     = false;
        command.Next();
    }

    private void _CommandVoice( WorkCommand command )
    {
        string value;
        DataTableVoicedStatement.ID id = DataTableVoicedStatement.ID.NONE;

        // talkData is used without a null check, so this command must run between
        // _CommandVoiceGroupBegin and _CommandVoiceGroupEnd.
        MissionTalkData         talkData    = command.group.talkData;

        if(command.CommandParam( 0 , out value ))
        {
            if(System.Enum.TryParse<DataTableVoicedStatement.ID>( value , out id ))
            {
                // An unknown statement name is logged and left out of the group, and the script
                // still advances.
                talkData.id.Add( id );
            }else
            {
                Debug.LogError( "DataTableVoicedStatementに[" + value + "]が登録されていません" );
            }
        }
        command.Next();
    }

    private void _CommandVoiceActiveBuddy( WorkCommand command )
    {
        string value;
        DataTableVoiceBuddyUsed.ID id = DataTableVoiceBuddyUsed.ID.NONE;
        DataTableVoicedStatement.ID voice = DataTableVoicedStatement.ID.NONE;

        MissionTalkData         talkData    = command.group.talkData;


        if(command.CommandParam( 0 , out value ))
        {
            if(System.Enum.TryParse<DataTableVoiceBuddyUsed.ID>( value , out id ))
            {
                DataTableVoiceBuddyUsed.DataPack        pack    = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableVoiceBuddyUsed>().Data( id );
                BuddyType                               buddy   = CartridgeBase<GameManager>.Instance.activeBuddy;

                // The active buddy picks which column of the pack supplies the statement id; any
                // other buddy type leaves voice as NONE.
                switch(buddy)
                {
                    case BuddyType.A:
                        voice   = (DataTableVoicedStatement.ID)pack.idIyo;
                        break;
                    case BuddyType.B:
                        voice   = (DataTableVoicedStatement.ID)pack.idHagane;
                        break;
                    case BuddyType.C:
                        voice   = ( DataTableVoicedStatement.ID )pack.idKomimi;
                        break;
                }

                // A NONE result adds nothing, so the group simply has no line for that buddy.
                if(voice != DataTableVoicedStatement.ID.NONE)
                {
                    talkData.id.Add( voice );
                }
            }
        }
        command.Next();
    }

    private void _CommandMissionWin( WorkCommand command )
    {
        // Sets the mission state to WIN, then advances.
        MissionUnitility.MissionState( MissionSystem.MISSION_STATE.WIN );
        command.Next();
    }
    private void _CommandMissionLose( WorkCommand command )
    {
        // Sets the mission state to LOSE, then advances.
        MissionUnitility.MissionState( MissionSystem.MISSION_STATE.LOSE );
        command.Next();
    }

    private void _CommandMissionSendMessage( WorkCommand command )
    {
        string str;
        command.CommandParam( 0 , out str );

        DataTableMessage.ID             id  = DataTableMessage.ID.NONE;

        // Next is called only after a successful parse, so a missing or unknown message name keeps
        // the script on this command.
        if(System.Enum.TryParse<DataTableMessage.ID>( str , out id ))
        {
            GameManager.Instance.Send( new GameManagerMessage.Packet( id ) );
            command.Next();
        }
    }

    private void _CommandEnemySummon( WorkCommand command )
    {
        Actor  enemy       = command.CommandActor( 0 );
        int child       = command.CommandParamInt( 1 );

        // 召喚できる敵（ボス・隊長）に、指定したウェーブの召喚を頼む
        if ( enemy != null && enemy.brain != null && enemy.brain.brainClass is IAIEnemySummon summoner )
        {
            summoner.RequestSummon( child );
        }

        command.Next();
    }

    /// <summary> カメラと対象の距離を補間します </summary>
    /// <param name="command">コマンド引数</param>
    private void _CommandSetCameraDistance( WorkCommand command )
    {
        // The duration in parameter 1 is optional; a blank value is treated as "0".
        var durationString = command.CommandParamString( 1 );
        if ( string.IsNullOrWhiteSpace( durationString ) )
        {
            durationString = "0";
        }

        // A distance that fails to parse is logged and skipped, and the script advances without
        // touching the camera.
        if ( !float.TryParse( command.CommandParamString( 0 ), out var distance) )
        {
            Debug.LogError( $"CMD_SET_CAM_DIST: Bad distance parameter: {command.CommandParamString( 0 )}" );
            command.Next();
            return;
        }

        if ( !float.TryParse( durationString, out var duration) )
        {
            Debug.LogError( $"CMD_SET_CAM_DIST: Bad interpolation duration parameter: {durationString}" );
            command.Next();
            return;
        }

        // The camera change is sent as a packet with the target distance and interpolation
        // duration.
        InGameCamera.SendSetCameraDistancePacket( distance, duration );

        command.Next();
    }

}
