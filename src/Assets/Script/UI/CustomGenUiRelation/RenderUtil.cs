/*
 * Builds a tree that mirrors the RenderContainer components of a Unity transform hierarchy, then
 * lays out and sizes those containers. GenerateRenderTree chooses the root: the transform itself,
 * a "pop_page" child, or a "_page" child split into head, body and foot. InnerGenerateRenderTree
 * recurses from there. UpdateUI walks the tree bottom-up through UpdateContainerUI, and
 * ReplaceContainer re-lays out each dirty or auto-sized node using extend, flow or anchored
 * placement followed by CalculateContainerSize. For head/body/foot pages it also stretches the
 * body, resizes its extend descendants and refreshes scroll view viewports. The shared state is
 * the m_is_dirty flag on each RenderContainer, set by SetRenderTreeDirty and cleared as nodes are
 * replaced.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SymeRa.Xml2Prefab
{
    /// <summary>
    /// Stateless helpers; all members are static and operate on RenderTree nodes and their
    /// RenderContainer components.
    /// </summary>
    public class RenderUtil
    {
        /// <summary>
        /// Returns null and logs an error when no usable container is found. In the "_page" case,
        /// only the head, body and foot children are attached, in that order.
        /// </summary>
        public static RenderTree GenerateRenderTree(Transform root_tran)
        {
            // Stays null when passed as the parent, so the root node always has no m_parent.
            RenderTree tree = null;
            if(root_tran.GetComponent<RenderContainer>() != null)
            {
                tree = InnerGenerateRenderTree(tree, root_tran);
            }
            else
            {   
                // The true flag lets an inactive descendant be chosen; the first match in
                // hierarchy order wins.
                RenderContainer root_rc = root_tran.GetComponentInChildren<RenderContainer>(true);
                // The "pop_page" test must come before the "_page" test, because every "pop_page"
                // name also ends with "_page".
                if(root_rc != null && root_rc.name.EndsWith("pop_page"))
                {
                    tree = InnerGenerateRenderTree(tree, root_rc.transform);
                }
                else if(root_rc != null && root_rc.name.EndsWith("_page"))
                {
                    // The page tree is built by hand so that head, body and foot sit at indices 0,
                    // 1 and 2, the order UpdateUI checks by id.
                    tree = new RenderTree();
                    tree.m_node = root_rc;

                    Transform head_trans = tree.m_node.transform.Find("head");
                    Transform body_trans = tree.m_node.transform.Find("body");
                    Transform foot_trans = tree.m_node.transform.Find("foot");

                    // All three named children are required; otherwise the page node is returned
                    // with no children at all.
                    if(head_trans != null && body_trans != null && foot_trans != null)
                    {
                        tree.m_child_list.Add(InnerGenerateRenderTree(tree, head_trans));
                        tree.m_child_list.Add(InnerGenerateRenderTree(tree, body_trans));
                        tree.m_child_list.Add(InnerGenerateRenderTree(tree, foot_trans));
                    }
                    else
                    {
                        Debug.LogError("[Error]: Check Your UI Window!");
                    }

                }
                else
                    Debug.LogError("[Error]: Check Your Trans RenderContainer!");
            }

            return tree;
        }

        /// <summary>
        /// Precondition: tran carries a RenderContainer, since m_node is dereferenced right away. A
        /// node with m_is_child_ignore becomes a leaf.
        /// </summary>
        private static RenderTree InnerGenerateRenderTree(RenderTree parent_tree, Transform tran)
        {
            RenderTree tree = new RenderTree();
            tree.m_node = tran.GetComponent<RenderContainer>();
            tree.m_parent = parent_tree;

            if(!tree.m_node.m_is_child_ignore)
            {
                int tran_child_count = tran.childCount;
                for(int i = 0; i < tran_child_count; ++i)
                {
                    Transform child_tran = tran.GetChild(i);
                    RenderContainer child_rc = child_tran.GetComponent<RenderContainer>();
                    // A child without a RenderContainer is skipped together with its whole
                    // subtree, so containers below a plain transform are never reached.
                    if(child_rc == null)
                    { 
                        continue;
					}

                    RenderTree child_tree = InnerGenerateRenderTree(tree, child_tran);
                    tree.m_child_list.Add(child_tree);
                }
            }

            return tree;
        }

        /// <summary>
        /// Entry point for re-layout. dyn_dis is passed down so sibling spacing can be rewritten
        /// from the previous block id.
        /// </summary>
        public static void UpdateUI(RenderTree tree, bool dyn_dis = false)
        {
            bool dyn_body = false;
            // A node counts as a page only when it has exactly three children whose ids are
            // "head", "body" and "foot", in that order.
            if(tree.m_child_list.Count == 3 && 
                tree.m_child_list[0].m_node.m_id == "head" && 
                tree.m_child_list[1].m_node.m_id == "body" && 
                tree.m_child_list[2].m_node.m_id == "foot")
            {
                dyn_body = true;
            }

            if(dyn_body)
            {
                // The first full pass makes head and foot sizes current before the body height is
                // derived from them.
                UpdateContainerUI(tree, dyn_dis);

                RenderTree head_tree = tree.m_child_list[0];
                RenderTree body_tree = tree.m_child_list[1];
                RenderTree foot_tree = tree.m_child_list[2];

                // The body gets the page width and whatever height is left. For example, a
                // 640x1136 page with a head of height 100 and a foot of height 80 gives a 640x956
                // body.
                Vector2 new_size = new Vector2(tree.m_node.m_size.x, tree.m_node.m_size.y - head_tree.m_node.m_size.y - foot_tree.m_node.m_size.y);
                // The Vector2 overload shifts Horizontal children by half the size change,
                // re-aligns Aim children and then stores the new size.
                CalculateContainerSize(tree.m_child_list[1], new_size);

                Vector3 body_new_pos = tree.m_child_list[1].m_node.transform.localPosition;
                // The body is placed just under the head. With the numbers above, (1136 - 956) / 2
                // - 100 = -10, so the body spans 468 down to -488, directly below a head that
                // occupies 568 to 468.
                body_new_pos.y = (tree.m_node.m_size.y - body_tree.m_node.m_size.y) / 2 - head_tree.m_node.m_size.y;
                body_tree.m_node.transform.localPosition = body_new_pos;

                // Collects every BodyExtend or ScrollViewExtend descendant of the body, searched
                // breadth-first.
                List<Transform> trans_list = GetTransformListWithBodyExt(body_tree.m_node.transform);

                for (int i = 0; i < trans_list.Count; ++i)
                {
                    var tran = trans_list[i];
                    var rc = tran.GetComponent<RenderContainer>();

                    var border = rc.m_border;
                    // Each extend container takes the body size plus its borders: x and y widen
                    // it, and z and w heighten it.
                    rc.m_size.x = new_size.x + border.x + border.y;
                    rc.m_size.y = new_size.y + border.w + border.z;

                    if(rc.m_layout_type == LayoutType.BodyExtend)
                    {
                        // Only BodyExtend containers are snapped onto the body's world position;
                        // ScrollViewExtend containers keep their local position.
                        tran.position = body_tree.m_node.transform.position;
                    }

                    // Shifts vertically by half the difference between the z and w borders. For
                    // example, z = 10 and w = 4 moves the container up by 3.
                    tran.localPosition = tran.localPosition + new Vector3(0, (border.z - border.w) / 2, 0);
					var widget = tran.GetComponent<UIBasicSprite> ();
					if (widget != null) 
					{
						// The casts truncate toward zero, unlike the RoundToInt used in
						// ReplaceContainerWithExtend.
						widget.width = (int)rc.m_size.x;
						widget.height = (int)rc.m_size.y;
					}
                }

                //ScrollView
                LYScrollView[] scroll_view_list = tree.m_child_list[1].m_node.transform.GetComponentsInChildren<LYScrollView>();
                // Each scroll view's viewport corners are its container rect centred on its
                // transform, converted to world space. For example, a 400x300 view uses the local
                // points (-200, 150) and (200, -150).
                foreach(var scroll_view in scroll_view_list)
                {
                    // Assumes every LYScrollView under the body also has a RenderContainer.
                    var scroll_rc = scroll_view.GetComponent<RenderContainer>();
                    var view_size = scroll_rc.m_size;
                    Vector3 early_left_top = new Vector3(view_size.x * -1 / 2, view_size.y / 2, 0);
                    Vector3 late_right_bottom = new Vector3(view_size.x / 2, view_size.y * -1 / 2, 0);

                    early_left_top = scroll_view.transform.TransformPoint(early_left_top);
                    late_right_bottom = scroll_view.transform.TransformPoint(late_right_bottom);

                    scroll_view.UpdateViewPort(early_left_top, late_right_bottom);
                }

                // Marks the whole body subtree dirty and runs a second pass, so its children
                // reflow inside the body's new size.
                SetRenderTreeDirty(body_tree);
                UpdateContainerUI(body_tree, dyn_dis);
            }
            else
            {
                // For a non-page tree, one pass is made and only the first active LYScrollView
                // found, which may be on the root itself, gets its viewport refreshed.
                UpdateContainerUI(tree, dyn_dis);

                var scroll_rect = tree.m_node.transform.GetComponentInChildren<LYScrollView>();
                if (scroll_rect != null)
                {
                    var view_size = scroll_rect.GetComponent<RenderContainer>().m_size;
                    Vector3 early_left_top = new Vector3(view_size.x * -1 / 2, view_size.y / 2, 0);
                    Vector3 late_right_bottom = new Vector3(view_size.x / 2, view_size.y * -1 / 2, 0);

                    early_left_top = scroll_rect.transform.TransformPoint(early_left_top);
                    late_right_bottom = scroll_rect.transform.TransformPoint(late_right_bottom);

                    scroll_rect.UpdateViewPort(early_left_top, late_right_bottom);
                }
            }
        }

        /// <summary>
        /// Post-order pass: children are settled before their parent. Returns true when this node's
        /// layout or size changed, which makes the parent reflow.
        /// </summary>
        private static bool UpdateContainerUI(RenderTree tree, bool dyn_dis)
        {
            bool need_change = false;

            bool isDirtyChildContainer = false;
            // Holds the id of the previous active sibling; the first active child is looked up
            // with an empty id.
            string preId = string.Empty;
            for (int i = 0, iLen = tree.m_child_list.Count; i < iLen; ++i)
            {
                var child_tree = tree.m_child_list[i];

                // Inactive children take no part in layout.
                if(child_tree.m_node.gameObject.activeInHierarchy)
                {
                    bool ret = UpdateContainerUI(child_tree, dyn_dis);
                    if(ret)
                    {
                        need_change = true;
                    }

                    if(dyn_dis)
                    {
                        float result = 0;
                        // When a spacing value is returned for the (previous id, current id) pair,
                        // it replaces the child's vertical margin and forces the parent to
                        // recompute its size.
                        if(JALVERIO.GetBlockSpacingInfo(preId, child_tree.m_node.m_id, ref result))
                        {
                            child_tree.m_node.m_margin = new Vector2(child_tree.m_node.m_margin.x, result);
                            isDirtyChildContainer = true;
                        }
                    }

                    preId = child_tree.m_node.m_id;
                }
                else
                {
                    // A dirty child that has turned inactive still counts as a change, since its
                    // space is freed. Dirty flags are cleared through its whole subtree, inactive
                    // nodes included, so it is not reported again.
                    if(child_tree.m_node.m_is_dirty)
                    {
                        need_change = true;
                        child_tree.m_node.m_is_dirty = false;

                        RenderContainer[] rc_list = child_tree.m_node.transform.GetComponentsInChildren<RenderContainer>(true);
                        for(int j = 0, jLen = rc_list.Length; j < jLen; ++j)
                        {
                            rc_list[j].m_is_dirty = false;
                        }
                    }
                }
            }

            // A clean node is skipped unless it is auto-sized; auto-width and auto-height nodes
            // are re-laid out on every pass.
            if(!tree.m_node.m_is_dirty && !need_change && !isDirtyChildContainer && !tree.m_node.m_auto_width && !tree.m_node.m_auto_height)
            {
                return false;
            }
            else
            {
                // Margin changes alone arrive as need_resize. A dirty flag or a child change is
                // what allows children to be repositioned.
                return ReplaceContainer(tree, tree.m_node.m_is_dirty || need_change, isDirtyChildContainer);
            }
        }

        /// <summary>
        /// Sets m_is_dirty on every node of the subtree, children before their parent.
        /// </summary>
        public static void SetRenderTreeDirty(RenderTree tree)
        {
            for (int i = 0, iLen = tree.m_child_list.Count; i < iLen; ++i)
            {
                SetRenderTreeDirty(tree.m_child_list[i]);
            }
            tree.m_node.m_is_dirty = true;
        }

        /// <summary>
        /// Returns true when the node was dirty or its size differs afterwards, and clears its
        /// dirty flag either way.
        /// </summary>
        private static bool ReplaceContainer(RenderTree tree, bool is_dirty, bool need_resize)
        {
            Vector2 old_size = tree.m_node.m_size;

            if(tree.m_child_list.Count > 0)
            {
                if(is_dirty)
                {
                    //对扩展型容器拿他子容器来定位和定大小
                    bool is_extend_type = tree.m_child_list[0].m_node.m_layout_type == LayoutType.Extend;

                    // Whether the node is treated as an extend container is decided only by the
                    // first child's layout type.
                    if (is_extend_type)
                    {
                        ReplaceContainerWithExtend(tree);
                    }
                    else
                    {
                        // The order matters. Horizontal children flow first, then the size fits
                        // those flowed children only, then Aim children anchor to that size, and
                        // finally the size is recomputed over all children.
                        ReplaceContainerWithAuto(tree);

                        if (need_resize || tree.m_node.m_is_size_ingore_margin || tree.m_node.m_auto_width || tree.m_node.m_auto_height)
                        {
                            CalculateContainerSize(tree, true);
                        }

                        ReplaceContainerWithAim(tree);

                        if (need_resize || tree.m_node.m_is_size_ingore_margin || tree.m_node.m_auto_width || tree.m_node.m_auto_height)
                        {
                            CalculateContainerSize(tree, false);
                        }
                    }
                }
            }
            else
            {
                // empty container, non-extend
                if(is_dirty && (need_resize || tree.m_node.m_is_size_ingore_margin) || (tree.m_node.m_auto_width || tree.m_node.m_auto_height))
                {
                    // Because && binds tighter than ||, an auto-sized leaf is always re-measured.
                    // Other leaves are re-measured only when dirty and either resizing or ignoring
                    // margins.
                    CalculateContainerSize(tree);
				}
            }

            // old_size was captured before any layout, so a move that leaves the size unchanged
            // still reports a change when the node was dirty.
            bool is_size_change = is_dirty || old_size != tree.m_node.m_size;
            tree.m_node.m_is_dirty = false;

            return is_size_change;
        }

        /// <summary>
        /// The first child acts as a frame wrapping the last child: it takes the last child's size
        /// plus its own borders, sits at the origin and gives the parent its size. Active middle
        /// children of type Extend are framed around the last child the same way.
        /// </summary>
        private static void ReplaceContainerWithExtend(RenderTree tree)
        {
            var parent_rc        = tree.m_child_list[0].m_node;
            var last_child_rc    = tree.m_child_list[tree.m_child_list.Count - 1].m_node;

            parent_rc.m_size.x       = last_child_rc.m_size.x + parent_rc.m_border.x + parent_rc.m_border.y;
            parent_rc.m_size.y       = last_child_rc.m_size.y + parent_rc.m_border.z + parent_rc.m_border.w;
            parent_rc.transform.localPosition = Vector3.zero;
            tree.m_node.m_size            = parent_rc.m_size;
            var widget = parent_rc.transform.GetComponent<UIWidget>();
			if (widget != null) 
            {
                widget.width = Mathf.RoundToInt(parent_rc.m_size.x);
                widget.height = Mathf.RoundToInt(parent_rc.m_size.y);
			}

            Vector3 new_child_last_pos   = Vector3.zero;
            // The last child is offset inside the frame by the borders. For example, with borders
            // x = 20, y = 0 and a child width of 200, the frame is 220 wide and the child's x is
            // -10 + 20 = 10, leaving 20 on the left.
            new_child_last_pos.x            = -(parent_rc.m_size.x - last_child_rc.m_size.x) / 2 + parent_rc.m_border.x;
            new_child_last_pos.y            = (parent_rc.m_size.y - last_child_rc.m_size.y) / 2 - parent_rc.m_border.z;
            last_child_rc.transform.localPosition      = new_child_last_pos;

            // Runs over the middle children only; the first and last children were handled above.
            for(int i = 1, iLen = tree.m_child_list.Count - 1; i < iLen; ++i)
            {
                var child_rc = tree.m_child_list[i].m_node;
                if(!child_rc.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if(child_rc.m_layout_type == LayoutType.Extend)
                {
                    child_rc.m_size          = last_child_rc.m_size;
                    child_rc.m_size.x        += (child_rc.m_border.x + child_rc.m_border.y);
                    child_rc.m_size.y        += (child_rc.m_border.z + child_rc.m_border.w);

                    Vector3 offset = Vector3.zero;
                    // Places the middle child so that its borders surround the last child,
                    // measured from the last child's already-set position.
                    offset.x = (child_rc.m_size.x - last_child_rc.m_size.x)/2 - child_rc.m_border.x;
                    offset.y = -(child_rc.m_size.y - last_child_rc.m_size.y)/2 + child_rc.m_border.w;       
                    child_rc.transform.localPosition = last_child_rc.transform.localPosition + offset;

                    var c_widget = child_rc.transform.GetComponent<UIWidget>();
                    if (c_widget != null)
                    {
                        c_widget.width = Mathf.RoundToInt(child_rc.m_size.x);
                        c_widget.height = Mathf.RoundToInt(child_rc.m_size.y);
                    }
                }
            }
        }

        /// <summary>
        /// Flow layout for Horizontal children. It keeps a stack of candidate top-left start
        /// points, tries the newest point first, and opens a new row under the lowest child bottom
        /// reached so far.
        /// </summary>
        private static void ReplaceContainerWithAuto(RenderTree tree)
        {
            Vector2 old_parent_size = tree.m_node.m_size;
            // An auto-sized axis is first widened to 100000 so the flow never wraps on it;
            // CalculateContainerSize later shrinks it to the content.
            if (tree.m_node.m_auto_width)
            {
                old_parent_size.x = 100000;
            }
            if (tree.m_node.m_auto_height)
            {
                old_parent_size.y = 100000;
            }
            tree.m_node.m_size = old_parent_size;

            Stack<Vector2> sp_stack = new Stack<Vector2>();
            // The first start point is the parent's top-left corner, with the parent centred at
            // the origin.
            sp_stack.Push(new Vector2(tree.m_node.m_size.x / -2, tree.m_node.m_size.y / 2));

            RenderContainer parent_rc = tree.m_node;
            // Starts far below any real content, so the first child's bottom always opens a new
            // row.
            Vector2 last_sp_bottom  = new Vector2(parent_rc.m_size.x / -2, -100000f);

            int childLen = tree.m_child_list.Count;
            for(int i = 0; i < childLen; i++)
            {
                var child_rc = tree.m_child_list[i].m_node;
                if (!child_rc.gameObject.activeInHierarchy)
                {
                    continue;
                }

                var child_margin = child_rc.m_margin;
                if(child_rc.m_layout_type == LayoutType.Horizontal)
                {
                    Vector2 top_left = Vector2.zero;
                    // Pops start points until one leaves enough width up to the parent's right
                    // edge, including margin.x. The last remaining point is used even if the child
                    // does not fit. Rounding to integers absorbs float error.
                    while(sp_stack.Count > 0)
                    {
                        top_left = sp_stack.Peek();
                        sp_stack.Pop();

                        if(sp_stack.Count == 0 || Mathf.RoundToInt(parent_rc.m_size.x / 2 - top_left.x) >= Mathf.RoundToInt(child_rc.m_size.x + child_margin.x))
                        {
                            child_rc.transform.localPosition = GetContainerPosition(top_left, child_rc.m_size, child_margin);
                            break;
                        }
                        // A rejected point resets the recorded bottom, so the next child's bottom
                        // always pushes a new row start.
                        last_sp_bottom = new Vector2(top_left.x, -10000f);
                    }

                    // Bottom edge of the placed child, including its vertical margin.
                    float other_sp_bottom = top_left.y - (child_rc.m_size.y + child_margin.y);
                    float x = top_left.x;
                    // Start points above the new bottom are now covered and are popped; x moves to
                    // the leftmost of them, so the next row starts there.
                    while(sp_stack.Count > 0)
                    {
                        Vector2 other_sp_bottom_right = sp_stack.Peek();
                        if(other_sp_bottom_right.y - other_sp_bottom > 0.001)
                        {
                            x = other_sp_bottom_right.x;
                            sp_stack.Pop();
                        }
                        else
                            break;
                    }

                    // Pushes a row start below this child only when the child reaches lower than
                    // the previous one, so siblings of equal height share one row.
                    if(other_sp_bottom - last_sp_bottom.y > 0.001)
                    {
                        sp_stack.Push(new Vector2(x, other_sp_bottom));
                    }

                    // Pushes the point just right of the child at the same top, so the next child
                    // tries it first. For example, in a 300-wide parent, 100-wide children sit at
                    // x = -150, -50 and 50, and a fourth child wraps to the row start (-150, top -
                    // height).
                    sp_stack.Push(new Vector2(top_left.x + child_rc.m_size.x + child_margin.x, top_left.y));
                    last_sp_bottom = new Vector2(top_left.x + child_rc.m_size.x + child_margin.x, other_sp_bottom);
                }

                // Runs for every active child whatever its layout type, converting the centre
                // position into the position of the child's pivot.
                FixRenderContainerPosition(child_rc);
            }
        }

        /// <summary>
        /// Anchors each active Aim child against the parent's current m_size, which the auto pass
        /// has just computed.
        /// </summary>
        private static void ReplaceContainerWithAim(RenderTree tree)
        {
            RenderContainer parent_rc = tree.m_node;

            int childLen = tree.m_child_list.Count;
            for(int i = 0; i < childLen; i++)
            {
                var child_rc = tree.m_child_list[i].m_node;
                if (!child_rc.gameObject.activeInHierarchy)
                {
                    continue;
                }

                var child_margin = child_rc.m_margin;
                if (child_rc.m_layout_type == LayoutType.Aim)
                {
                    child_rc.transform.localPosition = GetAlignPosition(child_rc.m_align, parent_rc.m_size, child_rc.m_size, child_margin);
                }
            }
        }

        /// <summary>
        /// Computes the content bounds of active children, optionally only the Horizontal ones, and
        /// resizes the node on its auto-sized axes. Leaves are measured from their widgets instead.
        /// </summary>
        private static void CalculateContainerSize(RenderTree tree, bool only_auto = false)
        {
            if (tree.m_child_list.Count > 0)
			{
                // Extreme starting values, so the first counted child sets each bound.
                float max_x = int.MinValue, min_x = int.MaxValue;
                float min_auto_x = int.MaxValue, max_auto_y = int.MinValue;
                float max_y = int.MinValue, min_y = int.MaxValue;

                for(int i = 0, iLen = tree.m_child_list.Count; i < iLen; ++i)
                {
                    RenderContainer child_rc =  tree.m_child_list[i].m_node;
                    if(only_auto && child_rc.m_layout_type != LayoutType.Horizontal)
					{
						continue;
					}

                    if(!child_rc.gameObject.activeInHierarchy)
                    {
                        continue;
                    }

                    // Stored positions are pivot points; adding the pivot-to-centre offset gives
                    // back the child's centre.
                    Vector2 offset = RenderUtil.GetCenterPos(child_rc.m_pivot, child_rc.m_size);
                    Vector3 child_pos = child_rc.transform.localPosition;
                    child_pos.x += offset.x;
                    child_pos.y += offset.y;
                    Vector2 size = child_rc.m_size;

                    // Margins stretch only the top (y) and left (x) edges of the bounds. The
                    // *_auto bounds record those edges without margins.
                    max_y = Mathf.Max(max_y, child_pos.y + size.y / 2 + child_rc.m_margin.y);
                    min_y = Mathf.Min(min_y, child_pos.y - size.y / 2);

                    min_x = Mathf.Min(min_x,child_pos.x - size.x / 2 - child_rc.m_margin.x);
                    max_x = Mathf.Max(max_x,child_pos.x + size.x / 2);

                    max_auto_y = Mathf.Max(max_auto_y, child_pos.y + size.y / 2);
                    min_auto_x = Mathf.Min(min_auto_x, child_pos.x - size.x / 2);
                }

                Vector2 new_size = tree.m_node.m_size;
                // With m_is_size_ingore_margin, the top and left margins are left out of the size.
                if (tree.m_node.m_is_size_ingore_margin)
                {
                    if(tree.m_node.m_auto_width)
                        new_size.x = max_x - min_auto_x;
                    if(tree.m_node.m_auto_height)
                        new_size.y = max_auto_y - min_y;
                }
                else
                {
                    if(tree.m_node.m_auto_width)
                        new_size.x = max_x - min_x;
                    // For example, two children of height 50 centred at y = 0 and y = -60, each
                    // with margin.y = 10, give max_y = 35 and min_y = -85, so the height becomes
                    // 120.
                    if(tree.m_node.m_auto_height)
                        new_size.y = max_y - min_y;
                }

                // max_y - max_auto_y is the top margin that was excluded, passed as a vertical
                // offset for the margin-ignoring case.
                CalculateContainerSize(tree, new_size, max_y - max_auto_y);
			}
			else
			{
                // A leaf is measured from the bounds of its NGUI widgets, unless it is an extend
                // container or ignores its children.
                if (tree.m_node.m_layout_type != LayoutType.Extend && !tree.m_node.m_is_child_ignore)
                {
                    Vector2 new_size = NGUIMath.CalculateRelativeWidgetBounds(tree.m_node.transform).size;
                    if (new_size != tree.m_node.m_size)
                    {
                        tree.m_node.m_size = new_size;
                    }
				}
			}
		}

        /// <summary>
        /// Applies a new size. Horizontal children are shifted so the node's top-left corner stays
        /// fixed relative to them, and Aim children are re-anchored to the new size.
        /// </summary>
        private static void CalculateContainerSize(RenderTree tree, Vector2 new_size, float y_offset = 0)
        {
            Vector3 pos_offset = Vector3.zero;
            bool change_pos = false;

            if(new_size != tree.m_node.m_size)
            {
                change_pos = true;
                // For example, a width shrinking from 100000 to 300 gives an x shift of 49850,
                // moving content laid out from -50000 over to -150. A height shrinking from 100000
                // to 200 gives a y shift of -49900, bringing a top at 50000 down to 100.
                pos_offset.x = (tree.m_node.m_size.x - new_size.x) / 2;
                pos_offset.y = (new_size.y - tree.m_node.m_size.y) / 2; 
            }

            if(tree.m_node.m_is_size_ingore_margin)
            {
                change_pos = true;
                // Adds the excluded top margin, so content moves up into the space that margin
                // would otherwise occupy.
                pos_offset.y += y_offset;
            }

            if(change_pos)
            {
                int child_count = tree.m_child_list.Count;
                for(int i = 0; i < child_count; ++i)
                {
                    var child_rc = tree.m_child_list[i].m_node;
                    // Only Horizontal and Aim children react; children of other layout types keep
                    // their positions.
                    if(child_rc.m_layout_type == LayoutType.Horizontal)
                    {
                        child_rc.transform.localPosition += pos_offset;
                    }
                    else if(child_rc.m_layout_type == LayoutType.Aim)
                    {
                        child_rc.transform.localPosition = GetAlignPosition(child_rc.m_align, new_size, child_rc.m_size, child_rc.m_margin);
					}
                }

                tree.m_node.m_size = new_size;
            }
        }

		/// <summary>
		/// Converts a centre position into the pivot position. For a TopLeft pivot on a 100x40
		/// container, the centre (0, 0) becomes (-50, 20).
		/// </summary>
		private static void FixRenderContainerPosition(RenderContainer child_rc)
		{
			if (child_rc.m_pivot != UIWidget.Pivot.Center) 
			{
                Vector2 offset = RenderUtil.GetCenterPos(child_rc.m_pivot, child_rc.m_size);
				Vector3 new_pos = child_rc.transform.localPosition;
				new_pos.x -= offset.x;
				new_pos.y -= offset.y;
				child_rc.transform.localPosition = new_pos;
			}
		}

        /// <summary>
        /// Returns the vector from the pivot point to the centre: half the size toward the centre
        /// on each axis, and zero on an axis where the pivot is already central.
        /// </summary>
        private static Vector2 GetCenterPos(UIWidget.Pivot pivot, Vector2 size)
		{
            Vector2 offset = Vector2.zero;
            switch(pivot)
            {
                case UIWidget.Pivot.TopLeft:
                case UIWidget.Pivot.Left:
                case UIWidget.Pivot.BottomLeft:
                    offset.x = size.x / 2;
                    break;

                case UIWidget.Pivot.TopRight:
                case UIWidget.Pivot.Right:
                case UIWidget.Pivot.BottomRight:
                    offset.x = -size.x / 2;
                    break;
            }

            switch(pivot)
            {
                case UIWidget.Pivot.TopLeft:
                case UIWidget.Pivot.Top:
                case UIWidget.Pivot.TopRight:
                    offset.y = -size.y / 2;
                    break;

                case UIWidget.Pivot.BottomLeft:
                case UIWidget.Pivot.Bottom:
                case UIWidget.Pivot.BottomRight:
                    offset.y = size.y / 2;
                    break;                    
            }

            return offset;
		}

        /// <summary>
        /// Post-order count of removed components. A node loses its RenderContainer component, not
        /// its GameObject, when its id is empty and neither it nor any direct child is auto-sized.
        /// </summary>
        static int RemoveUnnecessaryRenderContainer(RenderTree tree)
        {
            int num = 0;
            bool need_remove = true;
            int childCount = tree.m_child_list.Count;
            for(int i = 0; i < childCount; ++i)
            {
                if(tree.m_child_list[i].m_node.m_auto_width || tree.m_child_list[i].m_node.m_auto_height)
                {
                    need_remove = false;
                }
                num += RemoveUnnecessaryRenderContainer(tree.m_child_list[i]);
                
            }

            if(need_remove && string.IsNullOrEmpty(tree.m_node.m_id) && !tree.m_node.m_auto_width && !tree.m_node.m_auto_height)
            {
                num++;
                // The component is destroyed immediately, but the RenderTree node still references
                // it.
                GameObject.DestroyImmediate(tree.m_node);
            }

            return num;
        }

        /// <summary>
        /// Returns the centre position of a child aligned inside a parent centred at the origin.
        /// Margins push inward from the left, right, top and bottom edges, and move right and down
        /// for centred axes. An anchor matched by no case gives the origin.
        /// </summary>
        public static Vector3 GetAlignPosition(Anchor an, Vector2 par_size, Vector2 child_size, Vector2 margin)
        {
            Vector3 new_pos = Vector3.zero;

            switch(an)
            {
                case Anchor.TopLeft:
                    // For example, a 300x200 parent, a 100x50 child and margin (10, 5) give (-100
                    // + 10, 75 - 5) = (-90, 70).
                    new_pos.x = (child_size.x - par_size.x) / 2 + margin.x;
                    new_pos.y = (par_size.y - child_size.y) / 2 - margin.y;
                    break;
                case Anchor.TopCenter:
                    new_pos.x = margin.x;
                    new_pos.y = (par_size.y - child_size.y) / 2 - margin.y;
                    break;
                case Anchor.TopRight:
                    new_pos.x = (par_size.x - child_size.x) / 2 - margin.x;
                    new_pos.y = (par_size.y - child_size.y) / 2 - margin.y;          
                    break;
                
                case Anchor.CenterLeft:
                    new_pos.x = (child_size.x - par_size.x) / 2 + margin.x;
                    new_pos.y = -margin.y;
                    break;
                case Anchor.CenterCenter:
                    new_pos.x = margin.x;
                    new_pos.y = -margin.y;
                    break;
                case Anchor.CenterRight:
                    new_pos.x = (par_size.x - child_size.x) / 2 - margin.x;
                    new_pos.y = -margin.y;
                    break;
                
                case Anchor.BottomLeft:
                    new_pos.x = (child_size.x - par_size.x) / 2 + margin.x;
                    new_pos.y = (child_size.y - par_size.y) / 2 + margin.y;
                    break;
                case Anchor.BottomCenter:
                    new_pos.x = margin.x;
                    new_pos.y = (child_size.y - par_size.y) / 2 + margin.y;
                    break;
                case Anchor.BottomRight:
                    new_pos.x = (par_size.x - child_size.x) / 2 - margin.x;
                    new_pos.y = (child_size.y - par_size.y) / 2 + margin.y;
                    break;
            }
            return new_pos;
        }

        /// <summary>
        /// Converts a flow start point into the child's centre: half the child's size right and
        /// down from the corner, plus its margin.
        /// </summary>
        public static Vector3 GetContainerPosition(Vector2 top_left, Vector2 child_size, Vector2 margin)
        {
            Vector3 new_pos = Vector3.zero;
            new_pos.x = child_size.x/2 + top_left.x + margin.x;
            new_pos.y = top_left.y - child_size.y/2 - margin.y;
            return new_pos;
        }

        /// <summary>
        /// Breadth-first search over all descendants, not including trans itself. It continues
        /// below transforms without a RenderContainer, below matched ones, and into inactive
        /// children.
        /// </summary>
        public static List<Transform> GetTransformListWithBodyExt(Transform trans)
        {
            int counter = 0;
            List<Transform> queueList = new List<Transform>();
            List<Transform> result = new List<Transform>();

            for (int i = 0; i < trans.childCount; i++)
            {
                queueList.Add(trans.GetChild(i));
            }

            for(; counter < queueList.Count; ++counter)
            {
                var c_trans = queueList[counter];
                RenderContainer rc = c_trans.GetComponent<RenderContainer>();
                if (rc != null)
                {
                    if (rc.m_layout_type == LayoutType.BodyExtend || rc.m_layout_type == LayoutType.ScrollViewExtend)
                    {
                        result.Add(c_trans);
                    }
                }
                for (int i = 0; i < c_trans.childCount; i++)
                {
                    queueList.Add(c_trans.GetChild(i));
                }
            }

            return result;
        }
    }
}
