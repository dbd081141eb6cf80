/*
 * Plays a rewarded ad to extend a shared double-gold timer kept in seconds, and passes purchase
 * requests to IAPManager.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
public class UIShop : MonoBehaviour
{
    public static float DoubleTime = 0;

    public void GoldX2Ad()
    {
        // Nothing happens if the ad is not ready.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // Adds 600 seconds, which is ten minutes as UIShowPlayerData counts it down;
                // Skipped grants the same, and Failed grants nothing.
                DoubleTime += 600;
                break;
            case ShowResult.Skipped:
                DoubleTime += 600;
                break;
            case ShowResult.Failed:
                break;
        }
    }

    public void BuyProduct(string _Str) 
    {
        IAPManager.BuyProductID(_Str);
    }
}
