/*
 * Sends messages once a set of received messages is complete. MessageReciver, registered through
 * StartReciveMessages, gets a receive-setting index, and GetCheckList collects the unsent send
 * settings linked to that message. Each collected setting whose linked receive settings all show a
 * receiveTimes of zero sends its sendMessageID once and is marked as sent.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using App;
using App.ActorCartridge;
using App.Gimmick;

using App.Core;

/// <summary>
/// メッセージ送信
/// </summary>
public class ActorBrainGimmickMessage : AIGimmickLayoutBase
{
    private List<int> checkList;

    private LayoutParameterGimmickMessage layout
    {
        get => this.actor.layoutParameter as LayoutParameterGimmickMessage;
    }

    public override void AIInitialize(bool fromPool)
    {
        base.AIInitialize(fromPool);

        this.layout.StartReciveMessages(this.actor,
            this.MessageReciver);
    }

    /// <summary>
    /// メッセージ受け取った時の処理
    /// </summary>
    /// <param name="id"></param>
    private void MessageReciver(int id)
    {
        this.GetCheckList(id);

        if (this.checkList.Count == 0)
        {
            return;
        }

        for (var i = 0; i < this.checkList.Count; ++i)
        {
            var sendMessageSettingIndex = this.checkList[i];
            var sendMessageSetting = this.layout.data.sendMessageSettings[sendMessageSettingIndex];

            var checkFlag = true;

            for (var j = 0; j < sendMessageSetting.elementReceiveElementIds.Count; ++j)
            {
                // One linked receive setting with a nonzero receiveTimes blocks the send for now;
                // the setting is tried again on a later message.
                if (this.layout.data.receiveMessageSettings[sendMessageSetting.elementReceiveElementIds[j]].receiveTimes != 0)
                {
                    checkFlag = false;
                    break;
                }
            }

            if (checkFlag == false)
            {
                // An unmet setting is skipped, so later settings are still checked for this message.
                continue;
            }

            this.layout.SendMessage(sendMessageSetting.sendMessageID);

            // The setting is stored back into the list after the flag is set, and GetCheckList
            // reads the flag from the list to skip settings already sent.
            sendMessageSetting.isSendedMessage = true;
            this.layout.data.sendMessageSettings[sendMessageSettingIndex] = sendMessageSetting;
        }
    }

    /// <summary>
    /// 送るメッセージ情報を保存
    /// </summary>
    /// <param name="id"></param>
    private void GetCheckList(int id)
    {
        // The list is created on first use and cleared on later calls, so it only holds the result
        // for the latest id.
        if (this.checkList == null)
        {
            this.checkList = new List<int>();
        }
        else
        {
            this.checkList.Clear();
        }

        var receiveMessageSetting = this.layout.data.receiveMessageSettings[id];

        for (var i = 0; i < this.layout.data.sendMessageSettings.Count; ++i)
        {
            var sendMessageSetting = this.layout.data.sendMessageSettings[i];

            if (sendMessageSetting.isSendedMessage == true)
            {
                continue;
            }

            for (var j = 0; j < sendMessageSetting.elementReceiveElementIds.Count; ++j)
            {
                // Matching is by receiveMessageID, not by index: if receive settings 1 and 3 both
                // carry message ID 5, a message for setting 1 also selects send settings that list
                // only setting 3.
                if (this.layout.data.receiveMessageSettings[sendMessageSetting.elementReceiveElementIds[j]].receiveMessageID == receiveMessageSetting.receiveMessageID)
                {
                    this.checkList.Add(i);
                    // Each send setting is added at most once, even when several of its receive
                    // settings match.
                    break;
                }
            }
        }
    }

    public override void AIUpdate(float deltaTime)
    {
        base.AIUpdate(deltaTime);
    }

    protected override void OnRemoveActor(Actor actor, bool isSystemRemove)
    {
        base.OnRemoveActor(actor, isSystemRemove);
    }
}
