/*
 * Shows rewarded video ads and hands out their reward. Start initializes the ad service with the
 * Android id. ShowRewardVideo first updates the ad-related GameData state and resets the recovery
 * timer, then plays the rewarded zone. A finished view adds one free magatama through a callback.
 * CanShowingAds lets callers check readiness before showing.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

//報酬付き動画広告をプレイヤーに見せるスクリプト
public class UnityAdsScript : MonoBehaviour
{
    [SerializeField] private string AndroidAppId;
    [SerializeField] private string IOSAppId;
    void Start()
    {
        Advertisement.Initialize(AndroidAppId);
    }
    /// <summary>
    /// The GameData flags, ADsTime and the recovery timer are all set before the ad is shown, so
    /// they change even if the ad is later skipped or fails.
    /// </summary>
    public void ShowRewardVideo()
    {
        GameData.GetInstance().IsAds = true;
        GameData.GetInstance().IsDisplayAds = false;
        GameData.GetInstance ().ADsTime = DateTime.Now;
        GameData.GetInstance ().IsDisplayAdsPop = false;
        //復活時間をリセット
        GameObject.Find ("GameData").GetComponent<TimerController>().SetRecoveryTime ();

        string zoneId = "rewardedVideoZone";
        var options = new ShowOptions
        {
            resultCallback = result =>
                {
                    // Only a fully watched video pays out; skipped or failed results are just
                    // logged.
                    if (result == ShowResult.Finished)
                    {
                        GameData.GetInstance().AddFreeMagatama(1);
                    }
                    Debug.Log("re:"+result);
                }
        };
        Advertisement.Show(zoneId,options);
    }

    public bool CanShowingAds()
    {
        // Reports whether the ad service has an ad ready to play.
        return Advertisement.isReady();
    }
}
