/*
 * Registers crowd figures with per-scene MB3_MeshBaker components and applies, clears or refreshes
 * their combined meshes. Each figure contributes two parts. Its skinned body, the first child of
 * its Revise node, goes to the walker baker, and a shadow plane at a fixed path goes to the shadow
 * baker. Bakers are found by path under the parent of the transform passed in, below a node named
 * with the scene id in brackets. The add methods only queue objects, and the matching Apply must
 * follow before the combined mesh reflects them.
 */
using System.Collections.Generic;
using UnityEngine;
using DigitalOpus.MB.Core;

public class MainCityPeopleUtil {
    /// <summary>
    /// Collects every figure's shadow plane and adds them to one scene's shadow baker in a single
    /// call; an empty array does nothing.
    /// </summary>
    public static void MeshBakerAddShadow(GameObject[] add,int sub_scene_id)
    {
        if (add.Length > 0) {
            var addShadows = new GameObject[add.Length];
            for (int i = 0, _len = add.Length; i < _len; i++)
            {
                addShadows[i] = GetShadow(add[i]);
            }
            // Uses the first figure's grandparent for the lookup, so all figures in the batch must
            // share that hierarchy.
            var shadowMeshBaker = GetShadowMeshBakerBySceneId(add[0].transform.parent.parent, sub_scene_id);
            // A null delete list means nothing is removed in the same call.
            shadowMeshBaker.AddDeleteGameObjects(addShadows, null, true);
        }
    }

    /// <summary>
    /// Uses only the keys of scene2PeopleNum. For each scene it empties the shadow baker's mesh and
    /// destroys the combined result object if one exists.
    /// </summary>
    public static void ClearShadowMeshBakers(Transform people_manager_trans, Dictionary<int, int> scene2PeopleNum)
    {
        foreach (var pair in scene2PeopleNum)
        {
            var id = pair.Key;
            var shadowMeshBaker = GetShadowMeshBakerBySceneId(people_manager_trans, id);
            shadowMeshBaker.ClearMesh();
            if (shadowMeshBaker.meshCombiner.resultSceneObject!=null) {
                JALVERIO.DestroySelf(shadowMeshBaker.meshCombiner.resultSceneObject.transform);
            }
        }
    }
    public static void ShadowMeshBakerApply(Transform people_manager_trans, int sub_scene_id)
    {
        var shadowMeshBaker = GetShadowMeshBakerBySceneId(people_manager_trans, sub_scene_id);
        shadowMeshBaker.Apply();
    }

    public static void MeshBakerUpdateWalkerShadowBounds(Transform people_manager_trans, int sub_scene_id)
    {
        var shadowMeshBaker = GetShadowMeshBakerBySceneId(people_manager_trans, sub_scene_id);
        // Refreshes the combined skinned mesh's approximate bounds from the source bounds without
        // rebaking.
        shadowMeshBaker.meshCombiner.UpdateSkinnedMeshApproximateBoundsFromBounds();
    }

    private static GameObject GetShadow(GameObject walker)
    {
        // Every figure prefab must contain this exact child path.
        return JALVERIO.GetTrans(walker.transform, "Revise/Root/shadow/Plane_shadow_Skin/plane_shadow_Skin").gameObject;
    }

    private static MB3_MeshBaker GetShadowMeshBakerBySceneId(Transform people_root_trans, int sub_scene_id)
    {
        // Climbs one level before searching. For scene 3 the path becomes
        // mesh_baker_root/[3]sub_scene_baker_root/walker_shadow_baker.
        var meshbaker_root_trans = people_root_trans.parent;
        var fullPath = "mesh_baker_root/[" + sub_scene_id + "]sub_scene_baker_root/walker_shadow_baker";
        var subBaker = JALVERIO.GetTrans(meshbaker_root_trans, fullPath);
        return subBaker.GetComponent<MB3_MeshBaker>();
    }




    /// <summary>
    /// Same steps as MeshBakerAddShadow, but it adds body meshes to the walker baker.
    /// </summary>
    public static void MeshBakerAddWalker(GameObject[] add, int sub_scene_id)
    {
        if (add.Length > 0) {
            var addWalkers = new GameObject[add.Length];
            for (int i = 0, _len = add.Length; i < _len; i++)
            {
                addWalkers[i] = GetWalker(add[i]);
            }
            var walkerMeshBaker = GetWalkerMeshBakerBySceneId(add[0].transform.parent.parent,sub_scene_id);
            walkerMeshBaker.AddDeleteGameObjects(addWalkers, null, true);
        }
    }

    /// <summary>
    /// Mirrors ClearShadowMeshBakers for each scene's walker baker.
    /// </summary>
    public static void ClearWalkerMeshBakers(Transform people_manager_trans, Dictionary<int, int> scene2PeopleNum) {
        foreach (var pair in scene2PeopleNum) {
            var id = pair.Key;
            var walkerMeshBaker = GetWalkerMeshBakerBySceneId(people_manager_trans, id);
            walkerMeshBaker.ClearMesh();
            if (walkerMeshBaker.meshCombiner.resultSceneObject!=null) {
                JALVERIO.DestroySelf(walkerMeshBaker.meshCombiner.resultSceneObject.transform);
            }
        }
    }

    public static void WalkerMeshBakerApply(Transform people_manager_trans, int sub_scene_id)
    {
        var walkerMeshBaker = GetWalkerMeshBakerBySceneId(people_manager_trans, sub_scene_id);
        walkerMeshBaker.Apply();
    }

    public static void MeshBakerUpdateWalkerBounds(Transform people_manager_trans, int sub_scene_id)
    {
        var walkerMeshBaker = GetWalkerMeshBakerBySceneId(people_manager_trans, sub_scene_id);
        walkerMeshBaker.meshCombiner.UpdateSkinnedMeshApproximateBoundsFromBounds();
    }

    private static GameObject GetWalker(GameObject walker)
    {
        // Takes the first child of Revise as the body to combine, so child order in the prefab
        // decides what is baked.
        return JALVERIO.GetTrans(walker.transform, "Revise").GetChild(0).gameObject;
    }


    private static MB3_MeshBaker GetWalkerMeshBakerBySceneId(Transform people_root_trans, int sub_scene_id)
    {
        var meshbaker_root_trans = people_root_trans.parent;
        // Differs from the shadow lookup only in the last node name.
        var fullPath = "mesh_baker_root/[" + sub_scene_id + "]sub_scene_baker_root/walker_baker";
        var subBaker = JALVERIO.GetTrans(meshbaker_root_trans, fullPath);
        return subBaker.GetComponent<MB3_MeshBaker>();
    }
}
