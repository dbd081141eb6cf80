/*
 * Plays the rank mode of scene 2 through a fresh Game per test. Tests arrange Data.rankstagedata
 * and RankPlay, then check the rank monster's texts, the board and PlayerData.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rank mode of scene 2, played through the start program.
/// </summary>
public class RankTests : IDisposable
{
    readonly Game game = new Game();
    public void Dispose() { game.Dispose(); }

    static PlayerData Data { get { return Game.Data; } }

    [Fact]
    public void RankButtonOpensARankBoard()
    {
        game.Start();
        string screen = game.Do("press rank");
        Assert.Equal(2, Engine.scene);
        Assert.Equal("RANK.1", Game.Line(screen, "ranklevel"));
        Assert.Equal("DEF 500", Game.Line(screen, "rankdef"));
        Assert.Single(Game.Board(screen).SelectMany(r => r.Split(' ')), c => c == "R");
        // A new rank board counts 3 monsters, one more than a new normal board.
        Assert.Equal(3, Game.Monsters(screen));
    }

    [Fact]
    public void StrongNeighbourClearsTheRankAndThePointBuysASkill()
    {
        // With RankPlay set, Start lands in the rank stage with this saved board.
        Data.RankPlay = true;
        Game.Save(Data.rankstagedata, "R . 4 . . .");
        game.Start();
        // The level-4 monster beats rank 1, so RankStage and RankPoint become 1 and rank 2 shows
        // DEF 550, 50 more than rank 1.
        string screen = game.Do("ur");
        Assert.Equal("RANK 1 CLEAR", Game.Line(screen, "nextleveltext"));
        Assert.Equal(new[] { 1, 1 }, new[] { Data.RankStage, Data.RankPoint });
        Assert.Equal("RANK.2", Game.Line(screen, "ranklevel"));
        Assert.Equal("DEF 550", Game.Line(screen, "rankdef"));
        Assert.Equal(3, Game.Monsters(screen));
        Assert.Null(Game.Line(game.Do("press ok"), "nextleveltext"));

        // The one rank point pays for the delete upgrade.
        game.Do("press upgrade", "press deleteup");
        Assert.Equal(new[] { 1, 0 }, new[] { Data.DeleteUp, Data.RankPoint });
    }

    [Fact]
    public void HungryRankMonsterEatsOneWeakNeighbourOnce()
    {
        Data.RankPlay = true;
        Game.Save(Data.rankstagedata, "R 1 . . . .", "1 . . . . .", ". . . . . .", ". . . . 2 .");
        game.Start();
        Stage stage = Game.Stage;
        RankMonster rank = (RankMonster)stage.data.rows[0].monster[0];
        MonsterBase eaten = stage.data.rows[1].monster[0];
        MonsterBase spared = stage.data.rows[0].monster[1];

        // Only the level 1 below R is eaten: its object is deactivated and its cell holds another
        // monster. The level 1 beside R stays the same object.
        game.Do("ur");
        Assert.False(rank.Hungry);
        Assert.False(eaten.gameObject.activeSelf);
        Assert.NotSame(eaten, stage.data.rows[1].monster[0]);
        Assert.Same(spared, stage.data.rows[0].monster[1]);

        // Hunger is spent, so after the next swipe R keeps its cell and the cell beside it is
        // filled.
        game.Do("ul");
        Assert.Same(rank, stage.data.rows[0].monster[0]);
        Assert.NotNull(stage.data.rows[0].monster[1]);
    }

    [Fact]
    public void RankMonsterNeverMergesWithItsLevel()
    {
        Data.RankPlay = true;
        Game.Save(Data.rankstagedata, "R . 0 . . .");
        game.Start();
        // After ur, the level 0 does not merge with R, and R stays first in row 0.
        Assert.Equal("R", Game.Board(game.Do("ur"))[0].Split(' ')[0]);
    }

    [Fact]
    public void RankSaveReopensTheRankStageFromTheIntro()
    {
        // RankPlay is not set, so Start opens the normal stage. After entering rank and playing a
        // turn, a new Start reopens scene 2 with the same board.
        Game.Save(Data.rankstagedata, ". . R . . .", ". . . . . .", ". . . 0 . .");
        game.Start();
        Assert.Equal(1, Engine.scene);
        game.Do("press rank");
        string[] board = Game.Board(game.Do("ur"));
        Assert.Equal("R", board[0].Split(' ')[0]);

        string screen = game.Start();
        Assert.Equal(2, Engine.scene);
        Assert.Equal(board, Game.Board(screen));
    }

    [Fact]
    public void LastTurnRunningOutFailsAndRestartGivesTheTurnsBack()
    {
        Data.RankPlay = true;
        // One turn left: the swipe uses it and the game over reads RANK 0 FAIL..., and restart
        // sets lastturn back to 200.
        Data.rankstagedata.lastturn = 1;
        Game.Save(Data.rankstagedata, "R . . . . .", ". . . . . .", ". . . 0 . .");
        game.Start();
        string screen = game.Do("ur");
        Assert.Equal("RANK 0 FAIL...", Game.Line(screen, "gameoverscore"));

        screen = game.Do("press restart");
        Assert.Null(Game.Line(screen, "gameoverscore"));
        Assert.Equal(200, Data.rankstagedata.lastturn);
        Assert.Equal(3, Game.Monsters(screen));
    }
}
