/*
 * Plays Vungle interstitial and rewarded ads, but only when the build's publisher type is
 * Linevungle; otherwise the public calls do nothing or report unavailable. Init starts the SDK and
 * subscribes to its events. ProcessPlayInternal records place and ad type, installs
 * _finishedAction, starts playback and waits until OnAdFinishedEvent passes the completed-view
 * flag back through that action. The flag is then reported as a RewardAdResult. The SDK event
 * handlers raise OnShowAd and OnRewardAd typed from CurrentAdType.
 */
using System;
using UnityEngine;
using System.Collections;

public class CustomVungleAd
{
	public enum AdType
	{
		None,
		Interstitial,
		RewardAd,
	}

    private Action<bool> _finishedAction;
    private string _appId;

    public bool IsInitialized { get; private set; }

    public CustomVungleAd.AdType CurrentAdType { get; private set; }

    public string Place { get; private set; }

    public void Init()
    {
        if (G.BuildSettings.PublisherType != PublisherType.Linevungle) { return; }

        if (IsInitialized) { return; }
        IsInitialized = true;

        _appId = G.AdsSettings.AndroidVungleId;
        Debug.Log("123bjl: _appId: " + _appId);
        Vungle.init(G.AdsSettings.AndroidVungleId, G.AdsSettings.IosVungleId, string.Empty);
        Vungle.adPlayableEvent += OnAdPlayableEvent;
        Vungle.onAdStartedEvent += OnAdStartedEvent;
        Vungle.onAdFinishedEvent += OnAdFinishedEvent;
        Vungle.onLogEvent += OnLogEvent;
        Vungle.setLogEnable(true);
    }

    public bool IsReady()
    {
        if (G.BuildSettings.PublisherType != PublisherType.Linevungle) { return false; }

        return Vungle.isAdvertAvailable();
    }

    void OnLogEvent(string obj)
    {
        Debug.Log("123bjl: OnLogEvent: "+obj);
    }

    private void OnAdPlayableEvent(bool isPlayable)
    {
        Debug.Log("123bjl: OnAdPlayableEvent: " + isPlayable);
    }

    void OnAdStartedEvent()
    {
        G.EventSystem.Trigger<OnShowAd>(new OnShowAd { Type = CurrentAdType == CustomVungleAd.AdType.RewardAd ? AdsType.VungleRewardVideo : AdsType.VungleInterstitial, Place = Place, IsFilled = true });

        Debug.Log("123bjl: OnAdStartedEvent");
    }

    void OnAdFinishedEvent(AdFinishedEventArgs e)
    {
		// A completed view raises OnRewardAd for either ad type, interstitials included.
		if (e.IsCompletedView)
		{
            G.EventSystem.Trigger<OnRewardAd>(new OnRewardAd { Type = CurrentAdType == CustomVungleAd.AdType.RewardAd ? AdsType.VungleRewardVideo : AdsType.VungleInterstitial, Place = Place});
		}

        // The event type above is computed before CurrentAdType is reset here.
        CurrentAdType = CustomVungleAd.AdType.None;

        if (_finishedAction != null)
        {
            _finishedAction.Invoke(e.IsCompletedView);
            _finishedAction = null;
        }


        Debug.Log("123bjl: OnAdFinishedEvent: " + e.IsCompletedView);
    }

    public IEnumerator ProcessPlayRewardAd(string place, Action<RewardAdResult> rewardedAction = null)
    {
        yield return G.Ads.StartCoroutine(ProcessPlayInternal(CustomVungleAd.AdType.RewardAd, place, rewardedAction));
    }

	public IEnumerator ProcessPlayInterstitialAd(string place, Action<RewardAdResult> completeAction = null)
	{
        yield return G.Ads.StartCoroutine(ProcessPlayInternal(CustomVungleAd.AdType.Interstitial, place, completeAction));
    }
    
    IEnumerator ProcessPlayInternal(CustomVungleAd.AdType type, string place, Action<RewardAdResult> completeAction = null)
    {
        // 광고 게재 여부 확인
        if (G.BuildSettings.PublisherType != PublisherType.Linevungle || !Vungle.isAdvertAvailable())
        {
            // Unavailable: raise an unfilled OnShowAd, report a result with both flags false and
            // clear Place.
            G.EventSystem.Trigger<OnShowAd>(new OnShowAd { Type = type == CustomVungleAd.AdType.RewardAd ? AdsType.VungleRewardVideo : AdsType.VungleInterstitial, Place = place, IsFilled = false });
            if (completeAction != null) { completeAction.Invoke(new RewardAdResult(false, false)); }

            Place = string.Empty;
            yield break;
        }

        Place = place;
    
        CurrentAdType = type;

		// 광고 재생 완료 여부 확인
        bool? isEnded = null;
		// OnAdFinishedEvent invokes and clears this, which ends the wait loop below.
		_finishedAction = (p) =>
		{
			isEnded = p;
		};

		// 광고 재생
		Debug.Log("123bjl: playAd: "+type);

        Vungle.playAd(false, string.Empty, 6);

		// Waits frame by frame for the finished event; the result passed on is the completed flag
		// and its negation, so a skipped ad gives (false, true).
		while (isEnded == null)
		{
            yield return null;
        }

        // 광고 재생 완료 처리
        if (completeAction != null) { completeAction.Invoke(new RewardAdResult(isEnded.Value, !isEnded.Value)); }

        CurrentAdType = CustomVungleAd.AdType.None;
    }

    #region Get U3d Lifecycle Events

    //Pause Event
	public void Pause()
	{
        if (G.BuildSettings.PublisherType != PublisherType.Linevungle) { return; }

        Vungle.onPause();
	}

	//ResumeEvent
	public void Resume()
	{
        if (G.BuildSettings.PublisherType != PublisherType.Linevungle) { return; }

        Vungle.onResume();
	}

	#endregion
}
