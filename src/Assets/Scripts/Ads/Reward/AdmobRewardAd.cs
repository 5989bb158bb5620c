using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

// Admob reward video: a completed view is rewarded, a view closed before its end counts as cancelled.
public class AdmobRewardAd : BaseRewardAd
{
    //---------------------------------------------------------------------------------------------------
    private RewardBasedVideoAd _rewardBasedVideoAd;
    private bool _isLoading;
    private bool _isShowing;
    private bool _isRewarded;
    private string _place;

    //---------------------------------------------------------------------------------------------------
    public override void Init()
    {
        if (IsInitialized == true)
        {
            return;
        }

        IsInitialized = true;

        _rewardBasedVideoAd = RewardBasedVideoAd.Instance;
        _rewardBasedVideoAd.OnAdLoaded += (sender, e) => G.App.ExecuteOnMainThread(() => _isLoading = false);
        _rewardBasedVideoAd.OnAdFailedToLoad += (sender, e) => G.App.ExecuteOnMainThread(() =>
        {
            Debug.Log("AdmobRewardAd OnAdFailedToLoad: " + e.Message);
            _isLoading = false;
        });
        _rewardBasedVideoAd.OnAdOpening += (sender, e) => G.App.ExecuteOnMainThread(() =>
        {
            G.EventSystem.Trigger(new OnShowAd { Type = AdsType.AdmobRewardVideo, Place = _place, IsFilled = true });
        });
        _rewardBasedVideoAd.OnAdRewarded += (sender, e) => G.App.ExecuteOnMainThread(() =>
        {
            _isRewarded = true;
            G.EventSystem.Trigger(new OnRewardAd { Type = AdsType.AdmobRewardVideo, Place = _place });
        });
        _rewardBasedVideoAd.OnAdLeavingApplication += (sender, e) => G.App.ExecuteOnMainThread(() =>
        {
            G.EventSystem.Trigger(new OnClickAd { Type = AdsType.AdmobRewardVideo, Place = _place });
        });
        _rewardBasedVideoAd.OnAdClosed += (sender, e) => G.App.ExecuteOnMainThread(() => _isShowing = false);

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
        return _rewardBasedVideoAd != null && _rewardBasedVideoAd.IsLoaded();
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsPlaying()
    {
        return _isShowing;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Load()
    {
        if (_isLoading == true || IsReady() == true)
        {
            return;
        }

        // a Test build gets AdMob ads only on its test devices
        if (AdmobHelper.CheckAdmobTestDevice() == false)
        {
            Debug.Log("AdmobTestDeviceId not registerd: " + AdmobHelper.GetAdmobDeviceId());
            return;
        }

        _isLoading = true;
        AdRequest request = AdmobHelper.CheckRequest(new AdRequest.Builder()).Build();
        _rewardBasedVideoAd.LoadAd(request, G.AdsSettings.AndroidAdmobRewardAdId);
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessLoad()
    {
        Load();

        var timeout = Time.time + 10.0f;
        while (_isLoading == true && Time.time < timeout)
        {
            yield return null;
        }
    }

    //---------------------------------------------------------------------------------------------------
    public override void Show(Action<RewardAdResult> rewardedAction, string place = "")
    {
        G.Ads.StartCoroutine(ProcessShow(rewardedAction, place));
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessShow(Action<RewardAdResult> rewardedAction, string place = "")
    {
        if (IsReady() == false)
        {
            yield return G.Ads.StartCoroutine(ProcessLoad());
        }

        // no ad
        if (IsReady() == false)
        {
            rewardedAction.InvokeIfNotNull(new RewardAdResult(false, false));
            yield break;
        }

        _place = place;
        _isRewarded = false;
        _isShowing = true;
        _rewardBasedVideoAd.Show();

        while (_isShowing == true)
        {
            yield return null;
        }

        // closed before its end: cancelled
        rewardedAction.InvokeIfNotNull(new RewardAdResult(_isRewarded, !_isRewarded));

        // the next ad
        Load();
    }
}
