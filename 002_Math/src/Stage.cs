/*
 * Runs one board of a merge game on a grid whose cells can be switched out of play. Swipes queued
 * through InputState are played one per turn in StageUpdate. The four move methods rewrite the
 * monster array at once and queue one animation per moving monster, and a shared counter lets
 * StageUpdate call TurnEnd only after every animation callback has run. Three skills (delete,
 * swap, shuffle) put the stage into a skill state that blocks swipes until SkillUpdate finishes
 * them, each limited by a turn cooldown and a charge count. A copy of the stage record taken
 * before each swipe or skill lets a rewarded ad undo that step, and the board is saved through
 * DataSaveClass after each ordinary turn and rebuilt from that saved array on start or undo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds the board in data together with the turn flags and the skill state. StageUpdate is public
/// rather than Unity's own Update, so whoever calls it decides when a frame's input is handled; the
/// other public methods are reached from buttons and dialogs.
/// </summary>
public class Stage : MonoBehaviour
{
    public SoundManager soundmanager;
    /// <summary>
    /// The win test measures against this: a monster at level MaxLevel - 1, that is 19, wins the
    /// board, and GetNewMonster never lets luck skip a result to 20 or beyond.
    /// </summary>
    public const int MaxLevel = 20;

    /// <summary>
    /// Indexed by monster level: pools 0 and 1 feed random spawns, pool n + 1 (or n + 2 with luck)
    /// receives the result of merging a level-n monster, and saved boards are restored by level
    /// through the same index.
    /// </summary>
    [Header("Monster")]
    public List<MonsterPool> NormalMonsterPools;

    /// <summary>
    /// Shadow sprites mark the skill modes: red over every monster in delete mode and on the first
    /// pick in change mode, blue over every monster in change mode, the normal sprite otherwise.
    /// </summary>
    [Header("Shadow")]
    public Sprite RedShadow;
    public Sprite BlueShadow;
    public Sprite NormalShadow;

    /// <summary>
    /// Horizontal half-step of the diamond tile layout built in StageInit; each step along either
    /// board index shifts a tile by X.
    /// </summary>
    [Header("TileSize")]
    public float X;

    /// <summary>
    /// Vertical half-step of the same layout; each step along either board index moves a tile Y
    /// further down.
    /// </summary>
    [Header("TileSize")]
    public float Y;

    public GameObject tileprefab;
    /// <summary>
    /// data.rows[i].row[j] tells whether cell (i, j) is in play, and monster[j] and tiles[j] hold
    /// that cell's monster and tile object. Left and Right moves run across rows along i, Up and
    /// Down run inside one row along j.
    /// </summary>
    public ArrayLayout data;

    [Header("SkillUI")]
    public Text deletetext;
    /// <summary>
    /// Three charge indicators per skill; ChangeSKillUI lights one for each charge left.
    /// </summary>
    public UIOnOff[] deleteOn = new UIOnOff[3];
    public Text changetext;
    public UIOnOff[] ChangeOn = new UIOnOff[3];
    public Text shuffletext;
    public UIOnOff[] ShuffleOn = new UIOnOff[3];

    [Header("UI")]
    public UIGameOver uigameover;
    public UIVictory victory;
    public Button Settingbtn;

    /// <summary>
    /// Move animations still running. MovingStart adds one when a move is queued and the move's
    /// callback takes it off again, so zero means the visuals have caught up with the array.
    /// </summary>
    protected int movingcount;
    /// <summary>
    /// Set when the current swipe slid or merged anything; StageUpdate uses it to choose between
    /// ending the turn and giving the swipe back without cost.
    /// </summary>
    protected bool movingflag = false;

    /// <summary>
    /// Swipes waiting to be played, one per turn. Skill activation, cancellation and use replace it
    /// with an empty queue, so swipes made before a skill are not replayed after it.
    /// </summary>
    protected Queue<InputState> inputdatas = new Queue<InputState>();
    /// <summary>
    /// True while a new swipe may start; cleared when a swipe is taken and set again by TurnEnd, or
    /// at once when the swipe moved nothing.
    /// </summary>
    protected bool turnflag = true;
    /// <summary>
    /// Closer for the panel opened last through OpenUI; while it is set, swipes are refused and
    /// StageUpdate does nothing but wait for Escape.
    /// </summary>
    protected Action outui = null;
    public SkillState skillstate;
    /// <summary>
    /// First cell picked in change mode, or null while nothing is picked.
    /// </summary>
    protected Math.Intvector2 clickmonster;

    private const float movetime = 0.1f;

    /// <summary>
    /// The stage record in use: score, earned gold, skill counters and saved board. It is virtual,
    /// so a subclass can point the stage at a different record.
    /// </summary>
    public virtual StageData GetStageData
    {
        get { return DataSaveClass.dataclass.normalstagedata; }
        set { DataSaveClass.dataclass.normalstagedata = value; }
    }

    /// <summary>
    /// Copy of the stage record for the paid undo; its stagedata being null means there is nothing
    /// to undo.
    /// </summary>
    public virtual StageData GetBeforeStageData
    {
        get { return DataSaveClass.dataclass.normalbeforedata; }
    }

    /// <summary>
    /// The three mode switches load scenes by build index 1, 2 and 3.
    /// </summary>
    public void MoveNormal()
    {
        SceneManager.LoadScene(1);
    }

    public void MoveRank()
    {
        SceneManager.LoadScene(2);
    }

    public void MoveEndless()
    {
        SceneManager.LoadScene(3);
    }

    /// <summary>
    /// Shows the panel and remembers how to hide it. Only the last panel opened is remembered, so
    /// opening a second one replaces the closer of the first.
    /// </summary>
    public void OpenUI(GameObject obj)
    {
        obj.SetActive(true);
        outui = () =>
        {
            obj.SetActive(false);
        };
    }

    /// <summary>
    /// Hides the remembered panel when there is one, even if it is not obj, and only falls back to
    /// obj otherwise; clearing outui is what lets swipes and skills through again.
    /// </summary>
    public void CloseUI(GameObject obj)                          
    {
        if (outui != null)
        {
            outui();
            outui = null;
        }
        else
        {
            obj.SetActive(false);
        }
        
    }

    /// <summary>
    /// Swipes are dropped, not queued, while a panel is open or a skill mode is active, so they
    /// cannot replay once the panel or mode ends.
    /// </summary>
    public void InputState(InputState _state)
    {
        if (outui != null || skillstate != SkillState.None) return;
        inputdatas.Enqueue(_state);
    }

    /// <summary>
    /// Slides toward index 5 along i. The scan starts at i = 4, since cell 5 cannot move further,
    /// and walks back, so the monster nearest the edge settles first and each later monster sees
    /// the new array. Each in-play monster finds the nearest occupied in-play cell ahead and merges
    /// into it or slides up behind it; with nothing ahead it slides to the last in-play cell of the
    /// line.
    /// </summary>
    public virtual void RightMove()
    {
        // Animations are collected here and started only after the whole scan, so no completion
        // callback runs while later cells are still being decided.
        Queue<IEnumerator> tempcors = new Queue<IEnumerator>();
        #region 두마리 무브 체크
        for (int y = 4; y >= 0; y--)
        {
            for (int x = 0; x < ArrayLayout.count; x++)
            {
                // Only in-play cells holding a monster take part; empty or out-of-play cells are
                // passed over.
                if (data.rows[y].row[x] && data.rows[y].monster[x] != null)
                {
                    bool check = false;
                    #region 앞쪽 체크 안에서는 이동 합치기
                    // Looks ahead for the nearest occupied in-play cell; out-of-play gaps are
                    // skipped, so a monster can merge or stop across them.
                    for (int z = y + 1; z < ArrayLayout.count; z++)
                    {
                        if (data.rows[z].row[x] && data.rows[z].monster[x] != null)
                        {
                            check = true;
                            var monster = data.rows[y].monster[x];
                            var plusmonster = data.rows[z].monster[x];
                            // A blocked monster stops on the last cell in play before the blocker.
                            var frontindex = z - 1;
                            while (!data.rows[frontindex].row[x]) frontindex--;
                            #region 배열만 정리 및 이동 시작
                            // Merge: both cells are cleared and the result is written into the
                            // blocker's cell straight away, so the next monster in the scan
                            // already finds it there. Example: a level-3 at i = 2 and an accepting
                            // level-3 at i = 4 leave cell 2 empty and cell 4 holding a level-4, or
                            // level-5 with luck.
                            if (plusmonster.CanLevelUp(monster.level))
                            {
                                var newmonster = GetNewMonster(monster.level);
                                MovingStart();
                                var changevec = new Math.Intvector2(y, x);
                                var _movingvec = new Math.Intvector2(z, x);
                                data.rows[changevec.x].monster[changevec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = newmonster;
                                // dis counts the cells travelled, out-of-play ones included; from
                                // 2 to 4 it is 2.
                                var dis = Mathf.Abs(_movingvec.x - changevec.x);
                                // Only the moving monster is animated, onto the blocker's tile.
                                // When it arrives both old monsters are released, the result is
                                // placed and activated, and score grows by its GetATK and gold by
                                // its GetGold.
                                tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                                {
                                    monster.ByeMonster();
                                    plusmonster.ByeMonster();
                                    SettingMonsterOnStage(_movingvec, newmonster);
                                    GetStageData.Score += newmonster.GetATK();
                                    DataSaveClass.dataclass.PlusGold(newmonster.GetGold(), GetStageData);
                                    MovingEnd();
                                }));
                                // Set for merges as well as slides, so a swipe that only merges
                                // still ends the turn.
                                movingflag = true;
                            }
                            else if (y != frontindex)
                            {
                                // No merge: the monster slides to frontindex only when that is
                                // another cell; one already right behind its blocker stays and
                                // costs no move.
                                MovingStart();
                                var changevec = new Math.Intvector2(y, x);
                                var _movingvec = new Math.Intvector2(frontindex, x);
                                data.rows[changevec.x].monster[changevec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = monster;
                                var dis = Mathf.Abs(_movingvec.x - changevec.x);
                                tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                                {
                                    MovingEnd();
                                }));
                                movingflag = true;
                            }
                            #endregion
                            // Only the nearest occupied cell matters, whether or not anything
                            // happened with it.
                            break;
                        }
                    }
                    #endregion
                    #region 앞쪽 빈칸 있으면 움직임
                    // Nothing ahead: the target is the last in-play cell of the line, searched
                    // from index 5 back. It is never behind i, because the monster's own cell is
                    // in play, so at worst the monster stays.
                    if (!check)
                    {
                        var moveindex = 5;
                        for (int i = 5; i >= 0; i--)
                        {
                            if (data.rows[i].row[x])
                            {
                                moveindex = i;
                                break;
                            }
                        }
                        if (y != moveindex)
                        {
                            MovingStart();
                            var monster = data.rows[y].monster[x];
                            var changevec = new Math.Intvector2(y, x);
                            var _movingvec = new Math.Intvector2(moveindex, x);
                            data.rows[changevec.x].monster[changevec.y] = null;
                            data.rows[_movingvec.x].monster[_movingvec.y] = monster;
                            var dis = Mathf.Abs(_movingvec.x - changevec.x);
                            tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                            {
                                MovingEnd();
                            }));
                            movingflag = true;
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion
        // Every queued animation starts in the same frame, so all monsters of one swipe move
        // together.
        while (tempcors.Count > 0)
            StartCoroutine(tempcors.Dequeue());
    }

    /// <summary>
    /// Mirror of RightMove toward index 0 along i: the scan starts at 1 and walks up, the
    /// look-ahead walks down, and a monster with nothing ahead goes to the first in-play cell of
    /// its line.
    /// </summary>
    public virtual void LeftMove()
    {
        Queue<IEnumerator> tempcors = new Queue<IEnumerator>();
        #region 두마리 무브 체크
        for (int y = 1; y < ArrayLayout.count; y++)
        {
            for (int x = 0; x < ArrayLayout.count; x++)
            {
                if (data.rows[y].row[x] && data.rows[y].monster[x] != null)
                {
                    bool check = false;
                    #region 앞쪽 체크 안에서는 이동 합치기
                    for (int z = y - 1; z >= 0; z--)
                    {
                        if (data.rows[z].row[x] && data.rows[z].monster[x] != null)
                        {
                            check = true;
                            var monster = data.rows[y].monster[x];
                            var plusmonster = data.rows[z].monster[x];
                            // Stop cell: the first in-play cell after the blocker, counting back
                            // toward the monster; it cannot pass the monster's own cell, which is
                            // in play.
                            var frontindex = z + 1;
                            while (!data.rows[frontindex].row[x]) frontindex++;
                            #region 배열만 정리 및 이동 시작
                            if (plusmonster.CanLevelUp(monster.level))
                            {
                                var newmonster = GetNewMonster(monster.level);
                                MovingStart();
                                var changevec = new Math.Intvector2(y, x);
                                var _movingvec = new Math.Intvector2(z, x);
                                data.rows[changevec.x].monster[changevec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = newmonster;
                                var dis = Mathf.Abs(_movingvec.x - changevec.x);
                                tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                                {
                                    monster.ByeMonster();
                                    plusmonster.ByeMonster();
                                    SettingMonsterOnStage(_movingvec, newmonster);
                                    GetStageData.Score += newmonster.GetATK();
                                    DataSaveClass.dataclass.PlusGold(newmonster.GetGold(), GetStageData);
                                    MovingEnd();
                                }));
                                movingflag = true;
                            }
                            else if (y != frontindex)
                            {
                                MovingStart();
                                var changevec = new Math.Intvector2(y, x);
                                var _movingvec = new Math.Intvector2(frontindex, x);
                                data.rows[changevec.x].monster[changevec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = monster;
                                var dis = Mathf.Abs(_movingvec.x - changevec.x);
                                tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                                {
                                    MovingEnd();
                                }));
                                movingflag = true;
                            }
                            #endregion
                            break;
                        }
                    }
                    #endregion
                    #region 앞쪽 빈칸 있으면 움직임
                    if (!check)
                    {
                        var moveindex = 0;
                        for (int i = 0; i < ArrayLayout.count; i++)
                        {
                            if (data.rows[i].row[x])
                            {
                                moveindex = i;
                                break;
                            }
                        }
                        if (y != moveindex)
                        {
                            MonsterBase monster = data.rows[y].monster[x];
                            MovingStart();
                            var changevec = new Math.Intvector2(y, x);
                            var _movingvec = new Math.Intvector2(moveindex, x);
                            data.rows[changevec.x].monster[changevec.y] = null;
                            data.rows[_movingvec.x].monster[_movingvec.y] = monster;
                            var dis = Mathf.Abs(_movingvec.x - changevec.x);
                            tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                            {
                                MovingEnd();
                            }));
                            movingflag = true;
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion
        while (tempcors.Count > 0)
            StartCoroutine(tempcors.Dequeue());
    }

    /// <summary>
    /// Same rules along j toward 0: data.rows[x] is the fixed line and y, z and frontindex index
    /// inside it, so Up and Down move within one row entry where Left and Right move across
    /// entries.
    /// </summary>
    public virtual void UpMove()
    {
        Queue<IEnumerator> tempcors = new Queue<IEnumerator>();
        #region 두마리 무브 체크
        for (int x = 0; x < ArrayLayout.count; x++)
        {
            for (int y = 1; y < ArrayLayout.count; y++)
            {
                if (data.rows[x].row[y] && data.rows[x].monster[y] != null)
                {
                    bool check = false;
                    #region 앞쪽 체크 안에서는 이동 합치기
                    for (int z = y - 1; z >= 0; z--)
                    {
                        if (data.rows[x].row[z] && data.rows[x].monster[z] != null)
                        {
                            check = true;
                            var monster = data.rows[x].monster[y];
                            var plusmonster = data.rows[x].monster[z];
                            // frontindex walks forward past out-of-play cells and stops at the
                            // first in-play one after the blocker, at worst at y itself.
                            var frontindex = z + 1;
                            while (!data.rows[x].row[frontindex]) frontindex++;
                            #region 배열만 정리 및 이동 시작
                            if (plusmonster.CanLevelUp(monster.level))
                            {
                                var newmonster = GetNewMonster(monster.level);
                                MovingStart();
                                var changevec = new Math.Intvector2(x, y);
                                var _movingvec = new Math.Intvector2(x, z);
                                data.rows[changevec.x].monster[changevec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = newmonster;
                                var dis = Mathf.Abs(_movingvec.y - changevec.y);
                                tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                                {
                                    monster.ByeMonster();
                                    plusmonster.ByeMonster();
                                    SettingMonsterOnStage(_movingvec, newmonster);
                                    GetStageData.Score += newmonster.GetATK();
                                    DataSaveClass.dataclass.PlusGold(newmonster.GetGold(), GetStageData);
                                    MovingEnd();
                                }));
                                movingflag = true;
                            }
                            else if (y != frontindex)
                            {
                                MovingStart();
                                var changevec = new Math.Intvector2(x, y);
                                var _movingvec = new Math.Intvector2(x, frontindex);
                                data.rows[changevec.x].monster[changevec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = monster;
                                var dis = Mathf.Abs(_movingvec.y - changevec.y);
                                tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                                {
                                    MovingEnd();
                                }));
                                movingflag = true;
                            }
                            #endregion
                            break;
                        }
                    }
                    #endregion
                    #region 앞쪽 빈칸 있으면 움직임
                    if (!check)
                    {
                        var moveindex = 0;
                        for (int i = 0; i < ArrayLayout.count; i++)
                        {
                            if (data.rows[x].row[i])
                            {
                                moveindex = i;
                                break;
                            }
                        }
                        if (y != moveindex)
                        {
                            MovingStart();
                            var monster = data.rows[x].monster[y];
                            var changevec = new Math.Intvector2(x, y);
                            var _movingvec = new Math.Intvector2(x, moveindex);
                            data.rows[changevec.x].monster[changevec.y] = null;
                            data.rows[_movingvec.x].monster[_movingvec.y] = monster;
                            var dis = Mathf.Abs(_movingvec.y - changevec.y);
                            tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                            {
                                MovingEnd();
                            }));
                            movingflag = true;
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion
        while (tempcors.Count > 0)
            StartCoroutine(tempcors.Dequeue());
    }

    /// <summary>
    /// Mirror of UpMove toward index 5 along j. It also names each moved or newly made monster
    /// after its target cell as x_y, the same pattern StageInit gives tiles.
    /// </summary>
    public virtual void DownMove()
    {
        Queue<IEnumerator> tempcors = new Queue<IEnumerator>();
        #region 두마리 무브 체크
        for (int x = 0; x < ArrayLayout.count; x++)
        {
            for (int y = 4; y >= 0; y--)
            {
                if (data.rows[x].row[y] && data.rows[x].monster[y] != null)
                {
                    bool check = false;
                    #region 앞쪽 체크 안에서는 이동 합치기
                    for (int z = y + 1; z < ArrayLayout.count; z++)
                    {
                        if (data.rows[x].row[z] && data.rows[x].monster[z] != null)
                        {
                            check = true;
                            var monster = data.rows[x].monster[y];
                            var plusmonster = data.rows[x].monster[z];
                            var frontindex = z - 1;
                            while (!data.rows[x].row[frontindex]) frontindex--;
                            #region 배열만 정리 및 이동 시작
                            if (plusmonster.CanLevelUp(monster.level))
                            {
                                var newmonster = GetNewMonster(monster.level);
                                MovingStart();
                                var changevec = new Math.Intvector2(x, y);
                                var _movingvec = new Math.Intvector2(x, z);
                                data.rows[changevec.x].monster[changevec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = newmonster;
                                // The result is named now, though it only appears on its tile in
                                // the callback.
                                newmonster.name = _movingvec.x + "_" + _movingvec.y;
                                var dis = Mathf.Abs(_movingvec.y - changevec.y);
                                tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                                {
                                    monster.ByeMonster();
                                    plusmonster.ByeMonster();
                                    SettingMonsterOnStage(_movingvec, newmonster);
                                    GetStageData.Score += newmonster.GetATK();
                                    DataSaveClass.dataclass.PlusGold(newmonster.GetGold(), GetStageData);
                                    MovingEnd();
                                }));
                                movingflag = true;
                            }
                            else if (y != frontindex)
                            {
                                MovingStart();
                                var changevec = new Math.Intvector2(x, y);
                                var _movingvec = new Math.Intvector2(x, frontindex);
                                data.rows[changevec.x].monster[changevec.y] = null;
                                data.rows[_movingvec.x].monster[_movingvec.y] = monster;
                                monster.name = _movingvec.x + "_" + _movingvec.y;
                                var dis = Mathf.Abs(_movingvec.y - changevec.y);
                                tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                                {
                                    MovingEnd();
                                }));
                                movingflag = true;
                            }
                            #endregion
                            break;
                        }
                    }
                    #endregion
                    #region 앞쪽 빈칸 있으면 움직임
                    if (!check)
                    {
                        // The start value is never kept: y is in play, so the search from 5 down
                        // always stops at y or beyond.
                        var moveindex = 0;
                        for (int i = 5; i >= 0; i--)
                        {
                            if (data.rows[x].row[i])
                            {
                                moveindex = i;
                                break;
                            }
                        }
                        if (y != moveindex)
                        {
                            MovingStart();
                            var monster = data.rows[x].monster[y];
                            var changevec = new Math.Intvector2(x, y);
                            var _movingvec = new Math.Intvector2(x, moveindex);
                            data.rows[changevec.x].monster[changevec.y] = null;
                            data.rows[_movingvec.x].monster[_movingvec.y] = monster;
                            monster.name = _movingvec.x + "_" + _movingvec.y;
                            var dis = Mathf.Abs(_movingvec.y - changevec.y);
                            tempcors.Enqueue(monster.MoveAsync(dis, GetTilePos(_movingvec), () =>
                            {
                                MovingEnd();
                            }));
                            movingflag = true;
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion
        while (tempcors.Count > 0)
            StartCoroutine(tempcors.Dequeue());
    }

    /// <summary>
    /// Run from each move's callback; StageUpdate ends the turn only once the count is back to
    /// zero.
    /// </summary>
    protected void MovingEnd()
    {
        movingcount--;
    }

    /// <summary>
    /// Run once for each move queued, before its coroutine is created.
    /// </summary>
    protected void MovingStart()
    {
        movingcount++;
    }

    /// <summary>
    /// Every skill state, Back included, sets the shared RPG2048Manager.InPutLock; only None
    /// releases it.
    /// </summary>
    protected void ChangeSKillState(SkillState _state)
    {
        skillstate = _state;
        if (skillstate != SkillState.None)
        {
            RPG2048Manager.InPutLock = true;
        }
        else
        {
            RPG2048Manager.InPutLock = false;
        }
    }

    /// <summary>
    /// Pressing again while delete mode is on leaves it without spending anything. Otherwise the
    /// mode opens only when the cooldown has run out (LastDELETECount at 0 or below), no other
    /// skill is active and a charge is left.
    /// </summary>
    public virtual void ClickDeleteSkillBtn()
    {
        if (skillstate == SkillState.Delete)
        {
            inputdatas = new Queue<InputState>();
            ChangeSKillState(SkillState.None);
            ChangeMonsterShadow(NormalShadow);
            ChangeSKillUI();
            return;
        }
        if (GetStageData.LastDELETECount > 0 || skillstate != SkillState.None || GetStageData.LastDeleteSkillCount <= 0) return;
        inputdatas = new Queue<InputState>();
        ChangeSKillState(SkillState.Delete);
        ChangeMonsterShadow(RedShadow);
        // The copy is taken on entry, before the click that deletes, so an undo after the delete
        // brings the monster back.
        GetBeforeStageData.Copy(GetStageData);
        // The label reads ESC while the mode is open; ChangeSKillUI puts the cooldown or name
        // back.
        deletetext.text = "ESC";
    }

    /// <summary>
    /// Same toggle and gates as delete mode, using the change cooldown and charges. The pick is
    /// reset both on entry and on exit, so an earlier pick cannot carry into a new swap.
    /// </summary>
    public virtual void ClickChangeSkillBtn()
    {
        if (skillstate == SkillState.Change)
        {
            clickmonster = null;
            inputdatas = new Queue<InputState>();
            ChangeSKillState(SkillState.None);
            ChangeMonsterShadow(NormalShadow);
            ChangeSKillUI();
            return;
        }
        if (GetStageData.LastChangeCount > 0 || skillstate != SkillState.None || GetStageData.LastChangeSkillCount <= 0) return;
        clickmonster = null;
        inputdatas = new Queue<InputState>();
        ChangeSKillState(SkillState.Change);
        ChangeMonsterShadow(BlueShadow);
        changetext.text = "ESC";
        GetBeforeStageData.Copy(GetStageData);
    }

    /// <summary>
    /// Shuffle waits for no choice: it checks only the cooldown and charges, sets the state and
    /// takes the copy, and SkillUpdate carries out the shuffle on a later frame.
    /// </summary>
    public virtual void ClickShuffleSkillBtn()
    {
        if (GetStageData.LastShufflCount > 0 || GetStageData.LastShuffleSkillCount <= 0) return;
        inputdatas = new Queue<InputState>();
        ChangeSKillState(SkillState.Shuffle);
        GetBeforeStageData.Copy(GetStageData);
    }

    /// <summary>
    /// Undo is offered only when a copy exists and the rewarded placement is ready; the undo itself
    /// runs from the ad's result callback.
    /// </summary>
    public void ClickBackSkillBtn()
    {
        if (GetBeforeStageData.stagedata != null)
        {
            if (!Advertisement.IsReady("rewardedVideo")) return;
            inputdatas = new Queue<InputState>();
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }



    /// <summary>
    /// Returns the gold earned since the copy, restores the copied record and rebuilds the board
    /// from its saved array. The copy is then cleared, so each copy can be used for one undo only.
    /// </summary>
    private void BackSkill()
    {
        if (GetBeforeStageData.stagedata != null)
        {
            inputdatas = new Queue<InputState>();
            // Back is a skill state, so swipes are refused and the input lock is held while the
            // board is rebuilt.
            ChangeSKillState(SkillState.Back);
            // Example: EarnGold 150 now and 100 in the copy, with 30 gold held, takes 50 away and
            // the clamp leaves 0.
            DataSaveClass.dataclass.Gold -= GetStageData.EarnGold - GetBeforeStageData.EarnGold;
            if (DataSaveClass.dataclass.Gold < 0)
                DataSaveClass.dataclass.Gold = 0;
            // Copying back restores score, earned gold, cooldowns and charges together with the
            // saved board.
            GetStageData.Copy(GetBeforeStageData);
            GetBeforeStageData.stagedata = null;
            // Every monster is released first, since the rebuild fills new arrays and resets the
            // pools.
            for (int i = 0; i < data.rows.Length; i++)
            {
                for (int j = 0; j < data.rows[i].monster.Length; j++)
                {
                    if (data.rows[i].monster[j] != null)
                    {
                        data.rows[i].monster[j].ByeMonster();
                        data.rows[i].monster[j] = null;
                    }
                }
            }
            
            // Rebuilds from the stagedata the record now holds, which is the board as saved before
            // the step being undone.
            StageInit(GetStageData.stagedata);
            ChangeSKillUI();
            ChangeSKillState(SkillState.None);
        }
    }

    /// <summary>
    /// Finished and Skipped both grant the undo; on Failed nothing changes and the undo can be
    /// tried again.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                BackSkill();
                break;
            case ShowResult.Skipped:
                BackSkill();
                break;
            case ShowResult.Failed:
                break;
        }
    }

    /// <summary>
    /// Sets the shadow of every monster in the array; used on entering and leaving skill modes.
    /// </summary>
    protected virtual void ChangeMonsterShadow(Sprite _sprite)
    {
        for (int i = 0; i < data.rows.Length; i++)
        {
            for (int j = 0; j < data.rows[i].monster.Length; j++)
            {
                if (data.rows[i].monster[j] != null)
                {
                    data.rows[i].monster[j].shadowimage.sprite = _sprite;
                }
            }
        }
    }

    /// <summary>
    /// Each skill label shows its remaining cooldown over the word TURN while cooling down, or the
    /// skill's short name once usable.
    /// </summary>
    protected virtual void ChangeSKillUI()
    {
        if (GetStageData.LastDELETECount > 0) deletetext.text = GetStageData.LastDELETECount.ToString() + Environment.NewLine + "TURN";
        else deletetext.text = "DEL";
        if (GetStageData.LastChangeCount > 0) changetext.text = GetStageData.LastChangeCount.ToString() + Environment.NewLine + "TURN";
        else changetext.text = "CHAN";
        if (GetStageData.LastShufflCount > 0) shuffletext.text = GetStageData.LastShufflCount.ToString() + Environment.NewLine + "TURN";
        else shuffletext.text = "SHUF";
        // One indicator per charge: with 2 charges, indicators 0 and 1 are on and indicator 2 is
        // off.
        for (int i = 0; i < 3; i++)
        {
            deleteOn[i].Setting(i < GetStageData.LastDeleteSkillCount);
            ChangeOn[i].Setting(i < GetStageData.LastChangeSkillCount);
            ShuffleOn[i].Setting(i < GetStageData.LastShuffleSkillCount);
        }
    }

    /// <summary>
    /// Win: any in-play monster at level MaxLevel - 1 or higher. The monster test uses Unity's
    /// object check, so a destroyed object counts as empty.
    /// </summary>
    private bool CheckWin()
    {
        for (int i = 0; i < data.rows.Length; i++)
        {
            for (int j = 0; j < data.rows[i].row.Length; j++)
            {
                if (data.rows[i].row[j] && data.rows[i].monster[j])
                {
                    if (data.rows[i].monster[j].level >= MaxLevel - 1) return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Lost only when no skill is usable, every in-play cell is filled and no two in-play
    /// neighbours share a level. A skill counts as usable when its cooldown is at 0 or below and a
    /// charge is left, the same gate the skill buttons use.
    /// </summary>
    protected virtual bool CheckGameOver()
    {

        if ((GetStageData.LastDELETECount <= 0 && GetStageData.LastDeleteSkillCount > 0) ||
            (GetStageData.LastChangeCount <= 0 && GetStageData.LastChangeSkillCount > 0) ||
            (GetStageData.LastShufflCount <= 0 && GetStageData.LastShuffleSkillCount > 0))
        {

            return false;
        }
        // Past this point every in-play cell holds a monster, which lets the neighbour checks read
        // levels without null tests.
        if (!FullStage()) return false;
        var rowlen = data.rows.Length;
        for (int i = 0; i < data.rows.Length; i++)
        {
            var collen = data.rows[i].row.Length;
            for (int j = 0; j < data.rows[i].row.Length; j++)
            {
                // Each in-play cell is compared with its four in-play neighbours; an equal level
                // counts as a merge still possible.
                if (data.rows[i].row[j])
                {
                    //다음같은거
                    if (j + 1 < collen && data.rows[i].row[j + 1] && data.rows[i].monster[j].level == data.rows[i].monster[j + 1].level)
                    {
                        return false;
                    }
                    //이전같은거
                    if (j - 1 >= 0 && data.rows[i].row[j - 1] && data.rows[i].monster[j].level == data.rows[i].monster[j - 1].level)
                    {
                        return false;
                    }
                    //윗쪽같은거
                    if (i - 1 >= 0 && data.rows[i - 1].row[j] && data.rows[i].monster[j].level == data.rows[i - 1].monster[j].level)
                    {
                        return false;
                    }
                    //아래
                    if (i + 1 < rowlen && data.rows[i + 1].row[j] && data.rows[i].monster[j].level == data.rows[i + 1].monster[j].level)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// True when no in-play cell is empty; a board without in-play cells counts as full.
    /// </summary>
    private bool FullStage()
    {
        for (int i = 0; i < data.rows.Length; i++)
        {
            for (int j = 0; j < data.rows[i].row.Length; j++)
            {
                if (data.rows[i].row[j] && data.rows[i].monster[j] == null)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Picks the pool for a merge result: level + 1 normally, level + 2 when GetLuckFlag allows it
    /// and level + 2 stays under MaxLevel. Example: from 17 luck can give 19; from 18 it cannot,
    /// since 20 is not under 20, so the result is 19.
    /// </summary>
    protected MonsterBase GetNewMonster(int level)
    {
        bool luckflag = DataSaveClass.dataclass.GetLuckFlag() && level + 2 < MaxLevel;
        int _level = 0;
        if (luckflag)
        {
            _level = level + 2;
        }
        else
        {
            _level = level + 1;
        }
        // The result comes out of its pool here but is put on the board only by
        // SettingMonsterOnStage in the move callback.
        MonsterBase newmonster = NormalMonsterPools[_level].GetObj(false);
        newmonster.shadowimage.sprite = NormalShadow;
        if (luckflag)
        {
            newmonster.luckflag = true;
        }
        newmonster.NewMosnterOff();
        return newmonster;
    }

    /// <summary>
    /// New game on the existing tiles: shows an ad when one is ready, releases every monster,
    /// resets counters, cooldowns and charges, spawns two starters and saves at once, so a reload
    /// resumes the new game.
    /// </summary>
    public virtual void ReStartGame()
    {
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }
        soundmanager.OPENSFX();
        for (int i = 0; i < data.rows.Length; i++)
        {
            for (int j = 0; j < data.rows[i].monster.Length; j++)
            {
                if (data.rows[i].monster[j] != null)
                {
                    data.rows[i].monster[j].ByeMonster();
                    data.rows[i].monster[j] = null;
                }
            }
        }
        movingcount = 0;
        turnflag = true;
        ChangeSKillState(SkillState.None);
        outui = null;
        GetStageData.Score = 0;
        GetStageData.EarnGold = 0;
        // Each cooldown starts at the player's base minus bought upgrades; with a base of 5 and 2
        // upgrades, three turn ends bring it to 0.
        GetStageData.LastDELETECount = PlayerData.StartDeleteCount - DataSaveClass.dataclass.DeleteUp;
        GetStageData.LastChangeCount = PlayerData.StartChangeCount - DataSaveClass.dataclass.ChangeUp;
        GetStageData.LastShufflCount = PlayerData.StartShuffleCount - DataSaveClass.dataclass.ShuffleUp;
        // Every skill starts with the same number of charges.
        GetStageData.LastDeleteSkillCount = PlayerData.StartSkillCount;
        GetStageData.LastChangeSkillCount = PlayerData.StartSkillCount;
        GetStageData.LastShuffleSkillCount = PlayerData.StartSkillCount;
        // The undo snapshot belongs to the ended game.
        GetBeforeStageData.stagedata = null;
        //데이터 추가해주기
        SpawnMonster(GetRandomPos());
        SpawnMonster(GetRandomPos());
        ChangeSKillUI();
        SaveData();
    }

    /// <summary>
    /// Runs once all animations of a moving swipe are done: calls SettingOn on each monster, spawns
    /// one monster, then tests win before loss. Only a turn that neither wins nor loses is saved.
    /// Cooldowns tick down afterwards on every turn, even past zero, which the gates treat the same
    /// as zero.
    /// </summary>
    protected virtual void TurnEnd()
    {
        for (int i = 0; i < data.rows.Length; i++)
        {
            for (int j = 0; j < data.rows[i].monster.Length; j++)
            {
                if (data.rows[i].monster[j] != null)
                {
                    data.rows[i].monster[j].SettingOn();
                }
            }
        }
        // An empty in-play cell always exists here: a turn ends only after a move, and in each
        // line the last monster to move leaves its old cell empty.
        SpawnMonster(GetRandomPos());
        turnflag = true;
        if (CheckWin())
        {
            victory.Open(GetStageData, ReStartGame);
        }
        else if (CheckGameOver())
        {

            uigameover.OpenGameOver(ReStartGame);
        }
        else
        {
            SaveData();
        }


        // The ticks also run after a win or loss; ReStartGame sets the counters again.
        GetStageData.LastChangeCount--;
        GetStageData.LastDELETECount--;
        GetStageData.LastShufflCount--;
        ChangeSKillUI();
    }

    /// <summary>
    /// Copies the live array into a new SaveArray, one entry per cell with empty cells as null, and
    /// writes it into the normal-mode record directly rather than through GetStageData. RankPlay is
    /// cleared before DataSaveClass saves.
    /// </summary>
    protected virtual void SaveData()
    {
        SaveArray tempdata = new SaveArray();
        for (int i = 0; i < ArrayLayout.count; i++)
        {
            tempdata.rows[i] = new SaveArray.rowSaveData();
            for (int j = 0; j < ArrayLayout.count; j++)
            {
                if (data.rows[i].monster[j] == null)
                {
                    tempdata.rows[i].monsters[j] = null;
                    continue;
                }
                // Each monster is stored through the SaveMonster conversion; StageInit(SaveArray)
                // reads back only its level.
                tempdata.rows[i].monsters[j] = (SaveMonster)data.rows[i].monster[j];
            }
        }
        DataSaveClass.dataclass.normalstagedata.stagedata = tempdata;
        DataSaveClass.dataclass.RankPlay = false;
        DataSaveClass.SaveData();
    }

    /// <summary>
    /// Spawns from pool 0 when Random.value is 0.7 or less and from pool 1 otherwise, so about
    /// seven spawns in ten take the lower pool.
    /// </summary>
    protected void SpawnMonster(Math.Intvector2 _vec)
    {
        if (UnityEngine.Random.value <= 0.7f)
        {
            MonsterBase temp = NormalMonsterPools[0].GetObj(true);
            temp.shadowimage.sprite = NormalShadow;
            SettingMonsterOnStage(_vec, temp);
        }
        else
        {
            MonsterBase temp = NormalMonsterPools[1].GetObj(true);
            temp.shadowimage.sprite = NormalShadow;
            SettingMonsterOnStage(_vec, temp);
        }

    }

    /// <summary>
    /// Puts a monster on a cell both on screen and in the array: moves it to the tile, records it
    /// and activates it. Whatever the array slot held before is overwritten without being released.
    /// </summary>
    protected void SettingMonsterOnStage(Math.Intvector2 _vec, MonsterBase _monster)
    {
        _monster.gameObject.transform.position = data.rows[_vec.x].tiles[_vec.y].transform.position;
        data.rows[_vec.x].monster[_vec.y] = _monster;
        _monster.gameObject.SetActive(true);
    }

    /// <summary>
    /// Collects the empty in-play cells, shuffles them with MathSystem.Shuffle and returns the
    /// first. It expects at least one such cell.
    /// </summary>
    public Math.Intvector2 GetRandomPos()
    {
        var temp = new List<Vector2>();
        for (int i = 0; i < data.rows.Length; i++)
        {
            for (int j = 0; j < data.rows[i].row.Length; j++)
            {
                if (data.rows[i].row[j] && data.rows[i].monster[j] == null)
                    temp.Add(new Vector2(i, j));
            }
        }
        MathSystem.Shuffle(ref temp);
        return new Math.Intvector2((int)temp[0].x, (int)temp[0].y);

    }

    /// <summary>
    /// World position of a tile; converting to Vector2 drops the depth used for draw order.
    /// </summary>
    protected Vector2 GetTilePos(Math.Intvector2 _vec)
    {
        return data.rows[_vec.x].tiles[_vec.y].transform.position;
    }

    /// <summary>
    /// Resumes the saved board when the record has one, otherwise builds a fresh board with two
    /// monsters; the skill labels are refreshed in both cases.
    /// </summary>
    public virtual void StageStart()
    {
        if (GetStageData.stagedata == null)
        {
            //새로운 게임 실행
            StageInit();
        }
        else
        {
            //기존 게임 실행
            StageInit(GetStageData.stagedata);
        }
        ChangeSKillUI();
    }

    /// <summary>
    /// Fresh build: resets turn state and every pool, creates one tile per in-play cell and spawns
    /// two starting monsters. Earlier tiles are not removed here.
    /// </summary>
    public virtual void StageInit()
    {
        movingcount = 0;
        turnflag = true;
        ChangeSKillState(SkillState.None);
        for (int i = 0; i < NormalMonsterPools.Count; i++)
        {
            NormalMonsterPools[i].Initial();
        }
        for (int i = 0; i < ArrayLayout.count; i++)
        {
            data.rows[i].monster = new MonsterBase[ArrayLayout.count];
            data.rows[i].tiles = new GameObject[ArrayLayout.count];
            for (int j = 0; j < ArrayLayout.count; j++)
            {
                if (data.rows[i].row[j])
                {
                    GameObject newtile = Instantiate(tileprefab);
                    newtile.transform.SetParent(transform);
                    newtile.transform.localScale = Vector3.one;
                    // Diamond layout: a step in i moves X right and Y down, a step in j moves X
                    // left and Y down. Example with X = 1 and Y = 0.5: cell (1, 2) goes to (-1,
                    // -1.5, -13), and z keeps falling for later cells.
                    newtile.transform.localPosition = new Vector3(X * i - X * j, -Y * j - Y * i, j * -6 - i);
                    newtile.transform.SetAsLastSibling();
                    newtile.name = i.ToString() + "_" + j.ToString();
                    // SkillUpdate indexes the board with the tile's X and Y, so this call is where
                    // a clicked tile gets the i and j of its cell.
                    newtile.GetComponent<TileBase>().Setting(i, j);
                    data.rows[i].tiles[j] = newtile;
                }
            }
        }
        SpawnMonster(GetRandomPos());
        SpawnMonster(GetRandomPos());
    }

    /// <summary>
    /// Restore build: same reset and tile creation as the fresh build, but the monsters come from
    /// the saved array by level through the pools instead of being spawned. Used on start with a
    /// saved board and for undo.
    /// </summary>
    public virtual void StageInit(SaveArray _data)
    {
        movingcount = 0;
        turnflag = true;
        ChangeSKillState(SkillState.None);
        for (int i = 0; i < NormalMonsterPools.Count; i++)
        {
            NormalMonsterPools[i].Initial();
        }
        for (int i = 0; i < ArrayLayout.count; i++)
        {
            data.rows[i].monster = new MonsterBase[ArrayLayout.count];
            // An undo builds the board again, so the tiles of the last build go first.
            if (data.rows[i].tiles != null)
                foreach (GameObject oldtile in data.rows[i].tiles)
                    if (oldtile != null) Destroy(oldtile);
            data.rows[i].tiles = new GameObject[ArrayLayout.count];
            for (int j = 0; j < ArrayLayout.count; j++)
            {
                if (data.rows[i].row[j])
                {
                    GameObject newtile = Instantiate(tileprefab);
                    newtile.transform.SetParent(transform);
                    newtile.transform.localScale = Vector3.one;
                    newtile.transform.localPosition = new Vector3(X * i - X * j, -Y * j - Y * i, j * -6 - i);
                    newtile.transform.SetAsLastSibling();
                    newtile.name = i.ToString() + "_" + j.ToString();
                    newtile.GetComponent<TileBase>().Setting(i, j);
                    data.rows[i].tiles[j] = newtile;

                }
                // Only each saved monster's level is read back; everything else comes fresh from
                // its pool with the normal shadow.
                if (_data.rows[i].monsters[j] != null)
                {
                    data.rows[i].monster[j] = NormalMonsterPools[_data.rows[i].monsters[j].level].GetObj(true);
                    data.rows[i].monster[j].shadowimage.sprite = NormalShadow;
                    SettingMonsterOnStage(new Math.Intvector2(i, j), data.rows[i].monster[j]);
                }
            }
        }
    }

    /// <summary>
    /// Pairs a monster, or null for an empty cell, with the cell it held before the shuffle.
    /// </summary>
    public class ShuffleMonster
    {
        public MonsterBase monster;
        public Math.Intvector2 invec;
        public ShuffleMonster(MonsterBase _monster, Math.Intvector2 _invec)
        {
            monster = _monster;
            invec = _invec;
        }
    }

    /// <summary>
    /// Carries out the active skill mode. Delete and change act on a mouse press over a tile;
    /// shuffle needs no press and runs on the first frame without one once movingcount is zero.
    /// </summary>
    protected virtual void SkillUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The screen point is turned into a world point, and a zero-direction 2D raycast there
            // returns the collider under it.
            Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Ray2D ray = new Ray2D(mouse, Vector2.zero);
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
            if (hit.collider != null)
            {
                TileBase tile = hit.collider.gameObject.GetComponent<TileBase>();
                if (skillstate == SkillState.Delete)
                {
                    if (data.rows[tile.X].monster[tile.Y] != null)
                    {
                        // Deleting hides the monster and empties its cell, then resets the
                        // cooldown, spends a charge, leaves the mode and runs the loss check. A
                        // press on an empty tile does nothing and keeps the mode open.
                        data.rows[tile.X].monster[tile.Y].gameObject.SetActive(false);
                        data.rows[tile.X].monster[tile.Y] = null;
                        ChangeMonsterShadow(NormalShadow);
                        GetStageData.LastDELETECount = PlayerData.StartDeleteCount - DataSaveClass.dataclass.DeleteUp;
                        GetStageData.LastDeleteSkillCount--;
                        ChangeSKillUI();
                        inputdatas = new Queue<InputState>();
                        ChangeSKillState(SkillState.None);
                        if (CheckGameOver())
                        {
                            uigameover.OpenGameOver(ReStartGame);
                        }
                    }
                }
                else if (skillstate == SkillState.Change)
                {
                    if (data.rows[tile.X].monster[tile.Y] != null)
                    {
                        // First press on an occupied tile marks it red; a second press on the same
                        // tile is ignored; a press on another occupied tile swaps the two through
                        // SettingMonsterOnStage, which moves both objects and rewrites both array
                        // slots.
                        if (clickmonster == null)
                        {
                            clickmonster = new Math.Intvector2(tile.X, tile.Y);
                            data.rows[tile.X].monster[tile.Y].shadowimage.sprite = RedShadow;
                        }
                        else
                        {
                            if (clickmonster.x == tile.X && clickmonster.y == tile.Y)
                            {
                                return;
                            }
                            var plus = data.rows[tile.X].monster[tile.Y];
                            var monster = data.rows[clickmonster.x].monster[clickmonster.y];

                            SettingMonsterOnStage(new Math.Intvector2(clickmonster.x, clickmonster.y), plus);
                            SettingMonsterOnStage(new Math.Intvector2(tile.X, tile.Y), monster);

                            clickmonster = null;
                            ChangeMonsterShadow(NormalShadow);
                            GetStageData.LastChangeCount = PlayerData.StartChangeCount - DataSaveClass.dataclass.ChangeUp;
                            GetStageData.LastChangeSkillCount--;
                            ChangeSKillUI();
                            inputdatas = new Queue<InputState>();
                            ChangeSKillState(SkillState.None);
                            if (CheckGameOver())
                            {
                                uigameover.OpenGameOver(ReStartGame);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // The whole shuffle happens in this one frame, after any running animation has ended.
            if (skillstate == SkillState.Shuffle)
            {
                if (movingcount > 0) return;
                // Every in-play cell enters the list, empty ones with a null monster, so the gaps
                // move too.
                var monsters = new List<ShuffleMonster>();
                for (int i = 0; i < data.rows.Length; i++)
                {
                    for (int j = 0; j < data.rows[i].monster.Length; j++)
                    {
                        if (data.rows[i].row[j])
                        {
                            monsters.Add(new ShuffleMonster(data.rows[i].monster[j], new Math.Intvector2(i, j)));
                        }
                    }
                }
                ControlObject.Shuffle(monsters);

                // Marks cells that have already received a monster in this pass.
                bool[,] checkarray = new bool[ArrayLayout.count, ArrayLayout.count];



                int index = 0;
                for (int i = 0; i < data.rows.Length; i++)
                {
                    for (int j = 0; j < data.rows[i].monster.Length; j++)
                    {
                        // Cells take the shuffled entries in the same scan order used to build the
                        // list, so each in-play cell gets exactly one entry.
                        if (data.rows[i].row[j])
                        {
                            ShuffleMonster _monster = monsters[index++];
                            if (_monster.monster != null)
                            {
                                // A monster's old cell is cleared only if nothing was placed there
                                // earlier in this pass, so a newcomer is never erased. A cell that
                                // draws a null entry is left alone; its old monster's slot is
                                // cleared when that monster is placed elsewhere.
                                if (!checkarray[_monster.invec.x, _monster.invec.y] && data.rows[_monster.invec.x].monster[_monster.invec.y] != null)
                                {
                                    data.rows[_monster.invec.x].monster[_monster.invec.y] = null;
                                }
                                SettingMonsterOnStage(new Math.Intvector2(i, j), _monster.monster);
                                checkarray[i, j] = true;
                            }

                        }
                    }
                }


                // The cooldown and charge are spent before the loss check, as the other skills
                // do, so the used shuffle no longer counts as available.
                GetStageData.LastShufflCount = PlayerData.StartShuffleCount - DataSaveClass.dataclass.ShuffleUp;
                GetStageData.LastShuffleSkillCount--;
                ChangeSKillUI();
                ChangeSKillState(SkillState.None);
                if (CheckGameOver())
                {
                    uigameover.OpenGameOver(ReStartGame);
                }
            }
        }
    }

    /// <summary>
    /// Runs each frame in a fixed order: an open panel takes Escape and blocks everything else;
    /// otherwise Escape presses the settings button; a skill mode takes the frame; only then is a
    /// queued swipe played.
    /// </summary>
    public void StageUpdate()
    {
        if (outui != null)
        {

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                outui();
                outui = null;
            }
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Settingbtn.onClick.Invoke();
        }

        if (skillstate != SkillState.None)
        {
            SkillUpdate();
            return;
        }

        // A swipe starts only while turnflag is set, so swipes made during animations wait in the
        // queue.
        if (inputdatas.Count > 0 && turnflag)
        {
            soundmanager.PlaySFX(SFX.Swap);
            var nowstate = inputdatas.Dequeue();
            movingflag = false;
            if (nowstate == global::InputState.Left)
            {
                LeftMove();
            }
            else if (nowstate == global::InputState.Right)
            {
                RightMove();
            }
            else if (nowstate == global::InputState.Up)
            {
                UpMove();
            }
            else if (nowstate == global::InputState.Down)
            {
                DownMove();
            }
            // The snapshot for the paid undo is taken once the swipe has moved something, before
            // any merge adds its score and gold. The saved board is still the one before the swipe.
            if (movingflag) GetBeforeStageData.Copy(GetStageData);
            // Closed until the animations finish; the check below can open it again in this same
            // frame when nothing moved.
            turnflag = false;
        }

        if (!turnflag)
        {
            // All animations of a moving swipe are done: end the turn, and clear movingflag so
            // TurnEnd runs once.
            if (movingcount <= 0 && movingflag)
            {
                TurnEnd();
                movingflag = false;
            }
            else if (movingcount <= 0 && !movingflag)
            {
                // A swipe that moved nothing costs no turn and spawns nothing; the next queued
                // swipe, if any, is discarded too before input opens again.
                if (inputdatas.Count > 0)
                {
                    inputdatas.Dequeue();
                }
                turnflag = true;
            }
        }
    }
}
