// MainTestScene's ads part: interstitial, rewarded video, Ogury, the Facebook native banner and cover, the Tapjoy offerwall.
using UnityEngine;

static partial class Scenes
{
    static void TestAdButtons(GameObject panel, MainTestScene test)
    {
        foreach (var (button, handler, label) in new[]
        {
            ("Btn_InterstitialAd", "OnInterstitialAdButtonClicked", "전면광고"), ("Btn_RewardVideoAd", "OnRewardVideoAdButtonClicked", "리워드 동영상"),
            ("Btn_OguryInterstitialAd", "OnOguryInterstitialAdButtonClicked", "Ogury 전면광고"),
            ("Btn_ShowFacebookBanner", "OnShowFacebookBannerButtonClicked", "페북 배너"), ("Btn_ShowFacebookCover", "OnShowFacebookCoverButtonClicked", "페북 커버"),
            ("Btn_HideFacebook", "OnHideFacebookButtonClicked", "페북 숨기기"),
            ("Btn_Tapjoy", "OnTapjoyButtonClicked", "탭조이"), ("Btn_TapjoyCheck", "OnTapjoyCheckButtonClicked", "탭조이 체크"),
        })
            Ui.Button(panel.transform, button, test, handler, label);
        test.FbNativeAdBanner = Prefabs.NativeAdBanner(panel.transform, "FbNativeAdBanner", false);
        test.FbNativeAdCover = Prefabs.NativeAdCover(panel.transform, "FbNativeAdCover", false);
    }
}
