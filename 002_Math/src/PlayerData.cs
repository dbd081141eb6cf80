/*
 * Serializable record of a player's progress and settings: gold, upgrade levels, rank and stage
 * records, and sound toggles. Its helpers turn upgrade levels into luck rolls, upgrade prices and
 * percentage bonuses. PlusGold applies the doubling rules and credits both the total and the given
 * stage.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerData
{
    public bool DoubleGold;
    public int AtkUp;
    public int GoldUp;
    public int LuckUp;
    private const int basemoney = 3000;

    public int DeleteUp;
    public int ChangeUp;
    public int ShuffleUp;

    public const int StartDeleteCount = 40;
    public const int StartChangeCount = 50;
    public const int StartShuffleCount = 60;
    public const int StartSkillCount = 3;

    public int Gold;
    public RankStageData rankstagedata = new RankStageData();
    public RankStageData rankbeforedata = new RankStageData();
    public int RankPoint;
    public int RankStage;
    public bool RankPlay;
    public bool BGMSound = true;
    public bool SFXSound = true;
    public StageData normalbeforedata = new StageData();
    public StageData normalstagedata = new StageData();
    public StageData endlessbeforedata = new StageData();
    public StageData endlessstagedata = new StageData();

    public bool GetLuckFlag()
    {
        // LuckUp counts tenths of a percent: LuckUp 50 gives 5.0, so a roll in [0, 100) succeeds
        // about 5% of the time.
        float rand = UnityEngine.Random.Range(0f, 100f);
        float luckvalue = LuckUp / 10.0f;
        if (rand < luckvalue)
        {
            return true;
        }
        return false;
    }

    public int GetUpgradeMoney(int level)
    {
        // Truncation happens before multiplying by 5: level 10 gives 300 * 5 = 1500, so the cost
        // is 4500.
        int plusgold = (int)(basemoney * (level / 100.0f)) * 5;
        return basemoney + plusgold;
    }

    public int GetPlusAtk (int atk) {
        // AtkUp is a percentage with the fraction dropped: atk 200 and AtkUp 15 give 200 + 30 =
        // 230.
        return atk + (int)(atk * (AtkUp / 100.0f)); 
    }

    public int GetPlusGold(int gold)
    {
        return gold + (int)(gold * (GoldUp / 100.0f));
    }

    public void PlusGold(int value, StageData stage)
    {
        // Doubling comes first so Gold and the stage's EarnGold grow by the same amount.
        if (UIShop.DoubleTime > 0 || DataSaveClass.dataclass.DoubleGold)
        {
            value *= 2;
        }
        Gold += value;
        stage.EarnGold += value;
    }
}
