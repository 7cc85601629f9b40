/*
 * Picks the score, time and kill rank thresholds for one difficulty out of a flat border array.
 */
using Rensaren.GameFrame;


/// <summary>
/// リザルトの評価データ
/// </summary>
public class MissionResultBorder
{
    private enum BorderType
    {
        Score,
        Time,
        Kill,
        Num
    }

    private enum RankType
    {
        Normal,
        Hard,
        VHard,
        Num,
    }

    //--- ランク評価用
    public int[] ScoreBorder = new int[3];

    public int[] TimeBorder = new int[3];

    public int[] KillBorder = new int[3];

    public void SetBorder(int[] resultBorder, App.DataTableDifficulty.ID difficult)
    {
        // Each difficulty owns a block of nine values: three score, then three time, then three
        // kill thresholds. Example: Hard starts at 9, so ScoreBorder gets entries 9 to 11,
        // TimeBorder 12 to 14 and KillBorder 15 to 17. Demonic needs the array to hold 27 values,
        // and any other difficulty reads the Normal block.
        int Rank = 0;
        switch (difficult)
        {
            case App.DataTableDifficulty.ID.Normal: Rank = 0; break;
            case App.DataTableDifficulty.ID.Hard: Rank = 9; break;
            case App.DataTableDifficulty.ID.Demonic: Rank = 18; break;
        }

        for (int i = 0; i < 3; i++)
        {
            this.ScoreBorder[i] = resultBorder[Rank + i];
            this.TimeBorder[i] = resultBorder[Rank + 3 + i];
            this.KillBorder[i] = resultBorder[Rank + 6 + i];
        }
    }
}
