/*
 * Polls every 0.1 seconds until a prefab's asset bundle finishes downloading. It then either
 * reruns PrefabCtrl.LoadPrefab with this object as parent or passes the path to
 * ResourceManager.Load, and removes itself. One component tracks one path, so a second SetPrefab
 * or LoadResource call replaces the stored path.
 */
using UnityEngine;

/// <summary>
/// Description of DynamicLoadPrefab.
/// </summary>
public class DynamicLoadPrefab : MonoBehaviour
{

    [SerializeField]
    private string m_prefab_name;

    [SerializeField]
    private Callback<GameObject> m_callback;

    [SerializeField]
    private Callback<Object> m_resource_callback;

    [SerializeField]
    private string m_prefab_path;

    /// <summary>
    /// Same package name as PrefabCtrl.m_pkg_name, so both check the same bundle index.
    /// </summary>
    public static string m_pkg_name = "asset_bundle";

    public void SetPrefab(string prefab_path, Callback<GameObject> callback)
    {
        m_prefab_path = prefab_path;
        m_prefab_name = m_prefab_path.Replace("/", "%");
        m_callback = callback;

        // Cancelling first keeps repeated calls from stacking pollers.
        CancelInvoke("CheckLoadPrefab");
        InvokeRepeating("CheckLoadPrefab", 0.1f, 0.1f);
    }

    public void LoadResource(string prefab_path, Callback<Object> callback)
    {
        m_prefab_path = prefab_path;
        m_prefab_name = m_prefab_path.Replace("/", "%");
        m_resource_callback = callback;

        CancelInvoke("CheckLoadResource");
        InvokeRepeating("CheckLoadResource", 0.1f, 0.1f);
    }

    public void StopSetPrefab()
    {
        CancelInvoke();
    }

    private void CheckLoadPrefab()
    {
        if (AssetUpdateManager.IsAssetDownloaded(m_pkg_name, m_prefab_name + ".assetbundle"))
        {
            PrefabCtrl.LoadPrefab(this.transform, m_prefab_path, m_callback);

            CancelInvoke();
            // Removed at once so StopLoadPrefab and later lookups no longer see it.
            Object.DestroyImmediate(this);
        }
    }

    private void CheckLoadResource()
    {
        if (AssetUpdateManager.IsAssetDownloaded(m_pkg_name, m_prefab_name + ".assetbundle"))
        {
            ResourceManager.Load(m_prefab_path, m_resource_callback);

            CancelInvoke();
            Object.DestroyImmediate(this);
        }
    }
}
