/*
 * Controls one AdMob banner view whose visibility follows a reference count: SetViewStateRef moves
 * _showRefCount up or down, and UpdateViewState calls Show while the count is zero or above and
 * Hide once it is negative. Show starts the ProcessShow coroutine. ProcessShow destroys the
 * current view and has Load build and request a new BannerView. It then waits until an SDK
 * callback moves State off Loading, and shows or discards the result. ShowSingle and HideSingle
 * bracket a mode that ignores the count and IsEnabled. Filled native ads, the global banner switch
 * and Pause turn the banner off through SetEnable and Hide.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using GoogleMobileAds.Common;
using GoogleMobileAds.Api;
using GoogleMobileAds;

public class CustomBannerAd
{
	/// <summary>
	/// Banner광고 상태
	/// </summary>
    public enum AdState
    {
		/// <summary>
		/// 한번도 광고가 로드 되지 않았거나 Load가 비완료 상태인경우.
		/// </summary>
		None,

		/// <summary>
		/// Load후에 광고가 로드가 시도될 수 있는 상태
		/// </summary>
        Initialized,

		/// <summary>
		/// 로드중인 상태
		/// </summary>
        Loading,

		/// <summary>
		/// 로드에 실패한 상태
		/// </summary>
        FailedToLoad,

		/// <summary>
		/// 로드완료 상태
		/// </summary>
        Loaded,

		/// <summary>
		/// 보이는 상태
		/// </summary>
        Showing,

		/// <summary>
		/// 숨겨진 상태
		/// </summary>
        Hide,
    }

    /// <summary>
    /// Sentinel height meaning the height is picked by CalculateBannerHeight from the screen
    /// instead of given by the caller.
    /// </summary>
    const int BANNER_AD_HEIGHT_AUTO = -1;

	/// <summary>
	/// 광고 상태
	/// </summary>
    public AdState State { get; private set; }

	//------------------------------------------------------------------------------------------------------------

	/// <summary>
	/// 초기화 여부.
	/// 초기화 되기전에는 실행되지 않음.
	/// </summary>
	public bool IsInitialized { get; private set; }

	//------------------------------------------------------------------------------------------------------------

	BannerView _bannerAdObject;
	/// <summary>
	/// Net count of show minus hide requests from SetViewStateRef; the banner is wanted while it is
	/// zero or above. From 0, one hide request gives -1 (hidden) and the matching show request
	/// brings it back to 0 (shown); two extra show requests would need three hides before it hides.
	/// </summary>
	int _showRefCount = 0;
	AdPosition _bannerShowingPosition;

	/// <summary>
	/// Parameters of the latest Show call, kept so HideSingle can reapply them when single mode
	/// ends.
	/// </summary>
	BannerAdPositionType _lastPositionType = BannerAdPositionType.Default;
	int _lastHeight = BANNER_AD_HEIGHT_AUTO;
	AdSize _lastAdSize = null;

    public string Place { get; private set; }
	public BannerAdPositionType DefaultAdPosition { get; private set; }
	/// <summary>
	/// Position and size of the view most recently built by Load; ProcessShow compares a new
	/// request against them to skip rebuilding an identical banner.
	/// </summary>
	BannerAdPositionType _currentPositionType = BannerAdPositionType.Default;
	AdSize _currentAdSize = null;

	/// <summary>
	/// While true, Show only records its arguments, Hide does nothing and ProcessShow ignores
	/// IsEnabled, so a ShowSingle banner stays until HideSingle.
	/// </summary>
	bool _isShowSingle = false;
    
    bool _isActive = false;
    bool _isFirstLoaded = false;

    /// <summary>
    /// True from the start of ProcessShow until Hide, ForceHide or a failed load clears it;
    /// clearing it while a load is pending makes ProcessShow destroy the loaded view instead of
    /// showing it.
    /// </summary>
    bool _isShowing = false;

    bool _isResumeToShow = false;

    public bool IsEnabled { get; private set; }

	//------------------------------------------------------------------------------------------------------------

    public void SetEnable(bool isEnable)
    {
        if (!IsInitialized) { return; }

        Debug.Log("SetEnable: " + isEnable);

        IsEnabled = isEnable;
        // Enabling reapplies the reference-count rule at the default position; disabling goes
        // through Hide, which leaves a single-mode banner in place.
        if (IsEnabled)
        {
            if (_showRefCount >= 0)
            {
                Show(BannerAdPositionType.Default);
            }
            else
            {
                Hide();
            }
        }
        else { Hide(); }
    }

    /// <summary>
    /// Banner광고를 시작함.
    /// </summary>
    public void Start()
    {
        if (!IsInitialized) { return; }

        // Only the first call after Init shows the banner; later calls just keep _isActive set.
        if (!_isActive)
        {
            Show(BannerAdPositionType.Default);
        }
        _isActive = true;
    }

    /// <summary>
    /// Time.time at which the current timed hide from Hide(float) ends.
    /// </summary>
    float _hideTargetTime;

    public void ChangeAdPosition(BannerAdPositionType positionType)
	{
        // Requests using BannerAdPositionType.Default resolve through this value in GetAdPosition,
        // so later Default banners move with it.
        DefaultAdPosition = positionType;
        if (IsInitialized) { UpdateViewState(positionType); }
    }

    public void SetViewStateRef(bool viewState, BannerAdPositionType positionType = BannerAdPositionType.Default, int height = BANNER_AD_HEIGHT_AUTO, AdSize adSize = null)
    {
        if (!IsInitialized) { return; }

        // Each call shifts the count by one and reapplies the show/hide rule with the given
        // layout, so true and false calls must come in pairs to keep the count balanced.
        if (viewState)
        {
            _showRefCount++;
        }
		else
		{
			_showRefCount--;
		}
        UpdateViewState(positionType, height, adSize);
    }

	public void UpdateViewState(BannerAdPositionType positionType = BannerAdPositionType.Default, int height = BANNER_AD_HEIGHT_AUTO, AdSize adSize = null)
    {
        Debug.Log("SetViewStateRef: " + _showRefCount);
        Debug.Log("RefCount: " + _showRefCount);
        // Zero counts as shown, so the banner is visible when no one has asked to hide it.
        if (_showRefCount >= 0)
        {
			Show(positionType, height, adSize);
        }
		else
		{
			Hide();
		}
    }

	public void Hide(float time)
	{
		// A running timed hide is extended instead of started again, so one ProcessHide holds a
		// single hide reference. Example: Hide(3) at Time.time 10 sets the end to 13; Hide(2) at
		// 11 moves it to 15, and the coroutine releases its reference after 15.
		if(_hideTargetTime > Time.time)
		{
			_hideTargetTime += time;
		}
		else
		{
			_hideTargetTime = Time.time + time;
			G.Ads.StartCoroutine(ProcessHide());
		}
	}


    private IEnumerator ProcessHide()
    {
        // Takes one hide reference, polls each frame until the possibly extended end time passes,
        // then gives it back.
        SetViewStateRef(false);

        while (_hideTargetTime >= Time.time)
        {
            yield return null;
        }

        SetViewStateRef(true);
    }

	//------------------------------------------------------------------------------------------------------------

	/// <summary>
	/// 초기화.
	/// </summary>
	public void Init()
	{
        // The early returns leave IsInitialized false, so the guarded public calls stay no-ops
        // when either build flag disallows the banner.
        if (!G.BuildSettings.IsAdmobBannerEnabled) { return; }
        if (!G.BuildSettings.IsAdmobEnabled) { return; }
        if (IsInitialized) { return; }

        IsInitialized = true;
        State = AdState.Initialized;

        DefaultAdPosition = G.AdsSettings.BannerAdPositionType;

        _isActive = false; // 최초에는 not active 로 시작함.
        _isFirstLoaded = false;
        IsEnabled = true; // until a native ad or the switch turns it off

        // Native ad show events toggle the banner through OnShowAd.
        G.EventSystem.RegisterListener<OnShowAd>(OnShowAd);
	}

    AdPosition GetAdPosition(BannerAdPositionType positionType)
    {
        // Default resolves through DefaultAdPosition; any value other than Bottom maps to
        // AdPosition.Top.
        if (positionType == BannerAdPositionType.Default) { return (DefaultAdPosition == BannerAdPositionType.Bottom) ? AdPosition.Bottom : AdPosition.Top; }
        else { return (positionType == BannerAdPositionType.Bottom) ? AdPosition.Bottom : AdPosition.Top; }
    }

    void OnShowAd(OnShowAd e)
    {
        // A filled native ad disables the banner and an unfilled one enables it again; other ad
        // types are ignored.
        if (e.Type == AdsType.Native)
        {
            SetEnable(!e.IsFilled);
        }
    }

    /// <summary>
    /// Banner광고를 로드 합니다.
    /// </summary>
    void Load(BannerAdPositionType positionType = BannerAdPositionType.Default, int height = BANNER_AD_HEIGHT_AUTO)
	{
		// Width and automatic height are in density-independent units, worked out by the two
		// Calculate methods below.
		AdSize adaptiveSize = new AdSize(CalculateBannerWidth(), height == BANNER_AD_HEIGHT_AUTO ? CalculateBannerHeight() : height);
        Load(positionType, adaptiveSize);
    }

	void Load(BannerAdPositionType positionType = BannerAdPositionType.Default, AdSize adSize = null)
    {
        // A second Load while one is pending is dropped; ProcessShow resets State first so its own
        // reloads are not skipped.
        if (State == AdState.Loading)
        {
            Debug.Log("Skip loading, BannerAd is already loading");
            return;
        }

        State = AdState.Loading;

        string id = G.AdsSettings.AndroidAdmobBannerAdId;
        // A missing ad id or a failed test-device check ends the request as FailedToLoad, which
        // stops ProcessShow's wait.
        if (string.IsNullOrEmpty(id))
        {
            State = AdState.FailedToLoad;
            return;
        }

        if (!AdmobHelper.CheckAdmobTestDevice())
        {
            Debug.Log("AdmobTestDeviceId not registerd: " + AdmobHelper.GetAdmobDeviceId());
            State = AdState.FailedToLoad;
            return;
        }

        // Recorded before the request so ProcessShow can recognise the same layout on the next
        // call.
        _currentAdSize = adSize;
        _currentPositionType = positionType;

		_bannerAdObject = new BannerView(id, adSize, GetAdPosition(positionType));

		_bannerAdObject.OnAdLoaded += OnAdLoaded;
		_bannerAdObject.OnAdFailedToLoad += OnAdFailedToLoad;
		_bannerAdObject.OnAdOpening += OnAdOpening;
		_bannerAdObject.OnAdClosed += OnAdClosed;
		_bannerAdObject.OnAdLeavingApplication += OnAdLeavingApplication;

		// Load a banner ad.
		AdRequest request = AdmobHelper.CheckRequest(new AdRequest.Builder()).Build();

        // State stays Loading until OnAdLoaded or OnAdFailedToLoad changes it.
        _bannerAdObject.LoadAd(request);

        if (BuildSettings.Build == BuildType.Test) { Debug.Log("ASNDLK2nklsad: Load"); }
	}

    int CalculateBannerWidth()
    {
        if (BuildSettings.Build == BuildType.Test)
        {
            Debug.Log(String.Format("ASNDLK2nklsad: width: {0}", Screen.width));
            Debug.Log(String.Format("ASNDLK2nklsad: dpi: {0}", Screen.dpi));
        }
        // Divides pixels by the density bucket, dpi/160 rounded and never below 1, so a reported
        // dpi of 0 keeps raw pixels. Example: 1080 px wide at 480 dpi gives 1080 / 3 = 360.
        return Screen.width / Mathf.Max(1, Mathf.RoundToInt(Screen.dpi / 160f));
        
    }

    int CalculateBannerHeight()
    {
        if (BuildSettings.Build == BuildType.Test)
        {
            Debug.Log(String.Format("ASNDLK2nklsad: dpi: {0}", Screen.dpi));
        }
        var height = Screen.height / Mathf.Max(1, Mathf.RoundToInt(Screen.dpi / 160f));
        // Picks a standard banner height from the screen height in the same units. Example: 1920
        // px at 480 dpi gives 640, which is in the 401 to 800 band and returns 50.
        if (height <= 400) { return 32; }
        else if (height <= 800) { return 50; }
        else { return 90; }
    }

    void OnAdLoaded(object sender, EventArgs e)
	{
        // The callback body is queued through G.App.ExecuteOnMainThread so State changes and Unity
        // calls happen on the main thread.
        G.App.ExecuteOnMainThread(() =>
        {
            Debug.Log("BannerAd OnAdLoaded");

            // Setting Loaded releases the wait loop in ProcessShow.
            State = AdState.Loaded;

            if (!G.Ads.BannerAdEnabled)
            {
                ForceHide();
            }
            else if (!_isFirstLoaded)
            {
                if (_isActive)
                {
                    Start();
                }

                _isFirstLoaded = true;
            }
            else if(!_isShowSingle)
            {
                // After the first load, a banner that finished loading while disabled or hidden by
                // the count is removed instead of left on screen; single mode skips this check.
                if (!IsEnabled || _showRefCount < 0)
                {
                    ForceHide();
                }
            }
            if(BuildSettings.Build == BuildType.Test) { Debug.Log("ASNDLK2nklsad: OnAdLoaded"); }
        });
	}

	void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
	{
        G.App.ExecuteOnMainThread(() =>
        {
            Debug.Log("BannerAd OnadFailedToLoad");

            // ProcessShow sees this, clears _isShowing and stops without showing.
            State = AdState.FailedToLoad;
        });
	}

	void OnAdOpening(object sender, EventArgs e)
	{
        G.App.ExecuteOnMainThread(() => {
            // OnShowAd in this class ignores banner events, so this broadcast does not toggle the
            // banner itself.
            G.EventSystem.Trigger<OnShowAd>(new OnShowAd { Type = AdsType.Banner, Place = Place, IsFilled = true });

            Debug.Log("BannerAd OnAdOpening");
        });
	}

	void OnAdClosed(object sender, EventArgs e)
	{
        G.App.ExecuteOnMainThread(() => {
            Debug.Log("BannerAd OnAdClosed");

            State = AdState.Initialized;
        });
	}

    void OnAdLeavingApplication(object sender, EventArgs e)
    {
        G.App.ExecuteOnMainThread(() => {
            G.EventSystem.Trigger<OnClickAd>(new OnClickAd { Type = AdsType.Banner, Place = Place });

            Debug.Log("BannerAd OnAdLeavingApplication");
        });
	}

    void Show(BannerAdPositionType positionType = BannerAdPositionType.Default, int height = BANNER_AD_HEIGHT_AUTO, AdSize adSize = null)
	{
        // Any cached native ad keeps the banner hidden, so the two are not on screen together.
        if (G.Ads.FbNativeAd.LoadedAdCount > 0)
        {
            Hide();
            return;
        }

        if (!G.Ads.BannerAdEnabled)
        {
            Hide();
            return;
        }

        // Recorded before the single-mode check so HideSingle restores the most recent request.
        _lastPositionType = positionType;
		_lastHeight = height;
		_lastAdSize = adSize;

        if (_isShowSingle) { return; }

        G.Ads.StartCoroutine(ProcessShow(positionType, height, adSize));
    }

	public void ShowSingle(BannerAdPositionType positionType = BannerAdPositionType.Default, int height = BANNER_AD_HEIGHT_AUTO, AdSize adSize = null)
	{
        if (!IsInitialized) { return; }

        if (!G.Ads.BannerAdEnabled) { return; }

		// Goes straight to ProcessShow, skipping the reference count, the native-ad check and the
		// IsEnabled check.
		_isShowSingle = true;
		G.Ads.StartCoroutine(ProcessShow(positionType, height, adSize));
	}

	public void HideSingle()
	{
        if (!IsInitialized) { return; }

        _isShowSingle = false;
        // The flag is cleared first so Hide can act again and the count decides whether the banner
        // remains.
        UpdateViewState(_lastPositionType, _lastHeight, _lastAdSize);
    }

	private IEnumerator ProcessShow(BannerAdPositionType positionType = BannerAdPositionType.Default, int height = BANNER_AD_HEIGHT_AUTO, AdSize adSize = null)
	{
        if (BuildSettings.Build == BuildType.Test) { Debug.Log("ASNDLK2nklsad: StartShow()"); }

        if (!IsEnabled && !_isShowSingle)
        {
            Hide();
            yield break;
        }

        var targetAdPosition = GetAdPosition(positionType);
        
        // Skips reloading when the layout matches the current view and it is already showing. On
        // the auto height path _currentAdSize is set to null after the load, so a repeat call with
        // null adSize and auto height matches.
        if (adSize == _currentAdSize && positionType == _currentPositionType && _isShowing)
		{
			yield break; // refresh되는 경우에는 이미 잘 보이는 광고를 숨기지 않고 그대로 유지하도록 한다.
		}
        _isShowing = true;

        // Load drops requests while State is Loading, so a pending or shown state is reset before
        // reloading.
        if (State == AdState.Showing || State == AdState.Loading)
		{
			State = AdState.Initialized; // 강제로 state 초기화함
        }

		// 하나의 containerview에서 banner광고를 두개 이상 보여주는 것을 금지하기 위해서 먼저 광고를 지워줌.
		if (_bannerAdObject != null)
		{
			_bannerAdObject.Destroy();
			_bannerAdObject.Hide();
        }

		// Banner  광고를 로드함.
		if (adSize != null)
        {
            Load(positionType, adSize);
		}
		else
		{
			Load(positionType, height);
			if (height == BANNER_AD_HEIGHT_AUTO) { _currentAdSize = null; } // auto size: a refresh keeps the banner
		}

        // Polls every frame until a callback or an early return in Load changes the state.
        while (State == AdState.Loading) { yield return null; }
        if (State == AdState.FailedToLoad) { _isShowing = false; yield break; }

		
        if (BuildSettings.Build == BuildType.Test) { Debug.Log("ASNDLK2nklsad: Show()"); }

        // Hide or ForceHide ran during the load, so the new view is destroyed instead of shown.
        if (!_isShowing) {
            _bannerAdObject.Destroy();
            State = AdState.Hide;
            yield break;
        }

        _bannerAdObject.Show();
        _bannerShowingPosition = targetAdPosition;

        State = AdState.Showing;

        yield break;
	}

    void Hide()
    {
		// Does nothing when nothing is showing or single mode holds the banner; ForceHide has
		// neither guard.
		if (!_isShowing) { return; }
        if (_isShowSingle) { return; }

        if (BuildSettings.Build == BuildType.Test) { Debug.Log("ASNDLK2nklsad: Hide()"); }

		if (_bannerAdObject != null)
        {
			_bannerAdObject.Destroy();

            State = AdState.Hide;
            _isShowing = false;
        }
    }

    public void ForceHide()
    {
        if (_bannerAdObject != null)
        {
            _bannerAdObject.Destroy();

            State = AdState.Hide;
            _isShowing = false;
		}
    }

    bool _prevEnableState = false;

    public void Pause()
    {
        // Remembers IsEnabled so Resume restores the value saved by the most recent Pause.
        _prevEnableState = IsEnabled;
        SetEnable(false);
    }

    public void Resume()
    {
        SetEnable(_prevEnableState);
    }
}
