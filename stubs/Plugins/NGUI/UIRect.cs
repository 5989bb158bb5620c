// Stand-in for NGUI's rectangles: UIRect (anchors, corners), UIWidgetContainer, and a small geometry helper.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;
        [NonSerialized] public UIRect rect;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        // The target's sides (left, top, right, bottom middles) in the space of relativeTo, or null if it is no rect.
        public Vector3[] GetSides(Transform relativeTo)
        {
            if (target == null) return null;
            if (rect == null) rect = target.GetComponent<UIRect>();
            return rect != null ? rect.GetSides(relativeTo) : null;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }
    // Corners in world space: bottom-left, top-left, top-right, bottom-right.
    public abstract Vector3[] worldCorners { get; }

    public bool isAnchored { get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; } }

    public virtual Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] c = worldCorners;
        Vector3[] s = new Vector3[4];
        s[0] = (c[0] + c[1]) * 0.5f; s[1] = (c[1] + c[2]) * 0.5f; s[2] = (c[2] + c[3]) * 0.5f; s[3] = (c[3] + c[0]) * 0.5f;
        for (int i = 0; i < 4; i++) s[i] = NguiUtil.ToLocal(relativeTo, s[i]);
        return s;
    }

    public void ResetAnchors()
    {
        leftAnchor.rect = leftAnchor.target != null ? leftAnchor.target.GetComponent<UIRect>() : null;
        rightAnchor.rect = rightAnchor.target != null ? rightAnchor.target.GetComponent<UIRect>() : null;
        bottomAnchor.rect = bottomAnchor.target != null ? bottomAnchor.target.GetComponent<UIRect>() : null;
        topAnchor.rect = topAnchor.target != null ? topAnchor.target.GetComponent<UIRect>() : null;
    }

    public void UpdateAnchors() { if (isAnchored) OnAnchor(); }

    protected virtual void OnAnchor() { }

    // NGUI updates anchors every frame by default.
    protected void Update() { UpdateAnchors(); }
}

public abstract class UIWidgetContainer : MonoBehaviour { }

// Small helpers shared by the NGUI stand-ins.
internal static class NguiUtil
{
    public static float Clamp01(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }

    public static Vector3 ToLocal(Transform t, Vector3 world) { return t == null ? world : t.InverseTransformPoint(world); }

    public static Vector3 ToWorld(Transform t, Vector3 local) { return t.TransformPoint(local); }

    public static Vector2 PivotOffset(UIWidget.Pivot p)
    {
        float x = (p == UIWidget.Pivot.TopLeft || p == UIWidget.Pivot.Left || p == UIWidget.Pivot.BottomLeft) ? 0f
            : (p == UIWidget.Pivot.TopRight || p == UIWidget.Pivot.Right || p == UIWidget.Pivot.BottomRight) ? 1f : 0.5f;
        float y = (p == UIWidget.Pivot.BottomLeft || p == UIWidget.Pivot.Bottom || p == UIWidget.Pivot.BottomRight) ? 0f
            : (p == UIWidget.Pivot.TopLeft || p == UIWidget.Pivot.Top || p == UIWidget.Pivot.TopRight) ? 1f : 0.5f;
        return new Vector2(x, y);
    }

    // First component T on t or its parents.
    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent) { T c = t.GetComponent<T>(); if (c != null) return c; }
        return null;
    }
}
