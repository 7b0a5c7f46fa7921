/*
 * Starts a dungeon run. It copies the full roster into the current level's player list and fires
 * dungeon-begin effects. It then folds each player's round_buff_impact into their stats and sets
 * current HP to the resulting maximum. Each player's id and starting HP are appended to the "s"
 * array of verify_json, and a display param goes to the manager through NotifyHandleWaitEvent. Run
 * stores the dungeon info that Resume later uses to move on to "level_begin", so Run must come
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleStateDungeonBegin : BattleStateBase
{
    /// <summary>
    /// Supplies the random source passed to every effect trigger and receives the state change made
    /// in Resume.
    /// </summary>
    private BattleStateManager manager;
    private BSMDungeonInfo m_dungeon_info;
    public BattleStateDungeonBegin(BattleStateManager manager)
    {
        this.manager = manager;
    }
    public override void Run(BSMDungeonInfo dungeon_info)
    {
        m_dungeon_info = dungeon_info;

        // The current list is rebuilt from static_info on each run, so whatever an earlier run
        // left in it is dropped and the dungeon starts with the whole roster.
        dungeon_info.cur_level_info.player_list.Clear();
        dungeon_info.cur_level_info.player_list.AddRange(dungeon_info.static_info.player_list);

        // Order matters. Effects fire first, then the stat fold reads round_buff_impact after any
        // changes they make. Current HP is set last, so it starts from the boosted hp rather than
        // the value before the bonus.
        TriggerDungeonBegin(dungeon_info.cur_level_info.player_list);
        UpdatePlayerBattleInfo(dungeon_info.cur_level_info.player_list);
        InitPlayerCurrentHP(dungeon_info.cur_level_info.player_list);

        // Each entry is a two-element array [id, current_hp]. It is written after
        // InitPlayerCurrentHP, so it records the starting HP of every roster member.
        for (int i = 0, cnt = dungeon_info.static_info.player_list.Count; i < cnt; i++)
        {
            BSMCard player = dungeon_info.static_info.player_list[i];
            JSONObject jPlayer = new JSONObject(JSONObject.Type.ARRAY);
            jPlayer.AddField(player.base_info.id);
            jPlayer.AddField(player.battle_info.current_hp);
            m_dungeon_info.verify_json["s"].AddField(jPlayer);
        }

        Hashtable param = CreateDisplayParam(dungeon_info);
        manager.NotifyHandleWaitEvent(param);
    }

    public override void Resume(Hashtable param)
    {
        // Always advances to level_begin with the stored dungeon info; param is not read.
        manager.SetState("level_begin", m_dungeon_info);
    }

    private void TriggerDungeonBegin(List<BSMCard> player_list)
    {
        // Leader skills fire only outside simulation. The leader checks read index 0 of the player
        // list and of the first enemy wave, so both must be non-empty when not simulating.
        if (!m_dungeon_info.static_info.is_simulate)
        {
            BSMCard leader = player_list[0];
            if (leader.battle_info.is_leader)
            {
                BSMUtil.TriggerLeaderSkillEffect(leader, BSMEffectTriggerCondition.DungeonBegin, BSMEffectDurationType.All, manager.Random, m_dungeon_info);
            }
            BSMCard enemy_leader = m_dungeon_info.static_info.all_enemy_list[0][0];
            if (enemy_leader.battle_info.is_leader)
            {
                BSMUtil.TriggerLeaderSkillEffect(enemy_leader, BSMEffectTriggerCondition.DungeonBegin, BSMEffectDurationType.All, manager.Random, m_dungeon_info);
            }
        }

        // TriggerPassiveSkillAndRuneSultEffect runs for every player, whether the run is simulated
        // or not.
        for (int i = 0, cnt = player_list.Count; i < cnt; ++i)
        {
            BSMCard player = player_list[i];
            BSMUtil.TriggerPassiveSkillAndRuneSultEffect(player, BSMEffectTriggerCondition.DungeonBegin, BSMEffectDurationType.All, manager.Random, m_dungeon_info);
        }
    }

    private void UpdatePlayerBattleInfo(List<BSMCard> player_list)
    {
        for (int i = 0, len = player_list.Count; i < len; i++)
        {
            BSMCard player = player_list[i];
            // Base ratios are in units of 1/10000 of the base stat. For example, a base hp of 5000
            // with base_hp_ratio 1500 gives 5000 / 10000.0 * 1500 = 750. The result is computed in
            // double, passed through BSMUtil.FloorToInt and added to the existing value.
            player.battle_info.hp += BSMUtil.FloorToInt(player.base_info.hp / 10000.0 * player.battle_info.round_buff_impact.base_hp_ratio);
            player.battle_info.atk += BSMUtil.FloorToInt(player.base_info.atk / 10000.0 * player.battle_info.round_buff_impact.base_attack_ratio);
            player.battle_info.defense += BSMUtil.FloorToInt(player.base_info.defense / 10000.0 * player.battle_info.round_buff_impact.base_defense_ratio);
            player.battle_info.speed += BSMUtil.FloorToInt(player.base_info.speed / 10000.0 * player.battle_info.round_buff_impact.base_energy_speed_ratio);

            // These four ratios are added to the stats directly, without scaling by a base value.
            player.battle_info.critical_rate += player.battle_info.round_buff_impact.base_critical_strike_ratio;
            player.battle_info.critical_hurt += player.battle_info.round_buff_impact.base_critical_strike_damage;
            player.battle_info.effect_hit += player.battle_info.round_buff_impact.base_effect_ratio;
            player.battle_info.effect_resist += player.battle_info.round_buff_impact.base_passive_effect_ratio;
        }
    }

    private void InitPlayerCurrentHP(List<BSMCard> player_list)
    {
        for (int i = 0, len = player_list.Count; i < len; i++)
        {
            BSMCard player = player_list[i];
            player.battle_info.current_hp = player.battle_info.hp;
        }
    }

    private Hashtable CreateDisplayParam(BSMDungeonInfo dungeon_info)
    {
        Hashtable param = new Hashtable();
        param.Add("state", EnumBDState.DungeonBegin);
        param.Add("dungeon_id", dungeon_info.static_info.dungeon_id);
        param.Add("floor_id", dungeon_info.static_info.floor_id);
        param.Add("floor_index", dungeon_info.static_info.floor_index);
        param.Add("level_count", dungeon_info.static_info.level_count);
        // buff_display goes into the param before ClearTempBuffDisplay is called on the shared
        // field. Swapping the two steps would hand the display whatever the clear leaves behind.
        param.Add("buff_display", dungeon_info.buff_display);
        BSMUtil.ClearTempBuffDisplay(ref dungeon_info.buff_display);

        return param;
    }
}
