/*
 * Plain data holders with no behaviour: style settings for labels and sprites, a spacing value
 * tied to two ids, and a component's name, style name and integer width and height. Colors are
 * kept as strings rather than Color values.
 */
using UnityEngine;

namespace SymeRa.Xml2Prefab
{
    public class LYLabelStyleInfo
    {
        public string styleId;
        public string fontName;
        public int fontSize;
        public FontStyle fontStyle;
        public string color;
        public bool gradient;
        public string upColor;
        public string downColor;
        public UILabel.Effect effectStyle;
        public Vector2 effectDistance;
        public string effectColor;
        public int spacingX;
        public int spacingY;
    }

    public class LYSpriteStyleInfo
    {
        public string spriteName;
        public UIBasicSprite.Type type;
        public string advancedParam;
        public int left;
        public int right;
        public int top;
        public int bottom;
        public string belong_type;
    }

    public class LYBlockSpacingInfo
    {
        public string upId;
        public string downId;
        public float spacing;
    }

    public class LYComponentInfo
    {
        public string componentName;
        public string styleName;
        public int width;
        public int height;
    }
}
