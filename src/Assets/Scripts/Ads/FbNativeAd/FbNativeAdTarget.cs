/*
 * Base class for a native ad view. Subclasses report their geometry through the abstract methods,
 * and FbNativeAdObject pushes loaded ad fields in through the virtual On...Changed hooks, which do
 * nothing unless overridden.
 */
using System;

using UnityEngine;

public abstract class FbNativeAdTarget : MonoBehaviour
{
    /// <summary>
    /// FbNativeAdObject shows and hides this object and keeps it hidden until an ad has loaded.
    /// </summary>
    public GameObject ViewGameObject;

    public abstract float GetWidth();
    public abstract float GetHeight();
    public abstract Vector3 GetBottomLeft();
    public abstract Vector3 GetTopRight();
    public abstract Rect GetScreenSize(Camera targetCamera);
    public abstract Vector3 GetRotation();
    public abstract bool CheckAlpha(float minAlpha);

    public virtual void OnButtonActionChanged(Action action) { }
    public virtual void OnTitleChanged(string title) { }
    public virtual void OnSubtitleChanged(string subtitle) { }
    public virtual void OnSocialContextChanged(string socialContext) { }
    public virtual void OnButtonLabelChanged(string buttonLabel) { }
    public virtual void OnIconTextureChanged(Texture2D icon) { }
    public virtual void OnCoverTextureChanged(Texture2D cover) { }
    public virtual void OnAdChoicesTextureChanged(Texture2D adChoices) { }
    public virtual void OnAdChoicesLinkChanged(string adChoicesLink) { }
    public virtual void OnAdChoicesActionChanged(Action adChoicesAction) { }
    public virtual void OnInfoChanged(CustomFbNativeAd.Info info) { }
}
