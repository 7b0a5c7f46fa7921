/*
 * Runs the dragon-feeding scene. Handlers registered on enable receive JSON config and input from
 * the Lua side, and Init then finds the camera, works out the play-area borders on the x = 0
 * plane, loads the scene, dragon and basket, and places the boundary colliders. Touch input
 * arrives through the SceneCamera callbacks: pressing the basket spawns a food item that OnDrag
 * moves and clamps to the borders. On release the food either goes back to the cache (if still
 * over the basket) or is thrown with a clamped velocity taken from the drag speed. Live foods are
 * kept in m_food_trans_list, and LateUpdate keeps the dragon locked onto the first one lying
 * before m_eatable_boundary. Food and reusable effects are parked under cache nodes and reused by
 * name instead of reloaded, and action_end_feed unregisters the handlers and tears everything
 * down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DragonFeedSceneManager : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable and cleared in action_end_feed, so the static GetDragonPosition only reads a
    /// scene that is currently active.
    /// </summary>
    private static DragonFeedSceneManager m_instance = null;

    //食物资源地址
    private static readonly string[] FoodAssetPath = { "ui/scene/dragonfeed/food/food_1" ,
                                                       "ui/scene/dragonfeed/food/food_2" ,
                                                       "ui/scene/dragonfeed/food/food_3" ,
                                                       "ui/scene/dragonfeed/food/food_4" ,
                                                     };

    private const string       FoodAssetPrePath       = "ui/scene/dragonfeed/food/";
    /// <summary>
    /// Added to the food's x before the basket-bounds test in GetFoodPositionState; at 0.0 the
    /// position is tested unchanged.
    /// </summary>
    private const float        FoodBasketOffsetX      = 0.0f;
    /// <summary>
    /// Used by ConstrainDraggingFoodToBounds so the whole item stays inside: with a top border of
    /// 3.0, the food's centre y is capped at 2.8.
    /// </summary>
    private const float        FoodHalfSize           = 0.2f;      //食物尺寸的一半
    /// <summary>
    /// Must match a name in m_config.effects, or PlayDragonFeedEffect returns without playing
    /// anything; UnLoadEffect unloads it by the same name.
    /// </summary>
    private const string       FoodEatenEffectName    = "Eff_feed_posui";
    /// <summary>
    /// LoadBasket starts from the 4 food paths and adds random picks up to this count.
    /// UpdateBasketFood indexes the result by basket slot, so it must be at least the number of
    /// slots under pos_root.
    /// </summary>
    private const int          BasketFoodCount        = 12;        //篮子里的食物个数

    private DragonFeedCtl                     m_dragon_ctl           = null;          //龙控制脚本
    /// <summary>
    /// Set when a press on the basket spawns food, and cleared on release or when the dragon eats
    /// the food mid-drag.
    /// </summary>
    private Transform                         m_dragging_food        = null;          //当前被拖拽的食物
    /// <summary>
    /// Order matters: GetFirstEatableFood returns the earliest-added food that is in the eatable
    /// area.
    /// </summary>
    private List<Transform>                   m_food_trans_list      = new List<Transform>();    //记录食物cache的transform列表
    private DragonFeedConfig                  m_config               = null;          //喂龙配置数据
    private DragonFeedInput                   m_input                = null;          //喂龙输入数据
    private Transform                         m_camera_trans         = null;          //摄像机transform引用
    private Camera                            m_camera               = null;          //摄像机引用
    private SceneCamera                       m_scene_camera         = null;          //摄像机输入控制脚本
    private BoxCollider                       m_food_basket_collider = null;          //食物篮子碰撞盒
    /// <summary>
    /// Starts true, so the first update reporting a non-empty basket fills the slots.
    /// </summary>
    private bool                              m_is_food_basket_empty = true;          //篮子是否为空
    private bool                              m_can_feed             = false;         //是否可以喂养
    private Transform                         m_scene_trans          = null;          //场景根节点transform
    private List<string>                      m_basket_food_random_list = new List<string>();       //篮子食物随机列表
    /// <summary>
    /// Drag delta divided by seconds since the previous drag event; ReleaseFood turns it into a
    /// throw velocity.
    /// </summary>
    private Vector2                           m_drag_speed           = Vector2.zero;  //拖拽时的速度
    private float                             m_last_drag_time       = 0.0f;          //上次拖拽的时间
    //竖直方向边界
    private float                             m_eatable_boundary       = 0.0f;       //龙的可吃食物边界
    private float                             m_left_border            = 0.0f;       //左边界
    private float                             m_right_border           = 0.0f;       //右边界
    private float                             m_bottom_border          = 0.0f;       //底部边界，即场上的地面
    private float                             m_top_border             = 0.0f;       //顶部边界，即篮子范围的最高点
    /// <summary>
    /// Reset to 2000 in Init and pre-incremented for each created food, so later foods get higher
    /// queues and draw over earlier ones.
    /// </summary>
    private int                               m_food_render_queue      = 0;          //食物渲染队列
    /// <summary>
    /// Copied, together with m_lean_dir, into every created food's DragonFoodCtl, and used by
    /// IsUnderLeanCollider.
    /// </summary>
    private Vector3                           m_lean_origin            = Vector3.zero;            //lean碰撞器的原点坐标
    private Vector3                           m_lean_dir               = Vector3.zero;            //lean碰撞器的方向

    void Start()
    {
    }

    /// <summary>
    /// Registers the handlers on every enable; action_end_feed is where they are removed.
    /// </summary>
    void OnEnable()
    {
            m_instance = this;
            InitListener();
    }
    
    //龙的位置
    public static Vector3 GetDragonPosition()
    {
        // Unity's object test, which is false when the instance is null or has been destroyed.
        if ( m_instance )
        {
            // Raises the point by half the capsule height, then converts to viewport coordinates
            // (x and y from 0 to 1 across the view). For example, a dragon at y 0 with capsule
            // height 2 is measured at y 1.
            var dragon_postion = m_instance.m_dragon_ctl.transform.position;
            dragon_postion.y += (m_instance.m_dragon_ctl.GetComponent<CapsuleCollider>().height / 2);
            return m_instance.m_camera.WorldToViewportPoint(dragon_postion);
        }
        else
        {
            // Zero is returned when no feeding scene is active.
            return Vector3.zero;
        }
    }

    private void InitListener()
    {
	    // Each handler is keyed by MsgHelper.Action("DragonFeed", name), and the same key is used
	    // again in UnInitListener.
	    MsgManager.AddListener(MsgHelper.Action("DragonFeed","action_start_feed"),new Callback<Hashtable>(action_start_feed));
	    MsgManager.AddListener(MsgHelper.Action("DragonFeed","action_end_feed"),new Callback<Hashtable>(action_end_feed));
        MsgManager.AddListener(MsgHelper.Action("DragonFeed","action_eat_food"),new Callback<Hashtable>(action_eat_food));
        MsgManager.AddListener(MsgHelper.Action("DragonFeed","action_update_food_basket"),new Callback<Hashtable>(action_update_food_basket));
        MsgManager.AddListener(MsgHelper.Action("DragonFeed","action_play_dragon_level_up_effect"),new Callback<Hashtable>(action_play_dragon_level_up_effect));    
        MsgManager.AddListener(MsgHelper.Action("DragonFeed","action_dragon_collison_with_food"),new Callback<Hashtable>(action_dragon_collison_with_food));
        MsgManager.AddListener(MsgHelper.Action("DragonFeed","action_auto_feed_once"),new Callback<Hashtable>(action_auto_feed_once));
        MsgManager.AddListener(MsgHelper.Action("DragonFeed", "action_change_feed_dragon"), new Callback<Hashtable>(action_change_feed_dragon));
    }
    
    private void UnInitListener()
    {
	    // Removal is given new delegate objects. Under C# delegate equality these compare equal to
	    // the registered ones, because they share the same target and method.
	    MsgManager.RemoveListener(MsgHelper.Action("DragonFeed","action_start_feed"),new Callback<Hashtable>(action_start_feed));
	    MsgManager.RemoveListener(MsgHelper.Action("DragonFeed","action_end_feed"),new Callback<Hashtable>(action_end_feed));
        MsgManager.RemoveListener(MsgHelper.Action("DragonFeed","action_eat_food"),new Callback<Hashtable>(action_eat_food));
        MsgManager.RemoveListener(MsgHelper.Action("DragonFeed","action_update_food_basket"),new Callback<Hashtable>(action_update_food_basket));
        MsgManager.RemoveListener(MsgHelper.Action("DragonFeed","action_play_dragon_level_up_effect"),new Callback<Hashtable>(action_play_dragon_level_up_effect));
        MsgManager.RemoveListener(MsgHelper.Action("DragonFeed","action_dragon_collison_with_food"),new Callback<Hashtable>(action_dragon_collison_with_food));
        MsgManager.RemoveListener(MsgHelper.Action("DragonFeed","action_auto_feed_once"),new Callback<Hashtable>(action_auto_feed_once));
        MsgManager.RemoveListener(MsgHelper.Action("DragonFeed", "action_change_feed_dragon"), new Callback<Hashtable>(action_change_feed_dragon));
    }

    private void action_start_feed(Hashtable msg_param)
    {
        // Both payloads arrive as JSON strings. They must be parsed before Init, because Init
        // reads m_config straight away.
        m_config = JsonUtility.FromJson<DragonFeedConfig>((string)msg_param["config"]);
        m_input  = JsonUtility.FromJson<DragonFeedInput>((string)msg_param["input"]);
        Init();
    }
    /// <summary>
    /// Swaps the dragon without reloading the scene or basket. The dragon and thrown food are
    /// destroyed, and the borders computed by the earlier Init are reused by LoadDragon; cached
    /// food under food_cache is kept.
    /// </summary>
    private void action_change_feed_dragon(Hashtable msg_param)
    {
        JALVERIO.DestroyAllChilds(JALVERIO.GetTrans(transform, "dragon_root").gameObject);
        JALVERIO.DestroyAllChilds(JALVERIO.GetTrans(transform, "food_root").gameObject);
        m_dragon_ctl = null;
        m_food_trans_list = new List<Transform>();
        m_dragging_food = null;
        m_can_feed = false;


        m_config = JsonUtility.FromJson<DragonFeedConfig>((string)msg_param["config"]);
        m_input = JsonUtility.FromJson<DragonFeedInput>((string)msg_param["input"]);
        
        LoadDragon();
    }

    private void action_end_feed(Hashtable msg_param)
    {
        // Handlers are removed before teardown, so no message can reach a half-cleared scene.
        UnInitListener();
        UnInit();
        m_instance = null;
    }

    /// <summary>
    /// Reached through the broadcast in action_dragon_collison_with_food, with the same msg_param
    /// carrying the food transform.
    /// </summary>
    private void action_eat_food(Hashtable msg_param)
    {
        var food = (Transform)msg_param["food"];
        if ( food )
        {
            // If the food is eaten while still held, Lua is told now and the drag is dropped, so
            // the later release in OnPress does not throw it. Food that was already released has
            // been reported at release time.
            if ( food == m_dragging_food )
            {
                BroadcastEatFoodMsgToLua(food);
                m_dragging_food = null;
            }

            // The food leaves the list before its animation starts, so LateUpdate and
            // GetFirstEatableFood stop offering it as a target.
            RemoveFoodFromList(food);
            PlayFoodEatenAnim(food);
            if ( m_input.is_guiding )
            {
                MsgManager.BroadcastToLua(MsgHelper.Action("user", "action_guide_dragon_eat_food"), string.Empty);
            }

            // If the eaten food was the dragon's target, the dragon moves to the first remaining
            // eatable food, or to none.
            if (food == m_dragon_ctl.GetFood())
            {
                var eatable_food = GetFirstEatableFood();
                if (eatable_food)
                {
                    m_dragon_ctl.SetFood(eatable_food);
                }
                else
                {
                    m_dragon_ctl.SetFood(null);
                }
            }
        }
    }


    private void action_update_food_basket(Hashtable msg_param)
    {
        // Expects JSON with the keys is_basket_empty and can_feed.
        var str_json   = new JSONObject((string)msg_param["str"]);
        var is_empty   = str_json["is_basket_empty"].AsBool();
        var can_feed   = str_json["can_feed"].AsBool();
        // UpdateBasketFood compares against the stored flag, so it must run before
        // m_is_food_basket_empty is overwritten.
        UpdateBasketFood(is_empty);
        m_is_food_basket_empty = is_empty;
        m_can_feed = can_feed;
    }


    private void action_play_dragon_level_up_effect(Hashtable msg_param)
    {
        m_dragon_ctl.PlayLevelUpEffect();
    }

    /// <summary>
    /// A collision with the dragon's target starts Eat when the dragon is Idle, EatOver, RotateOver
    /// or Find. It is ignored while the dragon is Rotate, and in other states it is eaten without a
    /// new Eat call. A collision with any other food is eaten only while the dragon is already in
    /// Eat.
    /// </summary>
    private void action_dragon_collison_with_food(Hashtable msg_param)
    {
        var food = (Transform)msg_param["food"];
        if( food == m_dragon_ctl.GetFood() )
        {
            if( ( m_dragon_ctl.State == DragonFeedState.Idle ) ||
                ( m_dragon_ctl.State == DragonFeedState.EatOver ) ||
                ( m_dragon_ctl.State == DragonFeedState.RotateOver ) ||
                ( m_dragon_ctl.State == DragonFeedState.Find ) )
            {
                m_dragon_ctl.Eat();
            }
            else if( m_dragon_ctl.State == DragonFeedState.Rotate )
            {
                // While rotating, the collision is dropped and the food stays in play.
                return;
            }

            // Eating goes through the message bus to action_eat_food rather than a direct call.
            MsgManager.Broadcast(MsgHelper.Action("DragonFeed","action_eat_food"),msg_param);
        }
        else if( m_dragon_ctl.State == DragonFeedState.Eat )
        {
            MsgManager.Broadcast(MsgHelper.Action("DragonFeed","action_eat_food"),msg_param);
        }
    }

    /// <summary>
    /// Spawns food at a fixed point and throws it with a fake drag speed of (-1300·d, 1300·d). For
    /// d = 1, ReleaseFood divides (-1300, 1300) by the divisor and clamps it; the negative x
    /// becomes a z velocity toward the lower-z eatable side. The fixed speed in ReleaseFood applies
    /// instead if the spawn point is under the lean collider.
    /// </summary>
    private void action_auto_feed_once(Hashtable msg_param)
    {
        var str_json = new JSONObject((string)msg_param["str"]);
        var throw_distance  = str_json["throw_distance"].AsFloat();
        if ( m_can_feed )
        {
            CreateFood(
                (obj) =>
                {
                    obj.position = new Vector3(0.0f,1.4f,2.8f);
                    BroadcastEatFoodMsgToLua(obj);
                    ReleaseFood(obj,new Vector2(-1300.0f * throw_distance,1300.0f * throw_distance));
                }
                );
        }
    }

    /// <summary>
    /// Acts only when the emptiness state changes. Emptying moves the first child of each slot to
    /// food_in_basket_cache. Filling gives slot i the food at m_basket_food_random_list[i], reusing
    /// a cached object named by the last path segment (for example "food_2") or loading the prefab
    /// under the slot.
    /// </summary>
    private void UpdateBasketFood(bool empty)
    {
        if ( m_is_food_basket_empty !=empty )
        {
            var pos_root_trans = m_scene_trans.Find("basket_root/pos_root");
            if ( ( empty ) )
            {
                for ( int i = 0,trans_count = pos_root_trans.childCount; i < trans_count; ++i )
                {
                    var trans    = pos_root_trans.GetChild(i);
                    HideFoodInBasket(trans.GetChild(0));
                }
            }
            else
            {
                for ( int i = 0,trans_count = pos_root_trans.childCount; i < trans_count; ++i )
                {
                    var trans           = pos_root_trans.GetChild(i);
                    var food_asset_path = m_basket_food_random_list[i];
                    var food_name       = food_asset_path.Substring(food_asset_path.LastIndexOf("/") + 1);
                    var old_food_trans  = JALVERIO.GetTrans(transform,"food_in_basket_cache/" + food_name);
                    if ( old_food_trans )
                    {
                        BattleSceneUtil.AddChild(trans.gameObject,old_food_trans.gameObject);
                    }
                    else
                    {
                        ResMgr.LoadPrefab(food_asset_path,null,null,trans.gameObject);
                    } 
                }
            }
        }
    }

   
    //初始化
    private void Init()
    {
        // Order matters: the camera and config are needed by CalculateBorderPosition, and
        // LoadDragon reads m_left_border. LoadScene sets m_scene_trans, which LoadBasket and
        // SetColliderPosition then use.
        m_camera_trans         = JALVERIO.GetTrans(transform,"UICamera");
        m_camera               = m_camera_trans.GetComponent<Camera>();
        m_scene_camera         = m_camera_trans.GetComponent<SceneCamera>();
        // The first food created afterwards gets queue 2001.
        m_food_render_queue    = 2000;
        InitSceneCameraCallback();
        CalculateBorderPosition();
        LoadScene();
        LoadDragon();
        LoadBasket();
        SetColliderPosition();
    }

    /// <summary>
    /// Child objects are destroyed first, then resources are unloaded, and finally ClearData resets
    /// the fields for a later start.
    /// </summary>
    private void UnInit()
    {
        ClearScene();
        UnLoadScene();
        UnLoadDragon();
        UnLoadBasket();
        UnLoadFood();
        UnLoadEffect();
        ClearData();
    }

    private void OnClick( GameObject go )
    {
        // Only a direct child of dragon_root counts as the dragon (see IsDragon).
        if ( IsDragon(go) )
        {
            m_dragon_ctl.Fun();
        }
    }

    private void OnPress(GameObject go,bool state)
    {
        // A press on the basket spawns a draggable food when feeding is allowed, and otherwise
        // only tells Lua the basket was clicked. Releasing the press handles any food being
        // dragged.
        if ( state )
        {
            if( IsFoodBasket(go) )
            {
                if ( m_can_feed )
                {
                      // Resets the drag clock so the first OnDrag speed is measured from the
                      // press.
                      m_last_drag_time = Time.time;
                      CreateFood(
                            (obj) =>
                            {
                                // The food appears where the camera's current ray meets the x = 0
                                // play plane, raised by food_create_offset_y.
                                var position = RayToDragonFeedPlanePosition(m_scene_camera.currentRay);
                                obj.position = position + new Vector3(0.0f,m_config.food_create_offset_y,0.0f);
                                m_dragging_food = obj;
                            });
                }
                else
                {
                    MsgManager.BroadcastToLua(MsgHelper.Action("DragonEatDetail", "action_food_basket_clicked"),String.Empty);
                }
            }
        }
        else
        {
            if ( m_dragging_food )
            {
                // Food released over the basket is returned to the cache and forgotten. Anywhere
                // else it is reported to Lua and thrown with the last measured drag speed.
                var food_state = GetFoodPositionState(m_dragging_food);
                if ( food_state == EnumFoodPositionState.InBasket )
                {
                    HideFood(m_dragging_food);
                    RemoveFoodFromList(m_dragging_food);
                }
                else
                {
                     BroadcastEatFoodMsgToLua(m_dragging_food);
                     ReleaseFood(m_dragging_food,m_drag_speed);
                }

                m_dragging_food = null;
            }
        }
    }

    /// <summary>
    /// Picks one of the 4 food paths at random. A cached object with the same name under food_cache
    /// is reused; otherwise the prefab is loaded under food_root. The shared setup callback
    /// configures rendering and physics, registers the food in the list, and then runs the caller's
    /// callback.
    /// </summary>
    private void CreateFood( Action<Transform> create_call_back = null)
    {
        var  food_asset_path = FoodAssetPath[UnityEngine.Random.Range(0,FoodAssetPath.Length)];
        var food_name        = food_asset_path.Substring(food_asset_path.LastIndexOf("/") + 1);
        var old_food_trans   = JALVERIO.GetTrans(transform,"food_cache/" + food_name);
        Action<object, Transform> load_food_start_call_back = ( arg1, arg2 ) =>
        {
            // ZWrite is turned off and each food gets a higher render queue, so overlapping foods
            // sort by creation order.
            var mesh_material = arg2.GetComponentInChildren<Renderer>().material;
            mesh_material.SetFloat("_ZWrite", 0.0f);
            mesh_material.renderQueue = ++m_food_render_queue;
            var rigidbody    = arg2.gameObject.AddComponent<Rigidbody>();
            var food_ctl     = arg2.gameObject.AddComponent<DragonFoodCtl>();
            food_ctl.LeanColliderDir     = m_lean_dir;
            food_ctl.LeanColliderOrigin  = m_lean_origin;

            // Freezing x keeps the food on the x = 0 plane where every border and collider is
            // computed. Gravity stays off until ReleaseFood, and a sleep threshold of 0 stops the
            // body from going to sleep.
            rigidbody.constraints        = RigidbodyConstraints.FreezePositionX;
            rigidbody.useGravity         = false;
            rigidbody.sleepThreshold     = 0.0f;
            rigidbody.drag               = 0.5f;
            rigidbody.angularDrag        = m_config.angular_drag;
            AddFoodToList(arg2);
            if ( create_call_back != null )
            {
                create_call_back(arg2);
            }
        };

        if ( old_food_trans )
        {
            // A cached food has no Rigidbody or DragonFoodCtl (HideFood strips both), so the setup
            // callback can add them again. It is moved back under food_root and set to layer 0.
            old_food_trans.parent   = JALVERIO.GetTrans(transform,"food_root");
            JALVERIO.SetLayer(0,old_food_trans,null);
            load_food_start_call_back(null,old_food_trans);
        }
        else
        {
            ResMgr.LoadPrefab(food_asset_path,load_food_start_call_back,null,JALVERIO.GetTrans(transform,"food_root").gameObject);
        }
    }
    
    //通知lua侧食物被吃
    private void BroadcastEatFoodMsgToLua(Transform food)
    {
            // The food position is sent to Lua as a JSON string {x, y, z} in viewport coordinates.
            var point = new JSONObject(JSONObject.Type.OBJECT); 
            var dfrom = m_camera.WorldToViewportPoint(food.position);
            point.AddField("x",dfrom.x);
            point.AddField("y",dfrom.y);
            point.AddField("z",dfrom.z);
            MsgManager.BroadcastToLua(MsgHelper.Action("DragonEatDetail", "action_eat_food"),point.ToString());
    }

    /// <summary>
    /// Speed is delta over the time since the last drag event; for example, delta (10, 5) over 0.02
    /// s gives (500, 250). A tiny delta (squared length ≤ 0.1) sets the speed to zero, so holding
    /// still before release drops the food instead of throwing it.
    /// </summary>
    private void OnDrag(GameObject go, Vector2 delta)
    {
        if ( m_dragging_food )
        {
              float cur_time = Time.time;
              if ( delta.sqrMagnitude > 0.1f )
              {
                      m_drag_speed = delta / ( cur_time - m_last_drag_time );
                      var food_world_position = RayToDragonFeedPlanePosition(m_scene_camera.currentRay);
                      m_dragging_food.position = food_world_position + new Vector3(0.0f,m_config.food_create_offset_y,0.0f);
                      ConstrainDraggingFoodToBounds(m_dragging_food);
              }
              else
              {
                      m_drag_speed = Vector2.zero;
              }

              // The clock advances on every drag event, including tiny ones.
              m_last_drag_time = cur_time;
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Runs after all Update calls, so target changes made by messages during the frame are settled
    /// here.
    /// </summary>
    void LateUpdate()
    {
        if( m_dragon_ctl )
        {
            //食物被移除列表后，需更新当前锁定食物
            var cur_locked = m_dragon_ctl.GetFood();
            // The dragon has no target, so it takes the earliest-added food in the eatable area,
            // if there is one.
            if ( cur_locked == null )
            {
                var first_eatable = GetFirstEatableFood();
                if ( first_eatable )
                {
                    m_dragon_ctl.SetFood(first_eatable);
                }
            }
            
            //剩余食物个数为0，或者被锁定食物位置状态是不可吃状态，则取消锁定食物
            int eatable_food_count = GetEatableFoodCount();
            // Uses the target read before any retarget, and clears the target when no food is
            // eatable or the old target has left the eatable area.
            if( eatable_food_count == 0 || ( cur_locked != null && GetFoodPositionState(cur_locked) != EnumFoodPositionState.InEatableArea))
            {
                m_dragon_ctl.SetFood(null);           
            }
        }
    }

    //载入场景物体
    private void LoadScene()
    {
        // Loads the feeding scene by name, and the callback parents it under scene_root.
        ResMgr.GetBattleScene("EN_weilong_01",
            ( arg1, arg2 ) =>
            {
                BattleSceneUtil.AddChild(JALVERIO.GetTrans(transform,"scene_root").gameObject,arg2.gameObject);
            },
            null,
            false 
            );
        // The scene's transform is taken as the first child of scene_root; basket and collider
        // setup look nodes up beneath it.
        m_scene_trans = JALVERIO.GetTrans(transform,"scene_root").GetChild(0);
    }
   
    //场景资源管理
    private void ClearScene()
    {
        // Destroys everything under each root, including both food caches and the effect cache.
        JALVERIO.DestroyAllChilds(JALVERIO.GetTrans(transform,"scene_root").gameObject);
        JALVERIO.DestroyAllChilds(JALVERIO.GetTrans(transform,"dragon_root").gameObject);
        JALVERIO.DestroyAllChilds(JALVERIO.GetTrans(transform,"food_root").gameObject);
        JALVERIO.DestroyAllChilds(JALVERIO.GetTrans(transform,"food_cache").gameObject);
        JALVERIO.DestroyAllChilds(JALVERIO.GetTrans(transform,"food_in_basket_cache").gameObject);
        JALVERIO.DestroyAllChilds(JALVERIO.GetTrans(transform,"effect_root").gameObject);
        JALVERIO.DestroyAllChilds(JALVERIO.GetTrans(transform,"effect_cache_root").gameObject);
    }

    /// <summary>
    /// Borders and the render queue are not reset here; Init recomputes them on the next start.
    /// </summary>
    private void ClearData()
    {
        m_dragon_ctl = null;
        m_food_trans_list = new List<Transform>();
        m_dragging_food = null;
        m_config = null;
        m_input = null;
        m_camera_trans = null;
        m_camera = null;
        m_scene_camera = null;
        m_food_basket_collider = null;
        m_is_food_basket_empty = true;
        m_can_feed = false;
        m_basket_food_random_list.Clear();
    }

    //加载龙
    private void LoadDragon()
    {
        // In the callback the dragon gets a DragonFeedCtl configured from m_config and m_input. It
        // starts at z = left border + dragon_init_distance, so a left border of -3 and a distance
        // of 1.5 give z = -1.5. m_dragon_ctl is assigned only after ctl.Init.
        ResMgr.LoadDragon(m_input.dragon_model_name,
        (arg1,arg2)=>
        {
            var go  = arg2.gameObject;
            var ctl = go.AddComponent<DragonFeedCtl>();
            ctl.DragonType             = (EnumDargonType)m_input.dragon_type;
            ctl.InitPosition           = new Vector3(0.0f,0.0f,m_left_border + m_config.dragon_init_distance);
            ctl.WaitFedIntervalFloor   = m_config.wait_fed_interval_floor;
            ctl.WaitFedIntervalCeil    = m_config.wait_fed_interval_ceil;
            ctl.WalkSpeed              = m_config.walk_speed;
            ctl.DragonHeadHalfSize     = m_config.dragon_head_half_size;
            ctl.DragonEatFoodDistance  = m_config.dragon_eat_food_distance;
            ctl.LeftBorderZ            = m_left_border;
            ctl.RightBorderZ           = m_right_border;
            ctl.FoodSilienceDistance   = m_config.food_silience_distance;
            ctl.FoodSilienceFrameCount = m_config.food_silience_frame_count;
            ctl.RotationRight          = new Vector3(m_config.dragon_right_rotation[0],m_config.dragon_right_rotation[1],m_config.dragon_right_rotation[2]);
            ctl.RotationLeft           = new Vector3(m_config.dragon_left_rotation[0],m_config.dragon_left_rotation[1],m_config.dragon_left_rotation[2]);
            ctl.DragonTargetPositionOffset = m_config.dragon_target_position_offset;
            ctl.DragonHeadCenterOffset = GetDragonHeadCenterOffset(m_input.dragon_model_name);
            ctl.DragonRotationDuration = m_config.dragon_rotation_duration;
            ctl.Init();
            m_dragon_ctl = ctl;
        },null,JALVERIO.GetTrans(transform,"dragon_root").gameObject,false);
    }

    /// <summary>
    /// Linear search by model name; an unlisted model gets a zero offset.
    /// </summary>
    private Vector3 GetDragonHeadCenterOffset(string dragon_name)
    {
        for ( int i = 0,count = m_config.dragon_head_center_offset.Count; i < count; ++i )
        {
            if ( m_config.dragon_head_center_offset[i].name == dragon_name )
            {
                return new Vector3(
                        m_config.dragon_head_center_offset[i].offset[0],
                        m_config.dragon_head_center_offset[i].offset[1],
                        m_config.dragon_head_center_offset[i].offset[2]
                        );
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// The list starts with each food path once, is padded with random picks to BasketFoodCount,
    /// and is then shuffled.
    /// </summary>
    private void LoadBasket()
    {
        //场景上碰撞盒
        m_food_basket_collider = m_scene_trans.Find("basket_root/collider_basket").GetComponent<BoxCollider>();

        //篮子食物随机
        m_basket_food_random_list = new List<string>(FoodAssetPath);
        for ( int i = FoodAssetPath.Length; i < BasketFoodCount; ++i )
        {
            m_basket_food_random_list.Add(FoodAssetPath[UnityEngine.Random.Range(0,FoodAssetPath.Length)]);
        }
        m_basket_food_random_list.Sort(RandomSortBasketFood);
    }

    private int RandomSortBasketFood(string s1,string s2)
    {
        // Range(0, 100) yields 0–99, so this returns a value from -49 to 50 that ignores both
        // arguments, which makes the sort order random.
        return 50 - UnityEngine.Random.Range(0,100);
    }

    //计算游戏场景边界
    private void CalculateBorderPosition()
    {
        //上下边界位置计算
        var top_position = RayToDragonFeedPlanePosition(m_camera.ViewportPointToRay(new Vector2(0,m_config.top_border_viewport_y)));
        m_top_border     = top_position.y;
        m_left_border    = top_position.z;

        //左右边界直接计算
        var right_position = RayToDragonFeedPlanePosition(m_camera.ScreenPointToRay(new Vector2(m_camera.pixelWidth,m_camera.pixelHeight)));
        m_right_border     = right_position.z;
        m_bottom_border    = 0.0f;
    }


    //设置碰撞器位置
    private void SetColliderPosition()
    {
        // Places the play-area colliders at the computed borders and the lean collider at the
        // basket's left edge, then derives the eatable boundary from that edge.
        var collider_trans_top    = JALVERIO.GetTrans(transform,"collider_root/top");
        var collider_trans_bottom = JALVERIO.GetTrans(transform,"collider_root/bottom");
        var collider_trans_left   = JALVERIO.GetTrans(transform,"collider_root/left");
        var collider_trans_right  = JALVERIO.GetTrans(transform,"collider_root/right");
        var collider_trans_lean   = JALVERIO.GetTrans(transform,"collider_root/lean");
        var basket_left_border    = m_scene_trans.Find("basket_left_border").position.z;

        //顶部碰撞器位置
        var top_position    = collider_trans_top.position;
        top_position.y      = m_top_border;
        collider_trans_top.position = top_position;

        //左右碰撞器位置
        var left_position    = collider_trans_left.position;
        left_position.z      = m_left_border;
        collider_trans_left.position = left_position;

        var right_position   = collider_trans_right.position;
        right_position.z     = m_right_border;
        collider_trans_right.position = right_position;

        var lean_position    = collider_trans_lean.position;
        lean_position.z      = basket_left_border;
        collider_trans_lean.position = lean_position;

        //篮子边界线
        m_eatable_boundary = basket_left_border + m_config.eatable_area_offset;

        //lean碰撞器设置
        m_lean_origin    = collider_trans_lean.position;
        // Read after the lean collider has been moved, so the origin matches its new position.
        m_lean_dir       = collider_trans_lean.up;

        //碰撞器Layer设置
        JALVERIO.SetLayer(1,collider_trans_top,null);
        JALVERIO.SetLayer(1,collider_trans_bottom,null);  
        JALVERIO.SetLayer(1,collider_trans_left,null);  
        JALVERIO.SetLayer(1,collider_trans_right,null);  
        JALVERIO.SetLayer(1,collider_trans_lean,null); 
    }

    //卸载游戏场景
    private void UnLoadScene()
    {
        // Unloads the scene by the same name LoadScene used.
        ResMgr.UnLoadBattleScene("EN_weilong_01",false);
    }
    
    //卸载龙资源
    private void UnLoadDragon()
    {
    }
    
    //卸载篮子
    private void UnLoadBasket()
    {
    }

    //卸载食物物体
    private void UnLoadFood()
    {
        // Unloads each of the 4 food prefab paths used by CreateFood.
        for ( int i = 0,count = FoodAssetPath.Length; i < count; ++i )
        {
            ResMgr.UnLoadObject(FoodAssetPath[i]);
        }
    }

    private void UnLoadEffect()
    {
        // Unloads the eaten-food effect and the level-up effect by name.
        ResMgr.UnLoadEffect(FoodEatenEffectName);
        ResMgr.UnLoadEffect("eff_longweiyangshengji");
    }

    //隐藏食物
    private void HideFood(Transform dragged_food)
    {
        // Stripping the physics and controller leaves the food inert in the cache, and CreateFood
        // adds both again on reuse. Moving it to x 1000 takes it far off the x = 0 play plane.
        Destroy(dragged_food.GetComponent<Rigidbody>());
        Destroy(dragged_food.GetComponent<DragonFoodCtl>());
        dragged_food.parent   = JALVERIO.GetTrans(transform,"food_cache");
        //食物缓存
        dragged_food.position = new Vector3(1000.0f,0.0f,0.0f);
    }
    
    //隐藏篮子里的食物
    private void HideFoodInBasket(Transform dragged_food)
    {
        // Same as HideFood, but the food goes to the basket cache, where UpdateBasketFood looks
        // for it.
        Destroy(dragged_food.GetComponent<Rigidbody>());
        Destroy(dragged_food.GetComponent<DragonFoodCtl>());
        dragged_food.parent   = JALVERIO.GetTrans(transform,"food_in_basket_cache");
        //食物缓存
        dragged_food.position = new Vector3(1000.0f,0.0f,0.0f);
    }

    //松开按键时食物的动力学行为
    private void ReleaseFood(Transform dragged_food,Vector2 drag_speed)
    {
        // Expects the Rigidbody and DragonFoodCtl that CreateFood added.
        var dragged_food_rigidbody    = dragged_food.GetComponent<Rigidbody>();
        dragged_food_rigidbody.useGravity = true;
        dragged_food.GetComponent<DragonFoodCtl>().Released = true;
        //若食物在lean碰撞器下面，则直接给食物一个最大的初速度在z方向
        //这样避免食物在lean碰撞器下面画圈圈卡死
        if ( IsUnderLeanCollider(dragged_food.position) )
        {
            // Full speed upward and toward -z.
            dragged_food_rigidbody.velocity = new Vector3(0,m_config.food_release_speed_limit,-m_config.food_release_speed_limit);
        }
        else
        {
            // Drag x becomes z velocity and drag y becomes y velocity, each divided and then
            // clamped to ±limit. With divisor 100 and limit 8, (-1300, 1300) becomes (-13, 13),
            // then (-8, 8), giving velocity (0, 8, -8).
            var drag_speed_y = drag_speed.y / m_config.food_release_speed_divisor;
            var drag_speed_x = drag_speed.x / m_config.food_release_speed_divisor;
            if ( Mathf.Abs(drag_speed_y) > m_config.food_release_speed_limit )
            {
                drag_speed_y =  (drag_speed_y > 0 ? 1 : -1) * m_config.food_release_speed_limit;
            }
            if ( Mathf.Abs(drag_speed_x) > m_config.food_release_speed_limit )
            {
                drag_speed_x =  (drag_speed_x > 0 ? 1 : -1) * m_config.food_release_speed_limit;
            }
            dragged_food_rigidbody.velocity = new Vector3(0,drag_speed_y,drag_speed_x);
        }
    }
    
    //获取食物位置状态
    private EnumFoodPositionState GetFoodPositionState(Transform trans)
    {
        // Tests run in order, so a food that is below the boundary and also inside the basket
        // bounds counts as eatable.
        if ( trans.position.z < m_eatable_boundary )
        {
            return EnumFoodPositionState.InEatableArea;
        } 
        else if( m_food_basket_collider.bounds.Contains(trans.position + new Vector3(FoodBasketOffsetX,0,0)) )
        {
            return EnumFoodPositionState.InBasket;
        }
        else
        {
            return EnumFoodPositionState.InUnEatableArea;
        }
    }

    //将被拖的食物添加到管理食物的列表中
    private void AddFoodToList(Transform trans)
    {
        m_food_trans_list.Add(trans);
    }

    //将食物从列表中移除
    private void RemoveFoodFromList(Transform food_trans)
    {
        // Removes only the first match; a food not in the list is ignored.
        for ( int i = 0,count = m_food_trans_list.Count; i < count; ++i )
        {
            if ( m_food_trans_list[i] == food_trans )
            {
                m_food_trans_list.RemoveAt(i);
                break;
            }
        }
    }

    //获取第一个面前可吃食物
    private Transform GetFirstEatableFood()
    {
        // Returns the earliest-added food in the eatable area, or null.
        for ( int i = 0,count = m_food_trans_list.Count; i < count; ++i )
        {
            var state = GetFoodPositionState(m_food_trans_list[i]);
            if ( state == EnumFoodPositionState.InEatableArea )
            {
                return m_food_trans_list[i];
            }
        }
        return null;
    }

    private int GetEatableFoodCount()
    {
        int count = 0;
        for ( int i = 0,list_count = m_food_trans_list.Count; i < list_count; ++i )
        {
            var state = GetFoodPositionState(m_food_trans_list[i]);
            if ( state == EnumFoodPositionState.InEatableArea )
            {
                count++;
            }
        }
        return count;
    }

    private void InitSceneCameraCallback()
    {
        // All pointer input for the scene arrives through these three SceneCamera callbacks.
        m_scene_camera.onClick   = OnClick;
        m_scene_camera.onPress   = OnPress;
        m_scene_camera.onDrag    = OnDrag; 
    }

   //判断点击对象是否为龙
    private bool IsDragon(GameObject go)
    {
        // Only the object's direct parent is checked, so a collider nested deeper in the dragon
        // model does not count.
        if ( go.transform.parent && go.transform.parent.name == "dragon_root")
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private bool IsFoodBasket(GameObject go)
    {
        // Matches any object whose name ends in "_basket", such as the scene's collider_basket.
        return go.name.EndsWith("_basket");
    }

    //射线转换到龙喂食系统平面
    //部分游戏物体使用世界坐标时需要转换到当前平面
    private Vector3 RayToDragonFeedPlanePosition(Ray ray)
    {
        // Solves origin.x + t·direction.x = 0; for example, origin x = -10 and direction x = 0.5
        // give t = 20.
        var distance = (0 - ray.origin.x) / ray.direction.x;
		var hitPos = ray.origin + ray.direction * distance;
		return hitPos;
    }

    //判断点是否在lean碰撞器之下
    private bool IsUnderLeanCollider(Vector3 point)
    {
        // Steps along the lean line from its shifted origin by point.y / dir.y. A point whose z is
        // at or past the line's z there counts as under it.
        var distance = point.y / m_lean_dir.y;
        var intersect_point = m_lean_origin + DragonFeedConst.LeanOffSet + m_lean_dir * distance;
        if ( point.z >= intersect_point.z)
        {
            return true;
        }

        return false;
    }

    //将拖拽中的食物夹到屏幕边界不会被拖出去
    private void ConstrainDraggingFoodToBounds(Transform food)
    {
        // Clamps y to [bottom + 0.2, top − 0.2] and z to [left + 0.2, right − 0.2], using
        // FoodHalfSize.
        var pos = food.position;
        if ( pos.y < m_bottom_border + FoodHalfSize )
        {
            pos.y = m_bottom_border + FoodHalfSize;
        }
        if ( pos.y > m_top_border - FoodHalfSize )
        {
            pos.y = m_top_border - FoodHalfSize;
        }
        if ( pos.z < m_left_border + FoodHalfSize )
        {
            pos.z = m_left_border + FoodHalfSize;
        }
        if ( pos.z > m_right_border - FoodHalfSize )
        {
            pos.z = m_right_border - FoodHalfSize;
        }
        food.position = pos;
    }

    /// <summary>
    /// Looks the effect up by name in m_config.effects and does nothing if it is not listed. A
    /// reusable effect takes its cached instance if one exists, and otherwise it is loaded. Once
    /// ready, it follows follow_target and EffectCoroutine retires it after the configured
    /// duration.
    /// </summary>
    private void PlayDragonFeedEffect(string effect_name,GameObject parent,Transform follow_target)
    {
        DragonFeedEffectInfo eff_info = null;
        for ( int i = 0,count = m_config.effects.Count; i < count; ++i )
        {
            if ( effect_name == m_config.effects[i].name )
            {
                eff_info = m_config.effects[i];
                break;
            }
        }
        if ( eff_info == null )
        {
            return;
        }

        Action<object,Transform> load_effect_callback = (arg1,arg2)=>
        {
                var follow = arg2.gameObject.AddComponent<Follow>();
                follow.Target =  follow_target;
                StartCoroutine(EffectCoroutine(arg2.gameObject,eff_info.duration,eff_info.reusable));
        };
        if ( eff_info.reusable )
        {
            var old_food_trans   = JALVERIO.GetTrans(transform,"effect_cache_root/" + effect_name);
            if ( old_food_trans )
            {
                old_food_trans.parent = parent.transform;
                old_food_trans.gameObject.SetActive(true);
                load_effect_callback(null,old_food_trans);
            }
            else
            {
                ResMgr.LoadEffectAsyn(effect_name,load_effect_callback,null,parent);
            }
        }
        else
        {
            ResMgr.LoadEffectAsyn(effect_name,load_effect_callback,null,parent);
        }
    }

    /// <summary>
    /// After the duration, a reusable effect loses its Follow and goes back to the cache inactive,
    /// so the next reuse can attach a fresh Follow. Other effects are destroyed.
    /// </summary>
    private IEnumerator EffectCoroutine( GameObject go,float duration,bool reusable)
    {
        yield return new WaitForSeconds(duration);
        if ( reusable )
        {
            Destroy(go.GetComponent<Follow>());
            go.transform.parent = JALVERIO.GetTrans(transform,"effect_cache_root");
            go.SetActive(false);
        }
        else
        {
            Destroy(go);
        }
    }

    //播放食物被吃的动画效果
    private void PlayFoodEatenAnim(Transform food)
    {
        // Removing the Rigidbody stops physics while the food chases the dragon's head and scales
        // over food_eaten_duration. When done, the break effect is scheduled after
        // food_broken_delay, and the food is returned to normal scale and hidden.
        Destroy(food.GetComponent<Rigidbody>());
        var dfrom = m_dragon_ctl.DragonHeadCenterTrans.position;
        food.GetComponent<DragonFoodCtl>().RunAfter(m_dragon_ctl.DragonHeadCenterTrans,m_config.food_eaten_duration);
        food.DOScale(new Vector3(m_config.food_eaten_scale[0],m_config.food_eaten_scale[1],m_config.food_eaten_scale[2]),m_config.food_eaten_duration)
            .SetEase(Ease.OutCubic)
            .OnComplete(()=>
            {
                food.GetComponent<DragonFoodCtl>().StopRunAfter();
                //延迟食物爆炸
                Invoke("PlayFoodBrokenEffect",m_config.food_broken_delay);
                //将食物scale改回原来，这一步需在隐藏食物前
                food.localScale = new Vector3(1.0f,1.0f,1.0f);
                HideFood(food);
            }
            );
    }

    private void PlayFoodBrokenEffect()
    {
        // Plays the eat sound, then the eaten effect under effect_root following the dragon's
        // head; the head is read when this runs, after the delay.
        SoundManager.Play(Enum_Music.Card_Dragon_Eat.ToString(),true,false,0f);
        PlayDragonFeedEffect(FoodEatenEffectName,JALVERIO.GetTrans(transform,"effect_root").gameObject,m_dragon_ctl.DragonHeadCenterTrans);
    }
}
