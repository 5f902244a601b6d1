/*
 * Plays Unity Ads video and rewarded-video placements for the ADS manager. Registration
 * initialises the ads SDK with AppID. Each play call first runs the base class, then shows the
 * placement only if it is ready and otherwise only logs. Both result handlers turn the ShowResult
 * into an int and pass it to _rewardedVideoAdPlayCallback.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Base;

public class UnityADS : ADS
{
    public static int ID = 1008635451;

    public const string LogPrefix = "{UnityADS}\t";

    /// <summary>
    /// Placement ids passed to IsReady and Show.
    /// </summary>
    private const string AdVideoID = "video";
    private const string AdRewardedVideoID = "rewardedVideo";

    private string AppID = "YOUR_UNITY_ADS_GAME_ID";

    public UnityADS() : base(ID)
    {

    }

    public override void OnRegister(ADSManager adsMgr)
    {
        base.OnRegister(adsMgr);

        // The false argument turns Unity Ads test mode off.
        Advertisement.Initialize(AppID, false);
    }

    public override void OnUnregister()
    {
        base.OnUnregister();
    }

    public override bool IsVideoAdReady { get { return Advertisement.IsReady(AdVideoID); } }

    public override void PlayVideoAd()
    {
        base.PlayVideoAd();
        if (IsVideoAdReady)
        {
            var option = new ShowOptions { resultCallback = HandlePlayVideoResult };
            Advertisement.Show(AdVideoID, option);
        }
        else
        {
            // When the ad is not ready no result handler runs, so no callback is invoked for this
            // request.
            Debug.Log(LogPrefix + "Ads not ready for default zone");
        }
    }

    public override bool IsRewardedVideoAdReady { get { return Advertisement.IsReady(AdRewardedVideoID); } }
    public override void PlayRewardedVideoAd(Action<int> callback)
    {
        base.PlayRewardedVideoAd(callback);

        if (IsRewardedVideoAdReady)
        {
            var option = new ShowOptions { resultCallback = HandlePlayRewardedVideoResult };
            Advertisement.Show(AdRewardedVideoID, option);
        }
        else
        {
            // As with the plain video, a rewarded ad that isn't ready invokes no callback, so the
            // caller gets no result.
            Debug.Log(LogPrefix + string.Format("Ads not ready for zone '{0}'", AdRewardedVideoID));
        }
    }

    public override void Update()
    {
    }

    void HandlePlayVideoResult(ShowResult result)
    {
        // 0 指播放完成， 1 指播放失败， 2 指用户自己跳过广告
        int rewardCallBackValue = 0;
        // Any other ShowResult leaves the value at 0, the same as Finished.
        switch (result)
        {
            case ShowResult.Finished:
                rewardCallBackValue = 0;
                break;
            case ShowResult.Skipped:
                rewardCallBackValue = 2;
                break;
            case ShowResult.Failed:
                rewardCallBackValue = 1;
                break;
        }
        // Nothing is reported when no callback is held.
        if (_rewardedVideoAdPlayCallback != null)
        {
            _rewardedVideoAdPlayCallback.Invoke(rewardCallBackValue);
        }
    }

    void HandlePlayRewardedVideoResult(ShowResult result)
    {
        // 0 指播放完成， 1 指播放失败， 2 指用户自己跳过广告
        int rewardCallBackValue = 0;
        switch (result)
        {
            case ShowResult.Finished:
                rewardCallBackValue = 0;
                break;
            case ShowResult.Skipped:
                rewardCallBackValue = 2;
                break;
            case ShowResult.Failed:
                rewardCallBackValue = 1;
                break;
        }
        if (_rewardedVideoAdPlayCallback != null)
        {
            _rewardedVideoAdPlayCallback.Invoke(rewardCallBackValue);
        }
    }
}
