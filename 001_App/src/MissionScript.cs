/*
 * Runs a mission script as a set of command groups that advance side by side, each stepping
 * through its own list of commands. Setup turns the serialized MissionScriptData into
 * WorkScriptCommand, WorkCommandGroup and WorkCommand objects. Each Update first handles the boss
 * gauge timer and the pickup actors whose defeat returns the camera. It then gives the active
 * command of every unfinished group one call through commandTable, indexed by the COMMAND value
 * parsed from the command's string. A command moves its group forward by calling Next, and
 * condition checks are looked up by position in ifTable. Conditions that wait for game messages
 * register in waitRecvMessage or waitRecvMessageGroup, and OnRecvMessage marks and removes them
 * when a matching message arrives.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using App;
using App.AIEnemy;
using App.ActorCartridge;
using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

/// <summary>ミッションスクリプト</summary>
public partial class    MissionScript
{

    #region コマンドテーブル
    /// <summary>
    /// コマンドテーブルに格納する型
    /// </summary>
    /// <param name="command">実行中のコマンド情報</param>
    private delegate void           CommandExecute( WorkCommand command );
    /// <summary>ミッションスクリプトコマンド一覧</summary>
    public enum  COMMAND
    {
        /// <summary>
        /// Member order is the lookup index into commandTable, so a new command must go at the same
        /// position in both the enum and the table.
        /// </summary>
        CMD_END,

        CMD_NULL,

        CMD_CLOG,               // $(param1,str)   // 一時 ログ出力
        CMD_WAIT,
        CMD_NOWAIT,

        CMD_LABEL,              // $(param1,str) // ジャンプ用ラベル

        CMD_IF_THROUGH,         // $(param1,if)  // 条件をチェックして実行 満たしていないなら進む
        CMD_IF_STOP,            // $(param1,if)  // 条件をチェックして実行 満たしていないなら停止
        CMD_IF_GOTO,            // $(param1,if) $(param2,str) // 条件をチェックして実行 満たしていないなら次へ　指定ラベルへジャンプ

        CMD_JUMP,               // $(param1,str)   // 指定ラベルへジャンプ

        CMD_ACTIVE,             // $(param1,name) $(param2,active) // 敵の AI をスイッチ オフが渡された場合は安全フラグをONにする
        CMD_OBJ_ACTIVE,             // $(param1,obj) $(param2,active) // オブジェクトの Active スイッチ

        CMD_MESSAGE_GROUP,      // $(param1,str) $(param2,messageType) メッセージを登録する ( ここで登録する )

        CMD_NAV_BAKE,           // ナビメッシュをビルドする ( これで事足りるはず王子 )

        CMD_TALK_EVENT,         // $(param1,talkEvent) : 指定のトークイベント実行を開始する
        CMD_REALTIMECUTIN,      // $(param1,realtimeCutin) : 指定のリアルタイムカットインを開始する
        CMD_TUTORIAL,           // $(param1,tutorial) : 指定のチュートリアルを表示

        CMD_BOSS,               // $(param1,name) $(param2,th-text) //BossUI 開始
        CMD_LAST_BOSS,          // $(param1:str, 最終ボスのポジション名) $(param2:th-text) 最終ボスのBossUI HPバー/表示。最終ボスが複数体で構成されている場合は、HeadActorと共用のND。
        CMD_LAST_BOSS_EYE_L,     // $(param1:str, 最終ボスのポジション名) $(param2:th-text) 最終ボスのBossUI HPバー/表示。最終ボスが複数体で構成されている場合は、EyeLActorと共用のND。
        CMD_LAST_BOSS_EYE_R,     // $(param1:str, 最終ボスのポジション名) $(param2:th-text) 最終ボスのBossUI HPバー/表示。最終ボスが複数体で構成されている場合は、EyeRActorと共用のND。
        CMD_BOSS_CLEAR,         //                //BossUI 停止
        CMD_FINISH_ENEMY,       // $(param1,name) //倒したら視点モデルを本人に 戻す

        CMD_BGM_PLAY,           // $(decimal #param1:DataTableBGM.ID)   // BGMを再生
        CMD_BGM_DEFAULT,        // ミッションに登録されているデフォルトのBGM再生
        CMD_BGM_PLAY_MISSION,   // $(decimal #param1:index) ミッションに登録されているBGMを再生

        CMD_VOICE_GROUP_BEGIN,  // $(param1,priority) 音声セットの開始
        CMD_VOICE_GROUP_END,    // 音声セットの終了

        CMD_VOICE,              // $(param1,id) ボイスの登録

        CMD_VOICE_ACTIVE_BUDDY, // $(param1,id) アクティブバディによる登録

        MSN_WIN,                // ミッション成功
        MSN_LOSE,               // ミッション失敗

        MSN_SEND_MESSAGE,       // $(param1,messageId) メッセージの送信

        CMD_EN_SUMMON,          // $(param1,en-name) $(param2,child-name) 子召喚

        CMD_SET_CAM_DIST,       // $(float #param1:float) $(float #param2:float) 距離を指定した秒数で補間する
    }
    #endregion

    /// <summary>スクリプトの記述</summary>
    private MissionScriptData                   data;
    /// <summary>加工済スクリプト</summary>
    private WorkScriptCommand                   work;
    /// <summary>コマンドテーブル</summary>
    private List<CommandExecute>                commandTable;
    /// <summary>条件判定テーブル</summary>
    private List<IfExecute>                     ifTable;

    /// <summary>
    /// One actor whose defeat should return the camera. A groupID of 0 means the actor stands
    /// alone; with a nonzero ID, the switch waits until no other listed entry shares that ID.
    /// </summary>
    private class pickupActorInfo
    {
        public pickupActorInfo()
        {
            _actorUniqueID  = -1;
            _groupID        = 0;
        }

        public pickupActorInfo( int uniqueID , int groupID = 0 )
        {
            _actorUniqueID  = uniqueID;
            _groupID        = groupID;
        }

        public override bool Equals( object obj )
        {
            pickupActorInfo    item = obj as pickupActorInfo;
            if(item == null)
            {
                return false;
            }else
            {
                // Equality compares the actor ID only, so two entries for the same actor in
                // different groups count as equal.
                return _actorUniqueID == item._actorUniqueID;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ;
        }


        public  int             _actorUniqueID;
        public  int             _groupID;
    }
    /// <summary>
    /// Update walks this list from back to front every frame, and it shrinks as listed actors
    /// vanish or die.
    /// </summary>
    private List<pickupActorInfo>                  pickupActor     = new List<pickupActorInfo>( 32 );
    /// <summary>
    /// Actors whose HP the boss gauge timer in Update watches. A null entry counts as defeated.
    /// </summary>
    private List<Actor>                       bossActor       = new List<Actor>( 2 );
    /// <summary>
    /// Counts seconds once every listed boss is down. A negative value turns the check off until
    /// the timer is set back to 0 or above.
    /// </summary>
    private float                       bossActorTimer  = 0.0f;

    /// <summary>メッセージを受け取って発火するコマンドのキャッシュ</summary>
    private List<WorkCommand>  waitRecvMessage = new List<WorkCommand>( 32 );
    /// <summary>グループメッセージを受け取って発火するコマンドのキャッシュ</summary>
    private List<WorkCommand>  waitRecvMessageGroup = new List<WorkCommand>( 32 );

    /// <summary>メッセージグループのシステム。OnRecvMessage時にはこのシステムを通してメッセージの処理を行う</summary>
    private Dictionary<DataTableMessage.ID,string> messageGroup = new Dictionary<DataTableMessage.ID, string>( 8 );

    #region Setup
    /// <summary>コンストラクタ</summary>
    public MissionScript()
    {
        // The tables depend on no script data, so they are built here before Setup supplies any.
        SetupCommandTable();
    }
    /// <summary>スクリプトの初期化</summary>
    /// <param name="scripts">スクリプトオブジェクト</param>
    public void                           Setup( MissionScriptableObject scripts )
    {
        // Setup must run before Update, because UpdateScriptCommand reads work.commandGroups
        // without a null check.
        data    = scripts.data;
        work    = new WorkScriptCommand();
        work.Setup( scripts.data.commands );
    }
    #endregion

    /// <summary>メッセージを受け取った。チェック⇒実行チェック⇒実行なら状態を更新する。</summary>
    /// <param name="packet">受け取ったメッセージ</param>
    public void OnRecvMessage( GameManagerMessage.Packet packet )
    {
        // Every waiting zone-event command sees the packet first. Fired commands are then removed
        // in a second, backward pass, so RemoveAt never shifts an entry that has not been checked
        // yet.
        foreach( var work in waitRecvMessage )
        {
            work.OnRecvMessage( packet );
        }
        for( int i = waitRecvMessage.Count - 1 ; i >= 0 ; --i )
        {
            if(waitRecvMessage[i].isOnEvent)
            {
                waitRecvMessage.RemoveAt( i );
            }
        }

        // Only packets whose ID has a name registered in messageGroup reach the group waiters; any
        // other packet stops here.
        string messageName  = GetGroupMessage( packet );
        if(messageName == null)
        {
            return;
        }

        foreach( var work in waitRecvMessageGroup )
        {
            // Index 1 is passed, so each waiter compares the group name with its own param1. An
            // empty param1 falls back to the InGameEvent_MissionScript name.
            work.OnRecvMessageSimple( messageName , 1 );
        }
        for( int i = waitRecvMessageGroup.Count - 1 ; i >= 0 ; --i )
        {
            if(waitRecvMessageGroup[i].isOnEvent)
            {
                waitRecvMessageGroup.RemoveAt( i );
            }
        }
    }

    /// <summary>デフォルトで再生するBGM取得</summary>
    /// <returns>デフォルトで再生するBGM</returns>
    public DataTableBGM.ID      GetDefaultBGM()
    {
        if( data != null )
        {
            // The header stores the ID as a plain int, which is cast straight to the enum.
            return ( DataTableBGM.ID )data.header.bgmId;
        }else
        {
            return DataTableBGM.ID.NONE;
        }
    }

    /// <summary>メッセージ取得</summary>
    /// <param name="packet">エベント</param>
    /// <returns>アクティブになるメッセージ</returns>
    private string  GetGroupMessage( GameManagerMessage.Packet packet )
    {
        try
        {
            // A missing key becomes null, and OnRecvMessage reads null as "no group message".
            return messageGroup[packet.id];
        }catch(KeyNotFoundException)
        {
            return null;
        }
    }

    /// <summary>
    /// コマンドテーブルをセットアップします
    /// </summary>
    private void    SetupCommandTable()
    {
        // UpdateCommand indexes this list by (int)COMMAND, so the order must match the enum
        // exactly; both hold 35 entries.
        commandTable = new List<CommandExecute>()
        {
            _CommandEnd,
            _CommandNull,
            _CommandCLog,

            _CommandWait,                       // $(param1,life)
            _CommandNoWait,                     // $(param1,life)

            _CommandLabel,                      // $(param1,str) ラベル
            _CommandIfThrough,                  // 条件OKしたら次へ他なら停止
            _CommandIfStop,                     // 条件OKしたら停止他なら次へ
            _CommandIfGoto,                     // 条件OKしたら次へ他なら指定ラベル
            _CommandJump,                       // 指定ラベルへジャンプ

            _CommandActive,                     // $(param1,enemy) $(param2,Bool)
            _CommandObjActive,                  // $(param1,name)  $(param2,Bool)

            _CommandMessageGroup,               // メッセージラベル
            _CommandNavBake,                    // ナビメッシュビルド

            _CommandTalkEvent,                  // Talk-Eventの開始
            _CommandRealtimeCutin,              // Realtime-Cutinの開始
            _CommandTutorial,                   // 任意のチュートリアル表示

            _CommandBossUI,                //$(param1,enemy) $(param2,th-text)BossUI 開始
            _CommandLastBossUI,            // $(param1,str:最終ボスのポジション名) $(param2,th-text) 最終ボスのBossUI HPバー/表示。最終ボスが複数体で構成されている場合は、HeadActorと共用のND。
            _CommandLastBossEyeLUI,        // $(param1,str:最終ボスのポジション名) $(param2,th-text) 最終ボスのBossUI HPバー/表示。最終ボスが複数体で構成されている場合は、EyeLActorと共用のND。
            _CommandLastBossEyeRUI,        // $(param1,str:最終ボスのポジション名) $(param2,th-text) 最終ボスのBossUI HPバー/表示。最終ボスが複数体で構成されている場合は、EyeRActorと共用のND。
            _CommandBossUIClear,           // BossUI 停止

            _CommandFinishEnemy,                // 倒したら視点モデルを本人に戻す

            _CommandBGMPlay,                    // DataTableBGM.MissionID.All BGMを再生
            _CommandBGMDefault,                 // デフォルトのBGMを再生 スキップボタン対応
            _CommandBGMPlayMission,             // DataTableMissionに登録されているIDIndexのBGMを再生

            _CommandVoiceGroupBegin,            //$(param1,priority)音声セットの開始
            _CommandVoiceGroupEnd,              //音声セットの終了

            _CommandVoice,                      //$(param1,id)ボイスの登録

            _CommandVoiceActiveBuddy,           //$(param1,id)ボイスの登録

            _CommandMissionWin,                 // ミッションの終了
            _CommandMissionLose,                // ミッションの終了

            _CommandMissionSendMessage,

            _CommandEnemySummon,                // 子召喚

            _CommandSetCameraDistance,          // カメラと対象の距離を設定
        };

        // Entries line up by position with IF_CMD. IF_GROUP_RATIO has no check of its own and maps
        // to _IfCommandTrue, so it always passes.
        ifTable = new List<IfExecute>()
        {
            _IfCommandFalse,
            _IfCommandTrue,

            _IfCommandExistEnemy,
            _IfCommandNotExistEnemy,

            _IfCommandHostile,

            _IfCommandHPRatioLE,
            _IfCommandHPRatioGE,

            _IfCommandLastBossHPRatioLE,
            _IfCommandLastBossHPRatioGE,

            _IfCommandTrue,                     // IF_GROUP_RATIO

            _IfCommandZoneEvent,

            _IfCommandRecvMessageGroup,

            _IfCommandAreaInner,

            _IfCommandRevive,

            _IfCommandFadeWait,
        };
    }

    #region 扱いやすい派生型
    /// <summary>実行用に加工したスクリプトファイル</summary>
    public class WorkScriptCommand
    {
        /// <summary>リソースリスト</summary>
        private List<MissionScriptCommandGroup>                          res;
        /// <summary>
        /// Holds one WorkCommandGroup per serialized group, in the same order. UpdateScriptCommand
        /// steps through them in that order on each call.
        /// </summary>
        public List<WorkCommandGroup>      commandGroups;

        /// <summary>初期化</summary>
        /// <param name="_commands">コマンドグループ一覧</param>
        public void Setup( List<MissionScriptCommandGroup> _commands )
        {
            res         = _commands;

            commandGroups   = new List<WorkCommandGroup>();
            foreach(var item in _commands)
            {
                WorkCommandGroup    group   = new WorkCommandGroup();
                group.Setup( item );
                commandGroups.Add( group );
            }
        }
    }

    /// <summary>ミッションスクリプト1行分に相当の情報</summary>
    public class WorkCommandGroup
    {
        private MissionScriptCommandGroup                               res;
        public List<WorkCommand>           commands;
        /// <summary>
        /// Index of the active command. It is -1 once the group has run past its last command, or
        /// from the start if the group has no commands.
        /// </summary>
        private int                         cursor      = 0;
        public float                        timer        { get{ return fTimer; } }
        /// <summary>
        /// fTimer and iCounter go back to 0 whenever the cursor moves, whether by NextCommand or
        /// JumpCommand.
        /// </summary>
        private float                       fTimer      = 0.0f;
        public int                          counter      { get{ return iCounter; } }
        private int                         iCounter    = 0;

        public bool                         talkDataInterrupt = false;
        public MissionTalkData              talkData;

        /// <summary>初期化</summary>
        /// <param name="_group">コマンドグループ</param>
        public void Setup( MissionScriptCommandGroup _group )
        {
            res         = _group;

            commands    = new List<WorkCommand>();
            foreach(var command in _group.commands)
            {
                WorkCommand workCommands    = new WorkCommand();
                workCommands.Setup( command );
                // Each command keeps a back-reference to the group that owns it.
                workCommands.group     = this;
                commands.Add( workCommands );
            }
            // A group with no commands starts finished at -1, so ActiveCommand never indexes an
            // empty list.
            cursor      = ( commands.Count > 0 ) ? 0 : -1;

            fTimer      = 0.0f;
            iCounter    = 0;

            talkDataInterrupt = false;
            talkData    = null;
        }

        /// <summary>現在のコマンド</summary>
        /// <returns>有効なコマンド</returns>
        public WorkCommand                  ActiveCommand()
        {
            // Assumes the cursor is a valid index. UpdateCommandGroup checks IsEnd first, because
            // a finished group holds -1.
            return commands[cursor];
        }

        /// <summary>一行分のコマンド完了時に通知</summary>
        public void                         NextCommand()
        {
            // Example: with 3 commands, cursor 2 becomes 3, and Count 3 <= 3 ends the group at -1.
            // Otherwise the new command's flags are cleared now, and it first runs on the next
            // Update.
            ++cursor;
            fTimer      = 0.0f;
            iCounter    = 0;

            if(commands.Count <= cursor)
            {
                cursor  = -1;
            }else
            {
                ActiveCommand().Initialize();
            }
        }

        /// <summary>指定ラベルへジャンプ</summary>
        /// <param name="label">ラベル名</param>
        /// <returns>false ラベルが見つからなかった</returns>
        public bool                         JumpCommand( string label )
        {
            // Searches from the top and takes the first command whose label matches. Only
            // CMD_LABEL commands get a label in Setup; all other commands keep null.
            int i = 0;
            foreach(var item in commands)
            {
                if(item.label == label)
                {
                    cursor      = i;
                    fTimer      = 0.0f;
                    iCounter    = 0;

                    ActiveCommand().Initialize();
                    return true;
                }else
                {
                    ++i;
                }
            }

            // On a miss, the cursor, timer and counter stay as they were.
            return false;
        }

        /// <summary>終了判定</summary>
        /// <returns>true 終了</returns>
        public bool               IsEnd()
        {
            return cursor < 0;
        }
    }

    /// <summary>ミッションスクリプトの1コマンドを表現</summary>
    public class WorkCommand
    {
        /// <summary>初期値</summary>
        private COMMAND                     command     = COMMAND.CMD_NULL;
        /// <summary>リソース</summary>
        private MissionScriptCommand                    res;
        /// <summary>対象</summary>
        private WorkActorInfo               actorInfo   = new WorkActorInfo();
        private IF_CMD                      ifCommand;

        public MissionScript.WorkCommandGroup group;

        public string                       label;

        /// <summary>
        /// Set by Next and read by UpdateCommandGroup after the handler returns; Initialize clears
        /// it again.
        /// </summary>
        public bool isNext { get; private set; }
        /// <summary>
        /// Lets a message-waiting condition register itself only once per run of this command. It
        /// has a public setter so the condition handlers can mark it.
        /// </summary>
        public bool isInitialized { get; set; }

        /// <summary>
        /// Set by the OnRecvMessage methods when a matching message arrives. It stays true until
        /// Initialize clears it.
        /// </summary>
        public bool                         isOnEvent { get; private set; }

        /// <summary>初期化</summary>
        /// <param name="_command">コマンド</param>
        public void Setup( MissionScriptCommand _command )
        {
            res     = _command;
            // Parsing here also caches the command. A label command records its first parameter as
            // its jump target.
            COMMAND cmd = Command();
            if( COMMAND.CMD_LABEL == cmd )
            {
                string labelStr;
                if(CommandParam(0, out labelStr))
                {
                    label   = labelStr;
                }
            }
        }

        /// <summary>
        /// Called when the cursor lands on this command through NextCommand or JumpCommand. A
        /// group's first command is not initialized this way and relies on its flags starting out
        /// false.
        /// </summary>
        public void Initialize()
        {
            isNext          = false;
            isInitialized   = false;
            isOnEvent       = false;
        }

        /// <summary>進行フラグ</summary>
        public void Next()
        {
            isNext  = true;
        }

        /// <summary>登録されているコマンドを取得します</summary>
        /// <returns>コマンド。登録がないか存在しない値が指定されている場合はCMD_NULLが渡される</returns>
        public COMMAND              Command()
        {
            // CMD_NULL doubles as the not-yet-parsed marker. Only successful parses are cached, so
            // an unknown string is parsed again on every call.
            if(command != COMMAND.CMD_NULL)
            {
                return command;
            }

            // Enum.TryParse also accepts numeric text, and IsDefined rejects any number that no
            // member holds.
            if( Enum.TryParse<COMMAND>( res.commandStr , out command ) &&
                Enum.IsDefined( typeof(COMMAND) , command ) )
            {
                return command;
            }else
            {
                command = COMMAND.CMD_NULL;
                return COMMAND.CMD_NULL;
            }
        }

        public IF_CMD                        IfCommand( int offset = 0 )
        {
            // Reads the condition name at params[offset] and reuses any nonzero result on later
            // calls. IF_FALSE is 0, so it is parsed again each time.
            if(ifCommand != 0)
            {
                return ifCommand;
            }

            if( Enum.TryParse<IF_CMD>( res.commandParams[offset] , out ifCommand ) &&
                Enum.IsDefined( typeof(IF_CMD) , ifCommand ) )
            {
                return ifCommand;
            }else
            {
                return IF_CMD.IF_FALSE;
            }
        }
        /// <summary>指定パラメータを取得</summary>
        /// <param name="_n">指定パラメータ</param>
        /// <returns>取得時true 未取得false</returns>
        public bool                         CommandBoolean( int n )
        {
            // An index past the end gives false. bool.TryParse ignores case, so "true" and "TRUE"
            // both set flg through the parse itself; any other text leaves it false.
            const string strTRUE    = "TRUE";
            bool flg        = false;
            if( ( res.commandParams.Count > n ) &&
                !bool.TryParse( res.commandParams[n] , out flg ) &&
                res.commandParams[n] == strTRUE )
            {
                flg = true;
            }

            return flg;
        }
        /// <summary>指定パラメータを取得</summary>
        /// <param name="_n">指定パラメータ</param>
        /// <returns>取得時true 未取得false</returns>
        public string                       CommandParamString( int n )
        {
            // A negative or past-the-end index gives null.
            if(n < 0 || res.commandParams.Count <= n)
            {
                return null;
            }else
            {
                return res.commandParams[n];
            }
        }
        /// <summary>指定パラメータを取得</summary>
        /// <param name="_n">指定パラメータ</param>
        /// <returns>取得時true 未取得false</returns>
        public bool                         CommandParam( int n , out int value )
        {
            // A missing or non-numeric parameter returns false with value 0.
            if(res.commandParams.Count <= n)
            {
                value   = 0;
                return false;
            }else
            {
                return int.TryParse(res.commandParams[n], out value );
            }
        }
        /// <summary>指定パラメータを取得</summary>
        /// <param name="_n">指定パラメータ</param>
        /// <returns>取得時true 未取得false</returns>
        public bool                         CommandParam( int n , out string str )
        {
            if(n < 0 || res.commandParams.Count <= n)
            {
                str = null;
                return false;
            }

            str     = res.commandParams[n];

            // An empty parameter counts as not supplied, although str is still set to the empty
            // string.
            if(string.IsNullOrEmpty(str))
            {
                return false;
            }else
            {
                return true;
            }
        }

        /// <summary>指定パラメータを取得</summary>
        /// <param name="_n">指定パラメータ</param>
        /// <returns>取得時true 未取得false</returns>
        public int                          CommandParamInt( int n )
        {
            // A missing or non-numeric parameter comes back as 0. For example, an HP check without
            // its value parameter compares against 0%.
            int value;
            CommandParam( n , out value );
            return value;
        }

        /// <summary>指定パラメータを取得</summary>
        /// <param name="_n">指定パラメータ</param>
        /// <returns>取得時true 未取得false</returns>
        public string                       CommandParamText( int n )
        {
            string value;
            DataTableText.ID    id  = DataTableText.ID.NONE;
            CommandParam( n , out value );

            // The parameter must name a DataTableText.ID member (Enum.TryParse also takes a
            // number). Anything else gives null rather than the raw text.
            if(Enum.TryParse<DataTableText.ID>( value ,out id ))
            {
                return id.GetLocalizedText();
            }else
            {
                return null;
            }
        }


        /// <summary>指定パラメータを取得</summary>
        /// <param name="_n">指定パラメータ</param>
        /// <param name="enemy">返却される Actor 不在の場合は null</param>
        /// <returns>取得時true 未取得false</returns>
        public bool                         CommandActor( int n , out Actor actor )
        {
            // The index is used without a range check. The position name goes into this command's
            // WorkActorInfo, which keeps the found actor across frames.
            string positionName = res.commandParams[n];
            actor   = actorInfo.GetActor( positionName );
            return actor != null;
        }
        public Actor                        CommandActor( int n )
        {
            Actor actor;
            if(CommandActor(n,out actor))
            {
                return actor;
            }else
            {
                return null;
            }
        }

        /// <summary>指定パラメータのオブジェクト取得</summary>
        /// <param name="n">取得するパラメータ</param>
        /// <returns>一致オブジェクト</returns>
        public GameObject                   CommandObject( int n )
        {
            // $(param[n], 編集画面でヒエラルキーに登録した名前)
            return GameObject.Find( res.commandParams[n] );
        }

        /// <summary>メッセージを受け取った</summary>
        /// <param name="packet">メッセージ詳細</param>
        public void OnRecvMessage( GameManagerMessage.Packet packet )
        {
            // The zone event is only consulted when the message is InGameEvent_MissionScript
            // itself.
            ZoneEvent    zoneEvent     = packet.argReference0 as ZoneEvent;

            // $(param1, DataTableMessage.ID.InGameEvent_MissionScript) メッセージ一致確認
            string messageEventName = null;
            // An empty param1 defaults to the generic InGameEvent_MissionScript message. Packet
            // IDs are matched by enum name, case-sensitively.
            if(string.IsNullOrEmpty( res.commandParams[1] ))
            {
                messageEventName = DataTableMessage.ID.InGameEvent_MissionScript.ToString();
            }else
            {
                messageEventName = res.commandParams[1];
            }

            if( string.Compare(packet.id.ToString(),messageEventName) != 0)
            {
                return;
            }

            // 受け取ったメッセージが InGameEvent_MissionScript の場合
            if(packet.id != DataTableMessage.ID.InGameEvent_MissionScript)
            {
                // Any other named message fires the command at once, without looking at the
                // sender.
                isOnEvent   = true;
            }else
            {
                // $(param2, MissionScript用 動作を開始する zoneEvent.name と一致)
                if(zoneEvent != null &&
                    string.Compare(zoneEvent.name,res.commandParams[2]) == 0)
                {
                    // For the generic message, param2 must equal the sending ZoneEvent's name.
                    // Example: param2 "GateA" fires only for a ZoneEvent named GateA.
                    isOnEvent   = true;
                }
            }
        }

        /// <summary>メッセージを受け取った</summary>
        /// <param name="messageId">受け取った対象のメッセージID</param>
        /// <param name="arg">判定対象の情報</param>
        public void OnRecvMessageSimple(DataTableMessage.ID messageId , int arg )
        {
            // $(param1, DataTableMessage.ID.InGameEvent_MissionScript) メッセージ一致確認
            string messageEventName = null;
            // arg selects which parameter holds the expected message name, with the same
            // empty-means-generic fallback as OnRecvMessage.
            if(string.IsNullOrEmpty( res.commandParams[arg] ))
            {
                messageEventName    = DataTableMessage.ID.InGameEvent_MissionScript.ToString();
            }else
            {
                messageEventName    = res.commandParams[arg];
            }

            if(string.Compare(messageId.ToString(),messageEventName) != 0)
            {
                return;
            }

            // 受け取ったメッセージが InGameEvent_MissionScript の場合
            if(messageId != DataTableMessage.ID.InGameEvent_MissionScript)
            {
                // Unlike OnRecvMessage, the generic InGameEvent_MissionScript ID never fires here,
                // since there is no zone event to compare.
                isOnEvent   = true;
            }
        }

        /// <summary>メッセージを受け取った</summary>
        /// <param name="_messageString">受け取った対象のメッセージ</param>
        /// <param name="arg">判定対象の情報</param>
        public void OnRecvMessageSimple(string _messageString, int arg)
        {
            string messageEventName = null;
            if (string.IsNullOrEmpty(res.commandParams[arg]))
            {
                messageEventName = DataTableMessage.ID.InGameEvent_MissionScript.ToString();
            }
            else
            {
                messageEventName = res.commandParams[arg];
            }

            if (string.Compare(_messageString, messageEventName) != 0)
            {
                return;
            }

            // A string match alone fires the command. This is the path group messages take from
            // MissionScript.OnRecvMessage, which passes arg 1.
            isOnEvent = true;
        }
    }

    /// <summary>敵情報取り扱いに便利なクラス ActiveCommandつながりで利用します</summary>
    private class WorkActorInfo
    {
        public WorkActorInfo()
        {
            positionName    = null;
            actorUniqueID   = 0;
            actor_          = null;
        }
        /// <summary>
        /// Records the name and returns the cached or freshly found actor. Once an ID is stored,
        /// lookups go by that ID, so the name only matters until an actor has been found.
        /// </summary>
        public Actor          GetActor( string _positionName )
        {
            positionName    = _positionName;
            return actor;
        }

        private Actor             actor
        {
            get
            {
                if(actor_ != null)
                {
                    // If the cached actor's ID no longer equals the stored one, the actor is
                    // looked up again by the stored ID, which may give null.
                    if(actorUniqueID != actor_.actorUniqID)
                    {
                        actor_  = MissionUnitility.FindActor( actorUniqueID );
                        if(actor_ != null)
                        {
                            actorUniqueID   = actor_.actorUniqID;
                        }
                    }

                    return actor_;
                }

                if(positionName == null)
                {
                    return null;
                }

                // An ID of 0 means no actor has been found yet, so the lookup goes by position
                // name and keeps the ID of the actor it finds.
                if(actorUniqueID == 0)
                {
                    actor_  = MissionUnitility.FindActor( positionName );
                    if(actor_ != null)
                    {
                        actorUniqueID   = actor_.actorUniqID;
                    }
                }else
                {
                    // This branch is reached after a lookup by ID has returned null. The lookup by
                    // the stored ID is retried on every call.
                    actor_  = MissionUnitility.FindActor( actorUniqueID );
                    if(actor_ != null)
                    {
                        actorUniqueID   = actor_.actorUniqID;
                    }
                }

                return actor_;
            }
        }

        private string      positionName;
        private int         actorUniqueID;
        private Actor       actor_;

    }
    #endregion

    /// <summary>
    /// Handles boss gauge teardown, then camera-return checks for pickup actors, then one step of
    /// every command group, in that order.
    /// </summary>
    public  void            Update()
    {
        if( 0 <= bossActorTimer )   // ゲージ表示フラグを見てるので条件に含めない
        {
            // ボスゲージ削除チェック
            var doDisablePane = true;
            // An empty list never starts the count, so the gauges stay until bosses are listed and
            // all of them go down.
            if (bossActor.Count == 0)
            {
                doDisablePane = false;
            }
            foreach ( var ba in bossActor )
            {
                // A listed boss still above zero HP keeps the timer from advancing this frame, but
                // does not reset it.
                if (ba != null && ba.parameter.actorParameter.hp.ratio > 0.0)
                {
                    doDisablePane = false;
                    break;
                }
            }

            // 目標値が空、または、すべてが死亡の場合カウントを動作
            if ( doDisablePane )
            {
                // Time only builds up on frames where every boss is down. Example: at 60 fps the
                // gauges clear about 180 frames after the last defeat.
                bossActorTimer += Time.deltaTime;
                if ( bossActorTimer >= 3.0f )
                {
                    CartridgeBase<BattleUIManager>.Instance.bossGroupPane.ClearTrackedBosses();
                    // -1 switches the check off until the timer is set back to 0 or above.
                    bossActorTimer  = -1.0f; // タイマOFF
                }
            }
        }

        if( 0 < pickupActor.Count )
        {
            // Runs from back to front so RemoveAt leaves the lower, not-yet-visited indices in
            // place.
            for( int i = pickupActor.Count - 1 ; 0 <= i ; --i )
            {
                pickupActorInfo     check   = pickupActor[i];

                Actor             actor   = MissionUnitility.FindActor( check._actorUniqueID );

                // An actor that can no longer be found is dropped without a camera switch.
                if(actor == null)
                {
                    pickupActor.RemoveAt( i );
                    continue;
                }

                if( actor.parameter.actorParameter.hp.ratio <= 0.0 )
                {
                    // 死んでるので対象をプレイヤーへ変更
                    // $(param2,Hoge_1)のように指定されている場合は _1すべて死んだら対象を変更する

                    // チェック場合は自分で最後に移動しておく
                    bool    doCheck     = true;
                    // For a grouped actor, the switch waits while any other entry shares its
                    // group, alive or not. Example: with A and B in group 1, A's death only
                    // removes A, and B's later death sends the switch.
                    if(0 != check._groupID)
                    {
                        for( int j = 0 ; j < pickupActor.Count ; ++j )
                        {
                            if(i != j)
                            {
                                if(check._groupID == pickupActor[j]._groupID)
                                {
                                    doCheck     = false;
                                }
                            }
                        }
                    }
                    if(doCheck)
                    {
                        // The switch is requested as an InGame_SwitchCamera message through
                        // GameManager rather than done here.
                        CartridgeBase<GameManager>.Instance.Send
                        (
                            new GameManagerMessage.Packet
                            (
                                DataTableMessage.ID.InGame_SwitchCamera ,
                                9
                            )
                        );
                    }
                    pickupActor.RemoveAt( i );
                    continue;
                }
            }
        }

        UpdateScriptCommand();
    }

    #region 実装
    #region Update
    protected void          UpdateScriptCommand()
    {

        // 登録された各グループの処理を行います
        foreach( var group in work.commandGroups )
        {
            // Each group advances by at most one command per call.
            UpdateCommandGroup( group );
        }
    }

    /// <summary>コマンドグループの更新</summary>
    /// <param name="group">更新対象のグループ</param>
    protected void          UpdateCommandGroup( WorkCommandGroup group )
    {
        // 終了している場合はなにもしない。
        if( group.IsEnd() )
        {
            return;
        }

        // The handler runs once per frame and signals completion with Next. The next command is
        // initialized now but first runs on the following Update.
        WorkCommand command = group.ActiveCommand();
        UpdateCommand( command );

        // 処理が終わっているか確認し、終わってるなら次のコマンドへ進める
        if( command.isNext )
        {
            // 次のコマンドへ進める
            group.NextCommand();
        }
    }

    /// <summary>コマンドに対して更新を行います</summary>
    /// <param name="command">更新対象</param>
    protected void          UpdateCommand( WorkCommand command )
    {
        // An unknown command string parses to CMD_NULL and so runs the CMD_NULL entry of the
        // table.
        COMMAND             eComm   = command.Command();
        try
        {
            commandTable[( int )eComm]( command );
        }catch(IndexOutOfRangeException)
        {
            Debug.LogWarningFormat( "コマンド関数が存在しません Command:{0}" , eComm );
        }
    }
    #endregion

    #region Execute

    private bool _IfCommandTrue( WorkCommand command , int offset )
    {
        return true;
    }

    private bool _IfCommandFalse( WorkCommand command , int offset )
    {
        return false;
    }

    /// <summary>存在するか</summary>
    /// <param name="command">チェック対象</param>
    /// <returns>結果</returns>
    private bool _IfCommandExistEnemy( WorkCommand command , int offset )
    {
        Actor  enemy   = null;
        // Parameters are read from 1 + offset because params[offset] holds the condition name
        // itself (see IfCommand). With offset 0, params[1] is the actor's position name.
        command.CommandActor( 1 + offset , out enemy );
        if (enemy != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>存在するか</summary>
    /// <param name="command">チェック対象</param>
    /// <returns>結果</returns>
    private bool _IfCommandNotExistEnemy( WorkCommand command , int offset )
    {
        return !_IfCommandExistEnemy(command, offset);
    }

    /// <summary>敵対フラグを持っているか（現在は常にfalse）</summary>
    /// <param name="command">チェック対象</param>
    /// <returns>結果</returns>
    private bool _IfCommandHostile( WorkCommand command , int offset )
    {
        Actor  enemy   = null;
        // Resolving the actor stores it in the command's WorkActorInfo, but the result is false in
        // every case.
        command.CommandActor( 1 + offset , out enemy );

        return false;
    }

    /// <summary>HPが指定％以下かどうか</summary>
    /// <param name="command">チェック対象</param>
    /// <returns>結果</returns>
    private bool _IfCommandHPRatioLE( WorkCommand command , int offset )
    {
        Actor  enemy   = command.CommandActor( 1 + offset );
        // The threshold is a whole percentage compared with ratio × 100. Example: ratio 0.3 with
        // param 30 gives 30 <= 30, so the check passes.
        int next      = command.CommandParamInt( 2 + offset );

        if( enemy == null )
        {
            return false;
        }
        return enemy.parameter.actorParameter.hp.ratio * 100.0f <= next;
    }
    /// <summary>HPが指定％以上かどうか</summary>
    /// <param name="command">チェック対象</param>
    /// <returns>結果</returns>
    private bool _IfCommandHPRatioGE( WorkCommand command , int offset )
    {
        Actor  enemy   = command.CommandActor( 1 + offset );
        // A missing threshold reads as 0, so the check passes for any found actor whose ratio is
        // not negative.
        int next      = command.CommandParamInt( 2 + offset );

        if( enemy == null )
        {
            return false;
        }
        return next <= enemy.parameter.actorParameter.hp.ratio * 100.0f;
    }

    /// <summary>[ラスボス]HPが指定％以下かどうか</summary>
    /// <param name="command">チェック対象</param>
    /// <returns>結果</returns>
    private bool _IfCommandLastBossHPRatioLE( WorkCommand command , int offset )
    {
        Actor  enemy   = command.CommandActor( 1 + offset );
        int next      = command.CommandParamInt( 2 + offset );

        if ( enemy != null )
        {
            // For an actor driven by AIEnemyBossLastBody, the check reads HP from its HeadActor
            // instead.
            var ebd = enemy.brain.brainClass as AIEnemyBossLastBody;
            if ( ebd != null )
            {
                enemy = ebd.HeadActor;
            }
        }

        // This also covers a last-boss body whose HeadActor is null.
        if (enemy == null)
        {
            return false;
        }

        return enemy.parameter.actorParameter.hp.ratio * 100.0f <= next;
    }
    /// <summary>[ラスボス]HPが指定％以上かどうか</summary>
    /// <param name="command">チェック対象</param>
    /// <returns>結果</returns>
    private bool _IfCommandLastBossHPRatioGE( WorkCommand command , int offset )
    {
        Actor  enemy   = command.CommandActor( 1 + offset );
        int next      = command.CommandParamInt( 2 + offset );

        if ( enemy != null )
        {
            // Same substitution as the LE check: an AIEnemyBossLastBody actor is measured through
            // its HeadActor.
            var ebd = enemy.brain.brainClass as AIEnemyBossLastBody;
            if ( ebd is not null )
            {
                enemy = ebd.HeadActor;
            }
        }

        if (enemy == null)
        {
            return false;
        }

        return next <= enemy.parameter.actorParameter.hp.ratio * 100.0f;
    }

    /// <summary>ゾーンイベントの発生を受け取るか</summary>
    /// <param name="command">チェック対象</param>
    /// <returns>結果</returns>
    private bool _IfCommandZoneEvent( WorkCommand command , int offset )
    {
        // Registers on the first check after Initialize. The command then waits for OnRecvMessage
        // to set isOnEvent, and is removed from the list once it fires.
        if( !command.isInitialized )
        {
            waitRecvMessage.Add( command );
            command.isInitialized   = true;
        }

        // Stays true until the command is initialized again, so checks after it fires still pass.
        return command.isOnEvent;
    }

    /// <summary>メッセージグループを受け取るか</summary>
    /// <param name="command">チェック対象</param>
    /// <returns>結果</returns>
    private bool _IfCommandRecvMessageGroup( WorkCommand command , int offset )
    {
        // Works like the zone event check, but OnRecvMessage matches these waiters against names
        // looked up in messageGroup.
        if( !command.isInitialized )
        {
            waitRecvMessageGroup.Add( command );
            command.isInitialized   = true;
        }

        return command.isOnEvent;
    }

    /// <summary>
    /// NDのエリア内に自分がいるかどうか
    /// </summary>
    /// <param name="command">チェック対象</param>
    /// <param name="offset">パラメータのオフセット</param>
    /// <returns>結果</returns>
    private bool _IfCommandAreaInner( WorkCommand command , int offset )
    {
        // The player is read without a null check, so this condition needs a player to exist.
        var myActor = CartridgeBase<WorldObjects>.Instance.player;

        // GameObject.Find only returns active objects, so an inactive area makes the check fail.
        var areaObj = command.CommandObject( 1 + offset );
        if (areaObj == null)
        {
            return false;
        }

        // The test capsule runs from the player's position to 1 unit above it with radius 1. It
        // passes only if an overlapping collider sits on the named object itself; colliders on its
        // children do not count.
        var p1 = myActor.transform.position;
        var p2 = myActor.transform.position; p2.y += 1.0f;

        var count = Physics.OverlapCapsule(p1, p2, 1.0f);

        foreach ( var col in count )
        {
            if ( col.gameObject == areaObj )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// プレイヤーが復活を行ったか
    /// </summary>
    /// <param name="command">チェック対象</param>
    /// <param name="offset">パラメータのオフセット</param>
    /// <returns>結果</returns>
    private bool _IfCommandRevive( WorkCommand command , int offset )
    {
        return MissionUnitility.HasRevivedDuringMission();
    }

    /// <summary>
    /// フェード終了可能ならTRUE
    /// </summary>
    /// <param name="command">チェック対象</param>
    /// <param name="offset">パラメータのオフセット</param>
    /// <returns>結果</returns>
    private bool _IfCommandFadeWait( WorkCommand command , int offset )
    {
        // Both checks must be clear: a running fade or a visible loading screen makes the
        // condition fail for this frame.
        Fader fader  = GameFrame.GetCartridge<Fader>();
        PersistentUIController           ui        = PersistentUIControllerGF.ObjectInstance;

        // フェード中はスキップ出来ない
        if( fader.IsFadeExec() )
        {
            return false;
        }

        // ローディング中はスキップ出来ない
        if( ui.IsLoadingScreenActive )
        {
            return false;
        }

        return true;
    }
    #region if
    /// <summary>if判定関数</summary>
    /// <param name="command">チェック対象対象</param>
    /// <returns>判定</returns>
    private delegate bool IfExecute( WorkCommand command, int offset = 0 );
    /// <summary>
    /// Order must match ifTable position by position. IfCommand parses a member name from the
    /// script parameter at the given offset.
    /// </summary>
    public enum  IF_CMD
    {
        IF_FALSE,       // 常にFALSE
        IF_TRUE,        // 常にTRUE

        IF_EXIST_ENEMY,         // $(enemy,str)                     敵が存在するか
        IF_NOT_EXIST_ENEMY,     // $(enemy,str)                     敵が存在しないか

        IF_HOSTILE,             // $(enemy,str)                     特殊 : 敵が敵対フラグを持っているか

        IF_HP_RATIO_LE,         // $(enemy,str) $(value,int)        特定敵の HPが指定量以下かどうか
        IF_HP_RATIO_GE,         // $(enemy,str) $(value,int)        特定敵の HPが指定量以上かどうか

        //ラスボス(ラスボスに格納している実アクターを渡して処理)
        IF_LASTBOSS_HP_RATIO_LE,
        IF_LASTBOSS_HP_RATIO_GE,

        IF_GROUP_RATIO,         // $(enemy,str)... $(value,int)     グループを指定して グループ所属の敵の一定割合が満たされたか

        IF_RECV_MESSAGE,        // $(event,str) $(value,int)        ゾーンイベントを受け取っているか

        IF_RECV_MESSAGE_GROUP,  // $(event,str) $(value,int)        グループメッセージを受け取っているか

        IF_AREA_INNER,          // non area 内にいるかどうか

        IF_REVIVE,              // ミッション中にプレイヤーが復活を行ったかどうか

        IF_FADE_WAIT,           // フェード終了可能か
    }
    #endregion

    #endregion
    #endregion
}
