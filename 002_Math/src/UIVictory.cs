using UnityEngine;
using UnityEngine.UI;
public class UIVictory : MonoBehaviour
{
    public Text score;
    public Button btn;
    /// <summary>
    /// Replaces earlier listeners so one click runs only _act, then hides the popup.
    /// </summary>
    public void Open(StageData data,System.Action _act) 
    {
        score.text = "SCORE : " + data.Score.ToString("#,##0");
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() => 
        {
            _act();
            gameObject.SetActive(false);
        });
        gameObject.SetActive(true);
    }
}
