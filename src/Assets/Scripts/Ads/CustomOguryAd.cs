/*
 * Connects the Ogury WPresage SDK to the game as its ad handler. Init starts the SDK with the
 * configured key and requests a first ad. ProcessPlay stores the completion callback, asks the SDK
 * to serve an ad and waits until a handler callback invokes and clears it. OnAdClosed reports true
 * and loads the next ad, while OnAdNotAvailable and OnAdError report false.
 */
using System;
using System.Collections;
using UnityEngine;

public class CustomOguryAd : WPresage.IADHandler
{
    Action<bool> _completeAction;
    Action<bool> _loadedAction;
    public bool IsInitialized { get; protected set; }

    public void Init()
    {
        if (IsInitialized) { return; }
        IsInitialized = true;

        WPresage.Initialize(G.AdsSettings.OguryApiKey);
        WPresage.Load(this);
    }

    public bool IsReady()
    {
        return WPresage.CanShow();
    }

    public void OnAdAvailable()
    {
        Debug.Log("2n13kj1n2l3: ad available");
    }

    public void OnAdNotAvailable()
    {
        Debug.Log("2n13kj1n2l3: no ad available");

        // 광고를 보여줄 수 없으므로 종료 처리함.
        if (_completeAction != null)
        {
            _completeAction.Invoke(false);
            _completeAction = null;
        }
    }

    public void OnAdLoaded()
    {
        Debug.Log ("2n13kj1n2l3: an ad in loaded, ready to be shown");
    }

    public void OnAdDisplayed()
    {
        Debug.Log ("2n13kj1n2l3: ad displayed");
    }

    public void OnAdClosed()
    {
        Debug.Log ("2n13kj1n2l3: ad closed");

        // 광고가 닫혔으므로, 끝났다는 것을 알림.
        if (_completeAction != null)
        {
            _completeAction.Invoke(true);
            _completeAction = null;
        }

        // Reloading after a close lets the next ProcessPlay find an ad ready.
        WPresage.Load(this);
    }

    public void OnAdError(int code)
    {
        // 광고를 보여줄 수 없으므로 종료 처리함.
        Debug.Log ("2n13kj1n2l3: error with code: " + code);
        if (_completeAction != null)
        {
            _completeAction.Invoke(false);
            _completeAction = null;
        }
    }

    /// <summary>
    /// Ogury Print, interstitial 및 rewarded ad를 보여준다.
    /// </summary>
    public IEnumerator ProcessPlay(string place, Action<bool> completeAction)
    {    
        // A null callback makes the wait loop below end at once.
        _completeAction = completeAction;

        if (!WPresage.CanShow())
        {
            // 보여줄수 광고가 없는 경우
            Debug.Log("2n13kj1n2l3: WPresage.CanShow() == false");
            if (_completeAction != null)
            {
                _completeAction.Invoke(false);
                _completeAction = null;
            }
            // With nothing to show, the caller hears false right away and a new ad is requested
            // for next time.
            WPresage.Load(this); // 다시 로드함

            yield break;
        }

        // 광고를 보여줌
        WPresage.AdToServe(this);

        // 광고가 끝날때 까지 대기
        while (_completeAction != null)
        {
            // Each handler callback clears _completeAction after invoking it, which ends this
            // loop.
            yield return null;
        }

        yield break;
    }
}
