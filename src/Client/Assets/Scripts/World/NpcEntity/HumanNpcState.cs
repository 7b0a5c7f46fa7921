// What the castle's human NPC is doing.
public enum HumanNpcState
{
    None,
    Idle,
    Walk,
    Edit,
    Click,
    Special1,
    Special2,
}
