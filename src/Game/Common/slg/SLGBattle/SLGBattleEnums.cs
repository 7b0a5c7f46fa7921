// Enums of the SLG siege battle. The order of SLGBattleSceneState matters (the scene compares states).

public enum TroopType
{
    Infantry,
    Archer,
    Calvary,
    Siege,
}

public enum SLGBattleSceneState
{
    Uninit,
    Ready,
    BeforeWallFall,
    AfterWallFall,
    Retreat,
    CaptureGeneral,
    Over,
}

public enum SLGBattleMeleeSingleState
{
    Idle,
    Move,
    Attack,
    AttackWall,
    Win,
}

public enum SLGBattleAICardSingleState
{
    UnInit,
    Ready,
    Idle,
    Move,
    Attack,
    ReleaseBigMove,
    AttackWall,
    Win,
    BeCaptured,
    ReTreat,
    Over,
}

// How a configured resource is loaded (the "class" of a resource entry in op_slg_config).
public enum SLGBattleResourceClass
{
    Effect,
    Prefab,
    SLGBattleModel,
}

// The "type" of a resource entry in op_slg_config; nothing in src pins the numbers, the shipped config uses these.
// Card skill effects are further resource types (numbers above these).
public enum SLGBattleResourceType
{
    Arrow = 1,
    Stone = 2,
    BattleField = 3,
    PlayerHealthBar = 4,
    EnemyHealthBar = 5,
    PlayerWallHealthBar = 6,
    EnemyWallHealthBar = 7,
    MeleeExplode = 8,
    WallFall = 9,
    GeneralCapture = 10,
    ProjectileExplodeLand = 11,
    ProjectileExplodeInfantryArcher = 12,
}
