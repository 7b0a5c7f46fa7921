/*
 * Drives a live preview of a laid-out UI window. Awake fills every list-like control with its
 * editor sample items, and Update keeps the layout current each frame. Update builds a RenderTree
 * for the first child on the first frame, marks containers dirty for that pass, then runs
 * RenderUtil.UpdateUI whenever any node is dirty. A dirty tree, or a dirty plain scroll view, also
 * refreshes list views, scroll views and their tab groups, while LYList and LYSelect controls are
 * refilled every frame. Every item callback goes through ListItemSetValue, which cycles tab-group
 * states by item index.
 */
using UnityEngine;
using SymeRa.Xml2Prefab;

public class TestUIWindow : MonoBehaviour
{
    private RenderTree m_tree = null;
    private Transform m_window_trans = null;
    void Awake()
    {
        ConfigUtil.Init();

        // The window root is taken as the first child; later searches look only under it, except
        // the tab-group and marquee searches in Awake, which cover this whole object.
        m_window_trans = this.transform.GetChild(0);

        // Tab groups flagged m_under_controller are skipped here and in ListItemSetValue, so their
        // state is left to whatever controls them.
        LYTabGroup[] label_tab_group_list = this.GetComponentsInChildren<LYTabGroup>();
        foreach (LYTabGroup label_tab_group in label_tab_group_list)
        {
            if (!label_tab_group.m_under_controller)
            {
                label_tab_group.UseEditorActiveName(); 
            }
        }

        LYGrid[] local_grid_list = m_window_trans.GetComponentsInChildren<LYGrid>();
        foreach (LYGrid local_grid in local_grid_list)
        {
            local_grid.UseEditorItems();
        }

        LYMarquee[] marquee_list = this.GetComponentsInChildren<LYMarquee>();
        foreach (LYMarquee marquee in marquee_list)
        {
            marquee.UseEditorItems();
            marquee.UpdateView(1, -1);
        }

        LYList[] common_list = m_window_trans.GetComponentsInChildren<LYList>();
        foreach (LYList common_list_item in common_list)
        {
            // Each sample item is passed to ListItemSetValue with its index, so repeated rows show
            // different tab states.
            common_list_item.UseEditorItems((trans, data, idx) => {
                ListItemSetValue(trans,data,idx);
            });
            common_list_item.UpdateView();
        }

        LYSelect[] select_list = m_window_trans.GetComponentsInChildren<LYSelect>();
        foreach (LYSelect select_list_item in select_list)
        {
            select_list_item.UseEditorItems((trans, data, idx) => {
                ListItemSetValue(trans, data, idx);
            });
            select_list_item.UpdateView();
        }
    }


    void OnGUI()
    {
    }

    void Update()
    {
        // Built on the first Update, after Awake has filled the controls; SetDirty follows so the
        // first IsTreeDirty check finds work to do.
        if (m_tree == null)
        {
            m_tree = RenderUtil.GenerateRenderTree(m_window_trans);
            SetDirty();
        }

        bool is_tree_Dirty = false;
        if (IsTreeDirty(m_tree))
        {
            RenderUtil.UpdateUI(m_tree);
            is_tree_Dirty = true;
        }

        // Scroll views refresh when the layout just changed or when a container inside a plain
        // LYScrollView is dirty; each scroll view's tab groups are re-applied after its
        // UpdateView.
        if (is_tree_Dirty || IsScrollViewDirty())
        {
            LYListView[] list_view_list = m_window_trans.GetComponentsInChildren<LYListView>();
            foreach (LYListView list_view in list_view_list)
            {
                list_view.UseEditorItems((trans, data, idx) => {
                    ListItemSetValue(trans, data, idx);
                });
            }

            LYScrollView[] scroll_view_list = m_window_trans.GetComponentsInChildren<LYScrollView>();
            foreach (LYScrollView scroll_view in scroll_view_list)
            {
                scroll_view.UpdateView(true);
                LYTabGroup[] label_tab_group_list = scroll_view.GetComponentsInChildren<LYTabGroup>();
                foreach (LYTabGroup label_tab_group in label_tab_group_list)
                {
                    if (!label_tab_group.m_under_controller)
                    {
                        label_tab_group.UseEditorActiveName();
                    }
                }
            }
        }
        

        // Unlike list views, lists and selects are refilled and updated on every frame whether or
        // not anything is dirty.
        LYList[] common_list = m_window_trans.GetComponentsInChildren<LYList>();
        foreach (LYList common_list_item in common_list)
        {
            common_list_item.UseEditorItems((trans, data, idx) => {
                ListItemSetValue(trans, data, idx);
            });
            common_list_item.UpdateView();
        }

        LYSelect[] select_list = m_window_trans.GetComponentsInChildren<LYSelect>();
        foreach (LYSelect select_list_item in select_list)
        {
            select_list_item.UseEditorItems((trans, data, idx) => {
                ListItemSetValue(trans, data, idx);
            });
            select_list_item.UpdateView();
        }
    }

    /// <summary>
    /// Activates the tab at position idx modulo the group's tab count, e.g. with 3 tabs idx 4
    /// activates the tab at position 1. m_trans_list must be non-empty, since a zero count makes
    /// the modulo throw DivideByZeroException.
    /// </summary>
    private void ListItemSetValue(Transform trans, System.Object data, int idx)
    {
        LYTabGroup[] local_label_tab_group_list = trans.GetComponentsInChildren<LYTabGroup>();
        foreach (LYTabGroup label_tab_group in local_label_tab_group_list)
        {
            if (!label_tab_group.m_under_controller)
            {
                label_tab_group.Active(label_tab_group.m_trans_list[idx % label_tab_group.m_trans_list.Count].name);
            }
        }
    }

    /// <summary>
    /// Depth-first search that returns as soon as any node, starting with this one, has m_is_dirty
    /// set.
    /// </summary>
    private bool IsTreeDirty(RenderTree tree)
    {
        if (tree.m_node.m_is_dirty)
        {
            return true;
        }

        for (int i = 0; i < tree.m_child_list.Count; ++i)
        {
            if (IsTreeDirty(tree.m_child_list[i]))
            {
                return true;
            }
        }

        return false;
    }

    private bool IsScrollViewDirty()
    {
        LYScrollView[] local_scroll_view_list = m_window_trans.GetComponentsInChildren<LYScrollView>();
        foreach (LYScrollView scroll_view in local_scroll_view_list)
        {
            // An exact type match, so subclasses of LYScrollView are not checked; the container
            // search includes inactive objects.
            if (scroll_view.GetType() == typeof(LYScrollView))
            {
                RenderContainer[] rc_list = scroll_view.transform.GetComponentsInChildren<RenderContainer>(true);
                foreach (RenderContainer rc in rc_list)
                {
                    if (rc.m_is_dirty)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    // for start rendering
    private void SetDirty()
    {
        // Inactive containers are included. Containers under an LYListView or LYGrid, or carrying
        // one on the same object, are cleared instead of set.
        RenderContainer[] rc_list = m_window_trans.GetComponentsInChildren<RenderContainer>(true);
        foreach (RenderContainer rc in rc_list)
        {
            //label has update in ui list
            if (rc.gameObject.GetComponentInParent<LYListView>() == null &&
                rc.gameObject.GetComponentInParent<LYGrid>() == null)
            {
                rc.m_is_dirty = true;
            }
            else
            {
                rc.m_is_dirty = false;
            }
        }
    }
}
