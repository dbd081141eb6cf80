/*
 * Rank-mode monster whose defence rises with its level. It plays attack and death sprite sequences
 * as coroutines, then calls a caller-supplied action. SettingMonster sets the level, defence and
 * both labels, and the sequences rely on ani, AttackAni and DieAni being assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HUM_StringControl;
using UnityEngine.UI;
using System;

[Serializable]
public class RankMonster : MonsterBase
{
    public Text LevelText;
    private int Defence = 500;
    private const float anitime = 0.5f;
    public ChangeUIAnimation ani;
    public Sprite[] AttackAni;
    public Sprite[] DieAni;

    public bool Hungry = true;

    protected override Vector2 GetScale(int _level)
    {
        return new Vector2(100, 100);
    }

    public void SettingMonster(int _level)
    {
        level = _level;
        int stage = _level + 1;

        // Level 0 gives defence 500 and the label RANK.1, while level 4 gives defence 700 and
        // RANK.5.
        Defence = 500 + (_level * 50);
        LevelText.text = Func.PlusStrings("RANK.", stage.ToString());
        atktext.text = Func.PlusStrings("DEF ", GetDefence().ToString());
        Hungry = true;
    }

    protected override void UpdateInfo()
    {

    }

    public override void ByeMonster()
    {
        Destroy(this.gameObject);
    }

    public int GetDefence() { return Defence; }

    public void Attack(bool _left, Action _act)
    {
        StartCoroutine(AttackAsync(_left, _act));
    }

    IEnumerator AttackAsync(bool _left, Action _act)
    {
        // ani is turned off so it does not overwrite the frames set by hand, and it is turned back
        // on afterwards.
        ani.enabled = false;
        int anilength = AttackAni.Length;
        int count = 0;
        if (_left)
        {
            // A negative x scale mirrors the image to face left, and the scale is reset once the
            // frames finish.
            ani.image.transform.localScale = new Vector3(-1, 1, 1);
        }
        while (count < anilength)
        {
            ani.image.sprite = AttackAni[count++];
            // Each frame waits anitime divided by the frame count, so the sequence lasts 0.5
            // seconds: 5 frames wait 0.1 seconds each. With no frames, the action runs at once.
            yield return new WaitForSeconds(anitime / anilength);
        }
        ani.image.transform.localScale = new Vector3(1, 1, 1);
        ani.enabled = true;
        _act.Invoke();
        yield return null;
    }

    public void Die(bool _left, Action _act)
    {
        StartCoroutine(DieAsync(_left, _act));
    }

    IEnumerator DieAsync(bool _left, Action _act)
    {
        // Unlike the attack, this leaves ani disabled and the scale unchanged, so the last death
        // frame stays shown.
        ani.enabled = false;
        int anilength = DieAni.Length;
        int count = 0;
        if (_left)
        {
            ani.image.transform.localScale = new Vector3(-1, 1, 1);
        }
        while (count < anilength)
        {
            ani.image.sprite = DieAni[count++];
            yield return new WaitForSeconds(anitime / anilength);
        }
        // The final frame is held for one more second before the action runs.
        yield return new WaitForSeconds(1f);
        _act.Invoke();
        yield return null;
    }
}
