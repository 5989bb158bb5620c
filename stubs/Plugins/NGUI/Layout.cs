// Stand-in for NGUI's layout: UIGrid, UITable, UIScrollView, UIDragScrollView, UICenterOnChild.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = false;

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        return list;
    }

    // Lays the children out in cells, in child order.
    public void Reposition()
    {
        List<Transform> list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
            maxX = Math.Max(maxX, x); maxY = Math.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (pivot == UIWidget.Pivot.TopLeft) return;
        Vector2 po = NguiUtil.PivotOffset(pivot);
        float fx, fy;
        if (arrangement == Arrangement.Horizontal) { fx = Mathf.Lerp(0f, maxX * cellWidth, po.x); fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y); }
        else { fx = Mathf.Lerp(0f, maxY * cellWidth, po.x); fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y); }
        foreach (Transform t in list) { Vector3 p = t.localPosition; t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z); }
    }
}

public class UITable : UIWidgetContainer
{
    public enum Direction { Down, Up }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
    public bool hideInactive = true;
    public Vector2 padding = new Vector2(0f, 0f);

    struct Box
    {
        public float x0, y0, x1, y1; public bool set;
        public float w { get { return x1 - x0; } }
        public float h { get { return y1 - y0; } }
        public void Add(Box b) { if (!b.set) return; if (!set) { this = b; return; } x0 = Math.Min(x0, b.x0); y0 = Math.Min(y0, b.y0); x1 = Math.Max(x1, b.x1); y1 = Math.Max(y1, b.y1); }
    }

    // Bounds of the active widgets under t, in t's space.
    static Box Bounds(Transform t)
    {
        Box b = new Box();
        foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
            foreach (Vector3 c in w.worldCorners)
            {
                Vector3 p = NguiUtil.ToLocal(t, c);
                b.Add(new Box { x0 = p.x, y0 = p.y, x1 = p.x, y1 = p.y, set = true });
            }
        return b;
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        return list;
    }

    // Lays the children out by their widget sizes plus padding, `columns` per row (0: one row), in child order.
    public void Reposition()
    {
        List<Transform> list = GetChildList();
        int n = list.Count;
        if (n == 0) return;
        int cols = columns > 0 ? columns : n, rows = (n + cols - 1) / cols;
        Box[] b = new Box[n], col = new Box[cols], row = new Box[rows];
        for (int i = 0; i < n; i++) { b[i] = Bounds(list[i]); col[i % cols].Add(b[i]); row[i / cols].Add(b[i]); }
        Vector2 po = NguiUtil.PivotOffset(cellAlignment);
        float xOffset = 0f, yOffset = 0f;
        for (int i = 0; i < n; i++)
        {
            Box bi = b[i], br = col[i % cols], bc = row[i / cols];
            Transform t = list[i];
            float px = xOffset - bi.x0 - Mathf.Lerp(0f, bi.w - br.w, po.x) + padding.x, py;
            if (direction == Direction.Down) py = -yOffset - bi.y1 + Mathf.Lerp(bi.h - bc.h, 0f, po.y) - padding.y;
            else py = yOffset - bi.y0 - Mathf.Lerp(0f, bi.h - bc.h, po.y) + padding.y;
            t.localPosition = new Vector3(px, py, t.localPosition.z);
            xOffset += br.w + padding.x * 2f;
            if ((i + 1) % cols == 0) { xOffset = 0f; yOffset += bc.h + padding.y * 2f; }
        }
        if (pivot == UIWidget.Pivot.TopLeft) return;
        Vector2 pp = NguiUtil.PivotOffset(pivot);
        Box all = Bounds(transform);
        float fx = Mathf.Lerp(0f, all.w, pp.x), fy = Mathf.Lerp(-all.h, 0f, pp.y);
        foreach (Transform t in list) { Vector3 p = t.localPosition; t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z); }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public Movement movement = Movement.Horizontal;
    [NonSerialized] Vector3 mStart;
    [NonSerialized] bool mHasStart;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    void Awake() { if (!mHasStart) { mStart = transform.localPosition; mHasStart = true; } }

    // Where the view's center is: the spot the content's origin started at (the content moves, the view stays).
    internal Vector3 viewCenter { get { Awake(); return transform.parent != null ? NguiUtil.ToWorld(transform.parent, mStart) : mStart; } }

    // Back to the position the view started at (content at its top-left).
    public void ResetPosition()
    {
        Awake();
        transform.localPosition = mStart;
    }

    // Scrolls the content by an offset, along the allowed axes.
    public void MoveRelative(Vector3 relative)
    {
        Awake();
        if (movement == Movement.Horizontal) relative = new Vector3(relative.x, 0f, 0f);
        else if (movement == Movement.Vertical) relative = new Vector3(0f, relative.y, 0f);
        transform.localPosition = transform.localPosition + relative;
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void Start() { if (scrollView == null) scrollView = NguiUtil.FindInParents<UIScrollView>(transform); }

    void OnDrag(Vector2 delta) { if (enabled && scrollView != null) scrollView.MoveRelative(delta); }
}

public class UICenterOnChild : MonoBehaviour
{
    [NonSerialized] GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    void OnEnable() { Recenter(); }

    // Centers on the child nearest to the view's center.
    public void Recenter()
    {
        UIScrollView sv = NguiUtil.FindInParents<UIScrollView>(transform);
        if (sv == null) return;
        Vector3 center = Center(sv);
        Transform best = null;
        float min = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            float d = (t.position - center).sqrMagnitude;
            if (d < min) { min = d; best = t; }
        }
        if (best != null) CenterOn(best);
    }

    // Moves the scroll view's content so that the target sits at the view's center.
    public void CenterOn(Transform target)
    {
        if (target == null) return;
        UIScrollView sv = NguiUtil.FindInParents<UIScrollView>(transform);
        if (sv != null)
        {
            Transform parent = sv.transform.parent;
            Vector3 off = NguiUtil.ToLocal(parent, target.position) - NguiUtil.ToLocal(parent, sv.viewCenter);
            if (sv.movement == UIScrollView.Movement.Horizontal) off = new Vector3(off.x, 0f, 0f);
            else if (sv.movement == UIScrollView.Movement.Vertical) off = new Vector3(0f, off.y, 0f);
            else off = new Vector3(off.x, off.y, 0f);
            sv.transform.localPosition = sv.transform.localPosition - off;
        }
        mCenteredObject = target.gameObject;
    }

    static Vector3 Center(UIScrollView sv) { return sv.viewCenter; }
}
