/*
 * Adapts the Ogury wrapper on G.Ads to the BaseInterstitialAd interface. Readiness is read
 * straight from G.Ads.OguryAd, and loading completes at once without fetching anything. Show runs
 * the play coroutine on G.Ads, and _isShowing reports the ad as playing while that coroutine runs.
 */
using System;
using System.Collections;

public class OguryInterstitialAd : BaseInterstitialAd
{
    //---------------------------------------------------------------------------------------------------
    private bool _isShowing;

    //---------------------------------------------------------------------------------------------------
    public override void Init()
    {
        // Repeat calls are ignored, so each instance calls G.Ads.OguryAd.Init once.
        if (IsInitialized)
        {
            return;
        }

        IsInitialized = true;
        G.Ads.OguryAd.Init();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsAvailable()
    {
        // IsAvailable and IsReady give the same answer here.
        return G.Ads.OguryAd.IsReady();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsReady()
    {
        return G.Ads.OguryAd.IsReady();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsPlaying()
    {
        return _isShowing;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Load(Action completeAction = null)
    {
        // Nothing is fetched; the callback, if one is given, runs at once.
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
        // The coroutine is started on G.Ads; the caller learns the outcome only through
        // completeAction.
        G.Ads.StartCoroutine(ProcessShow(place, completeAction));
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessShow(string place = "", Action<bool> completeAction = null)
    {
        // IsPlaying returns true from here until the play coroutine on G.Ads has finished.
        _isShowing = true;
        yield return G.Ads.StartCoroutine(G.Ads.OguryAd.ProcessPlay(place, delegate (bool isSuccess)
        {
            // A null callback is skipped; otherwise the success flag is passed through unchanged.
            if (completeAction != null)
            {
                completeAction(isSuccess);
            }
        }));
        _isShowing = false;
    }
}
