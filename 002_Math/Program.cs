/*
 * Drives the game from typed text. The constructor registers a builder for each scene index and
 * loads scene 0, then Main passes each input line to Command until input ends or "quit" comes.
 * Command turns one line into Input changes or a button click and steps Engine.Frame at a fixed
 * 1/60 s until Engine.busy has been false for a few frames in a row. It returns everything the
 * game printed meanwhile, followed by a text picture of the screen. BuildIntro and BuildStage make
 * each scene in code: every object gets a RectTransform, sprites are empty, and every reference
 * the game's components read is assigned by hand.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part of loading scene 0, builds each scene as its Unity scene
/// holds it (with blank art), runs the frames, and takes the player's touches as typed commands.
/// </summary>
public class Program
{
    /// <summary>
    /// Each Engine.Frame call advances this much game time, so one second of "wait" is about 60
    /// frames.
    /// </summary>
    const float FrameTime = 1f / 60f;
    /// <summary>
    /// Frames with nothing running before the screen counts as settled.
    /// </summary>
    const int QuietFrames = 2;
    /// <summary>
    /// Upper bound on the settle loop in Command: 3600 frames, one minute of game time. If
    /// Engine.busy never clears, Command stops there and prints the screen anyway.
    /// </summary>
    const int MaxSettleFrames = 60 * 60;

    public static void Main()
    {
        Program program = new Program();
        // With "wait 0" the wait loop runs no frame, but the settle loop still runs. The first
        // output is therefore the screen after scene 0 has loaded and calmed down.
        Console.Write(program.Command("wait 0"));
        string line;
        // Ends at end of input or on a line that reads "quit" apart from surrounding spaces;
        // "quit" itself never reaches Command.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(program.Command(line));
    }

    public Program()
    {
        Engine.scenes[0] = BuildIntro;
        // Scenes 1 to 3 share BuildStage and differ only in the stage, game-over and HUD types.
        // The tests expect 2 to be the rank mode and 3 the endless mode.
        Engine.scenes[1] = () => BuildStage(typeof(Stage), typeof(UIGameOver), typeof(UIShowPlayerData));
        Engine.scenes[2] = () => BuildStage(typeof(RankStage), typeof(UIRankGameOver), typeof(UIShowRankPlayerData));
        Engine.scenes[3] = () => BuildStage(typeof(EndlessStage), typeof(UIEndlessGameOver), typeof(UIShowEndlessPlayerData));
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Plays one command, runs the frames until the moves and animations settle, and returns
    /// what was printed, the screen last.
    /// </summary>
    public string Command(string line)
    {
        // Everything written to Console during the command goes into printed, including the sound
        // and ad lines the tests search for. The old writer is kept so that finally can put it
        // back even when parsing throws.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            // Empty pieces from repeated spaces are dropped, and a blank line leaves words empty
            // and falls through to the help text. A missing or non-numeric argument to tap or wait
            // throws out of Command.
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words.Length > 0 ? words[0] : "")
            {
                // Each swipe is diagonal, with x and y at ±1. For example, "ul" drags 100 units
                // left and 100 up.
                case "ul": Swipe(-1f, 1f); break;
                case "ur": Swipe(1f, 1f); break;
                case "dl": Swipe(-1f, -1f); break;
                case "dr": Swipe(1f, -1f); break;
                case "tap": Tap(int.Parse(words[1]), int.Parse(words[2])); break;
                case "esc":
                    // One frame with Escape down; the settle loop below then plays out whatever
                    // that key opened or closed.
                    Input.keyDown = KeyCode.Escape;
                    Engine.Frame(FrameTime);
                    break;
                case "wait":
                    // Counts down in FrameTime steps, so "wait 0.5" runs about 30 frames and zero
                    // or a negative time runs none. InvariantCulture makes "0.5" parse the same
                    // under any locale.
                    for (float time = float.Parse(words[1], CultureInfo.InvariantCulture); time > 0f; time -= FrameTime)
                        Engine.Frame(FrameTime);
                    break;
                case "press": Press(words[1]); break;
                default:
                    Console.WriteLine("commands: ul, ur, dl, dr, tap I J, esc, wait S, press NAME, quit");
                    break;
            }
            // quiet counts frames in a row with Engine.busy false and drops back to 0 on any busy
            // frame. Example: busy on frames 0 to 4 and idle on 5 and 6 stops the loop after 7
            // frames.
            int quiet = 0;
            for (int frame = 0; frame < MaxSettleFrames && quiet < QuietFrames; frame++)
            {
                Engine.Frame(FrameTime);
                quiet = Engine.busy ? 0 : quiet + 1;
            }
            // Printed for every command, the help text included, so each output ends with the
            // screen.
            PrintScreen();
        }
        finally
        {
            // Restores Console even when a command throws, so Main's own writes go to the real
            // output.
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    /// <summary>
    /// A press, a drag and a release through Input, which SwipeControl reads.
    /// </summary>
    static void Swipe(float x, float y)
    {
        // Presses at the origin, moves halfway, then releases at 100 times the direction, one
        // frame per step. The drag is spread over three frames instead of jumping in one.
        Input.mousePosition = Vector3.zero;
        Input.mouseButtonDown = true;
        Engine.Frame(FrameTime);
        Input.mousePosition = new Vector3(x * 50f, y * 50f);
        Engine.Frame(FrameTime);
        Input.mousePosition = new Vector3(x * 100f, y * 100f);
        Input.mouseButtonUp = true;
        Engine.Frame(FrameTime);
    }

    static void Tap(int x, int y)
    {
        // Picks the first tile among those FindObjectsOfType returns whose X and Y equal the two
        // numbers. If there is none, the command only prints, and the settle loop still runs.
        TileBase tile = UnityEngine.Object.FindObjectsOfType<TileBase>().FirstOrDefault(t => t.X == x && t.Y == y);
        if (tile == null)
        {
            Console.WriteLine("no tile " + x + "_" + y);
            return;
        }
        // A press and a release at the tile's position with no movement between them, on two
        // separate frames.
        Input.mousePosition = tile.transform.position;
        Input.mouseButtonDown = true;
        Engine.Frame(FrameTime);
        Input.mouseButtonUp = true;
        Engine.Frame(FrameTime);
    }

    static void Press(string name)
    {
        // Matches the exact GameObject name and clicks the first match FindObjectsOfType yields.
        // onClick is invoked directly, so no frame passes before Command's settle loop.
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        if (button == null) Console.WriteLine("no button " + name);
        else button.onClick.Invoke();
    }

    /// <summary>
    /// The board, one line per data.rows index (level, . empty, # out of play, R the rank
    /// monster), then each text that shows, the skills' lights and the music.
    /// </summary>
    static void PrintScreen()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("scene " + Engine.scene);
        // The cast in BuildStage makes every stage type a Stage, so this also finds the rank and
        // endless stages. In the intro there is none, and only the scene line and texts print.
        Stage stage = UnityEngine.Object.FindObjectOfType<Stage>();
        if (stage != null)
        {
            foreach (ArrayLayout.rowData row in stage.data.rows)
            {
                for (int j = 0; j < row.row.Length; j++)
                {
                    // A cell prints # when row.row[j] is false, . when it holds no monster, R for
                    // a RankMonster and the level otherwise. PadLeft(3) right-aligns it in three
                    // characters, so level 12 gives " 12".
                    string cell = !row.row[j] ? "#" : row.monster[j] == null ? "." : row.monster[j] is RankMonster ? "R" : row.monster[j].level.ToString();
                    screen.Append(cell.PadLeft(3));
                }
                screen.AppendLine();
            }
        }
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // Leaves out texts whose alpha is 0, such as a change text that has faded, and texts
            // under a MonsterPool. Line breaks become spaces so each text is one line starting
            // with its name.
            if (text.color.a > 0f && text.GetComponentInParent<MonsterPool>() == null)
                screen.AppendLine(text.name + ": " + text.text.Replace(Environment.NewLine, " "));
        }
        if (stage != null)
        {
            screen.Append("lights:");
            // Prints delete, change and shuffle in that order, each light as + when its On object
            // is active and - otherwise. For example, one delete use gives "++- +++ +++".
            foreach (UIOnOff[] lights in new[] { stage.deleteOn, stage.ChangeOn, stage.ShuffleOn })
                screen.Append(" " + string.Concat(lights.Select(l => l.On.activeSelf ? "+" : "-")));
            screen.AppendLine();
            screen.AppendLine("bgm: " + (stage.soundmanager.bgm.mute ? "muted" : "on"));
        }
        Console.Write(screen.ToString());
    }

    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        // Every object gets a RectTransform at creation, and the components are added in the order
        // given.
        GameObject obj = new GameObject(name, typeof(RectTransform));
        // SetParent with false keeps the new object's local values; a null parent leaves it at the
        // root.
        if (parent != null) obj.transform.SetParent(parent, false);
        foreach (Type type in types) obj.AddComponent(type);
        return obj;
    }

    static Text MakeText(string name, Transform parent, string text = "")
    {
        Text made = Make(name, parent, typeof(Text)).GetComponent<Text>();
        made.text = text;
        return made;
    }

    static Button MakeButton(string name, Transform parent, Action click)
    {
        Button button = Make(name, parent, typeof(Button)).GetComponent<Button>();
        // A null click gives a button with no listener from here.
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// A closed panel that the button openbutton opens with Stage.OpenUI; its close button closes it.
    /// </summary>
    static Button MakePanel(string name, Transform parent, Stage stage, string openbutton, out GameObject panel)
    {
        GameObject made = Make(name, parent);
        // The title is the open button's name in capitals, so "setting" gives the "SETTING" that
        // the escape test reads.
        MakeText("title", made.transform, openbutton.ToUpperInvariant());
        MakeButton("close", made.transform, () => stage.CloseUI(made));
        made.SetActive(false);
        panel = made;
        // The open button sits on parent, outside the panel, so it can still be found while the
        // panel is inactive. Both lambdas hold the same panel object.
        return MakeButton(openbutton, parent, () => stage.OpenUI(made));
    }

    static void BuildIntro()
    {
        GameObject intro = Make("intro", null, typeof(RawImage), typeof(IntroManager));
        // IntroManager is handed the RawImage on its own object.
        intro.GetComponent<IntroManager>().intro = intro.GetComponent<RawImage>();
    }

    /// <summary>
    /// A monster prefab of the given level, outside the scene, with blank art.
    /// </summary>
    public static T MakeMonsterPrefab<T>(int level) where T : MonsterBase
    {
        // Made with no parent, so it hangs under no canvas.
        GameObject obj = Make("monster" + level, null);
        obj.isPrefab = true;
        T monster = obj.AddComponent<T>();
        monster.level = level;
        ChangeUIAnimation ani = obj.AddComponent<ChangeUIAnimation>();
        // Two empty sprites fill the animation's frame list.
        ani.image = Make("image", obj.transform, typeof(Image)).GetComponent<Image>();
        ani.frames = new[] { new Sprite(), new Sprite() };
        monster.shadowimage = Make("shadow", obj.transform, typeof(Image)).GetComponent<Image>();
        monster.atktext = MakeText("atk", obj.transform);
        monster.lucktext = MakeText("luck", obj.transform, "LUCK");
        return monster;
    }

    static UIControlTextSize MakeTextSize(string name, Transform parent, Type type)
    {
        // UIControlTextSize is looked up by its base type, so a subclass passed as type, like
        // UIControlTextGold, is found too. The caller can then cast it back.
        GameObject obj = Make(name, parent, typeof(Text), type);
        UIControlTextSize size = obj.GetComponent<UIControlTextSize>();
        size.text = obj.GetComponent<Text>();
        size.rect = obj.GetComponent<RectTransform>();
        size.size = 300;
        // The child is named name + "change", which gives "scorechange" and "goldchange", the
        // lines the HUD test reads.
        UIFadeOutText change = Make(name + "change", obj.transform, typeof(Text), typeof(UIFadeOutText)).GetComponent<UIFadeOutText>();
        change.text = change.GetComponent<Text>();
        change.rect = change.GetComponent<RectTransform>();
        change.startcolor = Color.white;
        change.endcolor = new Color(1f, 1f, 1f, 0f);
        change.endpos = new Vector3(0f, 30f);
        // The change text starts fully transparent, so PrintScreen skips it until its colour has
        // alpha again.
        change.text.color = change.endcolor;
        size.changetext = change;
        return size;
    }

    static void BuildStage(Type stagetype, Type gameovertype, Type hudtype)
    {
        Transform canvas = Make("Canvas", null).transform;

        SoundManager sound = Make("SoundManager", canvas, typeof(SoundManager)).GetComponent<SoundManager>();
        // Every SFX value gets its own AudioSource named after it, so no value is missing from
        // Dictionary.
        foreach (SFX sfx in Enum.GetValues(typeof(SFX)))
            sound.Dictionary[sfx] = Make(sfx.ToString(), sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        sound.bgm = Make("bgm", sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();

        Stage stage = (Stage)Make("Stage", canvas).AddComponent(stagetype);
        stage.soundmanager = sound;
        stage.RedShadow = new Sprite();
        stage.BlueShadow = new Sprite();
        stage.NormalShadow = new Sprite();
        // stage.X and stage.Y get 60 and 30, and the tile prefab's collider takes the same pair as
        // its size.
        stage.X = 60f;
        stage.Y = 30f;
        // Puts every cell of every row in play, so a fresh board shows no #. stage.data.rows must
        // already hold ArrayLayout.count entries.
        for (int i = 0; i < ArrayLayout.count; i++)
            stage.data.rows[i].row = Enumerable.Repeat(true, ArrayLayout.count).ToArray();
        GameObject tile = Make("tile", null, typeof(TileBase), typeof(BoxCollider2D));
        tile.isPrefab = true;
        tile.GetComponent<BoxCollider2D>().size = new Vector2(stage.X, stage.Y);
        stage.tileprefab = tile;
        // One pool per level, from 0 up to but not including Stage.MaxLevel, so the list index
        // equals the level.
        for (int level = 0; level < Stage.MaxLevel; level++)
        {
            MonsterPool pool = Make("pool" + level, canvas, typeof(MonsterPool)).GetComponent<MonsterPool>();
            pool.montserprefab = MakeMonsterPrefab<MonsterBase>(level);
            stage.NormalMonsterPools.Add(pool);
        }

        // Each skill text is a child of its button, and the button calls the matching click method
        // on the stage.
        stage.deletetext = MakeText("deletetext", MakeButton("delete", canvas, stage.ClickDeleteSkillBtn).transform);
        stage.changetext = MakeText("changetext", MakeButton("change", canvas, stage.ClickChangeSkillBtn).transform);
        stage.shuffletext = MakeText("shuffletext", MakeButton("shuffle", canvas, stage.ClickShuffleSkillBtn).transform);
        // Fills the light arrays the stage already holds, so their lengths come from Stage. Each
        // light gets the On and Off children that PrintScreen reads.
        foreach (UIOnOff[] lights in new[] { stage.deleteOn, stage.ChangeOn, stage.ShuffleOn })
        {
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i] = Make("light", canvas, typeof(UIOnOff)).GetComponent<UIOnOff>();
                lights[i].On = Make("on", lights[i].transform);
                lights[i].Off = Make("off", lights[i].transform);
            }
        }
        MakeButton("back", canvas, stage.ClickBackSkillBtn);

        // The game-over type is added by Type, so the rank and endless game-over classes land in
        // the same uigameover field.
        UIGameOver gameover = (UIGameOver)Make("gameover", canvas).AddComponent(gameovertype);
        // restart gets no listener here, and the popup starts inactive.
        gameover.restartbtn = MakeButton("restart", gameover.transform, null);
        gameover.goldtext = MakeText("gameovergold", gameover.transform);
        gameover.scoretext = MakeText("gameoverscore", gameover.transform);
        gameover.gameObject.SetActive(false);
        stage.uigameover = gameover;

        UIVictory victory = Make("victorypopup", canvas, typeof(UIVictory)).GetComponent<UIVictory>();
        victory.score = MakeText("victoryscore", victory.transform);
        victory.btn = MakeButton("victory", victory.transform, null);
        victory.gameObject.SetActive(false);
        stage.victory = victory;

        GameObject setting;
        // Only the setting panel's open button is kept on the stage, as Settingbtn.
        stage.Settingbtn = MakePanel("settingpanel", canvas, stage, "setting", out setting);
        UISound uisound = setting.AddComponent<UISound>();
        uisound.BGMCircleObj = Make("bgmknob", setting.transform);
        uisound.SFXCircleObj = Make("sfxknob", setting.transform);
        MakeButton("bgm", setting.transform, uisound.BtnBGMSound);
        MakeButton("sfx", setting.transform, uisound.BtnSFXSound);

        GameObject shop;
        MakePanel("shoppanel", canvas, stage, "shop", out shop);
        UIShop uishop = shop.AddComponent<UIShop>();
        MakeButton("x2", shop.transform, uishop.GoldX2Ad);
        // Buys IAPManager.DoubleGoldProductID; the tests' "press buy" goes through here.
        MakeButton("buy", shop.transform, () => uishop.BuyProduct(IAPManager.DoubleGoldProductID));

        GameObject upgrade;
        MakePanel("upgradepanel", canvas, stage, "upgrade", out upgrade);
        UIState state = upgrade.AddComponent<UIState>();
        Transform panel = upgrade.transform;
        state.deleteleveltext = MakeText("deletelevel", panel);
        state.changeleveltext = MakeText("changelevel", panel);
        state.shuffleleveltext = MakeText("shufflelevel", panel);
        // The three skill upgrade buttons are stored as GameObjects, in fields named as they
        // stand.
        state.deleteUpgrageBtn = MakeButton("deleteup", panel, state.LevelUPDelete).gameObject;
        state.changeUpgrageBtn = MakeButton("changeup", panel, state.LevelUPChange).gameObject;
        state.shuffleUpgrageBtn = MakeButton("shuffleup", panel, state.LevelUPSHuffle).gameObject;
        state.atkleveltext = MakeText("atklevel", panel);
        state.goldleveltext = MakeText("goldlevel", panel);
        state.luckleveltext = MakeText("lucklevel", panel);
        state.atkmoneytext = MakeText("atkmoney", panel);
        state.goldmoneytext = MakeText("goldmoney", panel);
        state.luckmoneytext = MakeText("luckmoney", panel);
        state.atkUpgrageBtn = MakeButton("atk", panel, state.LevelUPATK).gameObject;
        state.goldUpgrageBtn = MakeButton("gold", panel, state.LevelUPGold).gameObject;
        state.luckUpgrageBtn = MakeButton("luck", panel, state.LevelUPLuck).gameObject;
        state.showtext = MakeText("upgradeshow", panel);

        UILeaderBoard leaderboard = Make("leaderboardui", canvas, typeof(UILeaderBoard)).GetComponent<UILeaderBoard>();
        MakeButton("leaderboard", canvas, leaderboard.ShowLeaderboardUI);
        // These three call the stage's scene moves, which the tests use to switch between scenes
        // 1, 2 and 3.
        MakeButton("normal", canvas, stage.MoveNormal);
        MakeButton("rank", canvas, stage.MoveRank);
        MakeButton("endless", canvas, stage.MoveEndless);

        // hudtype picks the HUD class for the mode, and every choice is stored as
        // UIShowPlayerData.
        UIShowPlayerData hud = (UIShowPlayerData)Make("hud", canvas).AddComponent(hudtype);
        hud.bestscoresize = MakeTextSize("bestscore", hud.transform, typeof(UIControlTextSize));
        hud.scoresize = MakeTextSize("score", hud.transform, typeof(UIControlTextSize));
        UIControlTextGold gold = (UIControlTextGold)MakeTextSize("gold", hud.transform, typeof(UIControlTextGold));
        // The gold text gets an extra goldback RectTransform.
        gold.back = Make("goldback", gold.transform).GetComponent<RectTransform>();
        hud.goldsize = gold;
        hud.doublegold = MakeText("doublegold", hud.transform);
        hud.rankpointtext = MakeText("rankpoint", hud.transform);
        hud.ranktext = MakeText("rank", hud.transform);

        // Only the rank stage gets a rank monster prefab and a next-level popup.
        RankStage rankstage = stage as RankStage;
        if (rankstage != null)
        {
            RankMonster rankmonster = MakeMonsterPrefab<RankMonster>(0);
            rankmonster.ani = rankmonster.GetComponent<ChangeUIAnimation>();
            rankmonster.LevelText = MakeText("ranklevel", rankmonster.transform);
            // Renaming the attack text makes its screen line start with rankdef, which is the name
            // the rank tests read.
            rankmonster.atktext.name = "rankdef";
            rankmonster.AttackAni = new[] { new Sprite(), new Sprite(), new Sprite() };
            rankmonster.DieAni = new[] { new Sprite(), new Sprite(), new Sprite() };
            rankstage.rankmonsterprefab = rankmonster;
            UINextLevel nextlevel = Make("nextlevel", canvas, typeof(UINextLevel)).GetComponent<UINextLevel>();
            nextlevel.ranktext = MakeText("nextleveltext", nextlevel.transform);
            // ok only hides the popup.
            MakeButton("ok", nextlevel.transform, () => nextlevel.gameObject.SetActive(false));
            nextlevel.gameObject.SetActive(false);
            rankstage.nextlevel = nextlevel;
        }

        // Built last, once the stage and every panel exist, and linked to the stage and to the
        // SwipeControl on its own object.
        RPG2048Manager manager = Make("RPG2048Manager", canvas, typeof(RPG2048Manager), typeof(SwipeControl)).GetComponent<RPG2048Manager>();
        manager.stage = stage;
        manager.swipe = manager.GetComponent<SwipeControl>();
    }
}
