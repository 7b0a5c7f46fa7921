// Stand-in for the JsonFx library: src only names its namespace (an unused `using JsonFx.Json;`).
namespace JsonFx.Json
{
    internal static class JsonFxNamespace { }
}
