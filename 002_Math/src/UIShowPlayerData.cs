/*
 * Keeps the HUD's best score, score and gold labels in step with the saved data. It caches the
 * last values shown and, each frame, rewrites only the labels whose value moved, passing the
 * difference so the label plays a +/- indicator. It also shows the double-gold state, counts down
 * the shared ad timer, and refreshes the rank point and rank text every frame. Subclasses choose
 * which stage data feeds the score labels.
 */
using HUM_StringControl;

using UnityEngine;
using UnityEngine.UI;
public class UIShowPlayerData : MonoBehaviour
{
    /// <summary>
    /// 최고 기록
    /// </summary>
    public UIControlTextSize bestscoresize;
    /// <summary>
    /// 점수
    /// </summary>
    public UIControlTextSize scoresize;
    /// <summary>
    /// 골드 수치
    /// </summary>
    public UIControlTextSize goldsize;
    /// <summary>
    /// 더블골드
    /// </summary>
    public Text doublegold;
    /// <summary>
    /// 랭킹 포인트
    /// </summary>
    public Text rankpointtext;
    /// <summary>
    /// 랭킹
    /// </summary>
    public Text ranktext;
    /// <summary>
    /// 최고 기록-증감 체크
    /// </summary>
    int uibestscore;
    /// <summary>
    /// 점수-증감 체크
    /// </summary>
    int uiscore;
    /// <summary>
    /// 골드-증감 체크
    /// </summary>
    int uigold;

    //virtual를 사용하여 저장공간을 분리
    public virtual StageData GetStageData => DataSaveClass.dataclass.normalstagedata;
    /// <summary>
    /// Seeds the cache without a change value, so the first display plays no indicator.
    /// </summary>
    private void Awake()
    {
        uibestscore = GetStageData.BestScore;
        bestscoresize.ChangeData(Func.PlusStrings(new string[] { "BEST SCORE : ", uibestscore.ToString("#,##0") }));
        uiscore = GetStageData.Score;
        scoresize.ChangeData(Func.PlusStrings(new string[] { "SCORE : ", GetStageData.Score.ToString("#,##0") }));
        uigold = DataSaveClass.dataclass.Gold;
        goldsize.ChangeData(Func.PlusStrings(new string[] { "GOLD : ", DataSaveClass.dataclass.Gold.ToString("#,##0") }));
    }

    private void Update()
    {
        int change = 0;
        if (uibestscore != GetStageData.BestScore)
        {
            // The difference is the new value minus the shown one: a best of 900 rising to 1200
            // gives a change of 300, shown as +300.
            change = GetStageData.BestScore - uibestscore;
            uibestscore = GetStageData.BestScore;
            bestscoresize.ChangeData(Func.PlusStrings(new string[] { "BEST SCORE : ", uibestscore.ToString("#,##0") }), change);
        }
        if (uiscore != GetStageData.Score)
        {
            change = GetStageData.Score - uiscore;
            uiscore = GetStageData.Score;
            scoresize.ChangeData(Func.PlusStrings(new string[] { "SCORE : ", uiscore.ToString("#,##0") }), change);
        }
        if (uigold != DataSaveClass.dataclass.Gold)
        {
            change = DataSaveClass.dataclass.Gold - uigold;
            uigold = DataSaveClass.dataclass.Gold;
            goldsize.ChangeData(Func.PlusStrings(new string[] { "GOLD : ", DataSaveClass.dataclass.Gold.ToString("#,##0") }), change);
        }
        // The permanent flag wins, and while it is set the ad timer does not count down.
        if (DataSaveClass.dataclass.DoubleGold)
        {
            doublegold.gameObject.SetActive(true);
            doublegold.text = Func.PlusStrings(new string[] { " X2" });
        }else if (UIShop.DoubleTime > 0)
        {
            doublegold.gameObject.SetActive(true);
            // Shows minutes and seconds from the remaining time: 125.4 displays X2  02:05.
            doublegold.text = Func.PlusStrings(new string[] { " X2  " ,((int)(UIShop.DoubleTime / 60)).ToString("D2"),":", ((int)(UIShop.DoubleTime % 60)).ToString("D2")});
            // The countdown runs only while this HUD updates, and it can end slightly below zero,
            // which the > 0 test treats as expired.
            UIShop.DoubleTime -= Time.deltaTime;
        }
        else 
        {
            doublegold.gameObject.SetActive(false);
        }
        // The format #,##0 groups thousands, so 12345 shows as 12,345.
        rankpointtext.text = Func.PlusStrings(new string[] { "RANK POINT : ",DataSaveClass.dataclass.RankPoint.ToString("#,##0") });
        ranktext.text = Func.PlusStrings(new string[] { "RANK : ",DataSaveClass.dataclass.RankStage.ToString("#,##0") });
    }
}
