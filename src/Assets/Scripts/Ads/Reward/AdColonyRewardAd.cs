using System;
using System.Collections;

// AdColony reward video (Beltenex publishers), through CustomAdColonyAd.
public class AdColonyRewardAd : BaseRewardAd
{
    //---------------------------------------------------------------------------------------------------
    public override void Init()
    {
        if (IsInitialized == true)
        {
            return;
        }

        IsInitialized = true;
        G.Ads.AdColonyAd.Init();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsAvailable()
    {
        return G.Ads.AdColonyAd.IsInitialized;
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsReady()
    {
        return G.Ads.AdColonyAd.IsInitialized;
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsPlaying()
    {
        return G.Ads.AdColonyAd.IsPlaying();
    }

    //---------------------------------------------------------------------------------------------------
    public override void Load()
    {
        // the ad is requested when shown
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessLoad()
    {
        yield break;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Show(Action<RewardAdResult> rewardedAction, string place = "")
    {
        G.Ads.StartCoroutine(ProcessShow(rewardedAction, place));
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessShow(Action<RewardAdResult> rewardedAction, string place = "")
    {
        yield return G.Ads.StartCoroutine(G.Ads.AdColonyAd.ProcessPlay(CustomAdColonyAd.AdType.RewardAd, place, rewardedAction));
    }
}
