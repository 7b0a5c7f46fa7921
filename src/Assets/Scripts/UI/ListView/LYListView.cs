/*
 * Implements a virtualized list on top of LYScrollView. Items are kept as Item records, and only
 * those overlapping a rectangle around the camera hold a filled Transform, which is taken from an
 * out-of-view record with the same name or from LYItemPool. Callers stage data with AddItems and
 * commit it with UpdateView, which lays items out and shows the visible ones. Layout is lazy:
 * GenerateItemsPlace places items from the first item or the last item only as far as needed, and
 * the panel bounds are extrapolated from the placed part. Each LateUpdate rebuilds the visible set
 * when the camera leaves a small stable rectangle or an index was replaced, and PreviewIndex moves
 * the camera onto a chosen item.
 */
using SymeRa.Xml2Prefab;
using LuaInterface;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LYListView : LYScrollView
{
    /// <summary>
    /// Live records in display order; each record's m_idx matches its position in this list, and
    /// every index parameter in the class refers to it.
    /// </summary>
    private List<Item> m_item_list = new List<Item>();
    /// <summary>
    /// Staging list filled by AddItems and moved into m_item_list by UpdateView; m_idx values are
    /// assigned from its count.
    /// </summary>
    private List<Item> m_item_temp_list = new List<Item>();
    /// <summary>
    /// Record count at the last commit; UpdateView and PreviewIndex clamp centre indices to the
    /// range 0 to this minus one.
    /// </summary>
    private int m_max_dynamic_idx;
    private LYItemPool m_item_pool = new LYItemPool();
    /// <summary>
    /// Farthest index placed so far, highest for forward layout and lowest for backward;
    /// CalculateItemsBounds treats items between it and the anchored end as placed.
    /// </summary>
    private int m_generate_place_item_extreme_idx;
    /// <summary>
    /// Value of the extreme index when the bounds were last computed; a mismatch, or the -1 set by
    /// AddExtraItems, makes GetObjectsPanelBounds recompute.
    /// </summary>
    private int m_last_generate_place_item_extreme_idx;
    private Bounds m_objects_panel_bounds;
    private Vector3 m_view_size;
    /// <summary>
    /// Rectangle in camera space set by CalculateCameraViewRect; while the camera stays inside it,
    /// LateUpdate does not rebuild the visible set.
    /// </summary>
    private Rect m_camera_stable_rect;
    /// <summary>
    /// Drag direction from the latest view-rect calculation; GetItemTrans also uses it to choose
    /// which end of the list to search from.
    /// </summary>
    private bool m_cur_drag_forward;
    /// <summary>
    /// Index from which UpdateItemsView walks outward; afterwards it is reset to the middle of the
    /// visible range.
    /// </summary>
    private int m_view_center_idx;
    private Action<bool> m_in_view_callback;
    private Action<int> m_camera_leave_stable_rect_callback;
    private int m_in_view_idx;
    /// <summary>
    /// Highest index replaced by ReplaceItems since the last LateUpdate, or -1 when there is none;
    /// LateUpdate lays out from it and then resets it.
    /// </summary>
    private int m_need_update_index = -1;
    private int m_reuse_item_idx;
    /// <summary>
    /// Size, margin and gap id copied by SetReUseItemIdx; entry i replaces measuring for the new
    /// record at index i.
    /// </summary>
    private List<Item> reuse_size_item_list = new List<Item>();

    /// <summary>
    /// Added to the view rect along the scroll axis, so items just past the viewport are filled
    /// before they scroll in.
    /// </summary>
    private const int c_view_extra_distance = 600;
    /// <summary>
    /// Length of the stable rectangle along the scroll axis.
    /// </summary>
    private const int c_view_drag_distance = 300;
    /// <summary>
    /// Shift of the view rect toward the current drag direction.
    /// </summary>
    private const int c_view_offset_distance = 150;

    /// <summary>
    /// Comma-separated "childNumber:count" pairs, as built by SetEditorItems and parsed by
    /// UseEditorItems.
    /// </summary>
    [SerializeField]
    private string m_editor_item_str_list;

    //----------------------------Interface-------------------------------------------

    public void ClearAllItems()
    {
        // Every live transform goes back to the pool together with its index before the records
        // are dropped.
        for(int i = m_item_list.Count - 1;i >= 0;i--)
        {
            var trans = m_item_list[i].m_trans;
            if (trans != null)
            {
                m_item_pool.AddItem(trans, true, i);
            }
        }

        m_item_list.Clear();
        m_item_pool.ClearAllItem();
    }

    /// <summary>
    /// Only stages records, so nothing appears until UpdateView. Each data element becomes one
    /// record, and m_idx continues from the staging count: two calls with 3 and 2 elements give
    /// m_idx 0 to 4.
    /// </summary>
    public void AddItems(string name, bool is_static_size, object[] data_list, Action<Transform, object, int> callback)
    {
        // The reuse-size cache is cleared only on the first call of a batch, while staging is
        // empty, so SetReUseItemIdx has to be called after AddItems.
        if (m_item_temp_list.Count == 0)
        {
            reuse_size_item_list.Clear();
        }
        for (int i = 0, imax = data_list.Length; i < imax; ++i)
        {
            var item = new Item();
            item.Init();
            item.m_name = name;
            item.m_data = data_list[i];
            item.m_set_value_func = callback;
            item.m_is_static_size = is_static_size;
            item.m_idx = m_item_temp_list.Count;

            m_item_temp_list.Add(item);
        }
    }

    //额外添加不包括刷新时，也不包括测试时
    public void AddExtraItems(string name, bool is_static_size, object[] data_list, Action<Transform, object, int> callback)
    {
        // Appends straight to the live list without laying anything out again; the new records
        // stay UnInit until layout reaches them.
        for (int i = 0, imax = data_list.Length; i < imax; ++i)
        {
            var item = new Item();
            item.Init();
            item.m_name = name;
            item.m_data = data_list[i];
            item.m_set_value_func = callback;
            item.m_is_static_size = is_static_size;
            item.m_idx = m_item_list.Count;

            m_item_list.Add(item);
        }
        // Widens the clamp range so the new indices can be previewed.
        m_max_dynamic_idx = m_item_list.Count;
        // -1 never equals a real extreme index, so the next bounds query recomputes and the scroll
        // range grows.
        m_last_generate_place_item_extreme_idx = -1;
    }

    /// <summary>
    /// 设置的重新调整的Item的idx，从该处开始，新增重复使用之前的Item的尺寸信息
    /// AddItems之后，UpdateView之前调用
    /// </summary>
    /// <param name="idx"></param>
    public void SetReUseItemIdx(int idx)
    {
        // Copies from the current live list, which UpdateView then replaces with the staged
        // records. This is why the sizes have to be snapshotted between AddItems and UpdateView.
        m_reuse_item_idx = idx;

        reuse_size_item_list.Clear();
        // Only the first idx records are copied, and fewer when the live list is shorter.
        for (int i = 0; i < m_reuse_item_idx; ++i)
        {
            if(m_item_list.Count > i)
            {
                Item src_item = m_item_list[i];
                Item new_item = new Item();
                new_item.m_size = src_item.m_size;
                new_item.m_margin = src_item.m_margin;
                new_item.m_gap_id = src_item.m_gap_id;
                reuse_size_item_list.Add(new_item);
            }
            
        }
    }

    /// <summary>
    /// Acts only on records that hold a transform in Using or CanReuse; any other index or state is
    /// ignored. The callback fills this one update, and the stored m_set_value_func is kept for
    /// later refills.
    /// </summary>
    public void UpdateItem(int idx, object data, Action<Transform, object, int> callback)
    {
        if (m_item_list.Count > idx && idx >= 0)
        {
            var item = m_item_list[idx];
            if (item.m_trans != null)
            {
                if (item.m_status == ItemStatus.Using || item.m_status == ItemStatus.CanReuse)
                {
                    item.m_data = data;
                    item.m_status = ItemStatus.Using;
                    SetItemValue(item, callback);
                    var control = item.m_trans.GetComponent<RenderContainer>();
                    // New data can change the item's size, so it is read again after the fill.
                    item.m_size = control.m_size;
                    // A forced layout from idx moves the items after it to match the new size.
                    GenerateItemsPlace(idx, true);
                }
            }
        }
    }

    /// <summary>
    /// data_list[i] goes to idxs[i]; indices out of range are skipped.
    /// </summary>
    public void ReplaceItems(int[] idxs, string name, bool is_static_size, object[] data_list, Action<Transform, object, int> callback)
    {
        for (int i = 0;i < idxs.Length;i++)
        {
            int idx = idxs[i];
            if (idx >= 0 && idx < m_item_list.Count)
            {
                var item = m_item_list[idx];
                if (item.m_trans != null)
                {
                    // The old transform goes back to the pool, and the record is reset to UnInit
                    // with the new name and data.
                    m_item_pool.AddItem(item.m_trans, true, idx);
                }
                item.m_name = name;
                item.m_data = data_list[i];
                item.m_trans = null;
                item.m_set_value_func = callback;
                item.m_is_static_size = is_static_size;
                item.m_status = ItemStatus.UnInit;

                // Fetches a transform and measures at once, so a later layout pass has a size for
                // this index.
                SetVirtualItem(idx);

                // Only the highest replaced index is kept for LateUpdate.
                m_need_update_index = idx > m_need_update_index ? idx : m_need_update_index;
            }
        }
    }

    /// <summary>
    /// Commits staged records. All live transforms are pooled first, so the new records start
    /// without transforms and get them through SetVirtualItem and GetItemTrans.
    /// </summary>
    public override void UpdateView(bool re_position)
    {
        m_start_time = false;
        SetScrollBarState(true);

        for (int i = m_item_list.Count - 1; i >= 0; --i)
        {
            var trans = m_item_list[i].m_trans;
            if (trans != null)
            {
                m_item_pool.AddItem(trans, true, i);
            }
        }

        m_item_list.Clear();
        m_item_list.AddRange(m_item_temp_list);
        m_item_temp_list.Clear();
        m_max_dynamic_idx = m_item_list.Count;

        // Stops any running spring before the camera is placed.
        SetSpringPosition(false);

        if (re_position)
        {
            // Centres on the viewport, shifted along x by 3000 for each m_offset_index, and moves
            // the objects panel to the same point.
            m_camera_trans.localPosition = ViewportCenter() + new Vector3(3000f * m_offset_index, 0);
            m_objects_panel_trans.localPosition = m_camera_trans.localPosition;
            m_view_size = ViewportSize();
            if (m_drag_forward)
            {
                m_view_center_idx = 0;
            }
            else
            {
                m_view_center_idx = m_item_list.Count - 1;
            }
        }
        else
        {
            // Without repositioning, the previous centre is kept but clamped into the new item
            // count.
            m_view_center_idx = Mathf.Clamp(m_view_center_idx, 0, m_max_dynamic_idx - 1);
        }

        // Layout is anchored at the first item for forward drag and at the last item for backward
        // drag, and both extreme fields start there.
        if (m_drag_forward)
        {
            m_generate_place_item_extreme_idx = 0;
        }
        else
        {
            m_generate_place_item_extreme_idx = m_item_list.Count - 1;
        }
        m_last_generate_place_item_extreme_idx = m_generate_place_item_extreme_idx;

        // first=true takes the drag direction from m_drag_forward, because the camera has not
        // moved yet.
        SetItemListByCameraPos(true);
        ImmediateConstrain();

        UpdateScrollBarLengthAndPosition();
        UpdateScrollBar();
        m_can_preview_trans = true;

        // Records still holding a transform without being Using or CanReuse are hidden, for
        // example one fetched only for measuring.
        for (int i = 0; i < m_item_list.Count; i++)
        {
            if(m_item_list[i].m_trans != null && m_item_list[i].m_status != ItemStatus.Using && m_item_list[i].m_status != ItemStatus.CanReuse)
            {
                m_item_list[i].m_trans.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// With no records this returns without calling finished.
    /// </summary>
    public void PreviewIndex(int idx, bool immediate, Action finished)
    {
        if (m_item_list.Count <= 0)
        {
            return;
        }
        idx = Mathf.Clamp(idx, 0, m_max_dynamic_idx - 1);
        m_view_center_idx = idx;
        // Makes sure layout reaches idx, so the item has a position to aim at.
        GenerateItemsPlace(idx, false);
        SetSpringPosition(false);

        var old_pos = m_camera_trans.localPosition;
        var new_pos = m_objects_panel_trans.localPosition;
        // The target is the panel position plus the item's position on the scroll axis only; the
        // other axis keeps the panel value.
        if (m_dirction == ScrollDirction.Vertical)
        {
            new_pos.y += m_item_list[idx].m_position.y;
        }
        else if (m_dirction == ScrollDirction.Horizontal)
        {
            new_pos.x += m_item_list[idx].m_position.x;
        }

        m_camera_trans.localPosition = new_pos;
        Vector3 last_camera_pos = Vector3.zero;
        // Up to 10 passes: each one fills items at the camera, and ImmediateConstrain can pull the
        // camera back inside bounds that grow as more items are placed. The loop stops once a pass
        // moves the camera by a squared distance of 0.1 or less.
        int count = 10;
        do
        {
            last_camera_pos = m_camera_trans.localPosition;
            SetItemListByCameraPos();
            ImmediateConstrain();
            --count;
        }
        while (count > 0 && Vector3.SqrMagnitude(last_camera_pos - m_camera_trans.localPosition) > 0.1f);

        if (immediate)
        {
            SetSpringPosition(false);
            UpdateScrollBar();
        }
        else
        {
            // If the settled position is within 1 unit of the start, finished runs at once and no
            // spring is started.
            if ((m_camera_trans.localPosition - old_pos).sqrMagnitude <= 1)
            {
                if (finished != null)
                {
                    finished();
                }
            }
            else
            {
                // The world target is read before the camera is put back at old_pos, because the
                // spring runs in world space with strength 13 and ignores time scale.
                var target_pos = m_camera_trans.position;
                m_camera_trans.localPosition = old_pos;
                var comp = SpringPosition.Begin(m_camera_trans.gameObject, target_pos, 13f);
                comp.ignoreTimeScale = true;
                comp.worldSpace = true;
                if (finished != null)
                {
                    comp.onFinished = () => finished();
                }
            }
        }
    }

    public override bool CanPreviewTrans()
    {
        return m_can_preview_trans;
    }

    /// <summary>
    /// Items that are not yet Using are previewed one by one, so they get transforms whose names
    /// can be compared. On a match the camera goes back to the original centre first, so the final
    /// preview, animated or not, starts from the view the user had. Returns false when no name
    /// matches.
    /// </summary>
    public override bool PreviewTrans(string trans_name, bool immediate, Action finished)
    {
        int old_center_idx = m_view_center_idx;
        var old_pos = m_camera_trans.localPosition;
        for (int i = 0, imax = m_item_list.Count; i < imax; ++i)
        {
            var item = m_item_list[i];
            if (item.m_status != ItemStatus.Using)
            {
                PreviewIndex(i, true, null);
            }
            if (item.m_trans.name == trans_name)
            {
                PreviewIndex(old_center_idx, true, null);

                PreviewIndex(i, immediate, finished);

                return true;
            }
        }
        return false;
    }

    public bool IsPreviewIndex(int idx)
    {
        return IsPreviewIndex(idx, Vector2.zero);
    }

    /// <summary>
    /// True only for an in-range Using item whose rectangle, enlarged by border, overlaps a
    /// box-collider-sized rectangle centred on the camera. The item centre is its local position
    /// plus the panel position.
    /// </summary>
    public bool IsPreviewIndex(int idx, Vector2 border)
    {
        if (m_item_list.Count <= idx || idx < 0)
        {
            return false;
        }

        var item = m_item_list[idx];
        if (item.m_status != ItemStatus.Using)
        {
            return false;
        }
        var control_rect = new Rect();
        control_rect.size = m_box_collider.size;
        control_rect.center = m_camera_trans.localPosition;

        return control_rect.Overlaps(new Rect
        {
            size = item.m_size + border,
            center = item.m_trans.localPosition + m_objects_panel_trans.localPosition
        });
    }

    //------------------------Interface-End---------------------------------------


    public override void Start()
    {
        base.Start();
        var comps = transform.GetComponentsInChildren<RenderContainer>();
        foreach (var c in comps)
        {
            // Clears the dirty flag on every RenderContainer under this object.
            c.m_is_dirty = false;
        }
        m_move_objects_panel = false;
        // A position far from any real one, so the first LateUpdate sees the camera as moved.
        m_last_camera_pos = new Vector3(0, 0, -10000);
        m_item_pool.Init(m_objects_panel_trans);
    }

    protected override void LateUpdate()
    {
        var need_update_scroll_bar = false;
        // Counts as a move at 1 unit or more from m_last_camera_pos. That field is updated only
        // after a move, so slower drifts add up across frames until they pass the threshold.
        if (Vector3.SqrMagnitude(m_last_camera_pos - m_camera_trans.localPosition) >= 1)
        {
            m_start_time = false;
            SetScrollBarState(true);

            UpdateFloatWindowPosition();//修改浮窗位置
            UpdateScrollBarPosition();//修改滚动条位置

            //不管已经移动滚动条，还是未移动滚动条的时候，都要调用一次修改滚动条
            UpdateScrollBar();
            need_update_scroll_bar = true;
        }
        else
        {
            // While the camera is idle, the stop timer starts once and then runs until movement
            // resets m_start_time.
            if (!m_start_time)
            {
                m_start_time = true;
                m_stop_scroll_time = 0;
                StopCoroutine("CaculateScrollStopTime");//防止重复开启协程，引起列表未滚动时，错误的打印滚动调用栈
                StartCoroutine("CaculateScrollStopTime");
            }
        }

        if (m_need_update_index >= 0)
        {
            // A pending replacement forces layout again, so the items after it shift to the new
            // sizes.
            GenerateItemsPlace(m_need_update_index, true);
        }

        var leave_stable_rect = !m_camera_stable_rect.Contains(m_camera_trans.localPosition);
        if (leave_stable_rect || m_need_update_index >= 0)
        {
            m_need_update_index = -1;
            // The visible set is rebuilt only when the camera leaves the stable rectangle or a
            // replacement is pending; the callback fires only for the first of these.
            SetItemListByCameraPos();

            if (leave_stable_rect && m_camera_leave_stable_rect_callback != null)
            {
                m_camera_leave_stable_rect_callback(m_view_center_idx);
            }
        }

        if (need_update_scroll_bar)
        {
            m_last_camera_pos = m_camera_trans.localPosition;
        }

        OnUpdate();//更新virtualItem中设置为不可见的Control
    }

    public void SetCameraLeaveStableRectCallback(Action<int> callback)
    {
        m_camera_leave_stable_rect_callback = callback;
    }

    /// <summary>
    /// Fires on release when the vertical camera offset is below -distance, for example offset -80
    /// with distance 50. Each call adds another handler, and earlier ones stay subscribed.
    /// </summary>
    public void SetDragBottomCallback(Action callback, int distance = 50)
    {
        m_draggable_camera.onPress += (press) =>
        {
            if (press == false && m_draggable_camera.GetCameraOffset().y + distance < 0)
            {
                if (callback != null)
                {
                    callback();
                }
            }
        };
    }

    public void SetDragCallback(Action cb_in_offset, Action cb_out_offset, Action cb_refresh, int distance = 50)
    {
        base.SetDragCallback(cb_in_offset, cb_out_offset, cb_refresh, distance);
    }

    /// <summary>
    /// Fires on release when the vertical camera offset is above distance, for example 80 with
    /// distance 50; each call adds another handler.
    /// </summary>
    public void SetDragTopCallback(Action callback, int distance = 50)
    {
        m_draggable_camera.onPress += (press) =>
        {
            if (press == false && m_draggable_camera.GetCameraOffset().y - distance > 0)
            {
                if (callback != null)
                {
                    callback();
                }
            }
        };
    }

    public void SetPressCallback(Action<bool> callback)
    {
        m_draggable_camera.onPress += callback;
    }

    /// <summary>
    /// A null callback removes DragInViewCallback from onDrag; otherwise it is added, and each drag
    /// reports whether idx is visible.
    /// </summary>
    public void SetDragInViewCallback(int idx, Action<bool> callback)
    {
        m_in_view_callback = callback;
        m_in_view_idx = idx;
        if (callback != null)
        {
            m_draggable_camera.onDrag += DragInViewCallback;
        }
        else
        {
            m_draggable_camera.onDrag -= DragInViewCallback;
        }
    }

    private void DragInViewCallback()
    {
        if (m_in_view_callback != null)
        {
            m_in_view_callback(IsPreviewIndex(m_in_view_idx));
        }
    }

    private void SetItemListByCameraPos(bool first=false)
    {
        // Also moves the stable rectangle that LateUpdate checks.
        Rect view_rect = CalculateCameraViewRect(first);

        if (m_item_list.Count > 0)
        {
            // Demoting first means Using marks only in-view items during the walk, and the
            // transforms just freed can be taken by GetItemTrans.
            SetAllCanReuseItem(view_rect);
            UpdateItemsView(view_rect);
        }

        m_item_pool.SetOtherDeactive();
        m_last_camera_pos = m_camera_trans.localPosition;
    }

    /// <summary>
    /// Worked example, vertical with a 720x1280 view and forward drag: the view rect is 720x1880,
    /// centred 150 below the camera in panel space. The stable rectangle is 720x300, centred 150
    /// below the camera, so it spans from 300 below the camera up to the camera.
    /// </summary>
    private Rect CalculateCameraViewRect(bool first)
    {
        var outer_size = (Vector2)m_view_size;
        var border_size = outer_size;

        var offset_center = Vector2.zero;
        var offset_border_center = Vector2.zero;
        // Compared with the last recorded position, which SetItemListByCameraPos updates only
        // after this calculation. This gives the movement since the previous rebuild.
        var offset_vector = (Vector2)(m_camera_trans.localPosition - m_last_camera_pos);
        if (m_dirction == ScrollDirction.Vertical)
        {
            outer_size.y += c_view_extra_distance;
            border_size.y = c_view_drag_distance;
            if(first)
            {
                m_cur_drag_forward = m_drag_forward;
            }
            else
            {
                // Vertical forward means the camera moved down; with no movement the drag counts
                // as backward.
                m_cur_drag_forward = offset_vector.y < 0;
            }
            offset_center.y = m_cur_drag_forward ? -c_view_offset_distance : c_view_offset_distance;
            offset_border_center.y = m_cur_drag_forward ? -border_size.y / 2 : border_size.y / 2;
        }
        else if (m_dirction == ScrollDirction.Horizontal)
        {
            outer_size.x += c_view_extra_distance;
            border_size.x = c_view_drag_distance;
            if (first)
            {
                m_cur_drag_forward = m_drag_forward;
            }
            else
            {
                // Horizontal forward means the camera moved right.
                m_cur_drag_forward = offset_vector.x > 0;
            }
            offset_center.x = m_cur_drag_forward ? c_view_offset_distance : -c_view_offset_distance;
            offset_border_center.x = m_cur_drag_forward ? border_size.x / 2 : -border_size.x / 2;
        }

        var result_view_rect = new Rect
        {
            size = outer_size,
            center = (Vector2)(m_camera_trans.localPosition - m_objects_panel_trans.localPosition) + offset_center
        };

        m_camera_stable_rect.size = border_size;
        m_camera_stable_rect.center = (Vector2)m_camera_trans.localPosition + offset_border_center;

        return result_view_rect;
    }

    private void UpdateItemsView(Rect view_rect)
    {
        // The centre item needs a position before its overlap can be tested.
        if(m_item_list[m_view_center_idx].m_status == ItemStatus.UnInit)
        {
            GenerateItemsPlace(m_view_center_idx);
        }
        var first_view_idx = 0;
        var last_view_idx = m_item_list.Count - 1;

        var center_item = m_item_list[m_view_center_idx];
        // view_rect覆盖到了m_view_center_idx
        if (view_rect.Overlaps(new Rect
        {
            size = center_item.m_size,
            center = center_item.m_position
        }))
        {
            // Walks down and then up from the centre, filling items as it goes, and stops at the
            // first item that does not overlap. The index where each walk stopped becomes a bound,
            // and a walk that never stops keeps 0 or the last index.
            for (int i = m_view_center_idx; i >= 0; --i)
            {
                if (!SetViewRectItem(view_rect, i))
                {
                    first_view_idx = i;
                    break;
                } 
            }
            for (int i = m_view_center_idx, imax = m_item_list.Count; i < imax; ++i)
            {
                if (!SetViewRectItem(view_rect, i))
                {
                    last_view_idx = i;
                    break;
                } 
            }
        }
        else
        {
            // The centre is out of view, so the list is scanned from 0 for the first overlapping
            // item and the index before the next non-overlapping one. If no such stop is found,
            // the range runs to the last item.
            first_view_idx = -1;
            last_view_idx = -1;

            for (int i = 0, imax = m_item_list.Count; i < imax; ++i)
            {
                if (SetViewRectItem(view_rect, i))
                {
                    if (first_view_idx == -1)
                    {
                        first_view_idx = i;
                    }
                }
                else if (first_view_idx != -1 && last_view_idx == -1)
                {
                    last_view_idx = i - 1;
                    break;
                }
            }

            if (last_view_idx == -1)
            {
                last_view_idx = m_item_list.Count - 1;
            }
        }

        // For example a range from 4 to 10 gives a centre of 7.
        m_view_center_idx = (first_view_idx + last_view_idx) / 2;

    }

    /// <summary>
    /// Returns true for Using records without testing overlap, since SetAllCanReuseItem has just
    /// demoted the out-of-view ones. An UnInit record is laid out first, which places items up to
    /// five past it.
    /// </summary>
    private bool SetViewRectItem(Rect view_rect, int idx)
    {
        var result = false;
        var item = m_item_list[idx];
        if (item.m_status != ItemStatus.Using)
        {
            if(item.m_status == ItemStatus.UnInit)
            {
                GenerateItemsPlace(idx);
                item = m_item_list[idx];
            }
            if (view_rect.Overlaps(new Rect
            {
                size = item.m_size,
                center = item.m_position
            }))
            {
                // A Reusing record lost its transform to another record, so it needs a new one
                // before it can be shown.
                if (item.m_status == ItemStatus.Reusing)
                {
                    item.m_trans = GetItemTrans(item.m_name, idx);
                }
                if (item.m_trans != null)
                {
                    if (!item.m_trans.gameObject.activeSelf)
                    {
                        item.m_trans.gameObject.SetActive(true);
                    }
                }
                // UnValue and Reusing records are filled and positioned here; CanReuse ones were
                // already filled, and layout has already placed them.
                if (item.m_status == ItemStatus.UnValue || item.m_status == ItemStatus.Reusing)
                {
                    SetItemValue(item);
                    item.m_trans.localPosition = item.m_position;
                }
                item.m_status = ItemStatus.Using;

                result = true;
            }
        }
        else
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Lays out five items past idx in the drag direction, so placed items stay ahead of the view.
    /// </summary>
    private void GenerateItemsPlace(int idx, bool force = false)
    {
        if (m_drag_forward)
        {
            GenerateItemsPlaceWhenDragForward(idx + 5, force);
        }
        else
        {
            GenerateItemsPlaceWhenDragBackward(idx - 5, force);
        }
    }

    /// <summary>
    /// Flow layout from the top-left. A stack holds candidate top-left corners, with the spot right
    /// of the last item on top. Example with a 720 width, no padding, 300x100 items and zero
    /// margins: item 0 goes at x -360 and item 1 at -60. Item 2 finds only 120 of space at x 240,
    /// so that piece is discarded and it wraps to x -360, 100 lower, plus the spacing margin.y.
    /// </summary>
    private void GenerateItemsPlaceWhenDragForward(int idx, bool force)
    {
        // The list's own RenderContainer gives the usable width and padding.
        var control = GetComponent<RenderContainer>();
        idx = Mathf.Clamp(idx, 0, m_item_list.Count - 1);
        // Returns early when idx is already placed, unless force is set.
        if (m_item_list[idx].m_status != ItemStatus.UnInit && !force)
        {
            return;
        }

        m_generate_place_item_extreme_idx = Mathf.Max(m_generate_place_item_extreme_idx, idx);

        // Starts at the top-left corner inside the left padding.
        var container_position = new Vector3(m_view_size.x / -2 + control.m_padding.x, m_view_size.y / 2, 0);
        var offset_pieces = new Stack<Vector2>();
        offset_pieces.Push(container_position);
        // last_p holds the right edge and bottom of the previous item; float.MinValue means no
        // bottom yet.
        var last_p = new Vector2(container_position.x, float.MinValue);
        var block_spacing_id = string.Empty;
        var has_same_item = false;
        for (int i = 0; i <= idx; ++i)
        {
            var old_item = m_item_list[i];
            Vector3 real_position = Vector3.zero;
            // Measures records on demand, which also fetches their transforms.
            if (old_item.m_status == ItemStatus.UnInit)
            {
                old_item = SetVirtualItem(i);
            }
            var margin = old_item.m_margin;
            var size = old_item.m_size;
            // The first item in a horizontal list gets no leading margin.
            if (i == 0 && m_dirction == ScrollDirction.Horizontal)
            {
                margin.x = 0;
            }
            block_spacing_id = old_item.m_gap_id;

            Vector2 new_offset = Vector2.zero;
            while (offset_pieces.Count > 0)
            {
                new_offset = offset_pieces.Peek();
                offset_pieces.Pop();

                var target = -m_view_size.x / 2 + control.m_size.x + control.m_padding.x + control.m_padding.y;
                // Horizontal lists always take the top piece. Vertical ones need the rounded space
                // from the piece to the right limit to hold the width plus margin.x.
                if (m_dirction == ScrollDirction.Horizontal
                    || Mathf.RoundToInt(target - new_offset.x) >= Mathf.RoundToInt(size.x + margin.x))
                {
                    // has_same_item becomes true once any piece has been discarded, and stays true
                    // for the rest of the pass. Until then margin.y is 0; after that
                    // JALVERIO.GetBlockSpacingInfo sets it by ref.
                    if (has_same_item)
                    {
                        JALVERIO.GetBlockSpacingInfo(block_spacing_id, old_item.m_gap_id, ref margin.y);
                    }
                    else
                    {
                        margin.y = 0;
                    }
                    real_position = SymeRa.Xml2Prefab.RenderUtil.GetContainerPosition(new_offset, size, margin);
                    break;
                }
                last_p = new Vector2(new_offset.x, float.MinValue);
                has_same_item = true;
            }

            old_item.m_position = real_position;

            if (old_item.m_trans != null)
            {
                old_item.m_trans.localPosition = old_item.m_position;
            }

            // Bottom of the placed item, including its vertical margin.
            var down = new_offset.y - (size.y + margin.y);
            var target_x = new_offset.x;
            // Pieces above the new bottom are covered by the item and are dropped; the x of the
            // last one dropped becomes the x of the piece under the item.
            while (offset_pieces.Count > 0)
            {
                Vector2 temp = offset_pieces.Peek();
                if (temp.y - down > 0.001f)
                {
                    target_x = temp.x;
                    offset_pieces.Pop();
                }
                else
                {
                    break;
                }
            }

            // A piece below the item is added only when its bottom is higher than the previous
            // item's bottom.
            if (down - last_p.y > 0.001f)
            {
                offset_pieces.Push(new Vector2(target_x, down));
            }
            // The next item can start right of this one, on the same top line.
            offset_pieces.Push(new Vector2(new_offset.x + size.x + margin.x, new_offset.y));

            last_p = new Vector2(new_offset.x + size.x + margin.x, down);
        }
    }

    /// <summary>
    /// Mirror of the forward layout: placing starts at the bottom-right and runs from the last item
    /// down to idx, moving left and up.
    /// </summary>
    private void GenerateItemsPlaceWhenDragBackward(int idx, bool force)
    {
        int last_index = m_item_list.Count - 1;
        idx = Mathf.Clamp(idx, 0, last_index);
        if (m_item_list[idx].m_status != ItemStatus.UnInit && !force)
        {
            return;
        }

        m_generate_place_item_extreme_idx = Mathf.Min(m_generate_place_item_extreme_idx, idx);

        // Starts at the bottom-right corner of the view, without padding.
        var container_position = new Vector3(m_view_size.x / 2, m_view_size.y / -2, 0);
        var offset_pieces = new Stack<Vector2>();
        offset_pieces.Push(container_position);
        var last_p = new Vector2(container_position.x, float.MinValue);
        var block_spacing_id = string.Empty;
        var has_same_item = false;
        for (int i = last_index; i >= idx; --i)
        {
            var old_item = m_item_list[i];
            Vector3 real_position = Vector3.zero;
            if (old_item.m_status == ItemStatus.UnInit)
            {
                old_item = SetVirtualItem(i);
            }
            var margin = old_item.m_margin;
            var size = old_item.m_size;
            if (i == last_index && m_dirction == ScrollDirction.Horizontal)
            {
                margin.x = 0;
            }
            block_spacing_id = old_item.m_gap_id;

            Vector2 new_offset = Vector2.zero;
            while (offset_pieces.Count > 0)
            {
                new_offset = offset_pieces.Peek();
                offset_pieces.Pop();

                // Vertical lists need the rounded space from the left edge, half the view width
                // plus x, to hold the width plus margin.x.
                if (m_dirction == ScrollDirction.Horizontal
                    || Mathf.RoundToInt(m_view_size.x / 2 + new_offset.x) >= Mathf.RoundToInt(size.x + margin.x))
                {
                    if (has_same_item)
                    {
                        JALVERIO.GetBlockSpacingInfo(block_spacing_id, old_item.m_gap_id, ref margin.y);
                    }
                    else
                    {
                        margin.y = 0;
                    }
                    // The item's right edge sits margin.x left of the piece and its bottom sits
                    // margin.y above it; the position is the item centre.
                    real_position.x = new_offset.x - size.x / 2 - margin.x;
                    real_position.y = new_offset.y + size.y / 2 + margin.y;
                    real_position.z = 0;
                    break;
                }
                last_p = new Vector2(new_offset.x, float.MinValue);
                has_same_item = true;
            }

            old_item.m_position = real_position;
            if (old_item.m_trans != null)
            {
                old_item.m_trans.localPosition = old_item.m_position;
            }

            // In this direction "down" is the top of the placed item, because stacking goes
            // upward.
            var down = new_offset.y + (size.y + margin.y);
            var target_x = new_offset.x;
            while (offset_pieces.Count > 0)
            {
                Vector2 temp = offset_pieces.Peek();
                // Pieces below the new top are covered by the item and are dropped.
                if (down - temp.y > 0.001f)
                {
                    target_x = temp.x;
                    offset_pieces.Pop();
                }
                else
                {
                    break;
                }
            }

            if (down - last_p.y > 0.001f)
            {
                offset_pieces.Push(new Vector2(target_x, down));
            }
            offset_pieces.Push(new Vector2(new_offset.x - (size.x + margin.x), new_offset.y));

            last_p = new Vector2(new_offset.x - (size.x + margin.x), down);
        }
    }

    /// <summary>
    /// Acts only on UnInit records; other records are returned unchanged.
    /// </summary>
    private Item SetVirtualItem(int idx)
    {
        var item = m_item_list[idx];
        if (item.m_status == ItemStatus.UnInit)
        {
            if (item.m_trans == null)
            {
                item.m_trans = GetItemTrans(item.m_name, idx);
                // Placed far above the view until layout gives it a real position.
                item.m_trans.localPosition = new Vector3(0, 100000, 0);
            }
            //新增的显示区域之后的Element
            if(reuse_size_item_list.Count <= idx)
            {
                // With no cached size, a record without static size is filled with its data to
                // measure it and becomes CanReuse. A static-size record is measured from its
                // unfilled template and becomes UnValue.
                if (!item.m_is_static_size)
                {
                    SetItemValue(item);
                    item.m_status = ItemStatus.CanReuse;
                }
                else
                {
                    item.m_status = ItemStatus.UnValue;
                }

                var control = item.m_trans.GetComponent<RenderContainer>();
                item.m_size = control.m_size;
                item.m_margin = control.m_margin;
                item.m_gap_id = control.m_id;
            }
            else
            {
                // With a cached size, the record becomes UnValue with that size and is not filled,
                // though a transform was still fetched above.
                item.m_status = ItemStatus.UnValue;
                Item reuse_item = reuse_size_item_list[idx];
                item.m_size = reuse_item.m_size;
                item.m_margin = reuse_item.m_margin;
                item.m_gap_id = reuse_item.m_gap_id;
            }
        }
        return item;
    }

    /// <summary>
    /// Uses the record's stored callback when none is given; if both are null nothing happens. The
    /// render tree is rebuilt right after the callback, before callers read the RenderContainer
    /// size.
    /// </summary>
    private void SetItemValue(Item item, Action<Transform, object, int> callback = null)
    {
        if (callback == null)
        {
            callback = item.m_set_value_func;
        }

        if (callback != null)
        {
            callback(item.m_trans, item.m_data, item.m_idx);//客户端 : 设置参数

            var tree = RenderUtil.GenerateRenderTree(item.m_trans);
            RenderUtil.SetRenderTreeDirty(tree);
            RenderUtil.UpdateUI(tree, false);

            // When the pool asks for it, the object is toggled off and back on.
            if (m_item_pool.JudgeItemNeedForceDrawCall(item.m_idx, item.m_trans))
            {
                item.m_trans.gameObject.SetActive(false);
                item.m_trans.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Using records whose rectangle no longer overlaps the view become CanReuse, keeping their
    /// transform until another record takes it.
    /// </summary>
    private void SetAllCanReuseItem(Rect view_rect)
    {
        for (int i = 0, imax = m_item_list.Count; i < imax; ++i)
        {
            var item = m_item_list[i];
            if (item.m_status == ItemStatus.Using)
            {
                if (!view_rect.Overlaps(new Rect
                {
                    size = item.m_size,
                    center = item.m_position
                }))
                {
                    item.m_status = ItemStatus.CanReuse;
                }
            }
        }
    }

    /// <summary>
    /// Takes the transform of the first CanReuse or UnValue record with the same name, from the
    /// start when dragging forward and from the end otherwise. That record becomes Reusing and
    /// loses its transform; the pool is used only when none matches.
    /// </summary>
    private Transform GetItemTrans(string name, int index = 0)
    {
        Transform item_trans = null;
        int count = m_item_list.Count;
        for (int i = 0, imax = count; i < imax; ++i)
        {
            int j = m_cur_drag_forward ? i : count - 1 - i;
            var item = m_item_list[j];
            if (item.m_status == ItemStatus.CanReuse || item.m_status == ItemStatus.UnValue)
            {
                if (item.m_name == name)
                {
                    item_trans = item.m_trans;
                    item.m_status = ItemStatus.Reusing;
                    item.m_trans = null;
                    break;
                }
            }
        }
        if (item_trans == null)
        {
            item_trans = m_item_pool.GetItem(name, index);
        }
        return item_trans;
    }

    /// <summary>
    /// Bounds are recomputed only when the layout extreme has changed. The centre is converted from
    /// panel space to the panel parent's space, while the size is passed through unchanged.
    /// </summary>
    protected override Bounds GetObjectsPanelBounds()
    {
        if (m_generate_place_item_extreme_idx != m_last_generate_place_item_extreme_idx)
        {
            m_last_generate_place_item_extreme_idx = m_generate_place_item_extreme_idx;
            var bound = CalculateItemsBounds();
            m_objects_panel_bounds = new Bounds(m_objects_panel_trans.parent.InverseTransformPoint(m_objects_panel_trans.TransformPoint(bound.center)), bound.size);
        }
        return m_objects_panel_bounds;
    }

    /// <summary>
    /// Measures from the first placed item's top-left, including its left margin, to the last
    /// placed item's bottom-right, including its bottom margin. The size is then scaled along the
    /// scroll axis by total count over placed count: 100 items with 20 placed and 2000 high give
    /// 10000. The box stays anchored at the top-left for forward drag and at the bottom-right for
    /// backward drag.
    /// </summary>
    private Bounds CalculateItemsBounds()
    {
        Vector3 left_top = Vector3.zero;
        Vector3 right_bottom = Vector3.zero;
        Vector3 center = Vector3.zero;
        Vector3 size = Vector3.zero;

        if (m_item_list.Count > 0)
        {
            Item first_item = null;
            Item last_item = null;
            int valid_count = 0;
            if (m_drag_forward)
            {
                first_item = m_item_list[0];
                last_item = m_item_list[m_generate_place_item_extreme_idx];
                valid_count = m_generate_place_item_extreme_idx + 1;
            }
            else
            {
                first_item = m_item_list[m_generate_place_item_extreme_idx];
                last_item = m_item_list[m_item_list.Count - 1];
                valid_count = m_item_list.Count - m_generate_place_item_extreme_idx;
            }
            left_top = first_item.m_position + new Vector3(-first_item.m_size.x / 2 - first_item.m_margin.x, first_item.m_size.y / 2);
            right_bottom = last_item.m_position + new Vector3(last_item.m_size.x / 2, -last_item.m_size.y / 2 - last_item.m_margin.y);
            size = new Vector3(right_bottom.x - left_top.x, left_top.y - right_bottom.y);

            var proportion = m_item_list.Count * 1f / valid_count;
            if (m_dirction == ScrollDirction.Horizontal)
            {
                size = new Vector3(size.x * proportion, size.y);
            }
            else
            {
                size = new Vector3(size.x, size.y * proportion);
            }
            if (m_drag_forward)
            {
                center = left_top + new Vector3(size.x / 2, -size.y / 2);
            }
            else
            {
                center = right_bottom + new Vector3(-size.x / 2, size.y / 2);
            }
        }

        return new Bounds(center, size);
    }

    #region 编辑器下点击使用

    [NoToLua]
    public void SetEditorItems(string items)
    {
        // An empty string gives one entry with count 1 for each panel child, so three children
        // give "1:1,2:1,3:1".
        if (string.IsNullOrEmpty(items))
        {
            var all_list = new List<string>();
            for(int i = 0;i < m_objects_panel_trans.childCount;++i)
            {
                all_list.Add(string.Empty + (i + 1) + ":1");
            }
            items = string.Join(",", all_list.ToArray());
        }
        m_editor_item_str_list = items;
    }

    [NoToLua]
    public void UseEditorItems(Action<Transform, object, int> call_back)
    {
        // Replaces any staged records. Each pair adds count static-size records with null data,
        // named after the 1-based child; UpdateView still has to be called. int.Parse throws on a
        // malformed entry.
        m_item_temp_list.Clear();
        string[] childs = m_editor_item_str_list.Split(',');
        foreach (string child_info in childs)
        {
            string[] the_array = child_info.Split(':');
            int the_idx = int.Parse(the_array[0]) - 1;
            int the_count = int.Parse(the_array[1]);
            AddItems(m_objects_panel_trans.GetChild(the_idx).name, true, new object[the_count], call_back);
        }
    }
    #endregion

    #region 无聊
    private class Item
    {
        public int m_idx;
        public Transform m_trans;
        public Vector3 m_position;

        public Vector2 m_size;
        public Vector2 m_margin;
        public bool m_is_static_size;
        public string m_gap_id;

        public string m_name;
        public object m_data;
        public Action<Transform, object, int> m_set_value_func;

        public ItemStatus m_status;

        /// <summary>
        /// Size, margin, position and gap id are left as they are; only identity, data, callback,
        /// the static flag and the status are reset.
        /// </summary>
        public void Init()
        {
            m_idx = 0;
            m_trans = null;
            m_data = null;
            m_set_value_func = null;
            m_is_static_size = true;
            m_status = ItemStatus.UnInit;
        }
    }

    /// <summary>
    /// UnInit has no size yet; UnValue has a size but no fill; Using is filled and in view;
    /// CanReuse is filled but its transform may be taken; Reusing has lost its transform and needs
    /// a new one when shown.
    /// </summary>
    private enum ItemStatus
    {
        UnInit,
        UnValue,
        Using,
        CanReuse,
        Reusing,
    }
    #endregion

}
