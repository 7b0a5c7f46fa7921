// Makes the buff for an effect id; null for the effects that have no buff class.
public static class BSMBuffFactory
{
    /// <summary>
    /// Each call builds a new buff object, so no two callers share buff state. The result is null
    /// for any type without a case below, and callers must check for it before using the buff.
    /// </summary>
    public static BSMBuffBase GetBuffByEffectId(EnumBSMBuffType type)
    {
        // This switch is the only mapping from type to class here. A new buff type needs its own
        // case, or it falls through to default and yields null.
        switch (type)
        {
            case EnumBSMBuffType.BSMBuffTypeRandomAddOneBuff: return new BSMBuffRandomAddOneBuff();
            case EnumBSMBuffType.BSMBuffTypeReflectDamage: return new BSMBuffReflectDamage();
            case EnumBSMBuffType.BSMBuffTypeRemoveBuff: return new BSMBuffRemoveBuff();
            case EnumBSMBuffType.BSMBuffTypeRemoveBuffAndRecoverHP: return new BSMBuffRemoveBuffAndRecoverHP();
            case EnumBSMBuffType.BSMBuffTypeRemoveDebuff: return new BSMBuffRemoveDebuff();
            case EnumBSMBuffType.BSMBuffTypeRemoveDebuffExcludeControlled: return new BSMBuffRemoveDebuffExcludeControlled();
            case EnumBSMBuffType.BSMBuffTypeRevenge: return new BSMBuffRevenge();
            case EnumBSMBuffType.BSMBuffTypeRuneShield: return new BSMBuffRuneShield();
            case EnumBSMBuffType.BSMBuffTypeSetTargetHPPercent: return new BSMBuffSetTargetHPPercent();
            case EnumBSMBuffType.BSMBuffTypeShareDamage: return new BSMBuffShareDamage();
            case EnumBSMBuffType.BSMBuffTypeShield: return new BSMBuffShield();
            case EnumBSMBuffType.BSMBuffTypeSilence: return new BSMBuffSilence();
            case EnumBSMBuffType.BSMBuffTypeSkillNoCD: return new BSMBuffSkillNoCD();
            case EnumBSMBuffType.BSMBuffTypeSleep: return new BSMBuffSleep();
            case EnumBSMBuffType.BSMBuffTypeSoulProtect: return new BSMBuffSoulProtect();
            case EnumBSMBuffType.BSMBuffTypeSpeedNotGreaterThanGiver: return new BSMBuffSpeedNotGreaterThanGiver();
            case EnumBSMBuffType.BSMBuffTypeSuckBlood: return new BSMBuffSuckBlood();
            case EnumBSMBuffType.BSMBuffTypeSuckEnergy: return new BSMBuffSuckEnergy();
            case EnumBSMBuffType.BSMBuffTypeSufferDamageButLessThanCurHP: return new BSMBuffSufferDamageButLessThanCurHP();
            case EnumBSMBuffType.BSMBuffTypeSufferDamageByBuffGiver: return new BSMBuffSufferDamageByBuffGiver();
            case EnumBSMBuffType.BSMBuffTypeTaunt: return new BSMBuffTaunt();
            case EnumBSMBuffType.BSMBuffTypeTeamAtk: return new BSMBuffTeamAtk();
            case EnumBSMBuffType.BSMBuffTypeTransferDebuff: return new BSMBuffTransferDebuff();
            case EnumBSMBuffType.BSMBuffTypeUnableToResurrect: return new BSMBuffUnableToResurrect();
            case EnumBSMBuffType.BSMBuffTypeUnbeatable: return new BSMBuffUnbeatable();
            // The class built for this type is BSMBuffgnoreDefenseByBothDefense, spelled as it
            // stands, and that is the name to search for when tracing this buff.
            case EnumBSMBuffType.BSMBuffTypeIgnoreDefenseByBothDefense: return new BSMBuffgnoreDefenseByBothDefense();
            // Every enum value not listed above lands here, including types that have a value but
            // no class case.
            default: return null;
        }
    }
}
