// The stage of a dragon NPC's flight; a new flight starts at Arising (the default).
public enum FlyState
{
    Arising = 0,
    Flying,
    Landing,
}
