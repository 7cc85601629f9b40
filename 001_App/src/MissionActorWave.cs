/*
 * Parent component for one wave of actor spawn points. It registers itself with the running
 * mission on Awake and keeps a serialized list of its MissionActorPositioning children. Its editor
 * helpers rebuild that list, report whether all children share one placement mode, and apply one
 * mode to all of them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクターをウェーブ毎に配置するための親のコンポーネント
/// </summary>
[AddComponentMenu("App/Launcher/Cartridge/MissionActorWave")]
public class MissionActorWave : Rensaren.GameFrame.GameFrameBehaviour
{
    [SerializeField]
    private List<MissionActorPositioning> actor = new List<MissionActorPositioning>();
    
    public List<MissionActorPositioning> Actor{ get { return this.actor; } }
    

    // コンテンツ制作者向けインスペクタ項目
    private MissionActorGroup group = null;                       // Group 単位のポジション

    public MissionActorGroup Group
    {
        set { this.group = value; }
        get { return this.group; }
    }

    private void Awake()
    {
        MissionUnitility.EntryWave(this);
    }

    /// <summary>
    /// (エディタ専用)
    /// 自分の子にある MissionActorPositioning を対象として登録
    /// </summary>
    public void RegisterPositioningsInChindren()
    {
        // Cleared first so that repeated runs do not duplicate entries.
        actor.Clear();

        MissionActorPositioning[] actors = this.transform.GetComponentsInChildren<MissionActorPositioning>();
        for (var i = 0; i < actors.Length; i++)
        {
            actors[i].SetInitSet(false); // Inspector で設定するべき値なので自動設定対象外とする
            actor.Add(actors[i]);
        }
    }

    /// <summary>
    /// (エディタ専用)
    /// 子供はどうなってるか？を調査する
    /// </summary>
    public int CheckRelative()
    {
        // Codes are 0 for absolute, 1 for relative to the chief, 2 for relative to the player, and
        // -1 for mixed. The starting -2 is returned unchanged when the list is empty. Example:
        // codes 1, 1, 2 return -1 at the third entry, and codes 2, 2 return 2.
        var chkInt = -2;
        foreach (var we in this.actor)
        {
            if (chkInt == -2)
            {
                // 初回のみ値取り得
                chkInt = GetRelativeInteger(we);
            }
            else if (chkInt != GetRelativeInteger(we))
            {
                // 不一致は "混在" という扱い
                return -1;
            }
        }

        // 最後に返った値が 同じ値
        return chkInt;
    }

    private static int GetRelativeInteger(MissionActorPositioning positioning)
    {
        // The placement type is ignored when a point is not relative, so a non-relative point with
        // type PLAYER still gives 0.
        if (positioning.IsRelative == false)
        {
            return 0;
        }

        if (positioning.RelativeType == MissionActorPositioning.RELATIVE_TYPE.CHIEF)
        {
            return 1;
        }

        return 2;
    }

    public void SetRelativeAllPosition(bool isRelative, MissionActorPositioning.RELATIVE_TYPE relativeType)
    {
        foreach (var we in this.actor)
        {
            // Only points that differ in either setting are written, and then both settings are
            // set together.
            if (isRelative != we.IsRelative || relativeType != we.RelativeType)
            {
                we.SetRelative(isRelative);
                we.RelativeType = relativeType;
            }
        }
    }
}
