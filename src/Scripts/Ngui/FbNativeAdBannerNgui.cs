/*
 * Shows a native ad's content in NGUI widgets. Text changes go to labels, texture changes go to
 * the icon and AdChoices images, and click callbacks are attached to buttons. Width, height and
 * corner queries all read the background sprite, so the sprite's size and placement set the ad's
 * reported bounds.
 */
using System;
using UnityEngine;

public class FbNativeAdBannerNgui : FbNativeAdTarget
{
    public UISprite BackgroundSprite;

    public UILabel TitleLabel;

    public UITexture IconTexture;

    public UILabel MessageLabel;

    public UIButton ActionButton;

    public UILabel ActionButtonLabel;

    public UIButton AdChoicesButton;

    public UITexture AdChoicesTexture;

    public UIButton IconTextureButton;

    public override float GetWidth()
    {
        return BackgroundSprite.width;
    }

    public override float GetHeight()
    {
        return BackgroundSprite.height;
    }

    public override Vector3 GetBottomLeft()
    {
        // NGUI orders worldCorners as bottom-left, top-left, top-right and bottom-right, so index
        // 0 here and index 2 below give opposite corners.
        return BackgroundSprite.worldCorners[0];
    }

    public override Vector3 GetTopRight()
    {
        return BackgroundSprite.worldCorners[2];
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
        // This checks only the UIPanel components on this same GameObject. If there are none, the
        // check passes.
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
        // Clearing the list first makes a new callback replace the old one instead of adding to
        // it, so a click fires only the latest action.
        AdChoicesButton.onClick.Clear();
        AdChoicesButton.onClick.Add(new EventDelegate(() => adChoicesAction()));
    }

    public override void OnButtonActionChanged(Action action)
    {
        ActionButton.onClick.Clear();
        ActionButton.onClick.Add(new EventDelegate(() => action()));

        // The icon runs the same action as the call-to-action button, so tapping it does the same
        // thing.
        IconTextureButton.onClick.Clear();
        IconTextureButton.onClick.Add(new EventDelegate(() => action()));
    }

    public override void OnButtonLabelChanged(string buttonLabel)
    {
        ActionButtonLabel.text = buttonLabel;
    }

    public override void OnTitleChanged(string title)
    {
        TitleLabel.text = title;
    }

    public override void OnSocialContextChanged(string socialContext)
    {
        MessageLabel.text = socialContext;
    }

    public override void OnIconTextureChanged(Texture2D icon)
    {
        IconTexture.mainTexture = icon;
    }

    public override void OnAdChoicesTextureChanged(Texture2D adChoices)
    {
        AdChoicesTexture.mainTexture = adChoices;
    }
}
