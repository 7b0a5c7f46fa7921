namespace LYShare
{
    // DragonNpcCtl writes `using LYShare;` but uses nothing from it; the namespace only has to exist.
    internal static class LYShareNamespace { }
}
