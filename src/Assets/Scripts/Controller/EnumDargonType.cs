// The fed dragon's age, sent by Lua as DragonFeedInput.dragon_type (nothing in src pins the numbers: plain 1 and 2).
public enum EnumDargonType
{
    YoungDragon = 1,
    AdultDragon = 2,
}
