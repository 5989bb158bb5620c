/*
 * Links this object's cover view to the native ad under m_BannerName and keeps the banner ad
 * turned on while the object exists.
 */
using UnityEngine;

public class FbNativeAdBanner : MonoBehaviour
{
    public string m_BannerName = "페이스북 커버 테스트";

    private void Start()
    {
        FbNativeAdObject.Attach(GetComponent<FbNativeAdCoverNgui>(), m_BannerName);
        G.Ads.BannerAd.SetEnable(true);
    }

    private void OnDestroy()
    {
        G.Ads.BannerAd.SetEnable(false);
    }
}
