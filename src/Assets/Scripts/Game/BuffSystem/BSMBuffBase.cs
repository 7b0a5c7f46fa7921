/*
 * Holds a buff's data and battle hooks that do nothing unless a subclass overrides them. The only
 * built-in behaviour is the round countdown in OnRoundEnd.
 */
using System.Collections;

// Base of the BSM buffs: the buff's data, set by BSMUtil.AddBuffToTarget, and the battle hooks, empty by default.
public class BSMBuffBase
{
    public int buff_id;
    public int effect_id;
    public int effect_value;
    /// <summary>
    /// Rounds left; OnRoundEnd never lowers it below 0.
    /// </summary>
    public int round_duration;
    public int duration_type;
    public int added_round;
    public int rate;
    public int order;
    public BSMCard giver_card;
    public BSMCard target_card;
    public bool is_enbuff;
    public bool is_accumulation;
    public bool ignore_resist;
    public bool is_trigger_in_controlled;
    public string buff_name;
    public BSMBuffFrom effect_from;
    public BSMSkill source_skill;

    public BSMBuffBase()
    {
    }

    public virtual void OnAdded(Hashtable param) { }
    public virtual void OnRemoved(Hashtable param) { }
    public virtual void OnHurtBefore(Hashtable param) { }
    public virtual void OnHurt(Hashtable param) { }
    public virtual void OnHurtAfter(Hashtable param) { }
    public virtual void OnDead(Hashtable param) { }
    public virtual void OnSufferDamage(Hashtable param) { }
    public virtual void OnCure(Hashtable param) { }
    public virtual void OnHPBalanced(Hashtable param) { }
    public virtual void OnAttack(Hashtable param) { }
    public virtual void OnAttackEnd(Hashtable param) { }
    public virtual void OnCriticalStrike(Hashtable param) { }
    public virtual void OnSkillSegmentEnd(Hashtable param) { }
    public virtual void OnBattlePrepare(Hashtable param) { }

    // The round countdown: the holder's own round end, not in the round the buff came.
    public virtual void OnRoundEnd(Hashtable param)
    {
        BSMCard attacker = (BSMCard)param["attacker"];
        int cur_round_num = BattleStateManager.GetInstance().DungeonInfo.cur_round_num;
        // Example: a buff added in round 3 with round_duration 2 keeps 2 at the holder's round end
        // in round 3, has 1 after round 4 and 0 after round 5. Cards are matched by base_info.id,
        // and param must hold the "attacker" card.
        if (attacker.base_info.id == target_card.base_info.id && round_duration > 0 && cur_round_num != added_round)
        {
            round_duration--;
        }
    }
}
