// The native ad views (Audience Network ads drawn by NGUI), as the exit popup and MainTestScene hold them: the target object
// with the ad's view under it ("View", switched on once an ad fills it).
using UnityEngine;

static partial class Prefabs
{
    public static FbNativeAdBannerNgui NativeAdBanner(Component parent, string name, bool active = true)
    {
        return NativeAd<FbNativeAdBannerNgui>(parent, name, active, "Label_Message");
    }

    public static FbNativeAdCoverNgui NativeAdCover(Component parent, string name, bool active = true)
    {
        var v = NativeAd<FbNativeAdCoverNgui>(parent, name, active, "Label_SocialContext");
        v.CoverTexture = Ui.Add<UITexture>(v.BackgroundSprite, "Texture_Cover");
        v.SubtitleLabel = Ui.Label(v.BackgroundSprite, "Label_Subtitle");
        return v;
    }

    static T NativeAd<T>(Component parent, string name, bool active, string message) where T : FbNativeAdBannerNgui
    {
        var v = Ui.Add<T>(parent, name, active);
        v.BackgroundSprite = Ui.Sprite(v, "View", "native_ad_back");
        v.ViewGameObject = v.BackgroundSprite.gameObject;
        v.TitleLabel = Ui.Label(v.BackgroundSprite, "Label_Title");
        v.MessageLabel = Ui.Label(v.BackgroundSprite, message);
        v.IconTexture = Ui.Add<UITexture>(v.BackgroundSprite, "Texture_Icon");
        v.IconTextureButton = v.IconTexture.gameObject.AddComponent<UIButton>();
        v.ActionButton = Ui.Button(v.BackgroundSprite, "Btn_Action", null, null).GetComponent<UIButton>();
        v.ActionButtonLabel = Ui.Label(v.ActionButton, "Label");
        v.AdChoicesTexture = Ui.Add<UITexture>(v.BackgroundSprite, "Texture_AdChoices");
        v.AdChoicesButton = v.AdChoicesTexture.gameObject.AddComponent<UIButton>();
        return v;
    }
}
