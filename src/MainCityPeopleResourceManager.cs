/*
 * Keeps a pool of crowd figure objects for each scene id. UpdateResource grows a scene's pool when
 * it holds fewer items than requested. It instantiates random prefabs, parks them far below the
 * scene and registers them with that scene's walker and shadow mesh bakers. GetModel hands out the
 * first item whose Used flag is false but does not set the flag, so the caller must mark it;
 * ReuseModelItem clears it again. DeActiveUnUsedItem parks idle items off-screen, and UnLoad
 * destroys every object and empties the map.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainCityPeopleResourceManager {
    /// <summary>
    /// Scene id to its pool; items are only ever appended, and they leave only when UnLoad clears
    /// everything.
    /// </summary>
    private Dictionary<int, List<MainCityPeopleModelItem>> peopleModelResourceMap = new Dictionary<int, List<MainCityPeopleModelItem>>();
    /// <summary>
    /// Must be non-empty, as must each entry's model_list, since a random element of an empty list
    /// cannot be indexed.
    /// </summary>
    public List<ModelConfig> modelConfigList;
    /// <summary>
    /// Every prefab name in any model_list must be a key here, or the lookup throws
    /// KeyNotFoundException.
    /// </summary>
    public Dictionary<string, GameObject> characterNamePrefabMap = new Dictionary<string, GameObject>();
    /// <summary>
    /// Parent of new figures; the baker helpers climb from this transform's parent to find each
    /// scene's bakers.
    /// </summary>
    public Transform model_root;

    public void UpdateResource(int scene_id, int people_num)
    {
        if (!peopleModelResourceMap.ContainsKey(scene_id)) {
            peopleModelResourceMap.Add(scene_id, new List<MainCityPeopleModelItem>());
        }
        var modelItemList = peopleModelResourceMap[scene_id];
        if (modelItemList.Count < people_num) {
            // Creates three more than the shortfall as headroom: with 5 items and people_num 8, 8
            // - 5 + 3 = 6 new figures.
            var need_create_num = (people_num - modelItemList.Count+3);
            var new_added_models = new GameObject[need_create_num];
            for (var new_create_idx=0;new_create_idx<need_create_num;++new_create_idx) {
                var selectedModelConfig = modelConfigList[Random.Range(0, modelConfigList.Count)];
                var selectedCharacterNamelist = selectedModelConfig.model_list;
                var selectedCharacterPrefabName = selectedCharacterNamelist[Random.Range(0, selectedCharacterNamelist.Count)];
                var selectedCharacterPrefab = characterNamePrefabMap[selectedCharacterPrefabName];
                var modelObj = GameObject.Instantiate(selectedCharacterPrefab);
                // The prefab must carry a BoxCollider, or GetComponent returns null and this line
                // throws.
                modelObj.GetComponent<BoxCollider>().isTrigger = true;
                var nameParamList = new List<object>();
                nameParamList.Add(scene_id);
                // Count grows with each Add below, so successive figures get increasing indices in
                // their names.
                nameParamList.Add(modelItemList.Count);
                modelObj.transform.name = selectedCharacterPrefab.name + Util.AddParamList(nameParamList);
                modelObj.transform.parent = model_root;
                JALVERIO.SetLayer(8, modelObj.transform);
                // Parks the figure far below the scene until it is used; DeActiveUnUsedItem uses
                // the same spot.
                modelObj.transform.position = new Vector3(0, -500, 0);
                modelItemList.Add(new MainCityPeopleModelItem(selectedModelConfig, modelObj.gameObject));
                new_added_models[new_create_idx] = modelObj;
            }
            // Always true at this point, since need_create_num is at least 4.
            if (new_added_models.Length > 0) {
                MainCityPeopleUtil.MeshBakerAddShadow(new_added_models,scene_id);
                MainCityPeopleUtil.MeshBakerAddWalker(new_added_models, scene_id);
                // Applies the bakers once for the whole batch; the transform passed is
                // model_root's parent.
                MainCityPeopleUtil.WalkerMeshBakerApply(new_added_models[0].transform.parent.parent,scene_id);
                MainCityPeopleUtil.ShadowMeshBakerApply(new_added_models[0].transform.parent.parent,scene_id);
            }
        }
    }

    /// <summary>
    /// Marks the item holding modelObj as free again; unknown scenes or objects are ignored, and
    /// the object is not moved.
    /// </summary>
    public void ReuseModelItem(int scene_id, GameObject modelObj)
    {
        if (peopleModelResourceMap.ContainsKey(scene_id)) {
            var modelItemList = peopleModelResourceMap[scene_id];
            for (var i = 0; i < modelItemList.Count; ++i) {
                if (modelItemList[i].modelObj == modelObj) {
                    modelItemList[i].Used = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Counts items whose Used flag is set; a scene with no pool gives 0.
    /// </summary>
    public int GetUsedItemCount(int scene_id) {
        if (peopleModelResourceMap.ContainsKey(scene_id)) {
            var modelItemList = peopleModelResourceMap[scene_id];
            var used_count = 0;
            for (var i = 0; i < modelItemList.Count; ++i) {
                if (modelItemList[i].Used) {
                    ++used_count;
                }
            }
            return used_count;
        } else {
            return 0;
        }
    }


    /// <summary>
    /// Moves each idle item to the parking spot; items in use stay where they are.
    /// </summary>
    public void DeActiveUnUsedItem(int scene_id)
    {
        if (peopleModelResourceMap.ContainsKey(scene_id)) {
            var modelItemList = peopleModelResourceMap[scene_id];
            for (var i = 0; i < modelItemList.Count; ++i) {
                if (!modelItemList[i].Used) {
                    modelItemList[i].modelObj.transform.position = new Vector3(0, -500, 0);
                }
            }
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException if UpdateResource never ran for this scene. Two calls before the
    /// caller sets Used return the same item. When every item is in use it logs an error and
    /// returns null.
    /// </summary>
    public MainCityPeopleModelItem GetModel(int scene_id) {
        var modelItemList = peopleModelResourceMap[scene_id];
        for (var i = 0; i < modelItemList.Count; ++i) {
            if (!modelItemList[i].Used) {
                return modelItemList[i];
            }
        }
        UnityEngine.Debug.LogError("non obj " + modelItemList.Count);
        return null;
    }

    public void UnLoad()
    {
        // The loop changes only the lists, never the dictionary, so enumerating Keys stays valid.
        foreach (var key in peopleModelResourceMap.Keys) {
            var modelItemList = peopleModelResourceMap[key];
            for (var i = 0; i < modelItemList.Count; ++i) {
                GameObject.Destroy(modelItemList[i].modelObj);
            }
            modelItemList.Clear();
        }
        peopleModelResourceMap.Clear();
    }

    public Dictionary<int, List<MainCityPeopleModelItem>> GetSceneIdModelsDict()
    {
        // Returns the live map rather than a copy, so changes by the caller alter the pool.
        return peopleModelResourceMap;
    }

}
