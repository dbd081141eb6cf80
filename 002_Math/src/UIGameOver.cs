/*
 * Fills the popup with the current stage's gold and score, wires the restart button, then shows
 * the popup; subclasses swap the stage data through GetStageData.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIGameOver : MonoBehaviour
{
    /// <summary>
    /// 게임오버시 재시작 버튼
    /// </summary>
    public Button restartbtn;

    /// <summary>
    /// GOLD 텍스트
    /// </summary>
    public Text goldtext;

    /// <summary>
    /// SCORE 텍스트
    /// </summary>
    public Text scoretext;
    public virtual StageData GetStageData => DataSaveClass.dataclass.normalstagedata;
    public virtual void OpenGameOver(System.Action overAct)
    {
        goldtext.text = "GOLD : " + GetStageData.EarnGold.ToString("#,##0");
        scoretext.text = "SCORE : " + GetStageData.Score.ToString("#,##0");
        // Clearing listeners first keeps repeated opens from stacking restart callbacks, so one
        // click runs overAct once.
        restartbtn.onClick.RemoveAllListeners();
        restartbtn.onClick.AddListener(() =>
        {
            overAct();
            gameObject.SetActive(false);
        });
        gameObject.SetActive(true);
    }
}
