public static partial class JALVERIO
{
    // Layers passed to SetLayer (the name is the project's).
    public static class SortLayeyArray
    {
        // Nothing in src pins the value: a plain free layer.
        public const int eModalLayer = 10;
    }
}
