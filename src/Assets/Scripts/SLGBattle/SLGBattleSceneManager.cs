/*
 * Plays back a siege battle whose outcome is fixed in advance: a JSON input with each side's
 * troops at the start and end is parsed, its end totals are scaled, and the result becomes troops,
 * regiments and groups with start positions. Models are then loaded, their skinned meshes
 * combined, and AI components created for each group, for each side's cards and for the wall.
 * Update polls the AIs and drives a state machine (Ready, BeforeWallFall, AfterWallFall, Retreat
 * or CaptureGeneral, Over); a state ends only after every AI reports StateCanFinish, and SetState
 * passes each new state to all AIs. Health bars, wall damage steps and troop counts are refreshed
 * every frame and reported to Lua through MsgManager, which also delivers the control messages
 * this class listens for. StartBattle runs CalculateBattle before InitBattle, and QuitBattle or
 * ReplayBattle undo what FillGroud built.
 */
using DG.Tweening;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// Awake reads the config once and OnEnable registers the message listeners, but nothing is built
/// until a start message or a StartBattle call arrives with battle input.
/// </summary>
public class SLGBattleSceneManager : MonoBehaviour {

    private const string EFFECT_PATH = "/";
    /// <summary>
    /// Card type whose dragon model UnloadCardModel unloads on every teardown, in addition to the
    /// models of the cards listed in the input.
    /// </summary>
    private const int DEFAULT_CARD_TYPE = 10142;

    /// <summary>
    /// Config read once in Init; most tuning values below (speeds, ranges, formations, animation
    /// curves, timings) come from it.
    /// </summary>
    private SLGBattleConst m_battle_const;
    /// <summary>
    /// Seconds from entering BeforeWallFall until the wall falls: a random value in the config's
    /// range, or the guide's WallFallTime when a new-hand guide is present.
    /// </summary>
    private float m_wall_fall_duration;
    /// <summary>
    /// Absolute Time.time at which the wall falls, set on entering BeforeWallFall.
    /// </summary>
    private float m_wall_fall_time_point;
    /// <summary>
    /// Seconds between two drops of the wall health bar, derived once wall damage starts so that
    /// all steps fit into 90% of the time left before the wall falls.
    /// </summary>
    private float m_wall_change_time_interval;
    /// <summary>
    /// Number of steps the wall health bar takes, chosen in CalculateBattle.
    /// </summary>
    private int m_wall_blood_change_count;
    /// <summary>
    /// Index of the next entry of the wall step list that UpdateUI will show; it only grows during
    /// a run and is reset for a replay.
    /// </summary>
    private int m_wall_blood_left_value_idx;
    /// <summary>
    /// Wall health left after each step, as fractions of full health, in descending order; the last
    /// entry is always 0.
    /// </summary>
    private List<float> m_wall_blood_lose_proportion_per_time_list;
    /// <summary>
    /// Seconds from the battle start until Update begins testing the end conditions; it also sets
    /// the troop die speeds and the linear loss schedule in GetMaxDieTroopNumAtTime.
    /// </summary>
    private float m_battle_length;
    /// <summary>
    /// Soldiers lost per second by the attacker, (begin total - scaled end total) / battle length;
    /// for example 1000 to 200 over 20 s gives 40 per second.
    /// </summary>
    private float m_attacker_die_speed;
    private float m_defender_die_speed;

    private SLGBattleInput m_last_input;
    private List<SLGBattleTroop> m_attacker_troop_list;
    private List<SLGBattleTroop> m_defender_troop_list;
    private List<SLGBattleRegiment> m_attacker_regiment_list;
    private List<SLGBattleRegiment> m_defender_regiment_list;
    private List<SLGBattleAI> m_ai_list;
    private List<MB3_MeshBaker> m_mesh_baker_list;

    private Transform m_scene_trans;
    private Transform m_camera_trans;
    private Camera m_camera;
    private Vector3 m_original_camera_pos;
    private Vector3 m_attacker_face_direction;
    private Transform m_troop_root_trans;
    private Transform m_effect_root_trans;
    private Transform m_ai_root_trans;
    private Transform m_attacker_general;
    private Transform m_defender_general;
    private List<GameObject> m_troopShadowGoList = new List<GameObject>();
    private Transform m_wall;
    private Transform m_wall_gate;
    private Transform m_mesh_baker_root;
    /// <summary>
    /// Loaded troop model instances grouped by model name, so ClearScene can destroy every instance
    /// and unload each name once.
    /// </summary>
    private Dictionary<string, List<Transform>> m_loaded_model_dict;

    private Camera m_ui_camera;
    private Transform m_ui_root;
    private Transform m_health_bar_root;
    /// <summary>
    /// One health bar per group; it is filled in OpenUI and walked every frame by UpdateUI.
    /// </summary>
    private Dictionary<SLGBattleGroup, HeathBarSlider> m_health_bar_dict;
    /// <summary>
    /// Running trail tween for each tween slider; a null value means no tween has been started for
    /// that bar yet.
    /// </summary>
    private Dictionary<UISlider, Tween> m_health_bar_tween_dict;
    /// <summary>
    /// Last target ratio given to each tween slider, so a new tween starts only when the ratio
    /// actually changes rather than every frame.
    /// </summary>
    private Dictionary<UISlider, float> m_health_bar_last_value;
    private HeathBarSlider m_wall_health_bar;

    private SLGBattleSceneState m_state;
    private bool m_has_loaded;
    private bool m_pause;
    /// <summary>
    /// Frame count of the last state check; Update compares it with Time.frameCount to run its
    /// checks only every few frames.
    /// </summary>
    private float m_last_check_frame;
    /// <summary>
    /// Number of user-started card skills still playing; the battle stays paused until
    /// action_card_skill_released brings it down to zero.
    /// </summary>
    private int m_releasing_skill_count;
    private float m_battle_start_time;
    /// <summary>
    /// Set by Update once every AI reports StateCanFinish; each state-entry method clears it, so
    /// every state waits for its own completion.
    /// </summary>
    private bool m_state_can_finish;
    private bool m_need_update_ui;
    private bool m_in_guide;
    private float m_wall_damage_start_time;
    private float m_wall_last_damage_time;
    /// <summary>
    /// True while the current pause was requested with "fake"; only such a pause can be lifted by a
    /// resume that also carries "fake".
    /// </summary>
    private bool m_in_fake_pause;
    private bool m_battle_has_end;
    /// <summary>
    /// For each troop type, two dictionaries indexed by side (0 attacker, 1 defender) that record
    /// the groups already reported as wiped out.
    /// </summary>
    private Dictionary<TroopType, Dictionary<SLGBattleGroup, bool>[]> m_eliminated_troop_dict;
    private MB3_MeshBaker m_shadowMeshBaker;
    /// <summary>
    /// Maps the scaled soldier counts used on the field back to the counts the UI reports; built in
    /// CalculateBattle from both the scaled and the unscaled end totals.
    /// </summary>
    private SLGBattleRealData m_real_attacker_troop_data;
    private SLGBattleRealData m_real_defender_troop_data;
    /// <summary>
    /// Extra defender losses per second gained by switching to the skill-released result;
    /// GetBigMoveDieTroopNumAtTime uses it to estimate kills between two card skills.
    /// </summary>
    private float m_big_move_troop_die_speed;
    private bool m_new_hand_finished;

    /// <summary>
    /// Init must come first because Reset reads nothing from the config while FillGroud later needs
    /// both the config and the cleared containers.
    /// </summary>
    private void Awake() {
        Init();
        Reset();
    }

    /// <summary>
    /// Keeps ResMgr from removing battle characters while this scene is active; QuitBattle gives
    /// that permission back.
    /// </summary>
    private void OnEnable() {
        ResMgr.SetSLGBattleCharactorCanRemove(false);
        InitListener();
    }

    /// <summary>
    /// Does nothing before a battle starts or while paused; otherwise it runs the throttled
    /// completion and end checks, then ticks the current state.
    /// </summary>
    private void Update() {
        if (m_state != SLGBattleSceneState.Uninit && !m_pause) {
            // The difference must exceed 5, so the checks run about once every six frames.
            if (Time.frameCount - m_last_check_frame > 5) {
                m_last_check_frame = Time.frameCount;
                // Starts true and fails on the first AI not done; with no AIs at all the state
                // counts as finished at once. The flag is only ever set here, never cleared here.
                bool state_can_finish = true;
                for (int i = 0; i < m_ai_list.Count; i++)
                {
                    if (!m_ai_list[i].StateCanFinish) {
                        state_can_finish = false;
                        break;
                    }
                }
                if (state_can_finish) {
                    m_state_can_finish = true;
                }
                // The end checks only apply once the battle has moved past Ready.
                if (m_state > SLGBattleSceneState.Ready) {
                    // While a scripted guide is running and not yet finished, the end checks are
                    // skipped; when the elapsed time reaches BroadcastSecondMsgTime the battle
                    // pauses and the guide's second message is sent once.
                    if (m_last_input.newHandGuide != null && !m_new_hand_finished) {
                        float deltaTime = Time.time - m_battle_start_time;
                        SLGBattleInputNewHandGuide guide = m_last_input.newHandGuide;
						JSONObject jsonMsg = new JSONObject(JSONObject.Type.OBJECT);
                        if (deltaTime >= m_last_input.newHandGuide.BroadcastSecondMsgTime) {
                            m_new_hand_finished = true;
							action_pause_battle(new Hashtable());
							MsgManager.BroadcastToLua(MsgHelper.Action(guide.SecondMessage.MsgKey1, guide.SecondMessage.MsgKey2), jsonMsg.ToString());
                        }
                        // The return leaves Update entirely, so on these check frames the state
                        // switch below does not run either.
                        return;
                    }

                    // A side "loses" when its begin total differs from its unscaled end total; it
                    // has reached its target once its current count is at or below the scaled end
                    // total.
                    int attackerCount = GetCurrentAttackerCount();
                    int defenderCount = GetCurrentDefenderCount();
                    float battleEndTime = GetBattleEndTime();
                    bool attackerEliminated = m_last_input.attacker_begin_total_num != m_last_input.original_attacker_end_total_num;
                    bool defenderEliminated = m_last_input.defender_begin_total_num != m_last_input.OriginalDefenderEndTotalNum;
                    // Example: attacker begins with 1000, unscaled end 400, scaled end 200; the
                    // flag turns true once the attacker's regiments have 200 or fewer soldiers
                    // left.
                    bool attackerNoLoss = attackerEliminated && attackerCount <= m_last_input.attacker_end_total_num;
                    bool defenderNoLoss = defenderEliminated && defenderCount <= m_last_input.DefenderEndTotalNum;
                    bool noBloodChange = !attackerEliminated && !defenderEliminated;
                    // The end is only tested after the planned length has passed. It then ends if
                    // neither side loses anything, if either side is empty, or if the losing side
                    // has reached its target.
                    if (Time.time > battleEndTime) {
                        bool endBattle = noBloodChange || attackerCount == 0 || defenderCount == 0 || 
                            (attackerNoLoss && !m_last_input.IsAttackerWin) || 
                            (m_last_input.IsAttackerWin && defenderNoLoss);
                        if (endBattle) {
                            // Only in BeforeWallFall or AfterWallFall, and only once:
                            // m_battle_has_end stops a second coroutine from starting on later
                            // checks.
                            if (m_state <= SLGBattleSceneState.AfterWallFall && !m_battle_has_end) {
                                m_need_update_ui = true;
                                m_battle_has_end = true;
                                StartCoroutine(WaitEndBattle());
                            }
                        }
                    }
                }
            }

            switch (m_state) {
                case SLGBattleSceneState.Ready:
                    StateReady();
                    break;
                case SLGBattleSceneState.BeforeWallFall:
                    StateBeforeWallFall();
                    break;
                case SLGBattleSceneState.AfterWallFall:
                    StateAfterWallFall();
                    break;
                case SLGBattleSceneState.Retreat:
                    StateRetreat();
                    break;
                case SLGBattleSceneState.CaptureGeneral:
                    StateCaptureGeneral();
                    break;
                case SLGBattleSceneState.Over:
                    StateOver();
                    break;
                default:
                    break;
            }
        }
    }

    private float GetBattleEndTime() {
        return m_battle_start_time + m_battle_length;
    }

    /// <summary>
    /// Waits before showing the result, sends the result type (4 when either general is captured,
    /// otherwise 2), waits again and then switches to the end state. Both waits use scaled time, so
    /// a pause stops them.
    /// </summary>
    private IEnumerator WaitEndBattle() {
        yield return new WaitForSeconds(m_last_input.wait_show_battle_result);
        if (m_last_input.attacker_general_captured || m_last_input.defender_general_captured) {
            NotifyBattleEndInfo(4);
        } else {
            NotifyBattleEndInfo(2);
        }

        // m_battle_has_end is already true by now, so ChangeToEndBattleState will not send the
        // result a second time.
        yield return new WaitForSeconds(m_last_input.wait_end_battle_after_show_result);
        ChangeToEndBattleState();
    }

    /// <summary>
    /// Input that fails to parse is logged and ignored, leaving any current battle untouched.
    /// </summary>
    public void StartBattle(string json) {
        SLGBattleInput input;
        try {
            input = SLGBattleUtil.ParseSLGBattleInput(json);
        } catch (Exception e) {
            Debug.LogError("SLGBattle: bad battle input (" + e.Message + "): " + json);
            return;
        }
        // CalculateBattle fills the troop, regiment and group lists that InitBattle's FillGroud
        // loads models for, so the two calls must stay in this order.
        m_last_input = input;
        CalculateBattle(input);
        InitBattle();
    }

    /// <summary>
    /// Pauses through three layers: the flag that stops Update, each AI's own Pause, and a time
    /// scale of 0, which also freezes scaled-time coroutines such as WaitEndBattle and DelayTime.
    /// </summary>
    public void PauseBattle() {
        m_pause = true;

        for (int i = 0; i < m_ai_list.Count; i++) {
            m_ai_list[i].Pause = true;
        }

        // ResumeBattle restores the time scale to exactly 1, so any other time scale set elsewhere
        // is lost after a pause.
        Time.timeScale = 0f;
    }

    public void ResumeBattle() {
        m_pause = false;
        
        for (int i = 0; i < m_ai_list.Count; i++) {
            m_ai_list[i].Pause = false;
        }

        Time.timeScale = 1f;
    }

    /// <summary>
    /// Reuses the loaded models, combined meshes and AIs: m_has_loaded is still true, so FillGroud
    /// skips loading, and each AI is rewound by ResetToBeginning instead of being rebuilt.
    /// </summary>
    public void ReplayBattle() {
        ClearSceneForReplay();
        InitBattle();
    }

    /// <summary>
    /// The order matters: ClearScene still reads m_last_input (for the card models), and Reset is
    /// what sets it to null, so Reset must come last.
    /// </summary>
    public void QuitBattle() {
        ResMgr.SetSLGBattleCharactorCanRemove(true);
        SoundManager.Stop(SLGBattleMusic.BACKGROUND_MUSIC);
        UninitListener();
        // ClearScene runs after the listeners are removed, so no battle message can reach the
        // handlers while the scene is being torn down.
        ClearScene();
        Reset();
    }

    /// <summary>
    /// Runs the entry action of the new state before storing it, so the To-state methods still see
    /// the previous state in m_state.
    /// </summary>
    private void SetState(SLGBattleSceneState state) {
        switch (state) {
            case SLGBattleSceneState.Uninit:
                ToStateUninit();
                break;
            case SLGBattleSceneState.Ready:
                relaTime = Time.time;
                ToStateReady();
                break;
            case SLGBattleSceneState.BeforeWallFall:
                ToStateBeforeWallFall();
                break;
            case SLGBattleSceneState.AfterWallFall:
                ToStateAfterWallFall();
                break;
            case SLGBattleSceneState.Retreat:
                ToStateRetreat();
                break;
            case SLGBattleSceneState.CaptureGeneral:
                ToStateCaptureGeneral();
                break;
            case SLGBattleSceneState.Over:
                ToStateOver();
                break;
            default:
                ToStateUninit();
                break;
        }
        // Any value not listed above runs the Uninit entry action but is still stored as given.
        m_state = state;
    }

    /// <summary>
    /// Runs once from Awake: it reads the config, gives the resource manager its resource table and
    /// default skill resource, and turns on HDR and post-processing on the scene camera.
    /// </summary>
    private void Init() {
        m_battle_const = SLGBattleUtil.ReadConfig();
        SLGBattleResourceManager.Init(m_battle_const.resource_config, m_battle_const.slg_card_config.SkillDefaultResource);

        Transform camera_trans = JALVERIO.GetTrans(transform, "camera_root/Camera");
        Camera camera = camera_trans.GetComponent<Camera>();
        PostProcessingBehaviour postProcess = camera_trans.GetComponent<PostProcessingBehaviour>();
        camera.allowHDR = true;
        postProcess.enabled = true;
    }

    /// <summary>
    /// Every handler added here has a matching removal in UninitListener with the same key and
    /// delegate; the two lists must be changed together.
    /// </summary>
    private void InitListener() {
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_start_battle"), action_start_battle);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_wall_fall"), action_wall_fall);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_pause_battle"), action_pause_battle);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_resume_battle"), action_resume_battle);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_replay_battle"), action_replay_battle);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_quit_battle"), action_quit_battle);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_ui_update"), action_ui_update);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_leave_guide"), action_leave_guide);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_play_melee_effect"), action_play_melee_effect);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_play_camera_shake"), action_play_camera_shake);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_change_to_skill_released_result"), action_change_to_skill_released_result);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_release_card_skill"), action_release_card_skill);
        MsgManager.AddListener(MsgHelper.Action("SLGBattle", "action_card_skill_released"), action_card_skill_released);
    }

    /// <summary>
    /// The removal order differs from the registration order, which does not matter because each
    /// key is removed on its own.
    /// </summary>
    private void UninitListener() {
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_start_battle"), action_start_battle);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_pause_battle"), action_pause_battle);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_wall_fall"), action_wall_fall);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_resume_battle"), action_resume_battle);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_replay_battle"), action_replay_battle);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_quit_battle"), action_quit_battle);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_ui_update"), action_ui_update);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_leave_guide"), action_leave_guide);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_play_melee_effect"), action_play_melee_effect);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_play_camera_shake"), action_play_camera_shake);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_change_to_skill_released_result"), action_change_to_skill_released_result);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_release_card_skill"), action_release_card_skill);
        MsgManager.RemoveListener(MsgHelper.Action("SLGBattle", "action_card_skill_released"), action_card_skill_released);
    }

    /// <summary>
    /// Resets per-run timers, flags, health bar bookkeeping and wall progress, but keeps the loaded
    /// models, combined meshes and AI objects so the same battle can be played again.
    /// </summary>
    private void ClearSceneForReplay() {
        m_pause = false;
        Time.timeScale = 1f;
        m_state_can_finish = false;
        m_last_check_frame = Time.frameCount;
        m_battle_start_time = 0f;
        m_need_update_ui = false;
        m_in_guide = false;
        m_eliminated_troop_dict.Clear();
        m_camera_trans.position = m_original_camera_pos;
        m_battle_has_end = false;

        // Unloads the resources the resource manager handed out, such as effects and health bars;
        // OpenUI requests new health bars when the next run starts.
        SLGBattleResourceManager.Unload();
        for (int i = 0; i < m_ai_list.Count; i++) {
            m_ai_list[i].ResetToBeginning();
        }

        m_health_bar_dict.Clear();
        foreach (var pair in m_health_bar_tween_dict) {
            pair.Value.Kill();
        }
        m_health_bar_tween_dict.Clear();
        m_health_bar_last_value.Clear();
        m_wall_health_bar = null;
        m_wall_damage_start_time = 0f;
        m_releasing_skill_count = 0;
        m_wall_last_damage_time = 0f;
        m_releaseBigMoveRecord.Reset();
        m_wall_blood_left_value_idx = 0;
        m_in_fake_pause = false;
        m_meleeEffectPositionList.Clear();

        SoundManager.Stop(SLGBattleMusic.TROOP_WIN);
    }

    /// <summary>
    /// Full teardown for quitting: destroys the combined meshes and their bakers, clears the AIs,
    /// destroys every loaded troop and card model and unloads it by name, releases pooled
    /// resources, removes AI objects, and stops every battle sound.
    /// </summary>
    private void ClearScene() {
        m_pause = false;
        Time.timeScale = 1.0f;

        for (int i = 0, max = m_mesh_baker_list.Count; i < max; i++) {
            MB3_MeshBaker mesh_baker = m_mesh_baker_list[i];
            mesh_baker.meshCombiner.ClearBuffers();
            UnityEngine.Object.Destroy(mesh_baker.meshCombiner.resultSceneObject);
        }

        JALVERIO.DestroyAllChilds(m_mesh_baker_root.gameObject);

        for (int i = 0; i < m_ai_list.Count; i++) {
            m_ai_list[i].Clear();
        }

        // Each model name is unloaded once, after all of its instances are destroyed; entries
        // already destroyed are skipped by the null check.
        foreach (KeyValuePair<string, List<Transform>> pair in m_loaded_model_dict) {
            List<Transform> trans_list = pair.Value;
            for (int i = 0; i < trans_list.Count; i++) {
                if (trans_list[i] != null) {
                    GameObject.Destroy(trans_list[i].gameObject);
                }
            }
            ResMgr.UnloadSLGCharator(pair.Key);
        }
        UnloadCardModel();

        SLGBattleResourceManager.Unload();

        // The AI objects are destroyed at the end of the frame rather than at once, after their
        // Clear has run above.
        JALVERIO.DestroyChildrenWhenFrameEnd(m_ai_root_trans.gameObject);

        // 删除摇晃的效果
        var tweeners = m_camera_trans.GetComponents<UITweener>();
        for (int i = 0; i < tweeners.Length; i++) {
            Destroy(tweeners[i]);
        }
        // Puts the camera back after any shake tweener is removed, so the next battle starts from
        // the saved position.
        m_camera_trans.position = m_original_camera_pos;

        SoundManager.Stop(SLGBattleMusic.RANGE_ATTACK);
        SoundManager.Stop(SLGBattleMusic.CALVARY_CHARGE);
        SoundManager.Stop(SLGBattleMusic.SIEGE_ATTACK);
        SoundManager.Stop(SLGBattleMusic.CAVALRY_ATTACK);
        SoundManager.Stop(SLGBattleMusic.INFANTRY_ATTACK);
        SoundManager.Stop(SLGBattleMusic.TROOP_KILL);
        SoundManager.Stop(SLGBattleMusic.WALL_FALL);
        SoundManager.Stop(SLGBattleMusic.TROOP_FIGHT);
        SoundManager.Stop(SLGBattleMusic.TROOP_WIN);
    }

    /// <summary>
    /// Time.time at which SetState last entered Ready.
    /// </summary>
    private float relaTime;
    /// <summary>
    /// Tracks when each side's card big moves may be released and which cards have used them;
    /// FillGroud creates a new one for every run.
    /// </summary>
    private SLGReleaseBigMoveRecord m_releaseBigMoveRecord;

    /// <summary>
    /// Returns to Uninit with empty containers; a null m_scene_trans makes FillGroud look up the
    /// scene transforms again, and a false m_has_loaded makes it load models and create AIs again.
    /// </summary>
    private void Reset() {
        SetState(SLGBattleSceneState.Uninit);

        m_wall_fall_duration = 0f;
        m_battle_length = 0f;
        m_attacker_die_speed = 0f;
        m_defender_die_speed = 0f;

        m_last_input = null;
        m_attacker_troop_list = new List<SLGBattleTroop>();
        m_defender_troop_list = new List<SLGBattleTroop>();
        m_attacker_regiment_list = new List<SLGBattleRegiment>();
        m_defender_regiment_list = new List<SLGBattleRegiment>();
        m_ai_list = new List<SLGBattleAI>();
        m_mesh_baker_list = new List<MB3_MeshBaker>();

        m_scene_trans = null;
        m_camera_trans = null;
        m_camera = null;
        m_original_camera_pos = Vector3.zero;
        m_attacker_face_direction = Vector3.zero;
        m_troop_root_trans = null;
        m_mesh_baker_root = null;
        m_effect_root_trans = null;
        m_ai_root_trans = null;
        m_attacker_general = null;
        m_defender_general = null;
        m_attacker_card_trans_list.Clear();
        m_defender_card_trans_list.Clear();
        m_wall = null;
        m_wall_gate = null;
        m_loaded_model_dict = new Dictionary<string, List<Transform>>();

        m_ui_camera = null;
        m_ui_root = null;
        m_health_bar_root = null;
        m_health_bar_dict = new Dictionary<SLGBattleGroup, HeathBarSlider>();
        m_health_bar_tween_dict = new Dictionary<UISlider, Tween>();
        m_health_bar_last_value = new Dictionary<UISlider, float>();
        m_wall_health_bar = null;
        m_last_release_big_move_time = 0;

        m_last_check_frame = 0f;
        m_battle_start_time = 0f;
        m_state_can_finish = false;
        m_has_loaded = false;
        m_pause = false;
        m_need_update_ui = false;
        m_in_guide = false;
        m_wall_damage_start_time = 0f;
        m_in_fake_pause = false;
        m_releasing_skill_count = 0;
        m_battle_has_end = false;
        m_new_hand_finished = false;

        m_troopShadowGoList.Clear();
        m_meleeEffectPositionList.Clear();
        m_eliminated_troop_dict = new Dictionary<TroopType, Dictionary<SLGBattleGroup, bool>[]>();
        m_wall_blood_lose_proportion_per_time_list = null;
        m_wall_change_time_interval = 0f;
        m_wall_last_damage_time = 0f;
        m_wall_blood_left_value_idx = 0;
    }

    /// <summary>
    /// Builds or refreshes the scene for the current input, then enters Ready, whose entry action
    /// opens the UI and starts the guide or the opening camera move.
    /// </summary>
    private void InitBattle() {
        FillGroud();
        SetState(SLGBattleSceneState.Ready);
    }

    /// <summary>
    /// Expects the battle JSON under "battle_input"; a missing key gives null, which StartBattle's
    /// parser will then reject.
    /// </summary>
    private void action_start_battle(Hashtable msg_param) {
        string info = (string)msg_param["battle_input"];
        StartBattle(info);
    }

    /// <summary>
    /// A fake pause also kills the wall bar's trail tween; that tween's OnKill hides the wall bar
    /// if its target was 0 or below.
    /// </summary>
    private void action_pause_battle(Hashtable msg_param) {
        bool fake = false;
        if (msg_param.ContainsKey("fake")) {
            fake = (bool)msg_param["fake"];
            // Only runs when both the tween dictionary and the wall bar exist.
            if (fake && m_health_bar_tween_dict != null && m_wall_health_bar != null && m_health_bar_tween_dict[m_wall_health_bar.tweenSlider] != null) {
                m_health_bar_tween_dict[m_wall_health_bar.tweenSlider].Kill();
            }
        }

        m_in_fake_pause = fake;
        PauseBattle();
    }
    
    /// <summary>
    /// Any resume without "fake" always resumes. A fake resume only resumes when the current pause
    /// was fake, so it cannot end a real pause or a skill pause.
    /// </summary>
    private void action_resume_battle(Hashtable msg_param) {
        bool fake = false;
        if (msg_param.ContainsKey("fake")) {
            fake = (bool)msg_param["fake"];
        }

        // Example: after action_wall_fall (fake pause) a fake resume continues the battle, but
        // after a user pause a fake resume does nothing.
        if (!fake || m_in_fake_pause) {
            m_in_fake_pause = false;
            ResumeBattle();
        }
    }

    private void action_replay_battle(Hashtable msg_param) {
        ReplayBattle();
    }

    private void action_quit_battle(Hashtable msg_param) {
        QuitBattle();
    }

    private void action_ui_update(Hashtable msg_param) {
        m_need_update_ui = true;
    }

    private void action_leave_guide(Hashtable msg_param) {
        m_in_guide = false;
    }

    /// <summary>
    /// Shakes the camera's parent instead of the camera, so the shake does not fight the camera's
    /// own DOMove animations.
    /// </summary>
    private void action_play_camera_shake(Hashtable msg_param) {
        Transform shakeTrans = m_camera_trans.parent;
        // Killing any shake still running first keeps overlapping shakes from adding up.
        shakeTrans.DOKill();
        shakeTrans
            .DOShakePosition(0.3f, new Vector3(0f, 0.3f, 0.1f), 30, 90.0f, false)
            .SetUpdate(UpdateType.Late, false)
            .OnKill(delegate () {
                shakeTrans.position = Vector3.zero;
            });
    }

    /// <summary>
    /// Pauses with the fake flag, so a later fake resume can continue the battle, and then plays
    /// the wall-fall camera move.
    /// </summary>
    private void action_wall_fall(Hashtable msg_param) {
        Hashtable tempHashtable = new Hashtable();
        tempHashtable.Add("fake", true);
        action_pause_battle(tempHashtable);
        PlayCameraMoveAnimation(m_battle_const.slg_camera_config.WallFallAnimation);
    }

    /// <summary>
    /// Waits until every AI has finished its Ready phase, then fixes the battle start time that all
    /// later timing is measured from and moves on according to whether the input has a wall.
    /// </summary>
    private void StateReady() {
        UpdateUI();

        if (m_state_can_finish) {
            m_battle_start_time = Time.time;

            for (int i = 0; i < m_ai_list.Count; i++) {
                SLGBattleAI ai = m_ai_list[i];
                // The exact type tests match only these two classes, not classes derived from
                // them.
                if (ai.GetType() == typeof(SLGBattleAIRange) || ai.GetType() == typeof(SLGBattleAIMelee)) {
                    ((SLGBattleAITroop)ai).StartBattleTime = m_battle_start_time;
                    ((SLGBattleAITroop)ai).EndBattleTime = m_battle_start_time + m_battle_length;
                }
            }

            SLGBattleSceneState nextState;
            // Without a wall the BeforeWallFall phase is skipped entirely.
            if (m_last_input.has_wall) {
                nextState = SLGBattleSceneState.BeforeWallFall;
            } else {
                nextState = SLGBattleSceneState.AfterWallFall;
            }

            SetState(nextState);
        }
    }

    private void StateBeforeWallFall() {
        UpdateUI();

        if (m_state_can_finish) {
            SetState(SLGBattleSceneState.AfterWallFall);
        }
    }

    private float m_last_release_big_move_time;
    private int m_skill_die_num;

    /// <summary>
    /// Keeps updating the UI and, once every AI is done, switches to the end state. It also runs
    /// the automatic card big moves whenever the release record says a check is due.
    /// </summary>
    private void StateAfterWallFall() {
        UpdateUI();

        // The big-move check below still runs on the same frame after the switch.
        if (m_state_can_finish) {
            ChangeToEndBattleState();
        }
        // The defender's cards are released automatically whenever the record says it is time;
        // attacker cards are released on every due check only when the user may not release
        // skills.
        if (m_releaseBigMoveRecord.isTimeToCheck()) {

            if (m_releaseBigMoveRecord.IsTimeToShowReleaseBigMove(false, GetBattleEndTime())) {

                int card_type_id = m_releaseBigMoveRecord.GetAvailableCardType(false);
                m_releaseBigMoveRecord.SetCardBigMoveReleased(false, card_type_id);
                ReleaseCardBigMove(card_type_id, false, false);
            }

            // When the user may release skills, attacker cards are released through
            // action_release_card_skill instead.
            if (!m_last_input.is_user_can_release_skill) {
                int card_type_id = m_releaseBigMoveRecord.GetAvailableCardType(true);
                m_releaseBigMoveRecord.SetCardBigMoveReleased(true, card_type_id);
                ReleaseCardBigMove(card_type_id, true, false);
            }
        }
    }

    /// <summary>
    /// Chooses CaptureGeneral when either general is captured, otherwise Retreat. The result
    /// message is sent only if WaitEndBattle has not already sent it.
    /// </summary>
    private void ChangeToEndBattleState() {
        if (m_last_input.attacker_general_captured || m_last_input.defender_general_captured) {
            SetState(SLGBattleSceneState.CaptureGeneral);
            // Reads m_battle_has_end, so the end that Update detects and the end that AI
            // completion triggers send the result only once between them.
            if (!m_battle_has_end) {
                NotifyBattleEndInfo(4);
            }
        } else {
            SetState(SLGBattleSceneState.Retreat);
            if (!m_battle_has_end) {
                NotifyBattleEndInfo(2);
            }
        }

        SoundManager.Stop(SLGBattleMusic.RANGE_ATTACK);
        SoundManager.Stop(SLGBattleMusic.CALVARY_CHARGE);
        SoundManager.Stop(SLGBattleMusic.SIEGE_ATTACK);
        SoundManager.Stop(SLGBattleMusic.TROOP_KILL);
        SoundManager.Stop(SLGBattleMusic.CAVALRY_ATTACK);
        SoundManager.Stop(SLGBattleMusic.INFANTRY_ATTACK);
        SoundManager.Stop(SLGBattleMusic.WALL_FALL);
        SoundManager.Stop(SLGBattleMusic.TROOP_FIGHT);
        // Stops every combat sound and loops the victory sound; ClearSceneForReplay or ClearScene
        // stop it again.
        SoundManager.Play(SLGBattleMusic.TROOP_WIN, true, true, 0f);
    }

    /// <summary>
    /// Retreat and CaptureGeneral both end in Over once every AI has finished its part.
    /// </summary>
    private void StateRetreat() {
        if (m_state_can_finish) {
            SetState(SLGBattleSceneState.Over);
        }
    }

    private void StateCaptureGeneral() {
        if (m_state_can_finish) {
            SetState(SLGBattleSceneState.Over);
        }
    }

    private void StateOver() {
        
    }

    /// <summary>
    /// Opens the health bars and starts the background music, then reaches Ready in one of three
    /// ways. A scripted guide sends its first message and waits; a battle that is not real asks Lua
    /// to check for a guide trigger and waits; otherwise it goes straight to Ready.
    /// </summary>
    private void ToStateReady() {
        OpenUI();
        // 播放战斗音乐
        SoundManager.PlayBG(SLGBattleMusic.BACKGROUND_MUSIC);
        // Both waiting branches set m_in_guide and stay in EnterGuideWait until action_leave_guide
        // clears it.
        if (m_last_input.newHandGuide != null) {
            m_in_guide = true;
            JSONObject jsonMsg = new JSONObject(JSONObject.Type.OBJECT);
            SLGBattleInputNewHandGuide guide = m_last_input.newHandGuide;
            MsgManager.BroadcastToLua(MsgHelper.Action(guide.FirstMessage.MsgKey1, guide.FirstMessage.MsgKey2), jsonMsg.ToString());

            StartCoroutine(EnterGuideWait(delegate () { 
                Ready();
            }));
        } else if(!m_last_input.is_real_battle) {
            m_in_guide = true;
         	JSONObject jsonMsg = new JSONObject(JSONObject.Type.OBJECT);
			jsonMsg.AddField("trigger_type", 150);
            jsonMsg.AddField("is_in_dungeon", true);
			MsgManager.BroadcastToLua(MsgHelper.Action("user", "action_check_guide_trigger"), jsonMsg.ToString());

            StartCoroutine(EnterGuideWait(delegate () { 
                Ready();
            }));
        } else {
            Ready();
        }
    }

    private IEnumerator SendShowSkillCdAnimation(){
        yield return new WaitForSeconds(1.0f);
        MsgManager.BroadcastToLua(MsgHelper.Action("SlgBattleMain", "action_show_skill_cd_animation"), string.Empty);
    }

    /// <summary>
    /// Starts the skill cooldown animation after one second and the opening camera FOV move, then
    /// passes Ready to every AI and clears the flag so that StateReady waits for them.
    /// </summary>
    private void Ready() {
        StartCoroutine(SendShowSkillCdAnimation());
        PlayCameraFOVAnimation(m_battle_const.slg_camera_config.StartAnimation);
        // Cleared before the AIs change state, so a completion reported in the previous phase
        // cannot end Ready early.
        m_state_can_finish = false;

        for (int i = 0; i < m_ai_list.Count; i++) {
            SLGBattleAI ai = m_ai_list[i];
            if (ai.GetType() == typeof(SLGBattleAICard)) {
                ((SLGBattleAICard)ai).EnhanceMoraleTime = m_battle_const.general_enhance_troop_morale_time;
            }
            ai.State = SLGBattleSceneState.Ready;
        }
    }

    /// <summary>
    /// Gives the wall AI its fall duration as a relative time, while the absolute fall time is kept
    /// here for the wall health bar.
    /// </summary>
    private void ToStateBeforeWallFall() {
        m_state_can_finish = false;

        // Example: entering at Time.time 100 with a duration of 20 s puts the fall at 120.
        m_wall_fall_time_point = Time.time + m_wall_fall_duration;

        for (int i = 0; i < m_ai_list.Count; i++) {
            SLGBattleAI ai = m_ai_list[i];
            if (ai.GetType() == typeof(SLGBattleAIWall)) {
                ((SLGBattleAIWall)ai).WallFallTime = m_wall_fall_duration;
            }
            
            ai.State = SLGBattleSceneState.BeforeWallFall;
        }

        // Wall damage starts 5 seconds in scaled time. The step interval is 90% of the time left
        // divided by the step count: with 15 s left and 5 steps that is 13.5 / 5 = 2.7 s per step.
        StartCoroutine(DelayTime(5, delegate (Hashtable obj) {
            m_wall_damage_start_time = Time.time;
            m_wall_last_damage_time = m_wall_damage_start_time;
            // A zero step count would make this interval infinite, so the wall bar would never
            // step.
            m_wall_change_time_interval =
                ((m_wall_fall_time_point - m_wall_damage_start_time) * 0.9f) / m_wall_blood_change_count;
            
			// 播放战斗音乐
        	SoundManager.Play(SLGBattleMusic.TROOP_FIGHT, false, true, 0f);
        }, null));
    }

    /// <summary>
    /// Records when AfterWallFall began, which the big-move record uses to time the automatic card
    /// releases.
    /// </summary>
    private void ToStateAfterWallFall() {
        m_state_can_finish = false;

        for (int i = 0; i < m_ai_list.Count; i++) {
            m_ai_list[i].State = SLGBattleSceneState.AfterWallFall;
        }
        m_releaseBigMoveRecord.StartTimeAfterWallFall = Time.time;
    }

    /// <summary>
    /// Sends the final troop counts, closes the battle UI and plays the winner's ending camera
    /// move. When the attacker wins, every combined mesh result, the shadow mesh included, is moved
    /// to one fixed position.
    /// </summary>
    private void ToStateRetreat() {
        m_state_can_finish = false;

        for (int i = 0; i < m_ai_list.Count; i++) {
            m_ai_list[i].State = SLGBattleSceneState.Retreat;
        }

        m_need_update_ui = true;
        UpdateUI();
        CloseUI();

        PlayCameraMoveAnimation(m_battle_const.slg_camera_config.GetBattleEndingAnimation(m_last_input.IsAttackerWin));

        // m_mesh_baker_list holds the regiment bakers and the shadow baker, so all of them are
        // moved together.
        if(m_last_input.IsAttackerWin&&m_mesh_baker_list!=null)
        {
			for (int i = 0; i < m_mesh_baker_list.Count; i++) {
				m_mesh_baker_list[i].meshCombiner.resultSceneObject.transform.position = new Vector3(0, 0, 15.6f);
			}
        }
    }

    /// <summary>
    /// "own" is 1 when the attacker wins; the type argument is sent as "troop_type" (callers pass 4
    /// for a capture and 2 otherwise).
    /// </summary>
    private void NotifyBattleEndInfo(int type) {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("own", m_last_input.IsAttackerWin ? 1 : 0);
        json.AddField("troop_type", type);
        MsgManager.BroadcastToLua(MsgHelper.Action("SlgBattleMain", "action_battle_info"), json.ToString());
    }

    /// <summary>
    /// Gives every troop and card AI the losing side's general as its target before switching them
    /// to CaptureGeneral, so the target is set before the AIs react.
    /// </summary>
    private void ToStateCaptureGeneral() {
        m_state_can_finish = false;

        for (int i = 0; i < m_ai_list.Count; i++) {
            SLGBattleAI ai = m_ai_list[i];

            // The losing general is the defender's when the attacker wins, and the attacker's
            // otherwise.
            if (ai.GetType() == typeof(SLGBattleAIRange) || ai.GetType() == typeof(SLGBattleAIMelee)) {
                ((SLGBattleAITroop)ai).GeneralTrans = m_last_input.IsAttackerWin ? m_defender_general : m_attacker_general;
            } else if (ai.GetType() == typeof(SLGBattleAICard)) {
                ((SLGBattleAICard)ai).GeneralTrans = m_last_input.IsAttackerWin ? m_defender_general : m_attacker_general;
            }

            ai.State = SLGBattleSceneState.CaptureGeneral;
        }

        m_need_update_ui = true;
        UpdateUI();
        CloseUI();
    }

    /// <summary>
    /// Final state: every AI is told, and Lua receives the battle-end message. StateOver does
    /// nothing after this.
    /// </summary>
    private void ToStateOver() {
        m_state_can_finish = false;

        for (int i = 0; i < m_ai_list.Count; i++) {
            m_ai_list[i].State = SLGBattleSceneState.Over;
        }

        MsgManager.BroadcastToLua(MsgHelper.Action("SlgBattleMain", "action_battle_end"), string.Empty);
    }

    private void ToStateUninit() {
        
    }

    /// <summary>
    /// Creates one health bar per group, using the player style for the player's side and the enemy
    /// style for the other, plus a wall bar when there is a wall. Each bar is registered with no
    /// tween and a last value of 1, and active bars are placed above their groups right away.
    /// </summary>
    private void OpenUI() {
        JALVERIO.SetActive(true, m_ui_root, null);
        
        for (int i = 0; i < m_attacker_regiment_list.Count; i++) {
            SLGBattleRegiment regiment = m_attacker_regiment_list[i];
            for (int j = 0; j < regiment.m_group_list.Count; j++) {
                SLGBattleGroup group = regiment.m_group_list[j];
                // player_is_attacker decides the style: attacker groups get player bars only when
                // the player attacks.
                GameObject healthBarObj = SLGBattleResourceManager.GetObject(m_last_input.player_is_attacker ? (SLGBattleResourceType.PlayerHealthBar) : (SLGBattleResourceType.EnemyHealthBar));
                healthBarObj.transform.parent = m_health_bar_root;
                healthBarObj.transform.localScale = Vector3.one;
                m_health_bar_dict.Add(group, GetHeathBarSlider(healthBarObj));
            }
        }
        for (int i = 0; i < m_defender_regiment_list.Count; i++) {
            SLGBattleRegiment regiment = m_defender_regiment_list[i];
            for (int j = 0; j < regiment.m_group_list.Count; j++) {
                SLGBattleGroup group = regiment.m_group_list[j];
                GameObject healthBarObj = SLGBattleResourceManager.GetObject(m_last_input.player_is_attacker ? (SLGBattleResourceType.EnemyHealthBar) : (SLGBattleResourceType.PlayerHealthBar));
                healthBarObj.transform.parent = m_health_bar_root;
                healthBarObj.transform.localScale = Vector3.one;
                m_health_bar_dict.Add(group, GetHeathBarSlider(healthBarObj));
            }
        }
        // The wall bar is registered in the tween dictionaries here because the loop below only
        // walks m_health_bar_dict.
        if (m_last_input.has_wall) {
            GameObject wallHealthBarObj = SLGBattleResourceManager.GetObject(m_last_input.player_is_attacker ? (SLGBattleResourceType.PlayerWallHealthBar) : (SLGBattleResourceType.EnemyWallHealthBar));
            wallHealthBarObj.transform.parent = m_health_bar_root;
            wallHealthBarObj.transform.localScale = Vector3.one;
            m_wall_health_bar = GetHeathBarSlider(wallHealthBarObj);
            m_wall_health_bar.tweenSlider.value = 1f;
            m_wall_health_bar.showSlider.value = 1f;
            m_health_bar_tween_dict.Add(m_wall_health_bar.tweenSlider, null);
            m_health_bar_last_value.Add(m_wall_health_bar.tweenSlider, 1f);
            UpdateWallPosition();
        }
        
        // The atlas is processed before the bars are positioned, while UI objects are active.
        ResMgr.ProcessAssetAltas(m_ui_root.gameObject);
        // Only active bars are set to full and placed; the fixed 4-unit lift used here differs
        // from the config offset that UpdateUI eases toward.
        foreach (var pair in m_health_bar_dict) {
            SLGBattleGroup group = pair.Key;
            UISlider tweenSlider = pair.Value.tweenSlider;
            Transform healthBarTrans = tweenSlider.transform.parent;
            m_health_bar_tween_dict.Add(tweenSlider, null);
            m_health_bar_last_value.Add(tweenSlider, 1f);
            if (healthBarTrans.gameObject.activeInHierarchy) {
                tweenSlider.value = 1f;
                pair.Value.showSlider.value = 1f;
                // Group center is lifted, projected to the screen by the scene camera, then back
                // into the UI camera's world space with z flattened to 0.
                Vector3 tempPos = group.Center; tempPos.y += 4f;
                Vector3 screenPos = m_camera.WorldToScreenPoint(tempPos);
                Vector3 uiPos = m_ui_camera.ScreenToWorldPoint(screenPos); uiPos.z = 0f;
                healthBarTrans.position = uiPos;
            }
        }
    }

    /// <summary>
    /// Sends the troop counts to Lua and checks for wiped-out groups only when a UI update was
    /// requested. Every frame it moves each active group bar toward its group and retargets its
    /// trail tween, then steps the wall bar.
    /// </summary>
    private void UpdateUI() {
        if (m_need_update_ui) {
            m_need_update_ui = false;
            JSONObject jsonMsg = new JSONObject(JSONObject.Type.OBJECT);
            JSONObject jsonData = new JSONObject(JSONObject.Type.ARRAY);
            JSONObject jsonAttacker = new JSONObject(JSONObject.Type.OBJECT);
            JSONObject jsonDefender = new JSONObject(JSONObject.Type.OBJECT);
            jsonMsg.AddField("data", jsonData);
            jsonData.SetField(0, jsonAttacker);
            jsonData.SetField(1, jsonDefender);
            // "own" is 0 for whichever side the player controls and 1 for the other side.
            jsonAttacker.AddField("own", m_last_input.player_is_attacker ? 0 : 1);
            jsonAttacker.AddField("current_troop_num", GetCurrentRealAttackerCount());
            jsonAttacker.AddField("total_troop_num", m_last_input.attacker_begin_total_num);
            jsonDefender.AddField("own", m_last_input.player_is_attacker ? 1 : 0);
            jsonDefender.AddField("current_troop_num", GetCurrentRealDefenderCount());
            jsonDefender.AddField("total_troop_num", m_last_input.defender_begin_total_num);
            MsgManager.BroadcastToLua(MsgHelper.Action("SlgBattleMain", "action_troop_num"), jsonMsg.ToString());
            // Reports any newly wiped-out group on both sides, at most one per regiment per call.
            CheckEliminationStatus(0);
            CheckEliminationStatus(1);
        }

        // Bars that are already inactive (those whose group reached zero) are neither moved nor
        // updated.
        foreach (var pair in m_health_bar_dict) {
            SLGBattleGroup group = pair.Key;
            UISlider slider = pair.Value.tweenSlider;
            Transform healthBarTrans = slider.transform.parent;
            if (healthBarTrans.gameObject.activeInHierarchy) {
                Vector3 tempPos = group.Center;
                tempPos.y += m_battle_const.health_bar_offset_y;

                Vector3 screenPos = m_camera.WorldToScreenPoint(tempPos);
                Vector3 uiPos = m_ui_camera.ScreenToWorldPoint(screenPos); uiPos.z = 0f;
                // Closes deltaTime / 0.25 of the gap each frame: at 60 fps that is about 6.7% per
                // frame, so the bar trails the group smoothly instead of jumping.
                float t = 0.25f;
                Vector3 v = uiPos - healthBarTrans.position;
                Vector3 a = v * (Time.deltaTime / t);
                healthBarTrans.position += a;

                Tween tween = m_health_bar_tween_dict[slider];
                // Fraction of the group's original soldiers still alive; for example 150 of 300
                // gives 0.5.
                float ratio = (float)group.m_current_num / (float)group.m_original_num;

                // The show slider jumps straight to the new value while the tween slider catches
                // up after 0.1 s with an OutCubic ease, which gives the trailing damage effect.
                pair.Value.showSlider.value =  ratio;
                // The tween restarts only on a real change. Its OnComplete hides the bar once the
                // slider reaches 0, and its OnKill hides it if that tween's target was 0.
                if (m_health_bar_last_value[slider] != ratio) {
                    if (tween != null) {
                        tween.Kill();
                    }
                    m_health_bar_last_value[slider] = ratio;
                    m_health_bar_tween_dict[slider] =
                        DOTween.To(() => { return slider.value; }, x => { slider.value = x; }, ratio, m_battle_const.troop_blood_tween_time).SetEase(Ease.OutCubic)
                        .OnComplete(delegate () {
                            if (slider.value == 0f) {
                                healthBarTrans.gameObject.SetActive(false);
                            }
                        }).OnKill(delegate () {
                            if (ratio == 0f) {
                                healthBarTrans.gameObject.SetActive(false);
                            }
                        }).SetDelay(0.1f);
                }
            }
        }

        UpdateWallPosition();

        // A wall step happens once damage has started and the interval has passed. Each step takes
        // the next value from the step list; once the list is used up the ratio stays at -1 and
        // the bar is hidden.
        if (m_wall_health_bar != null && m_wall_damage_start_time > 0f
            && (Time.time - m_wall_last_damage_time) >= m_wall_change_time_interval) {

            float ratio = -1f;
            m_wall_last_damage_time = Time.time;
            // Example: with steps [0.75, 0.45, 0.17, 0] and a 2.7 s interval, the bar trails down
            // every 2.7 s and hides after the tween to 0 finishes.
            if (m_wall_blood_lose_proportion_per_time_list.Count > 0 && m_wall_blood_left_value_idx < m_wall_blood_lose_proportion_per_time_list.Count)
            {
                ratio = m_wall_blood_lose_proportion_per_time_list[m_wall_blood_left_value_idx];
                m_wall_blood_left_value_idx++;
            }
            
            float end_ratio = 0f;
            UISlider tweenSlider = m_wall_health_bar.tweenSlider;
            UISlider showSlider = m_wall_health_bar.showSlider;
            showSlider.value = ratio;
            Tween tween = m_health_bar_tween_dict[tweenSlider];
            // A negative ratio appears only after the list is used up, and it hides the bar at
            // once without a tween.
            if (ratio < end_ratio) {
                SetWallHealthBarHide();
            } else if (m_health_bar_last_value[tweenSlider] != ratio) {
                if (tween != null) {
                    tween.Kill();
                }
                m_health_bar_last_value[tweenSlider] = ratio;
                m_health_bar_tween_dict[tweenSlider] =
                    DOTween.To(() => { return tweenSlider.value; }, x => { tweenSlider.value = x; }, ratio, m_battle_const.wall_blood_tween_time).SetEase(Ease.OutCubic)
                    .OnComplete(delegate () {
                        if (tweenSlider.value <= end_ratio) {
                            SetWallHealthBarHide();
                        }
                    }).OnKill(delegate () {
                        if (ratio <= end_ratio) {
                            SetWallHealthBarHide();
                        }
                    });
            }
        }
    }

    /// <summary>
    /// The field uses scaled counts; SLGBattleRealData turns the current scaled defender count into
    /// the number shown in the UI.
    /// </summary>
    private int GetCurrentRealDefenderCount() {
        return m_real_defender_troop_data.GetRealCurrentNum(GetCurrentDefenderCount());
    }

    private int GetCurrentRealAttackerCount() {
        return m_real_attacker_troop_data.GetRealCurrentNum(GetCurrentAttackerCount());
    }

    /// <summary>
    /// Hides the wall bar and drops the reference, so UpdateUI and UpdateWallPosition ignore the
    /// wall from then on; calling it again does nothing.
    /// </summary>
    private void SetWallHealthBarHide() {
        if (m_wall_health_bar == null) {
            return;
        }
        m_wall_health_bar.heathBarTransform.gameObject.SetActive(false);
        m_wall_health_bar = null;
    }

    private void CloseUI() {
        JALVERIO.SetActive(false, m_ui_root, null);
    }

    /// <summary>
    /// side 0 checks the attacker regiments and side 1 the defenders. A group is reported when it
    /// had soldiers and now has none, and it is recorded so it is never reported twice.
    /// </summary>
    private void CheckEliminationStatus(int side) {
        List<SLGBattleRegiment> regiment_list = side == 0 ? m_attacker_regiment_list : m_defender_regiment_list;
        for (int i = 0; i < regiment_list.Count; i++) {
            SLGBattleRegiment regiment = regiment_list[i];
            if (!m_eliminated_troop_dict.ContainsKey(regiment.m_type)) {
                m_eliminated_troop_dict.Add(regiment.m_type, new Dictionary<SLGBattleGroup, bool>[] { new Dictionary<SLGBattleGroup, bool>(), new Dictionary<SLGBattleGroup, bool>() });
            }
            Dictionary<SLGBattleGroup, bool> eliminated_status = m_eliminated_troop_dict[regiment.m_type][side];
            List<SLGBattleGroup> group_list = regiment.m_group_list;
            for (int j = 0; j < group_list.Count; j++) {
                SLGBattleGroup group = group_list[j];
                // Groups that began with 0 soldiers are never reported.
                if (group.m_original_num != 0 && group.m_current_num == 0 && !eliminated_status.ContainsKey(group)) {
                    JSONObject jsonMsg = new JSONObject(JSONObject.Type.OBJECT);
                    jsonMsg.AddField("own", side);
                    switch (regiment.m_type) {
                        case TroopType.Infantry:
                            jsonMsg.AddField("troop_type", 0);
                            break;
                        case TroopType.Archer:
                            jsonMsg.AddField("troop_type", 1);
                            break;
                        case TroopType.Calvary:
                            jsonMsg.AddField("troop_type", 2);
                            break;
                        case TroopType.Siege:
                            jsonMsg.AddField("troop_type", 3);
                            break;
                        default:
                            break;
                    }
                    MsgManager.BroadcastToLua(MsgHelper.Action("SlgBattleMain", "action_troop_info"), jsonMsg.ToString());
                    eliminated_status.Add(group, true);
                    // Only one newly wiped-out group per regiment is reported per call; others
                    // wait for later UI updates.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The first call caches the scene transforms and sets up the camera. Every call then shows or
    /// hides the wall, loads the card models, creates the big-move record and places the
    /// battlefield object. Troop models, combined meshes and AIs are built only before the first
    /// load, and replays reuse them.
    /// </summary>
    private void FillGroud() {
        if (m_scene_trans == null) {
            m_scene_trans = transform;
            m_camera_trans = JALVERIO.GetTrans(m_scene_trans, "camera_root/Camera");
            m_camera = m_camera_trans.GetComponent<Camera>();
            m_camera.fieldOfView = m_battle_const.slg_camera_config.CameraStartFov;
            m_camera_trans.position = m_battle_const.slg_camera_config.InitPosition;
            m_original_camera_pos = m_camera_trans.position;
            m_mesh_baker_root = JALVERIO.GetTrans(m_scene_trans, "mesh_baker_root");
            m_troop_root_trans = JALVERIO.GetTrans(m_scene_trans, "scene_root/troop_root");
            m_effect_root_trans = JALVERIO.GetTrans(m_scene_trans, "scene_root/effect_root");
            m_ai_root_trans = JALVERIO.GetTrans(m_scene_trans, "scene_root/ai_root");
            Transform attacker_pos_trans = JALVERIO.GetTrans(m_scene_trans, "scene_root/nav_root/attacker_pos");
            Transform defender_pos_trans = JALVERIO.GetTrans(m_scene_trans, "scene_root/nav_root/defender_pos");
            // Unit vector from the attacker's nav point to the defender's; attackers face along
            // it, defenders the opposite way.
            m_attacker_face_direction = defender_pos_trans.position - attacker_pos_trans.position;
            m_attacker_face_direction.Normalize();
            m_wall = JALVERIO.GetTrans(m_scene_trans, "scene_root/terrain_root/XG1/slg/wall_root");
            m_wall_gate = JALVERIO.GetTrans(m_scene_trans, "scene_root/terrain_root/XG1/slg/wall_gate_root");
            m_ui_root = JALVERIO.GetTrans(m_scene_trans, "ui_root");
            m_ui_camera = JALVERIO.GetTrans(m_ui_root, "UI_Camera").GetComponent<Camera>();
            m_health_bar_root = JALVERIO.GetTrans(m_ui_root, "health_bar_root");
            SLGBattleResourceManager.s_effect_root = m_effect_root_trans;
        }
		// Runs on every call, so a replay still follows the has_wall setting of the current input.
		JALVERIO.SetActive(m_last_input.has_wall, m_wall, null);
		JALVERIO.SetActive(m_last_input.has_wall, m_wall_gate, null);
        LoadCardListModel();
        // A new record is created on each call, so every replay starts with no card marked as
        // released.
        m_releaseBigMoveRecord = SLGReleaseBigMoveRecord.GetNewInstance(m_last_input.attaker_card_list, m_last_input.defender_card_list, m_battle_const.card_skill_config.auto_release_skill_deviation);

        var bg_game_object = SLGBattleResourceManager.GetObject(SLGBattleResourceType.BattleField);
        bg_game_object.transform.position = new Vector3(0, 10, 0);

        // CombineTroopMesh reads the transforms that the model load callbacks add to each group,
        // so it relies on those callbacks having run by this point.
        if (!m_has_loaded) {
            // Defenders are loaded facing the opposite direction from the attackers.
            LoadTroopModel(m_attacker_regiment_list, m_attacker_face_direction);
            LoadTroopModel(m_defender_regiment_list, -m_attacker_face_direction);
            m_shadowMeshBaker = CreateShaodwMeshBaker(m_mesh_baker_root);
            CombineTroopMesh(m_attacker_regiment_list);
            CombineTroopMesh(m_defender_regiment_list);
            CombineTroopShadowMesh();
            m_ai_list = new List<SLGBattleAI>();
            if (m_wall_gate != null && m_wall != null) {
                CreateWallAI();
            }
            CreateCardAI(true);
            CreateCardAI(false);
            for (int r = 0; r < m_attacker_regiment_list.Count; r++) {
                var regiment = m_attacker_regiment_list[r];
                for (int g = 0; g < regiment.m_group_list.Count; g++) {
                    var battle_group = regiment.m_group_list[g];
                    CreateTroopAI(battle_group, true, false);
                }
            }
            for (int r = 0; r < m_defender_regiment_list.Count; r++) {
                var regiment = m_defender_regiment_list[r];
                for (int g = 0; g < regiment.m_group_list.Count; g++) {
                    var battle_group = regiment.m_group_list[g];
                    // Only the first group of each defender regiment gets lock_health set.
                    CreateTroopAI(battle_group, false, g == 0);
                }
            }
        }

        m_has_loaded = true;
    }

    /// <summary>
    /// Creates a child baker for skinned meshes with normals and tangents turned off, placed at the
    /// parent's origin with no rotation and unit scale.
    /// </summary>
    private MB3_MeshBaker CreateSkinnedMeshBaker(Transform parent, string name){
        GameObject mesh_baker_obj = new GameObject("Mesh Baker-" + name);
        MB3_MeshBaker mesh_baker = mesh_baker_obj.AddComponent<MB3_MeshBaker>();
        mesh_baker.meshCombiner.renderType = DigitalOpus.MB.Core.MB_RenderType.skinnedMeshRenderer;
        mesh_baker.meshCombiner.doNorm = false;
        mesh_baker.meshCombiner.doTan = false;
        Transform temp_form_trans = mesh_baker_obj.transform;
        temp_form_trans.parent = parent;
        temp_form_trans.localPosition = Vector3.zero;
        temp_form_trans.localRotation = Quaternion.identity;
        temp_form_trans.localScale = Vector3.one;
        return mesh_baker;
    }

    private MB3_MeshBaker CreateShaodwMeshBaker(Transform parent){
        GameObject mesh_baker_obj = new GameObject("Mesh Baker-SLG_Troop_shadow");
        MB3_MeshBaker mesh_baker = mesh_baker_obj.AddComponent<MB3_MeshBaker>();
        mesh_baker.meshCombiner.renderType = DigitalOpus.MB.Core.MB_RenderType.skinnedMeshRenderer;
        mesh_baker.meshCombiner.doTan = false;
        mesh_baker.meshCombiner.doNorm = false;
        Transform temp_form_trans = mesh_baker_obj.transform;
        temp_form_trans.parent = parent;
        temp_form_trans.localPosition = Vector3.zero;
        temp_form_trans.localRotation = Quaternion.identity;
        temp_form_trans.localScale = Vector3.one;
        return mesh_baker;
    }

    /// <summary>
    /// Builds one baker per regiment, named after its first model, and combines the skinned
    /// renderer under each model's "Revise" child into one mesh. The combined result is then moved
    /// back along z by the regiment's first start position.
    /// </summary>
    private void CombineTroopMesh(List<SLGBattleRegiment> regiment_list) {
        for (int i = 0, max = regiment_list.Count; i < max; i++) {
            SLGBattleRegiment regiment = regiment_list[i];
            MB3_MeshBaker mesh_baker = CreateSkinnedMeshBaker(m_mesh_baker_root, regiment_list[i].m_model_name_list[0]);
            List<GameObject> renders = new List<GameObject>();
            for (int j = 0, l = regiment.m_group_list.Count; j < l; j++) {
                SLGBattleGroup group = regiment.m_group_list[j];
                for (int k = 0, maxk = group.m_trans_list.Count; k < maxk; k++) {
                    // Each troop model must have a "Revise" child holding a SkinnedMeshRenderer,
                    // or the Find or the component lookup fails.
                    GameObject render = group.m_trans_list[k].Find("Revise").GetComponentInChildren<SkinnedMeshRenderer>().gameObject;
                    renders.Add(render);
                }
            }
            mesh_baker.AddDeleteGameObjects(renders.ToArray(), null, true);
            mesh_baker.Apply(true, true, false, false, true, false, false, false, false, true, false, null);

            // Example: a first start position at z 12 puts the combined object at z -12.
            mesh_baker.meshCombiner.resultSceneObject.transform.position = new Vector3(0.0f, 0.0f, -regiment.m_start_pos_list[0].z);

            m_mesh_baker_list.Add(mesh_baker);
        }
    }

    /// <summary>
    /// Collects the shadow plane of every model that has one at the fixed child path; models
    /// without it are skipped.
    /// </summary>
    private List<GameObject> GetTroopShadowGoList(List<SLGBattleRegiment> regiment_list) {
        List<GameObject> goList = new List<GameObject>();
        for (int i = 0, max = regiment_list.Count; i < max; i++) {
            SLGBattleRegiment regiment = regiment_list[i];
            for (int j = 0, l = regiment.m_group_list.Count; j < l; j++) {
                SLGBattleGroup group = regiment.m_group_list[j];
                for (int k = 0, maxk = group.m_trans_list.Count; k < maxk; k++) {
                    Transform shadowTrans = group.m_trans_list[k].Find("Plane_shadow_Skin/plane_shadow_Skin");
                    if (shadowTrans != null) {
                        goList.Add(shadowTrans.gameObject);
                    }
                }
            }
        }
        return goList;
    }

    /// <summary>
    /// Built lazily on first use and then cached; a null or empty list is built again, and Reset
    /// clears it for the next battle.
    /// </summary>
    private List<GameObject> TroopShadowGoList {
        get {
            if (m_troopShadowGoList == null || m_troopShadowGoList.Count == 0) {
                List<GameObject> attackerGoList = GetTroopShadowGoList(m_attacker_regiment_list);
                List<GameObject> defenderGoList = GetTroopShadowGoList(m_defender_regiment_list);
                attackerGoList.AddRange(defenderGoList);
                m_troopShadowGoList = attackerGoList;
            } 
            return m_troopShadowGoList;
        }
    }

    private void CombineTroopShadowMesh() {
        m_shadowMeshBaker.AddDeleteGameObjects(TroopShadowGoList.ToArray(), null, true);
        m_shadowMeshBaker.Apply(null);

        m_mesh_baker_list.Add(m_shadowMeshBaker);
    }
    
    /// <summary>
    /// Assigns models to groups in order: each group takes m_model_num models before the next group
    /// starts. Example: groups with 4, 4 and 3 models take names 0-3, 4-7 and 8-10. The start
    /// position uses the same index, matching the order CalculateGroup wrote the positions.
    /// </summary>
    private void LoadTroopModel(List<SLGBattleRegiment> regiment_list, Vector3 look_direction) {
        Action<object, Transform> callback = delegate (object obj, Transform trans) {
            Hashtable param = (Hashtable)obj;
			SLGBattleGroup group = (SLGBattleGroup)param["group"];
			group.m_trans_list.Add(trans);
            TroopType troopType = (TroopType)param["troop_type"];
            trans.localScale = Vector3.one * m_battle_const.troop_scale_dict[troopType];
            trans.position = (Vector3)param["pos"];
            var lookPos = trans.position + ((Vector3)param["look_direction"]);
            trans.LookAt(lookPos);

            if (!m_loaded_model_dict.ContainsKey(trans.name)) {
                m_loaded_model_dict.Add(trans.name, new List<Transform>());
            }
            var list = m_loaded_model_dict[trans.name];
            list.Add(trans);
        };

        // The load callback scales each model by its troop type, places and turns it, and records
        // it by name in m_loaded_model_dict so ClearScene can remove it later.
        for (int i = 0; i < regiment_list.Count; i++) {
            SLGBattleRegiment regiment = regiment_list[i];
            var group = regiment.m_group_list[0];
            int groupIndex = 1;
            int currentGroupModelNum = 0;
            for (int j = 0; j < regiment.m_model_name_list.Count; j++) {
                // Moving to the next group happens before a name is used, so a group with
                // m_model_num 0 is skipped after taking no model.
                if (currentGroupModelNum >= group.m_model_num) {
                    group = regiment.m_group_list[groupIndex];
                    groupIndex++;
                    currentGroupModelNum = 0;
                }

                string name = regiment.m_model_name_list[j];
                Vector3 pos = regiment.m_start_pos_list[j];
                Hashtable table = new Hashtable();
                table.Add("group", group);
                table.Add("pos", pos);
                table.Add("look_direction", look_direction);
                table.Add("troop_type", regiment.m_type);
                ResMgr.LoadSLGBattleModel(name, callback, table, m_troop_root_trans.gameObject);
                currentGroupModelNum++;
            }
        } 
    }

    /// <summary>
    /// The wall always fights on the defender's side: it targets the attacker regiments and loads
    /// an archer model at each child of the wall soldier root.
    /// </summary>
    private void CreateWallAI() {
        GameObject obj = new GameObject("ai_wall");
        obj.transform.parent = m_ai_root_trans;
        var ai = obj.AddComponent<SLGBattleAIWall>();
        ai.IsAttacker = false;
        ai.AttackerFaceVector = m_attacker_face_direction; 
        ai.AttackerWin = m_last_input.IsAttackerWin;
        ai.WallGateTrans = m_wall_gate;
        ai.WallTrans = m_wall;
        ai.AttackInterval = m_battle_const.wall_attack_interval;
        ai.AttackRange = m_battle_const.wall_attack_range;
        ai.ArrowSpawnHeight = m_battle_const.range_shoot_anim_param_dict[TroopType.Archer].m_spawn_height;
        List<Transform> trans_list = new List<Transform>();
        Transform soldiers_trans = JALVERIO.GetTrans(m_wall, "wall_soldiers_root");
        // Defender wall soldiers use the red model when the player attacks, matching
        // CalculateRegiment, where the player's own troops are blue.
        string name = m_last_input.player_is_attacker ? "troop_model_1_red" : "troop_model_1_blue";

        for (int i = 0; i < soldiers_trans.childCount; i++) {
            Transform spawn_trans = soldiers_trans.GetChild(i);
            ResMgr.LoadSLGBattleModel(name,
                new Action<object, Transform>(delegate (object param, Transform trans) {
                    trans_list.Add(trans);
                }),
                null, spawn_trans.gameObject);
        }
        // Without a wall the AI gets an empty archer list, even though the soldier models were
        // loaded above.
        ai.ArcherTransList = m_last_input.has_wall ? trans_list : new List<Transform>();
        ai.EnemyRegimentList = m_attacker_regiment_list;
        ai.ShootAnimTime = m_battle_const.range_shoot_anim_param_dict[TroopType.Archer].m_shoot_anim_time;
        m_ai_list.Add(ai);
    }

    /// <summary>
    /// Builds one parent card AI per side, with one single-card AI for each card. A side with no
    /// cards gets no card AI at all.
    /// </summary>
    private void CreateCardAI(bool is_attacker) {
        List<SLGBattleInputCard> card_list = is_attacker ? m_last_input.attaker_card_list : m_last_input.defender_card_list;
        if (card_list.Count == 0) {
            return;
        }
        // The die-count function is a static on SLGBattleAICardSingle, so both sides share it.
        SLGBattleAICardSingle.BigMoveDieNumFunc = GetBigMoveDieTroopNumAtTime;
        List<SLGBattleAICardSingle> singleCardAIList = new List<SLGBattleAICardSingle>();
        bool general_captured = is_attacker ? m_last_input.attacker_general_captured : m_last_input.defender_general_captured;
        Vector3 retreat_pos = is_attacker ? m_battle_const.attacker_cheer_pos : m_battle_const.defender_cheer_pos;
        bool isWin = is_attacker ? m_last_input.IsAttackerWin : !m_last_input.IsAttackerWin;
        List<Transform> card_trans_list = is_attacker ? m_attacker_card_trans_list : m_defender_card_trans_list;
        List<SLGBattleRegiment> regimentList = is_attacker ? m_defender_regiment_list : m_attacker_regiment_list;
        Transform generalTrans = is_attacker ? m_defender_general : m_attacker_general;

        GameObject obj = new GameObject(is_attacker ? "ai_attacker_card" : "ai_defender_card");
        obj.transform.parent = m_ai_root_trans;
        var ai = obj.AddComponent<SLGBattleAICard>();

        bool enemy_general_captured = is_attacker ? m_last_input.defender_general_captured : m_last_input.attacker_general_captured;
        // Card i is paired with the i-th entry of the side's card transform list, so that list
        // must already hold a transform for every card.
        for (int i = 0, max = card_list.Count; i < max; i++) {
            int cardTypeId = card_list[i].TypeId;
            var singleCardAI = CreateCardAI(cardTypeId, is_attacker);
            card_trans_list[i].gameObject.AddComponent<SLGAnimationEvent>();
            singleCardAI.ModelTrans = card_trans_list[i];
            // Only the model named "general" by LoadCardListModel's general callback can be
            // captured, and only when that side's general was captured.
            singleCardAI.beCaptured =  (general_captured && singleCardAI.ModelTrans.name.Contains("general"));
            singleCardAI.EnemyCaptured = enemy_general_captured;
            singleCardAI.RetreatePos = retreat_pos;
            singleCardAI.ParentAI = ai;
            singleCardAI.WallTrans = m_wall_gate;
            singleCardAI.IsWin = isWin;
            singleCardAI.cardTypeId = cardTypeId;
            singleCardAI.IsAttacker = is_attacker;
            singleCardAI.SkillConfig = m_battle_const.card_skill_config;
            singleCardAI.ScaleAnimationCurve = m_battle_const.slg_card_config.ScaleAnimationCurve;
            singleCardAI.RetreatSpeed = m_battle_const.retreat_speed_dict[TroopType.Archer]; ;
            singleCardAI.EnemyGeneralTrans = generalTrans;
            singleCardAI.EnemyRegimentList.AddRange(regimentList);
            singleCardAIList.Add(singleCardAI);
        }
        ai.SingleCardAIList = singleCardAIList;
        ai.AttackerFaceVector = m_attacker_face_direction;
        ai.IsAttacker = is_attacker;
        ai.AttackerWin = m_last_input.IsAttackerWin;
        ai.WallTrans = m_wall_gate;
        m_ai_list.Add(ai);
    }

    /// <summary>
    /// Each card gets its own child object under the AI root, named after side and card type, with
    /// its AI settings taken from the card config.
    /// </summary>
    private SLGBattleAICardSingle CreateCardAI(int cardTypeId, bool is_attacker) {
        GameObject obj = new GameObject((is_attacker ? "ai_attacker_card_" : "ai_defender_card_") + cardTypeId.ToString());
        obj.transform.parent = m_ai_root_trans;
        var ai = obj.AddComponent<SLGBattleAICardSingle>();
        ai.CardAIInfo = GetCardAIInfo(cardTypeId);
        return ai;
    }

    /// <summary>
    /// Creates a melee or ranged AI for the group and links the two both ways (ai.Group and
    /// group.m_ai). It then copies speeds, ranges and targets from the config; the enemy regiments
    /// are the other side's.
    /// </summary>
    internal void CreateTroopAI(SLGBattleGroup battle_group, bool is_attacker, bool lock_health) {
        GameObject obj;
        SLGBattleAITroop ai;

        // Melee range depends on cavalry versus infantry; ranged range depends on archer versus
        // siege, and the ranged AI also gets that type's arrow flight parameters.
        if (SLGBattleUtil.IsMelee(battle_group.m_type)) {
            obj = new GameObject("ai_melee_group");
            ai = obj.AddComponent<SLGBattleAIMelee>();
            ai.AttackInterval = m_battle_const.troop_attaker_interval_dict[battle_group.m_type];
            ai.AttackRange = battle_group.m_type == TroopType.Calvary ? m_battle_const.calvary_attack_range : m_battle_const.infantry_attack_range;
        } else {
            obj = new GameObject("ai_range_group");
            ai = obj.AddComponent<SLGBattleAIRange>();
            ai.AttackInterval = m_battle_const.troop_attaker_interval_dict[battle_group.m_type];
            ai.AttackRange = battle_group.m_type == TroopType.Archer ? m_battle_const.range_attack_range : m_battle_const.siege_attack_range;
            ((SLGBattleAIRange)ai).ArrowFlyTime = m_battle_const.range_shoot_anim_param_dict[battle_group.m_type].m_fly_time;
            ((SLGBattleAIRange)ai).ShootAnimTime = m_battle_const.range_shoot_anim_param_dict[battle_group.m_type].m_shoot_anim_time;
            ((SLGBattleAIRange)ai).ArrowMaxHeight = m_battle_const.range_shoot_anim_param_dict[battle_group.m_type].m_max_height;
            ((SLGBattleAIRange)ai).ArrowSpawnHeight = m_battle_const.range_shoot_anim_param_dict[battle_group.m_type].m_spawn_height;
            ((SLGBattleAIRange)ai).TroopDistanceOfWall = m_battle_const.troop_distance_of_wall;
        }
        obj.transform.parent = m_ai_root_trans;
        // Both directions of the link are set here, so an AI and its group always refer to each
        // other.
        ai.Group = battle_group; battle_group.m_ai = ai;
        m_ai_list.Add(ai);
        ai.TroopCheerPosRealtiveRadiusMin = m_battle_const.troop_cheer_pos_realtive_radius_min;
        ai.TroopCheerPosRealtiveRadiusMax = m_battle_const.troop_cheer_pos_realtive_radius_max;
        ai.WalkSpeed = m_battle_const.walk_speed_dict[battle_group.m_type];
        ai.RetreatSpeed = m_battle_const.retreat_speed_dict[battle_group.m_type];
        ai.ChargeSpeed = m_battle_const.charge_speed_dict[battle_group.m_type];
        ai.AttackerFaceVector = m_attacker_face_direction;
        ai.IsAttacker = is_attacker;
        ai.AttackerWin = m_last_input.IsAttackerWin;
        ai.WallTrans = m_wall_gate;
        ai.WallPosition = m_wall.position;
        ai.DieAniamtionConfig = m_battle_const.slg_troop_die_animation;
        ai.RetreatPos = is_attacker ? m_battle_const.attacker_cheer_pos : m_battle_const.defender_cheer_pos;
        ai.EnemyRegimentList.AddRange(is_attacker ? m_defender_regiment_list : m_attacker_regiment_list);
        // Only defender AIs get lock_health; attacker AIs keep their default.
        if (!is_attacker) {
            ai.LockHealth = lock_health;
        }
    }

    /// <summary>
    /// Scales the end totals by troop_die_ratio and writes them back into the input. It then picks
    /// the wall timing and steps, the battle length and die speeds, and builds troops, regiments
    /// and groups in that order, since each step uses values from the one before.
    /// </summary>
    private void CalculateBattle(SLGBattleInput input) {
        float ratio = m_battle_const.troop_die_ratio;
        // Example: ratio 0.5 and attacker end 400 gives 200; if the attacker begins with 1000 the
        // scaled end 200 is used, but a side that began with exactly its end total keeps it
        // unchanged.
        int attacker_end = Mathf.RoundToInt(input.attacker_end_total_num * ratio);
        if(input.attacker_begin_total_num == input.attacker_end_total_num)
            attacker_end = input.attacker_end_total_num;
        int defender_end_default = Mathf.RoundToInt(input.defender_end_default_total_num * ratio);
        int defender_end_skill_released = Mathf.RoundToInt(input.defender_end_skill_released_total_num * ratio);
        // The real data receives both the scaled and the unscaled totals, because the input fields
        // are overwritten just below.
        m_real_attacker_troop_data = new SLGBattleRealData(input.attacker_begin_total_num, attacker_end, input.attacker_end_total_num, attacker_end, input.attacker_end_total_num);
        m_real_defender_troop_data = new SLGBattleRealData(input.defender_begin_total_num, defender_end_default, input.defender_end_default_total_num, 
            defender_end_skill_released, input.defender_end_skill_released_total_num);
        // From here on the input holds the scaled end totals, which Update, UpdateUI and the
        // die-speed math read.
        input.attacker_end_total_num = attacker_end;
        input.defender_end_default_total_num = defender_end_default;
        input.defender_end_skill_released_total_num = defender_end_skill_released;
        // The one-ace case is when the scaled default defender end total is 0, that is, the
        // defender is wiped out.
        bool is_one_ace = input.defender_end_default_total_num == 0;
        // A guide's fixed fall time replaces the random one.
        m_wall_fall_duration = UnityEngine.Random.Range(m_battle_const.min_wall_fall_time, m_battle_const.max_wall_fall_time);
        if (input.newHandGuide != null) {
            m_wall_fall_duration = input.newHandGuide.WallFallTime;
        }

        m_wall_blood_lose_proportion_per_time_list = new List<float>();
        float minLosePer;
        float maxLosePer;
        if (is_one_ace) {
            m_wall_blood_change_count = UnityEngine.Random.Range(m_battle_const.one_ace_wall_blood_change_count_min, m_battle_const.one_ace_wall_blood_change_count_min);
            minLosePer = m_battle_const.one_ace_wall_blood_lose_per_time_min;
            maxLosePer = m_battle_const.one_ace_wall_blood_lose_per_time_max;
        } else {
            m_wall_blood_change_count = UnityEngine.Random.Range(m_battle_const.wall_blood_change_count_min, m_battle_const.wall_blood_change_count_max);
            minLosePer = m_battle_const.wall_blood_lose_per_time_min;
            maxLosePer = m_battle_const.wall_blood_lose_per_time_max;
        }

        // 多挑战处理,目前只针对城墙
        if (input.slg_enter_count != 0) {
            // The enter count indexes the config list and is clamped to its last entry: with 3
            // entries, a count of 5 uses index 2.
            int index = input.slg_enter_count;
            if (input.slg_enter_count >= m_battle_const.mul_enter_slg_wall_blood_change_cout.Count)
                index = m_battle_const.mul_enter_slg_wall_blood_change_cout.Count - 1;

            m_wall_blood_change_count = m_battle_const.mul_enter_slg_wall_blood_change_cout[index];
            minLosePer = m_battle_const.wall_blood_lose_per_time_min;
            maxLosePer = m_battle_const.wall_blood_lose_per_time_max;
        }

        // Each step but the last subtracts a random loss between the minimum and the maximum from
        // the health left. The last step is always 0.
        float ratio_temp = 1.0f;
        for (int i = 0; i < m_wall_blood_change_count; i++) {
            if (i != m_wall_blood_change_count - 1) {
                float ratio2 = UnityEngine.Random.Range(minLosePer, maxLosePer);
                float final_ratio = ratio_temp - ratio2;
                // Lowers the loss in steps of 0.01 until enough health is left for the minimum
                // loss of every step still to come. Example with 4 steps and a minimum of 0.1:
                // after step 0 at least 0.3 must remain, so a draw leaving 0.25 is lowered until
                // 0.3 is left.
                while (final_ratio < minLosePer * (m_wall_blood_change_count - 1 - i)) {
                    ratio2 -= 0.01f;
                    final_ratio = ratio_temp - ratio2;
                }
                m_wall_blood_lose_proportion_per_time_list.Add(final_ratio);
                ratio_temp = final_ratio;
            } else {
                m_wall_blood_lose_proportion_per_time_list.Add(0f);
            }
        }

        // The die speeds divide by m_battle_length, so the length must be computed first.
        CalculateBattleLength(input);
        m_attacker_die_speed = (input.attacker_begin_total_num - input.attacker_end_total_num) / m_battle_length;
        CalculaeDefenderDieSpeed(input);
        m_attacker_troop_list = CalculateTroop(input.attacker_begin, input.attacker_end);
        m_defender_troop_list = CalculateTroop(input.defender_begin, input.DefenderEnd);
        m_attacker_regiment_list = CalculateRegiment(m_attacker_troop_list, true);
        m_defender_regiment_list = CalculateRegiment(m_defender_troop_list, false);
        CalculateGroup(m_attacker_regiment_list, true);
        CalculateGroup(m_defender_regiment_list, false);
    }

    private void CalculaeDefenderDieSpeed(SLGBattleInput input) {
        m_defender_die_speed = (input.defender_begin_total_num - input.DefenderEndTotalNum) / m_battle_length;
    }

    /// <summary>
    /// When the attacker is wiped out, the battle length scales with attacker_life /
    /// defender_attack; when the defender is wiped out, with defender_life / attacker_attack. Both
    /// ratios are clamped to 0..1, and otherwise the ratio is 1.
    /// </summary>
    private void CalculateBattleLength(SLGBattleInput input) {
        float pct = 1f;
        // The attacker check wins when both sides end at zero.
        if (input.attacker_end_total_num == 0) {
            pct = Mathf.Clamp01(input.attacker_life / input.defender_attack);
        } else if (input.defender_end_default_total_num == 0) {
            pct = Mathf.Clamp01(input.defender_life / input.attacker_attack);
        }

        float reduceTime = 0f;
        // A ratio other than 1 gives max(ratio × one_ace_basic_time, one_ace_min_time); a ratio of
        // 1 gives a random time between min_end_time and max_end_time.
        if (Mathf.Abs(1f - pct) >= 0.001f) {
            float temp = pct * m_battle_const.one_ace_basic_time;
            m_battle_length = Mathf.Max(temp, m_battle_const.one_ace_min_time);
            if (m_battle_length >= 8f) {
                reduceTime = 6f;
            }
        } else {
            m_battle_length = pct * UnityEngine.Random.Range(m_battle_const.min_end_time, m_battle_const.max_end_time);
            if (m_battle_length >= 8f) {
                reduceTime = 6f;
            }
        }

        // 统一战斗时间
        if (input.newHandGuide != null) {
            // The 6-second reduction was already chosen from the computed length, so it is still
            // taken off the guide's BattleTime. Example: computed 12 s and guide 10 s gives 10 - 6
            // = 4 s.
            m_battle_length = input.newHandGuide.BattleTime;
        }

        // Example: a computed length of 9 s becomes 3 s, while 7 s stays 7 s because lengths under
        // 8 s keep reduceTime at 0.
        m_battle_length -= reduceTime;
    }

    /// <summary>
    /// Pairs each begin troop with the end troop at the same index, so the end list must be at
    /// least as long. The result is then sorted for placement.
    /// </summary>
    private List<SLGBattleTroop> CalculateTroop(List<SLGBattleInputTroop> begin_troop_list, List<SLGBattleInputTroop> end_troop_list) {
        List<SLGBattleTroop> resultList = new List<SLGBattleTroop>();
        int temp_total = 0;
        for (int i = 0; i < begin_troop_list.Count; i++) {
            SLGBattleInputTroop begin_troop = begin_troop_list[i];
            SLGBattleTroop result_troop = new SLGBattleTroop();
            result_troop.m_id = begin_troop.m_id;
            result_troop.m_star = begin_troop.m_star;
            result_troop.m_type = begin_troop.m_type;
            result_troop.m_original_num = begin_troop.m_num;
            result_troop.m_target_num = end_troop_list[i].m_num;
            resultList.Add(result_troop);
            temp_total += result_troop.m_original_num;
        }
        // CalculateRegiment starts a new regiment at every change of type in this sorted order, so
        // this order decides how many regiments each troop type yields.
        resultList.Sort(delegate (SLGBattleTroop x, SLGBattleTroop y) {
            return x.CompareForPosition(y);
        });
        return resultList;
    }

    /// <summary>
    /// Merges each run of same-type troops into one regiment holding the summed totals, die speed
    /// and model count. It then splits the regiment's models among its troops and records a model
    /// name for each one.
    /// </summary>
    private List<SLGBattleRegiment> CalculateRegiment(List<SLGBattleTroop> troop_list, bool is_attacker) {
        List<SLGBattleRegiment> regiment_list = new List<SLGBattleRegiment>();
        SLGBattleRegiment regiment = new SLGBattleRegiment();
        TroopType type = troop_list[0].m_type;
        regiment.m_type = type;
        for (int i = 0; i < troop_list.Count; i++) {
            SLGBattleTroop troop = troop_list[i];
            regiment.m_original_num += troop.m_original_num;
            regiment.m_current_num += troop.m_original_num;
            regiment.m_target_num += troop.m_target_num;
            // The regiment closes at the end of the list or when the next troop's type differs.
            if (i == troop_list.Count - 1 || troop_list[i + 1].m_type != type) {
                if (is_attacker) {
                    regiment.m_die_speed = m_attacker_die_speed;
                } else {
                    regiment.m_die_speed = m_defender_die_speed;
                }
                regiment.m_model_num = GetModelNum(is_attacker, regiment.m_type, regiment.m_original_num);
                regiment.m_alive_model_num = regiment.m_model_num;
                // Soldiers each model stands for: 3000 soldiers in 30 models gives 100 per model.
                regiment.m_num_per_model = (float)regiment.m_original_num / (float)regiment.m_model_num;
                regiment_list.Add(regiment);
                if (i < troop_list.Count - 1) {
                    regiment = new SLGBattleRegiment();
                    regiment.m_type = troop_list[i + 1].m_type;
                    type = regiment.m_type;
                }
            }
        }

        //根据队形数量，计算每只队伍使用的预制体数量，并保存预制体名称
        for (int i = 0; i < regiment_list.Count; i++) {
            SLGBattleRegiment temp_regiment = regiment_list[i];
            int min = temp_regiment.m_model_num;
            for (int j = 0; j < troop_list.Count; j++) {
                SLGBattleTroop temp_troop = troop_list[j];
                if (temp_troop.m_type == temp_regiment.m_type) {
                    // Rounding up can give more than the regiment has, which is why the result is
                    // capped by min.
                    int num = (int)Mathf.Ceil((float)temp_troop.m_original_num / temp_regiment.m_original_num * temp_regiment.m_model_num);
                    num = Math.Min(num, min);
                    temp_troop.m_model_num = num;
                    min -= num;
                    for (int k = 0; k < num; k++) {
                        string model_name = string.Empty;
                        if (temp_troop.m_type == TroopType.Infantry) {
                            model_name = "troop_model_0";
                        } else if (temp_troop.m_type == TroopType.Archer) {
                            model_name = "troop_model_1";
                        } else if (temp_troop.m_type == TroopType.Calvary) {
                            model_name = "troop_model_2";
                        } else {
                            model_name = "troop_model_3";
                        }
                        // Models on the player's side get the blue suffix and the other side the
                        // red one.
                        model_name += (is_attacker == m_last_input.player_is_attacker) ? "_blue" : "_red";
                        temp_regiment.m_model_name_list.Add(model_name);
                    }
                }
                if (min == 0) {
                    break;
                }
            }
        }

        return regiment_list;
    }

    /// <summary>
    /// Splits each regiment's models over its formation centers: each group gets the same base
    /// count and the first remainder groups get one extra. Defender positions are mirrored. Soldier
    /// counts are rounded per group, and the last group absorbs the rounding difference.
    /// </summary>
    private void CalculateGroup(List<SLGBattleRegiment> regiment_list, bool is_attacker) {
        // The die-limit function is a static on SLGBattleAITroop, so every troop AI checks against
        // this class's schedule.
        SLGBattleAITroop.MaxDieNumFunc = GetMaxDieTroopNumAtTime;
        for (int i = 0; i < regiment_list.Count; i++) {
            SLGBattleRegiment regiment = regiment_list[i];
            List<Vector3> center_list = m_battle_const.formation_config_dict[regiment.m_type].m_center_list;
            List<Vector3> relative_pos_list = m_battle_const.formation_config_dict[regiment.m_type].m_relative_pos_list;
            int total_num = regiment.m_model_num;
            // Example: 11 models and 3 centers gives base 3 and remainder 2, so the groups get 4,
            // 4 and 3 models. The relative position list needs at least base + 1 entries.
            int group_count = Math.Min(center_list.Count, total_num);
            int num = total_num / group_count;
            int remain_num = total_num % group_count;
            int temp_total_num = 0;
            for (int j = 0; j < group_count; j++) {
                SLGBattleGroup group = new SLGBattleGroup();
                Vector3 center = is_attacker ? center_list[j] : MirrorPosition(center_list[j], m_battle_const.symmetric_center);
				int z = 0;
				for (z = 0; z < num; z++) {
					Vector3 temp_pos = center + (is_attacker ? relative_pos_list[z] : MirrorPosition(relative_pos_list[z], Vector3.zero));
					regiment.m_start_pos_list.Add(temp_pos);
					group.m_model_num++;
				}
				// The extra model takes relative position index z, which equals the base count
				// after the loop above.
				if (remain_num > 0) {
					Vector3 temp_pos = center + (is_attacker ? relative_pos_list[z] : MirrorPosition(relative_pos_list[z], Vector3.zero));
                    regiment.m_start_pos_list.Add(temp_pos);
                    group.m_model_num++;
                    remain_num--;
                }
                group.m_type = regiment.m_type;
                group.m_num_per_model = regiment.m_num_per_model;
                group.m_original_num = Mathf.RoundToInt(group.m_num_per_model * group.m_model_num);
                // Example: 1000 soldiers in 11 models is 90.909 per model, so the groups get 364,
                // 364 and 273, totalling 1001; the last group becomes 1000 - 728 = 272.
                if (j == group_count - 1 && temp_total_num + group.m_original_num != regiment.m_original_num) {
                    group.m_original_num = regiment.m_original_num - temp_total_num;
                }
                temp_total_num += group.m_original_num;
                group.m_current_num = group.m_original_num;
                // The group target is the group's share of the regiment target: 272 of 1000 with a
                // target of 500 gives 136.
                group.m_target_num = Mathf.RoundToInt((float)group.m_original_num / (float)regiment.m_original_num * regiment.m_target_num);
                group.m_alive_model_num = group.m_model_num;
                group.m_die_speed = regiment.m_die_speed;
                group.m_regiment = regiment;
                regiment.m_group_list.Add(group);
            }
        }
    }

    /// <summary>
    /// Uses template list 0 for the attacker and the input's template_index for the defender. It
    /// takes the first entry whose range holds the count, where an m_max of -1 means no upper
    /// bound.
    /// </summary>
    private int GetModelNum(bool is_attakcer, TroopType type, int num) {
        int index = is_attakcer ? 0 : m_last_input.template_index;
        var list = m_battle_const.template_list[index];
        int result = 0;
        for (int i = 0; i < list.Count; i++) {
            SLGBattleTemplate o = list[i];
            // With no matching entry the result stays 0.
            if (num >= o.m_min&& ( num <= o.m_max||o.m_max == -1)) {
                result = o.m_model_num_dict[type];
                break;
            }
        }
        // A value of -1 in the template means one model per soldier, so 25 soldiers give 25
        // models.
        if (result == -1) {
            result = num;
        }

        // 低端机模型减半
        if (ResMgr.IsLowProfileDevice()) {
            result = System.Math.Max(1, result / 2);
        }

        return result;
    }

    private int GetCurrentAttackerCount() {
        int result = 0;
        for (int i = 0; i < m_attacker_regiment_list.Count; i++) {
            result += m_attacker_regiment_list[i].m_current_num;
        }
        return result;
    }

    private int GetCurrentDefenderCount() {
        int result = 0;
        for (int i = 0; i < m_defender_regiment_list.Count; i++) {
            result += m_defender_regiment_list[i].m_current_num;
        }
        return result;
    }

    /// <summary>
    /// Reflects only z about center.z and keeps x and y: center z 10 and position z 4 give 16.
    /// </summary>
    private Vector3 MirrorPosition(Vector3 pos, Vector3 center) {
        return new Vector3(pos.x, pos.y, center.z + (center.z - pos.z));
    }

    /// <summary>
    /// Checks once per frame, after rendering, until action_leave_guide clears m_in_guide, then
    /// runs the callback.
    /// </summary>
    private IEnumerator EnterGuideWait(System.Action callback) {
        while (m_in_guide) {
            yield return new WaitForEndOfFrame();
        }
        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Waits in scaled time, so a pause also delays the callback.
    /// </summary>
    private IEnumerator DelayTime(float time, System.Action<Hashtable> callback, Hashtable param) {
        yield return new WaitForSeconds(time);
        if (callback != null) {
            callback(param);
        }
    }

    /// <summary>
    /// A health bar is made of two sliders: the show slider jumps to the real value while the tween
    /// slider trails behind it. The whole bar is the show slider's parent object.
    /// </summary>
    private class HeathBarSlider {
        public UISlider tweenSlider;
        public UISlider showSlider;
        public GameObject heathBarTransform;
        public HeathBarSlider(UISlider showSlider, UISlider tweenSlider) {
            this.tweenSlider = tweenSlider;
            this.showSlider = showSlider;
            heathBarTransform = showSlider.transform.parent.gameObject;
        }
    }

    /// <summary>
    /// Gives the number of defenders an attacker card's big move should kill. The first release
    /// takes an even share of the gap, or the special share when the battle is close to its end.
    /// Later releases add the natural kills since the last release to the total, then split what
    /// remains over the cards not yet released.
    /// </summary>
    private float GetBigMoveDieTroopNumAtTime() {
        int card_num =  m_last_input.attaker_card_list.Count;
        int die_num = 0;
        int die_need_num = m_last_input.DefenderTwoResultGap - m_skill_die_num;
        int released_skill_num = m_releaseBigMoveRecord.GetReleasedSkillNum(true);
        // Example: a gap of 600 and 3 cards gives 200 at the first release when it is not close to
        // the end.
        if (released_skill_num == 0) {
            // 根据最后武将技能杀敌比例计算总共需要杀死的敌人数
            if (GetBattleEndTime() - Time.time < m_battle_const.card_skill_config.time_before_end_skill_special_damage) {
                die_num =  Mathf.FloorToInt(m_battle_const.card_skill_config.skill_special_damage_radio * m_last_input.DefenderTwoResultGap);
            } else {
                die_num =  Mathf.FloorToInt(m_last_input.DefenderTwoResultGap / card_num);
            }
        } else if (released_skill_num < card_num) {
            // 计算这段时间内被自然杀死的人数
            int die_num_no_skill = Mathf.FloorToInt(m_big_move_troop_die_speed * (Time.time - m_last_release_big_move_time));
            m_skill_die_num += die_num_no_skill;
            die_need_num = m_last_input.DefenderTwoResultGap - m_skill_die_num;
            // 均分剩余的武将数
            if (die_need_num > 0)
                die_num =  Mathf.FloorToInt(die_need_num / (card_num - released_skill_num));
        }
        // Once every card has been released no branch applies, so the result is 0; the release
        // time is still updated.
        m_last_release_big_move_time = Time.time;
        die_num = System.Math.Max(0, die_num);
        m_skill_die_num += die_num;
        released_skill_num++;
        return die_num;
    }

    /// <summary>
    /// Caps a side's losses to a straight line from its begin total to its scaled end total over
    /// the battle length, clamped once the time runs out. The result is how far the current count
    /// is above that line, and never below 0.
    /// </summary>
    private float GetMaxDieTroopNumAtTime (bool is_attaker) {
        // Example: begin 1000, end 200, halfway through gives an expected 600 alive; with 700
        // present, up to 100 may die now.
        float per = (Time.time - m_battle_start_time)/ m_battle_length;
        if (per > 1) {
            per = 1;
        }
        float die_num_max = 0;
        float alive_num_at_time;
        float current_num;
        if (is_attaker) {
            alive_num_at_time = m_last_input.attacker_begin_total_num - (m_last_input.attacker_begin_total_num - m_last_input.attacker_end_total_num) * per;
            current_num = GetCurrentAttackerCount();
        } else {
            alive_num_at_time = m_last_input.defender_begin_total_num - (m_last_input.defender_begin_total_num - m_last_input.DefenderEndTotalNum) * per;
            current_num = GetCurrentDefenderCount();
        }

        alive_num_at_time = Mathf.Max(0, alive_num_at_time);
        // A side already at or below the line gets 0, so troops cannot lose soldiers ahead of
        // schedule.
        die_num_max = current_num - alive_num_at_time;
        die_num_max = Mathf.Max(0, die_num_max);
        return die_num_max;
    }

    /// <summary>
    /// Switches the defender to the skill-released result. Only the targets change: a new die
    /// speed, regiment targets and group targets. The existing regiments, groups and models stay as
    /// they are, and every AI learns the new winner.
    /// </summary>
    private void action_change_to_skill_released_result(Hashtable msg_param) {
        m_last_input.ChangeToSkillReleasedResult();
        float old_defender_die_speed = m_defender_die_speed;
        m_real_defender_troop_data.ChangeToSkillReleasedResult();
        CalculaeDefenderDieSpeed(m_last_input);
        // The increase in defender die speed is what GetBigMoveDieTroopNumAtTime counts as natural
        // kills between card releases.
        m_big_move_troop_die_speed = m_defender_die_speed - old_defender_die_speed;
        m_defender_troop_list = CalculateTroop(m_last_input.defender_begin, m_last_input.DefenderEnd);
        List<SLGBattleTroop> troop_list = m_defender_troop_list;
        // Keyed by troop type, so the defender side must have exactly one regiment per type, and
        // every troop's type must have one.
        Dictionary<TroopType, SLGBattleRegiment> regiment_cache = new Dictionary<TroopType, SLGBattleRegiment>();
        for (int i = 0; i < m_defender_regiment_list.Count; i++) {
            SLGBattleRegiment regiment = m_defender_regiment_list[i];
            regiment.m_target_num = 0;
            regiment.m_die_speed = m_defender_die_speed;
            regiment_cache.Add(regiment.m_type, regiment);
        }

        for (int i = 0; i < troop_list.Count; i++) {
            SLGBattleTroop troop = troop_list[i];
            SLGBattleRegiment regiment = regiment_cache[troop.m_type];
            regiment.m_target_num += troop.m_target_num;
        }

        List<SLGBattleRegiment> regiment_list = m_defender_regiment_list;
        //计算每个Group的数量根据对应部队的数量
        for (int i = 0; i < regiment_list.Count; i++) {
            SLGBattleRegiment regiment = regiment_list[i];
            for (int j = 0; j < regiment.m_group_list.Count; j++) {
                SLGBattleGroup group = regiment.m_group_list[j];
                // Same proportional split as in CalculateGroup, now using the new regiment target.
                group.m_target_num = Mathf.RoundToInt((float)group.m_original_num / (float)regiment.m_original_num * regiment.m_target_num);
                group.m_die_speed = regiment.m_die_speed;
            }
        }
        // Every AI gets the winner again, because the skill-released result can change which side
        // wins.
        for (int i = 0; i < m_ai_list.Count; i++) {
            SLGBattleAI ai = m_ai_list[i];
            ai.AttackerWin = m_last_input.IsAttackerWin;
        }

    }

    /// <summary>
    /// The "str" entry carries a JSON object with the card type, the side and whether the user
    /// started the release.
    /// </summary>
    private void action_release_card_skill(Hashtable msg_param) {
        string str = (string)msg_param["str"];
		JSONObject jsonMsg = new JSONObject(str);
        int card_type_id = jsonMsg["card_type_id"].AsInt();
        bool isAttacker = jsonMsg["is_attacker"].AsBool();
        bool is_user_operation = jsonMsg["is_user_operation"].AsBool();

        ReleaseCardBigMove(card_type_id, isAttacker, is_user_operation);
    }

    /// <summary>
    /// A user release counts itself and pauses the battle until the matching
    /// action_card_skill_released arrives. It then looks up the first card AI of the given side and
    /// triggers that card's big move if the side has it.
    /// </summary>
    private void ReleaseCardBigMove(int card_type_id, bool is_attacker, bool is_user_operation) {
        if (is_user_operation) {
            m_releasing_skill_count++;
            PauseBattle();
        }

        // The loop stops at the first card AI of the right side, even when that side has no card
        // of the given type.
        for (int i = 0; i < m_ai_list.Count; i++) {
            SLGBattleAI ai = m_ai_list[i];
            if (ai.GetType() == typeof(SLGBattleAICard)) {
                SLGBattleAICard ai_card = (SLGBattleAICard)ai;
                if (ai_card.IsAttacker == is_attacker) {
                    SLGBattleAICardSingle signle_ai = ai_card.GetSingleCardAI(card_type_id);
                    if (signle_ai) {
                        signle_ai.ReleaseBigMove(is_user_operation);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The count can go below zero on an extra release message; any value of zero or less resumes
    /// the battle.
    /// </summary>
    private void action_card_skill_released(Hashtable msg_param) {
        m_releasing_skill_count--;
        if (m_releasing_skill_count <= 0) {
            ResumeBattle();
        }
    }

    /// <summary>
    /// Positions of melee explosion effects still showing, each removed after the effect's
    /// configured duration.
    /// </summary>
    private List<Vector3> m_meleeEffectPositionList = new List<Vector3>();
    private int meleeEffectCountLimit = 15;
    private int meleeEffectSqrDistanceLimit = 2;
    private int meleeEffectSqrDistanceOverCountLimit = 5;
    /// <summary>
    /// Lifts the position by 5 units and skips the effect when another live effect is too close:
    /// squared distance under 2 (about 1.41 units), or under 5 (about 2.24 units) once more than 15
    /// are live.
    /// </summary>
    private void action_play_melee_effect(Hashtable msg_param) {
        Vector3 position = (Vector3)msg_param["position"];
        position.y += 5f;

        int sqrMaxDistance = meleeEffectSqrDistanceLimit;
        // The wider spacing applies only once more than 15 effects are live, which thins out
        // crowded fights.
        if (m_meleeEffectPositionList.Count > meleeEffectCountLimit) {
            sqrMaxDistance = meleeEffectSqrDistanceOverCountLimit;
        }
        bool playPosition = true;
        for (int i = 0; i < m_meleeEffectPositionList.Count; i++) {
            float sqrDistance = SLGBattleUtil.SqrDistance(m_meleeEffectPositionList[i], position);
            if (sqrDistance < sqrMaxDistance) {
                playPosition = false;
                break;
            }
        }
        if (playPosition) {
            m_meleeEffectPositionList.Add(position);
			GameObject effect = SLGBattleResourceManager.GetObject(SLGBattleResourceType.MeleeExplode);
			effect.transform.position = position;
			// The coroutine is started by name with the position as its one argument.
			StartCoroutine("DelayRemoveMeleeExplodeEffectPosition", position);
        }
    }

    /// <summary>
    /// Waits the melee explosion's configured duration, in scaled time, before freeing the spot for
    /// new effects.
    /// </summary>
    private IEnumerator DelayRemoveMeleeExplodeEffectPosition(Vector3 playPosition) {
        yield return new WaitForSeconds(m_battle_const.resource_config[(int)SLGBattleResourceType.MeleeExplode].m_duration);
        m_meleeEffectPositionList.Remove(playPosition);
    }

    /// <summary>
    /// Expects child objects named "show_health_bar" and "tween_health_bar", each holding a
    /// UISlider.
    /// </summary>
    private HeathBarSlider GetHeathBarSlider(GameObject targetObj) {
        UISlider showSlider = targetObj.transform.Find("show_health_bar").GetComponent<UISlider>();
        UISlider tweenSlider = targetObj.transform.Find("tween_health_bar").GetComponent<UISlider>();
        return new HeathBarSlider(showSlider, tweenSlider);
    }

    /// <summary>
    /// Card model transforms for each side, added by the load callbacks; CreateCardAI reads them by
    /// card index.
    /// </summary>
    private List<Transform> m_attacker_card_trans_list = new List<Transform>();
    private List<Transform> m_defender_card_trans_list = new List<Transform>();
    /// <summary>
    /// Loads a model for each card with a positive type whose index is not yet in the list. On a
    /// replay the list is already full, so nothing loads again. The callback names, places, scales
    /// and turns each model and hands the general's card to generalAction.
    /// </summary>
    private void LoadCardListModel(List<SLGBattleInputCard> card_list, List<Transform> transformList, List<Vector3> positionList, Vector3 faceDirection, int generalCardType, string basicModelName, Action<Transform> generalAction) {
        for (int i = 0, c = card_list.Count; i < c; i++) {
            int cardType = card_list[i].TypeId;
            // Cards with a type of 0 or less get no model.
            if (cardType > 0 && i >= transformList.Count) {
                Action<object, Transform> action = delegate (object obj, Transform trans) {
                    trans.name = basicModelName + i;
                    trans.localPosition = positionList[i];
                    trans.localScale = Vector3.one * m_battle_const.slg_card_config.scale;
                    Vector3 lookPos = trans.position + faceDirection;
                    trans.LookAt(lookPos);
                    // The general action receives the model whose card type matches the side's
                    // general card type.
                    if (cardType == generalCardType) {
                        generalAction(trans);
                    }

                    transformList.Add(trans);
                };
                string modelName = GetModelName(card_list[i]);
                ResMgr.LoadDragon(modelName, action, null, m_troop_root_trans.gameObject, m_last_input.low_level_slg_battle_character);
            }
        } 
    }

    private string GetModelName(SLGBattleInputCard inputCard) {
        return TelnoNex.GetDragonModelName(inputCard.TypeId, inputCard.Stage);
    }
    
    /// <summary>
    /// Only the first model of the general's type becomes the general, and it is renamed so
    /// CreateCardAI's "general" name test matches it.
    /// </summary>
    private void LoadCardListModel() {
        LoadCardListModel(m_last_input.attaker_card_list, m_attacker_card_trans_list, m_battle_const.AttackerGeneralPosition, m_attacker_face_direction, m_last_input.attacker_card_type, "attacker_", delegate (Transform obj) {
            if (m_attacker_general == null) {
                m_attacker_general = obj;
                obj.name = "attacker_general";
            }
        });
        LoadCardListModel(m_last_input.defender_card_list, m_defender_card_trans_list, m_battle_const.DefenderGeneralPosition, m_attacker_face_direction * -1f, m_last_input.defender_card_type, "defender_", delegate (Transform obj) {
            if (m_defender_general == null) {
                m_defender_general = obj;
                obj.name = "defender_general";
            }
        });
    }

    /// <summary>
    /// Unloads the model of each card with a positive type, then destroys the side's card objects
    /// and clears the list so the next battle loads them again.
    /// </summary>
    private void UnloadCardModel(List<SLGBattleInputCard> card_list, List<Transform> transformList) {
        for (int i = 0, c = card_list.Count; i < c; i++) {
            SLGBattleInputCard inputCard = card_list[i];
            if (inputCard.TypeId > 0) {
                ResMgr.UnLoadDragon(GetModelName(inputCard), m_last_input.low_level_slg_battle_character);
            }
        } 
        for (int i = 0; i < transformList.Count; i++) {
            GameObject.Destroy(transformList[i].gameObject);
        }
        transformList.Clear();
    }

    /// <summary>
    /// Reads m_last_input, so it must run before Reset clears it; the default card type's model is
    /// unloaded as well.
    /// </summary>
    private void UnloadCardModel() {
        UnloadCardModel(m_last_input.defender_card_list, m_defender_card_trans_list);
        UnloadCardModel(m_last_input.attaker_card_list, m_attacker_card_trans_list);
        ResMgr.UnLoadDragon(GetModelName(new SLGBattleInputCard(DEFAULT_CARD_TYPE, 1)), m_last_input.low_level_slg_battle_character);
    }

    private CardAIInfo GetCardAIInfo(int cardType) {
        return m_battle_const.slg_card_config.GetCardAIInfo(cardType);
    }

    /// <summary>
    /// Kills any running camera tween first, so a new move never fights an earlier one.
    /// </summary>
    private void PlayCameraMoveAnimation(MoveAnimation moveAnimation) {
        m_camera_trans.DOKill();
        m_camera_trans.DOMove(moveAnimation.EndPosition, moveAnimation.Duration).SetEase(moveAnimation.Curve);
    }

    /// <summary>
    /// The FOV tween is not killed first, so two FOV moves started close together both write the
    /// field.
    /// </summary>
    private void PlayCameraFOVAnimation(FloatAnimation floatAnimation) {
        DOTween.To(() => { return m_camera.fieldOfView; }, x => { m_camera.fieldOfView = x; }, floatAnimation.EndValue, floatAnimation.Duration);
    }

    /// <summary>
    /// Keeps the wall bar above the wall gate. It lifts the gate position by the config offset,
    /// projects it through the scene camera and converts it into UI camera space with z set to 0.
    /// </summary>
    private void UpdateWallPosition() {
        if (m_wall_health_bar != null) {
            Vector3 tempPos = m_wall_gate.position;
            tempPos.y += m_battle_const.wall_health_bar_offset_y;
            Vector3 screenPos = m_camera.WorldToScreenPoint(tempPos);
            Vector3 uiPos = m_ui_camera.ScreenToWorldPoint(screenPos); uiPos.z = 0f;
            m_wall_health_bar.heathBarTransform.transform.position = uiPos;
        }
    }
}
