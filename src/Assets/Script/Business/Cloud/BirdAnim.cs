/*
 * Spawns one bird group just outside a rectangular area around a given center and glides it across
 * in a straight line with DOTween. Init must run first: it stores the owning CloudBirdAniControl,
 * the area, scale and base speed, and wraps this transform in a TransContainer used to find
 * children by name. BirdRandomMove picks an edge, a heading and one of six prefabs, reusing the
 * current prefab instance when the pick repeats, then scatters and desynchronises its children
 * through SetRandom. When a move tween finishes the transform is handed back to the controller,
 * and ExtendMoveTime pushes the end point further along the same velocity.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class BirdAnim : MonoBehaviour
{
    TransContainer m_ui_container;
    string m_asset_path = "animation/";
    private CloudBirdAniControl m_control;
    Vector2 m_area;
    Vector3 m_start_point;
    Vector3 m_end_point;
    Vector3 m_speed;
    float m_size;

    /// <summary>
    /// Base speed in local units per second, before the random 1.2–1.5 multiplier applied in
    /// BirdRandomMove.
    /// </summary>
    int m_move_speed;

    /// <summary>
    /// Name of the prefab currently under pos_root; it is empty until the first spawn, so the first
    /// BirdRandomMove always loads a prefab.
    /// </summary>
    string last_prefab_name = string.Empty;
    /// <summary>
    /// Every loaded instance is renamed to this, so later calls find it under one fixed name
    /// whichever of the six prefabs it came from.
    /// </summary>
    string bird_animation_name = "MapBird";

    public void Init(CloudBirdAniControl ctl, Vector2 area, float size, int move_speed)
    {
        m_control = ctl;
        m_area = area;
        m_size = size;
        m_move_speed = move_speed;
        m_ui_container = new TransContainer(transform);
    }

    /// <summary>
    /// 小鸟出生
    /// </summary>
    /// <param name="center_pos"></param>
    public void BirdRandomMove(Vector3 center_pos)
    {
        TweenAlpha.Begin(transform.gameObject, 0.5f, 1);
        transform.localScale = Vector3.one * m_size;
        Vector3 tmp_pange = new Vector3();
        //随机一个方向边界进入
        switch (Random.Range(0, 4))
        {
            case 0:
                // Each side puts the bird 10 units beyond the half-width or half-height of the
                // area, at a random offset along that edge; e.g. area (200, 100) with case 0 gives
                // x = center.x - 110.
                tmp_pange.x = center_pos.x - (m_area.x / 2f + 10);
                tmp_pange.z = center_pos.z + Random.Range(-m_area.y / 2f, m_area.y / 2f);
                break;
            case 1:
                tmp_pange.x = center_pos.x + (m_area.x / 2f + 10);
                tmp_pange.z = center_pos.z + Random.Range(-m_area.y / 2f, m_area.y / 2f);
                break;
            case 2:
                tmp_pange.x = center_pos.x + Random.Range(-m_area.x / 2f, m_area.x / 2f);
                tmp_pange.z = center_pos.z - (m_area.y / 2f + 10);
                break;
            case 3:
                tmp_pange.x = center_pos.x + Random.Range(-m_area.x / 2f, m_area.x / 2f);
                tmp_pange.z = center_pos.z + (m_area.y / 2f + 10);
                break;
        }
        tmp_pange.y = 0;
        transform.localPosition = tmp_pange;

        //随机移动方向
        float x = tmp_pange.x - center_pos.x;
        float z = tmp_pange.z - center_pos.z;

        // The spawn quadrant relative to the center picks a heading that points back across the
        // area: e.g. x > 0 and z > 0 give an angle between -120 and -150 degrees, whose cosine and
        // sine are both negative, so the bird moves toward -x and -z. The other three ranges work
        // the same way.
        int angles = 0;
        if (x > 0 && z > 0)
        {
            angles = Random.Range(-120, -150);
        }
        else if (x > 0 && z <= 0)
        {
            angles = Random.Range(120, 150);
        }
        else if (x <= 0 && z > 0)
        {
            angles = Random.Range(-30, -60);
        }
        else
        {
            angles = Random.Range(30, 60);
        }

        // Unit direction on the x/z plane; y stays 0, so the flight stays level.
        Vector3 tmp_dis = new Vector3(Mathf.Cos(Mathf.Deg2Rad * angles), 0, Mathf.Sin(Mathf.Deg2Rad * angles));

        // With int bounds the upper bound is excluded, so this is 0, 1 or 2, doubled to 0, 2 or 4;
        // negative headings add one and give odd indices. E.g. heading -135 with a roll of 1
        // yields "MapBird3".
        int tmp_index = Random.Range(0, 3);

        tmp_index = tmp_index * 2;

        if (angles <= 0 || angles == 180)
            tmp_index++;

        string tmp_prefab_name = "MapBird" + tmp_index;

        // Headings between 0 and 90, and those at or below -90, get a 180-degree turn about z; the
        // others keep zero rotation.
        if (angles >= 90)
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
        else if (angles > 0 && angles < 90)
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
        }
        else if (angles > -90 && angles <= 0)
        {
            transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        else
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
        }

        // A new instance is loaded only when the prefab name changes; the old one is destroyed
        // first, and if loading fails the method returns before any tween starts, so the bird
        // stays at its spawn point.
        if (last_prefab_name != tmp_prefab_name)
        {
            Destroy(m_ui_container[bird_animation_name].gameObject);
            GameObject tmp_obj = ResourceManager.LoadInstantiate(m_asset_path + tmp_prefab_name);
            if (tmp_obj == null)
            {
                Debuger.LogError("[bird_obj not exist]: " + tmp_obj);
                return;
            }
            m_ui_container[tmp_obj].layer = transform.gameObject.layer;
            m_ui_container[tmp_obj].gameObject.name = bird_animation_name;
            m_ui_container[tmp_obj].parent = m_ui_container["pos_root"].transform;
            m_ui_container[tmp_obj].transform.localScale = Vector3.one;
            SetRandom(tmp_obj.transform);
            last_prefab_name = tmp_prefab_name;
        }
        else
        {
            Transform tmp_obj_trans = m_ui_container["pos_root"][bird_animation_name].transform;
            SetRandom(tmp_obj_trans);
        }
        m_ui_container[transform].sortingLayerID = 3;

        // E.g. move_speed 5 with a multiplier of 1.3 gives 6.5 units per second; with time 15 the
        // end point lies 97.5 units from the start.
        m_speed = Random.Range(1.2f, 1.5f) * m_move_speed * tmp_dis;

        // Whole seconds from 10 to 20, since the int upper bound is excluded.
        int time = Random.Range(10, 21);
        m_start_point = tmp_pange;
        m_end_point = (tmp_pange + m_speed * time);

        // Killing existing tweens first stops an earlier move, and its OnComplete, from still
        // running on this transform.
        transform.DOKill();
        transform.DOLocalMove(m_end_point, time).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }

    /// <summary>
    /// 更改当前的终点,让他继续移动
    /// </summary>
    public void ExtendMoveTime()
    {
        // Needs BirdRandomMove to have set m_speed and m_end_point; the path continues from the
        // previous end point with the same velocity for another 10–20 seconds.
        int time = Random.Range(10, 21);
        m_start_point = m_end_point;
        m_end_point = (m_start_point + m_speed * time);

        transform.DOKill();
        transform.DOLocalMove(m_end_point, time).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }

    /// <summary>
    /// 销毁动作
    /// </summary>
    void DestoryItem()
    {
        // Runs once the newest move tween completes and passes this transform to the controller.
        m_control.DestoryItem(transform);
    }

    void SetRandom(Transform ani_root)
    {
        // Positions accepted so far; each child is redrawn until it is more than 20 units from all
        // of them, compared through the squared distance 400.
        List<Vector3> tmp_pos_list = new List<Vector3>();
        for (int i = 0, tmp_cou = ani_root.childCount; i < tmp_cou; i++)
        {
            Transform tmp_ta = ani_root.GetChild(i);
            Vector3 t_pos;
            while (true)
            {
                // The sampling square grows with the child count: three children sample x and z in
                // -45..45. The loop retries with no limit until a spot passes.
                t_pos = new Vector3(Random.Range(-tmp_cou * 15f, tmp_cou * 15f), 0, Random.Range(-tmp_cou * 15f, tmp_cou * 15f));
                bool tmp = true;
                for (int j = 0; j < tmp_pos_list.Count; j++)
                {
                    float distance = (tmp_pos_list[j] - t_pos).sqrMagnitude;
                    if (distance <= 20 * 20)
                    {
                        tmp = false;
                        break;
                    }
                }
                if (tmp)
                {
                    tmp_pos_list.Add(t_pos);
                    break;
                }
            }
            tmp_ta.localPosition = t_pos;
            // Starting each child's animator at a random normalized time between 0 and 1 keeps the
            // children from moving in step.
            Animator animator = tmp_ta.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                float t_f = Random.Range(0, 1.0f);
                animator.Play(0, -1, t_f);
            }
        }
    }
}
