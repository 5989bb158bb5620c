/*
 * Keeps a cache of Facebook Audience Network native ads with their downloaded icon, cover and
 * AdChoices textures. Load is a coroutine that requests a new ad through LoadInternal while the
 * cache holds fewer than FacebookNativeAdCacheCount entries. Otherwise it rotates the oldest
 * cached ad to the back and reuses it until it is older than the maximum refresh interval. Results
 * go to loadedAction, which receives false and null on each failure path, and IsLoading marks a
 * Load in progress. Init must run first; Dispose and DisposeAll release the SDK ads and textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AudienceNetwork;
using UnityEngine;

public class CustomFbNativeAd
{
    /// <summary>
    /// Set at the start of Load unless skipLoading is true, and cleared on every exit from Load.
    /// </summary>
    public bool IsLoading = false;

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Ordered oldest first; Load takes from the front and appends at the back.
    /// </summary>
    private readonly List<Info> _loadedAdList = new List<Info>();

    /// <summary>
    /// CustomBannerAd keeps the banner hidden while this is above zero.
    /// </summary>
    public int LoadedAdCount
    {
        get { return _loadedAdList.Count; }
    }
    
    public void Init()
    {
        if (IsInitialized) { return; }
        IsInitialized = true;

        // SetUp Test Device Id
        if (BuildSettings.Build == BuildType.Test)
        {
            AdSettings.AddTestDevice("TEST_DEVICE_ID_1");
            AdSettings.AddTestDevice("TEST_DEVICE_ID_2");
        }
    }

    /// <summary>
    /// Load the Native Ad
    /// </summary>
    public IEnumerator Load(FbNativeAdTarget adTarget, Action<bool, Info> loadedAction, bool skipLoading, string place = "")
    {
        if (!IsInitialized)
        {
            if (loadedAction != null) { loadedAction.Invoke(false, null); }
            IsLoading = false;
            yield break;
        }
        if (!G.Ads.BannerAdEnabled)
        {
            if (loadedAction != null) { loadedAction.Invoke(false, null); }
            IsLoading = false;
            yield break;
        }

        if (!skipLoading) { IsLoading = true; }

		// 에디터에서는 나오지 않도록 한다.
		if (Application.isEditor)
		{
			// In the editor no ad is requested; after a short unscaled delay the load always
			// reports failure.
			yield return new WaitForUnscaledSeconds(0.5f); // 너무 느리게 보이므로 실제 광고와 비슷하게 보이기 위해서 딜레이를 저장된 값 부터 빠른 값을 설정함
            if (loadedAction != null) { loadedAction.Invoke(false, null); }
            IsLoading = false;
            yield break;
		}

        // A cache size of zero or less turns native ads off.
        if (G.AdsSettings.FacebookNativeAdCacheCount <= 0)
        {
            if (loadedAction != null) { loadedAction.Invoke(false, null); }
            IsLoading = false;
            yield break;
        }

        // Add Native Ad
        if (_loadedAdList.Count < G.AdsSettings.FacebookNativeAdCacheCount)
        {
            yield return G.Ads.StartCoroutine(LoadInternal(adTarget, loadedAction, place));
            IsLoading = false;
        }
        else
        {
            // Cache full: the oldest entry comes out. Example with size 2 and list [A, B]: A is
            // removed, and if still fresh it is re-registered on adTarget, reported and appended,
            // giving [B, A].
            var adInfo = _loadedAdList[0];
            _loadedAdList.RemoveAt(0);
            // LoadTime and realtimeSinceStartup are both unscaled seconds; a stale ad is disposed
            // and replaced by a new one that LoadInternal appends.
            if (adInfo.LoadTime + G.AdsSettings.FacebookNativeAdMaximumRefreshInterval < Time.realtimeSinceStartup)
            {
                Dispose(adInfo);
                yield return G.Ads.StartCoroutine(LoadInternal(adTarget, loadedAction, place));
                IsLoading = false;
            }
            else
            {
                adInfo.NativeAd.RegisterGameObjectForImpression(adTarget, UICamera.mainCamera);
                if (loadedAction != null) { loadedAction.Invoke(true, adInfo); }
                _loadedAdList.Add(adInfo);
                IsLoading = false;
            }
        }
    }

    private IEnumerator LoadInternal(FbNativeAdTarget adTarget, Action<bool, Info> loadedAction, string place = "")
    {
        // Stays null until an SDK callback sets true or false; the wait loop below polls it.
        bool? isLoaded = null;

        // 광고ID를 얻어옴
        var facebookNativeAdPlacementId = G.AdsSettings.AndroidFacebookNativeAdPlacementId;
        var fbNativeAd = new NativeAd(facebookNativeAdPlacementId);
        // Registered on adTarget before loading so impressions and clicks are tracked on that
        // object.
        fbNativeAd.RegisterGameObjectForImpression(adTarget, UICamera.mainCamera);

        fbNativeAd.NativeAdDidLoad = () =>
        {
            if (BuildSettings.Build == BuildType.Test) { Debug.Log("Native ad loaded."); }
            isLoaded = true;
        };

        fbNativeAd.NativeAdDidFailWithError = (string error) =>
        {
            Debug.Log("Native ad failed to load with error: " + error);
            isLoaded = false;
        };

        fbNativeAd.NativeAdWillLogImpression = () =>
        {
            if (BuildSettings.Build == BuildType.Test) { Debug.Log("Native ad logged impression."); }
        };

        fbNativeAd.NativeAdDidClick = () =>
        {
            if (BuildSettings.Build == BuildType.Test) { Debug.Log("Native ad clicked."); }
            G.EventSystem.Trigger<OnClickAd>(new OnClickAd { Type = AdsType.Native, Place= place});
        };

        // Initiate a request to load an ad.
        fbNativeAd.LoadAd();

        // Taken when the request starts and kept as LoadTime for the age check in Load.
        var loadTime = Time.realtimeSinceStartup;

        if (BuildSettings.Build == BuildType.Test) { Debug.Log("Native ad start load"); }

        // NOTE: FB 자체에도 타임 아웃이 존재(30초), 게임에서 광고를 표시중인 경우에는 문제가 되지 않겠지만, 아닌 경우에는 초기화 프로세스가 완료가 되지 않을 수 있어서  광고를 잠깐 보여준 후에 삭제하도록 함.
        var timeout = Time.time + 10.0f;
        // Gives up after 10 seconds of scaled game time, reporting failure and disposing the ad
        // without caching it.
        while (isLoaded == null)
        {
            if (timeout <= Time.time)
            {
                if (loadedAction != null) { loadedAction.Invoke(false, null); }
                fbNativeAd.Dispose();
                yield break;
            }
            yield return null;
        }

        if (BuildSettings.Build == BuildType.Test) { Debug.Log(String.Format("Native ad loaded: {0}", isLoaded.Value)); }

        // 이미지 정보를 다운로드 함
        var iconTextureRequest = new Texture2DRequest(fbNativeAd.IconImageURL);
        // The three images are fetched one after another, and any null texture afterwards counts
        // as a failed load.
        yield return G.Ads.StartCoroutine(G.ResourceManager.ProcessLoadTextureFromUrl(iconTextureRequest));
        
        var coverTextureRequest = new Texture2DRequest(fbNativeAd.CoverImageURL);
        yield return G.Ads.StartCoroutine(G.ResourceManager.ProcessLoadTextureFromUrl(coverTextureRequest));
        
		var adChoicesTextureRequest = new Texture2DRequest(fbNativeAd.AdChoicesImageURL);
        yield return G.Ads.StartCoroutine(G.ResourceManager.ProcessLoadTextureFromUrl(adChoicesTextureRequest));
        
		// 광고 정보를 구성함.
        var info = new Info
        {
            NativeAd = fbNativeAd,
            Title = fbNativeAd.Title,
            Subtitle = fbNativeAd.Subtitle,
            SocialContext = fbNativeAd.SocialContext,
            ButtonLabel = fbNativeAd.CallToAction,
            IconTexture = iconTextureRequest.Texture2D,
            CoverTexture = coverTextureRequest.Texture2D,
            AdChoicesTexture = adChoicesTextureRequest.Texture2D,
            AdChoicesLink = fbNativeAd.AdChoicesLinkURL,
            LoadTime = loadTime
        };
        // Reports the click as an AdChoices event and opens the ad's AdChoices link.
        info.AdChoicesAction = () => {
            G.EventSystem.Trigger<OnClickAd>(new OnClickAd { Type = AdsType.AdChoices, Place = place });

            Debug.Log(String.Format("AdChoicesLink Clicked: {0}", info.AdChoicesLink));
            Application.OpenURL(info.AdChoicesLink);
        };
        
		// 이미지 가져오는데 실패 한 경우
        if (iconTextureRequest.Texture2D == null || coverTextureRequest.Texture2D == null || adChoicesTextureRequest.Texture2D == null)
        {
            // Dispose releases the native ad and whichever textures did load.
            if (loadedAction != null) { loadedAction.Invoke(false, null); }
            Dispose(info);
            yield break;
        }

        // 광고 캐쉬에 추가
        _loadedAdList.Add(info);

        // 광고 정보
        if (loadedAction != null) { loadedAction.Invoke(isLoaded.Value, info); }
    }

    public void DisposeAll()
    {
        if (!IsInitialized) { return; }

        // Null entries and entries whose ad was already released are skipped, then the list is
        // emptied.
        foreach (var info in _loadedAdList)
        {
            if (info != null && info.NativeAd != null)
            {
                Dispose(info);
            }
        }
        _loadedAdList.Clear();
    }

    public void Dispose(Info info)
    {
        if (!IsInitialized) { return; }

        if (info == null) { return; }

        // Each field is nulled after release, so disposing the same Info again does nothing more.
        if (info.NativeAd != null)
        {
            info.NativeAd.Dispose();
            info.NativeAd = null;
        }
        if (info.IconTexture != null)
        {
            UnityEngine.Object.DestroyImmediate(info.IconTexture);
            info.IconTexture = null;
        }
        if (info.CoverTexture != null)
        {
            UnityEngine.Object.DestroyImmediate(info.CoverTexture);
            info.CoverTexture = null;
        }
        if (info.AdChoicesTexture != null)
        {
            UnityEngine.Object.DestroyImmediate(info.AdChoicesTexture);
            info.AdChoicesTexture = null;
        }
    }

	/// <summary>
	/// Ad content for the UI plus AdChoicesAction for its button; LoadTime is realtimeSinceStartup
	/// at request time.
	/// </summary>
	public class Info
	{
		public NativeAd NativeAd;
		public String Title;
		public String Subtitle;
		public String SocialContext;
		public String ButtonLabel;
		public float LoadTime;

		// 커버, 아이콘 및 adChoices 이미지
		public Texture2D IconTexture;
		public Texture2D CoverTexture;
		public Texture2D AdChoicesTexture;
		public string AdChoicesLink;
		public Action AdChoicesAction;
	}
}
