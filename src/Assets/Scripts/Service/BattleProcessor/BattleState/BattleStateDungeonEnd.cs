/*
 * Ends a dungeon run. Run records task entries for won UndergroundCity runs and sends a display
 * param carrying the win flag. Resume then takes one of three paths. It tears down the simulator
 * scene, signals the new-player guide, or builds a result JSON and broadcasts it to Lua; the
 * result carries the task entries added in Run. After any path, it marks the dungeon as ended and
 * saves the server log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleStateDungeonEnd : BattleStateBase
{
    private BattleStateManager manager;
    private BSMDungeonInfo m_dungeon_info;
    public BattleStateDungeonEnd(BattleStateManager manager)
    {
        this.manager = manager;
    }
    public override void Run(BSMDungeonInfo dungeon_info)
    {
        m_dungeon_info = dungeon_info;

        CheckTaskCompleted(dungeon_info);

        Hashtable param = CreateDisplayParam(dungeon_info);
        manager.NotifyHandleWaitEvent(param);
    }
    public override void Resume(Hashtable param)
    {
        // Result handling runs only when showing is not skipped and the param has a "dungeon_end"
        // key. Otherwise only the two closing steps run.
        if (!m_dungeon_info.static_info.is_skip_show && param.ContainsKey("dungeon_end"))
        {
            // Simulator path: it resets the time scale to 1 and clears pooled objects, unused
            // buffs, pickups and particle effects. It then destroys the battle scene object and
            // swaps the simulator UI back to its entry screen. No result is broadcast.
            if (BattleDisplayManager.IS_SIMULATOR)
            {
                BattleDisplayManager.instance.SetTimeScale(1);

                SimpleObjectPool.instance.Destroy();
                SummonerBattleStatus.ClearUnusedBuff();

                BattleSceneUtil.GetDropManager().ClearUnusedPick();

                EffectPlayer.Instance.ClearUnUsedParticleEffects();

                Object.Destroy(GameObject.Find("CardBattle_scene"));
                CardBattleSimulatorUI.Instance.gameObject.SetActive(false);
                CardBattleSimulatorEntry.Instance.gameObject.SetActive(true);
            }
            else
            {
                bool isNewhand = m_dungeon_info.static_info.is_newhand;

                if (isNewhand)
                {
                    BattleSceneUtil.NotifyNewHandGuide();
                }
                else
                {
                    // Final HPs and the round count go into verify_json only when fewer than 100
                    // rounds were played. Otherwise verify keeps only what was written earlier.
                    if (m_dungeon_info.cur_round_num < 100)
                    {
                        // Iterates the full roster, dead players included, in the same [id,
                        // current_hp] form as the "s" entries written at dungeon begin.
                        for (int i = 0, cnt = m_dungeon_info.static_info.player_list.Count; i < cnt; i++)
                        {
                            BSMCard player = m_dungeon_info.static_info.player_list[i];

                            JSONObject jPlayerHp = new JSONObject(JSONObject.Type.ARRAY);
                            jPlayerHp.AddField(player.base_info.id);
                            jPlayerHp.AddField(player.battle_info.current_hp);
                            m_dungeon_info.verify_json["e"].AddField(jPlayerHp);
                        }
                        m_dungeon_info.verify_json.AddField("r", m_dungeon_info.cur_round_num);
                    }

                    JSONObject jret = new JSONObject(JSONObject.Type.OBJECT);
                    // Video replays report the recorded is_win_in_video outcome. Other runs use
                    // is_win, which the level-end state sets to 1 for a win and 0 for a loss.
                    int win = m_dungeon_info.static_info.is_video ? (m_dungeon_info.static_info.is_win_in_video ? 1 : 0) : m_dungeon_info.is_win;
                    jret.AddField("win_num", win);
                    jret.AddField("is_win", (win == 1));
                    jret.AddField("card_battle_type", (int)m_dungeon_info.static_info.dungeon_type);
                    jret.AddField("dungeon_id", m_dungeon_info.static_info.dungeon_id);
                    jret.AddField("floor_id", m_dungeon_info.static_info.floor_id);
                    jret.AddField("floor_index", m_dungeon_info.static_info.floor_index);
                    jret.AddField("nest_type", m_dungeon_info.static_info.monster_nest_type);
                    jret.AddField("nest_lv", m_dungeon_info.static_info.monster_nest_lv);
                    jret.AddField("status", 2);
                    jret.AddField("dead_monster_num", BSMUtil.GetDeadMonsterNum(m_dungeon_info.dead_list));
                    jret.AddField("completed_challenge_task", ConvertNumListListToJSONObject(m_dungeon_info.task_checker.completed_challenge_task_list));
                    jret.AddField("king_task", ConvertNumListListToJSONObject(m_dungeon_info.task_checker.king_task_list));
                    jret.AddField("is_auto_pass", m_dungeon_info.is_auto_pass);
                    jret.AddField("seed", m_dungeon_info.static_info.random_seed);
                    // Players missing from the current list are counted as dead: a roster of 5
                    // with 3 left gives 2.
                    jret.AddField("dead_player_num", m_dungeon_info.static_info.player_list.Count - m_dungeon_info.cur_level_info.player_list.Count);
                    if (m_dungeon_info.static_info.dungeon_type == EnumBSMDungeonType.Arena)
                    {
                        jret.AddField("battle_type", 2);
                        jret.AddField("pvp_attack_type", m_dungeon_info.static_info.pvp_attack_type);
                        jret.AddField("old_pvp_winning_streak", m_dungeon_info.static_info.pvp_winning_streak);
                    }
                    // verify_json is sent as a serialized string field, not as a nested object.
                    jret.AddField("verify", m_dungeon_info.verify_json.ToString());
                    if (win == 1)
                    {
                        // Only wins carry the enemy centre position.
                        Vector3 enemyCenterPos = GetEnemyCenterPos();
                        jret.AddField("enemy_center_pos_x", (double)enemyCenterPos.x);
                        jret.AddField("enemy_center_pos_y", (double)enemyCenterPos.y);
                        jret.AddField("enemy_center_pos_z", (double)enemyCenterPos.z);
                    }
                    jret.AddField("pass_through_param", m_dungeon_info.static_info.pass_through_param);

                    MsgManager.BroadcastToLua(MsgHelper.Action("CardBattle", "action_dungeon_end"), jret.ToString());
                }
            }
        }

        // Runs on every path, including skipped shows, the simulator and new-player runs.
        m_dungeon_info.is_end = true;
        BSMUtil.SaveSvrLog(m_dungeon_info.jDungeonLog, m_dungeon_info.log_time);
    }

    private Hashtable CreateDisplayParam(BSMDungeonInfo dungeon_info)
    {
        Hashtable param = new Hashtable();
        param.Add("state", EnumBDState.DungeonEnd);
        param.Add("is_win", dungeon_info.is_win == 1 ? true : false);

        return param;
    }

    private void CheckTaskCompleted(BSMDungeonInfo dungeon_info)
    {
        // Only won UndergroundCity runs add entries. The all-alive and used-resurgence checks are
        // separate, so a run that kept every player and also used resurgence adds two entries. The
        // third entry is added only when neither holds.
        if (dungeon_info.is_win == 1 && dungeon_info.static_info.dungeon_type == EnumBSMDungeonType.UndergroundCity)
        {
            bool is_all_alive = (dungeon_info.cur_level_info.player_list.Count == dungeon_info.static_info.player_list.Count);
            bool used_resurgence = dungeon_info.is_have_used_resurgence;

            List<int> king_task = new List<int>();
            if (is_all_alive)
            {
                king_task = new List<int>() { 49, 1, 1 };
                dungeon_info.task_checker.king_task_list.Add(king_task);
            }
            if (used_resurgence)
            {
                king_task = new List<int>() { 49, 2, 1 };
                dungeon_info.task_checker.king_task_list.Add(king_task);
            }

            if (!is_all_alive && !used_resurgence)
            {
                king_task = new List<int>() { 49, 0, 1 };
                dungeon_info.task_checker.king_task_list.Add(king_task);
            }
        }
    }

    /// <summary>
    /// Each inner list is turned into a JSON value by BaseDataUtil.ToJson and appended in order. An
    /// empty outer list yields an empty array.
    /// </summary>
    private JSONObject ConvertNumListListToJSONObject(List<List<int>> list_list)
    {
        JSONObject jtask = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0, cnt = list_list.Count; i < cnt; i++)
        {
            jtask.AddField( BaseDataUtil.ToJson(list_list[i]) );
        }
        return jtask;
    }

    /// <summary>
    /// Takes the enemy at the middle index instead of averaging positions. With 5 enemies that is
    /// index 2, and with 4 enemies it is also index 2.
    /// </summary>
    private Vector3 GetEnemyCenterPos()
    {
        List<Summoner> eList = BattleDisplayManager.instance.GlobalData.enemyList;
        return eList[eList.Count / 2].transform.position;
    }
}
