// Whether a walking NPC may take its next grid step.
public enum WalkState
{
    NoWalk,
    CanWalk,
    Walking,
}
