/*
 * Shows an int value that is kept between 0 and the player's maximum affection level from the save
 * data.
 */
using UnityEngine;
using App.Core;

/// <summary>
/// 好感度のテキスト.
/// </summary>
public sealed class UXAffectionLevelText : UXIntValueText
{
    protected override int DefaultValue { get { return 0; } }

    // 好感度設定.
    public int AffectionLevel
    {
        set
        {
            // The maximum is read from save data on each assignment; with a maximum of 5, an input
            // of 7 shows 5 and -1 shows 0.
            IntValue = Mathf.Clamp(value, 0, Rensaren.GameFrame.CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.GetAffectionLevelMax());
        }
    }
}
