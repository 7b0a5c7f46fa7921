using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The battle display, on CardBattle_scene/ScriptContainer. BattleStateManager hands it each state's records
// (HandleAction); it shows them through the summoners (one per card, on the card's model) and the skill shows
// (SkillPlayer), then lets the state machine go on (BattleStateManager.Resume). The skill choice shows the targets'
// arrows, offers Lua's battle window the skills ("CardBattleMain:action_skill_select") and waits for the player's
// answer ("CardBattle:action_select_skill"), or for auto battle to be switched on.
// IS_SIMULATOR: the battle runs without display, and without buffs (AddBuffToTarget).
public class BattleDisplayManager : MonoBehaviour
{
    public static bool IS_SIMULATOR = false;
    public static bool IS_SKILL_NO_CD = false;
    public static BattleDisplayManager instance;

    // Layout of the cards: spacing in a row and distance of each camp from the middle (plain values).
    private const float CARD_SPACING = 1.6f;
    private const float CAMP_DISTANCE = 4f;
    // The arrow over a target by EnumBSMCounterRelation (NoCounter, Counter, Countered); nothing pins the colours.
    private static readonly RestrainArrowColor[] ARROW_COLORS = { RestrainArrowColor.Yellow, RestrainArrowColor.Green, RestrainArrowColor.Red };

    private BattleGlobalData m_global_data = new BattleGlobalData();
    private RandomGeneraotr m_random = new RandomGeneraotr(0);
    private SkillPlayer m_skill_player;
    private BDBuffDisplay m_pending_buff_display;
    private bool m_is_waiting_select;
    private List<BDSkillSelect> m_skill_select;
    private bool m_is_paused;
    private float m_paused_before_time_scale = 1f;

    public BattleGlobalData GlobalData
    {
        get { return m_global_data; }
    }

    // The display's own random numbers (feature camera rolls), seeded by the battle.
    public RandomGeneraotr Random
    {
        get { return m_random; }
    }

    // While the application is paused the time stands still; time scales set meanwhile apply when it comes back.
    public bool IsPaused
    {
        get { return m_is_paused; }
    }

    public float PausedBeforeTimeScale
    {
        get { return m_paused_before_time_scale; }
    }

    void Awake()
    {
        instance = this;
        MsgManager.AddListener(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE, "action_select_skill"), new Callback<Hashtable>(action_select_skill));
    }

    void OnDestroy()
    {
        MsgManager.RemoveListener(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE, "action_select_skill"), new Callback<Hashtable>(action_select_skill));
    }

    public void Init(BDStaticInfo static_info, int random_seed)
    {
        instance = this;
        m_global_data = new BattleGlobalData();
        m_global_data.static_info = static_info;
        m_global_data.current_level_config = static_info.level_config_list[0];
        m_random = new RandomGeneraotr(random_seed);
        m_is_waiting_select = false;
        m_pending_buff_display = null;
        BattleSceneUtil.Init();
        m_skill_player = GetComponent<SkillPlayer>();
        m_skill_player.battleGlobalData = m_global_data;
        m_skill_player.battleUICtl = BattleSceneUtil.GetBattleUICtl();
        SetTimeScale(static_info.battle_time_scale);
    }

    public void HandleAction(Hashtable param)
    {
        EnumBDState state = (EnumBDState)param["state"];
        m_is_waiting_select = state == EnumBDState.BattleSelect;
        m_skill_select = m_is_waiting_select ? (List<BDSkillSelect>)param["skill_select"] : null;
        StartCoroutine(Display(state, param));
    }

    // BattleStateManager has set the dungeon's flag already.
    public void SetIsAutoBattle(bool is_auto_battle)
    {
        ResumeSelectIfAuto();
    }

    public void SetIsBossAutoBattle(bool is_boss_auto_battle)
    {
        ResumeSelectIfAuto();
    }

    public void SetTimeScale(float time_scale)
    {
        if (m_is_paused)
        {
            m_paused_before_time_scale = time_scale;
        }
        else
        {
            Time.timeScale = time_scale;
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause && !m_is_paused)
        {
            m_paused_before_time_scale = Time.timeScale;
            Time.timeScale = 0;
        }
        else if (!pause && m_is_paused)
        {
            Time.timeScale = m_paused_before_time_scale;
        }
        m_is_paused = pause;
    }

    // The level scene stands still during a feature camera.
    public void PauseScene(Transform scene)
    {
        SetSceneRunning(scene, false);
    }

    public void ResumeScene(Transform scene)
    {
        SetSceneRunning(scene, true);
    }

    private static void SetSceneRunning(Transform scene, bool running)
    {
        foreach (Animator ani in scene.GetComponentsInChildren<Animator>(true))
        {
            ani.enabled = running;
        }
        foreach (ParticleSystemUnscaledTime ps in scene.GetComponentsInChildren<ParticleSystemUnscaledTime>(true))
        {
            ps.enabled = running;
        }
    }

    // The living players cheer; how long it takes.
    public float PlayCardBattlePlayerWinAnimation()
    {
        float time = 0;
        foreach (Summoner s in m_global_data.playerList)
        {
            if (!s.is_die)
            {
                time = Mathf.Max(time, s.Win());
            }
        }
        return time;
    }

    // A waiting choice that auto battle now covers: the state machine's AI chooses (Select resumes with no choice).
    private void ResumeSelectIfAuto()
    {
        if (m_is_waiting_select && BSMUtil.IsAutoBattle(BattleStateManager.GetInstance().DungeonInfo))
        {
            ResumeSelect(new Hashtable());
        }
    }

    // The player's choice from Lua: {"skill_id":N,"target_id":N}, one of the offered pairs, or nothing happens.
    private void action_select_skill(Hashtable param)
    {
        string str = (string)param["str"];
        JSONObject json = new JSONObject(str);
        BDSkillSelect select = m_is_waiting_select ? m_skill_select.Find(s => s.skill.skill_id == json["skill_id"].AsInt()) : null;
        BSMCard target = select != null ? select.target_list.Find(c => c.base_info.id == json["target_id"].AsInt()) : null;
        if (target != null)
        {
            Hashtable resume_param = new Hashtable();
            resume_param.Add("selected_skill", select.skill);
            resume_param.Add("selected_target", target);
            resume_param.Add("is_player_select_skill", true);
            ResumeSelect(resume_param);
        }
    }

    private void ResumeSelect(Hashtable param)
    {
        m_is_waiting_select = false;
        BattleSceneUtil.GetBattleUICtl().HideAllArrow(m_global_data.playerList, m_global_data.enemyList);
        BattleStateManager.GetInstance().Resume(param);
    }

    // The arrows of the first skill's targets, and the attacker's card id, skill ids and their target card ids to Lua.
    private void ShowSkillSelect(BSMCard attacker, List<BDSkillSelect> skill_select)
    {
        for (int i = 0; i < skill_select[0].target_list.Count; i++)
        {
            GetSummoner(skill_select[0].target_list[i]).statusView.ShowArrow(ARROW_COLORS[(int)skill_select[0].counter_relation_list[i]]);
        }
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("card_id", attacker.base_info.id);
        JSONObject skill_list = new JSONObject(JSONObject.Type.ARRAY);
        foreach (BDSkillSelect select in skill_select)
        {
            JSONObject skill = new JSONObject(JSONObject.Type.OBJECT);
            skill.AddField("skill_id", select.skill.skill_id);
            JSONObject target_list = new JSONObject(JSONObject.Type.ARRAY);
            foreach (BSMCard target in select.target_list)
            {
                target_list.AddField(target.base_info.id);
            }
            skill.AddField("target_list", target_list);
            skill_list.AddField(skill);
        }
        j.AddField("skill_list", skill_list);
        MsgManager.BroadcastToLua(MsgHelper.Action(WarriorBattleSceneConst.CARD_BATTLE_MAIN, "action_skill_select"), j.ToString());
    }

    // Shown from the next frame on: the scene's own components start first.
    private IEnumerator Display(EnumBDState state, Hashtable param)
    {
        yield return null;
        BSMDungeonInfo dungeon_info = BattleStateManager.GetInstance().DungeonInfo;
        BDBuffDisplay buff_display = param.ContainsKey("buff_display") ? (BDBuffDisplay)param["buff_display"] : null;
        Hashtable resume_param = new Hashtable();
        switch (state)
        {
            case EnumBDState.DungeonBegin:
                CreateSummoners(dungeon_info.static_info.player_list, m_global_data.playerList, true);
                m_pending_buff_display = buff_display;      // may touch the first level's enemies
                buff_display = null;
                break;
            case EnumBDState.LevelBegin:
                yield return ShowLevelBegin(dungeon_info, param);
                break;
            case EnumBDState.BattleSelect:
                GetSummoner(dungeon_info.cur_level_info.cur_round_info.attacker).Selected();
                HandleBuffDisplay(buff_display);
                ShowSkillSelect(dungeon_info.cur_level_info.cur_round_info.attacker, (List<BDSkillSelect>)param["skill_select"]);
                yield break;
            case EnumBDState.BattlePlay:
                GetSummoner(dungeon_info.cur_level_info.cur_round_info.attacker).UnSelected();
                yield return ShowAttacks((List<BDAttack>)param["attack_list"]);
                break;
            case EnumBDState.BattleEnd:
                HandleBuffDisplay(buff_display);
                buff_display = null;
                ShowDead((List<BSMCard>)param["dead_list"]);
                yield return BattleSceneUtil.PlaySoulProtectedAnimation(m_global_data, (List<BSMCard>)param["soul_protected_list"]);
                break;
            case EnumBDState.DungeonEnd:
                resume_param.Add("dungeon_end", true);
                break;
        }
        HandleBuffDisplay(buff_display);
        BattleSceneUtil.UpdateAllCardHP(m_global_data.playerList, m_global_data.enemyList, true);
        BattleSceneUtil.GetBattleUICtl().UpdateCharacterAttackSpeedProgress(m_global_data.playerList, m_global_data.enemyList, true);
        yield return new WaitForSeconds(m_global_data.static_info.round_interval);
        BattleStateManager.GetInstance().Resume(resume_param);
    }

    private IEnumerator ShowLevelBegin(BSMDungeonInfo dungeon_info, Hashtable param)
    {
        int level = (int)param["current_level"];
        BDStaticInfo static_info = m_global_data.static_info;
        m_global_data.current_level_config = static_info.level_config_list[Mathf.Min(level, static_info.level_config_list.Count) - 1];
        m_global_data.is_show_boss_ui = (bool)param["is_show_boss_ui"];
        if (level > 1)
        {
            ChangeLevelScene(static_info.scenario_name_list[level - 1]);
        }

        foreach (Summoner s in m_global_data.enemyList)
        {
            m_global_data.summoner_dict.Remove(s.battleCharacterInfo);
            Destroy(s.gameObject);
        }
        m_global_data.enemyList.Clear();
        List<BSMCard> enemy_list = (List<BSMCard>)param["enemy_list"];
        CreateSummoners(enemy_list, m_global_data.enemyList, false);
        foreach (Summoner s in m_global_data.playerList)
        {
            s.SetBrightness(m_global_data.current_level_config.card_brightness);
            if (level > 1 && !s.is_die)
            {
                s.PlayRecoverHPEffect();
            }
        }

        BSMStaticInfo info = dungeon_info.static_info;
        BattleSceneUtil.ShowLevelIntroduce(info.dungeon_type, info.dungeon_id, info.floor_id, info.monster_nest_type, info.monster_nest_lv, level, (int)param["level_count"]);
        if (m_global_data.is_show_boss_ui)
        {
            BSMCard boss = enemy_list.Find(c => c.battle_info.is_boss);
            BattleSceneUtil.ShowBossUI();
            BattleSceneUtil.SetSkillUI(BattleSceneUtil.GetBossOrMinionSkillInfoJSONObject(boss, BDSkillGroupType.Boss), BDSkillGroupType.Boss);
            GetSummoner(boss).BossEnter();
        }
        if (m_pending_buff_display != null)
        {
            HandleBuffDisplay(m_pending_buff_display);
            m_pending_buff_display = null;
        }
        yield break;
    }

    // The level's scene from the pool in place of the last one.
    private void ChangeLevelScene(string scene_name)
    {
        Transform scene_root = BattleSceneUtil.GetSceneRoot().Find("scene_root");
        for (int i = scene_root.childCount - 1; i >= 0; i--)
        {
            Transform old_scene = scene_root.GetChild(i);      // back to waiting: the pool still holds it
            old_scene.gameObject.SetActive(false);
            old_scene.parent = null;
        }
        GameObject scene_obj = SimpleObjectPool.instance.AcquireFromPool(scene_name);
        if (scene_obj != null)
        {
            BattleSceneUtil.AddChild(scene_root.gameObject, scene_obj);
            scene_obj.transform.Find("rotate_root").localEulerAngles = new Vector3(0, m_global_data.current_level_config.scene_rotation_y, 0);
        }
    }

    // The attacks of a round one after the other; attacks shown together (several cards at once) play in turn
    // without close-ups. After each, its dead fall.
    private IEnumerator ShowAttacks(List<BDAttack> attack_list)
    {
        foreach (BDAttack attack in attack_list)
        {
            bool is_attack_together = attack.card_attack_list.Count > 1;
            foreach (BDOneCardAttack one in attack.card_attack_list)
            {
                bool finished = false;
                StartCoroutine(m_skill_player.PlaySkill(one, () => finished = true, is_attack_together));
                while (!finished)
                {
                    yield return null;
                }
            }
            ShowDead(attack.dead_list);
            yield return BattleSceneUtil.PlaySoulProtectedAnimation(m_global_data, attack.soul_protected_list);
        }
    }

    private void ShowDead(List<BSMCard> dead_list)
    {
        foreach (BSMCard card in dead_list)
        {
            Summoner s = GetSummoner(card);
            if (s != null && !s.is_die)
            {
                s.Die();
                if (card.battle_info.is_player && !m_global_data.playerDeadList.Contains(s))
                {
                    m_global_data.playerDeadList.Add(s);
                }
            }
        }
    }

    private void HandleBuffDisplay(BDBuffDisplay buff_display)
    {
        if (buff_display != null)
        {
            BattleSceneUtil.HandleBuffDisplay(buff_display, m_global_data);
        }
    }

    private Summoner GetSummoner(BSMCard card)
    {
        return m_global_data.GetSummonerByBattleCharacter(card);
    }

    // Each card on its model (ResMgr's characters, named as BattleStateManager lists them for download), in a row
    // facing the other camp.
    private void CreateSummoners(List<BSMCard> card_list, List<Summoner> summoner_list, bool is_player)
    {
        Transform root = BattleSceneUtil.GetSceneRoot();
        for (int i = 0; i < card_list.Count; i++)
        {
            BSMCard card = card_list[i];
            string model_name = BattleStateManager.GetInstance().GetCharacterAssetByIdList(new int[] { card.base_info.type_id })[0];
            GameObject model = ResMgr.GetDragon(model_name, null, null, ResMgr.IsLowProfileDevice());
            model.name = "summoner_" + card.base_info.id;
            BattleSceneUtil.AddChild(root.gameObject, model);
            model.transform.localPosition = new Vector3((i - (card_list.Count - 1) / 2f) * CARD_SPACING, 0, is_player ? -CAMP_DISTANCE : CAMP_DISTANCE);
            model.transform.localRotation = Quaternion.Euler(0, is_player ? 0 : 180, 0);
            model.transform.localScale = Vector3.one * (card.base_info.scale > 0 ? card.base_info.scale : 1f);
            model.AddComponent<ParticleSystemUnscaledTime>();
            model.AddComponent<AnimatorActionIgnoreTimeScale>();
            model.AddComponent<FeatureCameraParticleSystem>();

            Summoner s = model.AddComponent<Summoner>();
            s.battleCharacterInfo = card;
            s.m_battleGlobalData = m_global_data;
            s.initialPosition = s.normal_position = model.transform.position;
            s.initialRotation = model.transform.rotation;
            s.CacheRendererComponents();
            s.InitInfoContainer();
            s.UpdateLevel();
            s.UpdateNature();
            s.SetUIDepth(summoner_list.Count);
            s.UpdateHP(false);
            s.UpdateAttackSpeedProgress(false);
            s.Idle();
            if (!is_player)
            {
                s.PlayAppearEffect();
            }
            summoner_list.Add(s);
            m_global_data.summoner_dict[card] = s;
        }
    }
}

// What the display knows of the battle: its settings, the summoners of each camp (the dead ones too), the level's
// config, the skill shown, and the feature camera's counters.
public class BattleGlobalData
{
    public BDStaticInfo static_info;
    public FloorLevelConfig current_level_config;
    public List<Summoner> playerList = new List<Summoner>();
    public List<Summoner> enemyList = new List<Summoner>();
    public List<Summoner> playerDeadList = new List<Summoner>();
    public Dictionary<BSMCard, Summoner> summoner_dict = new Dictionary<BSMCard, Summoner>();
    public SkillShow skill_show;
    public bool is_show_boss_ui;
    public bool is_in_feature_camera;
    public bool have_triggered_feature_camera;
    public int attack_count_after_trigger_feature_camera;
    public int continuous_no_trigger_feature_camera_count;

    // null for a card with no summoner
    public Summoner GetSummonerByBattleCharacter(BSMCard card)
    {
        Summoner s;
        return card != null && summoner_dict.TryGetValue(card, out s) ? s : null;
    }
}

// The display settings of one battle, from the input's display_setting and the floor's level configs.
public class BDStaticInfo
{
    public float battle_time_scale_base;
    public float feature_camera_time_scale_base;
    public float battle_time_scale;
    public float feature_camera_time_scale;
    public float round_interval;
    public bool critical_strike_always_trigger_feature_camera;
    public bool no_feature_camera;
    public List<string> scenario_name_list;
    public float move_time;
    public float enemy_attack_time;
    public List<FloorLevelConfig> level_config_list;
    public bool is_camera_shake;
    public bool have_seen_boss;
    public int mana_stone_drop_config_index;
    public int silence_time_after_feature_camera;
    public int max_silence_time_before_feature_camera;
    public bool is_has_speed_up_buff;
    public bool is_enable_realtime_shadow;
    public bool is_drop_mana_stone;
    public int stay_time_before_attack;
    public bool is_vcr;
    public bool must_close_up;
    public bool is_use_new_sound;
}
