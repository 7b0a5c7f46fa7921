// What the feeding dragon is doing.
public enum DragonFeedState
{
    Idle,
    Fun,
    WaitFed,
    Find,
    Eat,
    EatOver,
    Rotate,
    RotateOver,
}
