/*
 * Endless variant of Stage whose stage data lives in the shared PlayerData endless fields. Saving
 * copies the board into a SaveArray, clears RankPlay so the intro opens scene 1 next time, and
 * writes everything to disk.
 */
using UnityEngine;

/// <summary>
/// 초월 스테이지
/// </summary>
public class EndlessStage : Stage
{
    public override StageData GetStageData
    {
        get { return DataSaveClass.dataclass.endlessstagedata; }
        set { DataSaveClass.dataclass.endlessstagedata = value; }
    }

    public override StageData GetBeforeStageData
    {
        get { return DataSaveClass.dataclass.endlessbeforedata; }
    }

    protected override void SaveData()
    {
        SaveArray copy = new SaveArray();
        for (int i = 0; i < ArrayLayout.count; i++)
        {
            copy.rows[i] = new SaveArray.rowSaveData();
            for (int j = 0; j < ArrayLayout.count; j++)
            {
                if (data.rows[i].monster[j] == null)
                {
                    copy.rows[i].monsters[j] = null;
                }
                else {
                    // Each occupied cell is converted to a SaveMonster and empty cells stay null,
                    // so the saved grid keeps the board's layout.
                    copy.rows[i].monsters[j] = (SaveMonster)data.rows[i].monster[j];
                }
            }
        }
        DataSaveClass.dataclass.endlessstagedata.stagedata = copy;
        DataSaveClass.dataclass.RankPlay = false;
        DataSaveClass.SaveData();
    }
}
