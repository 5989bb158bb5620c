/*
 * Adapts G.Ads.VungleAd, which VungleInterstitialAd also uses, to the BaseRewardAd interface.
 * Readiness comes from that wrapper, and Load and ProcessLoad do nothing. Show runs the
 * reward-play coroutine on G.Ads, and _isShowing marks the ad as playing meanwhile.
 */
using System;
using System.Collections;

public class VungleRewardAd : BaseRewardAd
{
    //---------------------------------------------------------------------------------------------------
    private bool _isShowing;

    //---------------------------------------------------------------------------------------------------
    public override void Init()
    {
        // This guard stops repeat setup by this instance only; VungleInterstitialAd may still call
        // the shared wrapper's Init too.
        if (IsInitialized == true)
        {
            return;
        }

        IsInitialized = true;
        G.Ads.VungleAd.Init();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsAvailable()
    {
        return G.Ads.VungleAd.IsReady();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsReady()
    {
        return G.Ads.VungleAd.IsReady();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsPlaying()
    {
        return _isShowing;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Load()
    {
        // 별도 기능이 없다
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessLoad()
    {
        // 별도 기능이 없다
        yield break;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Show(Action<RewardAdResult> rewardedAction, string place = "")
    {
        // The caller receives the result only through rewardedAction.
        G.Ads.StartCoroutine(ProcessShow(rewardedAction, place));
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessShow(Action<RewardAdResult> rewardedAction, string place = "")
    {
        _isShowing = true;
        // rewardedAction goes to the wrapper unchanged, so the caller receives the full
        // RewardAdResult, including IsUserCancelled.
        yield return G.Ads.StartCoroutine(G.Ads.VungleAd.ProcessPlayRewardAd(place, rewardedAction));
        // IsPlaying drops back to false only after the play coroutine ends.
        _isShowing = false;
    }
}
