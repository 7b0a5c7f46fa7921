// Stand-in for the UnityEditor namespace: a player has no editor; the namespace only has to exist for `using UnityEditor;`.
namespace UnityEditor
{
    public static class EditorApplication { }
}
