using System.Collections.Generic;

// What BattleStateBattlePlay computed for the display: the attacks of a round in display order.
public class BDAttack
{
    public int display_order;
    public List<BDOneCardAttack> card_attack_list = new List<BDOneCardAttack>();
    public List<BSMCard> dead_list = new List<BSMCard>();
    public List<BSMCard> soul_protected_list = new List<BSMCard>();
}

// One card's skill: a record per skill segment.
public class BDOneCardAttack
{
    public BSMCard attacker;
    public BSMCard target;
    public BSMSkill used_skill;
    public EnumBSMAttackType attack_type;
    public List<BDAttackSegment> attack_segment_list = new List<BDAttackSegment>();
    public BDBuffDisplay buff_display;
}

public class BDAttackSegment
{
    public List<BDAttack1v1> one2one_attack_list = new List<BDAttack1v1>();
    public BDBuffDisplay buff_display;
}

// What one segment did to one card: damage negative, cure positive.
public class BDAttack1v1
{
    public BSMCard target;
    public EnumBSMAttackEffect attack_effect;
    public EnumBSMDamageType damage_type;
    public int damage;
}

// A skill the player may choose in BattleStateBattleSelect, with its targets and the attacker's relation to each.
public class BDSkillSelect
{
    public BSMSkill skill;
    public List<BSMCard> target_list;
    public List<EnumBSMCounterRelation> counter_relation_list;
}

// A hit or cure as a summoner shows it (a struct: SkillPlayer fills a fresh local field by field).
public struct HittedInfo
{
    public EnumBSMDamageType damageType;
    public EnumBSMAttackEffect attackType;
    public int hurt;
    public BSMCardProperty attacker_property;
}
