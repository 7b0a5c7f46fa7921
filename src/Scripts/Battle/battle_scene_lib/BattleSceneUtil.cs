/*
 * Static helper layer for the card-battle scene. Init looks up the scene root by name and caches
 * its config, UI controller, drop manager and anchor transforms in static fields. The getters and
 * scene helpers read those fields, and the lazy camera properties also search under scene_root, so
 * Init must run before any of them. Other members compute positions (move targets, feature-camera
 * layouts, world-to-UI projection), send commands with JSON payloads to Lua through
 * MsgManager.BroadcastToLua, replay buff display records onto summoners, save and restore fog,
 * check asset download state and pick weighted random drop counts. CameraShake wraps a DOTween
 * position shake for one transform.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DG.Tweening;

/// <summary>
/// Snapshot of the six global fog values in RenderSettings. SaveCurFogSetting fills it and Apply
/// writes it back.
/// </summary>
public struct FogSetting
{
    public bool fog;
    public Color fogColor;
    public float fogDensity;
    public FogMode fogMode;
    public float fogStartDistance;
    public float fogEndDistance;

    /// <summary>
    /// Writes every field back onto the global RenderSettings. A default-constructed value turns
    /// fog off and zeroes colour, density and distances.
    /// </summary>
    public void Apply()
    {
        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;
    }
}

public class BattleSceneUtil {

    private static Camera scene_camera;
    /// <summary>
    /// Lazily finds the camera on the scene root's "UICamera" child and caches it. Unity's
    /// overloaded null check makes a destroyed cached camera compare equal to null, so the lookup
    /// runs again after a scene reload. scene_root must already be set by Init, or the Find call
    /// fails.
    /// </summary>
    public static Camera sceneCamera
    {
        get
        {
            if(scene_camera == null)
            {
                Transform cam_trans = scene_root.Find("UICamera");
                GameObject camera_obj = cam_trans.gameObject;
                scene_camera = camera_obj.GetComponent<Camera>();
            }
            return scene_camera;
        }
    }


    private static Camera ui_camera;
    /// <summary>
    /// Camera under "UI Root"/"Camera". It is the target camera when
    /// TransformWorldPositonToUIPosition converts screen points back into UI space.
    /// </summary>
    public static Camera uiCamera
    {
        get
        {
            if (ui_camera == null)
            {
                Transform trans = Util.GetTrans(scene_root, "UI Root").Find("Camera");
                ui_camera = trans.GetComponent<Camera>();
            }
            return ui_camera;
        }
    }

    private static Transform UI_root;
    /// <summary>
    /// Cached "UI Root" transform. Like the cameras, it is re-found once the cached object has been
    /// destroyed.
    /// </summary>
    public static Transform UIRoot
    {
        get
        {
            if(UI_root == null)
            {
                UI_root = Util.GetTrans(scene_root, "UI Root");
            }
            return UI_root;
        }
    }

    private static Camera canvas_camera;
    /// <summary>
    /// Camera under "UGUI Root", looked up and cached the same way as uiCamera.
    /// </summary>
    public static Camera canvasCamera
    {
        get
        {
            if (canvas_camera == null)
            {
                Transform trans = Util.GetTrans(scene_root, "UGUI Root").Find("Camera");
                canvas_camera = trans.GetComponent<Camera>();
            }
            return canvas_camera;
        }
    }

    /// <summary>
    /// Set only by Init. Every cached lookup in this class searches relative to it.
    /// </summary>
    private static Transform scene_root;

    private static WarriorBattleSceneConfig battle_scene_config;

    private static BattleUICtl battle_ui_ctl;

    private static DropManager drop_manager;

    private static Transform drop_root;

    private static Transform converged_halo_root;

    private static Transform effect_root;

    /// <summary>
    /// Holds default values until SaveCurFogSetting runs. Calling RestoreFogSetting before any save
    /// turns fog off.
    /// </summary>
    private static FogSetting fog_setting = default(FogSetting);

    /// <summary>
    /// GameObject.Find only returns active objects, so the "CardBattle_scene" object must be active
    /// here. Init does not clear the lazy camera caches; they refresh only through Unity's
    /// destroyed-object null check.
    /// </summary>
    public static void Init()
    {
        scene_root = GameObject.Find("CardBattle_scene").transform;
        battle_scene_config = scene_root.Find("ScriptContainer").GetComponent<WarriorBattleSceneConfig>();
        battle_ui_ctl = scene_root.Find("UI Root").GetComponent<BattleUICtl>();
        drop_manager = scene_root.Find("ScriptContainer").GetComponent<DropManager>();
        drop_root = Util.GetTrans(scene_root.Find("UI Root"), "drop_root");
        converged_halo_root = scene_root.Find("converged_halo_root");
        effect_root = scene_root.Find("effect_root");
    }

    public static Transform GetSceneRoot()
    {
        return scene_root;
    }

    public static Transform GetConvergedHaloRoot()
    {
        return converged_halo_root;
    }

    public static Transform GetEffectRoot()
    {
        return effect_root;
    }

    // return: move_dest_position
    public static Vector3 GetMoveDest(MoveInfo moveInfo, Summoner attacker,
        Summoner defender, List<Summoner> playerList, List<Summoner> enemyList)
    {
        // Destination values other than CARD and ENEMY_CAMP_CENTER keep x and z at zero, and only
        // y is filled in below.
        Vector3 move_dest = Vector3.zero;
        if (moveInfo.dest == Destination.CARD)
        {
            move_dest = defender.transform.position;
        }
        else if (moveInfo.dest == Destination.ENEMY_CAMP_CENTER)
        {
            // The target camp is the side opposite the attacker's is_player flag.
            List<Summoner> enemyCamp =
                attacker.battleCharacterInfo.battle_info.is_player ? enemyList : playerList;
            // Midpoint of the first and last summoner in that camp. For example, x = -2 and x = 2
            // give x = 0. An empty list throws on the index.
            move_dest = (enemyCamp[0].transform.position + enemyCamp[enemyCamp.Count - 1].transform.position) / 2;
        }


        // make move_dest at the same height as defender
        Transform defender_parent = defender.transform.parent;
        // The height comes from the defender's parent, so defender must be non-null even when the
        // destination is the camp centre.
        move_dest.y = defender_parent.position.y;


        // get the position which is located moveInfo.destFrontDistance in front of the dest card
        Vector3 atkr_curPos = attacker.transform.position;

        // Returning early keeps dAll from being zero in the division below.
        if (move_dest == atkr_curPos)
        {
            return atkr_curPos;
        }

        float d = moveInfo.destFrontDistance;
        // The distance includes any height difference, because the attacker's y is not flattened.
        float dAll = Vector3.Distance(move_dest, atkr_curPos);
        float t = d / dAll;
        // Lerp walks from the destination back toward the attacker by the fraction t. For example,
        // a destination 10 units away with destFrontDistance 2 gives t = 0.2, a point 2 units
        // short of the target. Vector3.Lerp clamps t to [0, 1], so a front distance larger than
        // the gap returns the attacker's own position.
        Vector3 dest_position = Vector3.Lerp(move_dest, attacker.transform.position, t);

        return dest_position;
    }

    public static Camera GetNormalCamera(string name)
    {
        // Searches by name below the scene's "camera_root" child.
        Transform trans = Util.GetTrans(scene_root.Find("camera_root"), name);
        return trans.GetComponent<Camera>();
    }

    /// <summary>
    /// characterCount:角色人数 isPlayer:true--我方 false--敌方
    /// </summary>
    public static List<Vector3> GetFeatureCameraPositionList(int characterCount, bool isPlayer)
    {
        // Returns fixed local offsets: z = -9 for the player side and z = +9 for the enemy side,
        // with the same x layout per count. Any count outside 1 to 5 yields an empty list.
        List<Vector3> vertexs = new List<Vector3>();
        if (isPlayer)
        {
            if (characterCount == 1)
            {
                vertexs.Add(new Vector3(0.2f, 0.0f, -9f));
            }
            else if (characterCount == 2)
            {
                vertexs.Add(new Vector3(-1f, 0.0f, -9f));
                vertexs.Add(new Vector3(1.2f, 0.0f, -9f));
            }
            else if (characterCount == 3)
            {
                vertexs.Add(new Vector3(-1.7f, 0.0f, -9f));
                vertexs.Add(new Vector3(0f, 0.0f, -9f));
                vertexs.Add(new Vector3(1.7f, 0.0f, -9f));
            }
            else if (characterCount == 4)
            {
                vertexs.Add(new Vector3(-1.6f, 0.0f, -9f));
                vertexs.Add(new Vector3(-0.5f, 0.0f, -9f));
                vertexs.Add(new Vector3(0.7f, 0.0f, -9f));
                vertexs.Add(new Vector3(1.8f, 0.0f, -9f));
            }
            else if (characterCount == 5)
            {
                vertexs.Add(new Vector3(-2f, 0.0f, -9f));
                vertexs.Add(new Vector3(-1.1f, 0.0f, -9f));
                vertexs.Add(new Vector3(-0.2f, 0.0f, -9f));
                vertexs.Add(new Vector3(0.7f, 0.0f, -9f));
                vertexs.Add(new Vector3(1.6f, 0.0f, -9f));
            }

        }
        else
        {
            if (characterCount == 1)
            {
                vertexs.Add(new Vector3(0.2f, 0.0f, 9f));
            }
            else if (characterCount == 2)
            {
                vertexs.Add(new Vector3(-1f, 0.0f, 9f));
                vertexs.Add(new Vector3(1.2f, 0.0f, 9f));
            }
            else if (characterCount == 3)
            {
                vertexs.Add(new Vector3(-1.7f, 0.0f, 9f));
                vertexs.Add(new Vector3(0f, 0.0f, 9f));
                vertexs.Add(new Vector3(1.7f, 0.0f, 9f));
            }
            else if (characterCount == 4)
            {
                vertexs.Add(new Vector3(-1.6f, 0.0f, 9f));
                vertexs.Add(new Vector3(-0.5f, 0.0f, 9f));
                vertexs.Add(new Vector3(0.7f, 0.0f, 9f));
                vertexs.Add(new Vector3(1.8f, 0.0f, 9f));
            }
            else if (characterCount == 5)
            {
                vertexs.Add(new Vector3(-2f, 0.0f, 9f));
                vertexs.Add(new Vector3(-1.1f, 0.0f, 9f));
                vertexs.Add(new Vector3(-0.2f, 0.0f, 9f));
                vertexs.Add(new Vector3(0.7f, 0.0f, 9f));
                vertexs.Add(new Vector3(1.6f, 0.0f, 9f));
            }
        }

        return vertexs;
    }

    /// <summary>
    /// Depth-first search of the descendants, excluding parent itself. Returns the first match in
    /// pre-order, or null when no descendant has that name.
    /// </summary>
    public static Transform GetChildByName(Transform parent, string child_name)
    {
        Transform target = null;
        Traverse(parent, child_name, ref target);
        return target;
    }

    /// <summary>
    /// Each child's name is checked before its subtree is searched. The break after the recursive
    /// call stops the whole walk as soon as any level sets target.
    /// </summary>
    private static void Traverse(Transform parent, string child_name, ref Transform target)
    {
        foreach (Transform child in parent)
        {
            if (child.name == child_name)
            {
                target = child;
                break;
            }
            else
            {
                Traverse(child, child_name, ref target);

                if (target != null)
                    break;
            }
        }
    }

    public static Vector3 TransformWorldPositonToUIPosition(Vector3 world_position)
    {
        // The screen point's z holds the depth from the scene camera, and ScreenToWorldPoint
        // reuses it as the distance in front of uiCamera.
        Vector3 screen_position = sceneCamera.WorldToScreenPoint(world_position);
        Vector3 ui_position = uiCamera.ScreenToWorldPoint(screen_position);
        return ui_position;
    }

    /// <summary>
    /// Drops the last decimal digit through string handling. For example, 12345 becomes "1234" and
    /// then 1234. A single-digit id leaves an empty string, and int.Parse throws.
    /// </summary>
    public static int GetMoLingId(int summoner_id)
    {
        int ret = summoner_id;
        string id_str = ret.ToString();
        id_str = id_str.Substring(0, id_str.Length - 1);
        ret = int.Parse(id_str);
        return ret;
    }

    /// <summary>
    /// Reparents go under parent, then resets the local position, rotation and scale so it sits at
    /// the parent's origin, and applies the parent's layer through JALVERIO.SetLayer. If either
    /// argument is null, go is returned unchanged.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject go)
    {
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            JALVERIO.SetLayer(parent.layer, go.transform, null);
        }
        return go;
    }

    public static void NotifyGuide(EnumGuideTriggerType trigger_type)
    {
        // The payload carries the trigger type as its integer value and always sets is_in_dungeon
        // to true. It is sent to the "user" Lua action.
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("trigger_type", (int)trigger_type);
        j.AddField("is_in_dungeon", true);

        MsgManager.BroadcastToLua(MsgHelper.Action("user", "action_check_guide_trigger"), j.ToString());
    }

    public static void NotifyNewHandGuide()
    {
        MsgManager.BroadcastToLua(MsgHelper.Action("user", "action_card_battle_newhand_dialogue"), string.Empty);
    }

    /// <summary>
    /// Copies the current global fog into fog_setting so RestoreFogSetting can put it back after
    /// the battle changes it.
    /// </summary>
    public static void SaveCurFogSetting()
    {
        fog_setting.fog = RenderSettings.fog;
        fog_setting.fogColor = RenderSettings.fogColor;
        fog_setting.fogDensity = RenderSettings.fogDensity;
        fog_setting.fogMode = RenderSettings.fogMode;
        fog_setting.fogStartDistance = RenderSettings.fogStartDistance;
        fog_setting.fogEndDistance = RenderSettings.fogEndDistance;
    }
    public static void RestoreFogSetting()
    {
        fog_setting.Apply();
    }

    public static BattleCamAnimatorCtl GetBattleCamAnimatorCtl()
    {
        // Returns null when the scene camera has no BattleCamAnimatorCtl component.
        GameObject camera_obj = sceneCamera.gameObject;
        BattleCamAnimatorCtl cam_ctl = camera_obj.GetComponent<BattleCamAnimatorCtl>();
        return cam_ctl;
    }

    public static string GetFeatureCameraFullName(string feature_cam_name_prefix, bool is_player)
    {
        // For example, ("feat", true) gives "feat_myself" and ("feat", false) gives "feat_enemy".
        return feature_cam_name_prefix + "_" + (is_player ? "myself" : "enemy");
    }

    public static void SetSceneDark(float darkness)
    {
        // Darkens only the first child under the scene's "scene_root" object.
        Transform t = scene_root.Find("scene_root").GetChild(0);
        GameObject scene_obj = t.gameObject;

        Renderer[] renderers = scene_obj.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            // Renderer.material gives each renderer its own material instance, so the dark value
            // is set per renderer and not on a shared asset.
            r.material.SetFloat(WarriorBattleSceneConst.SHADER_DARK_PROPERTY, darkness);
        }
    }

    public static WarriorBattleSceneConfig GetBattleSceneConfig()
    {
        return battle_scene_config;
    }

    public static BattleUICtl GetBattleUICtl()
    {
        return battle_ui_ctl;
    }

    public static DropManager GetDropManager()
    {
        return drop_manager;
    }

    public static Transform GetDropRoot()
    {
        return drop_root;
    }

    /// <summary>
    /// Returns true only when the list has at least one normal skill and every normal skill has a
    /// show entry. An empty list, or one without normal skills, returns false. Any normal skill
    /// missing its show entry returns false at once.
    /// </summary>
    public static bool IsAllNormalSkillHaveShow(List<BSMSkill> skillList, bool is_awaken)
    {
        bool ret = false;
        foreach (BSMSkill s in skillList)
        {
            if (BSMUtil.IsNormalSkill(s))
            {
                ret = true;
                if (SkillShowModel.GetSkillShowByBSMSkill(s, is_awaken) == null)
                {
                    return false;
                }
            }
        }
        return ret;
    }

    public static bool IsAllSkillHaveShow(List<BSMSkill> skillList, bool is_awaken)
    {
        bool ret = false;
        foreach (BSMSkill s in skillList)
        {
            // Same rule as IsAllNormalSkillHaveShow, except passive skills that carry at least one
            // normal_skill entry also need a show entry.
            if (BSMUtil.IsNormalSkill(s) || (s.skill_type == EnumBSMSkillType.Passive && s.normal_skill.Count > 0))
            {
                ret = true;
                if (SkillShowModel.GetSkillShowByBSMSkill(s, is_awaken) == null)
                {
                    return false;
                }
            }
        }
        return ret;
    }

    public static void HandleBuffDisplay(BDBuffDisplay buff_display, BattleGlobalData display_global_data, bool control_removed_animation = false)
    {
        // Applies each display record in order to the summoner it targets, then refreshes the buff
        // effects and HUD of every living summoner on both sides.
        for (int i = 0, length = buff_display.display_buff_list.Count; i < length; i++)
        {
            BDBuffDisplayInfo display_info = buff_display.display_buff_list[i];
            if (display_info.display_type == EnumBDBuffDisplayType.Added)
            {
                BSMBuffBase buff = display_info.buff;
                Summoner summoner = display_global_data.GetSummonerByBattleCharacter(buff.target_card);
                summoner.AddBuff(buff);
            }
            else if (display_info.display_type == EnumBDBuffDisplayType.Removed)
            {
                BSMBuffBase buff = display_info.buff;
                Summoner summoner = display_global_data.GetSummonerByBattleCharacter(buff.target_card);
                summoner.RemoveBuff(buff, control_removed_animation);
            }
            else if (display_info.display_type == EnumBDBuffDisplayType.TakeEffect)
            {
                BDTakeEffectBuff take_effect_info = display_info.take_effect_info;
                Summoner summoner = display_global_data.GetSummonerByBattleCharacter(take_effect_info.target);
                summoner.TakeEffectBuff(take_effect_info.buff_type, take_effect_info.value);
            }
            else if (display_info.display_type == EnumBDBuffDisplayType.Resisted)
            {
                Summoner summoner = display_global_data.GetSummonerByBattleCharacter(display_info.resist_card);
                summoner.ResistEffect();
            }
            else if (display_info.display_type == EnumBDBuffDisplayType.Damage)
            {
                Summoner summoner = display_global_data.GetSummonerByBattleCharacter(display_info.damaged_card);
                summoner.DamageDisplay(display_info.damage_value);
            }
            else if (display_info.display_type == EnumBDBuffDisplayType.UpdateSkill)
            {
                BSMCard card = display_info.update_skill_card;
                BSMSkill update_skill = display_info.update_skill;
                int update_skill_value = display_info.update_skill_value;
                // Only boss cards push a skill UI refresh. UpdateSkill records for other cards
                // change nothing here.
                if (card.battle_info.is_boss)
                {
                    // Passing update_skill makes only that skill's entry carry the new
                    // display_num, as GetBossOrMinionSkillInfoJSONObject decides.
                    JSONObject skill_list_json = GetBossOrMinionSkillInfoJSONObject(card, BDSkillGroupType.Boss, update_skill, update_skill_value);
                    SetSkillUI(skill_list_json, BDSkillGroupType.Boss);
                }
            }
        }


        // 不论是否有trigger， player_list和monster_list还是需要被更新的！
        // play buff effect and combine hud
        foreach (Summoner summoner_p in display_global_data.playerList)
        {
            if (!summoner_p.is_die)	// 添加死亡charactor的判断。死亡character不应更新信息了。
            {
                summoner_p.PlayBuffEffectList();
                summoner_p.ShowMergedHud();
            }
        }

        // The enemy side gets the same dead-summoner filter as the player side.
        foreach (Summoner summoner_m in display_global_data.enemyList)
        {
            if (!summoner_m.is_die)
            {
                summoner_m.PlayBuffEffectList();
                summoner_m.ShowMergedHud();
            }
        }
    }
	
	public static Vector3 GetMonsterMiddlePosition (List<Vector3> monster_pos_list) {
		Vector3 middle = Vector3.zero;
		
		// An odd count takes the centre element. For example, 5 positions give index 2. An even
		// count averages the two central ones; 4 positions average indices 1 and 2. An empty list
		// is treated as even and throws on index -1.
		int length = monster_pos_list.Count;
		bool is_odd = length % 2 != 0;
		if (is_odd)
		{
			// odd
			middle = monster_pos_list[(length - 1) / 2];
		}
		else
		{
			// even
			middle = (monster_pos_list[length / 2] + monster_pos_list[length / 2 - 1]) / 2;
		}
		
		return middle;
	}

    public static void ShowLevelIntroduce(EnumBSMDungeonType battle_type, int dungeon_id, int floor_id, int nest_type, int nest_lv, int cur_level, int total_level)
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("battle_type", (int)battle_type);
        j.AddField("dungeon_id", dungeon_id);
        j.AddField("floor_id", floor_id);
        j.AddField("nest_type", nest_type);
        j.AddField("nest_lv", nest_lv);
        j.AddField("cur_level", cur_level);
        j.AddField("total_level", total_level);
        // The boss check is given one less than cur_level, while cur_level itself is sent to Lua
        // unchanged.
        j.AddField("is_boss_level", BSMUtil.IsBossLevel(cur_level - 1, BattleStateManager.GetInstance().DungeonInfo));
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "show_level_introduce"), j.ToString());
    }

    public static void Black2White()
    {
        // These transition commands carry an empty payload.
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "black_to_white"), string.Empty);
    }
    public static void White2Black()
    {
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "white_to_black"), string.Empty);
    }

    public static void SetMaskAlpha(float alpha)
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        // alpha is widened to double before being added to the JSON payload.
        j.AddField("alpha", (double)alpha);
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_set_mask_alpha"), j.ToString());
    }

    public static void HideCardBattleMain()
    {
        // In simulator builds the toolbar is toggled directly and nothing is sent to Lua.
        if (BattleDisplayManager.IS_SIMULATOR)
        {
            CardBattleSimulatorUI.Instance.SetToolBarVisible(false);
        }
        else
        {
            MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_hide_ui"), null);
        }
    }

    public static void ShowCardBattleMain()
    {
        if (BattleDisplayManager.IS_SIMULATOR)
        {
            CardBattleSimulatorUI.Instance.SetToolBarVisible(true);
        }
        else
        {
            MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_show_ui"), null);
        }
    }

    public static string GetIconName(EnumIconType type, int id)
    {
        // For example, a type value of 3 with id 42 gives "3-42".
        return ((int)type).ToString() + "-" + id.ToString();
    }

    public static void SetBossSpeedProgressBar(float value, bool is_anim)
    {
        // The JSON is built by hand. Remove drops the last character written by the final helper
        // call before the brace closes. The payload is only well formed while the helpers' output
        // ends in a character that can be discarded, so the two must change together.
        StringBuilder builder = new StringBuilder();
        builder.Append("{");
        TelnoNex.AddJsonFloat(ref builder, "value", value);
        TelnoNex.AddJsonBool(ref builder, "is_anim", is_anim);
        builder.Remove(builder.Length - 1, 1);
        builder.Append("}");
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_set_speed_progress_bar"), builder.ToString());
    }

    public static void SetBossHPProgressBar(float value, bool need_tween, bool need_shake)
    {
        // Same hand-built JSON pattern as SetBossSpeedProgressBar, with one more field.
        StringBuilder builder = new StringBuilder();
        builder.Append("{");
        TelnoNex.AddJsonFloat(ref builder, "value", value);
        TelnoNex.AddJsonBool(ref builder, "need_tween", need_tween);
        TelnoNex.AddJsonBool(ref builder, "need_shake", need_shake);
        builder.Remove(builder.Length - 1, 1);
        builder.Append("}");
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_set_blood_progress_bar"), builder.ToString());
    }

    public static void AddBossBuff(BSMBuffBase buff)
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        // Add, remove and update all wrap the buff description from GetJSONObjectByBuff under the
        // key "buff".
        j.AddField("buff", GetJSONObjectByBuff(buff));
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_add_boss_buff"), j.ToString());
    }

    public static void RemoveBossBuff(BSMBuffBase buff)
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("buff", GetJSONObjectByBuff(buff));
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_remove_boss_buff"), j.ToString());
    }

    public static void RemoveAllBossBuff()
    {
        // No payload; Lua clears every boss buff on its side.
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_remove_all_boss_buff"), null);
    }

    public static void UpdateBossBuff(BSMBuffBase buff)
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("buff", GetJSONObjectByBuff(buff));
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_update_boss_buff"), j.ToString());
    }

    public static void ShowBossUI()
    {
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_show_boss_ui"), null);
    }

    public static void HideBossUI()
    {
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_hide_boss_ui"), null);
    }

    public static void SetSkillUI(JSONObject json_skill_info_list, BDSkillGroupType skill_group_type)
    {
        // Wraps the skill array with the group type sent as its integer value.
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("skill_info_list", json_skill_info_list);
        j.AddField("skill_group_type", (int)skill_group_type);
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_set_skill"), j.ToString());
    }

    public static JSONObject GetBossOrMinionSkillInfoJSONObject(BSMCard card, BDSkillGroupType skill_group_type, BSMSkill display_num_skill = null, int display_num = 0)
    {
        // Leadership skills are skipped. With no display_num_skill, each entry gets its own
        // display_num. When one is given, only the entry equal to it gets the display_num
        // argument, and the other entries have no display_num field at all.
        JSONObject skill_list_json = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0, length = card.base_info.skill_list.Count; i < length; i++)
        {
            BSMSkill skill = card.base_info.skill_list[i];
            if (skill.skill_type != EnumBSMSkillType.Leadership)
            {
                JSONObject json_skill = new JSONObject(JSONObject.Type.OBJECT);
                json_skill.AddField("skill_id", skill.skill_id);
                json_skill.AddField("skill_level", skill.skill_level);
                json_skill.AddField("is_selected", false);
                json_skill.AddField("cannot_choose", false);
                json_skill.AddField("skill_group_type", (int)skill_group_type);
                json_skill.AddField("cur_cd", skill.cur_cd);
                json_skill.AddField("max_cd", skill.max_cd);
                if (display_num_skill == null)
                {
                    json_skill.AddField("display_num", skill.display_num);
                }
                else
                {
                    if (skill == display_num_skill)
                    {
                        json_skill.AddField("display_num", display_num);
                    }
                }
                skill_list_json.AddField(json_skill);
            }
        }
        return skill_list_json;
    }

    private static JSONObject GetJSONObjectByBuff(BSMBuffBase buff)
    {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("buff_id", buff.buff_id);
        j.AddField("effect_id", buff.effect_id);
        // The duration field comes from round_duration.
        j.AddField("duration", buff.round_duration);
        j.AddField("buff_name", buff.buff_name);
        return j;
    }

    /// <summary>
    /// Maps numeric label ids to text. InitDocLabelDict replaces it as a whole.
    /// </summary>
    private static Dictionary<int, string> m_doc_label_dict = new Dictionary<int, string>();

    public static void InitDocLabelDict(Dictionary<string, string> doc_label_dict)
    {
        // The new dictionary is assigned before the loop. If a key fails, the lookup is left
        // partly filled.
        m_doc_label_dict = new Dictionary<int, string>();
        foreach (KeyValuePair<string, string> kvp in doc_label_dict)
        {
            // A non-numeric key throws FormatException. Two keys that parse to the same number,
            // such as "01" and "1", make Add throw ArgumentException.
            m_doc_label_dict.Add(int.Parse(kvp.Key), kvp.Value);
        }
    }

    public static string GetLabelById(EnumLabelId id)
    {
        // A missing id returns a visible "not exist: " text with the number instead of throwing.
        if (m_doc_label_dict.ContainsKey((int)id))
        {
            return m_doc_label_dict[(int)id];
        }
        else
        {
            return "not exist: " + ((int)id).ToString();
        }
    }

    public static void UpdateAllCardHP(List<Summoner> player_list, List<Summoner> monster_list, bool need_tween)
    {
        // Unlike HandleBuffDisplay, this updates dead summoners as well.
        foreach (Summoner s in player_list)
        {
            s.UpdateHP(need_tween);
        }

        foreach (Summoner s in monster_list)
        {
            s.UpdateHP(need_tween);
        }
    }

    public static void SaveHaveSeenBossFloor(int floor_id)
    {
        // Sends the floor id to Lua so it can record that this boss floor has been seen.
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("floor_id", floor_id);
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_save_have_seen_boss_floor"), j.ToString());
    }

    public static int RandomManaStoneDropNum(int prob_index)
    {
        // Only indexes 0 and 1 choose a table. Any other index keeps the empty array, Choose then
        // returns -1, and the lookup throws. The chosen table's entries must line up with
        // ManaStoneDropNum by index.
        float[] t = new float[] { };
        if (prob_index == 0)
        {
            t = WarriorBattleSceneConst.ManaStoneDropNumProb1;
        }
        else if (prob_index == 1)
        {
            t = WarriorBattleSceneConst.ManaStoneDropNumProb2;
        }
        int t_index = Choose(t);
        return WarriorBattleSceneConst.ManaStoneDropNum[t_index];
    }

    public static int Choose(float[] probs)
    {
        // The weights do not have to sum to 1. The random point is scaled by their total.
        float total = 0;
        foreach (float e in probs)
        {
            total += e;
        }
        float randomPoint = UnityEngine.Random.value * total;
        // Subtracts each weight until the point falls inside one. For example, weights {1, 3} give
        // a total of 4. A point of 2.5 is not below 1, leaves 1.5, and that is below 3, so index 1
        // is picked, three times in four.
        for (int i = 0; i < probs.Length; i++)
        {
            if (randomPoint < probs[i])
                return i;
            else
                randomPoint -= probs[i];
        }
        // Random.value can return exactly 1, so the point can equal the total and pass every
        // check. That case falls through to the last index.
        return probs.Length - 1;
    }

    public static float GetAnimationClipLength(Animator animator, string clip_name, string state_name = "")
    {
        // The state name defaults to the clip name when it is not given.
        if (string.IsNullOrEmpty(state_name))
        {
            state_name = clip_name;
        }
        float time = 0;
        foreach (AnimationClip ac in animator.runtimeAnimatorController.animationClips)
        {
            // The loop does not break, so the last clip with a matching name wins. Only the clip's
            // name is trimmed, not clip_name. No match leaves 0.
            if (ac.name.Trim().Equals(clip_name))
            {
                time = ac.length;
            }
        }
        float anim_speed = JALVERIO.GetAnimatorStateSpeed(animator, state_name);
        // The length is divided by the state's speed only when that speed is positive. For
        // example, a 2-second clip at speed 2 gives 1 second.
        if (anim_speed > 0)
        {
            time /= anim_speed;
        }
        return time;
    }

    public static IEnumerator PlaySoulProtectedAnimation(BattleGlobalData global_data, List<BSMCard> soul_protected_card_list)
    {
        // Starts every card's effect at once, then waits 1.44 seconds a single time. An empty list
        // ends the coroutine without waiting.
        if (soul_protected_card_list.Count > 0)
        {
            foreach (BSMCard c in soul_protected_card_list)
            {
                Summoner summoner = global_data.GetSummonerByBattleCharacter(c);
                summoner.SoulProtected();
            }
            yield return new WaitForSeconds(1.44f);
        }
    }
	
	public static void ScaleParticle(Transform trans, float scale)
	{
		// Each level's local scale is set to the same value rather than multiplied. Because
		// transforms nest, the world scale compounds: with scale 2, a direct child ends up at a
		// world scale of 4.
		Vector3 scale_vec = Vector3.one * scale;
		trans.localScale = scale_vec;
		
		for (int i = 0, length = trans.childCount; i < length; ++i)
		{
			ScaleParticle(trans.GetChild(i), scale);
		}
	}
	
	public static string GetEffectModelNameByEffectName(string eff_name)
	{
		string model_name = eff_name;
		// 现在有pvp技能，命名为SkillEff_100014_1，所以过滤掉后缀_1
		if (eff_name.Contains("SkillEff_"))
		{
			// Keeps only the second underscore-separated token after the prefix. A name with no
			// suffix, such as "SkillEff_100014", comes out unchanged.
			string[] t = eff_name.Split('_');
			string id = t[1];
			model_name = "SkillEff_" + id;
		}
		return model_name;
	}
	
	public static bool IsEffectAssetDownloaded(string asset_name)
	{
		// Builds the effect bundle path with '%' separators, using the name with any suffix
		// removed.
		return AssetUpdateManager.IsAssetDownloaded("3dui", "3dui%high%effects%" + GetEffectModelNameByEffectName(asset_name) + ".assetbundle", true, 10);
	}
	
	public static bool IsSkillMusicAssetDownloaded(string asset_name)
	{
		// Slashes in the music asset name become '%' to form the bundle path.
		return AssetUpdateManager.IsAssetDownloaded("music", "music%" + asset_name.Replace("/", "%") + ".assetbundle", true, 10);
	}
	
	public static bool IsModelAssetDownloaded(string model_name, bool start_download = true, bool low_level = false)
	{
		// Selects the "low" or "high" bundle folder. The character name is first turned into its
		// model name.
		string _low_level = low_level ? "low" : "high";
		model_name = GetCardModelNameByCharacterName(model_name);
		return AssetUpdateManager.IsAssetDownloaded("3dui", "3dui%" + _low_level + "%character%" + model_name + ".assetbundle", start_download, 10);
	}
	
	private static string GetCardModelNameByCharacterName(string c_name)
	{
		// Strips "C_" and parses the rest as a card id, which throws if it is not numeric. An
		// unknown card returns an empty string.
		int id = int.Parse(c_name.Replace("C_", string.Empty));
		game_main.game_card_dob.Card card = GameData.GetCardByID(id);
		string shape_id = string.Empty;
		if (card != null)
		{
			shape_id = "M_" + card.a[1];
		}
		return shape_id;
	}
	
	public static bool IsBattleSceneAssetDownloaded(string scene_name, bool start_download = true, bool low_level = false)
	{
		string _low_level = low_level ? "low" : "high";
		// Scene bundles use the same low/high path scheme as character models.
		return AssetUpdateManager.IsAssetDownloaded("3dui", "3dui%" + _low_level + "%scene%" + scene_name + ".assetbundle", start_download, 10);
	}
	
	public static void LookAtPosition(Transform trans, Vector3 position)
	{
		Vector3 dir = position - trans.position;
		float magnitude = dir.magnitude;

		// Skips positions closer than 0.001 units, so LookRotation never gets a near-zero
		// direction and the rotation stays unchanged.
		if (magnitude > 0.001f)
        {
			Quaternion new_quat = Quaternion.LookRotation(dir);
	        trans.rotation = new_quat;
		}
	}
}

public class CameraShake : MonoBehaviour
{
	/// <summary>
	/// StopShake runs first so a new shake never stacks on a running tween. The shake runs 2.4
	/// times the given duration; for example, 0.5 becomes 1.2 seconds. The tween updates in
	/// LateUpdate and follows Time.timeScale.
	/// </summary>
	public void Shake(float duration, Vector3 strength, int vibrato)
	{
		StopShake();
				
		Tweener tweener = transform.DOShakePosition(duration * 2.4f, strength, vibrato, 90f, false);
		tweener.SetUpdate(UpdateType.Late, false);
	}
	
	public void StopShake()
	{
		// Kills every tween on this transform without completing it, so the position stays
		// wherever the shake left it.
		transform.DOKill(false);
	}
}
