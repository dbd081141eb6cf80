using UnityEngine;

/// <summary>
/// 랭크 스테이지
/// </summary>
public class RankStage : Stage
{
    public RankMonster rankmonsterprefab;
    public UINextLevel nextlevel;

    public override StageData GetStageData
    {
        get { return DataSaveClass.dataclass.rankstagedata; }
        set { DataSaveClass.dataclass.rankstagedata = (RankStageData)value; }
    }

    public override StageData GetBeforeStageData
    {
        get { return DataSaveClass.dataclass.rankbeforedata; }
    }

    public override void StageInit()
    {
        base.StageInit();
        SpawnRankMonster(GetRandomPos());
    }

    /// <summary>
    /// The saved rank monster's cell is kept from the pools for the time of the base's init, then
    /// gets a new rank monster.
    /// </summary>
    public override void StageInit(SaveArray _data)
    {
        Math.Intvector2 rankpos = null;
        SaveMonster rank = null;
        for (int i = 0; i < ArrayLayout.count; i++)
        {
            for (int j = 0; j < ArrayLayout.count; j++)
            {
                if (_data.rows[i].monsters[j] != null && _data.rows[i].monsters[j].Rank)
                {
                    rankpos = new Math.Intvector2(i, j);
                    rank = _data.rows[i].monsters[j];
                    _data.rows[i].monsters[j] = null;
                }
            }
        }
        base.StageInit(_data);
        if (rankpos == null) return;
        _data.rows[rankpos.x].monsters[rankpos.y] = rank;
        SpawnRankMonster(rankpos);
    }

    void SpawnRankMonster(Math.Intvector2 _vec)
    {
        RankMonster monster = Instantiate(rankmonsterprefab);
        ControlObject.SetParent(transform, monster.transform, Vector3.one);
        monster.SettingMonster(DataSaveClass.dataclass.RankStage);
        // The texts show the rank, but the level leaves the pools' range so it never merges or wins.
        monster.level = -1;
        SettingMonsterOnStage(_vec, monster);
    }

    /// <summary>
    /// Runs before the base's turn end, whose save then holds the spent turn and the fight.
    /// </summary>
    protected override void TurnEnd()
    {
        DataSaveClass.dataclass.rankstagedata.lastturn--;
        bool clear = false;
        for (int i = 0; i < ArrayLayout.count; i++)
        {
            for (int j = 0; j < ArrayLayout.count; j++)
            {
                if (data.rows[i].monster[j] is RankMonster)
                    clear = Fight(new Math.Intvector2(i, j), (RankMonster)data.rows[i].monster[j]);
            }
        }
        base.TurnEnd();
        if (!clear && DataSaveClass.dataclass.rankstagedata.lastturn <= 0)
        {
            uigameover.OpenGameOver(ReStartGame);
        }
    }

    /// <summary>
    /// The neighbour with the highest ATK fights: at least the DEF kills the rank monster,
    /// less is eaten while the rank monster is hungry. Returns whether the rank is cleared.
    /// </summary>
    bool Fight(Math.Intvector2 _rankvec, RankMonster _rank)
    {
        Math.Intvector2 enemyvec = null;
        int[,] sides = { { -1, 0 }, { 1, 0 }, { 0, -1 }, { 0, 1 } };
        for (int k = 0; k < 4; k++)
        {
            int i = _rankvec.x + sides[k, 0];
            int j = _rankvec.y + sides[k, 1];
            if (i < 0 || i >= ArrayLayout.count || j < 0 || j >= ArrayLayout.count || !data.rows[i].row[j] || data.rows[i].monster[j] == null) continue;
            if (enemyvec == null || data.rows[i].monster[j].GetATK() > data.rows[enemyvec.x].monster[enemyvec.y].GetATK())
                enemyvec = new Math.Intvector2(i, j);
        }
        if (enemyvec == null) return false;
        MonsterBase enemy = data.rows[enemyvec.x].monster[enemyvec.y];
        bool left = GetTilePos(enemyvec).x < GetTilePos(_rankvec).x;
        if (enemy.GetATK() >= _rank.GetDefence())
        {
            _rank.Die(left, () =>
            {
                nextlevel.Open();
                DataSaveClass.dataclass.RankStage++;
                DataSaveClass.dataclass.RankPoint++;
                ReStartGame();
            });
            return true;
        }
        if (_rank.Hungry)
        {
            _rank.Hungry = false;
            data.rows[enemyvec.x].monster[enemyvec.y] = null;
            _rank.Attack(left, enemy.ByeMonster);
        }
        return false;
    }

    public override void ReStartGame()
    {
        DataSaveClass.dataclass.rankstagedata.lastturn = 200;
        base.ReStartGame();
        SpawnRankMonster(GetRandomPos());
        SaveData();
    }

    /// <summary>
    /// EndlessStage's save, into the rank data. RankPlay is set so the intro opens scene 2, the
    /// rank mode, on the next launch.
    /// </summary>
    protected override void SaveData()
    {
        SaveArray copy = new SaveArray();
        for (int i = 0; i < ArrayLayout.count; i++)
        {
            copy.rows[i] = new SaveArray.rowSaveData();
            for (int j = 0; j < ArrayLayout.count; j++)
            {
                if (data.rows[i].monster[j] != null)
                    copy.rows[i].monsters[j] = (SaveMonster)data.rows[i].monster[j];
            }
        }
        DataSaveClass.dataclass.rankstagedata.stagedata = copy;
        DataSaveClass.dataclass.RankPlay = true;
        DataSaveClass.SaveData();
    }
}
