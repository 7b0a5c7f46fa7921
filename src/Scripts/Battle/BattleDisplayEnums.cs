// The card battle display's ids and kinds. Values that no line of src pins are plain choices.

// Effects of table op_general_effect. SkillPlayer pins CameraFocus (FOCUS_EFFECT_ID 46).
public enum BDGeneralEffectId
{
    NormalHittedWater = 1, NormalHittedFire, NormalHittedWind, NormalHittedNoneProperty,
    PowerHittedWater, PowerHittedFire, PowerHittedWind, PowerHittedNoneProperty,
    CriticalHittedWater, CriticalHittedFire, CriticalHittedWind, CriticalHittedNoneProperty,
    BuffAddAttack, BuffAddDefense, BuffAddSpeed, BuffAddCriticalRate, BuffAddCriticalResist, BuffAddHP, BuffAddSpeedBar,
    BuffDecreaseAtk, BuffDecreaseDefense, BuffDecreaseSpeed, BuffDizzy, BuffFrozen, BuffSleep, BuffTaunt, BuffHitBack,
    BuffUnbeatable, BuffImmune, BuffNoHit, BuffForbidHeal, BuffShareDamage, BuffShield, BuffBless, BuffBomb,
    BuffRemoveDebuff, BuffControlRemoved, MonsterAppear, PassLevelCure, FeatureCameraFocus,
    CameraFocus = 46
}

// Effects of table op_default_skill_effect, the stand-ins for a skill effect not downloaded (1..7).
public enum EnumDefaultSkillEffectId
{
    Start = 1, Move, Attack, BulletSingle, BulletRange, HitSingle, HitRange
}

public enum BDHudType
{
    Damage, Cure, Buff, Debuff
}

public enum BDSkillGroupType
{
    Boss = 1
}

// Keys of the input's display_setting.doc_label.
public enum EnumLabelId
{
    CriticalStrike = 1, StrongStrike, NotHit, Heal, Resist, Revive, AppendAtk
}

public enum EnumIconType
{
    CardSkill = 1001, CardBattleBuff = 1002
}

public enum RestrainArrowColor
{
    Green, Yellow, Red
}

// Sent to Lua's guide by BattleSceneUtil.NotifyGuide (nothing calls it yet).
public enum EnumGuideTriggerType
{
}

// Where a skill's move ends: at the target card, the middle of the enemy camp, or the middle of the enemies
// (TrialBattleCardCtl).
public enum Destination
{
    CARD, ENEMY_CAMP_CENTER, ENEMY_MIDDLE
}

public enum BulletMoveDest
{
    ENEMY_CAMP_ONE, ENEMY_CAMP_EVERYONE, ENEMY_CAMP_CENTER, SkillSegmentTargets, ENEMY_MIDDLE
}

// 0: linear.
public enum EnumMoveCurve
{
    InOutCubic = 1, InCubic, OutCubic
}

// Hit sounds of the old sound set (static_info.is_use_new_sound off), one picked at random.
public static class BDMusic
{
    public static readonly string[] HitNormalMusics = { "battle/hit_normal_1", "battle/hit_normal_2" };
    public static readonly string[] HitPowerMusics = { "battle/hit_power_1" };
    public static readonly string[] HitCriticalMusics = { "battle/hit_critical_1" };
    public static readonly string[] HitMissMusics = { "battle/hit_miss_1" };
}
