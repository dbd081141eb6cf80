/*
 * Base for a board monster UI object whose level drives its attack, gold, image size and level-up
 * eligibility. Enabling it plays a pop-in scale animation, plus a floating luck text once per
 * flagged enable. Disabling it runs _disableAct, which the pool uses to take it back. MoveAsync
 * slides it to a target and then runs a callback, and Update rewrites the ATK label every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

/// <summary>
/// 몬스터들의 틀이 될 것
/// </summary>
[Serializable]
public class MonsterBase : MonoBehaviour {

    /// <summary>
    /// Cleared by NewMosnterOff and set again by SettingOn; CanLevelUp refuses while it is false.
    /// </summary>
    public bool LevelUpFlag = true;
    public Text atktext;
    public Text lucktext;
    public Image shadowimage;
    public int level;
    public Action _disableAct;
    /// <summary>
    /// Read and cleared in OnEnable, so the luck text plays only on the next enable after it is
    /// set.
    /// </summary>
    public bool luckflag;
    const float speed = 15.0f;


	public int GetATK()
	{
        // Passes a base of (level + 1) * 100 to the shared data, so level 2 gives 300; GetGold
        // works the same way with 30.
        return DataSaveClass.dataclass.GetPlusAtk((level + 1) * 100);
	}

    public int GetGold() {
        return DataSaveClass.dataclass.GetPlusGold((level + 1) * 30);
    }

    public virtual void ScaleUp() {
        ChangeUIAnimation ani = gameObject.GetComponent<ChangeUIAnimation>();
        Vector2 vec = GetScale(level);
        ani.image.GetComponent<RectTransform>().sizeDelta = vec;
        // Lifts the image by half its height; for level 5 that is a 70 by 70 image at y 35.
        ani.image.transform.localPosition = new Vector3(0f, vec.y * 0.5f);
    }

    /// <summary>
    /// 몬스터별로 다르므로 에뮬코드만 따로 만들어줌
    /// </summary>
    /// <param name="_level"></param>
    protected virtual Vector2 GetScale(int _level)
    {
        float size = 60f;
        // Size grows by 5 every two levels from 60 and jumps to 95 at levels 12 and 13. Any other
        // level, including negative ones, gets 100.
        switch (_level)
        {
            case 0:
                size = 60f;
                break;
            case 1:
                size = 60f;
                break;
            case 2:
                size = 65f;
                break;
            case 3:
                size = 65f;
                break;
            case 4:
                size = 70f;
                break;
            case 5:
                size = 70f;
                break;
            case 6:
                size = 75f;
                break;
            case 7:
                size = 75f;
                break;
            case 8:
                size = 80f;
                break;
            case 9:
                size = 80f;
                break;
            case 10:
                size = 85f;
                break;
            case 11:
                size = 85f;
                break;
            case 12:
                size = 95f;
                break;
            case 13:
                size = 95f;
                break;
            default:
                size = 100f;
                break;
        }
        return new Vector2(size, size);
    }

    public void NewMosnterOff() {
        LevelUpFlag = false;
    }
    void OnEnable() {
        ScaleUp();
        if (luckflag)
        {
            StartCoroutine(LuckAsync());
            luckflag = false;
        }
        else {
            lucktext.gameObject.SetActive(false);
        }
        StartCoroutine(ScaleUpAsync());
    }
    void OnDisable()
    {
        if (_disableAct != null)
            _disableAct();
    }

    public virtual void ByeMonster() {
        gameObject.SetActive(false);
    }
    public void SettingOn()
    {
        LevelUpFlag = true;
        gameObject.SetActive(true);
    }
    /// <summary>
    /// 여긴 잠금컨테이너에서만 쓰는 친구
    /// </summary>
    public bool CanLevelUp(int nowmonsterlevel) {
        // True only when the next level stays below 20 (level 18 or lower), the given level equals
        // this monster's, and LevelUpFlag is set.
        return (((level + 1) < 20) && (nowmonsterlevel == level) && LevelUpFlag);
    }

    IEnumerator LuckAsync() {
        float time = 0f;
        Color startcolor = new Color(0.976470566f, 0.725490212f, 0.388235331f, 1f);
        Color endcolor = new Color(0.976470566f, 0.725490212f, 0.388235331f, 0f);
        Vector3 startpos = new Vector3(0f, 25f);
        Vector3 endpos = new Vector3(0f, 45f);
        lucktext.transform.localPosition = startpos;
        lucktext.color = startcolor;
        lucktext.gameObject.SetActive(true);
        while (time < 1f) {
            // At half speed the fade takes about two seconds, while the position factor time * 1.5
            // reaches the end point after about 1.33 seconds and then stays clamped there.
            time += Time.deltaTime * 0.5f;
            lucktext.transform.localPosition = Vector3.Lerp(startpos, endpos, time * 1.5f);
            lucktext.color = Color.Lerp(startcolor, endcolor, time);
            yield return new WaitForSeconds(0.001f);
        }
        lucktext.gameObject.SetActive(false);
    }
    IEnumerator ScaleUpAsync() {
        float time = 0f;
        transform.localScale = Vector3.zero;
        while (time < 1f)
        {
            // Ten times the frame delta makes the pop-in last about a tenth of a second.
            time += Time.deltaTime * 10f;
            transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, time);
            yield return new WaitForSeconds(0.001f);
        }
        transform.localScale = Vector3.one;
    }

    public IEnumerator MoveAsync(int _movedistance, Vector3 _end, Action _act) {
        float time = 0f;
        Vector3 start = transform.position;
        while (time < 1f) {
            // The step is speed over _movedistance, so the slide lasts about _movedistance / 15
            // seconds; for example, 3 gives 0.2 s. A distance of 0 makes the step infinite, so the
            // slide finishes in one step.
            time += Time.deltaTime * speed / _movedistance;
            transform.position = Vector3.Lerp(start, _end, time);
            yield return new WaitForSeconds(0.001f);
        }
        transform.position = _end;
        // _act runs once, after the snap to _end, and must not be null.
        _act();
    }

    protected virtual void UpdateInfo() {
        atktext.text = HUM_StringControl.Func.PlusStrings("ATK ", GetATK().ToString());
    }

    void Update() {
        UpdateInfo();

    }
}
