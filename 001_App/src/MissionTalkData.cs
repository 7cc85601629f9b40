/*
 * Plays a list of voiced statements one after another through the battle UI's statement pane,
 * driven by repeated Update calls. Play rewinds the cursor. Update returns false once every ID has
 * been handed to the pane.
 */
using System;
using System.Collections.Generic;
using App;
using App.Core;
using Rensaren.GameFrame;

using UnityEngine;

/// <summary>
/// 定義ボイスを一定間隔ごとに再生する為のデータクラス
/// </summary>
public class MissionTalkData
{
    public int priority = -1; // MissionTalkSystemのソート用

    public List<DataTableVoicedStatement.ID> id = new List<DataTableVoicedStatement.ID>(8);
    public int cursor = -1; // 再生済みのデータ.... IDで表すと、priorityが大きい値を優先再生しづらくなる。

    public void Play()
    {
        this.cursor = -1;
    }

    public bool Update()
    {
        var controller = CartridgeBase<App.Core.BattleUIManager>.Instance.statementDisplayPane;
        // Cursor -1 means just started, and -2 means a busy pane was already cancelled once, so
        // the cancel is sent only on the first busy check. Example with two IDs: a busy pane sets
        // the cursor to -2. A free pane then plays index 0, the next free check plays index 1, and
        // the one after that moves the cursor to 2 and returns false.
        if ( this.cursor < 0)
        {
            if ( controller.IsInUse == true )
            {
                //--- 最初から同じボイスチャンクを突っ込んで来たら叩く為の処理です
                if(cursor == -1)
                {
                    controller.RequestCancelStatement();
                    this.cursor = -2;
                }
                return true;
            }
            this.cursor = 0;
            this.PlayVoice();
        }
        else
        {
            if ( controller.IsInUse == false ) {
                this.cursor++;
                if ( this.id.Count > this.cursor ) {
                    this.PlayVoice();
                }
            }
            if ( this.id.Count <= this.cursor ) {
                return false;
            }
        }
        return true;
    }

    private bool PlayVoice()
    {
        var controller = CartridgeBase<App.Core.BattleUIManager>.Instance.statementDisplayPane;
        Debug.Log($"ボイス再生 {this.id[this.cursor]}");
        return controller.RequestStatement( this.id[this.cursor] );
    }
}
