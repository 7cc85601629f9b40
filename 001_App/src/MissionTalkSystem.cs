/*
 * Queues mission talk entries and runs them one at a time from the front, driven by Update.
 * Interrupt can replace the whole queue by priority, and ForceEnd cancels any statement on display
 * before emptying the queue.
 */
using App.Core;
using Rensaren.GameFrame;
using System.Collections.Generic;
using UnityEngine;

public class MissionTalkSystem
{
    private Queue<MissionTalkData> talkList = new Queue<MissionTalkData>(8);

    public void Clear()
    {
        talkList.Clear();
    }

    public void ForceEnd()
    {
        if (talkList.Count <= 0)
        {
            return;
        }

        var display = BattleUIManager.Instance.statementDisplayPane;
        if (display.IsInUse)
        {
            display.RequestCancelStatement();
        }

        talkList.Clear();
    }

    public void Request(MissionTalkData data)
    {
        talkList.Enqueue(data);
    }

    public void Interrupt(MissionTalkData data)
    {
        if (talkList.Count <= 0)
        {
            Request(data);
            return;
        }

        MissionTalkData talkingData = talkList.Peek();
        // Equal priority also wins; the dropped entries are discarded without running.
        if (data.priority >= talkingData.priority)
        {
            talkList.Clear();
            talkList.Enqueue(data);
        }
        else
        {
            Debug.Log("優先順位の関係で割り込み会話イベントが破棄されました");
        }
    }

    public void Update()
    {
        if (BattleUIManager.Instance == null)
        {
            return;
        }

        if (talkList.Count <= 0)
        {
            return;
        }

        var talk = talkList.Peek();
        if (talk != null)
        {
            // The front entry stays queued and is updated each call until its Update returns
            // false.
            if (!talk.Update())
            {
                talkList.Dequeue();
            }
        }
    }
}
