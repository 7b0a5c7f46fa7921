// Stand-in for the MeshBaker plug-in (MB3_MeshBaker): no meshes are combined; it keeps the objects it is given and Apply makes one plain result object under the baker.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalOpus.MB.Core
{
    /// <summary>
    /// Keeps the handed objects in a list without duplicates, and Apply only creates an empty child
    /// result object once.
    /// </summary>
    public enum MB_RenderType { meshRenderer, skinnedMeshRenderer }
}

public class MB3_MeshCombiner
{
    public DigitalOpus.MB.Core.MB_RenderType renderType;
    public bool doNorm = true;
    public bool doTan = true;
    public GameObject resultSceneObject;
    internal readonly List<GameObject> m_objects = new List<GameObject>();

    public void ClearBuffers() { m_objects.Clear(); }
    public void UpdateSkinnedMeshApproximateBoundsFromBounds() { }
}

public class MB3_MeshBaker : MonoBehaviour
{
    public MB3_MeshCombiner meshCombiner = new MB3_MeshCombiner();

    /// <summary>
    /// disableRendererInSource is ignored in this stub, while MeshBaker hides the source renderers
    /// when it is true.
    /// </summary>
    public void AddDeleteGameObjects(GameObject[] gos, GameObject[] deleteGOs, bool disableRendererInSource)
    {
        if (deleteGOs != null) meshCombiner.m_objects.RemoveAll(go => Array.IndexOf(deleteGOs, go) >= 0);
        if (gos != null) foreach (GameObject go in gos) if (!meshCombiner.m_objects.Contains(go)) meshCombiner.m_objects.Add(go);
    }

    public void AddDeleteGameObjectsByID(GameObject[] gos, int[] deleteGOinstanceIDs, bool disableRendererInSource)
    {
        if (deleteGOinstanceIDs != null) meshCombiner.m_objects.RemoveAll(go => go == null || Array.IndexOf(deleteGOinstanceIDs, go.GetInstanceID()) >= 0);
        AddDeleteGameObjects(gos, null, disableRendererInSource);
    }

    public void ClearMesh() { meshCombiner.ClearBuffers(); }

    public void Apply(Action<GameObject> uv2GenerationMethod = null)
    {
        if (meshCombiner.resultSceneObject == null)
        {
            meshCombiner.resultSceneObject = new GameObject(name + "-mesh");
            meshCombiner.resultSceneObject.transform.SetParent(transform, false);
        }
    }

    public void Apply(bool triangles, bool vertices, bool normals, bool tangents, bool uvs, bool uv2, bool uv3, bool uv4, bool colors, bool bones, bool blendShapes, Action<GameObject> uv2GenerationMethod)
    {
        Apply(uv2GenerationMethod);
    }
}
