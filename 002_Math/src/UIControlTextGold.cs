/*
 * After the base class resizes the text, places the background beside it: a back width of 40 and a
 * text width of 120 give x = 80.
 */
using UnityEngine;

public class UIControlTextGold : UIControlTextSize
{
    /// <summary>
    /// 백그라운드
    /// </summary>
    public RectTransform back;
    public override void ChangeData(string data, int change = 0)
    {
        base.ChangeData(data, change);
        back.transform.localPosition = new Vector3(back.sizeDelta.x * 0.5f + rect.sizeDelta.x * 0.5f, back.transform.localPosition.y, back.transform.localPosition.z);
    }
}
