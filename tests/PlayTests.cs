/*
 * Plays the normal and endless stages through a fresh Game per test, disposed afterwards. Each
 * test arranges PlayerData or a board with Game.Save before game.Start, then acts with game.Do. It
 * checks the printed screen through Game.Board, Game.Line and Game.Monsters, or reads PlayerData
 * fields directly.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The player's jobs in the normal and endless stages, played through the start program.
/// </summary>
public class PlayTests : IDisposable
{
    readonly Game game = new Game();
    public void Dispose() { game.Dispose(); }

    /// <summary>
    /// Shortcut to Game.Data, which tests change before Start and read after moves.
    /// </summary>
    static PlayerData Data { get { return Game.Data; } }

    [Fact]
    public void IntroOpensTheNormalStageWithANewBoard()
    {
        string screen = game.Start();
        Assert.Equal(1, Engine.scene);
        // A new normal board holds two monsters.
        Assert.Equal(2, Game.Monsters(screen));
        Assert.Equal("SCORE : 0", Game.Line(screen, "score"));
    }

    [Fact]
    public void SwipeMergesMonstersRaisesScoreAndGoldAndSpawnsOne()
    {
        // Two level-0 monsters in row 0, three cells apart; swiping ur merges them into a level 1
        // in the first cell.
        Game.Save(Data.normalstagedata, "0 . . 0 . .");
        game.Start();
        string screen = game.Do("ur");
        Assert.Equal("1", Game.Board(screen)[0].Split(' ')[0]);
        // The merged monster plus one spawned monster.
        Assert.Equal(2, Game.Monsters(screen));
        // One merge of two level-0 monsters gives 200 score and 60 gold, and the turn takes the
        // delete cooldown from 40 to 39.
        Assert.Equal("SCORE : 200", Game.Line(screen, "score"));
        Assert.Equal("GOLD : 60", Game.Line(screen, "gold"));
        Assert.Equal("39 TURN", Game.Line(screen, "deletetext"));
    }

    [Fact]
    public void TurnSaveComesBackWhenTheProgramStartsAgain()
    {
        Game.Save(Data.normalstagedata, "0 . . 1 . .");
        game.Start();
        string[] board = Game.Board(game.Do("ur"));
        Assert.Equal(board, Game.Board(game.Start()));
    }

    [Fact]
    public void SkillsActSpendAChargeAndRestartTheirCooldown()
    {
        // Zeroing the last-use counts makes all three skills ready from the start, shown by their
        // short labels and full lights.
        Data.normalstagedata.LastDELETECount = 0;
        Data.normalstagedata.LastChangeCount = 0;
        Data.normalstagedata.LastShufflCount = 0;
        Game.Save(Data.normalstagedata, "1 2 3 . . .");
        string screen = game.Start();
        Assert.Equal("DEL", Game.Line(screen, "deletetext"));
        Assert.Equal("+++ +++ +++", Game.Line(screen, "lights"));
        // The first press arms delete and shows ESC; the second disarms it without spending a
        // charge.
        Assert.Equal("ESC", Game.Line(game.Do("press delete"), "deletetext"));
        Assert.Equal("DEL", Game.Line(game.Do("press delete"), "deletetext"));

        // Armed delete plus a tap on 0 0 removes the level-1 monster, uses one of three lights and
        // sets the cooldown to 40.
        screen = game.Do("press delete", "tap 0 0");
        Assert.Equal(". 2 3 . . .", Game.Board(screen)[0]);
        Assert.Equal("40 TURN", Game.Line(screen, "deletetext"));
        Assert.Equal("++- +++ +++", Game.Line(screen, "lights"));

        // change swaps the two tapped monsters, 2 and 3, and restarts its cooldown at 50.
        screen = game.Do("press change", "tap 0 1", "tap 0 2");
        Assert.Equal(". 3 2 . . .", Game.Board(screen)[0]);
        Assert.Equal("50 TURN", Game.Line(screen, "changetext"));

        // shuffle may move monsters anywhere, so only the sorted levels are compared; its cooldown
        // restarts at 60.
        screen = game.Do("press shuffle");
        Assert.Equal("2 3", string.Join(" ", Game.Board(screen).SelectMany(r => r.Split(' ')).Where(c => c != ".").OrderBy(c => c)));
        Assert.Equal("60 TURN", Game.Line(screen, "shuffletext"));
        Assert.Equal("++- ++- ++-", Game.Line(screen, "lights"));
    }

    [Fact]
    public void BackRestoresTheTurnThroughTheAdOnce()
    {
        // After one merge, back undoes the turn once through a rewarded video, returning board,
        // score and gold to their values before the swipe. A second back shows no ad.
        Game.Save(Data.normalstagedata, "0 . . 0 . .");
        game.Start();
        Assert.Equal("GOLD : 60", Game.Line(game.Do("ur"), "gold"));
        string screen = game.Do("press back");
        Assert.Contains("ad rewardedVideo", screen);
        Assert.Equal("0 . . 0 . .", Game.Board(screen)[0]);
        Assert.Equal(2, Game.Monsters(screen));
        Assert.Equal("SCORE : 0", Game.Line(screen, "score"));
        Assert.Equal("GOLD : 0", Game.Line(screen, "gold"));
        Assert.DoesNotContain("ad rewardedVideo", game.Do("press back"));
    }

    [Fact]
    public void FullBoardWithoutMergeOrSkillIsGameOverAndRestarts()
    {
        // After the swipe, row 0 reads 2 3 4 5 6 and the spawn; the rows below alternate 3 and 2.
        var rows = new[] { ". 2 3 4 5 6" }.Concat(Enumerable.Range(1, 5).Select(i => string.Join(" ", Enumerable.Range(0, 6).Select(j => 2 + (i + j) % 2))));
        // The swipe fills the board without any merge, so game over shows a score and gold of 0.
        Game.Save(Data.normalstagedata, rows.ToArray());
        game.Start();
        string screen = game.Do("ur");
        Assert.Equal("SCORE : 0", Game.Line(screen, "gameoverscore"));
        Assert.Equal("GOLD : 0", Game.Line(screen, "gameovergold"));
        screen = game.Do("press restart");
        Assert.Null(Game.Line(screen, "gameoverscore"));
        Assert.Equal(2, Game.Monsters(screen));
        // After restart, back has nothing to undo, so no ad shows.
        Assert.DoesNotContain("ad rewardedVideo", game.Do("press back"));
    }

    [Fact]
    public void LevelNineteenWinsAndVictoryRestarts()
    {
        // Two level-18 monsters merge into level 19, which brings up the victory popup. The
        // expected score uses "#,##0" in the current culture, so the separator matches the
        // machine's.
        Game.Save(Data.normalstagedata, "18 18 . . . .");
        game.Start();
        string screen = game.Do("ur");
        Assert.Equal("SCORE : " + 2000.ToString("#,##0"), Game.Line(screen, "victoryscore"));
        screen = game.Do("press victory");
        // victory starts a new board with two monsters and a score of 0.
        Assert.Null(Game.Line(screen, "victoryscore"));
        Assert.Equal(2, Game.Monsters(screen));
        Assert.Equal("SCORE : 0", Game.Line(screen, "score"));
    }

    [Fact]
    public void EscapeOpensAndClosesTheSettingPanel()
    {
        game.Start();
        // The first esc opens the setting panel, whose title prints; the second closes it.
        Assert.Equal("SETTING", Game.Line(game.Do("esc"), "title"));
        Assert.Null(Game.Line(game.Do("esc"), "title"));
    }

    [Fact]
    public void SoundButtonsMuteMusicAndEffects()
    {
        game.Start();
        // Swap sound lines appear in Command's output while effects are on.
        Assert.Contains("sound Swap", game.Do("ur"));
        // After muting, bgm shows muted, no Swap sound prints and SFXSound is stored false.
        string screen = game.Do("press setting", "press bgm", "press sfx", "press close");
        Assert.Equal("muted", Game.Line(screen, "bgm"));
        Assert.DoesNotContain("sound Swap", game.Do("ul"));
        Assert.False(Data.SFXSound);
    }

    [Fact]
    public void HudShowsTheChangeThenFadesIt()
    {
        Game.Save(Data.normalstagedata, "0 0 . . . .");
        game.Start();
        string screen = game.Do("ur");
        // The change texts show the gain right after the merge. After a second of frames their
        // alpha is 0 and PrintScreen leaves them out.
        Assert.Equal("+200", Game.Line(screen, "scorechange"));
        Assert.Equal("+60", Game.Line(screen, "goldchange"));
        Assert.Null(Game.Line(game.Do("wait 1"), "scorechange"));
    }

    [Fact]
    public void UpgradesCostGoldOrRankPoints()
    {
        Data.Gold = 10000;
        Data.RankPoint = 3;
        DataSaveClass.SaveData();
        game.Start();
        // Starting from 10000, three stat upgrades leave 1000 gold, so their first levels cost
        // 9000 together. Each button then disappears, which Press reports as no button.
        string screen = game.Do("press upgrade", "press atk", "press gold", "press luck");
        Assert.Equal(1000, Data.Gold);
        Assert.Equal("ATK 1% GOLD 1% LUCK " + 0.1f + "%", Game.Line(screen, "upgradeshow"));
        Assert.Contains("no button atk", game.Do("press atk"));

        // The three skill upgrades take one rank point each, spending all 3.
        game.Do("press deleteup", "press changeup", "press shuffleup");
        Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { Data.DeleteUp, Data.ChangeUp, Data.ShuffleUp, Data.RankPoint });
        Assert.Contains("no button deleteup", game.Do("press deleteup"));
    }

    [Fact]
    public void AdDoublesGoldForTenMinutes()
    {
        Game.Save(Data.normalstagedata, "0 0 . . . .");
        game.Start();
        // The ad starts a ten-minute double, and the countdown already reads 09:5 plus a digit
        // after the frames the command ran.
        string screen = game.Do("press shop", "press x2", "press close");
        Assert.StartsWith("X2  09:5", Game.Line(screen, "doublegold").Trim());
        game.Do("ur");
        // One level-0 merge gives 60 gold, doubled to 120.
        Assert.Equal(120, Data.Gold);
        // wait 600 runs past the ten minutes, and the doublegold line is gone.
        Assert.Null(Game.Line(game.Do("wait 600"), "doublegold"));
    }

    [Fact]
    public void PurchaseGrantsDoubleGoldOnlyWhenPaid()
    {
        game.Start();
        // With Pays false the stub store declines, and the failure reason appears in the output.
        string screen = game.Do("press shop", "press buy");
        Assert.Contains("PaymentDeclined", screen);
        Assert.False(Data.DoubleGold);

        // Once paid, doublegold shows X2 with no countdown, and DoubleGold survives a fresh
        // program start.
        UnityPurchasing.Pays = true;
        screen = game.Do("press buy");
        Assert.Equal("X2", Game.Line(screen, "doublegold").Trim());
        game.Start();
        Assert.True(Data.DoubleGold);
    }

    [Fact]
    public void LeaderboardReportsTheBestScoresAndTheRank()
    {
        Data.normalstagedata.Score = 1234;
        Data.endlessstagedata.Score = 567;
        Data.RankStage = 3;
        DataSaveClass.SaveData();
        game.Start();
        // One leaderboard line per board with its best value: the normal score, the rank stage and
        // the endless score.
        string screen = game.Do("press leaderboard");
        Assert.Contains("leaderboard YOUR_NORMAL_LEADERBOARD_ID 1234", screen);
        Assert.Contains("leaderboard YOUR_RANK_LEADERBOARD_ID 3", screen);
        Assert.Contains("leaderboard YOUR_ENDLESS_LEADERBOARD_ID 567", screen);
    }

    [Fact]
    public void EndlessModeKeepsItsOwnScoreAndBoard()
    {
        Data.normalstagedata.Score = 900;
        Game.Save(Data.normalstagedata, "5 . . . . .");
        // Normal and endless keep separate saved boards. Entering endless shows its own board and
        // a score of 0, not normal's 900.
        Game.Save(Data.endlessstagedata, ". . 0 . . .");
        game.Start();
        string screen = game.Do("press endless");
        Assert.Equal(3, Engine.scene);
        Assert.Equal(". . 0 . . .", Game.Board(screen)[0]);
        Assert.Equal("SCORE : 0", Game.Line(screen, "score"));
        game.Do("ur");
        // The endless save holds the level 0 in row 0, cell 0, and going back to normal shows its
        // board and score unchanged.
        Assert.Equal(0, Data.endlessstagedata.stagedata.rows[0].monsters[0].level);

        screen = game.Do("press normal");
        Assert.Equal("5 . . . . .", Game.Board(screen)[0]);
        Assert.Equal("SCORE : 900", Game.Line(screen, "score"));
    }
}
