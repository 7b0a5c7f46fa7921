// Battle constants of the BSM rules. Rates are in ten-thousandths (HundredPercent).
public static class BSMBattleConst
{
    public const int HundredPercent = 10000;

    // Plain values (nothing in src pins them):
    public const int CounterAddEffectHit = 1500;
    public const int CounteredDecreaseEffectHit = 1500;
    public const int AddDebuffMaxRate = 8500;
    public const int MaxOwnedDebuffNum = 10;
    public const int CounterAddCriticalRate = 1500;
    public const int CounterAddStrongRate = 5000;
    public const int CounteredDecreaseCriticalRate = 1500;
    public const int CounteredAddNoHitRate = 1500;
    public const int CounteredDecreaseDamage = 1500;
    public const int DecreaseHitRateByLevelDiff = 100;
    public const int NoHitDecreaseDamage = 5000;
    public const int StrongHitIncreaseDamage = 3000;
    public const int DefenseFactorK = 1000;
    public const int MonsterNestBossHPUpperLimit = 1000000;
    public const int SkillCDDecreaseWhenPassLevel = 1;
    // Fractions (src multiplies or compares them with ratios):
    public const double DamageOffset = 0.05;
    public const double HitBackDamageRatio = 0.75;
    public const double HPRecoveryWhenPassLevel = 0.3;
    public const double HPPercentConvergeIgnoreProperty = 0.2;
    public const double HPPercentConvergeWhenPropertySame = 0.5;
    // The attack bar's length when the input gives none (StartCopy casts it to int).
    public const float SpeedCanAttackThreshold = 10000f;

    // Set from the battle input.
    public static bool IsPvP;
    public static int EncryptRandom;
}
