/*
 * Startup scene that fixes the screen to 720 by 1280 fullscreen and sets up Google Play Games with
 * saved games and in-app purchasing. It then fades the intro image in, holds it one second, fades
 * it out, loads saved data and picks the next scene from that data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class IntroManager : MonoBehaviour {

    public RawImage intro;

    private void Awake()
    {
        Screen.SetResolution(720, 1280, true);
    }
    // Use this for initialization
    void Start () {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled= true;
        PlayGamesPlatform.Activate();
        IAPManager.InitializePurchasing();
        StartCoroutine(IntroStart());

    }
	private IEnumerator IntroStart() {
        float time = 0f;
        // time grows by each frame's delta, so the alpha climbs from 0 toward 1 as time nears 1;
        // Color.Lerp clamps t, so overshooting 1 is harmless.
        while (time < 1f) {
            time += Time.deltaTime;
            intro.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, time);
            yield return new WaitForSeconds(0.001f);
        }
        intro.color = Color.white;
        yield return new WaitForSeconds(1f);
        time = 0f;
        while (time < 1f)
        {
            time += Time.deltaTime;
            intro.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0f), time);
            yield return new WaitForSeconds(0.001f);
        }


        //데이터 받아오고
        DataSaveClass.LoadData();
        // Loading has to finish before this check because RankPlay comes from the saved data:
        // scene 2 when it is set, scene 1 otherwise.
        if (DataSaveClass.dataclass.RankPlay) SceneManager.LoadScene(2);
        else SceneManager.LoadScene(1);
    }
}
