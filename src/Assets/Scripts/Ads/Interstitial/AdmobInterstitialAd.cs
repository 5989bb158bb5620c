using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

// Admob interstitial: an interstitial shows once, so a new one is loaded after each show.
public class AdmobInterstitialAd : BaseInterstitialAd
{
    //---------------------------------------------------------------------------------------------------
    private InterstitialAd _interstitialAd;
    private bool _isLoading;
    private bool _isShowing;
    private string _place;

    //---------------------------------------------------------------------------------------------------
    public override void Init()
    {
        if (IsInitialized == true)
        {
            return;
        }

        IsInitialized = true;
        Load();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsAvailable()
    {
        return IsReady();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsReady()
    {
        return _interstitialAd != null && _interstitialAd.IsLoaded();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsPlaying()
    {
        return _isShowing;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Load(Action completeAction = null)
    {
        if (_isLoading == true || IsReady() == true || AdmobHelper.CheckAdmobTestDevice() == false)
        {
            if (completeAction != null) { completeAction(); }
            return;
        }

        if (_interstitialAd != null)
        {
            _interstitialAd.Destroy();
        }

        _isLoading = true;
        _interstitialAd = new InterstitialAd(G.AdsSettings.AndroidAdmobInterstitialsAdId);
        _interstitialAd.OnAdLoaded += (sender, e) => G.App.ExecuteOnMainThread(() =>
        {
            _isLoading = false;
            if (completeAction != null) { completeAction(); }
        });
        _interstitialAd.OnAdFailedToLoad += (sender, e) => G.App.ExecuteOnMainThread(() =>
        {
            Debug.Log("AdmobInterstitialAd OnAdFailedToLoad: " + e.Message);
            _isLoading = false;
            if (completeAction != null) { completeAction(); }
        });
        _interstitialAd.OnAdOpening += (sender, e) => G.App.ExecuteOnMainThread(() =>
        {
            G.EventSystem.Trigger(new OnShowAd { Type = AdsType.AdmobInterstitial, Place = _place, IsFilled = true });
        });
        _interstitialAd.OnAdLeavingApplication += (sender, e) => G.App.ExecuteOnMainThread(() =>
        {
            G.EventSystem.Trigger(new OnClickAd { Type = AdsType.AdmobInterstitial, Place = _place });
        });
        _interstitialAd.OnAdClosed += (sender, e) => G.App.ExecuteOnMainThread(() => _isShowing = false);

        _interstitialAd.LoadAd(AdmobHelper.CheckRequest(new AdRequest.Builder()).Build());
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessLoad(Action completeAction = null)
    {
        Load();

        var timeout = Time.time + 10.0f;
        while (_isLoading == true && Time.time < timeout)
        {
            yield return null;
        }
        if (completeAction != null) { completeAction(); }
    }

    //---------------------------------------------------------------------------------------------------
    public override void Show(string place = "", Action<bool> completeAction = null)
    {
        G.Ads.StartCoroutine(ProcessShow(place, completeAction));
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessShow(string place = "", Action<bool> completeAction = null)
    {
        if (IsReady() == false)
        {
            yield return G.Ads.StartCoroutine(ProcessLoad());
        }

        if (IsReady() == false)
        {
            completeAction.InvokeIfNotNull(false);
            yield break;
        }

        _place = place;
        _isShowing = true;
        _interstitialAd.Show();

        while (_isShowing == true)
        {
            yield return null;
        }

        completeAction.InvokeIfNotNull(true);

        // the next ad
        Load();
    }
}
