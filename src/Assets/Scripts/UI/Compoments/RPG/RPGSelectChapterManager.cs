/*
 * Drives a chapter-selection map scene entirely from messages: OnEnable subscribes allAction,
 * which parses a JSON string carrying a numeric type and passes the fields to one handler per
 * type. SceneResourceLoaded has to come first, because it finds the chapter's map under
 * scene_root, counts the nodes, caches node and boss-item positions and hides every node, road and
 * boss item. Later commands show or animate those pieces by a 1-based node index. Hero, monster
 * and effect models are loaded through ResMgr into roots cached in Awake, and every move, turn and
 * scale runs as a linear DOTween tween. Update replays the monster's Win trigger on a timer, and
 * CloseScene tears everything down and removes the listener.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class RPGSelectChapterManager : MonoBehaviour {

    /// <summary>
    /// Set by SceneResourceLoaded; Update does nothing with the monster until it is true.
    /// </summary>
    private bool is_res_loaded = false;

    private int m_chapter_id;

    private Transform m_hero_model_root;
    private Transform m_hero_trans;
    private string m_hero_action;

    private Transform m_monster_model_root;
    private Transform m_monster_trans;
    /// <summary>
    /// Time.time of the last monster trigger, which Update uses to pace the idle Win replay.
    /// </summary>
    private float m_last_monster_time;
    private string m_monster_action;

    private Transform m_reward_model_root;

    private Transform m_eff_root;
    /// <summary>
    /// Effect name used both to load the node highlight effect and to unload it.
    /// </summary>
    private string effName = "Eff_UI_guanqiaguangzhu";

    private Transform m_road_trans;

    private Transform m_unopened_node_trans;
    /// <summary>
    /// World positions of unopened_node_1..N captured at scene load, indexed by node number minus
    /// one, so later animations and the bubble start from the original spot even if a node has
    /// since moved.
    /// </summary>
    private List<Vector3> m_unopened_node_pos_list;
    private Transform m_opened_node_trans;   

    private Transform m_boss_info_trans;
    /// <summary>
    /// One entry per boss node (every third node), so node 6 maps to index 6/3-1 = 1.
    /// </summary>
    private List<Vector3> m_boss_info_pos_list;
    /// <summary>
    /// Filled in call order by UpdateBossInfoItem and read by BossInfoItemBehavior with the same
    /// nodeIndex/3-1 index.
    /// </summary>
    private List<int> m_boss_id_list;

    private Transform m_bubble_root;

    /// <summary>
    /// Tween durations in seconds: move, turn, drop-in, monster sink, star pop, road stretch, and
    /// boss item rise.
    /// </summary>
    private const float TIME_MOVE = 0.6f;
    private const float TIME_ROTATION = 0.15f;
    private const float TIME_DOWN = 0.25f;
    private const float TIME_SINK = 0.8f;
    private const float TIME_SCALE = 0.35f;
    private const float TIME_SCALE_X = 0.15f;
    private const float TIME_UP = 0.4f;

    /// <summary>
    /// Each tweener field keeps only the latest tween of its kind, and OnDispose kills only those.
    /// </summary>
    private Tweener m_move_tweener;
    private Tweener m_rotation_tweener;
    private Tweener m_scale_tweener;

    /// <summary>
    /// Card type of the monster currently loaded; 0 means none, and a different type forces the old
    /// resource to be unloaded first.
    /// </summary>
    private int m_old_monster_card_type = 0;

    /// <summary>
    /// World heights that heroes, monsters and map nodes are lifted to before they drop onto their
    /// target.
    /// </summary>
    private const int ROLE_UP_POS = 20;
    private const int ROAD_UP_POS = 25;

    private const string WALK_ANIM_NAME = "Walk";
    private const string ANIM_VICTORY_STATE_NAME = "Win";

    /// <summary>
    /// Message type codes matched against the "type" field in allAction.
    /// </summary>
    private const int Action_SceneResourceLoaded = 1;
    private const int Action_LoadHero = 2;
    private const int Action_SetHeroAction = 3;
    private const int Action_SetHeroPos = 4;
    private const int Action_MoveHeroToTargetPos = 5;
    private const int Action_LoadMonster = 6;
    private const int Action_SetMonsterPos = 7;
    private const int Action_SetMonsterAction = 8;
    private const int Action_RemoveMonster = 9;
    private const int Action_SetPassAllHeroAndMonsterState = 11;
    private const int Action_OpenNodeBehavior = 12;
    private const int Action_UnopenNodeBehavior = 13;
    private const int Action_RoadBehavior = 14;
    private const int Action_BossInfoItemBehavior = 15;
    private const int Action_ScaleStars = 16;
    private const int Action_SetEffPos = 17;
    private const int Action_LoadEff = 18;
    private const int Action_CloseScene = 20;
    private const int Action_UpdateBossInfoItem = 21;
    private const int Action_Reward = 22;
    private const int Action_Bubble = 23;

    /// <summary>
    /// Default counts, replaced in SceneResourceLoaded by the real child count of opened_node_root.
    /// </summary>
    int ROAD_NUM = 17;
    int NODE_NUM = 18;

    private Vector3 lookVector = new Vector3(513.8551f, 400f, 379.9768f);

    void Awake()
    {
        // Caches the model roots once; every later handler assumes these children exist under
        // model_root.
        Transform model_root = this.transform.Find("model_root");
        m_hero_model_root = model_root.Find("hero_model_root");
        m_monster_model_root = model_root.Find("monster_model_root");
        m_eff_root = model_root.Find("eff_root");
        m_bubble_root = model_root.Find("bubble_root");

        m_unopened_node_pos_list = new List<Vector3>();
        m_boss_info_pos_list = new List<Vector3>();
        m_boss_id_list = new List<int>();

    }

    /// <summary>
    /// Name of the hero model currently loaded; empty means none.
    /// </summary>
    private string m_old_hero_card_type = string.Empty;

    void OnEnable()
    {
        // OnDispose removes this same listener, so CloseScene has to arrive before the object is
        // enabled again, or allAction is subscribed twice.
        MsgManager.AddListener(MsgHelper.Action("RPGSelectChapter", "allAction"), allAction);
    }
   
    /// <summary>
    /// The hashtable has to carry a JSON string under "str". Each branch reads only the fields its
    /// handler needs, and a type that matches no branch is ignored.
    /// </summary>
    private void allAction(Hashtable msg_param)
    {
        // If "str" holds something other than a string, this cast throws.
        string str = (string)msg_param["str"];
        JSONObject jb = new JSONObject(str);
        int type = jb.GetField("type").AsInt();
       

       
        if (type == Action_SceneResourceLoaded)
        {
           
            m_chapter_id = jb.GetField("chapter_id").AsInt();          
            SceneResourceLoaded(m_chapter_id);
        }
        else if (type==Action_LoadHero)
        {
            string name = jb.GetField("name").AsString();
            LoadHero(name);
        }
        else if (type == Action_SetHeroAction)
        {
            string action = jb.GetField("action").AsString();
            SetHeroAction(action);
        }
        else if (type == Action_SetHeroPos)
        {
            Vector3 target_pos = positionString2Vector3(jb.GetField("target_pos").AsString());
            Vector3 next_pos = positionString2Vector3(jb.GetField("next_pos").AsString());
            bool needAnim = jb.GetField("needAnim").AsBool();
            SetHeroPos(target_pos, next_pos, needAnim);
        }
        else if (type==Action_MoveHeroToTargetPos)
        {
            Vector3 target_pos = positionString2Vector3(jb.GetField("target_pos").AsString());
            
            MoveHeroToTargetPos(target_pos);
        }
        else if (type==Action_LoadMonster)
        {
            int cardType = jb.GetField("cardType").AsInt();
            int stage = jb.GetField("stage").AsInt();
            LoadMonster(cardType,stage);
        }
        else if (type==Action_SetMonsterPos)
        {
            Vector3 target_pos = positionString2Vector3(jb.GetField("target_pos").AsString());
            bool needAnim = jb.GetField("needAnim").AsBool();
            SetMonsterPos(target_pos,needAnim);
        }
        else if (type==Action_SetMonsterAction)
        {
            string action = jb.GetField("action").AsString();
            SetMonsterAction(action);
        }
        else if (type==Action_RemoveMonster)
        {
            RemoveMonster();
        }
        else if (type==Action_SetPassAllHeroAndMonsterState)
        {
            SetPassAllHeroAndMonsterState();

        }else if (type==Action_OpenNodeBehavior)
        {
            int nodeIndex = jb.GetField("nodeIndex").AsInt();
            bool isShow = jb.GetField("isShow").AsBool();
            bool needAnim = jb.GetField("needAnim").AsBool();
            OpenNodeBehavior(nodeIndex, isShow, needAnim);
        }
        else if (type == Action_UnopenNodeBehavior)
        {
            int nodeIndex = jb.GetField("nodeIndex").AsInt();
            bool isShow = jb.GetField("isShow").AsBool();
            bool needAnim = jb.GetField("needAnim").AsBool();
            UnopenNodeBehavior(nodeIndex, isShow, needAnim);
        }
        else if (type == Action_RoadBehavior)
        {
            int nodeIndex = jb.GetField("nodeIndex").AsInt();
            bool isShow = jb.GetField("isShow").AsBool();
            bool needAnim = jb.GetField("needAnim").AsBool();
            RoadBehavior(nodeIndex, isShow, needAnim);
        }
        else if (type == Action_BossInfoItemBehavior)
        {
            int nodeIndex = jb.GetField("nodeIndex").AsInt();
            bool isShow = jb.GetField("isShow").AsBool();
            bool needAnim = jb.GetField("needAnim").AsBool();
            BossInfoItemBehavior(nodeIndex, isShow, needAnim);
        }else if (type==Action_UpdateBossInfoItem)
        {
            int nodeIndex = jb.GetField("nodeIndex").AsInt();
            int star = jb.GetField("star").AsInt();
            int boss_id = jb.GetField("boss_id").AsInt();
            UpdateBossInfoItem(nodeIndex, star, boss_id);
        }
        else if (type == Action_ScaleStars)
        {
            int nodeIndex = jb.GetField("nodeIndex").AsInt();
            bool isShow = jb.GetField("isShow").AsBool();
            bool needAnim = jb.GetField("needAnim").AsBool();
            int starIndex = jb.GetField("starIndex").AsInt();
            ScaleStars(nodeIndex, starIndex,isShow, needAnim);
        }
        else if (type == Action_LoadEff)
        {         
            bool showEff = jb.GetField("showEff").AsBool();
            LoadEff(showEff);
        }
        else if (type == Action_SetEffPos)
        {
            Vector3 target_pos = positionString2Vector3(jb.GetField("target_pos").AsString());        
            SetEffPos(target_pos);
        }
        else if (type==Action_Reward)
        {
            bool showEff = jb.GetField("showEff").AsBool();
            LoadReward(showEff);
        }
        else if (type == Action_CloseScene)
        {
            CloseScene();
        }
        else if (type == Action_Bubble)
        {
            int nodeIndex = jb.GetField("nodeIndex").AsInt();
            bool isShow = jb.GetField("isShow").AsBool();
            SetBubblePos(isShow, nodeIndex);
        }
    }
    /// <summary>
    /// Expects "x,y,z" and raises y by 0.2, so "1.5,2,3" becomes (1.5, 2.2, 3). float.Parse follows
    /// the current culture, so the numbers have to use that culture's decimal separator.
    /// </summary>
    private Vector3 positionString2Vector3(string str)
    {       
        string[] positionNum = str.Split(',');
        Vector3 target_pos = new Vector3(float.Parse(positionNum[0]), float.Parse(positionNum[1]) + 0.2f, float.Parse(positionNum[2]));
        return target_pos;      
    }
    
    /// <summary>
    /// Has to run before any node, road, boss item, bubble or reward command, because those look up
    /// the transforms and position lists set here.
    /// </summary>
    private void SceneResourceLoaded(int chapter_id)
    {
        is_res_loaded = true;

        // The chest under the chapter map is what LoadReward later shows or hides.
        m_reward_model_root = this.transform.Find(
            "scene_root/" +
            "RpgSelectChapter_map_" + chapter_id + "/" +
            "map_bg_root/" +
            "Chest");

        Transform chapter_root = this.transform.Find(
            "scene_root/" +
            "RpgSelectChapter_map_" + chapter_id + "/" +
            "chapter_root");

        m_road_trans = chapter_root.Find("road_root");       

        m_opened_node_trans = chapter_root.Find("opened_node_root");
        m_opened_node_trans.gameObject.SetActive(true);
       
        // The number of nodes comes from the scene itself; there is one road fewer than nodes, so
        // 18 nodes give 17 roads.
        NODE_NUM = m_opened_node_trans.childCount;
        ROAD_NUM = NODE_NUM - 1;

        m_unopened_node_trans = chapter_root.Find("unopened_node_root");
        m_unopened_node_pos_list.Clear();
        // Node children are named from 1 to NODE_NUM, and Find returns null if one is missing,
        // which makes .position throw.
        for (int i = 1; i <= NODE_NUM; i++)
        {
            m_unopened_node_pos_list.Add(m_unopened_node_trans.Find("unopened_node_" + i).position);
        }

        m_boss_info_trans = chapter_root.Find("resule_info_root");
        m_boss_info_pos_list.Clear();
        m_boss_id_list.Clear();
        // Hides every piece so that later commands reveal the map step by step; only every third
        // node (3, 6, 9...) has a boss info item.
        for (int i = 1; i <= NODE_NUM; i++)
        {
            UnopenNodeBehavior(i, false, false);
            OpenNodeBehavior(i, false, false);
            if (i <= ROAD_NUM)
            {
                RoadBehavior(i, false, false);
            }

            // Positions are cached in node order, so node 3 lands at index 0 and node 6 at index
            // 1.
            if (i % 3 == 0)
            {
                m_boss_info_pos_list.Add(m_boss_info_trans.Find("info_item_" + i).position);
                BossInfoItemBehavior(i, false, false);
            }
        }
    }

    /// <summary>
    /// Swapping to a different hero name releases the old resource first; loading the same name
    /// again only rebuilds the instance.
    /// </summary>
    private void LoadHero(string name)
    {
        if (m_old_hero_card_type != string.Empty && m_old_hero_card_type != name)
        {
            unloadHero();
        }

        // The name is recorded before the empty check, so passing an empty name leaves no hero
        // loaded and nothing recorded.
        m_old_hero_card_type = name;
       

        // Clears any previous instance so that only one hero sits under the root.
        JALVERIO.DestroyAllChilds(m_hero_model_root.gameObject);

        if (m_old_hero_card_type != string.Empty)
        {
            // The callback renames the instance and stores it, and every later hero command acts
            // on that stored transform.
            Action<object, Transform> m_RoleLoaded = delegate (object obj, Transform trans)
            {
                trans.name = "hero";
                m_hero_trans = trans;
            };

            ResMgr.LoadLordNpc(name, m_RoleLoaded, null, m_hero_model_root.gameObject, false);
        }
    }

    /// <summary>
    /// For example, cardType 10021 and stage 2 load the prefab named "dragon_10021_2". A cardType
    /// of 0 or below clears the monster without loading a new one.
    /// </summary>
    private void LoadMonster(int cardType,int stage)
    { 
        if (m_old_monster_card_type != 0 && m_old_monster_card_type != cardType)
        {
            unloadMonster();
        }
        m_old_monster_card_type = cardType;
        // Resets the recorded action so that a new monster starts as "Idle".
        m_monster_action = "Idle";

        JALVERIO.DestroyAllChilds(m_monster_model_root.gameObject);

        if (cardType > 0)
        {
          Action<object, Transform> m_DragonLoaded = delegate (object obj, Transform trans)
            {
                trans.name = "monster";
                m_monster_trans = trans;               
            };
            string prefab_name = "dragon_" + cardType + "_" + stage;
            ResMgr.LoadDragon(prefab_name, m_DragonLoaded, null, m_monster_model_root.gameObject, low_level: false);
            // If nothing has been stored after the load call, the handler falls back to
            // "dragon_10021_1" and records 10021, so a later unload targets that fallback type.
            if (m_monster_trans == null)
            {
                prefab_name = "dragon_10021_1";
                m_old_monster_card_type = 10021;
                ResMgr.LoadDragon(prefab_name, m_DragonLoaded, null, m_monster_model_root.gameObject, low_level: false);
            }
        }
        
    }

    /// <summary>
    /// Empty or null actions are ignored; otherwise the name is passed on as an Animator trigger on
    /// the loaded hero.
    /// </summary>
    private void SetHeroAction(string action)
    {
        if (!string.IsNullOrEmpty(action))
        {
            m_hero_action = action;

            JALVERIO.SetAnimatorTrigger(action, m_hero_trans);
        }
    }

    /// <summary>
    /// With animation, the hero is placed 20 units up above the target and faced toward next_pos
    /// raised to that same height, so it looks level while it drops onto the target over 0.25 s.
    /// Without animation, it snaps to the target and faces next_pos directly.
    /// </summary>
    private void SetHeroPos(Vector3 target_pos, Vector3 next_pos, bool needAnim)
    {
        if (needAnim)
        {
            next_pos.y = ROLE_UP_POS;
            m_hero_trans.position = new Vector3(target_pos.x, ROLE_UP_POS, target_pos.z);
            m_hero_trans.LookAt(next_pos);
            MoveTransToTargetPos(m_hero_trans, target_pos, TIME_DOWN);
        }
        else
        {
            m_hero_trans.position = target_pos;
            m_hero_trans.LookAt(next_pos);
        }
    }

    /// <summary>
    /// Turning (0.15 s) and moving (0.6 s) start together, so the hero finishes facing the target
    /// long before it arrives.
    /// </summary>
    private void MoveHeroToTargetPos(Vector3 target_pos)
    {
        m_rotation_tweener = m_hero_trans.DOLookAt(target_pos, TIME_ROTATION);
        m_rotation_tweener.SetEase(Ease.Linear);
        m_rotation_tweener.Play();
       
        MoveTransToTargetPos(m_hero_trans, target_pos, TIME_MOVE);
    }

    /// <summary>
    /// With animation, the monster is lifted to height 20 straight above the target and then
    /// dropped back onto the target over 0.25 s.
    /// </summary>
    private void SetMonsterPos(Vector3 target_pos, bool needAnim)
    {
        if (needAnim)
        {
            m_monster_trans.position = new Vector3(target_pos.x, target_pos.y, target_pos.z);
            Vector3 targetPos = m_monster_trans.position;
            m_monster_trans.position = new Vector3(targetPos.x, ROLE_UP_POS, targetPos.z);


            MoveTransToTargetPos(m_monster_trans, targetPos, TIME_DOWN);
        }
        else
        {
            m_monster_trans.position = target_pos;
        }
    }

    /// <summary>
    /// Each accepted trigger also restarts the 5-second timer that Update checks.
    /// </summary>
    private void SetMonsterAction(string action)
    {
        if (!string.IsNullOrEmpty(action))
        {
            m_monster_action = action;
            m_last_monster_time = Time.time;

            JALVERIO.SetAnimatorTrigger(action, m_monster_trans);
        }
    }

    /// <summary>
    /// Sinks the monster 5 units down over 0.8 s; the model stays loaded until it is replaced or
    /// cleared.
    /// </summary>
    private void RemoveMonster()
    {
        Vector3 target_pos = m_monster_trans.position;
        target_pos.y -= 5f;

        MoveTransToTargetPos(m_monster_trans, target_pos, TIME_SINK);
    }

    /// <summary>
    /// Releases the effect, hero and monster resources and destroys their instances, and leaves the
    /// map nodes untouched.
    /// </summary>
    private void SetPassAllHeroAndMonsterState()
    {
        unloadEff();
        unloadHero();
        unloadMonster();

        JALVERIO.DestroyAllChilds(this.transform.Find("model_root/hero_model_root").gameObject);
        JALVERIO.DestroyAllChilds(this.transform.Find("model_root/monster_model_root").gameObject);
        JALVERIO.DestroyAllChilds(this.transform.Find("model_root/eff_root").gameObject);             
    }

    
     /// <summary>
     /// nodeIndex is 1-based and matches the child name opened_node_N. Showing a node loads the
     /// opened-node prefab under it again each time.
     /// </summary>
     private void OpenNodeBehavior(int nodeIndex, bool isShow,bool needAnim)
    {
        Transform node_trans = m_opened_node_trans.Find("opened_node_" + (nodeIndex));

       if (isShow)
        {
            // With animation, the node is raised to height 25 and dropped back to its current
            // position over 0.25 s.
            if (needAnim)
            {
                node_trans.position = new Vector3(node_trans.position.x, node_trans.position.y, node_trans.position.z);
                Vector3 targetPos = node_trans.position;
                node_trans.position = new Vector3(targetPos.x, ROAD_UP_POS, targetPos.z);
                MoveTransToTargetPos(node_trans, targetPos, TIME_DOWN);
               
            }
            else
            {
                Vector3 current_pos = node_trans.position;
                node_trans.position = current_pos;
            }
                node_trans.gameObject.SetActive(true);
            ResMgr.LoadPrefab("UI/Scene/RPGSelectChapter/RPG_opened_node", null, null, node_trans.gameObject);
        }
        else
        {
            node_trans.gameObject.SetActive(false);
        }
        
    }

    /// <summary>
    /// Boss nodes (multiples of 3) get the boss variant prefab. The animated drop uses the position
    /// cached at scene load, not the current one.
    /// </summary>
    private void UnopenNodeBehavior(int nodeIndex, bool isShow, bool needAnim)
    {
        Transform node_trans = m_unopened_node_trans.Find("unopened_node_" + (nodeIndex));
      

        if (isShow)
        {
            if (needAnim)
            {
                node_trans.position = m_unopened_node_pos_list[nodeIndex-1];
                Vector3 targetPos = node_trans.position;
                node_trans.position = new Vector3(targetPos.x,ROAD_UP_POS, targetPos.z);
                MoveTransToTargetPos(node_trans, targetPos, TIME_DOWN);
            }
            else
            {
                Vector3 current_pos = node_trans.position;
                node_trans.position = new Vector3(current_pos.x, node_trans.position.y, current_pos.z);
            }
            node_trans.gameObject.SetActive(true);
            if (nodeIndex % 3 == 0)
            {
                ResMgr.LoadPrefab("UI/Scene/RPGSelectChapter/RPG_unopened_node_boss", null, null, node_trans.gameObject);
            }
            else
            {
                ResMgr.LoadPrefab("UI/Scene/RPGSelectChapter/RPG_unopened_node", null, null, node_trans.gameObject);
            }               
            
        }
        else
        {
            node_trans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// road_N is shown by nodeIndex. With animation, its X scale starts at 0 and stretches to 1
    /// over 0.15 s, so it appears to grow along its length.
    /// </summary>
    private void RoadBehavior(int nodeIndex, bool isShow, bool needAnim)
    {
        Transform target_road_trans = m_road_trans.Find("road_" + nodeIndex);
       

        if (isShow)
        {
            if (needAnim)
            {
                target_road_trans.localScale = new Vector3(0f, 1f, 1f);
                ScaleTrans(target_road_trans,true);
                
            }
            target_road_trans.gameObject.SetActive(true);
        }
        else
        {
            target_road_trans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// star has to be between 1 and 3, because star_pos[star - 1] goes outside the array for any
    /// other value. The star row is shifted left by star count, so 2 stars put stars_root at x =
    /// -0.5.
    /// </summary>
    private void UpdateBossInfoItem(int nodeIndex ,int star,int boss_id)
    {
        Transform target_node_trans = m_boss_info_trans.Find("info_item_" + (nodeIndex));
        float[] star_pos = { -1f, -0.5f, 0f };

        Transform stars_root = target_node_trans.Find("stars_root");
        Vector3 pos = stars_root.localPosition;
        pos.x = star_pos[star - 1];
        stars_root.localPosition = pos;

        // Turns on stars 1..star and turns off the rest; with star = 2, star_1 and star_2 show and
        // star_3 hides.
        for (int i = 1; i <= 3; i++)
        {
            if (star >= i)
            {
                target_node_trans.Find("stars_root/star_" + i).gameObject.SetActive(true);
            }
            else
            {
                target_node_trans.Find("stars_root/star_" + i).gameObject.SetActive(false);
            }
        }

        // Appended and not keyed by node, so bosses have to be updated in node order for
        // BossInfoItemBehavior to pick the right id.
        m_boss_id_list.Add(boss_id);

    }

    /// <summary>
    /// Only nodes that are multiples of 3 have info items. Showing one depends on
    /// UpdateBossInfoItem having already added that boss's id, or the list lookup goes out of
    /// range.
    /// </summary>
    private void BossInfoItemBehavior(int nodeIndex, bool isShow, bool needAnim)
    {
        Transform target_node_trans = m_boss_info_trans.Find("info_item_" + (nodeIndex));
       
        
        if (isShow)
        {
            // The animated path rises 1.8 units from below the cached position over 0.4 s and
            // shrinks all stars to zero so ScaleStars can pop them in one by one. The plain path
            // shows the stars at full size.
            if (needAnim)
            {

                target_node_trans.position = m_boss_info_pos_list[nodeIndex/3-1];
                Vector3 targetPos = target_node_trans.position;
                target_node_trans.position = new Vector3(targetPos.x, targetPos.y-1.8f, targetPos.z);
                MoveTransToTargetPos(target_node_trans, targetPos, TIME_UP);
                
                for (int i = 0; i < 3; i++)
                {
                    target_node_trans.Find("stars_root/star_" + (i + 1)).localScale = new Vector3(0f, 0f, 0f);
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    target_node_trans.Find("stars_root/star_" + (i + 1)).localScale = new Vector3(1f, 1f, 1f);
                }
            }
            target_node_trans.gameObject.SetActive(true);
            Transform image_role_trans = JALVERIO.GetTrans(target_node_trans, "role_root/image_role");
            // Role card prefab path is built from the boss id stored for this node.
            ResMgr.LoadPrefab("UI/Scene/RPGSelectChapter/RPG_role_card/RPG_role_"+m_boss_id_list[nodeIndex/3-1], null, null, image_role_trans.gameObject);
          
        }
        else
        {
            target_node_trans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Grows star_&lt;starIndex&gt; of the given boss item to full size over 0.35 s; it only shows
    /// a change after BossInfoItemBehavior has shrunk that star to zero.
    /// </summary>
    private void ScaleStars(int nodeIndex, int starIndex , bool isShow, bool needAnim)
    {
        Transform target_node_trans = m_boss_info_trans.Find("info_item_" + (nodeIndex)+ "/stars_root/star_" + starIndex);
        ScaleTrans(target_node_trans);
       
    }

    /// <summary>
    /// Each call replaces m_move_tweener, so overlapping moves all keep running but only the newest
    /// one is tracked.
    /// </summary>
    private void MoveTransToTargetPos(Transform trans, Vector3 target_pos, float time = TIME_DOWN)
    {
        m_move_tweener = trans.DOMove(target_pos, time);
        m_move_tweener.SetEase(Ease.Linear);
        m_move_tweener.Play();       
    }

    /// <summary>
    /// isOnlyX stretches just the X axis, which roads use; otherwise all axes scale uniformly,
    /// which stars use.
    /// </summary>
    private void ScaleTrans(Transform trans ,bool isOnlyX =false)
    {
       
        if (isOnlyX)
        {
            m_scale_tweener = trans.DOScaleX(1f, TIME_SCALE_X);
            m_scale_tweener.SetEase(Ease.Linear);
            m_scale_tweener.Play();
        }
        else
        {
            m_scale_tweener = trans.DOScale(1f, TIME_SCALE);
            m_scale_tweener.SetEase(Ease.Linear);
            m_scale_tweener.Play();
        }     
    }

    private void LoadEff(bool showEff)
    {
        Action<object, Transform> m_EffLoaded = delegate (object param, Transform trans)
        {
            trans.name = "eff";
           
        };

        // The effect is loaded only while eff_root is empty, so showing it again reuses the
        // existing instance; hiding only deactivates the root.
        if (showEff)
        {
            m_eff_root.gameObject.SetActive(true);
            if (m_eff_root.childCount == 0)
            {
                ResMgr.LoadEffect(effName, m_EffLoaded, null, m_eff_root.gameObject);
            }
        }
        else
        {
            m_eff_root.gameObject.SetActive(false);
        }
    }
    private void SetEffPos(Vector3 targetPos)
    {
        m_eff_root.position = targetPos;
    }

    /// <summary>
    /// index is a 1-based node number and places the bubble at that node's unopened position cached
    /// at scene load.
    /// </summary>
    private void SetBubblePos(bool isShow,int index)
    {
        if (isShow)
        {
            m_bubble_root.gameObject.SetActive(true);
            m_bubble_root.transform.position = m_unopened_node_pos_list[index-1];
        }
        else
        {
            m_bubble_root.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Needs SceneResourceLoaded to have found the chapter's Chest transform first.
    /// </summary>
    private void LoadReward(bool isShow)
    {
        m_reward_model_root.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// After the scene loads and while a monster exists, it fires Win once 5 s have passed since
    /// the last trigger. Because SetMonsterAction resets the timer, a trigger at t=10 leads to Win
    /// at about t=15, 20, 25, and so on.
    /// </summary>
    void Update()
    {
        if (is_res_loaded && m_monster_trans != null)
        {
            float now = Time.time;

            if (now - m_last_monster_time >= 5f)
            {
                SetMonsterAction(ANIM_VICTORY_STATE_NAME);
            }
        }
    }

    void CloseScene()
    {
         OnDispose();
    }

    /// <summary>
    /// Undoes everything the message handlers set up: it stops tracked tweens, clears node and
    /// boss-item children, releases prefabs, models and the effect, resets the loaded-model records
    /// and empties scene_root.
    /// </summary>
    void OnDispose()
    {
        MsgManager.RemoveListener(MsgHelper.Action("RPGSelectChapter", "allAction"), allAction);
        // 动画
        if (m_move_tweener != null)
        {
            if (m_move_tweener.IsPlaying())
            {
                m_move_tweener.Kill();
            }

            m_move_tweener = null;
        }

        if (m_rotation_tweener != null)
        {
            if (m_rotation_tweener.IsPlaying())
            {
                m_rotation_tweener.Kill();
            }

            m_rotation_tweener = null;
        }

        if (m_scale_tweener != null)
        {
            if (m_scale_tweener.IsPlaying())
            {
                m_scale_tweener.Kill();
            }

            m_scale_tweener = null;
        }
        // Uses NODE_NUM from the last SceneResourceLoaded, so it walks exactly the node children
        // that were counted.
        if (m_opened_node_trans)
        {
            for (int i = 0; i < NODE_NUM; i++)
            {
                JALVERIO.DestroyAllChilds(m_opened_node_trans.GetChild(i).gameObject);
            }
        }

        if (m_unopened_node_trans)
        {
            for (int i = 0; i < NODE_NUM; i++)
            {
                JALVERIO.DestroyAllChilds(m_unopened_node_trans.GetChild(i).gameObject);
            }           
        }
        for (int i = 1; i < m_boss_id_list.Count; i++)
        {
            Transform target_node_trans = m_boss_info_trans.Find("info_item_" + (i*3));
            Transform image_role_trans = JALVERIO.GetTrans(target_node_trans, "role_root/image_role");
            JALVERIO.DestroyAllChilds(image_role_trans.gameObject);
            ResMgr.UnLoadObject("UI/Scene/RPGSelectChapter/RPG_role_" + m_boss_id_list[i]);
        }       
      
        ResMgr.UnLoadObject("UI/Scene/RPGSelectChapter/RPG_opened_node");       
        ResMgr.UnLoadObject("UI/Scene/RPGSelectChapter/RPG_unopened_node_boss");
        ResMgr.UnLoadObject("UI/Scene/RPGSelectChapter/RPG_unopened_node");       
     
        unloadHero();
        unloadMonster();
        unloadEff();

        // Reset so that the next LoadHero or LoadMonster does not try to unload resources that are
        // already released.
        m_old_hero_card_type = string.Empty;
        m_old_monster_card_type = 0;

        JALVERIO.DestroyAllChilds(this.transform.Find("scene_root").gameObject);
        JALVERIO.DestroyAllChilds(this.transform.Find("model_root/hero_model_root").gameObject);
        JALVERIO.DestroyAllChilds(this.transform.Find("model_root/monster_model_root").gameObject);
        JALVERIO.DestroyAllChilds(this.transform.Find("model_root/eff_root").gameObject);
        // Releases the chapter map, using the chapter id stored by SceneResourceLoaded.
        ResMgr.UnLoadObject("UI/Scene/RPGSelectChapter/RpgSelectChapter_map_"+m_chapter_id);

    }

    /// <summary>
    /// Skipped when no hero name is recorded.
    /// </summary>
    private void unloadHero()
    {
        if (m_old_hero_card_type != string.Empty)
        {
            ResMgr.UnLoadLordNpc(m_old_hero_card_type, false);
        }

        
    }

    /// <summary>
    /// Uses the recorded card type with stage 1 in the name, and skips when the type is 0.
    /// </summary>
    private void unloadMonster()
    {
        if (m_old_monster_card_type > 0)
        {
            ResMgr.UnLoadDragon("dragon_" + m_old_monster_card_type + "_1",false);
        }
    }

    private void unloadEff()
    {
        ResMgr.UnLoadEffect(effName);
    }

}
