// Names and settings of the card battle scene.
public class WarriorBattleSceneConst
{
    public const string BATTLE_SCENE_GAME_OBJECT_NAME = "CardBattle_scene";
    public const string CARD_BATTLE = "CardBattle";
    public const string BATTLE_LOADING = "BattleLoading"; // a plain name: the Lua loading window's plugin

    // Battle scenes load at the low resource level.
    public static bool low_level_battle_scene = false;
}
