/*
 * Picks, initializes and exposes the ad network wrappers for the current build and platform, and
 * reports ad events to the server. Init must run first, because it creates the banner, Vungle and
 * interstitial objects that the toggle properties and the pause handler use. The on/off switches
 * for banners and interstitials are kept in PlayerPrefs. SetInterstitial points InterstitialAd at
 * either the real or the empty implementation. A coroutine waits for the skeleton JSON and copies
 * its "facebook_ad" value, in the form "interval:count", into G.AdsSettings.
 */
using System.Collections;

using LitJson;

using UnityEngine;

/// <summary>
/// The Event method required by MonoBehaviour_Event is a no-op here; ad reporting instead goes
/// through the G.EventSystem listeners registered in OnEnable.
/// </summary>
public class AdsManager : MonoBehaviour, MonoBehaviour_Event
{
    //---------------------------------------------------------------------------------------------------
    // Properties
    //---------------------------------------------------------------------------------------------------
    public CustomBannerAd BannerAd { get; private set; }
    /// <summary>
    /// Always one of _targetInterstitialAd or _emptyInterstitialAd, chosen by
    /// InterstitialAdEnabled, so callers can use it without checking the toggle.
    /// </summary>
    public BaseInterstitialAd InterstitialAd { get; private set; }
    /// <summary>
    /// Assigned only on mobile platforms in Init; elsewhere it stays null.
    /// </summary>
    public BaseRewardAd RewardAd { get; private set; }
    public CustomFbNativeAd FbNativeAd { get; private set; }

    public CustomUnityAds UnityAds { get; private set; }
    public CustomVungleAd VungleAd { get; private set; }
    public CustomAdColonyAd AdColonyAd { get; private set; }
    public CustomOguryAd OguryAd { get; private set; }

    //---------------------------------------------------------------------------------------------------
    public bool BannerAdEnabled
    {
        get
        {
            // The build switch overrides the stored preference, so a Linevungle build reports
            // false even when PlayerPrefs holds 1.
            if (G.BuildSettings.IsBannerEnabled == false)
            {
                return false;
            }
            // A missing key defaults to 1, so banners count as on until the player turns them off.
            return PlayerPrefs.GetInt("BannerEnabled", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("BannerEnabled", value == true ? 1 : 0);
            // Init may have skipped BannerAd.Init, for example when IsAdmobBannerEnabled is false,
            // so turning banners on initializes the banner first.
            if (value == true && BannerAd.IsInitialized == false)
            {
                BannerAd.Init();
            }
            BannerAd.SetEnable(value);

            // Fired after the preference is saved, so listeners that read BannerAdEnabled see the
            // new value.
            G.EventSystem.Trigger(new OnBannerAdStateChanged());
        }
    }

    public bool InterstitialAdEnabled
    {
        get
        {
            // Defaults to 1 (enabled) when the key has never been written.
            return PlayerPrefs.GetInt("InterstitialEnabled", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("InterstitialEnabled", value == true ? 1 : 0);
            // Rebinds InterstitialAd at once, so the next show uses the real or the empty ad.
            SetInterstitial();
            G.EventSystem.Trigger(new OnInterstitialAdStateChanged());
        }
    }

    //---------------------------------------------------------------------------------------------------
    // Variables
    //---------------------------------------------------------------------------------------------------
    private BaseInterstitialAd _emptyInterstitialAd;
    private BaseInterstitialAd _targetInterstitialAd;

    //---------------------------------------------------------------------------------------------------
    // Event functions
    //---------------------------------------------------------------------------------------------------
    public void Init()
    {
        // 광고 체크 초기화
        AdmobHelper.LoadTestDeviceIds();

        // Initialize ads
        FbNativeAd = new CustomFbNativeAd();

        UnityAds = new CustomUnityAds();
        AdColonyAd = new CustomAdColonyAd();
        VungleAd = new CustomVungleAd();
        OguryAd = new CustomOguryAd();

        // Unity Ads and Ogury start only on mobile, while AdColony and Vungle start by publisher
        // type alone, on any platform.
        if (Application.isMobilePlatform == true)
        {
            UnityAds.Init();
            OguryAd.Init();
        }

        if (G.BuildSettings.IsAdColonyOnly == true)
        {
            AdColonyAd.Init();
        }

        if (G.BuildSettings.PublisherType == PublisherType.Linevungle)
        {
            VungleAd.Init();
        }

        // Created on every platform so that the BannerAdEnabled setter and OnApplicationPause have
        // an object to call.
        BannerAd = new CustomBannerAd();

        if (Application.isMobilePlatform == true)
        {
            if (G.BuildSettings.IsAdmobBannerEnabled == true)
            {
                BannerAd.Init();
            }

            // 인터스티셜 팩토리
            _emptyInterstitialAd = new EmptyInterstitialAd();
            _targetInterstitialAd = new EmptyInterstitialAd();
            // IsAdColonyOnly (Beltenex, Beltenexmolpay) gives AdColony interstitial and reward
            // plus Facebook native; Linevungle gives an Admob interstitial with a Vungle reward
            // and no banners; any other publisher gives Admob for both.
            if (G.BuildSettings.IsAdColonyOnly == true)
            {
                _targetInterstitialAd = new AdColonyInterstitialAd();
                RewardAd = new AdColonyRewardAd();

                FbNativeAd.Init();
            }
            else if (G.BuildSettings.PublisherType == PublisherType.Linevungle)
            {
                _targetInterstitialAd = new AdmobInterstitialAd();
                RewardAd = new VungleRewardAd();

                // Goes through the property, so it saves 0, calls SetEnable(false) and fires
                // OnBannerAdStateChanged; with false, the banner is not initialized.
                BannerAdEnabled = false;
            }
            else
            {
                FbNativeAd.Init();
                BannerAd.Init();

                _targetInterstitialAd = new AdmobInterstitialAd();
                RewardAd = new AdmobRewardAd();
            }

            SetInterstitial();
            // Runs after the branch above has assigned RewardAd, so the reward ad for the chosen
            // network is the one initialized.
            RewardAd.Init();
        }
        else
        {
            _emptyInterstitialAd = new EmptyInterstitialAd();
            _targetInterstitialAd = new EmptyInterstitialAd();
        }

        // On non-mobile platforms both candidates are EmptyInterstitialAd objects. On mobile this
        // repeat call finds InterstitialAd already initialized and skips Init.
        SetInterstitial();

        // Runs on its own; the Facebook native settings in G.AdsSettings are written only once the
        // coroutine finishes.
        StartCoroutine(ProcessLoadFacebookAdSettings());
    }

    private void SetInterstitial()
    {
        // Only the chosen implementation is initialized; the other waits until the toggle switches
        // to it.
        if (InterstitialAdEnabled == true)
        {
            InterstitialAd = _targetInterstitialAd;
        }
        else
        {
            InterstitialAd = _emptyInterstitialAd;
        }

        // The guard stops a second Init when the toggle flips back to an ad that was initialized
        // earlier.
        if (InterstitialAd.IsInitialized == false)
        {
            InterstitialAd.Init();
        }
    }

    private IEnumerator ProcessLoadFacebookAdSettings()
    {
        // Checks once per frame, with no timeout, until the skeleton JSON has been filled in.
        while (string.IsNullOrEmpty(STD.I.m_skeleton_json) == true)
        {
            yield return null;
        }

        // Fallback used when the lookup fails. For example, "30:5" gives a refresh interval of 30f
        // and a cache count of 5.
        string facebookAdSetting = "30:5";
        try
        {
            // Any exception from parsing the JSON or reading the "facebook_ad" key is caught,
            // which leaves the fallback in place.
            facebookAdSetting = JsonMapper.ToObject(STD.I.m_skeleton_json)["facebook_ad"].ToString();
        }
        catch
        {
            Debug.LogError("ProcessLoadFacebookAdSettings 오류: skeleton_json 에 facebook_ad 값이 없음");
        }

        // The first field is the refresh interval as a float and the second is the cache count as
        // an int.
        string[] splits = facebookAdSetting.Split(':');
        float facebookNativeAdRefreshInterval = float.Parse(splits[0]);
        int facebookNativeAdCacheCount = int.Parse(splits[1]);

        G.AdsSettings.FacebookNativeAdRefreshInterval = facebookNativeAdRefreshInterval;
        G.AdsSettings.FacebookNativeAdCacheCount = facebookNativeAdCacheCount;
    }

    //---------------------------------------------------------------------------------------------------
    void OnEnable()
    {
        // Listeners are registered on every enable and all removed on disable, so each
        // enable/disable cycle stays balanced.
        G.EventSystem.RegisterListener<OnSpendTapjoyCurrency>(OnSpendTapjoyCurrency);
        G.EventSystem.RegisterListener<OnShowAd>(OnShowAd);
        G.EventSystem.RegisterListener<OnRewardAd>(OnRewardAd);
        G.EventSystem.RegisterListener<OnClickAd>(OnClickAd);
    }

    //---------------------------------------------------------------------------------------------------
    private void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    //---------------------------------------------------------------------------------------------------
    private void OnSpendTapjoyCurrency(OnSpendTapjoyCurrency args)
    {
        // 탭조이
        Net_ST.I.Call_PayAdLog(this, AD_TYPE.offerwall, args.PlacementName, args.Balance);
    }

    private void OnShowAd(OnShowAd args)
    {
        // Only reward-video starts are logged, as movie_s with a count of 1; all other ad types
        // are ignored.
        switch (args.Type)
        {
            default:
                break;
            case AdsType.AdmobRewardVideo:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.movie_s, args.Place, 1);
                break;
            case AdsType.VungleRewardVideo:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.movie_s, args.Place, 1);
                break;
            case AdsType.AdColonyRewardVideo:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.movie_s, args.Place, 1);
                break;
        }
    }
    private void OnRewardAd(OnRewardAd args)
    {
        // Logs a finished reward video as movie_e; any other type is ignored.
        switch (args.Type)
        {
            default:
                break;
            case AdsType.AdmobRewardVideo:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.movie_e, args.Place, 1);
                break;
            case AdsType.VungleRewardVideo:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.movie_e, args.Place, 1);
                break;
            case AdsType.AdColonyRewardVideo:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.movie_e, args.Place, 1);
                break;
        }
    }
    private void OnClickAd(OnClickAd args)
    {
        // Native ad clicks are logged as band and interstitial clicks as full; any other type is
        // not logged.
        switch (args.Type)
        {
            default:
                break;
            case AdsType.Native:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.band, args.Place, 1);
                break;
            case AdsType.AdmobInterstitial:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.full, args.Place, 1);
                break;
            case AdsType.VungleInterstitial:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.full, args.Place, 1);
                break;
            case AdsType.OguryInterstitial:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.full, args.Place, 1);
                break;
            case AdsType.AdColonyInterstitial:
                Net_ST.I.Call_PayAdLog(this, AD_TYPE.full, args.Place, 1);
                break;
        }
    }

    public void Event(MSG_TYPE msgType, MSG_paser msg)
    {
    }

    //---------------------------------------------------------------------------------------------------
    // Life cycle functions
    //---------------------------------------------------------------------------------------------------
    void OnApplicationPause(bool pauseStatus)
    {
        // Pause and resume are passed on only to wrappers that report IsInitialized.
        if (VungleAd.IsInitialized == true)
        {
            if (pauseStatus == true)
            {
                VungleAd.Pause();
            }
            else
            {
                VungleAd.Resume();
            }
        }

        if (BannerAd.IsInitialized == true)
        {
            if (pauseStatus == true)
            {
                BannerAd.Pause();
            }
            else
            {
                BannerAd.Resume();
            }
        }
    }
}
