using System;
using System.Collections;

// AdColony interstitial (Beltenex publishers), through CustomAdColonyAd.
public class AdColonyInterstitialAd : BaseInterstitialAd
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
    public override void Load(Action completeAction = null)
    {
        // the ad is requested when shown
        if (completeAction != null)
        {
            completeAction();
        }
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessLoad(Action completeAction = null)
    {
        Load(completeAction);
        yield break;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Show(string place = "", Action<bool> completeAction = null)
    {
        G.Ads.StartCoroutine(ProcessShow(place, completeAction));
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessShow(string place = "", Action<bool> completeAction = null)
    {
        yield return G.Ads.StartCoroutine(G.Ads.AdColonyAd.ProcessPlay(CustomAdColonyAd.AdType.Interstitial, place, delegate (RewardAdResult result)
        {
            completeAction.InvokeIfNotNull(result.IsSuccess);
        }));
    }
}
