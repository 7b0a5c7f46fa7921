/*
 * Holds the data the battle scene works with. The input parsed from Lua carries the begin troops,
 * two possible defender ends, cards and guide timings. Troops are sorted for placement, regiments
 * gather troops of one type, and groups hold the models one AI leads. SLGBattleInput chooses
 * between the default and the skill-released result through one private flag that all its result
 * properties read. SLGBattleRealData has a matching switch for turning shown numbers back into
 * real ones. SLGBattleGroup caches its centre once per frame.
 */
using System.Collections.Generic;
using UnityEngine;

// The battle as the scene computes it: troops of the input, regiments (troops of one type), groups (the
// models one AI leads, placed on one formation centre).
public class SLGBattleTroop
{
    public int m_id;
    public int m_star;
    public int m_original_num;
    public int m_target_num;
    public int m_model_num;
    public TroopType m_type;

    // Troops of one type stand together (and keep their input order).
    public int CompareForPosition(SLGBattleTroop other)
    {
        if (m_type != other.m_type)
        {
            // Troops of different types order by the TroopType's underlying value, and the smaller
            // value goes first. Equal types never reach this line, so each type forms one unbroken
            // run after sorting.
            return m_type < other.m_type ? -1 : 1;
        }
        // Troops of the same type order by m_id. Two troops compare equal only when their ids
        // match, so an unstable sort cannot swap them.
        return m_id.CompareTo(other.m_id);
    }
}

public class SLGBattleRegiment
{
    public TroopType m_type;
    public int m_original_num;
    public int m_current_num;
    public int m_target_num;
    public int m_model_num;
    public int m_alive_model_num;
    public float m_die_speed;
    public float m_num_per_model;
    public List<string> m_model_name_list = new List<string>();
    public List<Vector3> m_start_pos_list = new List<Vector3>();
    /// <summary>
    /// Groups split from this regiment; each group points back here through m_regiment.
    /// </summary>
    public List<SLGBattleGroup> m_group_list = new List<SLGBattleGroup>();
}

public class SLGBattleGroup
{
    /// <summary>
    /// These five lists run in parallel, with one entry per model at the same index.
    /// </summary>
    public List<Transform> m_trans_list = new List<Transform>();
    public List<bool> m_trans_alive_list = new List<bool>();
    public List<Vector3> m_original_pos_list = new List<Vector3>();
    public List<Quaternion> m_original_rotation_list = new List<Quaternion>();
    public List<Animator> m_animator_list = new List<Animator>();

    public TroopType m_type;
    public int m_model_num;
    public int m_alive_model_num;
    public int m_original_num;
    public int m_current_num;
    public int m_target_num;
    public float m_num_per_model;
    public float m_die_speed;
    public SLGBattleRegiment m_regiment;
    public SLGBattleAITroop m_ai;

    private Vector3 m_center;
    /// <summary>
    /// Starts at -1, which Time.frameCount never reaches, so the first read of Center always
    /// computes.
    /// </summary>
    private int m_center_frame = -1;

    // Middle of the living models, worked out once a frame (kept when none lives).
    public Vector3 Center
    {
        get
        {
            // Within one frame, later reads return the cached value even if models moved or died
            // in between; ResetUpdate forces a fresh computation.
            if (m_center_frame != Time.frameCount)
            {
                m_center_frame = Time.frameCount;
                Vector3 sum = Vector3.zero;
                int count = 0;
                for (int i = 0; i < m_trans_list.Count; i++)
                {
                    // A model whose index is past the end of m_trans_alive_list counts as alive.
                    if (i >= m_trans_alive_list.Count || m_trans_alive_list[i])
                    {
                        sum += m_trans_list[i].position;
                        count++;
                    }
                }
                if (count > 0)
                {
                    // Plain average of the positions: models at (0,0,0) and (2,0,4) give a centre
                    // of (1,0,2).
                    m_center = sum / count;
                }
            }
            return m_center;
        }
    }

    public void ResetUpdate()
    {
        // Makes the next Center read recompute, even within the same frame.
        m_center_frame = -1;
    }
}

public class SLGBattleInputTroop
{
    public int m_id;
    public int m_num;
    public TroopType m_type;
    public int m_star;

    public SLGBattleInputTroop(int id, int num, TroopType type, int tier)
    {
        m_id = id;
        m_num = num;
        m_type = type;
        // The constructor's tier argument is stored as m_star.
        m_star = tier;
    }
}

public class SLGBattleInputCard
{
    public int TypeId;
    public int Stage;

    public SLGBattleInputCard(int typeId, int stage)
    {
        TypeId = typeId;
        Stage = stage;
    }
}

// A Lua message ("key1:key2") of the new-hand guide.
public class SLGBattleGuideMessage
{
    public string MsgKey1;
    public string MsgKey2;
}

// "new_hand_guide" of the battle input: {"first_message":{"key1","key2"}, "second_message":{...},
// "second_message_time", "wall_fall_time", "battle_time"} (times in seconds; the format is this project's).
public class SLGBattleInputNewHandGuide
{
    public SLGBattleGuideMessage FirstMessage;
    public SLGBattleGuideMessage SecondMessage;
    public float BroadcastSecondMsgTime;
    public float WallFallTime;
    public float BattleTime;

    public static SLGBattleInputNewHandGuide ParseData(JSONObject json)
    {
        SLGBattleInputNewHandGuide guide = new SLGBattleInputNewHandGuide();
        guide.FirstMessage = ParseMessage(json["first_message"]);
        guide.SecondMessage = ParseMessage(json["second_message"]);
        // The times are taken as floats in seconds, exactly as the input gives them.
        guide.BroadcastSecondMsgTime = json["second_message_time"].AsFloat();
        guide.WallFallTime = json["wall_fall_time"].AsFloat();
        guide.BattleTime = json["battle_time"].AsFloat();
        return guide;
    }

    private static SLGBattleGuideMessage ParseMessage(JSONObject json)
    {
        SLGBattleGuideMessage msg = new SLGBattleGuideMessage();
        // key1 and key2 are the two halves of the "key1:key2" Lua message.
        msg.MsgKey1 = json["key1"].AsString();
        msg.MsgKey2 = json["key2"].AsString();
        return msg;
    }
}

// The battle input from Lua (see SLGBattleUtil.ParseSLGBattleInput). The defender has two possible ends:
// the default one and the one after the player's general skills; ChangeToSkillReleasedResult switches.
public class SLGBattleInput
{
    public int attacker_card_type;
    public int defender_card_type;
    public int slg_enter_count;
    public int template_index;
    public bool has_wall;
    public bool is_real_battle;
    public long attacker_attack;
    public long attacker_life;
    public long defender_attack;
    public long defender_life;
    public bool attacker_general_captured;
    public bool defender_general_captured;
    public bool player_is_attacker;
    public bool is_user_can_release_skill;
    public bool is_attacker_win_default;
    public bool is_attacker_win_skill_released;
    public bool low_level_slg_battle_character;

    public List<SLGBattleInputTroop> attacker_begin = new List<SLGBattleInputTroop>();
    public List<SLGBattleInputTroop> attacker_end = new List<SLGBattleInputTroop>();
    public List<SLGBattleInputTroop> defender_begin = new List<SLGBattleInputTroop>();
    public List<SLGBattleInputTroop> defender_default_end = new List<SLGBattleInputTroop>();
    public List<SLGBattleInputTroop> defender_end_skill_released = new List<SLGBattleInputTroop>();

    public int attacker_begin_total_num;
    public int attacker_end_total_num;
    public int original_attacker_end_total_num;
    public int defender_begin_total_num;
    public int defender_end_default_total_num;
    public int original_defender_end_default_total_num;
    public int defender_end_skill_released_total_num;
    public int original_defender_end_skill_released_total_num;

    public float wait_show_battle_result;
    public float wait_end_battle_after_show_result;

    public List<SLGBattleInputCard> attaker_card_list = new List<SLGBattleInputCard>();
    public List<SLGBattleInputCard> defender_card_list = new List<SLGBattleInputCard>();
    public SLGBattleInputNewHandGuide newHandGuide;

    /// <summary>
    /// Stays false until ChangeToSkillReleasedResult sets it. The four properties below all read
    /// it, so one switch changes the winner, the defender end list and both totals together.
    /// </summary>
    private bool m_skill_released;

    public bool IsAttackerWin
    {
        get { return m_skill_released ? is_attacker_win_skill_released : is_attacker_win_default; }
    }

    public List<SLGBattleInputTroop> DefenderEnd
    {
        get { return m_skill_released ? defender_end_skill_released : defender_default_end; }
    }

    public int DefenderEndTotalNum
    {
        get { return m_skill_released ? defender_end_skill_released_total_num : defender_end_default_total_num; }
    }

    public int OriginalDefenderEndTotalNum
    {
        get { return m_skill_released ? original_defender_end_skill_released_total_num : original_defender_end_default_total_num; }
    }

    // Defenders that the skills kill on top of the default end.
    public int DefenderTwoResultGap
    {
        // Example: a default end of 300 and a skill end of 220 give a gap of 80. The gap is
        // negative if the skill end is the larger.
        get { return defender_end_default_total_num - defender_end_skill_released_total_num; }
    }

    // Only when the input has a skill-released end for every defender troop.
    public void ChangeToSkillReleasedResult()
    {
        // Only the two counts are compared. If they differ, the call does nothing and the default
        // result stays, and nothing in this class clears the flag again.
        if (defender_end_skill_released.Count == defender_begin.Count)
        {
            m_skill_released = true;
        }
    }
}

// Maps the shown (scaled by troop_die_ratio) troop number back to the real one for the UI:
// begin stays begin, the scaled end becomes the real end, linear between.
public class SLGBattleRealData
{
    private int m_begin;
    private int m_end_scaled;
    private int m_end_real;
    private int m_skill_end_scaled;
    private int m_skill_end_real;

    public SLGBattleRealData(int begin, int defEndScaled, int defEndReal, int skillEndScaled, int skillEndReal)
    {
        m_begin = begin;
        m_end_scaled = defEndScaled;
        m_end_real = defEndReal;
        m_skill_end_scaled = skillEndScaled;
        m_skill_end_real = skillEndReal;
    }

    public int GetRealCurrentNum(int current)
    {
        // At or above begin, the number passes through unchanged. The same happens when the scaled
        // end equals begin, which also keeps the division below from dividing by zero.
        if (current >= m_begin || m_begin == m_end_scaled)
        {
            return current;
        }
        if (current <= m_end_scaled)
        {
            // Below the scaled end the mapping is proportional: with a scaled end of 50, a real
            // end of 200 and current 25, the result is 100. A scaled end of 0 yields 0.
            return m_end_scaled > 0 ? Mathf.RoundToInt((float)current * m_end_real / m_end_scaled) : 0;
        }
        // Between the scaled end and begin the mapping is linear. With begin 1000, scaled end 500,
        // real end 200 and current 750: 200 + 250*800/500 = 600.
        return Mathf.RoundToInt(m_end_real + (float)(current - m_end_scaled) * (m_begin - m_end_real) / (m_begin - m_end_scaled));
    }

    public void ChangeToSkillReleasedResult()
    {
        // Overwrites the default end, so the mapping cannot switch back, and only calls made
        // afterwards see the new end.
        m_end_scaled = m_skill_end_scaled;
        m_end_real = m_skill_end_real;
    }
}
