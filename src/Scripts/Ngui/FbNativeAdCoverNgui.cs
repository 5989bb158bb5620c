using System;
using UnityEngine;

// Facebook native ad with a cover image (NGUI).
public class FbNativeAdCoverNgui : FbNativeAdTarget
{
    public UIWidget BackgroundWidget;

    public UILabel TitleLabel;

    public UILabel SubtitleLabel;

    public UILabel SocialContextLabel;

    public UITexture IconTexture;

    public UITexture CoverTexture;

    public UIButton ActionButton;

    public UILabel ActionButtonLabel;

    public UIButton AdChoicesButton;

    public UITexture AdChoicesTexture;

    public override float GetWidth()
    {
        return BackgroundWidget.width;
    }

    public override float GetHeight()
    {
        return BackgroundWidget.height;
    }

    public override Vector3 GetBottomLeft()
    {
        return BackgroundWidget.worldCorners[0];
    }

    public override Vector3 GetTopRight()
    {
        return BackgroundWidget.worldCorners[2];
    }

    public override Rect GetScreenSize(Camera targetCamera)
    {
        return targetCamera.pixelRect;
    }

    public override Vector3 GetRotation()
    {
        return transform.eulerAngles;
    }

    public override bool CheckAlpha(float minAlpha)
    {
        UIPanel[] panelList = gameObject.GetComponents<UIPanel>();
        foreach (var panel in panelList)
        {
            if (panel.alpha < minAlpha)
            {
                return false;
            }
        }
        return true;
    }

    public override void OnAdChoicesActionChanged(Action adChoicesAction)
    {
        AdChoicesButton.onClick.Clear();
        AdChoicesButton.onClick.Add(new EventDelegate(() => adChoicesAction()));
    }

    public override void OnButtonActionChanged(Action action)
    {
        ActionButton.onClick.Clear();
        ActionButton.onClick.Add(new EventDelegate(() => action()));
    }

    public override void OnButtonLabelChanged(string buttonLabel)
    {
        ActionButtonLabel.text = buttonLabel;
    }

    public override void OnTitleChanged(string title)
    {
        TitleLabel.text = title;
    }

    public override void OnSubtitleChanged(string subtitle)
    {
        SubtitleLabel.text = subtitle;
    }

    public override void OnSocialContextChanged(string socialContext)
    {
        SocialContextLabel.text = socialContext;
    }

    public override void OnIconTextureChanged(Texture2D icon)
    {
        IconTexture.mainTexture = icon;
    }

    public override void OnCoverTextureChanged(Texture2D cover)
    {
        CoverTexture.mainTexture = cover;
    }

    public override void OnAdChoicesTextureChanged(Texture2D adChoices)
    {
        AdChoicesTexture.mainTexture = adChoices;
    }
}
