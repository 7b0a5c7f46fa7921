/*
 * Drives NGUI widgets, Unity renderers, animators, particle systems and DOTween tweens through
 * static calls that each take a Transform plus an optional relative path. Most public methods
 * first resolve their target with GetTrans, then fetch a single component and read or change it,
 * sending any miss to ReportError, which either logs or throws according to the static level that
 * SetErrorLevel sets. FindTrans, FindTransByEndName and GetComponentList share one static queue
 * for breadth-first walks; each clears it on entry, so one of these walks cannot run inside
 * another. Getters fall back to an empty string, -1, 0, a zero vector, false or null when the
 * target or component is missing, and many tween helpers return their Tween so the caller can
 * chain or kill it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public static partial class JALVERIO {

    //bool 不要逻辑判断，参考NGUI原版的SetActive

    public enum JALVERIOErrorLevel {
        /// <summary>
        /// Logs through Debug.LogError and lets the calling method carry on to its fallback path,
        /// such as returning an empty string or zero.
        /// </summary>
        Error,
        /// <summary>
        /// Throws, which leaves the calling method at the ReportError call, so any fallback work
        /// after it, such as clearing a label, does not run.
        /// </summary>
        Exception,
    }
    /// <summary>
    /// The level is static and shared by every method of the class; it starts at Error, so by
    /// default a missing target is only logged.
    /// </summary>
    static JALVERIOErrorLevel sErrorLevel = JALVERIOErrorLevel.Error;

    //设置抛出错误等级
    public static void SetErrorLevel(JALVERIOErrorLevel level)
    {
        // Takes effect for all later ReportError calls from any method, since nothing resets it
        // per call.
        sErrorLevel = level;
    }

    //抛出错误
    static void ReportError(string error)
    {
        error = "[JALVERIO Error]:"+ error;
        // With the Exception level the message, including its prefix, becomes the exception text;
        // with any other value nothing is reported at all.
        if(sErrorLevel == JALVERIOErrorLevel.Error)
        {
            Debug.LogError(error);
        }
        else if(sErrorLevel == JALVERIOErrorLevel.Exception)
        {
            throw new Exception(error);
        }
    }

    /// <summary>
    /// The width-to-height ratio is computed in double so the integer screen sizes don't truncate:
    /// 1920x1080 gives 1.78 and returns false, 1024x768 gives 1.33 and returns true. Any portrait
    /// screen has a ratio below 1 and so returns true.
    /// </summary>
    public static bool IsPad()
    {
        double r = (double)Screen.width / (double)Screen.height;
        if (r < 1.6) return true;
        else return false;
    }

    // 获取路径下是否激活渲染
    public static bool GetActive(Transform trans, string path = null)
    {
        // Returns false both when the target is missing and when it is inactive, so callers cannot
        // tell the two apart unless the error level is set to Exception.
        trans = GetTrans(trans, path);
        bool ret = false;
        if (trans == null)
        {
            ReportError("GetActive trans null");
        }
        else
        {
            // activeInhierarchy表示active且设置此组件的所有父辈都为active
            ret = trans.gameObject.activeInHierarchy;
        }
        return ret;
    }

    // 设置激活渲染
    public static void SetActive(bool active, Transform trans, string path = null)
    {
        // The node is resolved first; the error text carries the path only when one was given, so
        // an empty path with a null trans logs the short form.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            if (path!=null)
            {
                ReportError("SetActive trans null,path:"+path);
            }
            else
            {
                ReportError("SetActive trans null");
            }
           
        }
        else
        {
            // The change itself is left to NGUITools.SetActive on the resolved node's GameObject.
            NGUITools.SetActive(trans.gameObject, active);
        }
    }

    //设置自身 激活渲染 配合UIEventListener用来隐藏自身
    public static void SetActiveSelf(bool active, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            if (path != null)
            {
                ReportError("SetActiveself trans null,path:" + path);
            }
            else
            {
                ReportError("SetActiveself trans null");
            }

        }
        else
        {
            // Same resolving and reporting as SetActive, but hands the node to
            // NGUITools.SetActiveSelf instead.
            NGUITools.SetActiveSelf(trans.gameObject, active);
        }

    }

    // 设置文字
    public static void SetText(string[] strs, Transform trans, string path = null)
    {
        // A node with an LYDynDoc gets the whole string array; otherwise a plain UILabel shows
        // only the first entry, so {"Hello", "x"} displays "Hello" and later entries are dropped.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
           if (path!=null)
            {
                ReportError("SetText trans null,path:"+path+",str:"+strs);
            }
            else
            {
                ReportError("SetText trans null,str:" + strs);
            }
        }
        else
        {
            // LYDynDoc is checked before UILabel, so a node carrying both is written through
            // LYDynDoc and its label is not touched here.
            LYDynDoc dynDoc = trans.GetComponent<LYDynDoc>();
            if (dynDoc != null)
            {
                dynDoc.SetLocalText(strs);
            }
            else
            {
                UILabel lbl = trans.GetComponent<UILabel>();
                if (lbl == null)
                {
                    ReportError("Text lbl null");
                }
                else
                {
                    // A null or empty array is reported and then the label is cleared, so the text
                    // never stays stale; under the Exception level the clearing line is not
                    // reached.
                    if (strs == null || strs.Length == 0)
                    {
                        ReportError("doc param null");
                        lbl.text = string.Empty;
                    }
                    else
                    {
                        lbl.text = strs[0];
                    }
                }
            }
        }
    }
    // 设置图集图片
    public static void SetSprite(string sprite_name, Transform trans, string path = null)
    {
        // A node without a UISprite is skipped without any report, unlike a missing node.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("Text trans null");
        }
        else
        {
            // Only the atlas sprite name changes; size and atlas are left as they are.
            UISprite sprite = trans.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = sprite_name;
            }
        }
    }

    // 获取文字
    public static string GetText(Transform trans, string path = null)
    {
        // Reads the UILabel text; a missing node or label yields an empty string, which looks the
        // same as a label that really is empty.
        trans = GetTrans(trans, path);
        string str = string.Empty;
        if (trans == null)
        {
            ReportError("Text trans null");
        }
        else
        {
            UILabel lbl = trans.GetComponent<UILabel>();
            if (lbl == null)
            {
                ReportError("Text lbl null");
            }
            else
            {
                str = lbl.text;
            }
        }
        return str;
    }
    // component:UIInput
    //获取文字
    public static string GetInputText(Transform trans, string path = null)
    {
        // Reads UIInput.value rather than a label's text, so this works only on input fields.
        trans = GetTrans(trans, path);
        string str = string.Empty;
        if (trans == null)
        {
            ReportError("GetInputText trans null");
        }
        else
        {
            UIInput lbl = trans.GetComponent<UIInput>();
            if (lbl == null)
            {
                ReportError("Input null");
            }
            else
            {
                str = lbl.value;
            }
        }
        return str;
    }
    // 获取文字大小
    public static int GetTextFont(Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        // -1 stands for failure, since a real font size is never negative.
        int result = -1;
        if (trans == null)
        {
            ReportError("Text trans null");
        }
        else
        {
            UILabel lbl = trans.GetComponent<UILabel>();
            if (lbl == null)
            {
                ReportError("Text lbl null");
            }
            else
            {
                result = lbl.fontSize;
            }
        }
        return result;
    }

    //获取点击文本的index对应的字符 后续FindCharacterWorldPos获取字符的位置
    public static int GetClickCharacterIndex(Vector2 pos, Transform trans, string path = null)
    {
        // Passes the point to NGUI's character lookup with precise set to true and returns the
        // index it gives; -1 is returned when the node or label is missing.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("GetClickCharacterIndex trans null");
        }
        else
        {
            UILabel lbl = trans.GetComponent<UILabel>();
            if (lbl == null)
            {
                ReportError("GetClickCharacterIndex lbl null");
            }
            else
            {
                return lbl.GetCharacterIndexAtPosition(pos, true);
            }
        }
        return -1;
    }

    //设置图标 现在是spinte
    public static void SetIcon(string icon_name, Transform trans, string path = null)
    {
        // Only nodes carrying an LYIcon are changed; the two false arguments are passed through
        // unchanged to SetIconName.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetIcon trans null");
        }
        else
        {
            LYIcon lyicon = trans.GetComponent<LYIcon>();
            if (lyicon != null)
            {
                lyicon.SetIconName(icon_name, false, false);
            }
        }
    }

    //获取物体
    public static Transform GetTrans(Transform trans, string path)
    {
        // Central resolver used by nearly every method: a null or empty path returns trans itself,
        // otherwise Transform.Find treats the path as a slash-separated path below trans, such as
        // "btn/label". A failed Find returns null without a report here; callers report it.
        Transform trans2 = trans;
        if (trans == null)
        {
            ReportError("GetTrans trans null");
        }
        else if (!string.IsNullOrEmpty(path))
        {
            trans2 = trans.Find(path);
        }
        return trans2;
    }

    /// <summary>
    /// Shared work queue for the breadth-first walks below; it is static so repeated searches reuse
    /// one buffer instead of allocating.
    /// </summary>
    static Queue<Transform> s_queue_tran = new Queue<Transform>();
    //寻找子物体 loop to find
    public static Transform FindTrans(Transform par_trans, string name, bool include_unactive = true)
    {
        // Breadth-first search starting with par_trans itself, so the shallowest node with an
        // exact name match is returned; among nodes on one level, sibling order decides.
        if(par_trans == null)
        {
            ReportError("FindTrans par_trans null");
            return null;
        }
        s_queue_tran.Clear();
        s_queue_tran.Enqueue(par_trans);
        while(s_queue_tran.Count > 0)
        {
            Transform child = s_queue_tran.Dequeue();
            // With include_unactive false, a match that is not active in hierarchy is skipped, but
            // the search still goes on past it to other nodes.
            if(child.name == name)
            {
                if(include_unactive || GetActive(child))
                {
                    return child;
                }
            }
            // Children are queued even when the current node matched but was skipped, so a deeper
            // node of the same name can still be found.
            for(int i = 0, max = child.childCount; i < max; i++)
            {
                s_queue_tran.Enqueue(child.GetChild(i));
            }
        }
        return null;
    }
    // 获取名字后缀
    public static Transform FindTransByEndName(Transform par_trans, string name, bool include_unactive = true)
    {
        // Same breadth-first walk as FindTrans but matches on a name suffix; an empty suffix
        // matches par_trans itself, because every string ends with the empty string.
        if (par_trans == null)
        {
            ReportError("FindTrans par_trans null");
            return null;
        }
        s_queue_tran.Clear();
        s_queue_tran.Enqueue(par_trans);
        while (s_queue_tran.Count > 0)
        {
            Transform child = s_queue_tran.Dequeue();
            if (child.name.EndsWith(name))
            {
                if (include_unactive || GetActive(child))
                {
                    return child;
                }
            }
            for (int i = 0, max = child.childCount; i < max; i++)
            {
                s_queue_tran.Enqueue(child.GetChild(i));
            }
        }
        return null;
    }
    /// <summary>
    /// Depth-first search over descendants only: root itself is never tested, and the search does
    /// not descend into a child that matched, so a same-named node nested under a match is not
    /// returned.
    /// </summary>
    public static List<Transform> GetAllTrans(Transform root,string tran_name)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < root.childCount;i++)
        {
            Transform child = root.GetChild(i);
            if (child.name == tran_name)
            {
                list.Add(child);
            }
            else
            {
                // Recursion builds a fresh list per level and merges it upward, so results come in
                // depth-first order.
                list.AddRange(GetAllTrans(child, tran_name));
            }
            
        }
        return list;

    }
    /// <summary>
    /// Breadth-first walk over the resolved node and all its descendants, collecting at most one
    /// component per node, looked up by type name. Returns null when the node is missing and an
    /// empty list when nothing matches.
    /// </summary>
    public static List<Component> GetComponentList(string comp, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if(trans == null)
        {
            ReportError("GetComponentList trans null");
            return null;
        }
        List<Component> list = new List<Component>();
        s_queue_tran.Clear();
        s_queue_tran.Enqueue(trans);
        while(s_queue_tran.Count > 0)
        {
            Transform child = s_queue_tran.Dequeue();
            // GetComponent(string) resolves the type by its name, so comp must be the component's
            // class name.
            Component c = child.GetComponent(comp);
            if(c != null)
            {
                list.Add(c);
            }
            for(int i = 0, max = child.childCount; i < max; i++)
            {
                s_queue_tran.Enqueue(child.GetChild(i));
            }
        }
        return list;
    }

    //获取指定组件
    public static Component GetComponent(string comp, Transform trans, string path = null)
    {
        // Looks the component up by type name on the resolved node only; null comes back both when
        // the node or the component is missing.
        trans = GetTrans(trans, path);
        Component result = null;
        if (trans == null)
        {
            ReportError("GetTrans trans null");
        }
        else
        {
            result = trans.GetComponent(comp);
        }
        return result;
    }
    
    //添加组件
    public static void AddComponent(string comp, Transform trans, string path = null)
    {
        // Type.GetType resolves a bare type name only within the calling assembly and the core
        // library, otherwise an assembly-qualified name is needed. The added component is cast to
        // MonoBehaviour, so comp must name a MonoBehaviour type.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("GetTrans trans null");
        }
        else
        {
            Type type = System.Type.GetType(comp);
            MonoBehaviour monoBehavior = (MonoBehaviour)trans.gameObject.AddComponent(type);
            // The new component is explicitly enabled.
            monoBehavior.enabled = true;
        }
    }

    // 设置Tab
    public static void SetTab(Transform trans, string path = null)
    {
        // The tab group lives on the node's parent and is told which tab to activate by this
        // node's name, so the node's name must be a tab name that the parent's LYTabGroup knows.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            if (path!=null)
            {
                ReportError("SetTabGroup trans null,path:"+path);
            }
            else
            {
                ReportError("SetTabGroup trans null");
            }
            
        }
        else
        {
            // The parent must carry an LYTabGroup; nothing here checks for it.
            LYTabGroup tabGroup = trans.parent.GetComponent<LYTabGroup>();
            tabGroup.Active(trans.name);
        }
    }
    // 设置Tab 设置自身激活状态（配合tabgroup监听器控制）
    public static void SetTabSelf(Transform trans, string path = null)
    {
        // Same lookup as SetTab, on the parent and by name, but calls ActiveSelf on the group.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            if (path != null)
            {
                ReportError("SetTabGroup trans null,path:" + path);
            }
            else
            {
                ReportError("SetTabGroup trans null");
            }

        }
        else
        {
            LYTabGroup tabGroup = trans.parent.GetComponent<LYTabGroup>();
            tabGroup.ActiveSelf(trans.name);
        }
    }
    //获取tabGroup激活的名字
    public static string GetTabActiveName(Transform trans, string path = null)
    {
        // Unlike SetTab, the LYTabGroup is read from the resolved node itself, so here the path
        // must point at the group node, not at a tab.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            if (path != null)
            {
                ReportError("GetTabActiveName trans null,path:" + path);
            }
            else
            {
                ReportError("GetTabActiveName trans null");
            }
           return string.Empty;
        }
        LYTabGroup tabGroup = trans.GetComponent<LYTabGroup>();
        return tabGroup.ActiveTabName;
    }

    // 设置类型协议
    public static void SetReward(string reward_type, Action<Transform> trans_callback, Action<Transform> clk_callback, Transform trans, string path)
    {
        // Hands the reward type and both callbacks to LYReward.UpdateView; path has no default
        // here, so callers must pass it, if only as null.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetReward trans null");
        }
        else
        {
            LYReward lyreward = trans.GetComponent<LYReward>();
            if (lyreward != null)
            {
                lyreward.UpdateView(reward_type, trans_callback, clk_callback);
            }
        }
    }
    // 设置字符串协议
    public static void SetStrReward(string reward, Transform trans, string path)
    {
        // String overload of SetReward: the whole reward is given as one string to
        // LYReward.UpdateView; a node without LYReward is skipped.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetButtonGroup trans null");
        }
        else
        {
            LYReward lyreward = trans.GetComponent<LYReward>();
            if (lyreward != null)
            {
                lyreward.UpdateView(reward);
            }
        }
    }

    // 设置按钮回调
    public static void SetBtn(Transform trans, string path = null)
    {
        // Like SetTab: the LYButtonGroup is taken from the parent, and the button to click is
        // named by this node's name.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetButtonGroup trans null");
        }
        else
        {
            LYButtonGroup lybtn = trans.parent.GetComponent<LYButtonGroup>();
            lybtn.Click(trans.name);
        }
    }

    // 设置层
    public static void SetLayer(int layer, Transform trans, string path = null)
    {
        // Applies the layer to the resolved node and, through InnerSetLayer, to every descendant
        // at any depth.
        trans = GetTrans(trans, path);
        InnerSetLayer(layer, trans, true);
    }
    /// <summary>
    /// Depth-first recursion; the node's layer is set before its children are visited.
    /// </summary>
    static void InnerSetLayer(int layer, Transform trans, bool inner)
    {
        trans.gameObject.layer = layer;
        for (int i = 0, max = trans.childCount; i < max; i++)
        {
            InnerSetLayer(layer, trans.GetChild(i), true);
        }
    }
    //参数：摄像机对象，物体（计算x，y ）,摄像机，物体（与第一个物体x,y 相同）
    //实现功能：node1设置为角色位置，node2设置为需要的摆动
    public static Vector3 SetEqualScreenPosition(Camera dest_camera, Transform dest_trans, Camera src_camera, Transform src_trans)
    {
        // The destination point is projected to screen space by dest_camera, then mapped back into
        // the world by src_camera, so src_trans lands on the same screen spot. The screen z, which
        // is the distance from dest_camera, is reused as the depth in front of src_camera.
        Vector3 pos = dest_camera.WorldToScreenPoint(dest_trans.position);
        src_trans.position = src_camera.ScreenToWorldPoint(pos);
        return src_trans.position;
    }

    //设置box的大小 单位是该物体的单位 如scroll view里的label大小是根据物体大小 不是文字大小
    public static void SetBoxColliderSize(float len, float height, Transform trans)
    {
        // The z size is set to 0, making a flat box; the sizes are in the object's local units,
        // not text units.
        BoxCollider box = trans.GetComponent<BoxCollider>();
        box.size = new Vector3(len, height, 0);
    }

    //设置等屏幕位 node 是加上新物体计算大小
    public static Bounds SetEqualScreenView(Camera dest_camera, Transform dest_trans, Camera src_camera, Transform src_trans, Vector2 src_center)
    {
        // Measures dest_trans's on-screen rectangle under dest_camera, then uses src_trans as a
        // probe to turn that rectangle into src_trans's local space, moves src_trans to the
        // rectangle's centre plus src_center, and returns the local bounds.
        Vector3 min_screen = new Vector3();
        Vector3 max_screen = new Vector3();
        Bounds local_screen_bounds = new Bounds();
        // Any UIWidget in the subtree makes NGUI's absolute widget bounds the source; its min and
        // max corners are projected directly.
        if (dest_trans.GetComponentInChildren<UIWidget>() != null)   //ngui物体
        {
            local_screen_bounds = NGUIMath.CalculateAbsoluteWidgetBounds(dest_trans);
            min_screen = dest_camera.WorldToScreenPoint(local_screen_bounds.min);
            max_screen = dest_camera.WorldToScreenPoint(local_screen_bounds.max);
        }
        else    //非ngui物体
        {
            // Without widgets a BoxCollider is preferred over a CapsuleCollider; with neither, the
            // bounds stay at their default of zero size at the origin.
            BoxCollider box = dest_trans.GetComponentInChildren<BoxCollider>();
            CapsuleCollider capsule = dest_trans.GetComponentInChildren<CapsuleCollider>();
            if (box != null)
            {
                local_screen_bounds = box.bounds;
            }
            else if (capsule != null)
            {
                local_screen_bounds = capsule.bounds;
            }

            // With an orthographic camera the min and max corners alone project to the screen
            // rectangle's corners.
            if (dest_camera.orthographic)
            {
                min_screen = dest_camera.WorldToScreenPoint(local_screen_bounds.min);
                max_screen = dest_camera.WorldToScreenPoint(local_screen_bounds.max);
            }
            else
            {
                // With perspective the projected centre seeds a unit-size screen box, and all
                // eight corners of the world box are then folded in, so the result covers the
                // whole projected box.
                Bounds screen_bounds = new Bounds(
                    dest_camera.WorldToScreenPoint(local_screen_bounds.center),
                    Vector3.one);
                screen_bounds.Encapsulate(dest_camera.WorldToScreenPoint(new Vector3(local_screen_bounds.center.x - local_screen_bounds.extents.x, local_screen_bounds.center.y + local_screen_bounds.extents.y, local_screen_bounds.center.z - local_screen_bounds.extents.z)));
                screen_bounds.Encapsulate(dest_camera.WorldToScreenPoint(new Vector3(local_screen_bounds.center.x + local_screen_bounds.extents.x, local_screen_bounds.center.y + local_screen_bounds.extents.y, local_screen_bounds.center.z + local_screen_bounds.extents.z)));
                screen_bounds.Encapsulate(dest_camera.WorldToScreenPoint(new Vector3(local_screen_bounds.center.x - local_screen_bounds.extents.x, local_screen_bounds.center.y + local_screen_bounds.extents.y, local_screen_bounds.center.z + local_screen_bounds.extents.z)));
                screen_bounds.Encapsulate(dest_camera.WorldToScreenPoint(new Vector3(local_screen_bounds.center.x + local_screen_bounds.extents.x, local_screen_bounds.center.y + local_screen_bounds.extents.y, local_screen_bounds.center.z - local_screen_bounds.extents.z)));
                screen_bounds.Encapsulate(dest_camera.WorldToScreenPoint(new Vector3(local_screen_bounds.center.x - local_screen_bounds.extents.x, local_screen_bounds.center.y - local_screen_bounds.extents.y, local_screen_bounds.center.z - local_screen_bounds.extents.z)));
                screen_bounds.Encapsulate(dest_camera.WorldToScreenPoint(new Vector3(local_screen_bounds.center.x + local_screen_bounds.extents.x, local_screen_bounds.center.y - local_screen_bounds.extents.y, local_screen_bounds.center.z + local_screen_bounds.extents.z)));
                screen_bounds.Encapsulate(dest_camera.WorldToScreenPoint(new Vector3(local_screen_bounds.center.x - local_screen_bounds.extents.x, local_screen_bounds.center.y - local_screen_bounds.extents.y, local_screen_bounds.center.z + local_screen_bounds.extents.z)));
                screen_bounds.Encapsulate(dest_camera.WorldToScreenPoint(new Vector3(local_screen_bounds.center.x + local_screen_bounds.extents.x, local_screen_bounds.center.y - local_screen_bounds.extents.y, local_screen_bounds.center.z - local_screen_bounds.extents.z)));

                // The screen min and max now bound all eight projections regardless of which
                // corner landed where.
                min_screen = screen_bounds.min;
                max_screen = screen_bounds.max;
            }

        }

        Bounds local_bounds = new Bounds();
        // size.z holds src_trans's original local z so the final centre keeps its depth.
        Vector3 size = new Vector3(0, 0, src_trans.localPosition.z);//第二个东西大小
        Vector3 min = Vector3.zero;
        Vector3 max = Vector3.zero;
        // src_trans is moved twice as a probe, and each move is read back as a local position, so
        // min and max end up in src_trans's parent space.
        src_trans.position = src_camera.ScreenToWorldPoint(min_screen);
        min = src_trans.localPosition;
        src_trans.position = src_camera.ScreenToWorldPoint(max_screen);
        max = src_trans.localPosition;
        // Absolute values make the size independent of which corner ended up lower: min (-50,-20)
        // and max (150,80) give a size of (200,100).
        size.x = Mathf.Abs(max.x - min.x);
        size.y = Mathf.Abs(max.y - min.y);
        local_bounds.size = size;
        // The midpoint of the same example is (50,30); its z is then replaced with the stored
        // original local z.
        Vector3 center = (min + max) * 0.5F;
        center.z = size.z;
        local_bounds.center = center;

        // With src_center (0,10), the example places src_trans at local (50,40,z); this overwrites
        // the probe positions from above.
        src_trans.localPosition = local_bounds.center + new Vector3(src_center.x, src_center.y);
        return local_bounds;

    }


    //设置组件enable
    public static void SetComponentEnable(string comp_name, bool enable, Transform trans, string path = null)
    {
        // The node is resolved here and passed on with a null path so it is not looked up twice;
        // the named component must be a Behaviour for the cast.
        trans = GetTrans(trans, path);
        Behaviour widget = (Behaviour)GetComponent(comp_name, trans, null);
        if (widget != null)
        {
            widget.enabled = enable;
        }
    }
    //设置自定义剪裁（eg：scrollView中，当内容超出大小用定义本剪裁也无法避免，需要用此方法修改其剪裁）
    public static void SetPanelClipOffset(Vector2 offset, Transform trans, string path = null)
    {
        // Only a UIPanel on the resolved node is changed; without one nothing happens and nothing
        // is reported.
        trans = GetTrans(trans, path);
        UIPanel pan = trans.GetComponent<UIPanel>();
        if (pan != null)
        {
            pan.clipOffset = offset;
        }
    }

    // 设置图宽高
    public static void SetImgSize(int width, int height, Transform trans, string path = null)
    {
        // Sets the sprite's width and height; -1 in either argument keeps that side, so (-1, 80)
        // changes only the height to 80.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetImgSize trans null");
        }
        else
        {
            UIBasicSprite img = trans.GetComponent<UIBasicSprite>();
            if (img != null)
            {
                if (width != -1)
                    img.width = width;
                if (height != -1)
                    img.height = height;
            }
        }
    }

    /// <summary>
    /// Sizes the sprite relative to the UIRoot: width is added to the root's manual width and
    /// height to its active height. With a manual width of 750, a width of -100 gives 650, and 0
    /// gives the full root size.
    /// </summary>
    public static void SetImgUIRootSize(int width, int height, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetImgUIRootSize trans null");
        }
        else
        {
            UIBasicSprite img = trans.GetComponent<UIBasicSprite>();
            if (img != null)
            {
                if (width != -1)
                    img.width = width + img.root.manualWidth;
                if (height != -1)
                {
                    img.height = height + img.root.activeHeight;

                    // When the TelnoNex device check is true, twice the adapt height it returns is
                    // taken off, one share for each screen edge.
                    if (TelnoNex.IsiPhoneX())
                    {
                        img.height = img.height - 2 * TelnoNex.IPhoneXAdaptHeight();
                    }
                }
                    
            }
        }
    }

    /// <summary>
    /// Returns the nearest parent UIRoot's manual width with its active height, the same pair that
    /// SetImgUIRootSize adds its offsets to.
    /// </summary>
    public static Vector2 GetUIRootSize(Transform trans, string path = null)
    {
        Vector2 value = new Vector2();
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetImgLimitSize trans null");
        }
        else
        {
            UIRoot root = trans.GetComponentInParent<UIRoot>();
            value.x = root.manualWidth;
            value.y = root.activeHeight;
        }
        return value;
    }

    /// <summary>
    /// Fits the sprite into a width-by-height box while keeping the texture's aspect ratio, using
    /// the smaller of the two scale factors.
    /// </summary>
    public static void SetImgLimitSize(int width, int height, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetImgLimitSize trans null");
        }
        else
        {
            // With a 400x200 texture and a 100x100 box, wp is 0.25 and hp is 0.5; since wp is
            // smaller the sprite becomes 100x50. The int casts truncate the results.
            Action<UIBasicSprite> action = delegate (UIBasicSprite bs)
            {
                float wp = 1f * width / bs.mainTexture.width;
                float hp = 1f * height / bs.mainTexture.height;
                if (wp >= hp)
                {
                    bs.width = (int)(bs.mainTexture.width * hp);
                    bs.height = (int)(bs.mainTexture.height * hp);
                }
                else
                {
                    bs.width = (int)(bs.mainTexture.width * wp);
                    bs.height = (int)(bs.mainTexture.height * wp);
                }
            };
            UIBasicSprite img = trans.GetComponent<UIBasicSprite>();
            if (img != null)
            {
                // A node with an LYIcon may not have its texture yet, so the resize is passed to
                // it as a loaded callback; otherwise it runs at once, but only when a texture is
                // already present.
                LYIcon lyicon = trans.GetComponent<LYIcon>();
                if (lyicon != null)
                {
                    lyicon.SetLoadedCallback(action);
                }
                else if (img.mainTexture != null)
                {
                    action(img);
                }
            }
        }
    }

    //完美像素化
    //procedure:UIPlayTween(onFinished:UITween)
    public static void SetImgPixelPerfect(Transform trans, string path = null)
    {
        // Same deferral as SetImgLimitSize: pixel-perfect sizing needs the texture, so it waits
        // for LYIcon's loaded callback when one exists.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetImgPixelPerfect trans null");
        }
        else
        {
            Action<UIBasicSprite> action = delegate (UIBasicSprite bs)
            {
                bs.MakePixelPerfect();
            };
            UIBasicSprite img = trans.GetComponent<UIBasicSprite>();
            if (img != null)
            {
                LYIcon lyicon = trans.GetComponent<LYIcon>();
                if (lyicon != null)
                {
                    lyicon.SetLoadedCallback(action);
                }
                else if (img.mainTexture != null)
                {
                    action(img);
                }
            }
        }
    }


    //复合渲染 procedure:JALVERIO.SetRenderLayerOrder(10171, 9998, {DamageGoupLayer_1}, {""})
    public static void SetListRenderLayerOrder(int[] layer, int[] order, Transform[] trans, string[] path = null)
    {
        // Parallel arrays indexed together; the count comes from layer, so order and trans must be
        // at least as long, and path may be null to use each trans directly.
        for (int i = 0; i < layer.Length; i++)
            SetRenderLayerOrder(layer[i], order[i], trans[i], path != null ? path[i] : null);
    }
    //渲染 procedure:JALVERIO.SetRenderLayerOrder(10171, 9998, {DamageGoupLayer_1}, {""})
    public static void SetRenderLayerOrder(int layer, int order, Transform trans, string path = null)
    {
        // Every renderer under the node, inactive ones included, gets the layer number converted
        // to text as its sorting layer name, so 10171 becomes "10171", plus the given sorting
        // order.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetRenderLayerOrder trans null");
        }
        else
        {
            Renderer[] renderers = trans.GetComponentsInChildren<Renderer>(true);
            for (int i = renderers.Length - 1; i >= 0; i--)
            {
                Renderer r = renderers[i];
                r.sortingLayerName = layer.ToString();
                r.sortingOrder = order;
            }
        }
    }

    //使用渲染队列
    public static void SetRenderQueue(int render_queue, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetRenderQueue trans null");
        }
        else
        {
            // Renderer.material gives each renderer its own material instance, so the render queue
            // changes per renderer rather than on the shared asset.
            Renderer[] renderers = trans.GetComponentsInChildren<Renderer>(true);
            for (int i = renderers.Length - 1; i >= 0; i--)
            {
                Renderer r = renderers[i];
                r.material.renderQueue = render_queue;
            }
        }
    }

    //设置位置
    public static void SetTransPos(float x, float y, float z, Transform trans, string path = null)
    {
        // Writes the local position, relative to the parent.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetTransPos trans null");
        }
        else
        {
            trans.localPosition = new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Writes the world position, unlike SetTransPos, so the parent's transform does not offset it.
    /// </summary>
    public static void SetTransWorldPos(float x, float y, float z, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetTransPos trans null");
        }
        else
        {
            trans.position = new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Sets world euler angles, not local ones.
    /// </summary>
    public static void SetTransAngles(float x, float y, float z, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetTransAngles trans null");
        }
        else
        {
            trans.eulerAngles = new Vector3(x, y, z);
        }
    }


    //设置input监听
    public static void SetInputChangeCallback(EventDelegate.Callback callback, Transform trans, string path = null)
    {
        // EventDelegate.Set replaces the handlers in onChange rather than adding to them, so only
        // this callback remains.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetImgSize trans null");
        }
        else
        {
            UIInput input = trans.GetComponent<UIInput>();
            EventDelegate.Set(input.onChange, callback);
        }
    }

    /// <summary>
    /// Replaces the submit handlers in the same way as the change callback.
    /// </summary>
    public static void SetInputSubmitCallback(EventDelegate.Callback callback, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetImgSize trans null");
        }
        else
        {
            UIInput input = trans.GetComponent<UIInput>();
            EventDelegate.Set(input.onSubmit, callback);
        }
    }

    /// <summary>
    /// Replaces the cancel handlers.
    /// </summary>
    public static void SetInputCancelCallback(EventDelegate.Callback callback, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetInputCancelCallback trans null");
        }
        else
        {
            UIInput input = trans.GetComponent<UIInput>();
            EventDelegate.Set(input.onCancel, callback);
        }
    }

    /// <summary>
    /// No UIInput check is made on the found node before the limit is set.
    /// </summary>
    public static void SetInputCharacterLimit(int limit, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetInputCharacterLimit trans null");
        }
        else
        {
            UIInput input = trans.GetComponent<UIInput>();
            input.characterLimit = limit;
        }
    }

    /// <summary>
    /// Replaces the touch handlers.
    /// </summary>
    public static void SetInputTouchCallback(EventDelegate.Callback callback, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetImgSize trans null");
        }
        else
        {
            UIInput input = trans.GetComponent<UIInput>();
            EventDelegate.Set(input.onTouch, callback);
        }
    }

    /// <summary>
    /// Replaces the select handlers.
    /// </summary>
    public static void SetInputSelectCallback(EventDelegate.Callback callback, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetImgSize trans null");
        }
        else
        {
            UIInput input = trans.GetComponent<UIInput>();
            EventDelegate.Set(input.onSelect, callback);
        }
    }

    //component:UIInput
    public static void SetInputText(string str, Transform trans, string path = null, bool ignore_callback = false, bool updateNativeInput = false)
    {
        // Sets an input's value, optionally without firing its change handlers: a copy of the
        // handlers is always taken, then with ignore_callback the list is emptied, the value set
        // and the copy appended back in its original order.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("Text trans null");
        }
        else
        {
            UIInput lbl = trans.GetComponent<UIInput>();
            if (lbl == null)
            {
                ReportError("Text lbl null");
            }
            else
            {
                List<EventDelegate> changes = lbl.onChange.GetRange(0, lbl.onChange.Count);
                if (ignore_callback)
                {
                    lbl.onChange.Clear();
                }
                lbl.value = str;
                // With updateNativeInput the same text is also passed to the input's native text
                // field.
                if(updateNativeInput)
                    lbl.SetNativeInputText(str);
                if (ignore_callback)
                {
                    lbl.onChange.AddRange(changes);
                }
            }
        }
    }

    /// <summary>
    /// An input's value length wins over a label's text length when a node has both; 0 comes back
    /// for a missing node or when neither component exists.
    /// </summary>
    public static int GetTextLength(Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("Text trans null");
            return 0;
        }
        UILabel label = trans.GetComponent<UILabel>();
        UIInput input = trans.GetComponent<UIInput>();
        if(input != null)
        {
            return input.value.Length;
        }
        else if(label != null)
        {
            return label.text.Length;
        }
        return 0;
    }

    /// <summary>
    /// Selecting or deselecting is done purely through UIInput.isSelected.
    /// </summary>
    public static void SetInputSelected(bool selected, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("Text trans null");
        }
        else
        {
            UIInput lbl = trans.GetComponent<UIInput>();
            if (lbl == null)
            {
                ReportError("Text lbl null");
            }
            else
            {
                lbl.isSelected = selected;
            }
        }
    }

    //发送消息给物体 目前自定义协议一个参数  注：自定义模块暂定只给state;
    public static void SendMessage(string msg, Transform trans, string path = null)
    {
        // DontRequireReceiver keeps Unity quiet when no script on the object has a method named
        // msg; the message goes to every MonoBehaviour on that GameObject only, not its children.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetPos trans null");
        }
        else
        {
            trans.gameObject.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
        }
    }

    //发送消息给物体 消息带参数
    public static void SendMessageWithParam(string msg, System.Object value, Transform trans, string path = null)
    {
        // Same as SendMessage but passes one argument to the receiving method.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetPos trans null");
        }
        else
        {
            trans.gameObject.SendMessage(msg, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    //开始播放tween
    public static void BeginPlayTween(bool forward, Transform trans, string path = null)
    {
        // Plays the node's UIPlayTween forward or backward; a missing UIPlayTween is reported,
        // unlike many setters here that skip silently.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("BeginPlayTween trans null");
        }
        else
        {
            UIPlayTween tween = trans.GetComponent<UIPlayTween>();
            if (tween != null)
            {
                tween.Play(forward);
            }
            else
            {
                ReportError("BeginPlayTween UIPlayTween null");
            }
        }
    }

    //计算物体相对大小
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        // Bounds relative to trans, from NGUIMath.
        return NGUIMath.CalculateRelativeWidgetBounds(trans);
    }

    //计算物体绝对大小
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        // Bounds in world space, from NGUIMath.
        return NGUIMath.CalculateAbsoluteWidgetBounds(trans);
    }

    //UIFixRenderContainer设置为脏
    public static void SetDirty(Transform trans, string path = null)
    {
        // Only raises the RenderContainer's dirty flag; the recalculation happens elsewhere.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetDirty trans null");
        }
        else
        {
            RenderContainer rc= trans.GetComponent<RenderContainer>();
            if(rc!=null)
            {
                rc.m_is_dirty = true;
            }
        }
    }

    /// <summary>
    /// 强制renderContainer宽高为绝对宽高 传值宽高为相对父物体的宽高
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="path"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void ForceSetRenderContainer(Transform trans, string path = null,float width=0, float height=0)
    {
        // Zero in either size argument means that side is measured from the widget bounds: width 0
        // and height 40 with bounds of 120x30 gives (120,40). An exact zero size therefore cannot
        // be set here.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("ForceSetRenderContainer trans null");
        }
        else
        {
            RenderContainer rc = trans.GetComponent<RenderContainer>();
            if(rc!=null)
            {
                Bounds b = NGUIMath.CalculateRelativeWidgetBounds(trans);
                if (width == 0) width = b.size.x;
                if (height == 0) height = b.size.y;

                rc.m_size = new Vector2(width, height);
            }
        }
    }
    /// <summary>
    /// Writes both margin axes at once; omitted values reset them to 0.
    /// </summary>
    public static void ForceSetRenderContainerMargin(Transform trans, string path = null, float marginx=0, float marginy=0)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("ForceSetRenderContainerMargin trans null");
        }
        else
        {
            RenderContainer rc = trans.GetComponent<RenderContainer>();
            if (rc != null)
            {
                rc.m_margin = new Vector2(marginx, marginy);
            }
        }
    }

    /// <summary>
    /// Returns the container margin, or zero when the node or its RenderContainer is missing.
    /// </summary>
    public static Vector2 GetRenderContainerMargin(Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        Vector2 ret = Vector2.zero;
        if (trans == null)
        {
            ReportError("SetDirty trans null");
        }
        else
        {
            RenderContainer rc = trans.GetComponent<RenderContainer>();
            if (rc != null)
            {
                ret = rc.m_margin;
            }
        }
        return ret;
    }

    //更新聊天输入文本框size
    public static void UpdateChatInputSize(Transform trans,int min_height, int height)
    {
        // Needs a RenderContainer, UISprite, child UILabel and BoxCollider together; if any is
        // missing nothing changes.
        RenderContainer rc = trans.GetComponent<RenderContainer>();
        UISprite sp = trans.GetComponent<UISprite>();
        UILabel lab = trans.GetComponentInChildren<UILabel>();
        BoxCollider col = trans.GetComponent<BoxCollider>();
        if (rc != null && sp != null && lab != null && col != null)
        {
            lab.pivot = UIWidget.Pivot.Top;
            Vector3 pos = lab.transform.localPosition;
            // The label is top-pivoted and placed at half the raw height with integer division (45
            // gives 22), using the height before it is clamped to the minimum.
            pos.y = height / 2;
            lab.transform.localPosition = pos;
            rc.m_is_dirty = true;
            // Height 30 with a minimum of 40 and top and bottom borders of 10 each gives h = 60,
            // which the sprite, collider and container all receive.
            height = Mathf.Max(height, min_height);
            int h = Mathf.RoundToInt(height + rc.m_border.z + rc.m_border.w);
            sp.height = h;
            col.size = new Vector3(col.size.x, h);
            rc.m_size = new Vector2(rc.m_size.x, h);
        }
    }

    //聊天新消息动画表现
    public static void TweenBeginChatNewMessage(Transform trans,float duration)
    {
        // Starts a ping-pong alpha fade from 0 to 1 on every active widget in the subtree,
        // including the root; the tween's from value is set after Begin so each fade restarts at
        // 0.
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
        for (int i = widgets.Length - 1; i >= 0; i--)
        {
            UIWidget w = widgets[i];
            GameObject go = w.gameObject;
            TweenAlpha iconTween = TweenAlpha.Begin(go, duration,1f);
            iconTween.from = 0f;
            iconTween.to = 1f;
            iconTween.style = UITweener.Style.PingPong;
            iconTween.PlayForward();
        }
    }
    public static void TweenEndChatNewMessage(Transform trans)
    {
        // Stops the alpha fades by disabling each TweenAlpha and leaving its widget fully opaque;
        // the tweens stay attached for later reuse.
        TweenAlpha[] alphas = trans.GetComponentsInChildren<TweenAlpha>();
        for (int i = alphas.Length - 1; i >= 0; i--)
        {
            var a = alphas[i];
            GameObject go = a.gameObject;
            UIWidget w = go.GetComponent<UIWidget>();
            w.alpha = 1;
            a.enabled = false;
        }
    }

    /// <summary>
    /// Prefills the input, makes it NGUI's selected object and then simulates a click, so it opens
    /// as if the user had tapped it.
    /// </summary>
    public static void InputActive(Transform trans, string prefix) {
        UIInput input = trans.GetComponent<UIInput>();
        input.value = prefix;
        UICamera.selectedObject = trans.gameObject;
        input.OnClick();
    }

    /// <summary>
    /// Besides setting the focus behaviour, this also makes the node NGUI's selected object.
    /// </summary>
    public static void SetInputAllTextOnFocus(bool on_focus, Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetInputAllTextOnFocus trans null");
        } else {
            UIInput input = trans.GetComponent<UIInput>();
            UICamera.selectedObject = trans.gameObject;
            input.selectAllTextOnFocus = on_focus;
        }
    }

    /// <summary>
    /// Only turns userHideInput on; nothing here turns it back off.
    /// </summary>
    public static void SetInputHide(Transform trans, string path = null) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetInputHide trans null");
        } else {
            UIInput lbl = trans.GetComponent<UIInput>();
            if (lbl != null) {
                lbl.userHideInput = true;
            }
        }
    }

    /// <summary>
    /// Returns the container's size, or zero when the node or its RenderContainer is missing.
    /// </summary>
    public static Vector2 GetRenderContainerSize(Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);

        Vector2 ret = Vector2.zero;
        if (trans == null)
        {
            ReportError("SetDirty trans null");
        }
        else
        {
            RenderContainer rc = trans.GetComponent<RenderContainer>();
            if (rc != null)
            {
                ret = rc.m_size;
            }
        }
        return ret;
    }

    //增加子物体
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        // Instantiates under the parent, then resets the local position, rotation and scale and
        // copies the parent's layer down the whole new subtree. With a null parent the clone is
        // created at scene root and left unchanged.
        Transform trans = parent != null ? parent.transform : null;
        GameObject go = UnityEngine.Object.Instantiate(prefab, trans) as GameObject;
        if(go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            SetLayer(parent.layer, go.transform);
        }
        return go;
    }

    /// <summary>
    /// Reparents an existing object; the parent setter keeps the world pose, so the local values
    /// are reset afterwards to sit exactly on the parent.
    /// </summary>
    public static void SetChild(GameObject parent, GameObject child)
    {
        if (child != null && parent != null)
        {
            Transform t = child.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            SetLayer(parent.layer, child.transform);
        }
    }

    /// <summary>
    /// 设置可点击对象
    /// </summary>
    /// <param name="root">需要关闭或开启BoxCollider组件的节点根结点</param>
    /// <param name="clickable">点击开关，false触发RemoveBoxCollider，否则触碰AddBoxCollider</param>
    public static void SetClickable(Transform root, bool clickable)
    {
        // Acts on root itself only: adding a fitted trigger collider and click handler, or
        // destroying any collider and click handler.
        if (clickable)
            AddBoxCollider(root);
        else
            RemoveBoxCollider(root);
    }
    /// <summary>
    /// 添加子节点可触发
    /// </summary>
    /// <param name="trans">需要被触发的在UI界面的索引节点物体</param>
    /// <param name="paths">该节点子代相对于trans的路径</param>
    /// <param name="states">false触发RemoveBoxCollider，否则触碰AddBoxCollider</param>
    public static void SetListClickableNew(Transform[] trans, string[] paths, bool[] states)
    {
        // Parallel arrays; the count is taken from trans, so paths and states must be at least as
        // long.
        for (int i = 0; i < trans.Length; i++)
        {
            SetClickableNew(trans[i], paths[i], states[i]);
        }
    }
    /// <summary>
    /// 添加子节点可触发
    /// </summary>
    /// <param name="trans">需要被触发的在UI界面的索引节点物体</param>
    /// <param name="path">该节点子代相对于trans的路径</param>
    /// <param name="state">false触发RemoveBoxCollider，否则触碰AddBoxCollider</param>
    ///以后不用区分新旧，统一到这一个接口
    public static void SetClickableNew(Transform trans, string path, bool state)
    {
        // The resolved node's own BoxCollider is only enabled or disabled, never added or removed;
        // each direct child, but no deeper node, goes through SetClickable and gains or loses its
        // collider and click handler.
        trans = GetTrans(trans, path);
        if (trans == null) {
            Debug.Log("[SetUnClickable go null]");
            return;
        }

        GameObject parent_go = trans.gameObject;


        BoxCollider ccc = parent_go.GetComponent<BoxCollider>();
        if (ccc != null)
        {
            ccc.enabled = state;
        }

        // 获得所有需要设置的可触发地址对象，递归考虑子节点
        for (int i = 0, max = parent_go.transform.childCount; i < max; i++)
        {
            GameObject go = parent_go.transform.GetChild(i).gameObject;
            SetClickable(go.transform, state);
        }
    }
    /// <summary>
    /// 是节点可触发
    /// </summary>
    /// <param name="root">需要被触发的在UI界面的节点物体</param>
    private static void AddBoxCollider(Transform root)
    {
        // An existing BoxCollider is reused; a new one is made a trigger. The collider is fitted
        // to the widget first and then offset by -10 on local z.
        BoxCollider collider = root.GetComponent<BoxCollider>();
        if (collider == null)
        {
            collider = root.gameObject.AddComponent<BoxCollider>();
            collider.isTrigger = true;
        }
        NGUITools.UpdateWidgetCollider(root.gameObject);
        collider.center += new Vector3(0, 0, -10);

        // An OnClickHandle is added only if absent, so repeated calls keep one handler.
        OnClickHandle clickHandle = root.GetComponent<OnClickHandle>();
        if (clickHandle == null)
            clickHandle = root.gameObject.AddComponent<OnClickHandle>();
    }
    /// <summary>
    /// 是节点不可触发
    /// </summary>
    /// <param name="root">需要被移除触发的在UI界面的节点物体</param>
    private static void RemoveBoxCollider(Transform root)
    {
        // Removes any Collider type, not only boxes; DestroyImmediate makes the removal visible
        // within the same frame.
        Collider collider = root.GetComponent<Collider>();
        if (collider != null)
            UnityEngine.Object.DestroyImmediate(collider);

        OnClickHandle clickHandle = root.GetComponent<OnClickHandle>();
        if (clickHandle != null)
            UnityEngine.Object.DestroyImmediate(clickHandle);
    }

    /// <summary>
    /// 设置节点是否可触发，当等于can_press=false倾向于找不到碰撞触发Collider，找不到监听触发对象，可优化持有，方方面面显得啰嗦
    /// </summary>
    /// <param name="root">节点对象</param>
    /// <param name="can_press">设置节点是否可触发</param>
    public static void SetTransPressed(Transform root, bool can_press)
    {
        // Unlike AddBoxCollider, the fitting and the z offset are applied only when the collider
        // is newly created, so an existing collider is left as it is.
        if (can_press)
        {
            BoxCollider parent_collider = root.GetComponent<BoxCollider>();
            if (parent_collider == null)
            {
                parent_collider = root.gameObject.AddComponent<BoxCollider>();
                parent_collider.isTrigger = true;
                NGUITools.UpdateWidgetCollider(root.gameObject);
                parent_collider.center += new Vector3(0, 0, -10);
            }
            OnPressHandle pressHandle = root.GetComponent<OnPressHandle>();
            if (pressHandle == null)
                pressHandle = root.gameObject.AddComponent<OnPressHandle>();
        }
        else
        {
            // Removing destroys the BoxCollider and OnPressHandle immediately; other collider
            // types are left in place.
            BoxCollider parent_collider = root.GetComponent<BoxCollider>();
            if (parent_collider != null)
                UnityEngine.Object.DestroyImmediate(parent_collider);

            OnPressHandle pressHandle = root.GetComponent<OnPressHandle>();
            if (pressHandle != null)
                UnityEngine.Object.DestroyImmediate(pressHandle);
        }
    }

    /// <summary>
    /// 设置进度条（范围0到1）
    /// </summary>
    public static void SetProgressBar(float value, Transform trans, string path = null)
    {
        // The value is clamped before use: 1.3 becomes 1 and -0.2 becomes 0.
        trans = GetTrans(trans, path);
        UISlider slider = trans.GetComponent<UISlider>();
        if (slider != null)
        {
            slider.value = Mathf.Clamp01(value); ;
        }else
        {
            ReportError("UISlider component is null");
        }
    }

    /// <summary>
    /// 获取进度条当前值 (范围0到1)
    /// </summary>
    public static float GetProgressBar(Transform trans, string path = null)
    {
        // Returns the slider's value, or 0 with a report when the node has no UISlider.
        trans = GetTrans(trans, path);
        UISlider slider = trans.GetComponent<UISlider>();
        float value = 0;
        if (slider != null)
        {
            value = slider.value;
        }else{
            ReportError("UISlider component is null");
        }
        return value;
    }
    /// <summary>
    /// A null panel is ignored; otherwise all of the panel's draw calls are rebuilt.
    /// </summary>
    public static void RebuildPanelDrawcalls(UIPanel panel)
    {
        if(panel != null)
        {
            panel.RebuildAllDrawCalls();
        }
    }
    /// <summary>
    /// 设置进度条当前值 (范围0到1)
    /// </summary>
    public static void SetProgressBarCallback(EventDelegate.Callback callback, Transform trans, string path = null)
    {
        // Replaces the slider's change handlers with this callback through EventDelegate.Set.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("UISlider component is null");
            return;
        }
        UISlider slider = trans.GetComponent<UISlider>();
        EventDelegate.Set(slider.onChange, callback);

    }

    /// <summary>
    /// Tweens slider.value through a getter and setter pair so DOTween drives the property
    /// directly; the end value is not clamped, and null is returned when the node or slider is
    /// missing.
    /// </summary>
    public static Tween TweenProgressBar(float end_value, float duration, Ease ease, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("UISlider trans is null");
        }
        else
        {
            UISlider slider = trans.GetComponent<UISlider>();
            if (slider == null)
            {
                ReportError("UISlider component is null");
            }
            else
            {
                return DOTween.To(() => slider.value, x => slider.value = x, end_value, duration).SetEase(ease);
            }
        }
        return null;
    }
    /// <summary>
    /// A reference holder so the DOTween getter, setter and update callback all share one float
    /// that outlives the call.
    /// </summary>
    private class TweenNumberSample
    {
        public float sample;
    }
    /// <summary>
    /// Counts a label's number from from_num to to_num: on each update the label shows the value
    /// truncated to an int, or set_func receives the raw value. Halfway through a linear 0 to 100
    /// run shows "50", and 49.9 shows "49".
    /// </summary>
    public static Tween TweenNumber(Transform text_trans, float from_num, float to_num, float duration = 1f, Ease ease = Ease.Linear, Action<float> set_func = null)
    {
        if (text_trans == null)
        {
            ReportError("TweenNumber trans is null");
            return null;
        }
        UILabel label = text_trans.GetComponent<UILabel>();
        if (label == null)
        {
            ReportError("TweenNumber UILabel is null");
        }
        else
        {
            TweenNumberSample sample = new TweenNumberSample();
            sample.sample = from_num;
            Tween tweener = DOTween.To(() => sample.sample, x => sample.sample = x, to_num, duration);
            tweener.SetEase(ease);
            tweener.OnUpdate(delegate ()
            {
                // When the label's node is destroyed or inactive the tween kills itself, so it
                // stops writing to a hidden or missing label.
                if (text_trans != null && JALVERIO.GetActive(text_trans) && label != null)
                {
                    if (set_func != null)
                    {
                        set_func(sample.sample);
                    }
                    else
                    {
                        label.text = ((int)sample.sample).ToString();
                    }
                }
                else
                {
                    tweener.Kill();
                }
            });
            // The tween is killed on completion, so the returned handle is not reusable after it
            // ends.
            tweener.OnComplete(delegate ()
            {
                tweener.Kill();
            });
            return tweener;
        }
        return null;
    }

    /// <summary>
    /// The starting color is applied at once, so the widget does not show its old color before the
    /// first update; the tween is killed on completion.
    /// </summary>
    public static Tween TweenColorGeneric(Transform trans, Color from_color, Color to_color, float duration = 1f, Ease ease = Ease.Linear)
    {
        if (trans == null)
        {
            ReportError("TweenProgressBarCover param is null");
            return null;
        }
        UIBasicSprite sp = trans.GetComponent<UIBasicSprite>();
        if (sp == null)
        {
            ReportError("TweenProgressBarCover sp is null");
            return null;
        }
        sp.color = from_color;
        Tween tween = DOTween.To(() => sp.color, x => sp.color = x, to_color, duration);
        tween.SetEase(ease);
        tween.OnComplete(delegate {
            tween.Kill();
        });
        return tween;
    }

    /// <summary>
    /// One color tween per active widget in the subtree, root included; null is returned when there
    /// are no widgets.
    /// </summary>
    public static List<Tween> TweenColorRecursion(Transform trans, Color from_color, Color to_color, float duration = 1f, Ease ease = Ease.Linear)
    {
        if (trans == null)
        {
            ReportError("TweenProgressBarCover param is null");
            return null;
        }
        UIWidget[] arr_spr = trans.GetComponentsInChildren<UIWidget>();
        if (arr_spr.Length == 0)
        {
            ReportError("TweenProgressBarCover widget len is 0");
            return null;
        }
        List<Tween> lst_tween = new List<Tween>();
        for (int i = 0, max = arr_spr.Length; i < max; ++i)
        {
            // w is declared inside the loop body, so each lambda captures its own widget rather
            // than the last one.
            var w = arr_spr[i];
            w.color = from_color;
            Tween tween = DOTween.To(() => w.color, x => w.color = x, to_color, duration);
            tween.SetEase(ease);
            tween.OnComplete(delegate {
                tween.Kill();
            });
            lst_tween.Add(tween);
        }
        return lst_tween;
    }
    
    /// <summary>
    /// Walks up the ancestors, not the node itself, and stops at the first one that names a window
    /// or scene, which gives its child "UICamera", or a scroll or list view, which gives its child
    /// "view_camera"; null is returned when none match.
    /// </summary>
    public static Camera GetTransCamera(Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        Camera camera = null;
        if (trans == null)
        {
            ReportError("GetTransCamera trans null");
        }
        else
        {
            Transform node = trans;
            while (node.parent != null)
            {
                node = node.parent;
                //ngui 窗口（4个层也l_uiwindow）
                if (node.name.EndsWith("_uiwindow") ||
                    node.name.Equals("MainCity_scene") ||
                    node.name.Equals("WorldMap_scene"))
                {
                    camera = node.Find("UICamera").GetComponent<Camera>();
                    break;
                }
                else if (node.name.EndsWith("_scroll_view") ||
                    node.name.EndsWith("_list_view"))     //ngui scrollview 或 listview 3d摄像机挂界面上，没挂场景物体，由nguiscrollview驱动，单独开一层
                {
                    camera = node.Find("view_camera").GetComponent<Camera>();
                    break;
                }
            }
        }
        return camera;
    }


    /// <summary>
    /// 设置图片颜色
    /// </summary>
    /// <param name="color">colorStr,布局图上那种#8B7643格式</param>
    /// <param name="trans">节点</param>
    /// <param name="path">相对trans物体路径</param>
    public static void SetColor(string color, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetColor trans null");
        }
        else
        {
            // The color text is parsed by ColorUtility, so "#8B7643" becomes that RGB color with
            // full alpha.
            UIWidget sp = trans.GetComponent<UIWidget>();
            if (sp != null)
            {
                Color c = new Color();
                ColorUtility.TryParseHtmlString(color, out c);
                sp.color = c;
            }
            else
            {
                ReportError("SetColor UIWidget null");
            }
        }
    }
    public static void SetWidgetsAlpha(float alpha, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetWidgetsAlpha trans null");
        }
        else
        {
            // Includes inactive widgets, so hidden parts of the subtree get the alpha too.
            UIWidget[] sps = trans.GetComponentsInChildren<UIWidget>(true);
            for (int i = 0, max = sps.Length; i < max; i++)
            {
                UIWidget sp = sps[i];
                sp.alpha = alpha;
            }
        }
    }
    //设置panel的透明度
    public static void SetPanelAlhpa(float alpha, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetPanelAlhpa trans null");
        }
        else
        {
            // The UIPanel is used without a null check.
            UIPanel sp = trans.GetComponent<UIPanel>();
            sp.alpha = alpha;
        }
    }
    //设置panel的深度
    public static void SetPanelDepth(int depth, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetPanelDepth trans null");
        }
        else
        {
            // A node without a UIPanel is skipped without a report.
            UIPanel sp = trans.GetComponent<UIPanel>();
            if (sp != null)
            {
                sp.depth = depth;
            }
        }
    }
    public static Vector2 GetWidgetSize(Transform trans, string path = null) {
        trans = GetTrans(trans, path);
        Vector2 size = Vector2.zero;
        if (trans == null) {
            ReportError("GetWidgetSize trans null");
        } else {
            // Returns the widget's local size, or zero when the node or widget is missing.
            UIWidget sp = trans.GetComponent<UIWidget>();
            if (sp != null) {
                size = sp.localSize;
            }
        }
        return size;
    }
    public static void SetWidgetDepth(int depth, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetWidgetDepth trans null");
        }
        else
        {
            // A node without a UIWidget is skipped without a report.
            UIWidget sp = trans.GetComponent<UIWidget>();
            if (sp != null)
            {
                sp.depth = depth;
            }
        }
    }
    public static void SetWidgetSize(int width, int height, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetWidgetSize trans null");
        }
        else
        {
            // Both sides are always written; there is no -1 passthrough here, unlike SetImgSize.
            UIWidget sp = trans.GetComponent<UIWidget>();
            if (sp != null)
            {
                sp.width = width;
                sp.height = height;
            }
        }
    }

    //设置toggle是否选定
    public static void SetCheckBox(bool status, Transform trans, string path = null, bool instant = false, bool ignore_group = false)
    {
        // Sets a toggle, optionally outside its group: the group number is cleared to 0 so other
        // toggles are not switched off, then put back afterwards.
        trans = GetTrans(trans, path);
        UIToggle toggle = trans.GetComponent<UIToggle>();
        if (toggle == null)
        {
            ReportError("UIToggle component is null");
        }else{
            int group = toggle.group;
            if (ignore_group)
            {
                toggle.group = 0;
            }
            // instantTween applies only to this one change and is reset to false afterwards,
            // whatever it was before.
            toggle.instantTween = instant;
            toggle.value = status;
            toggle.instantTween = false;
            toggle.group = group;
        }
    }

    //设置toggle分组
    public static void SetCheckBoxGroup(int group, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        UIToggle toggle = trans.GetComponent<UIToggle>();
        if (toggle == null)
        {
            ReportError("UIToggle component is null");
        }
        else
        {
            // Writes the group number as given; 0 puts the toggle in no group.
            toggle.group = group;
        }
    }

    //获取toggle是否选定
    public static bool GetCheckBox(Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        UIToggle toggle = trans.GetComponent<UIToggle>();
        bool status = false;
        if (toggle == null)
        {
            ReportError("UIToggle component is null");
        }else{
            // Returns false when the toggle is missing, the same value as an unchecked toggle.
            status = toggle.value; 
        }
        return status;
    }

    public static void LoadMainSceneFinish()
    {
        // Pass-through to LoadingCtl.
        LoadingCtl.LoadMainScenFinish();
    }
    public static void Reload()
    {
        // Broadcasts "system:reload" with no payload.
        MsgManager.Broadcast("system:reload", null);
    }
    /// <summary>
    /// Depth-first: the style is applied to root, then to every descendant at any depth.
    /// </summary>
    public static void SetDisplayStyle(Transform root, string style)
    {
        JALVERIO.SetStyle(root, style);
        for (int i = 0; i < root.childCount; ++i)
        {
            SetDisplayStyle(root.GetChild(i), style);
        }
    }
    /// <summary>
    /// The style is "kind" or "kind:color": "dark" uses its built-in color, "dark:#FF0000FF" uses
    /// the given one. Any other part count, or an unknown kind, changes nothing.
    /// </summary>
    public static void SetStyle(Transform root, string style)
    {
        string[] keys = style.Split(':');
        switch (keys[0])
        {
            case "dark":
                UIWidget sp = root.GetComponent<UIWidget>();
                if (sp != null)
                {
                    if (keys.Length == 1)
                    {
                        sp.color = UiUtil.IntToColor("#555555FF");
                    }else if (keys.Length == 2)
                    {
                        sp.color = UiUtil.IntToColor(keys[1]);
                    }
                }
                break;
            case "gray":
                UIWidget spg = root.GetComponent<UIWidget>();
                if (spg != null)
                {
                    if (keys.Length == 1)
                    {
                        spg.color = UiUtil.IntToColor("#000000FF");
                    }else if (keys.Length == 2)
                    {
                        spg.color = UiUtil.IntToColor(keys[1]);
                    }
                }
                // A UILabel is itself a UIWidget, so for a label the color written here replaces
                // the one set just above, and the label ends up with the label color.
                UILabel lblg = root.GetComponent<UILabel>();
                if (lblg != null)
                {
                    if (keys.Length == 1)
                    {
                        spg.color = UiUtil.IntToColor("#b7b7b7FF");
                    }else if (keys.Length == 2)
                    {
                        spg.color = UiUtil.IntToColor(keys[1]);
                    }

                }
                break;
            case "default":
                UIWidget spd = root.GetComponent<UIWidget>();
                if (spd != null)
                {
                    if (keys.Length == 1)
                    {
                        spd.color = UiUtil.IntToColor("#FFFFFFFF");
                    }else if (keys.Length == 2)
                    {
                        spd.color = UiUtil.IntToColor(keys[1]);
                    }
                }
                // Same override as in the gray case: a label gets the label color instead of the
                // widget default.
                UILabel lbld = root.GetComponent<UILabel>();
                if (lbld != null)
                {
                    if (keys.Length == 1)
                    {
                        spd.color = UiUtil.IntToColor("#b7b7b7FF");
                    }else if (keys.Length == 2)
                    {
                        spd.color = UiUtil.IntToColor(keys[1]);
                    }

                }
                break;
            default:
                break;
        }
    }

    //删除ngui物体子物体 parent一个物体 button button:path
    public static void DestroyAllChilds(GameObject parent)
    {
        // Always takes child 0 because DestroyImmediate drops childCount at once; the loop ends
        // when no children remain.
        if(parent == null)
        {
            ReportError("Destroy child, but parent is null");
            return;
        }
        while (parent.transform.childCount > 0)
        {
            Transform child = parent.transform.GetChild(0);
            UnityEngine.Object.DestroyImmediate(child.gameObject);
        }
    }

    /// <summary>
    /// 在当前帧所有操作完成后进行销毁
    /// </summary>
    public static void DestroyChildrenWhenFrameEnd(GameObject parent)
    {
        // Destroy is deferred to the frame's end, so childCount stays fixed during the loop and
        // indexing by i reaches every child.
        if (parent == null)
        {
            ReportError("Destroy child, but parent is null");
            return;
        }
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            Transform child = parent.transform.GetChild(i);
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
    //删除本身
    public static void DestroySelf(Transform trans)
    {
        // Immediate destruction; a null trans is ignored.
        if (trans != null)
        {
            UnityEngine.Object.DestroyImmediate(trans.gameObject);
        }
    }

    public static void RemoveTweenPosition(Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        // No null check on the resolved node; a missing TweenPosition is skipped.
        TweenPosition tp = trans.GetComponent<TweenPosition>();
        if (tp != null)
        {
            UnityEngine.Object.DestroyImmediate(tp);
        }
    }

    /// <summary>
    /// Reuses the object's LYTweenLabel or adds one, then starts its number tween.
    /// </summary>
    public static void TweenLabel(GameObject obj, int from_num, int to_num, float scale, float show_time)
    {
        LYTweenLabel texter = obj.GetComponent<LYTweenLabel>();
        if (texter == null)
        {
            texter = obj.AddComponent<LYTweenLabel>();
        }
        texter.TweenNum(obj, from_num, to_num, scale, show_time);
    }

    //配置表：界限模块间距
    static JSONObject s_space_info = null;
    /// <summary>
    /// Returns the configured spacing between two blocks as spacing; ids "A" and "B" look up key
    /// "A-B". On false spacing keeps its incoming value.
    /// </summary>
    public static bool GetBlockSpacingInfo(string upId, string downId, ref float spacing)
    {
        if (string.IsNullOrEmpty(upId) || 
            string.IsNullOrEmpty(downId))
            return false;
        
        // The config is loaded from Resources on the first call with non-empty ids and kept in the
        // static field for all later calls.
        if (s_space_info == null)
        {
            TextAsset json = Resources.Load("UI/Config/block_spacing_config") as TextAsset;
            s_space_info = new JSONObject(json.text);
        }

        string key = upId + "-" + downId;
        if (s_space_info.HasField(key))
        {
            spacing = s_space_info[key].AsFloat();
            return true;
        }

        return false;
    }

    //添加拖动监听器 drag camera:UIDrag   ptg_node:(["path"]) ondrag_left:(funcname:(funcName) param:(param1))  ondrag_right:(funcname:(funcName) param:(param1))  10:(value,value,value)
    public static void SetDragCallback(Transform trans, EventDelegate.Callback dragLeft, EventDelegate.Callback dragRight, float can_call_back_distance)
    {
        // Silently does nothing when the node has no LYDrag.
        LYDrag lyDrag = trans.GetComponent<LYDrag>();
        if (lyDrag != null)
        {
            lyDrag.SetCallback(dragLeft, dragRight,can_call_back_distance);
        }
    }

    //加载弱引导
    public static Transform LoadWeakLoad(Transform trans, Vector3 local_position, string path = null)
    {
        // Places an "ui_weak_load" instance as a sibling of the target, first destroying any
        // earlier one under the same parent, so only one exists per parent.
        if (path != null)
        {
            trans = GetTrans(trans, path);
        }
        
        Transform parentTrans = trans.parent;
        TransContainer transContainer = new TransContainer(parentTrans);

        if (transContainer[parentTrans]["ui_weak_load"] != null)
        {
            UnityEngine.Object.DestroyImmediate(transContainer[parentTrans]["ui_weak_load"].gameObject);
        }

        GameObject weakGuideElement = ResourceManager.LoadInstantiate("animation/ui_weak_load");
        if (weakGuideElement == null)
            return null;
        Bounds b1 = NGUIMath.CalculateRelativeWidgetBounds(trans);
        weakGuideElement.transform.parent = parentTrans;
        // The scale follows the target's height in units of 100: a target 50 high gives a scale of
        // 0.5.
        weakGuideElement.transform.localScale = Vector3.one * b1.size.y / 100;
        weakGuideElement.transform.localPosition = local_position;
        weakGuideElement.transform.localEulerAngles = Vector3.zero;

        // The new element takes the parent's layer, is made active, draws one depth above the
        // parent, and starts its tween forward.
        transContainer[weakGuideElement].layer = parentTrans.gameObject.layer;
        transContainer[weakGuideElement].active = true;
        transContainer[weakGuideElement].depth = transContainer[parentTrans].depth + 1;
        transContainer[weakGuideElement].PlayTween(true);

        return weakGuideElement.transform;
    }

    //设置渐出渐入过渡动画 :bool 渐入为true 0f(duration)duration时间
    public static void SetFade(Transform trans, bool forward, float duration)
    {
        // Every active TweenAlpha in the subtree is reset to run from 0 to 1 over duration;
        // forward true fades in, false plays back to 0.
        if (trans == null)
        {
            return;
        }
        TweenAlpha[] tas = trans.GetComponentsInChildren<TweenAlpha>();
        for (int i = 0, max = tas.Length; i < max; i++)
        {
            TweenAlpha ta = tas[i];
            ta.from = 0f;
            ta.to = 1f;
            ta.duration = duration;
            ta.Play(forward);
        }
    }

    /// <summary>
    /// Adds a ScreenFadeController to cameras at depth 1000 or more, and to those sharing a tens
    /// band with the deepest camera below 1000. With depths 3, 12, 15 and 1001, the deepest below
    /// 1000 is 15, so 12, 15 and 1001 get it but 3 does not.
    /// </summary>
    public static void PlayScreenFade(bool fade_in, float duration)
    {
        var camerasArray = Camera.allCameras;
        float depth = 0f;
        for (int i = 0; i < camerasArray.Length; i++)
        {
            if (camerasArray[i].depth < 1000)
            {
                if (camerasArray[i].depth > depth)
                {
                    depth = camerasArray[i].depth;
                }
            }
        }
        for (int i = 0; i < camerasArray.Length; i++)
        {
            Camera cam = camerasArray[i];

            if (cam.depth >= 1000 || Mathf.FloorToInt(cam.depth) / 10 == Mathf.FloorToInt(depth) / 10)
            {
                // A new controller is added on every call, even if the camera already has one.
                ScreenFadeController screen_fade_controller = cam.gameObject.AddComponent<ScreenFadeController>();
                screen_fade_controller.duration = duration;
                screen_fade_controller.fade_in = fade_in;
            }
        }
    }

    //添加或者删除弹力动画
    public static void CreateOrDestroytween(Transform trans, bool flag)
    {
        // Adds or reuses a TweenScale that ping-pongs between 1 and 1.1 over 0.8 seconds; with
        // flag false the tween is destroyed, deferred to the frame's end.
        TweenScale ts = trans.gameObject.GetComponent<TweenScale>();
        if (flag == true)
        {
            if (ts == null)
            {
                ts = trans.gameObject.AddComponent<TweenScale>();
            }
            ts.from = new Vector3(1, 1, 1);
            ts.to = new Vector3(1.1f, 1.1f, 1.1f);
            ts.duration = 0.8f;
            ts.style = UITweener.Style.PingPong;
            ts.Play(true);
        }
        else
        {
            if (ts != null)
            {
                UnityEngine.Object.Destroy(ts);
            }
        }
    }
    //为字符串添加颜色str_color:eg '0000FFFF'
    public static string InsertColorForString(string color_str, string str)
    {
        // Wraps the text in the color prefix built by UiUtil.ColorToString and NGUI's [-] closing
        // tag, so the color applies only to str.
        Color c = UiUtil.IntToColor(color_str);
        return UiUtil.ColorToString(c) + str + "[-]";
    }
    //修改SpringPanel组件的target值     tar_val是vector3值
    public static void SetSpringPanelTarget(Vector3 target, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        // No null check on the resolved node; nodes without a SpringPanel are skipped.
        SpringPanel panel = trans.GetComponent<SpringPanel>();
        if (panel != null)
        {
            panel.target = target;
        }
    }

    //获取SpringPanel的target值
    public static Vector3 GetSpringPanelTarget(Transform trans, string path = null)
    {
        // Returns zero when the node has no SpringPanel.
        Vector3 v3 = Vector3.zero;
        trans = GetTrans(trans, path);
        SpringPanel panel = trans.gameObject.GetComponent<SpringPanel>();
        if (panel != null)
        {
            v3 = panel.target;
        }
        return v3;
    }

    //把时间戳合并成mm-dd hh:mm:ss
    public static string GetMonthDayTimeTelve(long unix_time)
    {
        // Pass-through to Util.GetFormatTime.
        return Util.GetFormatTime(unix_time);
    }

    public static string GetTimeString(long unix_time)
    {
        // Pass-through to Util.GetTimeString.
        return Util.GetTimeString(unix_time);
    }

    //procedure:SetAnimator(math,something)
    public static void SetAnimator(string ctl_name, Transform trans, string path)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("GetTrans trans null");
        }
        else
        {
            // Adds an Animator and assigns the controller loaded from "animation/" plus the given
            // name; a failed load leaves the controller null.
            Animator animator = trans.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = ResourceManager.Load("animation/" + ctl_name) as RuntimeAnimatorController;
        }
    }
    /// <summary>
    /// 设置动画过度标记，返回能用于延时的float持续时间，如果存在过边，时间+过变时间
    /// 经常进入的警告
    /// 过边也是情缘的，
    /// 共性问题！trigger_name和说需要添加播放过程中结束过程的handler，不好
    /// </summary>
    /// <param name="param_name"></param>
    /// <param name="trans"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public static float SetAnimatorTrigger( string param_name, Transform trans, string path = null)
    {
        // Fires the trigger if the controller has a parameter of that name and returns 0;
        // otherwise plays the state of that name on layer 0 from its start and returns the
        // matching clip's length divided by its speed. A 2 second clip at speed 0.5 returns 4.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("GetTrans trans null");
        }
        else
        {
            // Trimming both sides keeps stray spaces in the caller's name or the asset names from
            // breaking the match.
            param_name = param_name.Trim();
            Animator animator = trans.gameObject.GetComponent<Animator>();
            if (animator == null || animator.runtimeAnimatorController == null)
            {
                ReportError("GetComponent Animator null");
            }
            else
            {
                AnimatorControllerParameter[] paras = animator.parameters;
                foreach (var item in paras)
                {
                    if (item.name.Trim().Equals(param_name))
                    {
                        animator.SetTrigger(param_name);
                        return 0f;
                    }
                }
                // This relies on the state and its clip sharing the name; with no matching clip
                // the returned time is 0.
                animator.Play(param_name, 0, 0);
                float duration = 0;
                float speed = 1;
                foreach (var item in animator.runtimeAnimatorController.animationClips)
                {
                    if (item.name.Trim().Equals(param_name))
                    {
                        duration = item.length;
                        speed = GetAnimatorStateSpeed(animator, item.name.Trim());
                        break;
                    }
                }
                // A speed of 0 would divide by zero, so the raw length is returned instead.
                if (speed != 0)
                {
                    duration = duration / speed;
                }
                return duration;
            }
        }
        return 0f;
    }

    /// <summary>
    /// Reads a float parameter named "&lt;state&gt;_speed", such as "open_speed"; without one the
    /// speed is 1.
    /// </summary>
    public static float GetAnimatorStateSpeed(Animator anim, string stateName)
    {
        float speedStandard = 1;
        AnimatorControllerParameter[] paras = anim.parameters;
        foreach (var item in paras)
        {
            if (item.name.Trim().Equals(stateName + "_speed"))
            {
                speedStandard = anim.GetFloat(stateName + "_speed");
                break;
            }
        }
        return speedStandard;
    }

    /// <summary>
    /// Restarts each animator's current layer-0 state at the normalized time progress (0 start, 1
    /// end); with include_children only active animators are found, and none found is not reported.
    /// </summary>
    public static void SetAnimationProgress(float progress, bool include_children, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("setProgress trans null");
        }
        else
        {
            if (include_children)
            {
                Animator[] anims = trans.GetComponentsInChildren<Animator>();
                for (int i = 0; i < anims.Length; ++i)
                {
                    var animStateInfo = anims[i].GetCurrentAnimatorStateInfo(0);
                    // The full path hash of the current state is what Play receives, despite the
                    // variable's name.
                    int ShortNameHash = animStateInfo.fullPathHash;
                    anims[i].Play(ShortNameHash, 0, progress);
                }
            }
            else
            {
                Animator anim = trans.GetComponent<Animator>();
                if (anim == null)
                {
                    ReportError("SetAnimationProgress Animator null");
                    return;
                }
                var animStateInfo = anim.GetCurrentAnimatorStateInfo(0);
                int ShortNameHash = animStateInfo.fullPathHash;
                anim.Play(ShortNameHash, 0, progress);
            }
        }
    }

    //设置碰撞检测体 model target都是UISketch
    public static void SetCanRotate(Transform collider_trans, Transform target)
    {
        // The collider node gets a ModelController, reused if present, which is reset before the
        // target model is attached.
        if (collider_trans == null)
        {
            ReportError("GetTrans Trans null");
        }
        else
        {
            Collider collider = collider_trans.GetComponent<Collider>();
            if (collider == null)
            {
                ReportError("GetComponent Collider null");
            }
            else
            {
                ModelController mc = collider_trans.GetComponent<ModelController>();
                if (mc == null)
                {
                    mc = collider_trans.gameObject.AddComponent<ModelController>();
                }
                mc.Reset();
                mc.SetModel(target, false);
            }
        }
    }

    //调整素描框 UISketch
    public static void AdjustSketch(Transform trans, Transform top_left, Transform bottom_right)
    {
        // Scales relative to a base width of 512 by the marker spread divided by half of it:
        // markers 512 apart give a factor of 2. The current scale is multiplied, so repeated calls
        // compound.
        const float base_width = 512f;
        Vector3 dicision = bottom_right.localPosition - top_left.localPosition;
        float target_w = Mathf.Abs(dicision.x);
        float scale_k = target_w / (base_width / 2);
        trans.localScale = trans.localScale * scale_k;
    }


    //调整模型位置大小方向 UISketch
    public static void AdjustModel(Transform model, Transform top_left, Transform bottom_right, Transform[] move_trans_list = null)
    {
        // Scales, turns and positions a model between two markers; the scale multiplies the
        // current one and Rotate is relative, so each call scales and turns again.
        Collider collider = model.GetComponent<Collider>();
        if (collider == null)
        {
            ReportError("GetComponent Collider null");
        }
        else
        {
            const float base_width = 1.47f;
            Vector3 dicision = bottom_right.localPosition - top_left.localPosition;
            float target_w = Mathf.Abs(dicision.x);

            //调整模型大小
            float scale_k = target_w / base_width;
            model.localScale = model.localScale * scale_k;

            model.Rotate(12, 180, 0);//面向屏幕归正 之后需要调整头像位置    
            //调整模型在背景的合适位置
            int z_depth = (int)(model.localScale.x / 500) + 1;
            model.localPosition = new Vector3(0,0, -500* z_depth);

            //调整特效显示的正确性
            ParticleSystem[] particles = model.GetComponentsInChildren<ParticleSystem>();
            // Each particle renderer and any "Plane_model" renderer get sorting order 1000 so they
            // draw in the same order.
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].GetComponent<Renderer>().sortingOrder = 1000;
            }
            Transform plane = FindTrans(model, "Plane_model");
            if (plane != null)
            {
                Renderer render = plane.GetComponent<Renderer>();
                if (render != null)
                {
                    render.sortingOrder = 1000;
                }
            }

            //调整特效粒子系统参数
            float ratio = model.lossyScale.x / 1.0f;
            ScaleParticles(ratio, model);

            if (move_trans_list != null)
            {
                for (int i = 0; i < move_trans_list.Length; ++i)
                {
                    Vector3 local_pos = move_trans_list[i].localPosition;
                    // Listed transforms keep x and y but move to twice the model's depth, -1000
                    // per step of z_depth.
                    move_trans_list[i].localPosition = new Vector3(local_pos.x, local_pos.y, -1000 * z_depth);
                }
            }

        }

    }
    //粒子系统缩放
    public static void ScaleParticles(float scale_ratio, Transform trans, string path = null)
    {

        // Multiplies the size, speed, gravity, velocity and force curves, stretch renderer scales,
        // and the shape's angle, radius, box and length of every active particle system by the
        // ratio, then clears live particles so only new ones use it.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("ScaleParticles trans null");
        }
        else
        {
            ParticleSystem[] particles = trans.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                ParticleSystem particleSystem = particles[i];
                // The module structs act as handles to the system, so writing through this local
                // copy changes the particle system itself.
                var main = particleSystem.main;


                // MinMaxCurve is a value type, so each curve is copied, scaled by ref and then
                // assigned back.
                ParticleSystem.MinMaxCurve tempSize = particleSystem.main.startSize;
                ScaleMinMaxCurve(ref tempSize, scale_ratio);
                ParticleSystem.MinMaxCurve tempSpeed = particleSystem.main.startSpeed;
                ScaleMinMaxCurve(ref tempSpeed, scale_ratio);
                ParticleSystem.MinMaxCurve tempGravity = particleSystem.main.gravityModifier;
                ScaleMinMaxCurve(ref tempGravity, scale_ratio);

                main.startSize = tempSize;
                main.startSpeed = tempSpeed;
                main.gravityModifier = tempGravity;


                ParticleSystem.VelocityOverLifetimeModule velocityOverLifetimeModule = particleSystem.velocityOverLifetime;

                ParticleSystem.MinMaxCurve tempX = velocityOverLifetimeModule.x;
                ParticleSystem.MinMaxCurve tempY = velocityOverLifetimeModule.y;
                ParticleSystem.MinMaxCurve tempZ = velocityOverLifetimeModule.z;

                ScaleMinMaxCurve(ref tempX, scale_ratio);
                ScaleMinMaxCurve(ref tempY, scale_ratio);
                ScaleMinMaxCurve(ref tempZ, scale_ratio);

                velocityOverLifetimeModule.x = tempX;
                velocityOverLifetimeModule.y = tempY;
                velocityOverLifetimeModule.z = tempZ;

                ParticleSystem.ForceOverLifetimeModule forceOverLifetimeModule = particleSystem.forceOverLifetime;
                tempX = forceOverLifetimeModule.x;
                tempY = forceOverLifetimeModule.y;
                tempZ = forceOverLifetimeModule.z;

                ScaleMinMaxCurve(ref tempX, scale_ratio);
                ScaleMinMaxCurve(ref tempY, scale_ratio);
                ScaleMinMaxCurve(ref tempZ, scale_ratio);

                forceOverLifetimeModule.x = tempX;
                forceOverLifetimeModule.y = tempY;
                forceOverLifetimeModule.z = tempZ;



                ParticleSystemRenderer rend = particleSystem.GetComponent<ParticleSystemRenderer>();
                // Only stretched particles use the length, camera velocity and velocity scales, so
                // other render modes are skipped.
                if (rend != null && rend.renderMode == ParticleSystemRenderMode.Stretch)
                {
                    rend.lengthScale *= scale_ratio;
                    rend.cameraVelocityScale *= scale_ratio;
                    rend.velocityScale *= scale_ratio;
                }
                ParticleSystem.ShapeModule shapeModule = particleSystem.shape;
                // The cone angle is multiplied by the same ratio as the distances.
                shapeModule.angle *= scale_ratio;
                shapeModule.radius *= scale_ratio;
                shapeModule.box *= scale_ratio;
                shapeModule.length *= scale_ratio;
                particleSystem.Clear();
            }
        }
    }
    /// <summary>
    /// Scales a curve according to its mode: a constant 2 with a ratio of 1.5 becomes 3; two
    /// constants 1 and 3 with a ratio of 2 become 2 and 6; curves change only through their
    /// multiplier.
    /// </summary>
    private static void ScaleMinMaxCurve(ref ParticleSystem.MinMaxCurve value, float scale_ratio)
    {
        if (value.mode == ParticleSystemCurveMode.Constant)
        {
            value.constant *= scale_ratio;
        }
        else if (value.mode == ParticleSystemCurveMode.Curve)
        {
            value.curveMultiplier *= scale_ratio;
        }
        else if (value.mode == ParticleSystemCurveMode.TwoCurves)
        {
            value.curveMultiplier *= scale_ratio;
        }
        else if (value.mode == ParticleSystemCurveMode.TwoConstants)
        {
            value.constantMin *= scale_ratio;
            value.constantMax *= scale_ratio;
        }
    }
    /// <summary>
    /// Null sprites are reported and null is returned; otherwise the DOTween color tween is
    /// returned.
    /// </summary>
    public static Tweener DOColor(SpriteRenderer sp, Color color, float duration)
    {
        if (sp == null)
        {
            ReportError("DOColor sp is null");
            return null;
        }
        return sp.DOColor(color, duration);
    }

    public static Tweener DOFade(SpriteRenderer sp, float alpha, float duration, bool restart)
    {
        if (sp == null)
        {
            ReportError("DOFade sp is null");
            return null;
        }
        // With restart, the sprite's color is set before the alpha tween starts.
        if (restart)
        {
            sp.color = new Color(255, 255, 255, 0);
        }
        return sp.DOFade(alpha, duration);
    }
    //设置float（）类型
    public static Tweener TweenMaterialFloat(Transform trans, string property_name,float value, float duration = 1f)
    {
        // Tweens the float property on the material of the first active renderer in the subtree,
        // root included; Renderer.material gives that renderer its own material instance.
        if(trans == null)
        {
            ReportError("TweenMaterialFloat trans null");
        }
        else
        {
            Renderer renderer = trans.GetComponentInChildren<Renderer>();
            Material material = renderer != null ? renderer.material : null;
            if(material == null)
            {
                ReportError("TweenMaterialFloat material null");
            }
            else
            {
                return material.DOFloat(value, property_name, duration);
            }
        }
        return null;
    }

    //同TweenMaterialFloat一样只不过这个方法会把所有Renderer材质的属性值设置为value
    public static List<Tweener> TweenAllMaterialFloat(Transform trans, string property_name, float value, float duration = 1f)
    {
        // Checks sharedMaterial first, which creates no instance, so only renderers whose material
        // has the property get an instanced material and a tween.
        List<Tweener> tweenerList = new List<Tweener>();
        Renderer[] renderer = trans.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderer.Length; i++)
        {
            if (renderer[i].sharedMaterial != null && renderer[i].sharedMaterial.HasProperty(property_name))
            {
                Material material = renderer[i].material;
                //using ResMgr shader.find会unload by ResMgr 
                if (material != null)
                {
                    tweenerList.Add(material.DOFloat(value, property_name, duration));
                }
            }
        }

        return tweenerList;
    }


    //设置sort layer
    public static void SetSortLayer(Transform trans, string layer)
    {
        // Includes inactive renderers.
        Renderer[] rs = trans.GetComponentsInChildren<Renderer>(true);
        for (int i = 0, max = rs.Length; i < max; i++)
        {
            rs[i].sortingLayerName = layer;
        }
    }

    //设置UIPanelSortingLayerId
    public static void SetUIPanelSortingLayerId(int sorting_layer_id, Transform trans, string path)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetUIPanelSortingLayerId trans null");
            return;
        }
        // Only a UIPanel on the node is changed; without one nothing happens.
        UIPanel panel = trans.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.sortingLayerId = sorting_layer_id;
        }
    }



    //设置sortOrder
    public static void SetSortOrder(Transform trans, int order)
    {
        // Writes the sorting order on all renderers and all NGUI panels in the subtree, inactive
        // ones included, so both draw at the same order.
        Renderer[] rs = trans.GetComponentsInChildren<Renderer>(true);
        for (int i = 0, max = rs.Length; i < max; i++)
        {
            rs[i].sortingOrder = order;
        }
        UIPanel[] panels = trans.GetComponentsInChildren<UIPanel>(true);
        for (int i = 0, max = panels.Length; i < max; i++)
        {
            panels[i].sortingOrder = order;
        }
    }

    //按照UIROOT缩放比率 applied for all particles，if children is empty ,trans = thisself
    public static void AdaptParticles(Transform trans, string path = null)
    {
        // Shrinks particle start size by the UIRoot's active-to-manual height ratio: an active
        // height of 1500 over a manual height of 1334 gives 1.124, so a size of 1 becomes 0.889.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("AdaptParticles trans null");
            return;
        }
        UIRoot root = trans.GetComponentInParent<UIRoot>();
        if (root != null)
        {
            ParticleSystem[] particles = trans.GetComponentsInChildren<ParticleSystem>(true);
            float ratio = (float)root.activeHeight / (float)root.manualHeight;

            for (int i = 0, max = particles.Length; i < max; ++i)
            {
                ParticleSystem pt = particles[i];
                if (pt != null)
                {
                    // Each call divides again, so repeated calls keep shrinking; every system is
                    // then played.
                    pt.startSize = pt.startSize / ratio;
                    pt.Play();
                }
            }
        }
    }

    public static void StopAllParticles(Transform trans, string path = null)
    {
        // Stop then Clear halts emission and removes particles already alive; inactive systems are
        // not found.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("StopAllParticles trans null");
            return;
        }
        ParticleSystem[] paricles = trans.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < paricles.Length; ++i) {
            paricles[i].Stop();
            paricles[i].Clear();
        }
    }

    //progress for particle （delay,lifetime,complete） duration=stardelay+ lifetime + complete
    public static void SetParticleProgress(float progress, Transform trans, string path = null)
    {
        // Jumps every particle system, inactive ones included, to a fraction of its duration:
        // progress 0.5 with duration 4 simulates 2 seconds.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("StopAllParticles trans null");
            return;
        }
        ParticleSystem[] paricles = trans.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var pt in paricles)
        {
            // The start delay is zeroed first so the simulated time is not spent waiting for the
            // delay.
            pt.startDelay = 0;
            float duration = pt.duration;
            pt.Simulate(progress * duration);
            pt.Play();
        }
    }

    //内地马甲包修改uid（登陆是sdk默认最后登陆的账号）
    public static void SetUid(int uid)
    {
        // Stores the uid under the quick-login config field, then broadcasts a reload.
        ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(uid));
        Reload();
    }

    //修改text间距
    public static void SetTextSpace(int x, int y, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("Text trans null");
        }
        else
        {
            // Sets the horizontal and vertical character spacing on the label.
            UILabel lbl = trans.GetComponent<UILabel>();
            if (lbl == null)
            {
                ReportError("Text lbl null");
            }
            else
            {
                lbl.spacingX = x;
                lbl.spacingY = y;
            }
        }
    }
    //是否包含pattern
    public static bool StringContains(string str, string pattern)
    {
        // Contains compares ordinally: "Abc" with pattern "ab" returns false.
        if (str.Contains(pattern))
        {
            return true;
        }
        return false;
    }

    //替换old为new
    public static string StringReplace(string str, string old_str, string new_str)
    {
        // Every occurrence is replaced in a new string; str itself stays as it was.
        string result = str.Replace(old_str, new_str);
        return result;
    }


    //获取窗口物体的渲染深度
    public static int GetWidgetDepth(Transform trans, string path)
    {
        // Returns 0 when the node or widget is missing, which is also a valid depth.
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("trans null");
        }
        else
        {
            UIWidget wid = trans.GetComponent<UIWidget>();
            if (wid != null)
            {
                return wid.depth;
            }
        }
        return 0;
    }

    //draggable 摄像机
    public static UIDraggableCamera GetDraggableCamera(Transform trans)
    {
        // Finds the first active UIDraggableCamera in the subtree, root included, or null.
        UIDraggableCamera drag = trans.GetComponentInChildren<UIDraggableCamera>();
        return drag;
    }

    /// <summary>
    /// SetDungeonSelected compares its int argument against these values.
    /// </summary>
    public enum DungeonSelectStatus
    {
        None = 0,
        ConstantOn = 1,
        Flash = 2,
    }
    /// <summary>
    /// Channel values out of 255 are scaled to Unity's 0 to 1 range; alpha defaults to 1.
    /// </summary>
    static Color SelectColor = new Color(1.0f, 206 / 255.0f, 35 / 255.0f);
     /// <summary>
     /// White with zero alpha, used as the flash end color.
     /// </summary>
     static Color EndColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    /// <summary>
    /// Opens or closes a drop list by setting the grandparent's container margin to the list height
    /// plus the borders of its "bg_sp". A height of 200 with borders of 10 and 10 gives 220, or
    /// -220 when closing.
    /// </summary>
    public static void SetPopListAnimate(Transform drop_list, bool drop_down)
    {
        Transform item_node = drop_list.parent.parent;
        if (item_node != null)
        {
            Transform spBgTrans = item_node.Find("bg_sp");
            if (spBgTrans != null)
            {
                RenderContainer rc = spBgTrans.GetComponent<RenderContainer>();
                float height = drop_list.GetComponent<RenderContainer>().m_size.y + rc.m_border.z + rc.m_border.w;
                item_node.GetComponent<RenderContainer>().m_margin.y = drop_down ? height : -height;
            }
        }
        // The great-grandparent is squashed to half height and springs back to full size over 0.4
        // seconds.
        Transform item2_node = drop_list.parent.parent.parent;
        if (item2_node != null)
        {
            item2_node.localScale = new Vector3(1, 0.5f, 1);
            item2_node.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Simpler variant: the margin is half the grandparent's own container height, so a height of
    /// 300 gives 150 open and -150 closed.
    /// </summary>
    public static void SetAimLayoutPopListAnimate(Transform drop_list, bool drop_down) {
        Transform item_node = drop_list.parent.parent;
        if(item_node != null) {
            RenderContainer rc = item_node.GetComponent<RenderContainer>();
            rc.m_margin.y = drop_down ? rc.m_size.y / 2 : -rc.m_size.y / 2;
        }
        Transform item2_node = drop_list.parent.parent.parent;
        if (item2_node != null) {
            item2_node.localScale = new Vector3(1, 0.5f, 1);
            item2_node.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// One material object is assigned to every matched UITexture and Renderer, so they share it;
    /// targets whose shader already has the material's shader name are skipped.
    /// </summary>
    private static void SetMaterial(Material material, Transform trans, bool include_children)
    {

        string shader_name = material.shader.name;
        UITexture[] ts;
        if (include_children)
        {
            ts = trans.GetComponentsInChildren<UITexture>();
        }
        else
        {
            ts = new UITexture[] { trans.GetComponent<UITexture>() };
        }
        for (int i = 0; i < ts.Length; i++)
        {
            var v = ts[i];
            if (v != null)
            {
                // A UITexture is replaced when its material's shader or its own shader differs by
                // name.
                if ((v.material != null && !v.material.shader.name.Equals(shader_name)) || !v.shader.name.Equals(shader_name))
                {
                    v.material = material;
                }
            }
        }

        Renderer[] ms;
        if (include_children)
        {
            ms = trans.GetComponentsInChildren<Renderer>();
        }
        else
        {
            ms = new Renderer[] { trans.GetComponent<Renderer>() };
        }

        for (int i = 0; i < ms.Length; i++)
        {
            var m = ms[i];
            if (m != null)
            {
                // A renderer is replaced only if it has a material whose shader name differs.
                if (m.material != null && !m.material.shader.name.Equals(shader_name))
                {
                    m.material = material;
                }
            }
        }


    }
    /// <summary>
    /// The material loads through ResMgr with a callback, which may run later; a null result leaves
    /// the targets unchanged.
    /// </summary>
    public static void SetMaterial(string mat_name, Transform trans, string path = null, bool include_children = false)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetShader trans null");
        }
        else
        {
            ResMgr.LoadObject(mat_name, delegate (object obj)
            {
                if (obj != null)
                {
                    Material material = (Material)obj;
                    SetMaterial(material, trans, include_children);
                }
            });
        }
    }

    public static void SetBtnGray(Transform root_trans, bool set)
    {
        // Every RestoreGrayColor in the active subtree is grayed or reset together.
        RestoreGrayColor[] urs = root_trans.GetComponentsInChildren<RestoreGrayColor>();
        if (set)
        {
            foreach (var ur in urs)
            {
                ur.SetGray();
            }
        }
        else
        {
            foreach (var ur in urs)
            {
                ur.Reset();
            }
        }
    }

    /// <summary>
    /// Builds a fresh material from the found shader on every call and shares it across the matched
    /// targets.
    /// </summary>
    public static void SetShader(string shader_name, Transform trans, string path = null, bool include_children = false)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("SetShader trans null");
        }
        else
        {
            Shader shader = Shader.Find(shader_name);
            if (shader != null)
            {
                Material material = new Material(shader);
                SetMaterial(material, trans, include_children);
            }
            else
            {
                ReportError("SetShader Shader null");
            }
        }
    }


    public static void PlayLightSweep(Transform trans, float delay=0f, float interval=1f, float loop=1f, float direction = 45f, float cover_time = 0f)
    {
        if (trans == null)
        {
            ReportError("PlayLightSweep trans null");
        }
        else
        {
            UITexture texture = trans.GetComponent<UITexture>();
            if (texture == null)
            {
                ReportError("PlayLightSweep UITexture null");
            }
            else
            {
                // Uses SetShader on this node only, then sets the sweep parameters on the
                // texture's material.
                SetShader("Unlit/Light Sweep", trans);
                Material material = texture.material;
                // The direction is converted to a unit vector: 45 degrees gives (0.707,0.707), 90
                // gives (0,1).
                float dir_radius = direction * Mathf.Deg2Rad;
                material.SetFloat("_FlashDelayTime", delay);
                material.SetFloat("_IntervalTime", interval);
                material.SetFloat("_FlashLoop", loop);
                material.SetFloat("_StartTime", Time.timeSinceLevelLoad);
                material.SetFloat("_FlashDirX", Mathf.Cos(dir_radius));
                material.SetFloat("_FlashDirY", Mathf.Sin(dir_radius));
                material.SetFloat("_LightCoverTime", cover_time);
                // The sweep's start time is taken from the time since the level loaded, and the
                // texture is then sent OnEnable.
                texture.SendMessage("OnEnable");
            }
        }
    }

    //副本 设置列表状态
    public static void SetDungeonLockStatus(Transform obj, bool is_lock)
    {
        // Locking switches every mesh renderer to the gray shader and sets _IsGray to 1; unlocking
        // switches back to the diffuse shader without touching _IsGray.
        MeshRenderer[] renders = obj.GetComponentsInChildren<MeshRenderer>();
        Shader shader = Shader.Find(is_lock?"Eff/MainTex-Gray":"Legacy Shaders/Diffuse");
        for (int i = 0; i < renders.Length; ++i)
        {
            var render = renders[i];
            render.material.shader = shader;
            if (is_lock)
            {
                render.material.SetInt("_IsGray", 1);
            }
        }
    }

    //设置副本选中状态
    public static void SetDungeonSelected(Transform obj, int status)
    {
        // ConstantOn and Flash reinit the materials first; any other status value, 0 included,
        // turns the highlight off.
        HighlightableObject flashObj = obj.GetComponent<HighlightableObject>();
        
        if (status == (int)JALVERIO.DungeonSelectStatus.ConstantOn)
        {
            flashObj.ReinitMaterials();
            flashObj.ConstantOn(SelectColor);
        }
        else if (status == (int)JALVERIO.DungeonSelectStatus.Flash)
        {
            flashObj.ReinitMaterials();
            flashObj.FlashingOn(SelectColor, EndColor, 0.5f);
        }
        else
        {
            flashObj.Off();
        }
    }
    /// <summary>
    /// Casts a ray through the screen point and returns its hit; when nothing is hit the result is
    /// the zero vector, which looks the same as a real hit at the origin.
    /// </summary>
    public static Vector3 GetRayCastPoint(Camera cam, Vector2 screen_point) {
        Ray ray = cam.ScreenPointToRay(screen_point);
        RaycastHit hit;
        Physics.Raycast(ray, out hit);
        return hit.point;
    }

    /// <summary>
    /// Returns the label's processed text.
    /// </summary>
    public static string GetUILabelProcessedText(Transform trans, string path = null) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("GetUILabelProcessedText Get trans null");
            return null;
        }
        UILabel label = trans.GetComponent<UILabel>();
        return label.processedText;
    }
    /// <summary>
    /// Tweens the panel's alpha via a getter and setter pair; null is returned when the node is
    /// missing.
    /// </summary>
    public static Tween TweenPanelAlpha(float end_value, float duration, Transform trans, string path = null) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("TweenPanelAlpha trans null");
        } else {
            UIPanel panel = trans.GetComponent<UIPanel>();
            return DOTween.To(() => panel.alpha, x => panel.alpha = x, end_value, duration);
        }
        return null;
    }

    /// <summary>
    /// Switches the texture to filled drawing; nodes without a UITexture are skipped.
    /// </summary>
    public static void SetTextureTypeFilled(Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetTextureTypeFilled trans null");
        } else {
            UITexture sprite = trans.GetComponent<UITexture>();
            if (sprite != null)
                sprite.type = UIBasicSprite.Type.Filled;
        }
    }

    /// <summary>
    /// Radial fill is set here but has no visible effect until the type is Filled.
    /// </summary>
    public static void SetTextureFillDirRadial360(Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetTextureFillDirRadial360 trans null");
        } else {
            UITexture sprite = trans.GetComponent<UITexture>();
            if (sprite != null)
                sprite.fillDirection = UIBasicSprite.FillDirection.Radial360;
        }
    }

    /// <summary>
    /// Vertical fill direction; as above, it needs the Filled type.
    /// </summary>
    public static void SetTextureFillDirVertical(Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetTextureVertical trans null");
        } else {
            UITexture sprite = trans.GetComponent<UITexture>();
            if (sprite != null)
                sprite.fillDirection = UIBasicSprite.FillDirection.Vertical;
        }
    }

    /// <summary>
    /// Sets the start amount and inverted fill at once, then tweens the fill to endValue; the type
    /// is set to Filled on each step, so it applies from the first update. The tween is not
    /// returned.
    /// </summary>
    public static void ShowTextureFillAmountAnimation(Transform trans, string path, float startValue, float endValue, float time)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("ShowTextureFillAmountAnimation trans null");
        }
        else
        {
            UITexture uiTexture = trans.GetComponent<UITexture>();
            uiTexture.fillAmount = startValue;
            uiTexture.invert = true;
            DOTween.To(() => uiTexture.fillAmount, x => {
                uiTexture.type = UIBasicSprite.Type.Filled;
                uiTexture.fillAmount = x;
            }, endValue, time);
        }  
    }

    public static void SetTextureFillAmount(float amount, Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetTextureFillAmount trans null");
        } else {
            // Sets the fill amount; a node without a UITexture is skipped.
            UITexture sprite = trans.GetComponent<UITexture>();
            if (sprite != null)
                sprite.fillAmount = amount;
        }
    }

    public static void SetTextureInvertFill(bool invert, Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetTextureInvertFill trans null");
        } else {
            // Inverts the fill; a node without a UITexture is skipped.
            UITexture sprite = trans.GetComponent<UITexture>();
            if (sprite != null)
                sprite.invert = invert;
        }
    }

    /// <summary>
    /// The material loads through ResMgr and is assigned in the callback, possibly after this call
    /// returns.
    /// </summary>
    public static void SetTextureMaterial(string mat_name, Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetTextureMaterial trans null");
        } else {
            UITexture texture = trans.GetComponent<UITexture>();
            if (texture != null) {
                ResMgr.LoadObject(mat_name, delegate (object obj) {
                    texture.material = (Material)obj;
                });
            }
        }
    }

    public static void SetMeshRenderMaterial(Material mat, Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetMeshRenderMaterial trans null");
        } else {
            // Assigns the given material to the node's MeshRenderer; a missing renderer is
            // skipped.
            MeshRenderer mr = trans.GetComponent<MeshRenderer>();
            if (mr != null) {
                mr.material = mat;
            }
        }
    }

    /// <summary>
    /// Returns the DOTween shake of the resolved node, or null when it is missing.
    /// </summary>
    public static Tweener DOShakePosition(float duration, Vector3 strength, int vibrato, Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("DOShakePosition trans null");
        } else {
            return trans.DOShakePosition(duration, strength, vibrato);
        }
        return null;
    }

    /// <summary>
    /// Builds a render tree from trans, marks it dirty and updates the UI, in that order; the
    /// update needs the dirty mark to rebuild.
    /// </summary>
    public static void UpdateView(Transform trans) {
        //这个方法有检验是否有变化，没有变化就不会更新
        SymeRa.Xml2Prefab.RenderTree tree = SymeRa.Xml2Prefab.RenderUtil.GenerateRenderTree(trans);
        SymeRa.Xml2Prefab.RenderUtil.SetRenderTreeDirty(tree);
        SymeRa.Xml2Prefab.RenderUtil.UpdateUI(tree, true);
    }
    /// <summary>
    /// Toggles bold while keeping italic: Italic with bold true becomes BoldAndItalic, and Bold
    /// with bold false becomes Normal.
    /// </summary>
    public static void SetTextBold(bool bold, Transform trans, string path = null) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetTextBold trans null");
        } else {
            UILabel lbl = trans.GetComponent<UILabel>();
            if (lbl == null) {
                ReportError("SetTextBold UILabel null");
            } else {
                switch (lbl.fontStyle) {
                    case FontStyle.Italic:
                    case FontStyle.BoldAndItalic:
                        if(bold) {
                            lbl.fontStyle = FontStyle.BoldAndItalic;
                        } else {
                            lbl.fontStyle = FontStyle.Italic;
                        }
                        break;
                    default:
                        if (bold) {
                            lbl.fontStyle = FontStyle.Bold;
                        } else {
                            lbl.fontStyle = FontStyle.Normal;

                        }
                        break;
                }
            }
        }
    }

    //设置动画曲线
    //time 浮点数组(xml中指定关键帧持续时间啥的，需要修改NGUI源码才能获取) 
    //value 浮点数组(插入的关键帧对应的值，用来描述这阶段动画曲线)
    //in_tangent 浮点数组(插入的关键帧入切线)
    //out_tangent 浮点数组(插入的关键帧出切线)
    public static void SetUITweenerAnimationCurve(UITweener tweener, float[] time, float[] value, float[] in_tangent, float[] out_tangent) {
        // Parallel arrays; the keyframe count comes from time, so the other three must be at least
        // as long.
        Keyframe[] keyFrame = new Keyframe[time.Length];
        for (var i=0; i<time.Length; ++i) {
            keyFrame[i] = new Keyframe(time[i], value[i], in_tangent[i], out_tangent[i]);
        }
        tweener.animationCurve = new AnimationCurve(keyFrame);
    }

    /// <summary>
    /// The starting color is set at once, then the label's outline or shadow color tweens to the
    /// target.
    /// </summary>
    public static Tweener TweenLabelEffectColor(Color from_color, Color to_color, float duration, Transform trans, string path = null) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("TweenLabelEffectColor trans null");
        } else {
            UILabel label = trans.GetComponent<UILabel>();
            if (label == null) {
                ReportError("TweenLabelEffectColor UILabel null");
            } else {
                label.effectColor = from_color;
                Tweener tweener = DOTween.To(() => label.effectColor, x => label.effectColor = x, to_color, duration);
                return tweener;
            }
        }
        return null;
    }
    /// <summary>
    /// Both colors are parsed by ColorUtility, so "#FF0000" gives red; the start color is applied
    /// before the tween begins.
    /// </summary>
    public static Tweener TweenLabelColor(string from_color, string to_color, float duration, Transform trans, string path = null) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("TweenLabelEffectColor trans null");
        } else {
            UILabel label = trans.GetComponent<UILabel>();
            if (label == null) {
                ReportError("TweenLabelEffectColor UILabel null");
            } else {
                Color from_c = new Color();
                ColorUtility.TryParseHtmlString(from_color, out from_c);
                Color to_c = new Color();
                ColorUtility.TryParseHtmlString(to_color, out to_c);
                label.color = from_c;
                Tweener tweener = DOTween.To(() => label.color, x => label.color = x, to_c, duration);
                return tweener;
            }
        }
        return null;
    }
    
    /// <summary>
    /// mask is a layer index turned into a single bit: 5 gives 32, so each active light in the
    /// subtree lights only that layer.
    /// </summary>
    public static void SetLightCullingMask(int mask, Transform trans, string path) {
        trans = GetTrans(trans, path);
        if (trans == null) {
            ReportError("SetLightCullingMask trans null");
        } else {
            Light[] lights = trans.GetComponentsInChildren<Light>();
            if(lights != null) {
                for(int i=0, imax=lights.Length; i<imax; ++i) {
                    lights[i].cullingMask = 1<<mask;
                }
            }
        }
    }

    /// <summary>
    /// Finds the active object named "UI_root" and sets its UIRoot's manual size; without it
    /// nothing changes.
    /// </summary>
    public static void SetUIRootSize(int width, int height)
    {
        GameObject ui_roto = GameObject.Find("UI_root");
        if (ui_roto != null)
        {
            UIRoot root = ui_roto.GetComponent<UIRoot>();
            if (root != null)
            {
                root.manualHeight = height;
                root.manualWidth = width;
            }
        }
    }

    /// <summary>
    /// Puts the manual size back to 750 by 1334.
    /// </summary>
    public static void ResetUIRootSize()
    {
        GameObject ui_roto = GameObject.Find("UI_root");
        if (ui_roto != null)
        {
            UIRoot root = ui_roto.GetComponent<UIRoot>();
            if (root != null)
            {
                root.manualHeight = 1334;
                root.manualWidth = 750;
            }
        }
    }  

    /// <summary>
    /// A missing node or camera is skipped without any report.
    /// </summary>
    public static void SetCameraDepth(int depth, Transform trans, string path)
    {
        Transform temp_trans = GetTrans(trans, path);
        if (temp_trans != null)
        {
            Camera cam = temp_trans.GetComponent<Camera>();
            if (cam != null)
            {
                cam.depth = depth;
            }
        }
    } 

    /// <summary>
    /// The corners are always assigned; the source camera changes only when its node is found.
    /// </summary>
    public static void SetLYViewPortRect(Transform src_camera_root_trans, string src_camera_path, Transform top_left, Transform bottom_right, Transform trans, string path)
    {
        Transform temp_trans = GetTrans(trans, path);
        if (temp_trans != null)
        {
            LYViewport viewport = temp_trans.GetComponent<LYViewport>();
            if (viewport != null)
            {
                Transform transform_camera = GetTrans(src_camera_root_trans, src_camera_path);
                if (transform_camera != null)
                {
                    viewport.sourceCamera = transform_camera.GetComponent<Camera>();
                }
                viewport.topLeft = top_left;
                viewport.bottomRight = bottom_right;
            }
        }
    }

    /// <summary>
    /// True when layer 0's current state has the given name; false on a missing node or animator.
    /// </summary>
    public static bool GetAnimatorStateInfo(Transform trans, string path,string state="")
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("GetTrans trans null");
        }
        else
        {
            Animator animator = trans.gameObject.GetComponent<Animator>();
            if (animator == null || animator.runtimeAnimatorController == null)
            {
                ReportError("GetComponent Animator null");
            }
            else
            {
                return animator.GetCurrentAnimatorStateInfo(0).IsName(state);                 
            }
        }
        return false;
    }

    /// <summary>
    /// A null target clears the button's tween target.
    /// </summary>
    public static void SetUIButtonTweenTarget(Transform target, Transform trans, string path)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("GetTrans trans null");
        }
        else
        {
            UIButton button = trans.GetComponent<UIButton>();
            if (button != null)
            {
                button.tweenTarget = target != null ? target.gameObject : null; 
            }
        }
    }

    /// <summary>
    /// Hover and pressed share the same color.
    /// </summary>
    public static void SetUIButtonHoverPressedColor(Color color, Transform trans, string path)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("GetTrans trans null");
        }
        else
        {
            UIButton button = trans.GetComponent<UIButton>();
            if (button != null)
            {
                button.hover = color;
                button.pressed = color;
            }
        }
    }

    /// <summary>
    /// Reuses the node's LYCurveMove or adds one, then starts the move.
    /// </summary>
    public static void StartCurveMove(Transform trans, Vector3[] poss, float duration, Action callback = null)
    {
        LYCurveMove curveMove = trans.GetComponent<LYCurveMove>();
        if (curveMove == null)
        {
            curveMove = trans.gameObject.AddComponent<LYCurveMove>();
        }
        curveMove.Begin(poss, duration, callback);
    }

    /// <summary>
    /// Maps the target's world position to the screen via the scene camera, then back into the
    /// world via the UI camera; the z is then replaced by the given value.
    /// </summary>
    public static void UIFollowTarget(Transform ui_trans, Transform target_trans, float z, Camera ui_camera, Camera scene_camera)
    {
        Vector3 scene_screen = scene_camera.WorldToScreenPoint(target_trans.position);
        Vector3 ui_to_world = ui_camera.ScreenToWorldPoint(scene_screen);
        ui_trans.position = new Vector3(ui_to_world.x, ui_to_world.y, z);
    }

    /// <summary>
    /// Same as above, but the z is taken from z_trans's world position.
    /// </summary>
    public static void UIFollowTarget(Transform ui_trans, Transform target_trans, Transform z_trans, Camera ui_camera, Camera scene_camera)
    {
        Vector3 scene_screen = scene_camera.WorldToScreenPoint(target_trans.position);
        Vector3 ui_to_world = ui_camera.ScreenToWorldPoint(scene_screen);
        ui_trans.position = new Vector3(ui_to_world.x, ui_to_world.y, z_trans.position.z);
    }   

    /// <summary>
    /// Sets the node's local scale; a missing node is skipped without any report.
    /// </summary>
    public static void SetLocalScale(float x, float y, float z, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans != null)
        {
            trans.localScale = new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Raycasts the last and current touches onto the scene, then adjusts the drag delta using the
    /// camera's pitch (x angle) and yaw (y angle). Pitch 45, yaw 0 and delta (2,1,3) give a target
    /// offset of (2,0,4).
    /// </summary>
    public static Vector3 UpdateSceneCameraPosition(Transform camera_trans)
    {
        Camera cam = camera_trans.GetComponent<Camera>();
        SceneCamera scene_camera = camera_trans.GetComponent<SceneCamera>();
        Vector3 pre_point_3d = JALVERIO.GetRayCastPoint(cam, scene_camera.lastTouchPosition);
        Vector3 cur_point_3d = JALVERIO.GetRayCastPoint(cam, scene_camera.curTouchPosition);
        Vector3 delta_pos = pre_point_3d - cur_point_3d;
        // The delta's y over the tangent of the pitch is split by yaw: -sin goes to x and -cos
        // goes to z.
        float forward_len = (delta_pos.y / Mathf.Tan((camera_trans.localRotation.eulerAngles.x) * Mathf.Deg2Rad)) * (-Mathf.Sin((camera_trans.localRotation.eulerAngles.y) * Mathf.Deg2Rad));
        float side_len = (delta_pos.y / Mathf.Tan((camera_trans.localRotation.eulerAngles.x) * Mathf.Deg2Rad)) * (-Mathf.Cos((camera_trans.localRotation.eulerAngles.y) * Mathf.Deg2Rad));
        delta_pos = new Vector3(delta_pos.x - forward_len, delta_pos.y, delta_pos.z - side_len);
        Vector3 v3_target_pos = camera_trans.localPosition + new Vector3(delta_pos.x, 0, delta_pos.z);
        return v3_target_pos;
    }

    public static void SetImg(string img, Transform trans, string path = null)
    {
        trans = GetTrans(trans, path);
        if (trans == null)
        {
            ReportError("Img trans null");
        }
        else
        {
            // A UISprite is tried first, then LYIcon; with neither the miss is reported.
            UISprite img1 = trans.GetComponent<UISprite>();
            if (img1 != null)
            {
                img1.spriteName = img;
            }
            else
            {
                LYIcon lyIcon = trans.GetComponent<LYIcon>();
                if (lyIcon != null)
                {
                    lyIcon.SetIconName(img, false, false);
                }
                else
                {
                    ReportError("component is null");
                }
            }
        }
    }

    public static RaycastHit[] GetRaycastHitList(Camera cam, Vector2 screen_point)
    {
        Ray ray = cam.ScreenPointToRay(screen_point);
        // RaycastAll returns every hit along the ray, not sorted by distance.
        RaycastHit[] hitList = Physics.RaycastAll(ray);
        return hitList;
    }

    /// <summary>
    /// The JSON is parsed once, then applied to each renderer:
    /// {"floatValues":[{"key":"_X","value":1}],"intValues":[...]}.
    /// </summary>
    public static void SetShaderValues(Transform trans, string json, bool include_children)
    {
        Renderer[] renderers;
        if (include_children)
        {
            renderers = trans.GetComponentsInChildren<Renderer>(true);
        }
        else
        {
            renderers = new Renderer[] { trans.GetComponent<Renderer>() };
        }
        JSONObject jsonObj = new JSONObject(json);
        for (int i = 0; i < renderers.Length; ++i)
        {
            var renderer = renderers[i];
            if (renderer != null && renderer.material != null)
            {
                Material mat = renderer.material;
                if (jsonObj["floatValues"] != null)
                {
                    for (int j = 0; j < jsonObj["floatValues"].AsArray().Count; j++)
                    {
                        JSONObject floatObj = jsonObj["floatValues"][j];
                        float value = floatObj["value"].AsFloat();
                        string key = floatObj["key"].AsString();
                        // The renderQueue key adds to the current queue: 3000 plus 10 gives 3010,
                        // and each call adds again.
                        if (key.Equals("renderQueue"))
                        {
                            mat.renderQueue = mat.renderQueue + (int)value; 
                        }
                        else
                        {
                            mat.SetFloat(key, value);
                        }
                    }
                }
                if (jsonObj["intValues"] != null)
                {
                    for (int j = 0; j < jsonObj["intValues"].AsArray().Count; j++)
                    {
                        JSONObject floatObj = jsonObj["intValues"][j];
                        int value = floatObj["value"].AsInt();
                        string key = floatObj["key"].AsString();
                        mat.SetInt(key, value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every material whose shader name contains name gets the replacement shader; if that shader
    /// cannot be found the material is left as it is.
    /// </summary>
    public static void ReplaceShader(Transform trans, string name, string replaceShaderName, bool include_children)
    {
        Renderer[] renderers;
        if (include_children)
        {
            renderers = trans.GetComponentsInChildren<Renderer>(true);
        }
        else
        {
            renderers = new Renderer[] { trans.GetComponent<Renderer>() };
        }
        for (int i = 0; i < renderers.Length; ++i)
        {
            var renderer = renderers[i];
            if (renderer != null && renderer.material != null)
            {
                Material mat = renderer.material;
                if (mat.shader.name.Contains(name))
                {
                    Shader shader = Shader.Find(replaceShaderName);
                    if (shader != null)
                    {
                        mat.shader = shader;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides all "UICamera" and "view_camera" nodes below trans; through GetAllTrans,
    /// trans itself and nodes nested inside a match are not included.
    /// </summary>
    public static void HideOrShowView(Transform trans, bool show)
    {
        List<Transform> UIAmeraList = GetAllTrans(trans, "UICamera");
        List<Transform> sceneCameraList = GetAllTrans(trans, "view_camera");
        for (int i = 0; i < UIAmeraList.Count; ++i)
        {
            UIAmeraList[i].gameObject.SetActive(show);
        }

        for (int i = 0; i < sceneCameraList.Count; ++i)
        {
            sceneCameraList[i].gameObject.SetActive(show);
        }
    }
}
