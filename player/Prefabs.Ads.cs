// The native ad views (Audience Network ads drawn by NGUI), as the exit popup and MainTestScene hold them: the target object
// with the ad's view under it ("View", switched on once an ad fills it).
using UnityEngine;

static partial class Prefabs
{
    public static FbNativeAdBannerNgui NativeAdBanner(Component parent, string name, bool active = true)
    {
        var v = Ui.Add<FbNativeAdBannerNgui>(parent, name, active);
        v.BackgroundSprite = Ui.Sprite(v, "View", "native_ad_back");
        v.ViewGameObject = v.BackgroundSprite.gameObject;
        v.TitleLabel = Ui.Label(v.BackgroundSprite, "Label_Title");
        v.MessageLabel = Ui.Label(v.BackgroundSprite, "Label_Message");
        v.IconTexture = Ui.Add<UITexture>(v.BackgroundSprite, "Texture_Icon");
        v.IconTextureButton = v.IconTexture.gameObject.AddComponent<UIButton>();
        v.ActionButton = Ui.Button(v.BackgroundSprite, "Btn_Action", null, null).GetComponent<UIButton>();
        v.ActionButtonLabel = Ui.Label(v.ActionButton, "Label");
        v.AdChoicesTexture = Ui.Add<UITexture>(v.BackgroundSprite, "Texture_AdChoices");
        v.AdChoicesButton = v.AdChoicesTexture.gameObject.AddComponent<UIButton>();
        return v;
    }

    public static FbNativeAdCoverNgui NativeAdCover(Component parent, string name, bool active = true)
    {
        var v = Ui.Add<FbNativeAdCoverNgui>(parent, name, active);
        var view = Ui.Sprite(v, "View", "native_ad_back");
        v.ViewGameObject = view.gameObject;
        v.BackgroundWidget = view;
        v.CoverTexture = Ui.Add<UITexture>(view, "Texture_Cover");
        v.IconTexture = Ui.Add<UITexture>(view, "Texture_Icon");
        v.TitleLabel = Ui.Label(view, "Label_Title");
        v.SubtitleLabel = Ui.Label(view, "Label_Subtitle");
        v.SocialContextLabel = Ui.Label(view, "Label_SocialContext");
        v.ActionButton = Ui.Button(view, "Btn_Action", null, null).GetComponent<UIButton>();
        v.ActionButtonLabel = Ui.Label(v.ActionButton, "Label");
        v.AdChoicesTexture = Ui.Add<UITexture>(view, "Texture_AdChoices");
        v.AdChoicesButton = v.AdChoicesTexture.gameObject.AddComponent<UIButton>();
        return v;
    }
}
