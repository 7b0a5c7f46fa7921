// Device grade that ResMgr picks from TelnoNex's device checks.
public enum RESOURCE_LEVEL
{
    low,
    medium,
    high
}
