/*
 * Plays one attack's presentation in the battle scene. It resolves the attacker, the target and
 * the skill display data, can run a camera focus or a close-up with uninvolved summoners dimmed,
 * drives the attacker's skill, and applies the hit, cure, revive and conjure results carried in
 * the attack data as the display timeline reaches each damage point. PlaySkill is the entry
 * coroutine: it installs OnAttack, OnGoBack and OnCastEnd on the attacker, and OnAttack then
 * branches into either projectile playback or direct hit playback. Both branches feed timed damage
 * points into OneSegmentAttack, which walks the attack's segments through the shared
 * m_attack_segment cursor, and WaitSkillEnd finally raises the attacker's skillEnd flag. Close-up
 * decisions read and update counters kept in battleGlobalData across attacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All work runs in coroutines started on this component, so it must stay active for the whole
/// attack; Unity stops those coroutines when the component is deactivated, and then the queued hits
/// and the final skillEnd flag would not arrive.
/// </summary>
public class SkillPlayer : MonoBehaviour
{
    public BattleUICtl battleUICtl;

    public BattleGlobalData battleGlobalData;
    /// <summary>
    /// The attack whose results are being shown. PlaySkill overwrites it and resets the cursors
    /// below, and handlers and coroutines read it at the moment they run, not the value from when
    /// they were started.
    /// </summary>
    private BDOneCardAttack m_attack;
    /// <summary>
    /// Display description for the current skill; PlaySkill resolves it and also publishes it to
    /// battleGlobalData.skill_show.
    /// </summary>
    public SkillShow m_skillShow;

    /// <summary>
    /// Summoners for the attack's attacker and target. The defender is where target code 0 hit
    /// effects play and where ENEMY_CAMP_ONE bullets aim.
    /// </summary>
    private Summoner m_attacker;
    private Summoner m_defender;

    /// <summary>
    /// Summoners dimmed by the last GetDark call; GetWhite brightens this same list, so it must not
    /// be rebuilt between the two.
    /// </summary>
    private List<Summoner> dark_summoner_list = new List<Summoner>();
    /// <summary>
    /// Every summoner the current attack touches, plus the attacker. It is built once per
    /// PlaySkill, and GetDark leaves these at full brightness.
    /// </summary>
    private List<Summoner> in_battle_summoner_list;

    /// <summary>
    /// Time from the attack moment until WaitSkillEnd marks the skill finished, computed from the
    /// display timeline by CalculateSkillDuration.
    /// </summary>
    private float skill_duration = 0.0f;

    private const int FOCUS_EFFECT_ID = 46;

    /// <summary>
    /// Index of the next attack segment to apply. OneSegmentAttack advances it, and target code 3
    /// hit effects read it to find who is hit in the upcoming segment.
    /// </summary>
    private int m_attack_segment = 0;

    /// <summary>
    /// Total number of damage points in the skill display, the summed lengths of every non-null
    /// damage_interval_list. Once the segment cursor reaches this count, OneSegmentAttack applies
    /// all remaining segments at once.
    /// </summary>
    private int m_skill_show_seg = 0;

    /// <summary>
    /// Next entry of play_attack_effect_info_list to show on the projectile path. Every
    /// DelayPlayDamages coroutine shares it, so each entry is shown once.
    /// </summary>
    private int bullet_hit_display_count = 0;

    void Start()
    {
    }

    /// <summary>
    /// Entry coroutine for one attack. on_finish runs only when the whole sequence completes, and
    /// is_attack_together suppresses both the focus and the close-up camera.
    /// </summary>
    public IEnumerator PlaySkill(BDOneCardAttack attack, System.Action on_finish, bool is_attack_together)
    {
        // Both cursors restart at zero because segments and display entries are consumed in order
        // from the first.
        m_attack_segment = 0;
        bullet_hit_display_count = 0;
        
        m_attack = attack;

        m_attacker = this.battleGlobalData.GetSummonerByBattleCharacter(m_attack.attacker);
        m_defender = this.battleGlobalData.GetSummonerByBattleCharacter(m_attack.target);

        // Picks the display for the used skill, with the attacker's awakened state as an input.
        // When none matches, a fixed default display is used, so the rest of the method never sees
        // null here.
        m_skillShow = SkillShowModel.GetSkillShowByBSMSkill(m_attack.used_skill, m_attacker.battleCharacterInfo.base_info.is_awaken);
        if(m_skillShow == null)
        {
            m_skillShow = SkillShowModel.GetSkillShowBySkillId(1013, 1, false);
        }

        // Counts damage points across the display entries. Example: entries with intervals [0.1,
        // 0.2] and [0.3] give 3, and an entry with a null list adds 0.
        m_skill_show_seg = 0;
        if (m_skillShow.play_attack_effect_info_list != null)
        {
            foreach (PlayAttackEffectInfo play_info in m_skillShow.play_attack_effect_info_list)
            {
                if (play_info.attack_effect_info.damage_interval_list != null)
                {
                    m_skill_show_seg = m_skill_show_seg + play_info.attack_effect_info.damage_interval_list.Count;
                }
            }
        }

        battleGlobalData.skill_show = m_skillShow;

        // Built before any dimming, because GetDark and GetWhite depend on it.
        in_battle_summoner_list = GetInBattleSummonerList();

        // Only skills with a positive max cooldown show their name; the attack-type banner below
        // is shown independently.
        if (m_attack.used_skill.max_cd > 0)
        {
            m_attacker.ShowSkillName(attack.used_skill);
        }
        // Each listed attack type shows its own banner text, fetched by a fixed effect-name id or
        // label id. An attack type that matches none of these branches shows no banner.
        if(m_attack.attack_type == EnumBSMAttackType.AtkBack)
        {
            string skill_name = DocmData.GetSkillEffectNameById(7);
            m_attacker.ShowBuffName(skill_name);
        }
        else if(m_attack.attack_type == EnumBSMAttackType.Revenge)
        {
            string skill_name = DocmData.GetSkillEffectNameById(215);
            m_attacker.ShowBuffName(skill_name);
        }
        else if(m_attack.attack_type == EnumBSMAttackType.ComboAtk)
        {
            m_attacker.ShowBuffName(DocmData.GetSkillEffectNameById(20));
        }
        else if(m_attack.attack_type == EnumBSMAttackType.AppendAtk)
        {
            m_attacker.ShowBuffName(BattleSceneUtil.GetLabelById(EnumLabelId.AppendAtk));   
        }
        else if(m_attack.attack_type == EnumBSMAttackType.AtkBackAfterAttackedMutiple)
        {
            m_attacker.ShowBuffName(DocmData.GetSkillEffectNameById(216));   
        }
        else if(m_attack.attack_type == EnumBSMAttackType.PassiveResurgence)
        {
            m_attacker.ShowBuffName(DocmData.GetSkillEffectNameById(226));   
        }
        else if(m_attack.attack_type == EnumBSMAttackType.AtkBackWithSkill2)
        {
            m_attacker.ShowBuffName(DocmData.GetSkillEffectNameById(227));   
        }
        else if(m_attack.attack_type == EnumBSMAttackType.AtkBackBeforeDead)
        {
            m_attacker.ShowBuffName(DocmData.GetSkillEffectNameById(248));   
        }

        // These handlers are installed before UseSkill starts below. They are the only route by
        // which hit playback, the position reset and the close-up exit are started from this
        // class.
        m_attacker.onAttack = OnAttack;
        m_attacker.onGoBack = OnGoBack;
        m_attacker.onCastEnd = OnCastEnd;

        // Decided once per attack, because IsTriggerFeatureCamera updates the shared close-up
        // counters in battleGlobalData on most of its paths.
        bool is_trigger_feature_camera = IsTriggerFeatureCamera(is_attack_together);

        bool is_focus = false;
        bool get_dark = false;

        EnumBSMDungeonType battle_dungeon_type = BattleStateManager.GetInstance().DungeonInfo.static_info.dungeon_type;

        // Focus is used for skills at index 3 or higher, only when neither a close-up nor a joint
        // attack is playing, and only in Normal or Trial dungeons. The time scale is forced to 1
        // for the focus and its dimming so they run at normal speed, then restored to the battle
        // speed.
        if((m_attack.used_skill.skill_index >= 3) && (!is_trigger_feature_camera) && (!is_attack_together))
        {
            if((battle_dungeon_type == EnumBSMDungeonType.Normal) || (battle_dungeon_type == EnumBSMDungeonType.Trial))
            {
                is_focus = true;
                BattleDisplayManager.instance.SetTimeScale(1.0f);

                m_attacker.PlayGeneralEffectAsync(BDGeneralEffectId.CameraFocus);
                GetDark(BattleSceneUtil.GetBattleSceneConfig().focus_dark_curve);
                // Records that bystanders were dimmed, so the matching GetWhite runs after the
                // skill.
                get_dark = true;

                yield return FocusSummoner.Focus(m_attacker, is_trigger_feature_camera, FocusStayOverCallback);
                BattleDisplayManager.instance.SetTimeScale(battleGlobalData.static_info.battle_time_scale);
            }
        }
        
        // Player attacks in Normal and Arena dungeons pause before attacking unless a focus or
        // close-up already gave a lead-in. stay_time_before_attack is in milliseconds and
        // WaitForSeconds counts scaled time, so multiplying by Time.timeScale keeps the real pause
        // fixed. Example: 500 ms at time scale 2 gives a wait of 1.0 scaled seconds, which is 0.5
        // real seconds.
        if (m_attacker.battleCharacterInfo.battle_info.is_player)
        {
            if((battle_dungeon_type == EnumBSMDungeonType.Normal) || (battle_dungeon_type == EnumBSMDungeonType.Arena))
            {
                if(!is_trigger_feature_camera && !is_focus)
                {
                    yield return new WaitForSeconds((this.battleGlobalData.static_info.stay_time_before_attack / 1000.0f) * Time.timeScale);
                }
            }
        }

        // Short lead-in before the close-up, scaled by the close-up time scale.
        if(is_trigger_feature_camera)
        {
            yield return new WaitForSeconds(0.1f * battleGlobalData.static_info.feature_camera_time_scale);
        }

        if(is_trigger_feature_camera)
        {
            // Dims the scene, freezes everything except the attacker and keeps the attacker
            // animating. StopFeatureCamera, reached from OnCastEnd, undoes it.
            yield return PlayFeatureCamera();
        }

        // Computed after PlayFeatureCamera has set the close-up flag, so close-up timings are used
        // for close-up attacks. It is stored before UseSkill starts so it is ready whenever
        // OnAttack or the last bullet needs it.
        skill_duration = CalculateSkillDuration();
        // Every summoner on both sides gets this skill's hit sound before the skill starts.
        for(int index = 0, count = battleGlobalData.playerList.Count; index < count; ++index)
        {
            battleGlobalData.playerList[index].HitSound = m_skillShow.hit_sound;
        }

          for(int index = 0, count = battleGlobalData.enemyList.Count; index < count; ++index)
        {
            battleGlobalData.enemyList[index].HitSound = m_skillShow.hit_sound;
        }
        // Hands control to the attacker to run the cast; this coroutine resumes only when UseSkill
        // finishes.
        yield return m_attacker.UseSkill(battleGlobalData.GetSummonerByBattleCharacter(m_attack.target), m_skillShow, battleGlobalData);

        if(is_trigger_feature_camera)
        {
            yield return new WaitForSeconds(0.25f * battleGlobalData.static_info.feature_camera_time_scale);
        }

        // Reverses the focus dimming at normal speed and waits for the brightening to finish
        // before restoring the battle speed.
        if(get_dark)
        {
            BattleDisplayManager.instance.SetTimeScale(1.0f);
            yield return GetWhite(BattleSceneUtil.GetBattleSceneConfig().focus_white_curve);
            BattleDisplayManager.instance.SetTimeScale(battleGlobalData.static_info.battle_time_scale);
        }

        // Called after all waits; if this coroutine is stopped early, the caller is never
        // notified.
        on_finish();

        yield break;
    }

    /// <summary>
    /// Chooses the hit path. With bullets, only the first bullet group, bulletList[0], is played;
    /// its projectiles drive the hits, and the last one starts WaitSkillEnd. Without bullets,
    /// PlayDamages walks the whole display timeline while WaitSkillEnd runs in parallel for
    /// skill_duration.
    /// </summary>
    private void OnAttack()
    {
        SkillShow skill_show = m_skillShow;
        if(skill_show.bulletList != null && skill_show.bulletList.Count > 0 && skill_show.bulletList[0].Count > 0)
        {
            List<ShootBulletInfo> bullet_list = skill_show.bulletList[0];
            StartCoroutine(PlayBullet(bullet_list));
        }
        else
        {
            StartCoroutine(PlayDamages());
            StartCoroutine(WaitSkillEnd(skill_duration));
        }
    }

    /// <summary>
    /// Leaves the close-up when the cast ends; outside a close-up nothing happens.
    /// </summary>
    private void OnCastEnd()
    {
        if(battleGlobalData.is_in_feature_camera)
        {
            StopFeatureCamera();
        }
    }

    /// <summary>
    /// Waits out the skill, then applies the attack-level buff display and sets skillEnd on the
    /// attacker. Segment-level buffs are handled earlier, in OneSegmentAttack.
    /// </summary>
    private IEnumerator WaitSkillEnd(float time)
    {
        yield return new WaitForSeconds(time);
        BattleSceneUtil.HandleBuffDisplay(m_attack.buff_display, battleGlobalData);
        m_attacker.skillEnd = true;
    }

    /// <summary>
    /// Each entry starts play_time after the previous one and lasts its hit time, and the result is
    /// the latest end. Example: play times 0.2 and 0.3 with hit times 0.5 and 0.1 give ends 0.7 and
    /// 0.6, so 0.7. With no entries the result is 0.
    /// </summary>
    private float CalculateSkillDuration()
    {
        float duration = 0.0f;
        if (m_skillShow.play_attack_effect_info_list != null)
        {
            var time_point = 0.0f;
            for(int index = 0, count = m_skillShow.play_attack_effect_info_list.Count; index < count; ++index)
            {
                PlayAttackEffectInfo play_info = m_skillShow.play_attack_effect_info_list[index];
                time_point += play_info.play_time;
                float t = time_point + CalculateHitTime(play_info.attack_effect_info);
                duration = Mathf.Max(t, duration);
            }
        }      
        return duration;
    }

    /// <summary>
    /// Length of one hit entry: the longer of its effect's end and the sum of its damage intervals.
    /// The effect's end is round_end_time_point times round_interval. Example: end point 2 with
    /// interval 0.5 gives 1.0, intervals 0.2 and 0.3 give 0.5, and the result is 1.0.
    /// </summary>
    private float CalculateHitTime(AttackEffectInfo hit)
    {
        float result;

        var effect_last_end_time = 0.0f;
        var last_damage_time = 0.0f;
        if (hit.effect != null)
        {
            EffectInfo hit_effect_info = hit.effect;
            float round_end_time_point = 0.0f;
            // The close-up has its own end point, so the same effect can last a different time
            // inside a close-up.
            if (battleGlobalData.is_in_feature_camera)
            {
                round_end_time_point = hit_effect_info.feature_camera_round_end_time_point;
            }
            else
            {
                round_end_time_point = hit_effect_info.round_end_time_point;
            }
            effect_last_end_time = effect_last_end_time + round_end_time_point * battleGlobalData.static_info.round_interval;
        }

        if (hit.damage_interval_list != null)
        {
            foreach (float playTime in hit.damage_interval_list)
            {
                last_damage_time = last_damage_time + playTime;
            }
        }
        result = Mathf.Max(effect_last_end_time, last_damage_time);

        return result;
    }

    /// <summary>
    /// Applies the segment under the cursor. Each one-to-one entry is routed by damage type to
    /// damage, cure, revive or conjure, then the segment's buff display is shown. Entries of any
    /// other damage type are skipped.
    /// </summary>
    private void OneSegmentAttack()
    {
        if (m_attack_segment < m_attack.attack_segment_list.Count)
        {
            BDAttackSegment attackSegment = m_attack.attack_segment_list[m_attack_segment];
            foreach (BDAttack1v1 attackToOneCharacter in attackSegment.one2one_attack_list)
            {

                if (attackToOneCharacter.damage_type == EnumBSMDamageType.Attack)
                {
                    this.DamageOneCharacter(attackToOneCharacter);
                }
                else if (attackToOneCharacter.damage_type == EnumBSMDamageType.Cure)
                {
                    this.CureOneCharacter(attackToOneCharacter);
                }
                else if (attackToOneCharacter.damage_type == EnumBSMDamageType.Resurgence)
                {
                    this.ResurgenceOneCharacter(attackToOneCharacter);
                }
                else if (attackToOneCharacter.damage_type == EnumBSMDamageType.Conjure)
                {
                    this.ConjureOneCharacter(attackToOneCharacter);
                }
            }
            
            BattleSceneUtil.HandleBuffDisplay(attackSegment.buff_display, battleGlobalData);
        }
        else
        {
            // An out-of-range cursor is logged with its one-based number, and the cursor still
            // advances below.
            Debuger.LogError("Attack Segment Exceed Bound: " + (m_attack_segment + 1));
        }

        // After the display's last damage point, any segments left are applied at once by
        // recursion. Example: with 3 display damage points and 5 segments, the third call applies
        // index 2, then recursion applies 3 and 4 and stops when the cursor reaches 5.
        ++m_attack_segment;
        if(m_attack_segment >= m_skill_show_seg && m_attack_segment < m_attack.attack_segment_list.Count)
        {
             OneSegmentAttack();
        }
    }

    /// <summary>
    /// Returns the attacker to its starting position and rotation.
    /// </summary>
    private void OnGoBack()
    {
        m_attacker.ResetPositionAndRotation();
    }

    /// <summary>
    /// Fires shots in order, each shootTime after the previous one. Every shot spawns projectiles
    /// from the attacker's mount point toward its destination and, after the projectile's flight
    /// duration, plays the next hit entry through DelayPlayDamages. attack_segment counts shots and
    /// is used only for SkillSegmentTargets.
    /// </summary>
    private IEnumerator PlayBullet(List<ShootBulletInfo> bulletList)
    {
        int attack_segment = 0;

        for(int index = 0, count = bulletList.Count; index < count; ++index)
        {
            ShootBulletInfo shoot_info = bulletList[index];
            yield return new WaitForSeconds(shoot_info.shootTime);
            Bullet bullet = shoot_info.bullet;
            EffectInfo bullet_effect = bullet.effect;

            Vector3 bullet_start_position = Vector3.zero;
            
            // An empty mount point name falls back to foot_socket, and a mount point that is not
            // found falls back to the attacker's own position.
            string mount_point_name = string.IsNullOrEmpty(bullet_effect.mount_point_name) ? "foot_socket" : bullet_effect.mount_point_name;
            Transform mount_point = Util.GetTrans (m_attacker.transform, mount_point_name);
            if(mount_point == null)
            {
                bullet_start_position = m_attacker.transform.position;
            }
            else
            {
                bullet_start_position = mount_point.position;
            }
            
            // One projectile, aimed at the defender's stomach_socket.
            if(bullet.move_dest == BulletMoveDest.ENEMY_CAMP_ONE)
            {
                {
                    Summoner defender = m_defender;

                    GameObject go = ResMgr.GetEffect(bullet_effect.fileName, parent: BattleSceneUtil.GetEffectRoot());
                    Vector3 hit_effect_position = Util.GetTrans(defender.transform, "stomach_socket").position;

                    go.transform.position = bullet_start_position;
                    BattleSceneUtil.LookAtPosition(go.transform, hit_effect_position);
                    Hashtable extra = new Hashtable();
                    // Only the last shot's projectile carries last_bullet, which makes its arrival
                    // start WaitSkillEnd.
                    if(index == (bulletList.Count - 1))
                    {
                        extra.Add("last_bullet", true);
                    }
                    StartCoroutine(go.transform.Ext_Move(
                        hit_effect_position, 
                        bullet_effect.duration, 
                        BulletMoveToEndCallback, 
                        extra));
                    
                    StartCoroutine(DelayPlayDamages(bullet_effect.duration, index == (bulletList.Count - 1)));
                }
            }
            else if(bullet.move_dest == BulletMoveDest.ENEMY_CAMP_EVERYONE)
            {
                // One projectile per living summoner on the side opposing the attacker; only the
                // final projectile of the final shot carries last_bullet. Damage playback is still
                // started once per shot, not once per projectile.
                List<Summoner> target_camp = m_attacker.battleCharacterInfo.battle_info.is_player ? this.battleGlobalData.enemyList : this.battleGlobalData.playerList;

                List<Summoner> alive_target_camp = new List<Summoner>();
                foreach (Summoner summoner in target_camp)
                {
                    if(!summoner.is_die)
                    {
                        alive_target_camp.Add(summoner);
                    }
                }
                
                for(int i = 0; i < alive_target_camp.Count; ++i)
                {
                    Summoner summoner = alive_target_camp[i];

                    GameObject go = ResMgr.GetEffect(bullet_effect.fileName, parent: BattleSceneUtil.GetEffectRoot());
                    Vector3 hit_effect_position = Util.GetTrans(summoner.transform, "stomach_socket").position;
                    go.transform.position = bullet_start_position;
                    BattleSceneUtil.LookAtPosition(go.transform, hit_effect_position);

                    Hashtable extra = new Hashtable();
                    if(index == (bulletList.Count - 1) && i == (alive_target_camp.Count - 1))
                    {
                        extra.Add("last_bullet", true);
                    }
                    StartCoroutine(go.transform.Ext_Move(
                        hit_effect_position, 
                        bullet_effect.duration, 
                        BulletMoveToEndCallback, 
                        extra));
                }     
                StartCoroutine(DelayPlayDamages(bullet_effect.duration, index == (bulletList.Count - 1)));         
            }
            else if(bullet.move_dest == BulletMoveDest.ENEMY_CAMP_CENTER)
            {
                GameObject go = ResMgr.GetEffect(bullet_effect.fileName, parent: BattleSceneUtil.GetEffectRoot());
                
                // Aims at the midpoint of the target camp rather than at a summoner.
                Vector3 hit_effect_position = GetCampCenter();
                go.transform.position = bullet_start_position;
                BattleSceneUtil.LookAtPosition(go.transform, hit_effect_position);

                Hashtable extra = new Hashtable();
                if(index == (bulletList.Count - 1))
                {
                    extra.Add("last_bullet", true);
                }
                StartCoroutine(go.transform.Ext_Move(
                    hit_effect_position, 
                    bullet_effect.duration, 
                    BulletMoveToEndCallback, 
                    extra));

                StartCoroutine(DelayPlayDamages(bullet_effect.duration, index == (bulletList.Count - 1)));
            }
            else if(bullet.move_dest == BulletMoveDest.SkillSegmentTargets)
            {
                // Aims one projectile at each target of the segment whose index equals this shot's
                // index, so shot n is paired with segment n. Shots beyond the segment count spawn
                // nothing.
                if(attack_segment < m_attack.attack_segment_list.Count)
                {
                    BDAttackSegment attackSegment = m_attack.attack_segment_list[attack_segment];

                    for(int attack_index = 0, attack_count = attackSegment.one2one_attack_list.Count; attack_index < attack_count; ++attack_index)
                    {    
                        var attackToOneCharacter = attackSegment.one2one_attack_list[attack_index];
                        Summoner attackee = battleGlobalData.GetSummonerByBattleCharacter(attackToOneCharacter.target);

                        GameObject go = ResMgr.GetEffect(bullet_effect.fileName, parent: BattleSceneUtil.GetEffectRoot());
                        Vector3 hit_effect_position = Util.GetTrans(attackee.transform, "stomach_socket").position;
                        go.transform.position = bullet_start_position;
                        BattleSceneUtil.LookAtPosition(go.transform, hit_effect_position);

                        Hashtable extra = new Hashtable();
                        if((index == (bulletList.Count - 1)) && (attack_index == (attack_count - 1)))
                        {
                            extra.Add("last_bullet", true);
                        }
                        StartCoroutine(go.transform.Ext_Move(
                            hit_effect_position, 
                            bullet_effect.duration, 
                            BulletMoveToEndCallback, 
                            extra));
                    }
                    StartCoroutine(DelayPlayDamages(bullet_effect.duration, index == (bulletList.Count - 1)));
                }
            }

            // Advances for every shot, whichever destination it uses.
            ++attack_segment;
        }
    }

    /// <summary>
    /// Midpoint of the first and last summoner in the skill's target camp: the side opposing the
    /// attacker for Enemy skills, the attacker's own side otherwise. Example: ends at x 0 and x 4
    /// give x 2. The chosen list must not be empty.
    /// </summary>
    private Vector3 GetCampCenter()
    {
        List<Summoner> target_camp;
        if(m_attack.used_skill.target_camp == EnumBSMTargetCamp.Enemy)
        {
            target_camp = m_attacker.battleCharacterInfo.battle_info.is_player ? battleGlobalData.enemyList : battleGlobalData.playerList;
        }
        else
        {
            target_camp = m_attacker.battleCharacterInfo.battle_info.is_player ? battleGlobalData.playerList : battleGlobalData.enemyList;
        }

        Vector3 center_position = (target_camp[0].transform.position + target_camp[target_camp.Count - 1].transform.position) / 2.0f;

        return center_position;
    }

    /// <summary>
    /// Runs when a projectile reaches its point. It destroys the projectile if it still exists and,
    /// for the last_bullet, starts WaitSkillEnd. extra must be the Hashtable built in PlayBullet.
    /// </summary>
    private void BulletMoveToEndCallback(Transform bullet, object extra)
    {
        if(bullet)
        {
            GameObject.Destroy(bullet.gameObject);
        }
        Hashtable extra_hash = extra as Hashtable;
        if(extra_hash.Contains("last_bullet"))
        {
            StartCoroutine(WaitSkillEnd(skill_duration));
        }
    }

    /// <summary>
    /// Waits the flight time and shows one hit entry; after the last shot it keeps showing entries
    /// until none remain. Example: with two shots and four entries, the first shot shows entry 0
    /// and the second shows 1, then 2 and 3.
    /// </summary>
    private IEnumerator DelayPlayDamages(float delay_time, bool is_last_bullet)
    {
        yield return new WaitForSeconds(delay_time);

        yield return PlayBulletDamages();

        if(is_last_bullet)
        {
            // Each PlayBulletDamages call consumes one entry and waits its play_time, so the
            // remaining entries play one after another.
            while((m_skillShow.play_attack_effect_info_list != null) && (m_skillShow.play_attack_effect_info_list.Count > bullet_hit_display_count))
            {
                yield return PlayBulletDamages();
            }
        }
    }

    /// <summary>
    /// Shows the entry under bullet_hit_display_count after its play_time, then starts its damage
    /// points. The cursor advances before the wait, so two overlapping calls never take the same
    /// entry; with no entries left, it does nothing.
    /// </summary>
    private IEnumerator PlayBulletDamages()
    {
        if((m_skillShow.play_attack_effect_info_list != null) && (m_skillShow.play_attack_effect_info_list.Count > bullet_hit_display_count))
        {
            PlayAttackEffectInfo hit_display = m_skillShow.play_attack_effect_info_list[bullet_hit_display_count];

            ++bullet_hit_display_count;

            yield return new WaitForSeconds(hit_display.play_time);

            AttackEffectInfo attack_effect_info = hit_display.attack_effect_info;

            // Target code 0: effect on the defender, scaled to the defender's size.
            if (attack_effect_info.target == 0)
            {
                m_defender.PlayEffectAsync(attack_effect_info.effect, particle_scale: m_defender.battleCharacterInfo.base_info.scale);
            }
            else if (attack_effect_info.target == 1)
            {
                // Target code 1: effect on every living summoner of a camp. Oneself skills use the
                // attacker's side, and any other setting uses the opposing side.
                List<Summoner> target_camp;
                if(m_attack.used_skill.target_camp == EnumBSMTargetCamp.Oneself)
                {
                    if(m_attacker.battleCharacterInfo.battle_info.is_player)
                    {
                        target_camp = this.battleGlobalData.playerList;
                    }
                    else
                    {
                         target_camp = this.battleGlobalData.enemyList;
                    }
                }
                else
                {
                    if(m_attacker.battleCharacterInfo.battle_info.is_player)
                    {
                        target_camp = this.battleGlobalData.enemyList;
                    }
                    else
                    {
                        target_camp = this.battleGlobalData.playerList;
                    }
                }
                
                List<Summoner> alive_target_camp = new List<Summoner>();
                foreach (Summoner summoner in target_camp)
                {
                    if(!summoner.is_die)
                    {
                        alive_target_camp.Add(summoner);
                    }
                }

                foreach (Summoner summoner in alive_target_camp)
                {
                    summoner.PlayEffectAsync(attack_effect_info.effect, particle_scale: summoner.battleCharacterInfo.base_info.scale);
                }
            }
            else if(attack_effect_info.target == 2)
            {
                // Target code 2: one effect at the camp center, using the attacker's initial
                // rotation.
                EffectPlayer.Instance.PlayEffect(attack_effect_info.effect, this.GetCampCenter(), m_attacker.initialRotation);
            }
            else if(attack_effect_info.target == 3)
            {
                // Target code 3: effect on each target of the segment the cursor points at, the
                // next one to be applied; nothing plays once all segments are used.
                if(m_attack_segment < m_attack.attack_segment_list.Count)
                {
                    BDAttackSegment attackSegment = m_attack.attack_segment_list[m_attack_segment];

                    foreach (BDAttack1v1 attackToOneCharacter in attackSegment.one2one_attack_list)
                    {    
                        Summoner attackee = battleGlobalData.GetSummonerByBattleCharacter(attackToOneCharacter.target);
                        attackee.PlayEffectAsync(attack_effect_info.effect, particle_scale: attackee.battleCharacterInfo.base_info.scale);
                    }
                }
            }

            // Damage points run in their own coroutine, so this entry finishes without waiting for
            // them.
            StartCoroutine(AttackEffectDamage(attack_effect_info.damage_interval_list));
        }

        yield break;
    }

    /// <summary>
    /// Non-projectile path: walks every hit entry in order, waiting each play_time after the
    /// previous one, and shows effects by the same target codes as PlayBulletDamages. Damage
    /// coroutines of different entries can overlap, because each is started without being awaited.
    /// </summary>
    private IEnumerator PlayDamages()
    {
        if (m_skillShow.play_attack_effect_info_list != null)
        {
            foreach (PlayAttackEffectInfo hit_display in m_skillShow.play_attack_effect_info_list)
            {
                 yield return new WaitForSeconds(hit_display.play_time);
  
                AttackEffectInfo attack_effect_info = hit_display.attack_effect_info;

                if (attack_effect_info.target == 0)
                {
                    m_defender.PlayEffectAsync(attack_effect_info.effect, particle_scale: m_defender.battleCharacterInfo.base_info.scale);
                }
                else if (attack_effect_info.target == 1)
                {
                    List<Summoner> target_camp;
                    if(m_attack.used_skill.target_camp == EnumBSMTargetCamp.Oneself)
                    {
                        if(m_attacker.battleCharacterInfo.battle_info.is_player)
                        {
                            target_camp = this.battleGlobalData.playerList;
                        }
                        else
                        {
                            target_camp = this.battleGlobalData.enemyList;
                        }
                    }
                    else
                    {
                        if(m_attacker.battleCharacterInfo.battle_info.is_player)
                        {
                            target_camp = this.battleGlobalData.enemyList;
                        }
                        else
                        {
                            target_camp = this.battleGlobalData.playerList;
                        }
                    }

                    List<Summoner> alive_target_camp = new List<Summoner>();
                    foreach (Summoner summoner in target_camp)
                    {
                        if(!summoner.is_die)
                        {
                            alive_target_camp.Add(summoner);
                        }
                    }

                    foreach (Summoner summoner in alive_target_camp)
                    {
                        summoner.PlayEffectAsync(attack_effect_info.effect, particle_scale: summoner.battleCharacterInfo.base_info.scale);
                    }
                }
                else if(attack_effect_info.target == 2)
                {
                    EffectPlayer.Instance.PlayEffect(attack_effect_info.effect, this.GetCampCenter(), m_attacker.initialRotation);
                }
                else if(attack_effect_info.target == 3)
                {
                     if(m_attack_segment < m_attack.attack_segment_list.Count)
                    {
                        BDAttackSegment attackSegment = m_attack.attack_segment_list[m_attack_segment];

                        foreach (BDAttack1v1 attackToOneCharacter in attackSegment.one2one_attack_list)
                        {    
                            Summoner attackee = battleGlobalData.GetSummonerByBattleCharacter(attackToOneCharacter.target);
                            attackee.PlayEffectAsync(attack_effect_info.effect, particle_scale: attackee.battleCharacterInfo.base_info.scale);
                        }
                    }
                }

                StartCoroutine(AttackEffectDamage(attack_effect_info.damage_interval_list));
            }
        }
        yield break;
    }

    /// <summary>
    /// Applies one segment per interval, each interval counted from the previous one. Example:
    /// [0.1, 0.2] applies segments 0.1 and 0.3 seconds after start. A null list applies nothing.
    /// </summary>
    private IEnumerator AttackEffectDamage(List<float> damage_interval_list)
    {
        if (damage_interval_list != null)
        {
            for(int index = 0, count = damage_interval_list.Count; index < count; ++index)
            {
                float time = damage_interval_list[index];
                yield return new WaitForSeconds(time);
                this.OneSegmentAttack();
            }
        }
    }

    //attack to one character

    private void DamageOneCharacter(BDAttack1v1 attackToOneCharacter)
    {
        Summoner attackee = battleGlobalData.GetSummonerByBattleCharacter(attackToOneCharacter.target);

        // HittedInfo is filled field by field without new, so every field must be set before it is
        // passed; a field added to HittedInfo must be assigned here and in CureOneCharacter.
        HittedInfo dataInfo;
        dataInfo.damageType = EnumBSMDamageType.Attack;
        dataInfo.attackType = attackToOneCharacter.attack_effect;
        dataInfo.hurt = attackToOneCharacter.damage;
        dataInfo.attacker_property = m_attacker.battleCharacterInfo.base_info.property_id;

        attackee.Hitted(dataInfo);
    }

    /// <summary>
    /// Builds the same payload as DamageOneCharacter but tagged Cure, with the entry's damage value
    /// as the amount, and delivers it through Cured.
    /// </summary>
    private void CureOneCharacter(BDAttack1v1 attackToOneCharacter)
    {
        Summoner attackee = battleGlobalData.GetSummonerByBattleCharacter(attackToOneCharacter.target);

        HittedInfo dataInfo;
        dataInfo.damageType = EnumBSMDamageType.Cure;
        dataInfo.attackType = attackToOneCharacter.attack_effect;
        dataInfo.hurt = attackToOneCharacter.damage;
        dataInfo.attacker_property = m_attacker.battleCharacterInfo.base_info.property_id;

        attackee.Cured(dataInfo);
    }

    private void ResurgenceOneCharacter(BDAttack1v1 attackToOneCharacter)
    {
        Summoner attackee = battleGlobalData.GetSummonerByBattleCharacter(attackToOneCharacter.target);

        // Revives the target, heals it by the entry's amount, and removes it from playerDeadList
        // if it is listed there, then shows the revive label.
        attackee.Resurgence();
        this.CureOneCharacter(attackToOneCharacter);
        if(battleGlobalData.playerDeadList.Contains(attackee))
        {
            battleGlobalData.playerDeadList.Remove(attackee);
        }
        attackee.ShowBuffName(BattleSceneUtil.GetLabelById(EnumLabelId.Revive));
    }

    private void ConjureOneCharacter(BDAttack1v1 attackToOneCharacter)
    {
        // Conjure entries pass no amounts; only the target's Conjured is called.
        Summoner attackee = battleGlobalData.GetSummonerByBattleCharacter(attackToOneCharacter.target);
        attackee.Conjured();
    }

    /// <summary>
    /// Decides the close-up and keeps three counters in battleGlobalData: whether one has fired,
    /// the attacks since it fired, and the attacks since the last one. The config switch and joint
    /// attacks return false without counting, enemy attacks only count, and must_close_up returns
    /// true without counting.
    /// </summary>
    private bool IsTriggerFeatureCamera(bool is_attack_together)
    {
        if(this.battleGlobalData.static_info.no_feature_camera)
        {
            return false;
        }

        if(is_attack_together)
        {
            return false;
        }

        if(!m_attacker.battleCharacterInfo.battle_info.is_player)
        {
            if(this.battleGlobalData.have_triggered_feature_camera)
            {
                this.battleGlobalData.attack_count_after_trigger_feature_camera  += 1;
            }
            this.battleGlobalData.continuous_no_trigger_feature_camera_count += 1;
            return false;
        }

        if(this.battleGlobalData.static_info.must_close_up)
        {
            return true;
        }

        // An active skill that does more than conjure qualifies only on a critical hit; a
        // non-critical one falls through to the counting false at the end.
        if(m_attack.used_skill.skill_type == EnumBSMSkillType.Active && !IsSkillOnlyAddBuff(m_attack.used_skill))
        {
            float critical_additional_rate = 0.0f;
            bool is_critical_hit = false;
            // Scans every entry for a critical hit. critical_additional_rate becomes 1 when one is
            // found, so it is 1 whenever the rate below is computed.
            foreach(BDAttackSegment segment in m_attack.attack_segment_list)
            {
                foreach(BDAttack1v1 attack in segment.one2one_attack_list)
                {
                    if(attack.attack_effect == EnumBSMAttackEffect.Critical)
                    {
                        is_critical_hit = true;
                        critical_additional_rate = 1.0f;
                        break;
                    }
                }
            }

            if(is_critical_hit)
            {
                if(this.battleGlobalData.static_info.critical_strike_always_trigger_feature_camera)
                {
                    return true;
                }

                int skill_index = m_attack.used_skill.skill_index;

                // Silence window: after a close-up, later attacks are refused and counted while
                // the count since it stays at or below silence_time_after_feature_camera.
                if((this.battleGlobalData.have_triggered_feature_camera) && (this.battleGlobalData.attack_count_after_trigger_feature_camera <= this.battleGlobalData.static_info.silence_time_after_feature_camera))
                {
                    this.battleGlobalData.attack_count_after_trigger_feature_camera += 1;
                    this.battleGlobalData.continuous_no_trigger_feature_camera_count += 1;
                    return false;
                }

                // Guarantee: once more than max_silence_time_before_feature_camera attacks have
                // passed without a close-up and the skill index is above 1, it fires and all
                // counters reset.
                if((this.battleGlobalData.continuous_no_trigger_feature_camera_count > this.battleGlobalData.static_info.max_silence_time_before_feature_camera) && (skill_index > 1))
                {
                    this.battleGlobalData.have_triggered_feature_camera = true;
                    this.battleGlobalData.attack_count_after_trigger_feature_camera = 0;
                    this.battleGlobalData.continuous_no_trigger_feature_camera_count = 0;
                    return true;
                }

                // Base chance by skill index is 0.7 from 3 up, 0.5 at 2, and 0 at 1 or below, then
                // scaled by the level's feature_camera_rate. Example: level rate 0.5 and index 3
                // give 0.35, a threshold of 3500 against a roll from 0 to 10000.
                float feature_camera_rate = 0.0f;

                if(skill_index >= 3)
                {
                    feature_camera_rate = 0.7f;
                }
                else if(skill_index == 2)
                {
                    feature_camera_rate = 0.5f;
                }
                else if(skill_index == 1)
                {
                    feature_camera_rate = 0.0f;
                }

                feature_camera_rate = battleGlobalData.current_level_config.feature_camera_rate * feature_camera_rate * critical_additional_rate;

                int trigger_threshold_value = Mathf.FloorToInt(feature_camera_rate * 10000);

                int rand_value = BattleDisplayManager.instance.Random.RandRangeInt(0,10000);
                // A roll at or under the threshold fires and resets every counter.
                if(rand_value <= trigger_threshold_value)
                {
                    this.battleGlobalData.have_triggered_feature_camera = true;
                    this.battleGlobalData.attack_count_after_trigger_feature_camera = 0;
                    this.battleGlobalData.continuous_no_trigger_feature_camera_count = 0;
                    return true;
                }
            }
        }
        else
        {
            // Non-active skills and conjure-only skills fire when the roll is at most 6666, about
            // two thirds of the range, and this path still adds to the counters.
            int basic_skill_trigger = 10000 - 3334;
            int rand_value = BattleDisplayManager.instance.Random.RandRangeInt(0,10000);
            if(rand_value <= basic_skill_trigger)
            {
                if(this.battleGlobalData.have_triggered_feature_camera)
                {
                    this.battleGlobalData.attack_count_after_trigger_feature_camera += 1;
                }
                this.battleGlobalData.continuous_no_trigger_feature_camera_count += 1;
                return true;
            }
        }

        // Every refused attack that reaches here is counted.
        if(this.battleGlobalData.have_triggered_feature_camera)
        {
            this.battleGlobalData.attack_count_after_trigger_feature_camera += 1;
        }
        this.battleGlobalData.continuous_no_trigger_feature_camera_count += 1;
        return false;
    }

    /// <summary>
    /// True when every segment of normal_skill has Conjure damage type, and also when normal_skill
    /// is empty.
    /// </summary>
    private bool IsSkillOnlyAddBuff(BSMSkill skill)
    {
        bool res = true;
        for(int i = 0, i_count = skill.normal_skill.Count; i < i_count; ++i)
        {
            BSMSkillSegment segment = skill.normal_skill[i];
            if(segment.skill_damage.damage_type != EnumBSMDamageType.Conjure)
            {
                res = false;
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// Enters the close-up: sets the close-up flags, waits the dim fade's full length, shows the
    /// focus effect at 0.6 scale, then stops the time scale and freezes the scene and every
    /// summoner except the attacker. The attacker ignores the time scale and animates at
    /// feature_camera_time_scale. The fade is awaited before the time scale is set to zero.
    /// </summary>
    private IEnumerator PlayFeatureCamera()
    {
        this.battleGlobalData.is_in_feature_camera = true;
        m_attacker.IsInFeatureCamera = true;

        yield return new WaitForSeconds(GetDark(BattleSceneUtil.GetBattleSceneConfig().dark_curve));

        m_attacker.PlayGeneralEffectAsync(BDGeneralEffectId.FeatureCameraFocus, load_callback: (obj) => {
            BattleSceneUtil.ScaleParticle(obj, 0.6f);
        });

        BattleDisplayManager.instance.SetTimeScale(0);

        Transform scene_root = BattleSceneUtil.GetSceneRoot();
        // The shader vector component and the first child under scene_root are switched away from
        // real time and paused here, and switched back in StopFeatureCamera.
        scene_root.GetComponent<ShaderSetGlobalVector>().use_real_time = false;
        Transform scene = scene_root.Find("scene_root").GetChild(0);
        BattleDisplayManager.instance.PauseScene(scene);
        
        for(int index = 0, count = this.battleGlobalData.playerList.Count; index < count; ++index)
        {
            Summoner summoner = this.battleGlobalData.playerList[index];
            if(summoner != m_attacker)
            {
                summoner.Pause();
            }
        }
        
        for(int index = 0, count = this.battleGlobalData.enemyList.Count; index < count; ++index)
        {
            Summoner summoner = this.battleGlobalData.enemyList[index];
            if(summoner != m_attacker)
            {
                summoner.Pause();
            }
        }

        m_attacker.IgnoreTimeScale(true);
        m_attacker.SetAnimatorSpeed(this.battleGlobalData.static_info.feature_camera_time_scale);
    }

    /// <summary>
    /// Undoes PlayFeatureCamera: restores the battle time scale, resumes the scene and summoners,
    /// and returns the attacker to normal speed. The white fade then brightens the dimmed summoners
    /// without being awaited.
    /// </summary>
    private void StopFeatureCamera()
    {
        this.battleGlobalData.is_in_feature_camera = false;

        m_attacker.IsInFeatureCamera = false;
        
        BattleDisplayManager.instance.SetTimeScale(this.battleGlobalData.static_info.battle_time_scale);

        Transform scene_root = BattleSceneUtil.GetSceneRoot();
        scene_root.GetComponent<ShaderSetGlobalVector>().use_real_time = true;
        Transform scene = scene_root.Find("scene_root").GetChild(0);
        BattleDisplayManager.instance.ResumeScene(scene);
        
        for(int index = 0, count = this.battleGlobalData.playerList.Count; index < count; ++index)
        {
            Summoner summoner = this.battleGlobalData.playerList[index];
            if(summoner != m_attacker)
            {
                summoner.Resume();
            }
        }

        for(int index = 0, count = this.battleGlobalData.enemyList.Count; index < count; ++index)
        {
            Summoner summoner = this.battleGlobalData.enemyList[index];
            if(summoner != m_attacker)
            {
                summoner.Resume();
            }
        }

        m_attacker.IgnoreTimeScale(false);
        m_attacker.SetAnimatorSpeed(1.0f);

        StartCoroutine(GetWhite(BattleSceneUtil.GetBattleSceneConfig().white_curve));
    }

    /// <summary>
    /// Collects each distinct target across all segments and then the attacker, so a self-target
    /// appears once. Segments with no entries add nothing.
    /// </summary>
    private List<Summoner> GetInBattleSummonerList()
    {
        List<Summoner> result = new List<Summoner>();
        
        foreach(BDAttackSegment segment in this.m_attack.attack_segment_list)
        {
            if(segment.one2one_attack_list.Count > 0)
            {
                foreach(BDAttack1v1 attack in segment.one2one_attack_list)
                {
                    BSMCard cs = attack.target;
                    Summoner summoner = battleGlobalData.GetSummonerByBattleCharacter(cs);
                    if(!result.Contains(summoner))
                    {
                        result.Add(summoner);
                    }
                }
            }
        }

        if(!result.Contains(m_attacker))
        {
            result.Add(m_attacker);
        }

        return result;
    }

    //this function also centers the attacked summoners
    private void HideNeedlessSummonerAndCenterAttackedSummoner()
    {
        List<Summoner> player_list = new List<Summoner>();
        List<Summoner> enemy_list = new List<Summoner>();

        foreach(Summoner summoner in this.battleGlobalData.playerList)
        {
            if(in_battle_summoner_list.Contains(summoner))
            {
                player_list.Add(summoner);
            }
        }

        foreach(Summoner summoner in this.battleGlobalData.enemyList)
        {
            if(in_battle_summoner_list.Contains(summoner))
            {
                enemy_list.Add(summoner);
            }
        }

        foreach(Summoner summoner in this.battleGlobalData.playerList)
        {
            if(!player_list.Contains(summoner))
            {
                summoner.Hide();
            }
        }

        foreach(Summoner summoner in this.battleGlobalData.enemyList)
        {
            if(!enemy_list.Contains(summoner))
            {
                summoner.Hide();
            }
        }

        List<Vector3> pos_list = BattleSceneUtil.GetFeatureCameraPositionList(player_list.Count, true);

        for(int index = 0; index < player_list.Count; ++index)
        {
            var s = player_list[index];
            s.transform.localPosition = pos_list[index];
            s.initialPosition = s.transform.position;
            s.PositionMoved();
        }

        pos_list = BattleSceneUtil.GetFeatureCameraPositionList(enemy_list.Count, false);
        for(int index = 0; index < enemy_list.Count; ++index)
        {
            var s = enemy_list[index];
            s.transform.localPosition = pos_list[index];
            s.initialPosition = s.transform.position;
            s.PositionMoved();
        }
    }

    private void ShowNeedlessSummonerAndResetAttackedSummonerPosition()
    {
        foreach(Summoner summoner in battleGlobalData.playerList)
        {
            summoner.initialPosition = summoner.normal_position;
            summoner.transform.position = summoner.normal_position;
            summoner.PositionMoved();
            summoner.Show();
        }

        foreach(Summoner summoner in battleGlobalData.enemyList)
        {
            summoner.initialPosition = summoner.normal_position;
            summoner.transform.position = summoner.normal_position;
            summoner.PositionMoved();
            summoner.Show();
        }
    }

    /// <summary>
    /// Rebuilds the dim list from every summoner on either side that takes no part, starts the
    /// dimming, and returns the curve's last key time so callers can wait for it. The curve needs
    /// at least one key.
    /// </summary>
    public float GetDark(AnimationCurve curve)
    {
        dark_summoner_list.Clear();
        foreach(Summoner player in battleGlobalData.playerList)
        {
            if(!in_battle_summoner_list.Contains(player))
            {
                dark_summoner_list.Add(player);
            }
        }

        foreach(Summoner enemy in battleGlobalData.enemyList)
        {
            if(!in_battle_summoner_list.Contains(enemy))
            {
                dark_summoner_list.Add(enemy);
            }
        }

        this.StartCoroutine(GetDarkCoroutine(dark_summoner_list, curve, true));

        var last_key_frame = curve.keys[curve.keys.Length - 1];
        return last_key_frame.time;
    }

    /// <summary>
    /// Each frame until the curve's last key time passes, maps the curve value v to scene
    /// brightness 1 - v, summoner brightness 1 - 1.2v and status UI 1 - 0.6v. Example: v 0.5 gives
    /// 0.5, 0.4 and 0.7. Elapsed time comes from Time.time, so it follows the time scale.
    /// </summary>
    private IEnumerator GetDarkCoroutine(List<Summoner> dark_summoner_list, AnimationCurve curve, bool be_dark)
    {
        var start_time = Time.time;
        var last_key_frame = curve.keys[curve.keys.Length - 1];
        float duration = last_key_frame.time;
        Color summoner_ui_color = Color.white;

        while(true)
        {
            float now_time = Time.time;
            float elapse = now_time - start_time;

            if(elapse <= duration)
            {
                float value = curve.Evaluate(elapse);

                float scene_darkness = 1.0f - value * 1.0f;
                float summoner_darkness = 1.0f - value * 6.0f / 5.0f;
                float summoner_ui_darkness = 1.0f - value * 3.0f / 5.0f;

                summoner_ui_color.r = summoner_ui_darkness;
                summoner_ui_color.g = summoner_ui_darkness;
                summoner_ui_color.b = summoner_ui_darkness;

                BattleSceneUtil.SetSceneDark(scene_darkness);

                foreach(Summoner summoner in dark_summoner_list)
                {
                    summoner.SetBrightness(summoner_darkness);
                    if(summoner.statusView)
                    {
                        summoner.statusView.SetColor(summoner_ui_color);
                    }
                }
            }
            else
            {
                break;
            }

            yield return null;
        }

        {  
            // Applies the values at exactly the end time, because the loop's last frame usually
            // lands before it.
            float value = curve.Evaluate(duration);

            float scene_darkness = 1.0f - value * 1.0f;
            float summoner_darkness = 1.0f - value * 6.0f / 5.0f;
            float summoner_ui_darkness = 1.0f - value * 3.0f / 5.0f;

            summoner_ui_color.r = summoner_ui_darkness;
            summoner_ui_color.g = summoner_ui_darkness;
            summoner_ui_color.b = summoner_ui_darkness;

            BattleSceneUtil.SetSceneDark(scene_darkness);
        
            foreach(Summoner summoner in dark_summoner_list)
            {
                summoner.SetBrightness(summoner_darkness);
                if(summoner.statusView)
                {
                    summoner.statusView.SetColor(summoner_ui_color);
                }
            }
        }

        // When brightening, summoners finish at the level's card_brightness instead of the curve's
        // final value.
        if(!be_dark)
        {
            float card_bright_rate = this.battleGlobalData.current_level_config.card_brightness;
            foreach(Summoner summoner in dark_summoner_list)
            {
                summoner.SetBrightness(card_bright_rate);
            }
        }
    }

    /// <summary>
    /// Runs the fade with brightening on the list from the last GetDark, so it must follow a
    /// GetDark in the same attack.
    /// </summary>
    public IEnumerator GetWhite(AnimationCurve curve)
    {
        yield return GetDarkCoroutine(dark_summoner_list, curve, false);
    }

    private void FocusStayOverCallback()
    {

    }

    private void CheckSkillEffectDownloaded(ref SkillShow skill_show)
    {
        bool cloned = false;

        if(skill_show.cast_effect != null && !BattleDisplayManager.IS_SIMULATOR)
        {
            if(!BattleSceneUtil.IsEffectAssetDownloaded(skill_show.cast_effect.fileName))
            {
                if(!cloned)
                {
                    cloned = true;
                    skill_show = skill_show.Clone();
                }
                skill_show.cast_effect = SkillShowModel.GetDefaultEffectInfoById(EnumDefaultSkillEffectId.Start);
            }
        }

        if(skill_show.move_effect != null && !BattleDisplayManager.IS_SIMULATOR)
        {
            if(!BattleSceneUtil.IsEffectAssetDownloaded(skill_show.move_effect.fileName))
            {
                if(!cloned)
                {
                    cloned = true;
                    skill_show = skill_show.Clone();
                }
                skill_show.move_effect = SkillShowModel.GetDefaultEffectInfoById(EnumDefaultSkillEffectId.Move);
            }
        }

        if(skill_show.attack_effect != null && !BattleDisplayManager.IS_SIMULATOR)
        {
            if(!BattleSceneUtil.IsEffectAssetDownloaded(skill_show.attack_effect.fileName))
            {
                if(!cloned)
                {
                    cloned = true;
                    skill_show = skill_show.Clone();
                }
                skill_show.attack_effect = SkillShowModel.GetDefaultEffectInfoById(EnumDefaultSkillEffectId.Attack);
            }
        }

        if(skill_show.bulletList != null)
        {
            for(int l = 0, l_count = skill_show.bulletList.Count; l < l_count; ++l)
            {
                List<ShootBulletInfo> b_list = skill_show.bulletList[l];
                if(b_list != null)
                {
                    for(int b_index = 0, b_count = b_list.Count; b_index < b_count; ++b_index)
                    {
                        ShootBulletInfo b_info = b_list[b_index];
                        Bullet b = b_info.bullet;
                        if(b.effect != null && !BattleDisplayManager.IS_SIMULATOR)
                        {
                            if(!BattleSceneUtil.IsEffectAssetDownloaded(b.effect.fileName))
                            {
                                if(!cloned)
                                {
                                    cloned = true;
                                    skill_show = skill_show.Clone();
                                }
                                skill_show.bulletList[l][b_index].bullet.effect = b.move_dest == BulletMoveDest.ENEMY_CAMP_CENTER ? 
                                    SkillShowModel.GetDefaultEffectInfoById(EnumDefaultSkillEffectId.BulletRange) :
                                    SkillShowModel.GetDefaultEffectInfoById(EnumDefaultSkillEffectId.BulletSingle);
                            }
                        }
                    }
                }
            }
        }

        if(skill_show.play_attack_effect_info_list != null)
        {
            for(int ii = 0, ii_count = skill_show.play_attack_effect_info_list.Count; ii < ii_count; ++ii)
            {
                var play_attack_effect = skill_show.play_attack_effect_info_list[ii];
                if(play_attack_effect.attack_effect_info != null && play_attack_effect.attack_effect_info.effect != null && !BattleDisplayManager.IS_SIMULATOR)
                {
                    if(!BattleSceneUtil.IsEffectAssetDownloaded(play_attack_effect.attack_effect_info.effect.fileName))
                    {
                        if(!cloned)
                        {
                            cloned = true;
                            skill_show = skill_show.Clone();
                        }
                        skill_show.play_attack_effect_info_list[ii].attack_effect_info.effect = play_attack_effect.attack_effect_info.target == 2 ?
                            SkillShowModel.GetDefaultEffectInfoById(EnumDefaultSkillEffectId.HitRange) :
                            SkillShowModel.GetDefaultEffectInfoById(EnumDefaultSkillEffectId.HitSingle);
                    }
                }
            }
        }

    }
}
