// Stand-in for NGUI's widgets (UIWidget, UILabel, UIBasicSprite, UISprite, UI2DSprite, UITexture), UIPanel, UIAtlas, NGUIText.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = new Color(1f, 1f, 1f, 1f);
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    [NonSerialized] protected bool mChanged = true;

    public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; MarkAsChanged(); } } }
    public override float alpha { get { return mColor.a; } set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } } }
    public int depth { get { return mDepth; } set { mDepth = value; MarkAsChanged(); } }
    public virtual int width { get { return mWidth; } set { mWidth = Math.Max(value, 2); MarkAsChanged(); } }
    public virtual int height { get { return mHeight; } set { mHeight = Math.Max(value, 2); MarkAsChanged(); } }
    public Vector2 pivotOffset { get { return NguiUtil.PivotOffset(mPivot); } }

    // Changing the pivot keeps the rectangle where it is, as NGUI does.
    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            Vector3 before = worldCorners[0];
            mPivot = value;
            Vector3 after = worldCorners[0];
            transform.position = transform.position + (before - after);
            MarkAsChanged();
        }
    }

    public Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = NguiUtil.ToWorld(transform, c[i]);
            return c;
        }
    }

    public virtual void MarkAsChanged() { mChanged = true; }

    // Places the widget between the sides its anchors give, in the parent's space.
    protected override void OnAnchor()
    {
        Transform parent = transform.parent;
        Vector3 pos = transform.localPosition;
        Vector2 pvt = pivotOffset;
        float lt = pos.x - pvt.x * mWidth, rt = lt + mWidth, bt = pos.y - pvt.y * mHeight, tt = bt + mHeight;
        if (leftAnchor.target != null) lt = Side(leftAnchor, parent, 0, 2, true);
        if (rightAnchor.target != null) rt = Side(rightAnchor, parent, 0, 2, true);
        if (bottomAnchor.target != null) bt = Side(bottomAnchor, parent, 3, 1, false);
        if (topAnchor.target != null) tt = Side(topAnchor, parent, 3, 1, false);
        Vector3 np = new Vector3(Mathf.Lerp(lt, rt, pvt.x), Mathf.Lerp(bt, tt, pvt.y), pos.z);
        int w = Mathf.RoundToInt(rt - lt), h = Mathf.RoundToInt(tt - bt);
        if (np != pos) transform.localPosition = np;
        if (w != mWidth || h != mHeight) { mWidth = Math.Max(w, 2); mHeight = Math.Max(h, 2); MarkAsChanged(); }
    }

    static float Side(AnchorPoint a, Transform parent, int from, int to, bool horizontal)
    {
        Vector3[] sides = a.GetSides(parent);
        if (sides != null)
            return (horizontal ? Mathf.Lerp(sides[from].x, sides[to].x, a.relative) : Mathf.Lerp(sides[from].y, sides[to].y, a.relative)) + a.absolute;
        Vector3 p = NguiUtil.ToLocal(parent, a.target.position);
        return (horizontal ? p.x : p.y) + a.absolute;
    }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Flip mFlip = Flip.Nothing;

    public Flip flip { get { return mFlip; } set { if (mFlip != value) { mFlip = value; MarkAsChanged(); } } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas { get { return mAtlas; } set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } } }
    public string spriteName { get { return mSpriteName; } set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } } }

    public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }
}

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] Sprite mSprite;

    public Sprite sprite2D { get { return mSprite; } set { if (mSprite != value) { mSprite = value; MarkAsChanged(); } } }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public Texture mainTexture { get { return mTexture; } set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } } }
    public Rect uvRect { get { return mRect; } set { mRect = value; MarkAsChanged(); } }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeHeight, ResizeFreely }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] int mMaxLineCount = 0;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [NonSerialized] string mProcessedText;
    [NonSerialized] bool mShouldBeProcessed = true;

    public string text { get { return mText; } set { value = value ?? ""; if (mText != value) { mText = value; mShouldBeProcessed = true; MarkAsChanged(); } } }
    public int fontSize { get { return mFontSize; } set { value = Math.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; mShouldBeProcessed = true; MarkAsChanged(); } } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { if (mAlignment != value) { mAlignment = value; MarkAsChanged(); } } }
    public int maxLineCount { get { return mMaxLineCount; } set { if (mMaxLineCount != value) { mMaxLineCount = Math.Max(value, 0); mShouldBeProcessed = true; MarkAsChanged(); } } }
    public Overflow overflowMethod { get { return mOverflow; } set { if (mOverflow != value) { mOverflow = value; mShouldBeProcessed = true; MarkAsChanged(); } } }

    // The text as printed: wrapped to the width and cut to maxLineCount lines.
    public string processedText { get { if (mShouldBeProcessed) ProcessText(false, true); return mProcessedText; } }

    // Wraps the text with a plain glyph width (half the font size, a full one for wide scripts).
    public void ProcessText(bool legacyMode, bool full)
    {
        mShouldBeProcessed = false;
        float size = Math.Max(mFontSize, 1);
        bool wrap = mOverflow != Overflow.ResizeFreely;
        List<string> lines = new List<string>();
        float widest = 0f;
        foreach (string raw in mText.Replace("\r", "").Split('\n'))
        {
            StringBuilder sb = new StringBuilder();
            float w = 0f;
            foreach (char ch in raw)
            {
                float cw = ch >= 0x2E80 ? size : size * 0.5f;
                if (wrap && w + cw > mWidth && sb.Length > 0) { lines.Add(sb.ToString()); widest = Math.Max(widest, w); sb.Clear(); w = 0f; }
                sb.Append(ch); w += cw;
            }
            lines.Add(sb.ToString()); widest = Math.Max(widest, w);
        }
        if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
        mProcessedText = string.Join("\n", lines);
        if (full && mOverflow == Overflow.ResizeFreely) { mWidth = Math.Max(2, (int)Math.Ceiling(widest)); mHeight = Math.Max(2, (int)(lines.Count * size)); }
        else if (full && mOverflow == Overflow.ResizeHeight) mHeight = Math.Max(2, (int)(lines.Count * size));
    }

    public override void MarkAsChanged() { base.MarkAsChanged(); mShouldBeProcessed = true; }
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;

    public override float alpha { get { return mAlpha; } set { mAlpha = NguiUtil.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    // Without clipping a panel covers the screen.
    public float width { get { return Screen.width; } }
    public float height { get { return Screen.height; } }

    public override Vector3[] worldCorners
    {
        get
        {
            float w = width * 0.5f, h = height * 0.5f;
            return new[] { NguiUtil.ToWorld(transform, new Vector3(-w, -h, 0f)), NguiUtil.ToWorld(transform, new Vector3(-w, h, 0f)),
                NguiUtil.ToWorld(transform, new Vector3(w, h, 0f)), NguiUtil.ToWorld(transform, new Vector3(w, -h, 0f)) };
        }
    }
}

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x, y, width, height;
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

    public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value; } }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData s in mSprites) if (s != null && s.name == name) return s;
        return null;
    }
}
