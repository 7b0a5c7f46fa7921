// Stand-in for the LitJson library: src only names its namespace in a using, so the namespace holds one empty type.
namespace LitJson
{
    internal static class LitJsonStandIn
    {
    }
}
