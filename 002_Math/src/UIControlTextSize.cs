/*
 * Writes a label, stretches its RectTransform to the text's preferred width, and restarts a
 * floating change indicator when a nonzero change is passed.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIControlTextSize : MonoBehaviour
{
    [SerializeField]
    /// <summary>
    /// 점수판
    /// </summary>
    public Text text;
    public RectTransform rect;
    /// <summary>
    /// 뒤에 백그라운드의 크기
    /// </summary>
    public int size;
    public UIFadeOutText changetext;
    public virtual void ChangeData(string data,int change = 0) 
    {
        text.text = data;
        var temp = new Vector2(LayoutUtility.GetPreferredSize(rect, 0), rect.sizeDelta.y);
        rect.sizeDelta = temp;
        // With a centered pivot, this puts the label's left edge at -size/2: size 400 and width
        // 120 give x = -140.
        rect.transform.localPosition = new Vector3( -size*0.5f + temp.x * 0.5f, rect.transform.localPosition.y, rect.transform.localPosition.z);
        changetext.rect.sizeDelta = temp;
        // A change of zero leaves the indicator untouched, while setting time to 0 replays its
        // fade.
        if (change == 0)
            return;
        else if (change < 0)
        {
            changetext.time = 0;
            changetext.text.text = change.ToString();
        }
        else if (change > 0)
        {
            changetext.time = 0;
            changetext.text.text = "+" + change.ToString();

        }
        
    }
}
