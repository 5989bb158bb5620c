/// <summary>
/// Plain data holding per-platform ad network ids and keys, plus native ad tuning. FbNativeAdObject
/// reads the two Facebook refresh intervals as seconds. It uses FacebookNativeAdRefreshInterval
/// when no interval is given, and FacebookNativeAdFailRefreshInterval multiplied by the failure
/// count after a miss. AppsFlyerManager uses AppsFlyerDevKey both to set the key and to init.
/// </summary>
public class AdsSettings
{
    public BannerAdPositionType BannerAdPositionType;

    public string AndroidAdmobBannerAdId;
    public string IosAdmobBannerAdId;

    public string AndroidAdmobInterstitialsAdId;
    public string IosAdmobInterstitialsAdId;

    public string AndroidAdmobRewardAdId;
    public string IosAdmobRewardAdId;

    public string AndroidTapjoySdkKey;
    public string IosTapjoySdkKey;

    public string AndroidTapjoyPlacementName;
    public string IosTapjoyPlacementName;

    public string AndroidFacebookNativeAdPlacementId;
    public string IosFacebookNativeAdPlacementId;
    public float FacebookNativeAdRefreshInterval;
    public float FacebookNativeAdFailRefreshInterval;
    public int FacebookNativeAdCacheCount;
    public float FacebookNativeAdMaximumRefreshInterval;

    public string AndroidVungleId;
    public string IosVungleId;
    public string AndroidVungleRewardAdId;
    public string IosVungleRewardAdId;

    public string AppsFlyerDevKey;
    public string AppsFlyerApiKey;

    public string AndroidAdColonyAppId;
    public string IosAdColonyAppId;
    public string AndroidAdColonyInterstitialId;
    public string IosAdColonyInterstitialId;
    public string AndroidAdColonyRewardId;
    public string IosAdColonyRewardId;

    public string OguryApiKey;
}
