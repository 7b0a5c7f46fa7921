/*
 * Turns the UI under a root transform into a scrollable window by attaching a draggable camera,
 * loaded from a prefab, that renders through a viewport rectangle. Init creates this camera. If
 * the root has a BoxCollider, its size is used to place top-left and bottom-right corner markers;
 * the camera gets a copy of that size and the root's collider is then destroyed. UpdateView runs
 * after Init and again after content changes: it takes the root's camera slot from UICameraManeger
 * and moves the corner markers to cancel any horizontal movement of the root. It then either moves
 * the camera back to its start position or fits it to the content a frame later, and links child
 * colliders so dragging them moves this camera.
 */
using UnityEngine;
using System.Collections;

public class CameraView
{
    /// <summary>
    /// Chooses the axis along which the dragged camera moves; none locks both axes.
    /// </summary>
    public enum ScrollDirection
    {
        Horizontal,
        Vertical,
        none,
    }
    //scoll view camera for each block
    GameObject m_scroll_view_camera = null;
    /// <summary>
    /// Set from the prefab in CreateCamera, and handed to every UIDragCamera that UpdateView links
    /// up.
    /// </summary>
    public UIDraggableCamera cur_dragable_camera_sp = null;
    const string dragable_camera_prefab = "prefab/ui/scroll_view_camera_tmp";
    
    //for each view
    CameraQueueObj m_cur_queue_obj = null;
    
    Transform m_cur_root = null;
    GameObject m_top_left = null;
    GameObject m_button_right = null;
    /// <summary>
    /// Corner positions as first placed from the collider; ResetTopBottomPos computes the current x
    /// of each corner from these values.
    /// </summary>
    Vector3 start_tl_pos;
    Vector3 start_br_pos;
    /// <summary>
    /// The root's local position as recorded in Init, used as the reference when the root has moved
    /// since then.
    /// </summary>
    Vector3 m_parent_offset;

    /// <summary>
    /// Computed again on every read, so it always follows the current corner markers and content
    /// bounds.
    /// </summary>
    Vector3 StartPos { get { return CenterLocalPos(); } }

    //if change scale y to x like horizonal scroll direction ,need to change all var about y to x.sucha as below TransBounds.max.y
    Bounds TransBounds
    {
        get
        {
            // Bounds of all widgets under the root, in the root's own space. They are recalculated
            // on every call, so the cost grows with the amount of content.
            return NGUIMath.CalculateRelativeWidgetBounds(m_cur_root, false);
        }
    }

    /// <summary>
    /// For x, takes the midpoint of the corners and shifts it by how far the root has moved from
    /// its recorded local x. For y, places the camera half a window height below the top of the
    /// content, so the view opens at the top. Example: corners at y 200 and -200 with the content
    /// top at 500 give y = 500 - 400/2 = 300.
    /// </summary>
    public Vector3 CenterLocalPos()
    {
        Vector3 corner_center = (m_top_left.transform.localPosition + m_button_right.transform.localPosition) / 2;
        Vector3 corner_interval = m_button_right.transform.localPosition - m_top_left.transform.localPosition;
        Vector3 center_top_local = new Vector3(corner_center.x + m_cur_root.localPosition.x - m_parent_offset.x, TransBounds.max.y - Mathf.Abs(corner_interval.y) / 2, 0);
        return center_top_local;
    }

    /// <summary>
    /// Must be called before UpdateView, LookAtVertical or GetCamera. The root is made active, and
    /// its BoxCollider, if it has one, sets the visible window and is destroyed during this call.
    /// </summary>
    public void Init(Transform root, ScrollDirection cur_direction = ScrollDirection.Vertical)
    {
        m_cur_root = root;
        m_scroll_view_camera = CreateCamera(root, cur_direction);
        m_parent_offset = m_cur_root.localPosition;
        if (m_scroll_view_camera == null)
        {
            Debug.Log("[init scroll_view_camera err].");
        }
        
        // Makes the draggable camera take its drag limits from the content under the root.
        cur_dragable_camera_sp.rootForBounds = root;
        m_cur_queue_obj = new CameraQueueObj();
    }
    /// <summary>
    /// Keeps the window fixed on screen when the root moves sideways, by shifting the child corner
    /// markers the opposite way; y is left as it is. Example: start x -100, recorded root x 0 and
    /// current root x 50 give a marker x of -100 + 0 - 50 = -150.
    /// </summary>
    void ResetTopBottomPos()
    {
        Vector3 tl_pos = m_top_left.transform.localPosition;
        Vector3 br_pos = m_button_right.transform.localPosition;
        Vector3 cur_pos = m_cur_root.localPosition;
        tl_pos.x = start_tl_pos.x + m_parent_offset.x - cur_pos.x;
        br_pos.x = start_br_pos.x + m_parent_offset.x - cur_pos.x;
        m_top_left.transform.localPosition = tl_pos;
        m_button_right.transform.localPosition = br_pos;
    }
    /// <summary>
    /// re_position true jumps the camera back to the top start position; false keeps its place and
    /// fits it to the new content bounds after the frame ends. add_drag_camera links drag handlers
    /// onto children added since the last call.
    /// </summary>
    public void UpdateView(bool re_position = true, bool is_muti_camera = false, bool add_drag_camera = true)
    {
        // Replaces the queue object created in Init with the one the manager gives out for this
        // root, then applies its layer and depth.
        m_cur_queue_obj = UICameraManeger.GetInstance().GetCamera(m_cur_root, false, 0);
        UICameraManeger.SetUILayerDepth(m_cur_root, m_scroll_view_camera, m_cur_queue_obj);
        
        ResetTopBottomPos();
        // An active SpringPosition would keep moving the camera after it is placed here, so it is
        // turned off first.
        SpringPosition sp = m_scroll_view_camera.GetComponent<SpringPosition>();
        if (sp != null)
        {
            sp.enabled = false;
        }
        if (re_position)
        {
            m_scroll_view_camera.transform.localPosition = StartPos;
        }
        else//re gen ui
        {
            // The coroutine is started on the draggable camera's MonoBehaviour, because this class
            // is not a MonoBehaviour and cannot start coroutines itself.
            cur_dragable_camera_sp.StartCoroutine(Constrain());
        }
        

        if (add_drag_camera)
        {
            // Only active children are found. A child that already has a UIDragCamera keeps it and
            // is just pointed at this camera.
            BoxCollider[] childCollider = m_cur_root.GetComponentsInChildren<BoxCollider>();
            foreach (var each in childCollider)
            {
                UIDragCamera drag_camera_sp_child = each.gameObject.GetComponent<UIDragCamera>();
                if (drag_camera_sp_child == null)
                {
                    //slider don't need manual add drag camera ,which will add by ngui itself
                    if(each.transform.parent != null && each.transform.parent.GetComponent<UISlider>() == null)
                        drag_camera_sp_child = each.gameObject.AddComponent<UIDragCamera>();
                }
                if (drag_camera_sp_child != null)
                {
                    drag_camera_sp_child.draggableCamera = this.cur_dragable_camera_sp;
                }
            }
        }
    }

    /// <summary>
    /// Waits for the end of the frame so that content regenerated this frame is counted in the
    /// bounds, then fits the camera inside them.
    /// </summary>
    IEnumerator Constrain()
    {
        yield return new WaitForEndOfFrame();
        cur_dragable_camera_sp.CalculateBounds();
        cur_dragable_camera_sp.ConstrainToBounds(false);
    }

    /// <summary>
    /// Returns null if the prefab cannot be loaded or no UI camera is available. In the second case
    /// the camera object has already been created and placed under the root.
    /// </summary>
    GameObject CreateCamera(Transform root, ScrollDirection cur_direction)
    {
        Util.SetActive(root, true);
        GameObject scroll_camera = Object.Instantiate((GameObject) ResourceManager.Load(dragable_camera_prefab)) as GameObject;
        if (scroll_camera == null)
        {
            Debug.Log("[scroll_view_camera load fail].");
            return null;
        }
        scroll_camera.name = root.name + "_scroll_camera";
        cur_dragable_camera_sp = scroll_camera.GetComponent<UIDraggableCamera>();

        if (cur_direction == ScrollDirection.Vertical)
        {
            // A scale of (0,1) lets dragging move the camera only along y; Horizontal uses (1,0).
            cur_dragable_camera_sp.scale = new Vector2(0, 1);
        }
        else if (cur_direction == ScrollDirection.Horizontal)
        {
            cur_dragable_camera_sp.scale = new Vector2(1, 0);
        }
        else
        {
            cur_dragable_camera_sp.scale = new Vector2(0, 0);
        }
        scroll_camera.transform.parent = root;
        scroll_camera.transform.localScale = Vector3.one;
        scroll_camera.SetActive(false);
        
        //change ui_camera to render other ui_camera
        UIViewport vp = scroll_camera.GetComponent<UIViewport>();
        
        // The root's collider defines the visible window. Without one, no corners are created and
        // the viewport corners stay unset.
        BoxCollider box_collider = root.GetComponent<BoxCollider>();
        if (box_collider != null)
        {
            //Collider copy
            BoxCollider box_collider_temp = scroll_camera.AddComponent<BoxCollider>();
            box_collider_temp.center = Vector3.forward * 10;
            box_collider_temp.size = box_collider.size;

            //Viewport
            vp.sourceCamera = UICameraManeger.GetInstance().GetUICamera();
            if (vp.sourceCamera == null)
            {
                Debug.Log("[important err.view port camera null]");
                return null;
            }
            // Sizes are made positive so that the corner calculations below put top-left at the
            // upper left even when the collider has a negative size.
            box_collider.size = new Vector2(Mathf.Abs(box_collider.size.x), Mathf.Abs(box_collider.size.y));
            
            m_top_left = new GameObject("top_left");
            m_top_left.transform.parent = root;
            m_top_left.transform.localScale = Vector3.one;
            // Example: center (0,0) and size 400x300 give top-left (-200,150) and bottom-right
            // (200,-150).
            start_tl_pos = (box_collider.center + new Vector3(-box_collider.size.x / 2.0f, box_collider.size.y / 2.0f, 0));
            m_top_left.transform.localPosition = start_tl_pos;
            vp.topLeft = m_top_left.transform;
            
            m_button_right = new GameObject("bottom_right");
            m_button_right.transform.parent = root;
            m_button_right.transform.localScale = Vector3.one;
            start_br_pos = box_collider.center + new Vector3(box_collider.size.x / 2.0f, -box_collider.size.y / 2.0f, 0);
            m_button_right.transform.localPosition = start_br_pos;
            vp.bottomRight = m_button_right.transform;
            
            scroll_camera.transform.localPosition = StartPos;
            // Removed once its shape has been copied to the camera's collider and to the corners;
            // only the copy on the camera remains.
            GameObject.Destroy(box_collider);
        }
        UICamera.ReSortCamera();
        return scroll_camera;
    }

    /// <summary>
    /// Moves the camera in world space to the target's height, keeping x and z, then fits it back
    /// inside the content bounds so a target near either end does not scroll the view past the
    /// content.
    /// </summary>
    public void LookAtVertical(Transform trans)
    {
        Vector3 pos = m_scroll_view_camera.transform.position;
        m_scroll_view_camera.transform.position = new Vector3(pos.x, trans.position.y, pos.z);
        cur_dragable_camera_sp.CalculateBounds();
        cur_dragable_camera_sp.ConstrainToBounds(true);
    }

    public Camera GetCamera()
    {
        return m_scroll_view_camera.GetComponent<Camera>();
    }
}
