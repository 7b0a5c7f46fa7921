// Stand-in for the MeshBaker plug-in's baker component: nothing is combined, so every call only keeps the scene as it is.
using UnityEngine;

namespace DigitalOpus.MB.Core
{
    public class MB3_MeshCombiner
    {
        public GameObject resultSceneObject { get; set; }

        public void UpdateSkinnedMeshApproximateBoundsFromBounds() { }
    }
}

public class MB3_MeshBaker : MonoBehaviour
{
    public DigitalOpus.MB.Core.MB3_MeshCombiner meshCombiner = new DigitalOpus.MB.Core.MB3_MeshCombiner();

    public void AddDeleteGameObjects(GameObject[] gos, GameObject[] deleteGOs, bool disableRendererInSource) { }

    public void Apply() { }

    public void ClearMesh() { }
}
