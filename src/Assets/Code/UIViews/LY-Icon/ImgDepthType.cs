namespace SymeRa.Xml2Prefab
{
    // Which depth band an image of the generated UI takes (LYImgDepth); src names only the icon-background band.
    public enum ImgDepthType
    {
        BgIcon,
    }
}
