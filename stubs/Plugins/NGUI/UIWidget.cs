// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel) and atlas data: they hold their values, nothing is drawn (plug-in not available).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    public UIRoot root { get { return GetComponentInParent<UIRoot>(); } }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public delegate void OnDimensionsChanged();
    public delegate void OnPostFillCallback(UIWidget widget, int bufferOffset, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols);
    public delegate bool HitCheck(Vector3 worldPos);

    /// <summary>
    /// These are plain fields: nothing holds them at NGUI's minimum size or marks the widget
    /// changed when they are set, as NGUI's width and height properties do.
    /// </summary>
    public int width = 100;
    public int height = 100;
    public int depth;
    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public Vector4 border;

    public override float alpha { get { return color.a; } set { color.a = value; } }
    public Vector2 localSize { get { return new Vector2(width, height); } }
    /// <summary>
    /// The base getter ignores material and the setter drops the texture. NGUI's UIWidget returns
    /// the material's texture and throws from the setter.
    /// </summary>
    public virtual Texture mainTexture { get { return null; } set { } }
    public virtual Material material { get; set; }

    // 0..1 position of the pivot inside the rectangle (x from the left, y from the bottom).
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)pivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    // Bottom-left, top-left, top-right, bottom-right, in the widget's local space.
    public Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * width, y0 = -po.y * height, x1 = x0 + width, y1 = y0 + height;
            return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; i++)
            {
                c[i] = transform.TransformPoint(c[i]);
            }
            return c;
        }
    }

    // Places the widget so that it covers the rectangle (x, y, w, h) of its parent.
    public void SetRect(float x, float y, float w, float h)
    {
        Vector2 po = pivotOffset;
        width = Mathf.RoundToInt(w);
        height = Mathf.RoundToInt(h);
        transform.localPosition = new Vector3(x + po.x * w, y + po.y * h, transform.localPosition.z);
    }

    /// <summary>
    /// Resizes any widget to its texture. NGUI's base method only rounds position and resets scale
    /// to ±1, and resizing to the texture is done only by UITexture's own override.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
        Texture tex = mainTexture;
        if (tex != null)
        {
            width = tex.width;
            height = tex.height;
        }
    }
}

public abstract class UIBasicSprite : UIWidget
{
    // Focus is the project's own addition.
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced, Focus }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

    public Type type = Type.Simple;
    public FillDirection fillDirection = FillDirection.Radial360;
    public bool invert;
    float m_fill_amount = 1f;

    public float fillAmount { get { return m_fill_amount; } set { m_fill_amount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;

    public override Texture mainTexture { get { return atlas != null ? atlas.texture : null; } }

    public UISpriteData GetAtlasSprite()
    {
        return atlas != null ? atlas.GetSprite(spriteName) : null;
    }

    public override void MakePixelPerfect()
    {
        UISpriteData sd = GetAtlasSprite();
        if (sd != null && sd.width > 0 && sd.height > 0)
        {
            width = sd.width;
            height = sd.height;
        }
    }
}

public class UITexture : UIBasicSprite
{
    Texture m_texture;
    Shader m_shader;

    public override Texture mainTexture { get { return m_texture; } set { m_texture = value; } }

    public Shader shader
    {
        get { return material != null ? material.shader : m_shader ?? (m_shader = Shader.Find("Unlit/Transparent Colored")); }
        set { m_shader = value; }
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    string m_text = "";
    public Font trueTypeFont;
    public int fontSize = 16;
    public FontStyle fontStyle;
    public Effect effectStyle;
    public Color effectColor = Color.black;
    public Overflow overflowMethod;
    public int spacingX;
    public int spacingY;

    public string text { get { return m_text; } set { m_text = value ?? ""; } }

    // No text layout here: the text as set.
    public string processedText { get { return m_text; } }

    // No glyph layout here: no character is ever hit.
    public int GetCharacterIndexAtPosition(Vector3 worldPos, bool precise)
    {
        return -1;
    }
}

public class UIAtlas : MonoBehaviour
{
    public Texture texture;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        return string.IsNullOrEmpty(name) ? null : spriteList.Find(s => s.name == name);
    }
}

[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int width;
    public int height;
    public int borderLeft;
    public int borderRight;
    public int borderTop;
    public int borderBottom;
}

public class UIDrawCall : MonoBehaviour
{
    public delegate void OnRenderCallback(Material mat);
}
