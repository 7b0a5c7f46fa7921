/*
 * Gives NGUI labels and widgets their preset colours, text and sizes, converts between hex
 * strings, colours and NGUI colour tags, and limits a UI camera to one layer. All three sizing
 * helpers call MakePixelPerfect before scaling, so the size comes from the widget's pixel size and
 * repeated calls do not compound.
 */
using System.Globalization;
using UnityEngine;

// Colour names of the label presets (ButtonGroup).
public enum LabelColor
{
    LightYellow,
    LightYellow_2,
}

// Label text presets (ButtonGroup).
public enum LabelStyle
{
    LightYellow26BOutline,
    Yellow26BOutline,
}

public static class UiUtil
{
    public static class StaticColor
    {
        public static readonly Color White = Color.white;
        // Nothing in src pins these two: plain light yellows.
        public static readonly Color LightYellow = new Color(1f, 0.95f, 0.7f);
        public static readonly Color LightYellow_2 = new Color(0.85f, 0.78f, 0.55f);
    }

    public static Color GetEnumColor(LabelColor color)
    {
        // Any enum value without a case falls through to white.
        switch (color)
        {
            case LabelColor.LightYellow: return StaticColor.LightYellow;
            case LabelColor.LightYellow_2: return StaticColor.LightYellow_2;
        }
        return StaticColor.White;
    }

    // "#RRGGBBAA", "RRGGBBAA" or "RRGGBB" (opaque); white when it can't be read.
    public static Color IntToColor(string hex)
    {
        if (hex == null)
        {
            return Color.white;
        }
        hex = hex.Trim().TrimStart('#');
        // Six digits get an opaque alpha appended: "#FF8000" becomes "FF8000FF".
        if (hex.Length == 6)
        {
            hex += "FF";
        }
        uint v;
        // An empty or wrongly sized string, or one with a non-hex digit, gives white with a
        // warning instead of throwing.
        if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
        {
            Debug.LogWarning("UiUtil.IntToColor bad color: " + hex);
            return Color.white;
        }
        // Each channel is one byte from the top down: 0xFF8000FF gives (1, 128/255, 0, 1).
        return new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
    }

    // NGUI colour tag: "[rrggbb]"
    public static string ColorToString(Color c)
    {
        // Alpha is dropped, because the tag holds only three channels.
        return "[" + Byte(c.r).ToString("x2") + Byte(c.g).ToString("x2") + Byte(c.b).ToString("x2") + "]";
    }

    static int Byte(float f)
    {
        // Clamping keeps out-of-range channels to two hex digits: 1.2 gives 306, clamped to 255
        // ("ff").
        return Mathf.Clamp(Mathf.RoundToInt(f * 255f), 0, 255);
    }

    public static void SetLabel(Transform trans, string text)
    {
        UILabel lbl = trans != null ? trans.GetComponent<UILabel>() : null;
        if (lbl == null)
        {
            // A missing label is only logged, so callers keep running.
            Debug.LogWarning("UiUtil.SetLabel no UILabel");
            return;
        }
        lbl.text = text;
    }

    public static void MakePixelPerfect(Transform trans)
    {
        UIWidget w = trans != null ? trans.GetComponent<UIWidget>() : null;
        if (w != null)
        {
            w.MakePixelPerfect();
        }
    }

    // The widget at its pixel size times scale.
    static void ScaleWidget(UIWidget w, float scale)
    {
        if (w == null)
        {
            return;
        }
        // Scaling starts from the pixel size, so a 100x40 sprite at scale 1.5 becomes 150x60
        // however often it is called.
        w.MakePixelPerfect();
        w.width = Mathf.RoundToInt(w.width * scale);
        w.height = Mathf.RoundToInt(w.height * scale);
    }

    public static void SetObjAdaptSpriteSize(Transform trans, float scale)
    {
        ScaleWidget(trans != null ? trans.GetComponent<UISprite>() : null, scale);
    }

    public static void SetObjAdaptTexture(Transform trans, float scale)
    {
        ScaleWidget(trans != null ? trans.GetComponent<UITexture>() : null, scale);
    }

    // Pixel size, shrunk or grown so that the longer side is max_size (aspect kept).
    public static void AdjustToMaxSize(Transform trans, float max_size)
    {
        UIWidget w = trans != null ? trans.GetComponent<UIWidget>() : null;
        if (w == null)
        {
            return;
        }
        w.MakePixelPerfect();
        int longer = Mathf.Max(w.width, w.height);
        // A zero-size widget would divide by zero. A 200x100 widget with max_size 50 gets scale
        // 0.25 and becomes 50x25.
        if (longer > 0)
        {
            ScaleWidget(w, max_size / longer);
        }
    }

    // The camera draws (and NGUI sends events to) that layer only; the camera object moves to it too.
    public static void SetUICameraLayer(GameObject camera_obj, int layer)
    {
        if (camera_obj == null)
        {
            return;
        }
        camera_obj.layer = layer;
        Camera cam = camera_obj.GetComponent<Camera>();
        if (cam != null)
        {
            // A single bit, so the layer must be 0 to 31; the camera sees nothing on any other
            // layer.
            cam.cullingMask = 1 << layer;
        }
        UICamera ui_cam = camera_obj.GetComponent<UICamera>();
        if (ui_cam != null)
        {
            ui_cam.eventReceiverMask = 1 << layer;
        }
    }
}
