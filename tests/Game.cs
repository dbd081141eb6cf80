using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as a player starts it, through the start program's host, saving into a temporary
/// folder. Static data is set back as a new process would have it.
/// </summary>
public class Game : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "math-tests-" + Guid.NewGuid().ToString("N"));
    Program program;

    public Game()
    {
        Application.dataPath = Path.Combine(folder, "Game_Data");
        NewProcess();
    }

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    public static PlayerData Data { get { return DataSaveClass.dataclass; } }

    static void NewProcess()
    {
        DataSaveClass.dataclass = new PlayerData();
        UIShop.DoubleTime = 0;
        RPG2048Manager.InPutLock = false;
        UnityPurchasing.Pays = false;
    }

    /// <summary>
    /// Starts the program again, as after quitting it; returns the first screen.
    /// </summary>
    public string Start()
    {
        NewProcess();
        program = new Program();
        return program.Command("wait 0");
    }

    public string Do(params string[] commands)
    {
        return string.Concat(commands.Select(c => program.Command(c)));
    }

    /// <summary>
    /// A saved board; each row is its cells by spaces: a level, R the rank monster, . or # empty.
    /// </summary>
    public static SaveArray Layout(params string[] rows)
    {
        var board = new SaveArray();
        for (int i = 0; i < 6; i++)
        {
            board.rows[i] = new SaveArray.rowSaveData();
            string[] cells = i < rows.Length ? rows[i].Split(' ') : new string[0];
            for (int j = 0; j < cells.Length; j++)
            {
                if (cells[j] == "R") board.rows[i].monsters[j] = new SaveMonster { level = -1, Rank = true };
                else if (cells[j] != "." && cells[j] != "#") board.rows[i].monsters[j] = new SaveMonster { level = int.Parse(cells[j]) };
            }
        }
        return board;
    }

    /// <summary>
    /// Puts the board into the stage data and saves the player's data.
    /// </summary>
    public static void Save(StageData stage, params string[] rows)
    {
        stage.stagedata = Layout(rows);
        DataSaveClass.SaveData();
    }

    /// <summary>
    /// The last board printed in a screen, a row a line, its cells by single spaces.
    /// </summary>
    public static string[] Board(string screen)
    {
        string[] lines = screen.Split('\n');
        int last = Array.FindLastIndex(lines, l => l.StartsWith("scene "));
        return lines.Skip(last + 1).Take(6).Select(l => string.Join(" ", l.Split(' ', StringSplitOptions.RemoveEmptyEntries))).ToArray();
    }

    public static int Monsters(string screen)
    {
        return Board(screen).Sum(row => row.Split(' ').Count(c => c != "." && c != "#"));
    }

    /// <summary>
    /// The text of the named line in the last screen, or null when it is not shown.
    /// </summary>
    public static string Line(string screen, string name)
    {
        string[] lines = screen.Split('\n');
        int last = Array.FindLastIndex(lines, l => l.StartsWith("scene "));
        string line = lines.Skip(last).FirstOrDefault(l => l.StartsWith(name + ": "));
        return line == null ? null : line.Substring(name.Length + 2).TrimEnd('\r');
    }

    public static Stage Stage { get { return UnityEngine.Object.FindObjectOfType<Stage>(); } }
}
