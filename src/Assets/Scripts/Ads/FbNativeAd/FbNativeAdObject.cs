/*
 * Keeps one native ad view filled with current content. Update, banner-state events and
 * reachability events all lead to UpdateAds, which loads ad info through G.Ads.FbNativeAd and
 * pushes each field into the FbNativeAdTarget's hooks. _isUpdating stops loads from overlapping,
 * _nextAdsUpdateTime schedules the next refresh, and _retryCount lengthens the wait after
 * failures. Attach or Init must run before Update, because Update reads _adTarget.
 */
using System;
using System.Collections;

using UnityEngine;

public class FbNativeAdObject : MonoBehaviour
{
    /// <summary>
    /// Seconds between refreshes after a successful load; Init fills it from settings when no
    /// interval is passed.
    /// </summary>
    public float RefreshInterval;

    private FbNativeAdTarget _adTarget;
    private string _place;

    private int _retryCount;
    private float _nextAdsUpdateTime;
    private bool _isUpdating;

    public static void Attach<T>(T target, string place = "", float? interval = null) where T : FbNativeAdTarget
    {
        var fbNativeAdObject = target.gameObject.AddComponent<FbNativeAdObject>();
        fbNativeAdObject.Init(target, place, interval);
    }

    protected void OnEnable()
    {
        G.EventSystem.RegisterListener<OnInternetReachabilityChanged>(OnInternetReachabilityChanged);
        G.EventSystem.RegisterListener<OnBannerAdStateChanged>(OnBannerAdStateChanged);
    }

    protected void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    private void OnInternetReachabilityChanged(OnInternetReachabilityChanged e)
    {
        // Retries early only after a failed load, so a network change doesn't cut short a normal
        // refresh wait.
        if (_retryCount > 0 && _isUpdating == false)
        {
            UpdateAds();
        }
    }

    private void OnBannerAdStateChanged(OnBannerAdStateChanged e)
    {
        // Enabling banners loads at once instead of waiting for the schedule; disabling them hides
        // the view.
        if (G.Ads.BannerAdEnabled == true)
        {
            if (_isUpdating == false)
            {
                UpdateAds();
            }
        }
        else
        {
            Hide();
        }
    }

    public void Init(FbNativeAdTarget adTarget, string place = "", float? interval = null)
    {
        _adTarget = adTarget;
        _place = place;

        _retryCount = 0;
        if (interval == null)
        {
            interval = G.AdsSettings.FacebookNativeAdRefreshInterval;
        }
        RefreshInterval = interval.Value;

        _adTarget.gameObject.SetActive(true);
        // The view stays hidden until the first load succeeds.
        _adTarget.ViewGameObject.SetActive(false);
    }

    private void Update()
    {
        // Unscaled time keeps refreshes going even when the time scale is zero.
        if (_adTarget.gameObject != null && G.Ads.BannerAdEnabled == true && _nextAdsUpdateTime < Time.unscaledTime && _isUpdating == false)
        {
            // This is set before loading; a finished load overwrites it with either the refresh
            // interval or the failure backoff.
            _nextAdsUpdateTime = Time.unscaledTime + RefreshInterval;
            UpdateAds();
        }
    }

    private void UpdateAds()
    {
        // The coroutine is started on G.Ads, so disabling this component does not stop a load
        // already in progress.
        G.Ads.StartCoroutine(ProcessUpdateAds());
    }

    private IEnumerator ProcessUpdateAds()
    {
        // In the editor nothing loads, and only the schedule set in Update limits how often this
        // is called.
        if (Application.isEditor == true)
        {
            yield break;
        }

        _isUpdating = true;

        // Info를 가져온다
        Debug.Log("Refresh Facebook Native Ads");
        CustomFbNativeAd.Info info = null;
        yield return G.Ads.StartCoroutine(G.Ads.FbNativeAd.Load(_adTarget,
            delegate (bool isSucceeded, CustomFbNativeAd.Info infoResult)
            {
                info = !isSucceeded ? null : infoResult;
            }, false, _place));

        // 없을시 실패!
        if (info == null)
        {
            _retryCount++;
            // The backoff grows linearly: with a failure interval of 10, the third failure in a
            // row waits 30 seconds.
            _nextAdsUpdateTime = Time.unscaledTime + G.AdsSettings.FacebookNativeAdFailRefreshInterval * _retryCount;

            G.EventSystem.Trigger(new OnShowAd { Type = AdsType.Native, Place = _place, IsFilled = false });
            _isUpdating = false;
            yield break;
        }

        // 값넣어주기
        _adTarget.OnInfoChanged(info);
        _adTarget.OnTitleChanged(info.Title);
        _adTarget.OnSubtitleChanged(info.Subtitle);
        _adTarget.OnSocialContextChanged(info.SocialContext);
        _adTarget.OnButtonLabelChanged(info.ButtonLabel);
        _adTarget.OnIconTextureChanged(info.IconTexture);
        _adTarget.OnCoverTextureChanged(info.CoverTexture);
        _adTarget.OnAdChoicesTextureChanged(info.AdChoicesTexture);
        _adTarget.OnAdChoicesLinkChanged(info.AdChoicesLink);
        _adTarget.OnAdChoicesActionChanged(
            delegate ()
            {
                G.EventSystem.Trigger(new OnClickAd { Type = AdsType.AdChoices, Place = _place });
                Debug.Log(string.Format("AdChoicesLink Clicked: {0}", info.AdChoicesLink));
                Application.OpenURL(info.AdChoicesLink);
            });

        // 활성화!
        if (_adTarget.ViewGameObject.activeSelf == false)
        {
            _adTarget.ViewGameObject.SetActive(true);
        }

        // 성공
        G.EventSystem.Trigger(new OnShowAd { Type = AdsType.Native, Place = _place, IsFilled = true });

        _nextAdsUpdateTime = Time.unscaledTime + RefreshInterval;
        // A success resets the backoff.
        _retryCount = 0;
        _isUpdating = false;
    }

    public void Hide()
    {
        // Only the view is hidden; a later successful refresh shows it again.
        _adTarget.ViewGameObject.SetActive(false);
    }
}
