/*
 * A scene component that registers itself with the running mission on Awake and keeps a serialized
 * list of the MissionActorWave objects under it. Its editor helpers rebuild that list from the
 * hierarchy and then have each wave rebuild its own positioning list, so one call fills both
 * levels.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミッション：アクターグループ
/// </summary>
[AddComponentMenu("App/Launcher/Cartridge/MissionActorGroup")]
public class MissionActorGroup : Rensaren.GameFrame.GameFrameBehaviour
{
    [SerializeField]
    private List<MissionActorWave> wave = new List<MissionActorWave>();

    public List<MissionActorWave> Wave { get { return this.wave; } }

    [SerializeField]
    public MissionActorPositioning chief;

    private string groupName;

    private void Awake()
    {
        if (this.chief != null)
        {
            Debug.Log(string.Format("Group Name [{0}]. Chief [{1}].", groupName, this.chief));
        }

        // EntryGroup goes straight to Mission.mission, so a mission must be assigned before this
        // object awakes.
        MissionUnitility.EntryGroup(this);
    }

    /// <summary>
    /// 自分の子にある MissionActorWave を対象として登録
    /// </summary>
    public void RegisterWavesInChindren()
    {
        // Clearing first lets the helper be rerun without duplicate entries.
        // GetComponentsInChildren also returns a wave on this object itself and skips inactive
        // objects.
        wave.Clear();

        MissionActorWave[] actors = this.transform.GetComponentsInChildren<MissionActorWave>();
        for (var i = 0; i < actors.Length; i++)
        {
            wave.Add(actors[i]);
        }
    }

    /// <summary>
    /// (エディタ専用)
    /// ウェーブを登録した上で、配置位置へウェーブを自動入力する
    /// </summary>
    public void AutoSettingsInChindren()
    {
        // ウェーブ（過去に決めた One cycle を括る枠）を登録
        RegisterWavesInChindren();

        // ウェーブ配下の配置情報をウェーブに登録する
        foreach (var we in this.wave)
        {
            we.RegisterPositioningsInChindren();
        }
    }
}
