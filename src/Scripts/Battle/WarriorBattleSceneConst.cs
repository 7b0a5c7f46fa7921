// Names and settings of the card battle scene. Values that no line of src pins are plain choices.
public class WarriorBattleSceneConst
{
    public const string BATTLE_SCENE_GAME_OBJECT_NAME = "CardBattle_scene";
    public const string CARD_BATTLE = "CardBattle";
    public const string CARD_BATTLE_MAIN = "CardBattleMain";      // the Lua battle window's plugin
    public const string BATTLE_LOADING = "BattleLoading"; // a plain name: the Lua loading window's plugin

    // Under Resources, as SummonerBattleStatus's "prefab/UI/buff_NGUI".
    public const string PREFAB_UI_PATH = "prefab/UI/";

    // Animator states and trigger of a summoner's model ("Idle" as AnimatorActionIgnoreTimeScale hashes it).
    public const string ANIMATOR_STATE_IDLE = "Idle";
    public const string ANIMATOR_STATE_VICTORY = "Victory";
    public const string ANIMATOR_STATE_BOSS_ENTER = "BossEnter";
    public const string ANIMATOR_STATE_DIZZY_OR_SLEEP = "Dizzy";
    public const string ANIMATOR_STATE_FROZEN = "Frozen";
    public const string ANIMATOR_STATE_HITTED_TRIGGER = "Hitted";

    public const string SHADER_DARK_PROPERTY = "_Dark";
    public const string SHADER_BRIGHTNESS_PROPERTY = "_Brightness";

    public const float BLOOD_PROGRESS_BAR_TWEEN_TIME = 0.5f;
    public const float SPEED_PROGRESS_BAR_TWEEN_TIME = 0.5f;

    // Mana stones a dead monster drops: how many (by the chances of drop config 0 or 1), and how many picks show.
    public static readonly int[] ManaStoneDropNum = { 1, 2, 3 };
    public static readonly float[] ManaStoneDropNumProb1 = { 0.6f, 0.3f, 0.1f };
    public static readonly float[] ManaStoneDropNumProb2 = { 0.2f, 0.4f, 0.4f };
    public static readonly int[] ManaStonePickDisplayNum = { 3, 5 };

    // Battle scenes load at the low resource level.
    public static bool low_level_battle_scene = false;
}
