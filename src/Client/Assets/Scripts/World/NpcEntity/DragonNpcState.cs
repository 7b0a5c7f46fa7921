// What a castle dragon NPC is doing.
public enum DragonNpcState
{
    None,
    Idle,
    Walk,
    Edit,
    Fly,
    Sleep,
    Special,
    Click,
}
