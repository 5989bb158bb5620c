using UnityEngine;

// Facebook native ad with a cover image (NGUI): the banner view with a subtitle and the cover.
public class FbNativeAdCoverNgui : FbNativeAdBannerNgui
{
    public UILabel SubtitleLabel;

    public UITexture CoverTexture;

    public override void OnSubtitleChanged(string subtitle)
    {
        SubtitleLabel.text = subtitle;
    }

    public override void OnCoverTextureChanged(Texture2D cover)
    {
        CoverTexture.mainTexture = cover;
    }
}
