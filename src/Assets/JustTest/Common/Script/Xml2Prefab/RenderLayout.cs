namespace SymeRa.Xml2Prefab
{
    // How RenderUtil places a RenderContainer among its siblings. Nothing in src pins the order.
    public enum LayoutType
    {
        Horizontal,
        Aim,
        Extend,
        BodyExtend,
        ScrollViewExtend,
    }

    // Where an Aim container sits in its parent.
    public enum Anchor
    {
        /// <summary>
        /// The members form a row-major 3x3 grid, so value = row * 3 + column. For example,
        /// CenterRight = 1*3 + 2 = 5.
        /// </summary>
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        CenterCenter,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }
}
