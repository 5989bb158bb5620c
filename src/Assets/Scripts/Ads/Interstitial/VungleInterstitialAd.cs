/*
 * Adapts the Vungle wrapper on G.Ads to the BaseInterstitialAd interface; VungleRewardAd uses the
 * same G.Ads.VungleAd. Readiness comes straight from that wrapper, and loading finishes at once
 * with no fetch. Show plays an interstitial through a coroutine on G.Ads, and _isShowing marks it
 * as playing meanwhile.
 */
using System;
using System.Collections;

public class VungleInterstitialAd : BaseInterstitialAd
{
    //---------------------------------------------------------------------------------------------------
    private bool _isShowing;

    //---------------------------------------------------------------------------------------------------
    public override void Init()
    {
        // Only the first call initializes, so each instance calls G.Ads.VungleAd.Init once.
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
        // This is the same check as IsReady, and the same one VungleRewardAd uses.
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
    public override void Load(Action completeAction = null)
    {
        // There is no separate load step; the callback, if one is given, runs immediately.
        if (completeAction != null)
        {
            completeAction();
        }
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessLoad(Action completeAction = null)
    {
        if (completeAction != null)
        {
            completeAction();
        }
        yield break;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Show(string place = "", Action<bool> completeAction = null)
    {
        // The coroutine is started on G.Ads; the outcome reaches the caller only through
        // completeAction.
        G.Ads.StartCoroutine(ProcessShow(place, completeAction));
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessShow(string place = "", Action<bool> completeAction = null)
    {
        // IsPlaying stays true until the play coroutine has finished.
        _isShowing = true;
        yield return G.Ads.StartCoroutine(G.Ads.VungleAd.ProcessPlayInterstitialAd(place, delegate (RewardAdResult result)
        {
            // Only IsSuccess is passed on; the result's IsUserCancelled is dropped.
            completeAction.InvokeIfNotNull(result.IsSuccess);
        }));
        _isShowing = false;
    }
}
