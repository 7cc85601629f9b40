/*
 * Turns a TalkEventTable into a list of command objects and validates the script, returning null
 * on any fatal error. The first pass creates one command per row through
 * TalkEventCommandBase.Create, counts rows that fail to create or compile, and records the START
 * and END rows. Only if that pass is error-free does a second pass check rules that span the
 * script, walking the commands in order: START and END presence and order, END on the last row,
 * characters declared by CHARA before use, Tsumugi declared before TSUMUGI commands, effect ID
 * rules, and a single PRESENT ID. Every problem is logged and counted before the method returns,
 * so one run reports them all.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// TalkEventScriptクラスのスクリプトをコンパイルされているのコマンドデータ
/// </summary>
public static class TalkEventCommandUtils
{
    /// <summary>
    /// TalkEventExecutionControllerで使えるのコマンドのコンパイラ
    /// </summary>
    /// <param name="_talkEventScript">TalkEventScript</param>
    /// <param name="_executionController">TalkEventExecutionController</param>
    /// <returns>コンパイル出来型のTalkEventCommandBaseサブクラスのコレクション</returns>
    public static List<TalkEventCommandBase> CompileTalkEventTable(TalkEventTable _talkEventScript,
                                                                   TalkEventExecutionController _executionController = null)
    {
        // Counts every fatal problem. Any nonzero total makes the method return null.
        int ioError = 0;
        int ioRowCount = _talkEventScript.RowCount;
        TalkEventCommandBase ocCommand;
        // Rows whose command is null are not added, so the list can be shorter than the row count.
        List<TalkEventCommandBase> ocList = new List<TalkEventCommandBase>(ioRowCount);
        TalkEventTable.Row ocRow;

        #region 1回目ループ
        // -1 means the command has not been found yet.
        int ioStartCmdIndex = -1;
        int ioEndCmdIndex = -1;
        //スクリプトを解析してコマンドを生成
        for (int i = 0; i < ioRowCount; ++i)
        {
            ocRow = _talkEventScript.GetRow(i);

            //START、ENDのインデックスを探索
            App.DataTableTalkEventCommand.ID kCommandID = (App.DataTableTalkEventCommand.ID)ocRow.commandID;
            switch (kCommandID)
            {
                case App.DataTableTalkEventCommand.ID.START:
                    // The first START is kept. A later one is an error that logs both rows, for
                    // example rows 0 and 5.
                    if (-1 == ioStartCmdIndex)
                    {
                        ioStartCmdIndex = i;
                    }
                    else
                    {
                        ++ioError;
                        Debug.LogError(string.Format("STARTコマンドは重複に定義されています：コマンド{0}とコマンド{1}!", ioStartCmdIndex, i));
                    }
                    break;

                case App.DataTableTalkEventCommand.ID.END:
                    if (-1 == ioEndCmdIndex)
                    {
                        ioEndCmdIndex = i;
                    }
                    else
                    {
                        ++ioError;
                        Debug.LogError(string.Format("ENDコマンドは重複に定義されています：コマンド{0}とコマンド{1}!", ioEndCmdIndex, i));
                    }
                    break;
            }

            // May return null, in which case nothing is added for the row.
            ocCommand = TalkEventCommandBase.Create(_executionController, ocRow);
            //コマンドが生成された
            if (null != ocCommand)
            {
                ocList.Add(ocCommand);
            }

            //コンパイルが失敗
            if ((null == ocCommand) || (!ocCommand.CompilationSucceeded))
            {
                ++ioError;
            }
        }

        #region 1回目ループをチェック
        // The script-level checks are skipped if any row failed. In that case only the first
        // pass's errors are reported.
        if (0 == ioError)
        {
            int ioCommandListCount = ocList.Count;
            bool fStartCmdFound = (-1 != ioStartCmdIndex);
            bool fEndCmdFound   = (-1 != ioEndCmdIndex);
            // With 10 rows, END must sit at row index 9.
            int ioLastCmdIndex = ioRowCount - 1;
            //START、ENDのエラー
            if (!fStartCmdFound)
            {
                ++ioError;
                Debug.LogError(string.Format("STARTコマンドは抜けています!"));
            }
            if (!fEndCmdFound)
            {
                ++ioError;
                Debug.LogError(string.Format("ENDコマンドは抜けています!"));
            }
            if (fStartCmdFound && fEndCmdFound)
            {
                // The two indices can never be equal, because a row has only one command ID.
                if (ioStartCmdIndex > ioEndCmdIndex)
                {
                    ++ioError;
                    Debug.LogError(string.Format("ENDコマンド({0})はSTARTコマンド({1})の前に設定されています!", ioEndCmdIndex, ioStartCmdIndex));
                }
            }
            if (fEndCmdFound)
            {
                // Because of this check, END must be on the final row even if rows follow it that
                // would otherwise compile.
                if (ioLastCmdIndex != ioEndCmdIndex)
                {
                    ++ioError;
                    Debug.LogError(string.Format("ENDコマンド({0})は最後のコマンド({1})ではありません!", ioEndCmdIndex, ioLastCmdIndex));
                }
            }

            // Characters declared so far by CHARA, each stored once. 11 is only an initial
            // capacity.
            List<TalkEventExecutionController.CharacterType> ocCharacterType = new List<TalkEventExecutionController.CharacterType>(11);
            // Every effect ID declared so far. ocEnabledEffectID gets an entry per declaration and
            // loses one per EFFECT_OFF.
            List<int> ocEffectID        = new List<int>(ioCommandListCount);
            List<int> ocEnabledEffectID = new List<int>(ioCommandListCount);
            App.DataTableTalkEventPresent.ID kPresentID = App.DataTableTalkEventPresent.ID.NONE;
            // Each command is checked only against state built from earlier commands, so a
            // declaration must come before any use. On this path every row compiled, so list order
            // matches row order.
            for (int i = 0; i < ioCommandListCount; ++i)
            {
                ocCommand = ocList[i];

                #region CHARA
                //CHARAコマンドを調べて、CHARAで定義したキャラクターを記録
                TalkEventCommand_CHARA ocCharaCommand = ocCommand as TalkEventCommand_CHARA;
                if (null != ocCharaCommand)
                {
                    var kType = ocCharaCommand.CharacterType;
                    if (!ocCharacterType.Contains(kType))
                    {
                        ocCharacterType.Add(kType);
                    }
                }
                //少なくとも一回has CHARAコマンドは実行されていないとキャラの編集と削除が出来ない
                else
                {
                    //CHARAで定義したキャラクターの場合のみ
                    TalkEventCommand_CHARA_ValidCharaAccess ocValidCharaAccess = ocCommand as TalkEventCommand_CHARA_ValidCharaAccess;
                    // CHARA itself is handled by the branch above, so this checks every other
                    // command with a valid-character parameter.
                    if ((null != ocValidCharaAccess) && (!ocCharacterType.Contains(ocValidCharaAccess.CharacterType)))
                    {
                        ++ioError;
                        Debug.LogError(string.Format("CHARAで定義していないキャラクターを編集しようとする場合があります：コマンド：{0}、スクリプト内の通し番号{1}!", ocValidCharaAccess.GetType(), ocValidCharaAccess.CharacterType));
                    }
                    //キャラの移動
                    TalkEventCommandCharaRotMoveBase ocRotMoveCommand = ocCommand as TalkEventCommandCharaRotMoveBase;
                    // Rotation-move commands derive from TalkEventCommandTimedTaskOwner, not from
                    // the valid-character base, so they need their own check.
                    if ((null != ocRotMoveCommand) && (!ocCharacterType.Contains(ocRotMoveCommand.CharacterType)))
                    {
                        ++ioError;
                        Debug.LogError(string.Format("CHARAで定義していないキャラクターを編集しようとする場合があります：コマンド：{0}、スクリプト内の通し番号{1}!", ocRotMoveCommand.GetType(), ocRotMoveCommand.CharacterType));
                    }
                    //CHARA_TALK
                    TalkEventCommand_CHARA_TALK ocTalkCommand = ocCommand as TalkEventCommand_CHARA_TALK;
                    if (null != ocTalkCommand)
                    {
                        var kCharaType = ocTalkCommand.CharacterType;
                        // CHARA_TALK is exempt when its character is Multi or has no model. Only
                        // model characters must be declared.
                        if ((TalkEventExecutionController.CharacterType.Multi != kCharaType) &&
                            TalkEventExecutionController.CharacterTypeHasModel(kCharaType) &&
                            (!ocCharacterType.Contains(kCharaType)))
                        {
                            ++ioError;
                            Debug.LogError(string.Format("CHARAで定義していないキャラクターを編集しようとする場合があります：コマンド：{0}、スクリプト内の通し番号{1}!", ocTalkCommand.GetType(), ocTalkCommand.CharacterType));
                        }
                    }
                    //CHARA_MULTI
                    TalkEventCommand_CHARA_MULTI ocMultiCommand = ocCommand as TalkEventCommand_CHARA_MULTI;
                    if (null != ocMultiCommand)
                    {
                        TalkEventExecutionController.CharacterType kCharaType;
                        // Each CHARA_MULTI slot is checked on its own. None slots are skipped, and
                        // each undeclared slot adds one error.
                        for (int j = 0; j < TalkEventCommand_CHARA_MULTI.ParameterCount; ++j)
                        {
                            kCharaType = ocMultiCommand.GetCharacterType(j);
                            if ((TalkEventExecutionController.CharacterType.None != kCharaType) &&
                                (!ocCharacterType.Contains(kCharaType)))
                            {
                                ++ioError;
                                Debug.LogError(string.Format("CHARAで定義していないキャラクターを編集しようとする場合があります：コマンド：{0}、スクリプト内の通し番号{1}!", ocMultiCommand.GetType(), kCharaType));
                            }
                        }
                    }
                }
                #endregion

                #region TSUMUGI
                //Tsumugiキャラを編集しようとする場合があると、確実に編集出来相手キャラがTsumugiにするため
                //少なくとも一回has Tsumugi CHARAコマンドが実行されていないとTsumugiのACCESSが出来ない
                TalkEventCommand_TSUMUGI_ValidAccess ocTsumugiCommand = ocCommand as TalkEventCommand_TSUMUGI_ValidAccess;
                // Any TSUMUGI access command needs Tsumugi to have been declared by an earlier
                // CHARA.
                if ((null != ocTsumugiCommand) && (!ocCharacterType.Contains(TalkEventExecutionController.CharacterType.Tsumugi)))
                {
                    ++ioError;
                    Debug.LogError(string.Format($"TsumugiがCHARAで定義していない状態でTSUMUGIコマンドを使用しようとする場合があります：コマンド：{ocTsumugiCommand.GetType()}!"));
                }
                #endregion

                #region EFFECT
                //エフェクトのコマンド
                TalkEventCommand_EFFECT_Base ocEffectCommand = ocCommand as TalkEventCommand_EFFECT_Base;
                if (null != ocEffectCommand)
                {
                    int ioID = ocEffectCommand.ScriptEffectID;
                    // Added even when the ID is a duplicate, before the duplicate check below.
                    ocEnabledEffectID.Add(ioID);
                    if (ocEffectID.Contains(ioID))
                    {
                        ++ioError;
                        Debug.LogError(string.Format("エフェクトのスクリプト内の通し番号：{0}は重複に定義されています!", ioID));
                    }
                    else
                    {
                        ocEffectID.Add(ioID);
                    }
                }

                //あるエフェクトを編集する際、このエフェクトは有効になってる状況に限る。
                //今回のEFFECTコマンドと比べて、ScriptEffectIDの集合を維持
                TalkEventCommand_EFFECT_OFF ocOffCommand = ocCommand as TalkEventCommand_EFFECT_OFF;
                if (null != ocOffCommand)
                {
                    int ioToBeDeleted = ocOffCommand.ScriptEffectID;
                    // EFFECT_OFF passes if an earlier effect command declared the ID. Remove then
                    // drops one occurrence from the enabled list.
                    if (ocEffectID.Contains(ioToBeDeleted))
                    {
                        ocEnabledEffectID.Remove(ioToBeDeleted);
                    }
                    else
                    {
                        ++ioError;
                        Debug.LogError(string.Format("エフェクトのスクリプト内の通し番号：{0}はEFFECTが有効になっていない間にEFFECT_OFFが呼び出されることがあります!", ioToBeDeleted));
                    }
                }

                //エフェクトの設定を調べて、EFFECTで有効になっていてEFFECT_OFFで無効にされていないエフェクトのみ編集出来
                TalkEventCommand_EFFECT_Edit ocEditCommand = ocCommand as TalkEventCommand_EFFECT_Edit;
                // Editing needs an ID that is still enabled. For example, EFFECT 3, then
                // EFFECT_OFF 3, then an edit of 3 is an error.
                if ((null != ocEditCommand) && (!ocEnabledEffectID.Contains(ocEditCommand.ScriptEffectID)))
                {
                    ++ioError;
                    Debug.LogError(string.Format("有効になっていないエフェクトを編集しようとする場合があります：コマンド：{0}、スクリプト内の通し番号{1}!", ocEditCommand.GetType(), ocEditCommand.ScriptEffectID));
                }
                #endregion

                #region PRESENT
                //一つのスクリプトで使えるPRESENTのIDは一つのみ
                TalkEventCommand_PRESENT ocPresentCommand = ocCommand as TalkEventCommand_PRESENT;
                if (ocPresentCommand != null)
                {
                    var kNewPresentID = ocPresentCommand.PresentID;
                    // The first PRESENT sets the ID, and each later one must match it. A,B gives
                    // one error, and A,B,A gives two, because the ID is updated every time.
                    if ((App.DataTableTalkEventPresent.ID.NONE != kPresentID) && (kPresentID != kNewPresentID))
                    {
                        ++ioError;
                        Debug.LogError(string.Format("複数PRESENTのIDがある：コマンド：{0}、ID A：{1}、ID B：{2}!", ocPresentCommand.GetType(), kPresentID, kNewPresentID));
                    }
                    kPresentID = kNewPresentID;
                }
                #endregion
            }
            ocEnabledEffectID.Clear();
        }
        #endregion

        #endregion

        // Callers get null on any error and must check for it.
        if (0 < ioError)
        {
            Debug.LogError(string.Format("{0}致命的なエラーでスクリプトコンパイルは失敗されました！", ioError));
            return null;
        }

        Debug.Log("スクリプトコンパイル成功！");
        return ocList;
    }
}
