/*
 * Rank-mode game-over popup that uses the gold label for the score and the score label for a
 * failure message with the unadjusted RankStage.
 */
using UnityEngine;

public class UIRankGameOver : UIGameOver
{
    public override StageData GetStageData => DataSaveClass.dataclass.rankstagedata;
    public override void OpenGameOver(System.Action overAct)
    {
        goldtext.text =  "SCORE : " + GetStageData.Score.ToString("#,##0");
        scoretext.text = "RANK "+ DataSaveClass.dataclass.RankStage + " FAIL...";
        restartbtn.onClick.RemoveAllListeners();
        restartbtn.onClick.AddListener(() =>
        {
            overAct();
            gameObject.SetActive(false);
        });
        gameObject.SetActive(true);
    }
}
