/*
 * Waits for Social authentication while retrying sign-in, then reports the normal and endless best
 * scores and the rank stage to Google Play Games leaderboards and opens the leaderboard screen.
 */
using System.Collections;
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

using UnityEngine;
using UnityEngine.SocialPlatforms;
public class UILeaderBoard : MonoBehaviour
{
    const float LoginRetryCoolTime = 2f;

    public void ShowLeaderboardUI()
    {
        StartCoroutine(ShowLeaderBoard());
    }

    static System.Action<bool> authCallback;
    IEnumerator ShowLeaderBoard()
    {
        int count = 0;
        // Makes up to eleven sign-in attempts with a two-second wait after each; if the user is
        // still not signed in after that, count reaches 11 and nothing is reported.
        while (!Social.localUser.authenticated)
        {
            if (count > 10)
            {
                yield return null;
                break;
            }
            count++;
            Login();
            yield return new WaitForSeconds(LoginRetryCoolTime);
        }

        if (count > 10)
        {
        }
        else 
        {
            // ReportScore is called with no callback, so its results are not checked.
            PlayGamesPlatform.Instance.ReportScore(DataSaveClass.dataclass.normalstagedata.BestScore, "YOUR_NORMAL_LEADERBOARD_ID", null);
            PlayGamesPlatform.Instance.ReportScore(DataSaveClass.dataclass.RankStage, "YOUR_RANK_LEADERBOARD_ID", null);
            PlayGamesPlatform.Instance.ReportScore(DataSaveClass.dataclass.endlessstagedata.BestScore, "YOUR_ENDLESS_LEADERBOARD_ID", null);
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }
    }
    void Login()
    {
        Social.localUser.Authenticate((bool _login) => {
        });
    }


}
