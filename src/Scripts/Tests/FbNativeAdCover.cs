/*
 * Links this object's cover view to the native ad under BannerName when the object starts.
 */
using UnityEngine;

public class FbNativeAdCover : MonoBehaviour
{
    public string BannerName = "페이스북 커버 테스트";

    private void Start()
    {
        FbNativeAdObject.Attach(GetComponent<FbNativeAdCoverNgui>(), BannerName);
    }
}
