using System;
using System.Collections;
using AdColony;
using UnityEngine;

// AdColony SDK wrapper (Beltenex publishers): an interstitial zone and a reward zone, one ad at a time.
public class CustomAdColonyAd
{
    public enum AdType
    {
        None,
        Interstitial,
        RewardAd,
    }

    private InterstitialAd _requestedAd;
    private bool _isRequesting;
    private bool _isShowing;
    private bool _isRewarded;

    public bool IsInitialized { get; private set; }

    public AdType CurrentAdType { get; private set; }

    public string Place { get; private set; }

    public void Init()
    {
        if (IsInitialized) { return; }
        IsInitialized = true;

        Ads.Configure(G.AdsSettings.AndroidAdColonyAppId, G.AdsSettings.AndroidAdColonyInterstitialId, G.AdsSettings.AndroidAdColonyRewardId);
        Ads.OnRequestInterstitial += (ad) => G.App.ExecuteOnMainThread(() =>
        {
            _requestedAd = ad;
            _isRequesting = false;
        });
        Ads.OnRequestInterstitialFailedWithZone += (zoneId) => G.App.ExecuteOnMainThread(() =>
        {
            Debug.Log("AdColony request failed: " + zoneId);
            _isRequesting = false;
        });
        Ads.OnOpened += (ad) => G.App.ExecuteOnMainThread(() =>
        {
            G.EventSystem.Trigger(new OnShowAd { Type = GetAdsType(), Place = Place, IsFilled = true });
        });
        Ads.OnClicked += (ad) => G.App.ExecuteOnMainThread(() =>
        {
            G.EventSystem.Trigger(new OnClickAd { Type = GetAdsType(), Place = Place });
        });
        Ads.OnRewardGranted += (zoneId, success, name, amount) => G.App.ExecuteOnMainThread(() =>
        {
            if (success && zoneId == G.AdsSettings.AndroidAdColonyRewardId)
            {
                _isRewarded = true;
                G.EventSystem.Trigger(new OnRewardAd { Type = AdsType.AdColonyRewardVideo, Place = Place });
            }
        });
        Ads.OnClosed += (ad) => G.App.ExecuteOnMainThread(() => _isShowing = false);
    }

    private AdsType GetAdsType()
    {
        return CurrentAdType == AdType.RewardAd ? AdsType.AdColonyRewardVideo : AdsType.AdColonyInterstitial;
    }

    public bool IsPlaying()
    {
        return _isShowing;
    }

    // Requests an ad of the type's zone and shows it; a reward ad succeeds only when its reward was granted.
    public IEnumerator ProcessPlay(AdType type, string place, Action<RewardAdResult> completeAction = null)
    {
        if (!IsInitialized || _isShowing || _isRequesting)
        {
            completeAction.InvokeIfNotNull(new RewardAdResult(false, false));
            yield break;
        }

        _requestedAd = null;
        _isRequesting = true;
        Ads.RequestInterstitialAd(type == AdType.RewardAd ? G.AdsSettings.AndroidAdColonyRewardId : G.AdsSettings.AndroidAdColonyInterstitialId);

        var timeout = Time.time + 10.0f;
        while (_isRequesting && Time.time < timeout)
        {
            yield return null;
        }
        _isRequesting = false;

        if (_requestedAd == null)
        {
            completeAction.InvokeIfNotNull(new RewardAdResult(false, false));
            yield break;
        }

        Place = place;
        CurrentAdType = type;
        _isRewarded = false;
        _isShowing = true;
        Ads.ShowAd(_requestedAd);

        while (_isShowing)
        {
            yield return null;
        }

        bool isSuccess = type == AdType.Interstitial || _isRewarded;
        completeAction.InvokeIfNotNull(new RewardAdResult(isSuccess, !isSuccess));

        CurrentAdType = AdType.None;
    }
}
