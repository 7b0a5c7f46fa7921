/*
 * Shows a reward item inside this object by taking a template instance named after the reward type
 * from a pool that all LYReward components share. Init loads "UI/Reward/reward_root" from
 * Resources once, instantiates it and registers its children with the pool. UpdateView(type)
 * clears the host's children, places the pooled template under the host, scales the host so the
 * template's "bg" size fills the host's RenderContainer, runs the caller's callback, and sizes the
 * click collider and drag camera. The one-argument UpdateView and OnHandleClick act on the target
 * chosen by the last UpdateView(type), so that call has to come first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SymeRa.Xml2Prefab;
/// <summary>
/// 公用奖励组件
/// </summary>
public class LYReward : MonoBehaviour
{

    /// <summary>
    /// 对象池
    /// </summary>
    private static LYItemPool m_item_pool;
    /// <summary>
    /// prefab的路径
    /// </summary>
    private static string m_asset_path = "UI/Reward/";
    private static GameObject m_reward_root;
    /// <summary>
    /// Names of children that go back to the pool when a host is cleared; any other child is
    /// destroyed.
    /// </summary>
    private static List<string> reuse_list;
    private Transform target;
    public System.Action<Transform> m_trans_callback;
    public System.Action<Transform> m_clk_callback;
    /// <summary>
    /// The collider size is divided by this field, which defaults to 1.
    /// </summary>
    public float scale = 1.0f;
    /// <summary>
    /// init 
    /// </summary>
    public static void Init()
    {
        // Setup runs again when the pool or the root is missing, which includes a root that has
        // been destroyed. A failed load leaves the root null, so every later call retries the load
        // and logs the error again.
        if (m_item_pool == null || m_reward_root == null)
        {
            m_item_pool = new LYItemPool();
            if (LoadPrefab("reward_root", ref m_reward_root))
            {
                m_item_pool.Init(m_reward_root.transform);
                for (int i = 0; i < m_reward_root.transform.childCount; i++)
                {
                    Transform child = m_reward_root.transform.GetChild(i);
                    // Every template child is registered with the pool at once, so GetItem can
                    // hand them out by name.
                    m_item_pool.AddItem(child, false, 100000);
                }
            }
            else
            {
                Debug.LogError("Can not find reward_root,please check path:" + m_asset_path);
            }

            reuse_list = new List<string>();
            reuse_list.Add("default_reward");
            reuse_list.Add("equipment_reward");
            reuse_list.Add("equip_matter_reward");
            reuse_list.Add("card_reward");
            reuse_list.Add("totem_reward");
            reuse_list.Add("totem_material_reward");
        }
    }

    private static bool LoadPrefab(string name, ref GameObject root)
    {
        GameObject go = Resources.Load(m_asset_path + name) as GameObject;
        if (go != null)
        {
            root = Instantiate(go) as GameObject;
            // The clone is always named "reward_root", whatever name is passed in.
            root.name = "reward_root";
            return true;
        }
        return false;
    }

    /// <summary>
    /// update view    
    /// </summary>
    /// <param name="icon_name"></param>
    public void UpdateView(string icon_name)
    {
        // target is only set by UpdateView(type), so this overload relies on that call having run
        // first.
        IconUtil.LoadIcon(target, icon_name);
    }

    /// <summary>
    /// update view
    /// </summary>
    /// <param name="reward_type"></param>
    public void UpdateView(string reward_type, System.Action<Transform> trans_callback, System.Action<Transform> clk_callback  = null)
    {
        //init 
        Init();

        m_trans_callback = trans_callback;
        m_clk_callback = clk_callback;

        //get target
        if (this.transform.childCount > 0)
        {
            for (int i = 0; i < this.transform.childCount; i++)
            {
                Transform trans = this.transform.GetChild(i);
                if (JudgeNeedRecorvery(trans))
                {
                    m_item_pool.AddItem(trans, false, 100000);
                    trans.parent = m_item_pool.GetParent();
                }
                else
                {
                    Destroy(trans.gameObject);
                }
            }
        }

        target = m_item_pool.GetItem(reward_type);
        target.parent = this.transform;
        target.localPosition = Vector3.zero;
        target.localScale = Vector3.one;
        // The placed template takes the host's name and layer.
        target.name = this.transform.name;
        JALVERIO.SetLayer(this.transform.gameObject.layer, target);

        //update view size
        //物品重绘之前需要设置scale
        RenderContainer rc = this.transform.GetComponent<RenderContainer>();
        // The host must carry both a RenderContainer and a UIBasicSprite. Its own sprite is
        // disabled here.
        UIBasicSprite sprite = this.transform.GetComponent<UIBasicSprite>();
        sprite.enabled = false;
        var current_scale = this.transform.localScale;
        Vector2 reward_size = GetRewardSizeByType(reward_type);
        // Example: a host size of 80×80 with a template bg of 100×100 gives a scale of (0.8, 0.8,
        // 0). An unknown type falls back to 100×100.
        Vector3 scale = new Vector3(rc.m_size.x / reward_size.x, rc.m_size.y / reward_size.y, 0);
        if (!Equals(current_scale, scale))
        {
            this.transform.localScale = scale;
        }
        //设置点击范围大小，所有有胡底板都要加上一个robound范围组件
        if (trans_callback != null)
        {
            trans_callback(target);
        }

        BoxCollider box = target.GetComponent<BoxCollider>();
        if (box != null)
        {
            // The local variable declared above shadows the field, so this.scale here means the
            // public field and not the computed scale.
            box.size = new Vector3(rc.m_size.x / this.scale, rc.m_size.y / this.scale, 0);

            LYScrollView drag;
            // A UIDragCamera is added when it is missing, but it is only linked to a camera when
            // the target has an LYScrollView among its parents.
            UIDragCamera drag_camera = target.gameObject.GetComponent<UIDragCamera>();
            drag = target.GetComponentInParent<LYScrollView>();
            if (drag_camera == null)
            {
                drag_camera = box.gameObject.AddComponent<UIDragCamera>();
            }
            if (drag_camera != null && drag != null)
            {
                drag_camera.draggableCamera = drag.GetDraggableCamera();
            }
        }
    }

    /// <summary>
    /// 设置点击事件回调 
    /// </summary>
    public void OnHandleClick()
    {
        if (m_clk_callback != null)
        {
            m_clk_callback(target);
        }
    }

    private bool JudgeNeedRecorvery(Transform trans)
    {
        // This is called on every child before the name check, whether the child ends up pooled or
        // destroyed.
        TelnoNex.RemoveParamList(trans);
        for (int i = 0; i < reuse_list.Count; i++)
        {
            if (reuse_list[i] == trans.name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 根据类型获取物品大小
    /// stack unstack
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static Vector2 GetRewardSizeByType(string type)
    {
        // The lookup checks the template root's direct children by type name and uses the
        // UIBasicSprite size of their "bg" child; any miss gives 100×100.
        if (m_reward_root != null)
        {
            Transform search = m_reward_root.transform.Find(type);
            if (search != null)
            {
                Transform bg = search.Find("bg");
                if (bg != null && bg.GetComponent<UIBasicSprite>() != null)
                {
                    return bg.GetComponent<UIBasicSprite>().localSize;
                }
            }
        }
        return new Vector2(100, 100);
    }
}
