/*
 * Drifts one cloud sprite across a rectangular area in a straight line, using the same edge-entry
 * and heading rules as BirdAnim. Init stores the controller, area, scale and base speed;
 * CloudRandomMove then fades the cloud to 0.8 alpha, gives it one of five sprites, places it 10
 * units outside a random edge and tweens it linearly for 10–20 seconds. On completion the
 * transform goes back to CloudBirdAniControl, and ExtendMoveTime extends the path along the same
 * velocity.
 */
using UnityEngine;
using DG.Tweening;

public class CloudAni : MonoBehaviour
{
    private CloudBirdAniControl m_control;
    private Vector2 m_area;
    Vector3 m_start_point;
    Vector3 m_end_point;
    Vector3 m_speed;
    float m_size;

    private TransContainer m_ui_container;
    int m_move_speed;

    /// <summary>
    /// Folder and name prefix that, followed by an id from 0 to 4, form the Resources path of each
    /// cloud sprite.
    /// </summary>
    string m_asset_path = "animation/CloudImg/";
    string m_cloud_prename = "7_97_";
    public void Init(CloudBirdAniControl ctl,Vector2 area, float size,int move_speed)
    {
        m_control = ctl;
        m_area = area;
        m_size = size;
        m_move_speed = move_speed;
        m_ui_container = new TransContainer(transform);
    }

    /// <summary>
    /// 云飘动属性设置
    /// </summary>
    /// <param name="center_pos"></param>
    public void CloudRandomMove(Vector3 center_pos)
    {
        TweenAlpha.Begin(gameObject, 0.5f, 0.8f);
        int tmp_id = Random.Range(0, 5);
        m_ui_container[transform].sortingLayerID = 4;
        Transform tmp_t = m_ui_container[transform]["CloudSpriteRender"].transform;
        // Only x and y take m_size; z stays 1 because the child is a flat sprite.
        tmp_t.localScale = new Vector3(m_size, m_size, 1);

        SpriteRenderer tmp_sr = tmp_t.GetComponent<SpriteRenderer>();

        // Resources.Load returns null when nothing matches the path, which leaves the renderer
        // with no sprite.
        Sprite tmp_s = Resources.Load(m_asset_path + m_cloud_prename + tmp_id, typeof(Sprite)) as Sprite;
        tmp_sr.sprite = tmp_s;
        
        Vector3 tmp_pange = new Vector3();
        //随机一个方向边界进入
        switch (Random.Range(0, 4))
        {
            case 0:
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

        //随机向中心移动
        float x = tmp_pange.x - center_pos.x;
        float z = tmp_pange.z - center_pos.z;

        // Same quadrant rule as BirdAnim: each range points back toward the center, e.g. spawning
        // at x <= 0 and z <= 0 gives 30–60 degrees, heading toward +x and +z.
        int angles = 0;
        if (x > 0 && z > 0)
        {
            angles = Random.Range(-120, -150);
        }
        else if(x > 0 && z <= 0)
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

        Vector3 tmp_dis = new Vector3(Mathf.Cos(Mathf.Deg2Rad * angles), 0, Mathf.Sin(Mathf.Deg2Rad * angles));

        // Clouds vary more in speed than birds: 0.7 to 1.5 times the base, e.g. a base of 4 gives
        // 2.8 to 6 units per second.
        m_speed = Random.Range(0.7f, 1.5f) *  m_move_speed * tmp_dis;

        int time = Random.Range(10, 21);
        m_start_point = tmp_pange;
        m_end_point = (tmp_pange + m_speed * time);

        // Killing running tweens first keeps an older move and its completion callback from acting
        // on this transform.
        transform.DOKill();
        transform.DOLocalMove(m_end_point, time).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }

    /// <summary>
    /// 更改当前的终点,让他继续移动
    /// </summary>
    public void ExtendMoveTime()
    {
        // Continues from the last end point with the stored velocity for another 10–20 whole
        // seconds; m_speed must already be set by CloudRandomMove.
        int time = Random.Range(10, 21);
        m_start_point = m_end_point;
        m_end_point = (m_start_point + m_speed * time);

        transform.DOKill();
        transform.DOLocalMove(m_end_point, time).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }

    /// <summary>
    /// 释放回调
    /// </summary>
    void DestoryItem()
    {
        m_control.DestoryItem(transform);
    }
}
