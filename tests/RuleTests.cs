/*
 * These tests check the game's rules. Most tests save a board, start a stage, feed input strings
 * to game.Do and read the returned screen text through Game's helpers (Board, Line, Monsters).
 * Player state lives in the static Game.Data record, so each test sets the fields it needs before
 * calling Game.Save and game.Start. The remaining tests call the data classes, dictionaries and
 * MathSystem directly, with no running stage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using com.spacepuppy.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on: saving, the pools, moves, the end of a game, the sound
/// dictionary, luck, the stage data, the player's prices and bonuses, and MathSystem.
/// </summary>
public class RuleTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new RuleTests instance for every test, so each test gets its own Game, and
    /// Dispose tears it down afterwards.
    /// </summary>
    readonly Game game = new Game();
    public void Dispose() { game.Dispose(); }

    static PlayerData Data { get { return Game.Data; } }

    [Fact]
    public void SaveThenLoadBringsThePlayerDataBack()
    {
        Data.Gold = 1234;
        Data.RankPlay = true;
        Data.BGMSound = false;
        Data.rankstagedata.lastturn = 17;
        // The row "3 . R" is read back below as a level-3 monster, an empty cell and a monster
        // whose Rank is true.
        Game.Save(Data.normalstagedata, "3 . R");
        Assert.StartsWith(System.IO.Path.GetTempPath(), DataSaveClass.GetDataPath("data"));
        // The save path must sit under the temp directory, and the file read as Latin-1 must not
        // name the PlayerData type in plain text.
        Assert.DoesNotContain(nameof(PlayerData), File.ReadAllText(DataSaveClass.GetDataPath("data"), Encoding.Latin1));

        // Swapping in a blank record before LoadData proves that every value asserted below came
        // from the file.
        DataSaveClass.dataclass = new PlayerData();
        DataSaveClass.LoadData();
        Assert.Equal(1234, Data.Gold);
        Assert.True(Data.RankPlay);
        Assert.False(Data.BGMSound);
        Assert.Equal(17, Data.rankstagedata.lastturn);
        Assert.Equal(3, Data.normalstagedata.stagedata.rows[0].monsters[0].level);
        Assert.Null(Data.normalstagedata.stagedata.rows[0].monsters[1]);
        Assert.True(Data.normalstagedata.stagedata.rows[0].monsters[2].Rank);
    }

    [Fact]
    public void PoolHandsOutAMonsterAndHasItBackWhenItIsDisabled()
    {
        MonsterPool pool = new GameObject("pool", typeof(RectTransform)).AddComponent<MonsterPool>();
        pool.initialcount = 1;
        pool.montserprefab = Program.MakeMonsterPrefab<MonsterBase>(0);
        pool.Initial();
        MonsterBase monster = pool.GetObj(true);
        Assert.True(monster.gameObject.activeSelf);
        // ByeMonster disables the monster, so the pool hands the same instance back; asking again
        // while that one is out must give a different monster.
        monster.ByeMonster();
        Assert.Same(monster, pool.GetObj(true));
        Assert.NotSame(monster, pool.GetObj(true));
    }

    /// <summary>
    /// Starts the normal stage on the board of the rows, whose # cells are out of play as a
    /// scene's layout sets them.
    /// </summary>
    Stage StartOnLayout(params string[] rows)
    {
        Game.Save(Data.normalstagedata);
        game.Start();
        Stage stage = Game.Stage;
        for (int i = 0; i < rows.Length; i++)
        {
            string[] cells = rows[i].Split(' ');
            // A cell is in play unless its token is "#". The row flags are set before StageInit
            // places the monsters from Game.Layout.
            for (int j = 0; j < cells.Length; j++) stage.data.rows[i].row[j] = cells[j] != "#";
        }
        stage.StageInit(Game.Layout(rows));
        return stage;
    }

    [Fact]
    public void MovesAndMergesKeepToTheCellsInPlay()
    {
        StartOnLayout("# 0 . 0 . .", "# . . 3 . .");

        // Nothing can move up its column: the turn is handed back with no spawn.
        string screen = game.Do("ul");
        Assert.Equal(new[] { "# 0 . 0 . .", "# . . 3 . ." }, Game.Board(screen).Take(2));
        Assert.Equal(3, Game.Monsters(screen));
        // The deletetext line still reads 40 TURN after the refused swipe.
        Assert.Equal("40 TURN", Game.Line(screen, "deletetext"));

        // "ur" runs along each row toward column 0: the two level-0 monsters merge into a level 1
        // beside the #, the 3 slides left, and one spawn keeps the count at 3.
        screen = game.Do("ur");
        Assert.Equal(new[] { "#", "1" }, Game.Board(screen)[0].Split(' ').Take(2));
        Assert.Equal(new[] { "#", "3" }, Game.Board(screen)[1].Split(' ').Take(2));
        Assert.Equal(3, Game.Monsters(screen));
    }

    [Theory]
    [InlineData("tap 2 2", 0, true)]
    [InlineData("tap 0 1", 0, false)]
    [InlineData("tap 2 2", 1, false)]
    public void GameIsOverOnlyWhenFullWithoutMergeOrReadySkill(string swapwith, int deletes, bool over)
    {
        Data.normalstagedata.LastChangeCount = 0;
        Data.normalstagedata.LastChangeSkillCount = 1;
        Data.normalstagedata.LastDELETECount = 0;
        Data.normalstagedata.LastDeleteSkillCount = deletes;
        Data.normalstagedata.LastShuffleSkillCount = 0;
        // The checkerboard has 2 + (i+j)%2, so row 0 is "2 3 2 3 2 3" and no neighbours match. The
        // one change skill swaps cell (0,0) with another. Swapping it with (2,2), also level 2,
        // leaves no merge, so the game ends. Swapping it with (0,1) puts a 3 beside the 3 at
        // (1,0), so a merge is possible. A remaining delete skill also keeps the game going.
        Game.Save(Data.normalstagedata, Enumerable.Range(0, 6).Select(i => string.Join(" ", Enumerable.Range(0, 6).Select(j => 2 + (i + j) % 2))).ToArray());
        game.Start();
        string screen = game.Do("press change", "tap 0 0", swapwith);
        Assert.Equal(over, Game.Line(screen, "gameoverscore") != null);
    }

    /// <summary>
    /// A monster stopped by another across a cell out of play stops on the last cell in play
    /// before it, in each of the four directions.
    /// </summary>
    [Theory]
    [InlineData("ur", "3 # . 5", 0, 2)]
    [InlineData("dl", "5 . . . # 3", 0, 3)]
    [InlineData("ul", "3/#/./5", 2, 0)]
    [InlineData("dr", "5/./././#/3", 3, 0)]
    public void BlockedMonsterStopsOnTheLastCellInPlay(string swipe, string layout, int i, int j)
    {
        // A "/" splits the layout into rows, so "ul" and "dr" act on a column. For example, "ur"
        // on "3 # . 5" slides the 5 left and stops it at column 2, before the # at column 1.
        Stage stage = StartOnLayout(layout.Split('/'));
        game.Do(swipe);
        Assert.Equal(5, stage.data.rows[i].monster[j].level);
    }

    [Fact]
    public void ShuffleThatLeavesNoMergeAndNoSkillEndsTheGame()
    {
        Data.normalstagedata.LastDeleteSkillCount = 0;
        Data.normalstagedata.LastChangeSkillCount = 0;
        Data.normalstagedata.LastShufflCount = 0;
        Data.normalstagedata.LastShuffleSkillCount = 1;
        string outofplay = "# # # # # #";
        // Only the three cells 1 2 3 are in play, so no order the shuffle produces can merge. With
        // the last shuffle skill spent and no other skill left, the game ends.
        StartOnLayout("1 2 3 # # #", outofplay, outofplay, outofplay, outofplay, outofplay);
        Assert.Equal("SCORE : 0", Game.Line(game.Do("press shuffle"), "gameoverscore"));
    }

    /// <summary>
    /// Writes the private arrays and then raises OnAfterDeserialize, as Unity does after loading.
    /// The fields are looked up on the base type because private fields declared there are not
    /// found through a derived type such as LocalDictionary.
    /// </summary>
    static void Deserialize<TKey, TValue>(SerializableDictionaryBase<TKey, TValue> dictionary, TKey[] keys, TValue[] values)
    {
        Type type = typeof(SerializableDictionaryBase<TKey, TValue>);
        type.GetField("_keys", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dictionary, keys);
        type.GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dictionary, values);
        ((ISerializationCallbackReceiver)dictionary).OnAfterDeserialize();
    }

    /// <summary>
    /// A key added after the paired ones repeats the last key, as an added array slot does.
    /// </summary>
    [Fact]
    public void AddedDictionaryKeyKeepsThePairedValues()
    {
        var sounds = new SoundManager.LocalDictionary();
        AudioSource swap = new AudioSource(), open = new AudioSource();
        // There are three keys but only two values. The extra OPEN must not replace the paired
        // value, and the missing CLOSE key reads as null rather than throwing.
        Deserialize(sounds, new[] { SFX.Swap, SFX.OPEN, SFX.OPEN }, new[] { swap, open });
        Assert.Same(open, sounds[SFX.OPEN]);
        Assert.Null(sounds[SFX.CLOSE]);

        var names = new SerializableDictionaryBase<string, int>();
        Deserialize(names, new[] { "a", "a" }, new[] { 1 });
        Assert.Equal(1, names["a"]);
        Assert.Single(names);
    }

    [Fact]
    public void LuckyMergeSkipsALevelBelowTheTop()
    {
        Data.LuckUp = 1000;
        Game.Save(Data.normalstagedata, "0 0 . . . .", "16 16 . . . .", "18 18 . . . .");
        game.Start();
        // With luck on, 0+0 gives 2 and 16+16 gives 18, one level above a plain merge. 18+18 gives
        // only 19.
        string[] board = Game.Board(game.Do("ur"));
        Assert.Equal(new[] { "2", "18", "19" }, board.Take(3).Select(r => r.Split(' ')[0]));
    }

    [Fact]
    public void StageDataCopyIsDeepAndSkipsAMissingBoard()
    {
        var source = new RankStageData { LastDELETECount = 5, EarnGold = 30, lastturn = 7, stagedata = Game.Layout("4") };
        source.Score = 900;
        var copy = new RankStageData();
        copy.Copy(source);
        // Changing the source board after Copy must leave the copy at level 4, so the board is
        // copied deeply.
        source.stagedata.rows[0].monsters[0].level = 9;
        Assert.Equal(4, copy.stagedata.rows[0].monsters[0].level);
        Assert.Equal(new[] { 5, 30, 7, 900, 900 }, new[] { copy.LastDELETECount, copy.EarnGold, copy.lastturn, copy.Score, copy.BestScore });

        var kept = new StageData { LastDELETECount = 1 };
        // The source has no board, so the whole copy is skipped and LastDELETECount keeps its 1.
        kept.Copy(new StageData());
        Assert.Equal(1, kept.LastDELETECount);
        kept.Score = 500;
        // BestScore keeps the highest Score ever set, not the last one.
        kept.Score = 100;
        Assert.Equal(500, kept.BestScore);
    }

    [Fact]
    public void PricesAndBonusesFollowTheUpgrades()
    {
        // The price rises by 150 per level: 3000 + 150*10 = 4500.
        Assert.Equal(new[] { 3000, 3150, 4500 }, new[] { Data.GetUpgradeMoney(0), Data.GetUpgradeMoney(1), Data.GetUpgradeMoney(10) });
        Data.AtkUp = 10;
        Data.GoldUp = 50;
        // AtkUp 10 adds 10%, so 1000 gives 1100. GoldUp 50 adds 50%, so 30 gives 45.
        Assert.Equal(1100, Data.GetPlusAtk(1000));
        Assert.Equal(45, Data.GetPlusGold(30));

        var stage = new StageData();
        // PlusGold does not apply GoldUp. It doubles the amount when DoubleTime is nonzero or
        // DoubleGold is true: 60 + 120 + 120 = 300, and the same sum goes into EarnGold.
        Data.PlusGold(60, stage);
        UIShop.DoubleTime = 1;
        Data.PlusGold(60, stage);
        UIShop.DoubleTime = 0;
        Data.DoubleGold = true;
        Data.PlusGold(60, stage);
        Assert.Equal(300, Data.Gold);
        Assert.Equal(300, stage.EarnGold);

        Assert.False(Data.GetLuckFlag());
        Data.LuckUp = 1000;
        Assert.True(Data.GetLuckFlag());
    }

    [Fact]
    public void MathSystemMeasuresAndSearches()
    {
        // 125.4 seconds gives minutes, then seconds padded to two digits, with the fraction
        // dropped.
        Assert.Equal("2/05", MathSystem.GetTimeFromsecond(125.4f));
        // From (30,30) to (37,2), dx is 7 and dy is -28. The distance is sqrt(833), about 28.86,
        // and the angle is about 284 degrees.
        Assert.InRange(MathSystem.getAngle(30, 30, 37, 2), 283.5f, 284.5f);
        Assert.InRange(MathSystem.GetDistanc(30, 30, 37, 2), 28.8f, 28.9f);
        Assert.InRange(MathSystem.GetXPytha(new Vector3(0f, 10f), 45f, 0f).x, 9.99f, 10.01f);
        Assert.InRange(MathSystem.GetYPytha(new Vector3(10f, 0f), 45f, 0f).y, 9.99f, 10.01f);
        // The upper bound is inclusive.
        Assert.True(new MathSystem.MinMaxFunc(1f, 2f).GetBetweenValue(2f));
        Assert.False(new MathSystem.MinMaxFunc(1f, 2f).GetBetweenValue(2.5f));

        var list = new List<uint> { 10, 20, 30 };
        bool max;
        // On the sorted list, 15 gives index 1 (the first larger value), 35 gives the last index,
        // and an empty list gives -1. An exact match such as 20 sets max to true.
        Assert.Equal(new[] { 1, 2, -1 }, new[] { MathSystem.GetIndex(list, 15), MathSystem.GetIndex(list, 35), MathSystem.GetIndex(new List<uint>(), 1) });
        Assert.Equal(1, MathSystem.GetIndex(list, 20, out max));
        Assert.True(max);
        MathSystem.GetIndex(list, 15, out max);
        Assert.False(max);

        var items = Enumerable.Range(0, 20).ToList();
        // Shuffle reorders the list in place and must keep exactly the same elements.
        MathSystem.Shuffle(ref items);
        Assert.Equal(Enumerable.Range(0, 20), items.OrderBy(x => x));
    }
}
