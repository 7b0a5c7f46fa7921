// Enums of the BSM card battle, with the members that src names.

// Values are ids of the doc_skill_effect table. Pinned by src: 1, 2, 3, 9, 10, 14, 23, 107, 108, 123 and the
// shields 12/16/217/225/250 (Summoner's buff effects), 15 (Summoner's soul-protect name), 17, 19, 106, 122
// (BattleStateBattleSelect), 120 (BSMUtil), 215 (SkillPlayer's revenge name). Only 12/16/217/225/250 reach a
// shield's OnHurtBefore; which of 16/217/225/250 is which shield is a plain choice. Members without a pin take
// plain values from 301 up, clear of every id that src compares with.
public enum EnumBSMBuffType
{
    /// <summary>
    /// These values are compared with table ids, so a pinned member must not be renumbered.
    /// </summary>
    BSMBuffTypeAddAttack = 1,
    BSMBuffTypeAddDefense = 2,
    BSMBuffTypeAddCriticalRate = 3,
    BSMBuffTypeImmune = 9,
    BSMBuffTypeUnbeatable = 10,
    BSMBuffTypeShield = 12,
    BSMBuffTypeShareDamage = 14,
    BSMBuffTypeSoulProtect = 15,
    BSMBuffTypeRuneShield = 16,
    BSMBuffTypeAddAttackBar = 17,
    BSMBuffTypeRemoveDebuff = 19,
    BSMBuffTypeBlessing = 23,
    BSMBuffTypeBomb = 106,
    BSMBuffTypeTaunt = 107,
    BSMBuffTypeSleep = 108,
    BSMBuffTypeActiveBeforeDie = 120,
    BSMBuffTypeRemoveBuff = 122,
    BSMBuffTypeForbidHeal = 123,
    BSMBuffTypeRevenge = 215,
    BSMBuffTypeCardLevelShield = 217,
    BSMBuffTypeCurrentHPShield = 225,
    BSMBuffTypeExtraCureShield = 250,

    /// <summary>
    /// The members below count on from here in declaration order, e.g. AddAttackWhenAttacked = 302
    /// and UnableToResurrect = 334. Inserting a member renumbers every member after it.
    /// </summary>
    BSMBuffTypeAddAttackBarByDizzyCount = 301,
    BSMBuffTypeAddAttackWhenAttacked,
    BSMBuffTypeAddBuffDuration,
    BSMBuffTypeAddCDTime,
    BSMBuffTypeAddEnergy,
    BSMBuffTypeAddPassiveCriticalRate,
    BSMBuffTypeBalanceHP,
    BSMBuffTypeContinueHurt,
    BSMBuffTypeContinueRound,
    BSMBuffTypeDecreaseDebuffDuration,
    BSMBuffTypeDecreaseEnergy,
    BSMBuffTypeEqualAttackBar,
    BSMBuffTypeEqualHPPercent,
    BSMBuffTypeForbidAddBuff,
    BSMBuffTypeForget,
    BSMBuffTypeIgnoreDefenseByBothDefense,
    BSMBuffTypeImmuneControlled,
    BSMBuffTypeImmuneDecreaseSpeed,
    BSMBuffTypeMustAddCDTime,
    BSMBuffTypeRandomAddOneBuff,
    BSMBuffTypeReflectDamage,
    BSMBuffTypeRemoveBuffAndRecoverHP,
    BSMBuffTypeRemoveDebuffExcludeControlled,
    BSMBuffTypeSetTargetHPPercent,
    BSMBuffTypeSilence,
    BSMBuffTypeSkillNoCD,
    BSMBuffTypeSpeedNotGreaterThanGiver,
    BSMBuffTypeSuckBlood,
    BSMBuffTypeSuckEnergy,
    BSMBuffTypeSufferDamageButLessThanCurHP,
    BSMBuffTypeSufferDamageByBuffGiver,
    BSMBuffTypeTeamAtk,
    BSMBuffTypeTransferDebuff,
    BSMBuffTypeUnableToResurrect,
}

public enum EnumBSMDamageCalculateMode
{
    /// <summary>
    /// Values follow declaration order from 0 (OneselfAttack = 0, TargetSpeed = 10). Adding a
    /// member anywhere but the end shifts the later ones.
    /// </summary>
    OneselfAttack, OneselfDefense, OneselfMax_HP, OneselfSpeed, OneselfCurrent_HP, TargetCurrent_HP,
    TargetDefense, TargetMaxHP, OneselfLoseHP, OneselfLoseHPPercent, TargetSpeed
}

public enum EnumBSMTargetType
{
    Target, EnemyCamp, OneselfCamp, Oneself, FriendMinCurrentHP, FriendMaxCurrentHP, OneselfCampWater,
    OneselfCampFire, OneselfCampWind, Boss, EnemyMinCurrentHP, EnemyMaxCurrentHP, EnemyRandom, FriendMinAttackBar,
    FriendsDeadBefore, EnemyCampExcludeTarget, AllCardsWithoutSameEffect, All, FriendSecondLessHPPercent,
    FriendsOther, FriendRandom, CurrentAttacker
}

// Delay = 3: the dispel code tests duration_type == 3 (BSMEffectDurationTypeInfinity) for round-limited buffs.
public enum BSMEffectDurationType
{
    All = 0,
    Immediate = 1,
    Persistent = 2,
    Delay = 3,
}

public enum EnumBSMEffectDurationType
{
    /// <summary>
    /// This must stay 3, equal to BSMEffectDurationType.Delay, because both names stand for the
    /// same stored value.
    /// </summary>
    BSMEffectDurationTypeInfinity = 3,
}

public enum BSMEffectTriggerCondition
{
    DungeonBegin, LevelBegin, BeforeDead, FriendDeadBefore, Dead, FriendDead, Attack, Attacked, CriticalHitted,
    CriticalStrikesHappend, NotCriticalStrike, KillEnemy, NotKillEnemy, SkillUsed, TakeDamage, TeammateAttacked
}

// Skill and Buff go into the same field (effect_from), so both names share this type.
public enum BSMBuffFrom
{
    Skill,
    Buff,
}

public static class EnumBSMEffectFrom
{
    /// <summary>
    /// This is a const of the enum type, so EnumBSMEffectFrom.Buff compares directly with
    /// BSMBuffFrom values.
    /// </summary>
    public const BSMBuffFrom Buff = BSMBuffFrom.Buff;
}

// Null: Summoner's name for None.
public enum BSMCardProperty
{
    None, Water, Fire, Wind,
    /// <summary>
    /// For aliased values, .NET's ToString may give either name, so code should compare values, not
    /// names.
    /// </summary>
    Null = None,
}

// Counter: the first card counters the second. BattleStateBattleSelect calls it BeCountered (the target is countered).
public enum EnumBSMCounterRelation
{
    NoCounter, Counter, Countered,
    /// <summary>
    /// BeCountered is 1, the same as Counter; a switch cannot have both as case labels.
    /// </summary>
    BeCountered = Counter,
}

// 0 is a segment without damage: None in BattleStateBattlePlay, Conjure in SkillPlayer; BattleStateBattleSelect tests
// damage_type != 0. The other values are a plain choice.
public enum EnumBSMDamageType
{
    None = 0,
    /// <summary>
    /// Conjure and None are both 0, so only one of them can be a switch case label.
    /// </summary>
    Conjure = 0,
    Attack = 1,
    Cure = 2,
    Resurgence = 3,
}

public enum EnumBSMTargetCamp
{
    Enemy, Oneself
}

// The attacks of one round: the chosen one and those it sets off.
public enum EnumBSMAttackType
{
    NormalAtk, TeamAtk, ComboAtk, AppendAtk, AtkBack, AtkBackWithSkill2, Revenge, AtkBackAfterAttackedMutiple,
    AtkBackBeforeDead, PassiveResurgence
}

public enum EnumBSMAttackEffect
{
    Normal, Critical, Strong, NoHit
}

// Numbers come from the input's battle_type; their order is a plain choice.
public enum EnumBSMDungeonType
{
    Normal, Arena, UndergroundCity, MonsterNest, Story, Trial
}

public enum EnumBSMSkillType
{
    Leadership, Passive, NormalAttack, NormalCure, NormalResurgence, Active
}

public enum EnumSkillAvailableArea
{
    All, Dungeon, Arena
}

public enum EnumBDBuffDisplayType
{
    Added, Removed, TakeEffect, Resisted, Damage, UpdateSkill
}

public enum EnumBDState
{
    DungeonBegin, LevelBegin, BattlePrepare, BattleSelect, BattlePlay, BattleEnd, LevelEnd, DungeonEnd
}

// Order matters: BattleStateManager builds it with (BSMBossFightOrderType)i.
public enum BSMBossFightOrderType
{
    /// <summary>
    /// LeftMonster = 0, BossMonster = 1 and RightMonster = 2, so i = 1 gives the boss.
    /// </summary>
    LeftMonster, BossMonster, RightMonster
}
