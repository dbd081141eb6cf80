using UnityEngine;
using UnityEngine.UI;

public class UIFadeOutText : MonoBehaviour
{
    public Text text;
    /// <summary>
    /// 시작위치
    /// </summary>
    public Vector3 startpos;
    /// <summary>
    /// 이동시킬 위치
    /// </summary>
    public Vector3 endpos;
    /// <summary>
    /// 원하는 색
    /// </summary>
    public Color startcolor;
    public Color endcolor;
    public RectTransform rect;
    /// <summary>
    /// 투명도 조절 변수
    /// </summary>
    public float time = 1.0f;

    void Update()
    {
        // time starts at 1, so nothing plays until a caller sets it below 1.
        if (time < 1)
        {

            // time rises 2 per second, so the fade lasts half a second. Position moves 1.5 times
            // faster and arrives after a third of a second.
            time += Time.deltaTime * 2.0f;
            text.transform.localPosition = Vector3.Lerp(startpos, endpos, time * 1.5f);
            text.color = Color.Lerp(startcolor, endcolor, time);
        }
        else
        {
            text.color = endcolor;
        }
    }
}
