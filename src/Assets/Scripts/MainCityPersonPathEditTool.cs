/*
 * Editor tool for building a walking-path graph, where each point is a GameObject under
 * point_list_root and each edge is a pair of transforms kept at the same index of line_pos1_list
 * and line_pos2_list. Start loads the graph from a JSON config and then wires SceneCamera drag,
 * scroll, click and double-click callbacks that pan the camera, move, add, link, select and delete
 * points. OnDrawGizmos draws the edges in red, and the OnGUI button writes the whole graph back to
 * the same file. last_click_go holds the selected point, which new points and Ctrl/Command clicks
 * link to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class MainCityPersonPathEditTool : MonoBehaviour
{
    Camera camera;
    public Transform point_list_root;
    public GameObject point_prefab;
    /// <summary>
    /// Currently selected point, shown at scale 2; new edges run from the next added or
    /// Ctrl-clicked point to it.
    /// </summary>
    GameObject last_click_go;

    /// <summary>
    /// Every point in order; this order fixes the 1-based vertex indices written to and read from
    /// the config.
    /// </summary>
    public List<Transform> vec_pos_list = new List<Transform>();
    /// <summary>
    /// Edge endpoints: entry i here and entry i of line_pos2_list form one edge, so both lists must
    /// always be added to and removed from together.
    /// </summary>
    public List<Transform> line_pos1_list = new List<Transform>();
    public List<Transform> line_pos2_list = new List<Transform>();

    void Start()
    {
        camera = GetComponent<Camera>();
        SceneCamera sc = GetComponent<SceneCamera>();

        ReadConfig();

        sc.onDrag = delegate (GameObject go, Vector2 delta)
        {
            // A hit whose parent name ends with "point" is a point's child collider; anything else
            // is treated as the ground.
            if (go.transform.parent.name.EndsWith("point"))
            {
                Transform tf = go.transform.parent;
                // The dragged object is hidden during the raycast so the ray can pass it and hit
                // the surface below; its parent is then moved to that hit.
                go.SetActive(false);
                sc.Raycast(Input.mousePosition);
                Vector3 vec = sc.lastWorldPosition;
                go.SetActive(true);
                tf.position = vec;
            }
            else
            {
                Vector3 pos = new Vector3();
                // Panning scales the screen delta by 1/15 and rotates it 45 degrees onto the x/z
                // plane, e.g. delta (15, 0) gives x ≈ 0.707, z ≈ -0.707.
                pos.x = delta.x / 15f * Mathf.Sqrt(2) / 2 + delta.y / 15f * Mathf.Sqrt(2) / 2;
                pos.z = -(delta.x / 15f) * Mathf.Sqrt(2) / 2 + delta.y / 15f * Mathf.Sqrt(2) / 2;
                transform.localPosition += pos;
            }
        };
        sc.onScroll = delegate (GameObject go, float delta)
        {
            camera.fieldOfView += delta;
            // Field of view is kept within 1 to 30 degrees.
            camera.fieldOfView = Mathf.Clamp(camera.fieldOfView, 1, 30);
        };
        sc.onClick = delegate (GameObject go)
        {
            if (!go.transform.parent.name.EndsWith("point"))
            {
                // Clicking the ground adds a point at sc.lastWorldPosition and, if a point is
                // selected, an edge from the new point to it, then makes the new point the
                // selection.
                GameObject pos = GameObject.Instantiate(point_prefab);
                pos.name = "point";
                pos.transform.parent = point_list_root;
                pos.transform.localScale = Vector3.one;
                Vector3 vec = sc.lastWorldPosition;
                pos.transform.position = vec;
                JALVERIO.SetLayer(8, pos.transform, null);
                if (last_click_go != null)
                {
                    line_pos1_list.Add(pos.transform);
                    line_pos2_list.Add(last_click_go.transform);
                    last_click_go.transform.localScale = Vector3.one;
                }
                last_click_go = pos;
                pos.transform.localScale = new Vector3(2, 2, 2);
                vec_pos_list.Add(pos.transform);
            }
            else
            {
                // Clicking a point with left Control or Command held links it to the current
                // selection; with or without the key it then becomes the selection.
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand))
                {
                    if (last_click_go != null)
                    {
                        line_pos1_list.Add(go.transform.parent);
                        line_pos2_list.Add(last_click_go.transform);
                    }
                }
                if (last_click_go != null)
                {
                    last_click_go.transform.localScale = Vector3.one;
                }
                last_click_go = go.transform.parent.gameObject;
                last_click_go.transform.localScale = new Vector3(2, 2, 2);
            }
        };
        sc.onDoubleClick = delegate (GameObject go)
        {
            if (go.transform.parent.name.EndsWith("point"))
            {
                // Double-clicking a point drops every edge touching it, then the point itself;
                // both loops run backwards so RemoveAt doesn't shift entries not yet visited.
                for (int i = line_pos1_list.Count - 1; i >= 0; i--)
                {
                    Transform tf1 = line_pos1_list[i];
                    Transform tf2 = line_pos2_list[i];
                    if (tf1 == go.transform.parent || tf2 == go.transform.parent)
                    {
                        line_pos1_list.RemoveAt(i);
                        line_pos2_list.RemoveAt(i);
                    }
                }
                for (int i = vec_pos_list.Count - 1; i >= 0; i--)
                {
                    if (vec_pos_list[i] == go.transform.parent)
                    {
                        vec_pos_list.RemoveAt(i);
                        break;
                    }
                }
                DestroyImmediate(go.transform.parent.gameObject);
            }
        };
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(40, 20, 100, 25), "保存配置"))
        {
            WriteConfig();
        }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand))
        {
            GUI.Label(new Rect(40, 60, 100, 20), "连接点模式");
        }
        else
        {
            GUI.Label(new Rect(40, 60, 300, 20), "添加点模式(按住control/command进入连接点模式)");
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        for (int i = 0; i < line_pos1_list.Count; i++)
        {
            Transform tf1 = line_pos1_list[i];
            Transform tf2 = line_pos2_list[i];
            Vector3 pos1 = tf1.position;
            // Each line end is raised by the height of a child CapsuleCollider, so every point
            // used in an edge needs one in its children.
            pos1.y += tf1.GetComponentInChildren<CapsuleCollider>().height;
            Vector3 pos2 = tf2.position;
            pos2.y += tf2.GetComponentInChildren<CapsuleCollider>().height;
            Gizmos.DrawLine(pos1, pos2);
        }
    }

    void ReadConfig()
    {
        string filepath = Application.dataPath + "/Resources/prefab/model/main_city_walk_character/config.json";
        string vertex_k = "vertex";
        string edge_k = "edge";
        JSONObject jo = new JSONObject(CFileUtil.LoadFile(filepath));
        // Loading runs only when "vertex" exists; it first destroys all current children of
        // point_list_root, and "edge" is read only after the vertices are built.
        if (jo.HasField(vertex_k))
        {
            for (int i = point_list_root.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(point_list_root.GetChild(i).gameObject);
            }

            var array = jo.GetField(vertex_k).AsArray();
            for (int i = 0; i < array.Count; i++)
            {
                GameObject go = GameObject.Instantiate(point_prefab);
                go.name = "point";
                go.transform.parent = point_list_root;
                // Each vertex is a three-number array used as the local position under
                // point_list_root.
                go.transform.localPosition = new Vector3(float.Parse(array[i][0].ToString()), float.Parse(array[i][1].ToString()), float.Parse(array[i][2].ToString()));
                JALVERIO.SetLayer(8, go.transform, null);
                vec_pos_list.Add(go.transform);
                // After the loop the last loaded point becomes the selection, though it isn't
                // scaled up.
                last_click_go = go;
            }

            if (jo.HasField(edge_k))
            {
                var array2 = jo.GetField(edge_k).AsArray();
                for (int i = 0; i < array2.Count; i++)
                {
                    int from = int.Parse(array2[i][0].ToString());
                    int to = int.Parse(array2[i][1].ToString());

                    // Edge entries are 1-based vertex indices, so [1, 2] links vec_pos_list[0] and
                    // vec_pos_list[1].
                    line_pos1_list.Add(vec_pos_list[from - 1]);
                    line_pos2_list.Add(vec_pos_list[to - 1]);
                }
            }
            else
            {
                Debug.LogError("config.json没有" + edge_k + "字段");
            }
        }
        else
        {
            Debug.LogError("config.json没有" + vertex_k + "字段");
        }
    }

    void WriteConfig()
    {
        string filepath = Application.dataPath + "/Resources/prefab/model/main_city_walk_character/config.json";
        // The JSON is built by hand; max_people, max_speed and min_speed are always written with
        // these fixed values, not with anything read from the loaded file.
        string max_people_k = "\"max_people\": " + 15;
        string max_speed_k = "\"max_speed\": " + 2.5f.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string min_speed_k = "\"min_speed\": " + 1f;
        string vertex_list_k = "[\n";
        {
            // vertex_list_k
            for (int i = 0; i < vec_pos_list.Count; i++)
            {
                // Each point is renamed with its 1-based index through Util.AddParam so the edge
                // loop below can recover that index from the name; this must run before the edges
                // are written.
                vec_pos_list[i].name = Util.AddParam(i + 1) + "point";
                Vector3 vec = vec_pos_list[i].localPosition;
                vertex_list_k += "\t\t[" + vec.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + vec.y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + vec.z.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
                if (i != vec_pos_list.Count - 1)
                {
                    vertex_list_k += ",";
                }
                vertex_list_k += "\n";
            }
            vertex_list_k += "\t]";
        }
        string edge_list_k = "[\n";
        {
            // edge_list_k
            List<Transform> line_from_list = line_pos1_list;
            List<Transform> line_to_list = line_pos2_list;
            for (int i = 0; i < line_from_list.Count; i++)
            {
                // Each endpoint's index is the first Util.GetParamList value of the name set
                // above, so an edge to a point missing from vec_pos_list has no valid index.
                int from_index = int.Parse(Util.GetParamList(line_from_list[i].name)[0]);
                int to_index = int.Parse(Util.GetParamList(line_to_list[i].name)[0]);
                edge_list_k += "\t\t[" + (from_index) + ", " + (to_index) + "]";
                if (i != line_from_list.Count - 1)
                {
                    edge_list_k += ",";
                }
                edge_list_k += "\n";
            }
            edge_list_k += "\t]";
        }
        string result = "{\n" +
        "\t" + max_people_k + ",\n" +
        "\t" + max_speed_k + ",\n" +
        "\t" + min_speed_k + ",\n" +
        "\t";
        result += "\"vertex\": " + vertex_list_k + ",\n";
        result += "\t\"edge\": " + edge_list_k + "\n";
        result += "}";
        // The old file is deleted and the complete text is written in its place.
        File.Delete(filepath);
        StreamWriter sr = new StreamWriter(filepath);
        sr.Write(result);
        sr.Close();
        Debug.LogError("保存成功");

        // 清除名称
        for (int i = 0; i < vec_pos_list.Count; i++)
        {
            string name = vec_pos_list[i].name;
            // Keeps only the text after the first ']' in each name; a name with no ']' is left
            // unchanged.
            vec_pos_list[i].name = name.Substring(name.IndexOf(']') + 1);
        }
    }
}
