using System;
using System.Collections;

// Admob interstitial: no ad is loaded yet; a show reports failure.
public class AdmobInterstitialAd : BaseInterstitialAd
{
    //---------------------------------------------------------------------------------------------------
    public override void Init()
    {
        IsInitialized = true;
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsAvailable()
    {
        return false;
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsReady()
    {
        return false;
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsPlaying()
    {
        return false;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Load(Action completeAction = null)
    {
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessLoad(Action completeAction = null)
    {
        yield break;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Show(string place = "", Action<bool> completeAction = null)
    {
        completeAction.InvokeIfNotNull(false);
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessShow(string place = "", Action<bool> completeAction = null)
    {
        completeAction.InvokeIfNotNull(false);
        yield break;
    }
}
