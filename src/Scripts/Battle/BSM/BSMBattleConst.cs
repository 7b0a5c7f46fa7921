// Battle constants of the BSM rules. Rates are in ten-thousandths (HundredPercent).
public static class BSMBattleConst
{
    public const int HundredPercent = 10000;

    // Plain values (nothing in src pins them):
    public const int CounterAddEffectHit = 1500;
    public const int CounteredDecreaseEffectHit = 1500;
    public const int AddDebuffMaxRate = 8500;
    public const int MaxOwnedDebuffNum = 10;

    // Set from the battle input.
    public static bool IsPvP;
    public static int EncryptRandom;
}
