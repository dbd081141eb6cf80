/*
 * Saved state of one stage: board grid, scores, gold, and remaining item and skill counts, with
 * the counts defaulting to PlayerData's start values. Copy takes a deep copy of another instance,
 * and the Score property keeps BestScore at least as high as score.
 */
using System;
using UnityEngine;

[Serializable]
public class StageData{
    public SaveArray stagedata;
    public int BestScore;
    public int score;
    public int EarnGold;

    public int LastDELETECount = PlayerData.StartDeleteCount;
    public int LastChangeCount = PlayerData.StartChangeCount;
    public int LastShufflCount = PlayerData.StartShuffleCount;

    public int LastDeleteSkillCount = PlayerData.StartSkillCount;
    public int LastChangeSkillCount = PlayerData.StartSkillCount;
    public int LastShuffleSkillCount = PlayerData.StartSkillCount;

    public virtual void Copy(StageData _data) {

        // A source without a board leaves this instance wholly unchanged, counters included.
        if (_data.stagedata == null) return;

        SaveArray copy = new SaveArray();
        for (int i = 0; i < _data.stagedata.rows.Length; i++)
        {
            copy.rows[i] = new SaveArray.rowSaveData();
            for (int j = 0; j < _data.stagedata.rows[i].monsters.Length; j++)
            {
                if (_data.stagedata.rows[i].monsters[j] != null)
                {
                    // Only level and Rank are copied into a new SaveMonster, so the copy shares no
                    // monster objects with the source.
                    copy.rows[i].monsters[j] = new SaveMonster();
                    copy.rows[i].monsters[j].level = _data.stagedata.rows[i].monsters[j].level;
                    copy.rows[i].monsters[j].Rank = _data.stagedata.rows[i].monsters[j].Rank;
                }
            }
        }
        this.stagedata = copy;
        LastDELETECount = _data.LastDELETECount;
        LastChangeCount = _data.LastChangeCount;
        LastShufflCount = _data.LastShufflCount;
        BestScore = _data.BestScore;
        // BestScore is set first, so going through Score can only raise it; for example, best 500
        // and score 700 end as best 700.
        Score = _data.Score;
        EarnGold = _data.EarnGold;

        LastDeleteSkillCount = _data.LastDeleteSkillCount;
        LastChangeSkillCount = _data.LastChangeSkillCount;
        LastShuffleSkillCount = _data.LastShuffleSkillCount;
    }

    public int Score {
        get { return score; }
        set {
            score = value;
            if (score > BestScore)
            {
                BestScore = score;
            }
        }
    }
}
