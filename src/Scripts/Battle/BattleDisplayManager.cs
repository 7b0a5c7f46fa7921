// The battle display. IS_SIMULATOR: the battle runs without display, and without buffs (AddBuffToTarget).
public class BattleDisplayManager
{
    public static bool IS_SIMULATOR = false;
}
