/*
 * Resolves one selected skill into a full chain of attacks and records the result for playback.
 * Run resets the actor's speed progress and starts the skill's cooldown. CalculateNormalSkill then
 * drains a queue seeded with the normal attack, sending each of the entry's skill segments to
 * Damage, Cure, Resurgence or Conjure by damage type. Those handlers pick targets with the two
 * filter methods, fire effect triggers, change HP and buffs, and register follow-ups (combo,
 * append, hit-back, revenge, team, resurgence) in m_atk_seq_map. After the normal attack,
 * JudgeDead and GenAttackSequence turn those registrations into new queue entries. Display records
 * gathered in m_display_attack_list go to the manager as a wait event, and Resume later moves to
 * "battle_end".
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BattleStateBattlePlay : BattleStateBase
{
    /// <summary>
    /// Gives this state its shared random source (manager.Random), the wait-event notification and
    /// state switching.
    /// </summary>
    private BattleStateManager manager;

    /// <summary>
    /// Set by Run and read by every calculation step; holds the camps, dead_list, buff_display and
    /// the dizzy counter shared with effect code.
    /// </summary>
    private BSMDungeonInfo m_dungeon_info;
    /// <summary>
    /// Captured from dungeon_info.cur_level_info in Run, so it is the same object the code
    /// elsewhere reaches as m_dungeon_info.cur_level_info.
    /// </summary>
    private BSMLevelInfo m_levelInfo;

    /// <summary>
    /// Display group counter for the current chain. The normal attack uses 0, and GenAttackSequence
    /// raises it three times. Team attacks share group 0, combo and append attacks get 1, the
    /// hit-back family gets 2 and passive resurgence gets 3.
    /// </summary>
    private int m_display_order;
    /// <summary>
    /// Set once a kill has fired KillEnemy effects, so a queue entry that kills several cards
    /// triggers them only once; reset for each entry.
    /// </summary>
    private bool m_kill_enemy;
    /// <summary>
    /// Sum of received damage over all segments of the current queue entry; passed to
    /// HandleBuffOnSufferDamage when JudgeDead finds a kill or a survivor.
    /// </summary>
    private int m_total_damage;

    /// <summary>
    /// Playback output with one BDAttack per display group. The same list instance is placed in the
    /// display table, and Run clears it before each new calculation.
    /// </summary>
    private List<BDAttack> m_display_attack_list = new List<BDAttack>();
    /// <summary>
    /// Current display records: the per-entry, per-segment and per-target objects are replaced as
    /// the loops advance, and handlers write into whichever is current, so they must only be used
    /// inside the matching loop.
    /// </summary>
    private BDOneCardAttack m_display_one_card_attack = new BDOneCardAttack();
    private BDAttackSegment m_display_one_card_attack_segment = new BDAttackSegment();
    private BDAttack1v1 m_display_attack_1v1 = new BDAttack1v1();

    /// <summary>
    /// One queued action: who acts, on whom, with which skill, as which attack kind, and in which
    /// display group it is played.
    /// </summary>
    public struct AtkOnSkill
    {
        public BSMCard attacker;
        public BSMCard target;
        public BSMSkill skill;
        public EnumBSMAttackType atk_type;
        public int display_order;
    }

    /// <summary>
    /// A per-target result of target filtering. skill_seg is a fresh segment that carries only the
    /// effects reaching this target.
    /// </summary>
    public struct AtkOnSkillSegment
    {
        public BSMCard attacker;
        public BSMCard target;
        public BSMSkillSegment skill_seg;
        /// <summary>
        /// True when the target came from the segment's own damage target list, false when only an
        /// effect reached it; Resurgence heals only entries where this is true.
        /// </summary>
        public bool have_skill_damage;
    }

    /// <summary>
    /// FIFO queue: entries are taken from index 0 and follow-ups are appended at the end, so the
    /// chain runs in the order GenAttackSequence adds them.
    /// </summary>
    private List<AtkOnSkill> m_atk_sequence = new List<AtkOnSkill>();
    /// <summary>
    /// Keyed by (int)EnumBSMAttackType; each list holds the cards that asked for that follow-up
    /// during the current entry. AddAttackSequence keeps one entry per card id, and the map is
    /// cleared at the start of every entry.
    /// </summary>
    private Dictionary<int, List<BSMCard>> m_atk_seq_map = new Dictionary<int, List<BSMCard>>();
    /// <summary>
    /// Distinct cards hit by Damage during the current entry; after all segments their buffs get
    /// OnAttackEnd and their multiple-hit-back flag is checked.
    /// </summary>
    private List<BSMCard> m_attacked_card_list = new List<BSMCard>();

    /// <summary>
    /// Working copy of the current skill's segments. Both the entry setup and AddExtraSkillSegment
    /// append repeats of element 0 to it while it is being iterated.
    /// </summary>
    private List<BSMSkillSegment> m_normal_skill = new List<BSMSkillSegment>();

    public BattleStateBattlePlay(BattleStateManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Entry point for the play phase: prepares round state, computes the whole chain at once, then
    /// hands the result to the display side and waits for Resume.
    /// </summary>
    public override void Run(BSMDungeonInfo dungeon_info)
    {
        m_dungeon_info = dungeon_info;
        m_levelInfo = dungeon_info.cur_level_info;
        // The actor's speed progress starts again from zero once it acts.
        m_levelInfo.cur_round_info.attacker.battle_info.current_speed_progress = 0;
        m_display_attack_list.Clear();

        #region 技能带CD
        // A max_cd of zero or less means the skill has no cooldown; otherwise using it sets the
        // current cooldown to the full value.
        if (m_levelInfo.cur_round_info.selected_skill.max_cd > 0)
        {
            m_levelInfo.cur_round_info.selected_skill.cur_cd =
                m_levelInfo.cur_round_info.selected_skill.max_cd;
        }
        #endregion

        // The whole chain, including every follow-up, is resolved here before anything is shown.
        CalculateNormalSkill();

        // Builds the table with the state tag and the filled attack list; the manager then waits
        // on this event until Resume is called.
        Hashtable display_param = CreateDisplayParam(dungeon_info);
        manager.NotifyHandleWaitEvent(display_param);
    }

    /// <summary>
    /// The parameter is ignored; once playback has finished, the state machine always moves to
    /// "battle_end" with the same dungeon info.
    /// </summary>
    public override void Resume(Hashtable param)
    {
        manager.SetState("battle_end", m_dungeon_info);
    }

    #region Calculate   
    /// <summary>
    /// Main loop: seeds the queue with the round's normal attack and processes entries until none
    /// remain. Each entry resets the per-entry state, attaches a display record to a display group,
    /// runs every segment through the handler for its damage type, then closes the entry.
    /// Follow-ups are turned into new entries only after the NormalAtk entry; registrations made
    /// while later entries run are cleared when the next entry starts.
    /// </summary>
    private void CalculateNormalSkill()
    {
        m_display_order = 0;
        m_atk_sequence.Clear();
        // A struct local, so every field must be assigned before it is added, as C# definite
        // assignment requires.
        AtkOnSkill atk_seq;
        atk_seq.atk_type = EnumBSMAttackType.NormalAtk;
        atk_seq.attacker = m_dungeon_info.cur_level_info.cur_round_info.attacker;
        atk_seq.target = m_dungeon_info.cur_level_info.cur_round_info.selected_target;
        atk_seq.skill = m_dungeon_info.cur_level_info.cur_round_info.selected_skill;
        atk_seq.display_order = m_display_order;
        m_atk_sequence.Add(atk_seq);

        // The loop ends when the queue is empty; GenAttackSequence is the only place that adds
        // entries, and it runs only after the NormalAtk entry.
        while (m_atk_sequence.Count > 0)
        {
            AtkOnSkill one_atk_seq = m_atk_sequence[0];
            m_atk_sequence.RemoveAt(0);

            // Per-entry scratch state: follow-up registrations, attacked cards, the kill flag and
            // the damage total must not leak into the next entry.
            m_atk_seq_map.Clear();
            m_attacked_card_list.Clear();
            m_kill_enemy = false;
            m_total_damage = 0;

            // Each queue entry gets its own display record, filled with segment records by the
            // loop below.
            m_display_one_card_attack = new BDOneCardAttack();
            m_display_one_card_attack.attacker = one_atk_seq.attacker;
            m_display_one_card_attack.target = one_atk_seq.target;
            m_display_one_card_attack.used_skill = one_atk_seq.skill;
            m_display_one_card_attack.attack_type = one_atk_seq.atk_type;
            // Entries with the same display_order are played together. Example: the normal attack
            // (order 0) creates group 0, a team attack queued with order 0 joins that group, and a
            // combo with order 1 opens a new group.
            if (m_display_attack_list.Count > 0 &&
                one_atk_seq.display_order == m_display_attack_list[m_display_attack_list.Count - 1].display_order)
            {
                m_display_attack_list[m_display_attack_list.Count - 1].card_attack_list.Add(m_display_one_card_attack);
            }
            else
            {
                BDAttack attack = new BDAttack();
                attack.display_order = one_atk_seq.display_order;
                attack.card_attack_list.Add(m_display_one_card_attack);
                m_display_attack_list.Add(attack);
            }

            BSMCard attacker = one_atk_seq.attacker;
            BSMCard target = one_atk_seq.target;
            BSMSkill skill = one_atk_seq.skill;

            // Publishes the acting card, target and skill on the round info; JudgeDead reads
            // cur_used_skill from there for kill and not-kill effects.
            m_dungeon_info.cur_level_info.cur_round_info.cur_attacker = attacker;
            m_dungeon_info.cur_level_info.cur_round_info.cur_target = target;
            m_dungeon_info.cur_level_info.cur_round_info.cur_used_skill = skill;

            // Ids of cards damaged in this entry; JudgeDead fires NotKillEnemy only when one of
            // these survives.
            HashSet<int> attacked_card_id_dict = new HashSet<int>();

            #region 复制技能
            // A new list each entry, so appended copies never reach the skill's own normal_skill
            // list.
            m_normal_skill = new List<BSMSkillSegment>();
            m_normal_skill.AddRange(skill.normal_skill);
            // Round-level extra segments repeat the first segment. Example: segments [A, B] with a
            // value of 2 run as A, B, A, A. When the value is positive, the skill needs at least
            // one segment, because element 0 is read.
            int extra_seg = attacker.battle_info.round_buff_impact.new_added_skill_segments;
            for (int i = 0; i < extra_seg; i++)
            {
                m_normal_skill.Add(m_normal_skill[0]);
            }
            #endregion

            // Count is read again on every pass because AddExtraSkillSegment can append segments
            // while this loop runs.
            for (int i = 0; i < m_normal_skill.Count; ++i)
            {
                BSMSkillSegment skill_segment = m_normal_skill[i];
                EnumBSMDamageType damage_type = skill_segment.skill_damage.damage_type;

                // The segment record is attached before the handler runs, so the handler adds its
                // per-target records and buff display to it.
                m_display_one_card_attack_segment = new BDAttackSegment();
                m_display_one_card_attack.attack_segment_list.Add(m_display_one_card_attack_segment);

                // Dispatch by damage type; a type matched by none of these branches leaves an
                // empty segment record.
                if (damage_type == EnumBSMDamageType.Attack)
                {
                    Damage(attacker, skill, skill_segment, one_atk_seq.atk_type, attacked_card_id_dict);
                }
                else if (damage_type == EnumBSMDamageType.Cure)
                {
                    Cure(attacker, skill, skill_segment);
                }
                else if (damage_type == EnumBSMDamageType.Resurgence)
                {
                    // Resurgence receives the entry's target because that card is the one brought
                    // back from dead_list.
                    Resurgence(attacker, target, skill, skill_segment);
                }
                else if (damage_type == EnumBSMDamageType.None)
                {
                    Conjure(attacker, skill_segment);
                }
            }

            #region 修改triggernum
            // Runs once per entry after all segments. Each card hit in this entry gets OnAttackEnd
            // on every buff, and its multiple-hit-back flag is consumed.
            for (int i = 0, szI = m_attacked_card_list.Count; i < szI; ++i)
            {
                BSMCard card = m_attacked_card_list[i];
                for (int j = 0, szJ = card.battle_info.buff_list.Count; j < szJ; ++j)
                {
                    Hashtable attack_params = new Hashtable();
                    card.battle_info.buff_list[j].OnAttackEnd(attack_params);
                }

                // The flag is cleared as soon as it is read, so one entry registers at most one
                // such hit back per card.
                if (card.battle_info.round_buff_impact.need_hit_back_after_attacked_multiple)
                {
                    card.battle_info.round_buff_impact.need_hit_back_after_attacked_multiple = false;
                    AddAttackSequence(EnumBSMAttackType.AtkBackAfterAttackedMutiple, card);
                }
            }
            #endregion

            //生命监测，击杀判断
            if (one_atk_seq.atk_type == EnumBSMAttackType.NormalAtk)
            {
                // Deaths are judged, and follow-ups generated, only after the entry that started
                // the chain. The true flag enables kill and not-kill triggers and a second,
                // trigger-free judging pass.
                JudgeDead(attacker, attacked_card_id_dict, true);
                // Turns registrations made during this entry into queue entries with their display
                // groups.
                GenAttackSequence(attacker, target, skill);
            }

            if (one_atk_seq.atk_type == EnumBSMAttackType.TeamAtk)
            {
                // After an assisting team attack, BSMUtil.UpdateAttackerCharacterSkillCD is called
                // for the assisting card, with whether that card is currently controlled.
                BSMUtil.UpdateAttackerCharacterSkillCD(attacker, BSMUtil.JudgeCardControlled(attacker));
            }

            //显示攻击的额外信息
            m_display_one_card_attack.buff_display = m_dungeon_info.buff_display;
            // The entry-level buff display is attached to this entry's record before the shared
            // one is cleared for the next entry.
            BSMUtil.ClearTempBuffDisplay(ref m_dungeon_info.buff_display);
        }
    }
    #endregion

    #region Damage
    /// <summary>
    /// 攻击
    /// </summary>
    private void Damage(BSMCard attacker
                      , BSMSkill skill
                      , BSMSkillSegment skill_segment
                      , EnumBSMAttackType atk_type
                      , HashSet<int> attacked_card_id_dict)
    {
        // Handles one damaging segment in five passes. It rolls the hit outcome for each damage
        // target and fires Immediate attacked passives. It then fires Immediate effects on every
        // affected card and balances HP. Next it computes and applies damage while registering
        // follow-ups, and after that fires Delay effects. Last it commits per-card HP and energy,
        // extra segments and segment-end buffs. The dizzy counter is zeroed at the start and end
        // so AddAttackBarByDizzyCount only sees this segment's count.
        m_dungeon_info.dizzy_count_at_skill_seg = 0;

        //选目标
        List<AtkOnSkillSegment> list = FilterSegDamageList(attacker, skill_segment);

        // Damage targets are picked first, then segment-scoped buffs and seg_buff_impact on every
        // card are wiped, so flags left by the previous segment do not affect this one.
        ClearAllCardBuffInSkillSegment(
            m_dungeon_info.cur_level_info.player_list,
            m_dungeon_info.cur_level_info.enemy_list);

        // Outcome and caused-damage maps keyed by target id; every card in the damage list gets an
        // outcome in the first pass, and the caused-damage map is only filled in the damage loop.
        Dictionary<long, EnumBSMAttackEffect> card_atk_effect_map = new Dictionary<long, EnumBSMAttackEffect>();
        Dictionary<long, bool> card_is_cause_damge_map = new Dictionary<long, bool>();

        // First pass over damage targets only: records the id for JudgeDead, fires the target's
        // and its teammates' Immediate attacked passives, and rolls the outcome once.
        for (int i = 0; i < list.Count; ++i)
        {
            AtkOnSkillSegment segment = list[i];
            BSMCard target = segment.target;

            if (!attacked_card_id_dict.Contains(target.base_info.id))
            {
                attacked_card_id_dict.Add(target.base_info.id);
            }

            //Immediate
            TriggerAttacked(target, BSMEffectDurationType.Immediate);
            TriggerTeammateAttacked(target, BSMEffectDurationType.Immediate);

            // Rolled once per target per segment and reused by the effect passes and by
            // CalculateDamage, so triggers and numbers agree.
            EnumBSMAttackEffect atk_effect = CalculateAttackSpecial(attacker, target);

            card_atk_effect_map[target.base_info.id] = atk_effect;
        }

        // Second pass over every affected card, including cards reached only by Immediate effects
        // such as the attacker itself or its allies.
        List<AtkOnSkillSegment> list_with_other = FilterSegAllList(attacker, skill_segment, BSMEffectDurationType.Immediate);
        for (int i = 0; i < list_with_other.Count; ++i)
        {
            AtkOnSkillSegment segment = list_with_other[i];
            BSMCard target = segment.target;

            bool is_critical_strike = false;
            bool is_no_hit = false;
            bool is_cause_damage = false;
            bool is_attacked = false;

            // The caused-damage map is still empty here, so is_cause_damage is always false in
            // this pass; only the Delay pass sees real values.
            GetAttackEffectParams(card_atk_effect_map, card_is_cause_damge_map,
                                  target,
                                  out is_critical_strike, out is_no_hit, out is_cause_damage, out is_attacked);

            // On a critical, the attacker's CriticalStrikesHappend effects fire toward the card,
            // the card's own CriticalHitted passives fire only if it was actually hit, and the
            // attacker's buffs get OnCriticalStrike.
            if (is_critical_strike)
            {
                TriggerCriticalHit(segment.attacker, target, segment.skill_seg.effect_list);
                if (is_attacked)
                {
                    TriggerCriticalHitted(target, BSMEffectDurationType.Immediate);
                }

                HandleBuffOnCriticalStrike(attacker, target);
            }

            // Attack-condition effects fire on damaged cards and also on the attacker's own entry,
            // so self-targeted effects still trigger though the attacker is never in the damage
            // list.
            if (is_attacked || segment.attacker.base_info.id == target.base_info.id)
            {
                TriggerAttack(segment.attacker, target, segment.skill_seg.effect_list);
            }

            if (is_attacked && !is_critical_strike)
            {
                TriggerNotCriticalHitted(target, BSMEffectDurationType.Immediate);
            }

            // SkillUsed effects fire for every affected card, with the miss flag passed along.
            TriggerSkillUsed(segment.attacker, target, segment.skill_seg.effect_list, is_no_hit);
        }

        //blance hp
        BalanceHP();

        //计算伤害
        for (int i = 0; i < list.Count; ++i)
        {
            // Damage loop over the same list as the first pass, so every target here has an entry
            // in card_atk_effect_map and the indexer below finds it.
            AtkOnSkillSegment segment = list[i];
            BSMCard target = segment.target;

            EnumBSMAttackEffect atk_special = card_atk_effect_map[target.base_info.id];

            // One per-target display record for each damage target in this segment.
            m_display_attack_1v1 = new BDAttack1v1();
            m_display_one_card_attack_segment.one2one_attack_list.Add(m_display_attack_1v1);
            m_display_attack_1v1.target = segment.target;
            m_display_attack_1v1.attack_effect = atk_special;
            m_display_attack_1v1.damage_type = skill_segment.skill_damage.damage_type;

            int damage = CalculateDamage(attacker,
                                         target,
                                         skill,
                                         skill_segment,
                                         atk_special,
                                         atk_type);

            // The roll is applied with DoDamage; the amount actually received feeds the display,
            // the entry's total and the caused-damage map.
            DamageResult dmg_res = BSMUtil.DoDamage(attacker, target, damage, true);

            bool has_cause_damage = dmg_res.is_cause_damage;
            m_total_damage += dmg_res.received_damage;

            #region 受击损血
            // Self damage is a share of the rolled damage: floor(damage / 10000 × value). Example:
            // damage 2000 with a value of 1500 gives 300. This is capped one below the attacker's
            // current HP so it cannot kill, and floored at zero; with 250 HP, 300 becomes 249.
            if (attacker.battle_info.seg_buff_impact.suffer_self_damage > 0)
            {
                int suffer_self_damage = BSMUtil.FloorToInt(damage / 10000.0 * attacker.battle_info.seg_buff_impact.suffer_self_damage);
                if (suffer_self_damage >= BSMUtil.TotalCurrentHP(attacker))
                {
                    suffer_self_damage = BSMUtil.TotalCurrentHP(attacker) - 1;
                }
                if (suffer_self_damage < 0)
                {
                    suffer_self_damage = 0;
                }
                DamageResult self_dmg = BSMUtil.DoDamage(attacker, attacker, suffer_self_damage, false);
                if (self_dmg.received_damage > 0)
                {
                    BSMUtil.AddTakeEffectBuffDisplay(m_dungeon_info.buff_display, attacker,
                                                 EnumBSMBuffType.BSMBuffTypeSufferDamageButLessThanCurHP,
                                                 self_dmg.received_damage);
                }
            }
            #endregion

            // Damage is stored negative for display, while Cure and Resurgence store healing as a
            // positive value.
            m_display_attack_1v1.damage = -dmg_res.received_damage;
            // Filled here so the Delay pass can fire TakeDamage effects only on targets that
            // really took damage.
            card_is_cause_damge_map[target.base_info.id] = has_cause_damage;

            // Buffs on the attacker, the target and the target's teammates react to this hit.
            HandleBuffOnAttack(attacker, target);

            AddAttackedCard(target);

            // Checked once per target hit, but AddAttackSequence keeps one registration per card,
            // so hitting three targets still queues one combo.
            if (attacker.battle_info.seg_buff_impact.need_continue_attack ||
                attacker.battle_info.round_buff_impact.need_continue_attack)
            {
                AddAttackSequence(EnumBSMAttackType.ComboAtk, attacker);
            }

            if (attacker.battle_info.seg_buff_impact.need_append_attack ||
                attacker.battle_info.round_buff_impact.need_append_attack)
            {
                AddAttackSequence(EnumBSMAttackType.AppendAtk, attacker);
            }

            // Every card in the target's camp, including the target, can register a hit back,
            // since seg or round flags may be set on allies.
            List<BSMCard> target_all = BSMUtil.GetOneselfCampList(target, m_dungeon_info.cur_level_info.player_list, m_dungeon_info.cur_level_info.enemy_list);

            for (int k = 0; k < target_all.Count; ++k)
            {
                if (target_all[k].battle_info.seg_buff_impact.need_hit_back ||
                    target_all[k].battle_info.round_buff_impact.need_hit_back)
                {
                    AddAttackSequence(EnumBSMAttackType.AtkBack, target_all[k]);
                }

				if(target_all[k].battle_info.seg_buff_impact.need_hit_back_with_skill2 ||
					target_all[k].battle_info.round_buff_impact.need_hit_back_with_skill2)
				{
					AddAttackSequence(EnumBSMAttackType.AtkBackWithSkill2, target_all[k]);
				}

                // The before-dead hit back is a one-shot round flag, cleared on registration so it
                // cannot be queued twice.
                if (target_all[k].battle_info.round_buff_impact.need_hit_back_before_dead)
                {
                    target_all[k].battle_info.round_buff_impact.need_hit_back_before_dead = false;
                    AddAttackSequence(EnumBSMAttackType.AtkBackBeforeDead, target_all[k]);
                }
            }

            // Picks up to cooperate_hit_num random friends on each target hit; repeated picks of
            // the same card are dropped by AddAttackSequence.
            if (attacker.battle_info.seg_buff_impact.need_cooperate_hit)
            {
                List<BSMCard> team_card = GetRandomTeamCardList(attacker, 
                                                                attacker.battle_info.seg_buff_impact.cooperate_hit_num);
                for (int k = 0; k < team_card.Count; ++k)
                {
                    AddAttackSequence(EnumBSMAttackType.TeamAtk, team_card[k]);
                }
            }
        }

        #region Delay
        // Delay pass: runs after damage, so the caused-damage map is filled and TakeDamage effects
        // can fire. Attacked passives fire only for hit cards, while teammate-attacked passives
        // fire for every affected card.
        List<AtkOnSkillSegment> delay_list_with_other = FilterSegAllList(attacker, skill_segment, BSMEffectDurationType.Delay);
        for (int i = 0; i < delay_list_with_other.Count; ++i)
        {
            AtkOnSkillSegment segment = delay_list_with_other[i];

            BSMCard target = segment.target;

            bool is_critical_strike = false;
            bool is_no_hit = false;
            bool is_attacked = false;
            bool has_cause_damage = false;

            GetAttackEffectParams(card_atk_effect_map, card_is_cause_damge_map,
                                  target,
                                  out is_critical_strike, out is_no_hit, out has_cause_damage, out is_attacked);

            if (is_critical_strike)
            {
                TriggerCriticalHit(segment.attacker, target, segment.skill_seg.effect_list);

                if (is_attacked)
                {
                    TriggerCriticalHitted(target, BSMEffectDurationType.Delay);
                }
            }

            if (is_attacked && !is_critical_strike)
            {
                TriggerNotCriticalHitted(target, BSMEffectDurationType.Delay);
            }

            if (has_cause_damage)
            {
                TriggerCauseDamage(segment.attacker, target, segment.skill_seg.effect_list, is_no_hit);
            }
            TriggerSkillUsed(segment.attacker, target, segment.skill_seg.effect_list, is_no_hit);

            if (is_attacked)
            {
                TriggerAttacked(target, BSMEffectDurationType.Delay);
            }
            TriggerTeammateAttacked(target, BSMEffectDurationType.Delay);

            if (is_attacked || segment.attacker.base_info.id == target.base_info.id)
            {
                TriggerAttack(segment.attacker, target, segment.skill_seg.effect_list);
            }
        }
        #endregion

        // Applies the HP and energy changes that effects stored in seg_buff_impact during this
        // segment.
        UpdateCardProperty();

        AddAttackBarByDizzyCount(attacker);

        // These three steps read seg_buff_impact and segment buffs, so they must run before the
        // clear below wipes them.
        AddExtraSkillSegment(attacker);

        HandleBuffOnSkillSegmentEnd();

        ClearAllCardBuffInSkillSegment(
            m_dungeon_info.cur_level_info.player_list,
            m_dungeon_info.cur_level_info.enemy_list);

        m_dungeon_info.dizzy_count_at_skill_seg = 0;

        // The segment's buff display is attached to its record before the shared display is
        // cleared.
        m_display_one_card_attack_segment.buff_display = m_dungeon_info.buff_display;
        BSMUtil.ClearTempBuffDisplay(ref m_dungeon_info.buff_display);
    }
    #endregion

    #region Cure
    /// <summary>
    /// Handles one healing segment: Immediate SkillUsed effects, HP balancing, then a heal on each
    /// damage target, then Delay effects and the same segment close as Damage. Unlike Damage,
    /// targets for healing are picked after the Immediate effects run, and the dizzy counter is not
    /// touched.
    /// </summary>
    private void Cure(BSMCard attacker, BSMSkill skill, BSMSkillSegment skill_segment)
    {
        ClearAllCardBuffInSkillSegment(
            m_dungeon_info.cur_level_info.player_list,
            m_dungeon_info.cur_level_info.enemy_list);

        // With no hit roll, effects only use the SkillUsed condition and always pass the default
        // no-miss flag.
        List<AtkOnSkillSegment> list_with_other = FilterSegAllList(attacker, skill_segment, BSMEffectDurationType.Immediate);
        for (int i = 0; i < list_with_other.Count; ++i)
        {
            AtkOnSkillSegment segment = list_with_other[i];
            BSMCard target = segment.target;

            TriggerSkillUsed(segment.attacker, target, segment.skill_seg.effect_list);
        }

        #region blance hp
        BalanceHP();
        #endregion

        #region 计算治疗
        // Healing targets are resolved here, after Immediate effects and balancing, from the
        // segment's damage target type.
        List<AtkOnSkillSegment> list = FilterSegDamageList(attacker, skill_segment);

        for (int i = 0; i < list.Count; ++i)
        {
            AtkOnSkillSegment segment = list[i];
            BSMCard target = segment.target;

            m_display_attack_1v1 = new BDAttack1v1();
            m_display_one_card_attack_segment.one2one_attack_list.Add(m_display_attack_1v1);
            m_display_attack_1v1.target = segment.target;
            m_display_attack_1v1.damage_type = skill_segment.skill_damage.damage_type;

            int cure = BSMUtil.CalculateCure(attacker,
                                               target,
                                               skill,
                                               skill_segment);
            // TakeCure refuses to heal when healing is forbidden; the display then shows 0 instead
            // of the computed amount.
            TakeCure(target, cure);
            if (target.battle_info.round_buff_impact.is_forbidon_heal)
            {
                m_display_attack_1v1.damage = 0;
                continue;
            }
            m_display_attack_1v1.damage = cure;
        }
        #endregion

        #region Delay
        // Delay effects fire after healing has been applied.
        List<AtkOnSkillSegment> delay_list_with_other = FilterSegAllList(attacker, skill_segment, BSMEffectDurationType.Delay);
        for (int i = 0; i < delay_list_with_other.Count; ++i)
        {
            AtkOnSkillSegment segment = delay_list_with_other[i];
            BSMCard target = segment.target;

            TriggerSkillUsed(segment.attacker, target, segment.skill_seg.effect_list);
        }
        #endregion

        UpdateCardProperty();

        AddExtraSkillSegment(attacker);

        HandleBuffOnSkillSegmentEnd();

        ClearAllCardBuffInSkillSegment(
            m_dungeon_info.cur_level_info.player_list,
            m_dungeon_info.cur_level_info.enemy_list);

        m_display_one_card_attack_segment.buff_display = m_dungeon_info.buff_display;
        BSMUtil.ClearTempBuffDisplay(ref m_dungeon_info.buff_display);
    }
    #endregion

    #region Resurgence
    /// <summary>
    /// Brings the entry's target back from dead_list if it is there, then applies the segment like
    /// Conjure, and heals only the cards from the damage target list. If the target is not in
    /// dead_list, nothing is revived but effects and healing still run.
    /// </summary>
    private void Resurgence(BSMCard attacker, BSMCard target, BSMSkill skill, BSMSkillSegment skill_segment)
    {
        // Finds the target by id; the first match is re-added to its camp list, removed from
        // dead_list, marked alive, and its passive buffs are added again.
        for (int i = 0; i < m_dungeon_info.dead_list.Count; ++i)
        {
            if (m_dungeon_info.dead_list[i].base_info.id == target.base_info.id)
            {
                if (target.battle_info.is_player)
                {
                    m_levelInfo.player_list.Add(target);
                }
                else
                {
                    m_levelInfo.enemy_list.Add(target);
                }
                m_dungeon_info.dead_list.RemoveAt(i);

                target.battle_info.is_dead = false;
                BSMUtil.AddAllPssiveBuffByGiver(target);
                break;
            }
        }

        #region Immediate
        // Targets are chosen after the revive, so the revived card can be selected. All durations
        // are handled in one pass.
        List<AtkOnSkillSegment> list = FilterSegAllList(attacker, skill_segment, BSMEffectDurationType.All);

        ClearAllCardBuffInSkillSegment(
            m_dungeon_info.cur_level_info.player_list,
            m_dungeon_info.cur_level_info.enemy_list);

        for (int i = 0; i < list.Count; ++i)
        {
            AtkOnSkillSegment segment = list[i];
            BSMCard target1 = segment.target;

            TriggerSkillUsed(segment.attacker, target1, segment.skill_seg.effect_list);

            // Only cards from the segment's own damage target list are healed and shown;
            // effect-only targets just receive SkillUsed effects.
            if (segment.have_skill_damage)
            {
                m_display_attack_1v1 = new BDAttack1v1();
                m_display_one_card_attack_segment.one2one_attack_list.Add(m_display_attack_1v1);
                m_display_attack_1v1.target = segment.target;
                m_display_attack_1v1.damage_type = skill_segment.skill_damage.damage_type;

                int cure = BSMUtil.CalculateCure(attacker,
                                                   target1,
                                                   skill,
                                                   skill_segment);
                TakeCure(target1, cure);
                m_display_attack_1v1.damage = cure;
            }
        }
        #endregion

        // Here card properties are committed before HP balancing, the reverse of the order used by
        // Damage, Cure and Conjure.
        UpdateCardProperty();

        BalanceHP();

        AddExtraSkillSegment(attacker);

        HandleBuffOnSkillSegmentEnd();

        ClearAllCardBuffInSkillSegment(
            m_dungeon_info.cur_level_info.player_list,
            m_dungeon_info.cur_level_info.enemy_list);

        m_display_one_card_attack_segment.buff_display = m_dungeon_info.buff_display;
        BSMUtil.ClearTempBuffDisplay(ref m_dungeon_info.buff_display);
    }
    #endregion

    #region Conjure
    /// <summary>
    /// Handles a segment with no damage: every affected card gets a display record and SkillUsed
    /// effects for all durations at once. It then commits card properties, balances HP and adds
    /// attack bar by dizzy count.
    /// </summary>
    private void Conjure(BSMCard attacker, BSMSkillSegment skill_segment)
    {
        m_dungeon_info.dizzy_count_at_skill_seg = 0;

        List<AtkOnSkillSegment> list = FilterSegAllList(attacker, skill_segment, BSMEffectDurationType.All);

        ClearAllCardBuffInSkillSegment(
            m_dungeon_info.cur_level_info.player_list,
            m_dungeon_info.cur_level_info.enemy_list);

        for (int i = 0; i < list.Count; ++i)
        {
            AtkOnSkillSegment segment = list[i];
            BSMCard target = segment.target;

            // The record carries a target and damage type but no amount, since this segment type
            // deals none.
            m_display_attack_1v1 = new BDAttack1v1();
            m_display_one_card_attack_segment.one2one_attack_list.Add(m_display_attack_1v1);
            m_display_attack_1v1.target = segment.target;
            m_display_attack_1v1.damage_type = skill_segment.skill_damage.damage_type;

            TriggerSkillUsed(segment.attacker, target, segment.skill_seg.effect_list);
        }

        UpdateCardProperty();

        #region blance hp
        BalanceHP();
        #endregion

        AddAttackBarByDizzyCount(attacker);

        AddExtraSkillSegment(attacker);

        HandleBuffOnSkillSegmentEnd();

        ClearAllCardBuffInSkillSegment(
            m_dungeon_info.cur_level_info.player_list,
            m_dungeon_info.cur_level_info.enemy_list);

        // Reset so the next segment's dizzy count starts from zero.
        m_dungeon_info.dizzy_count_at_skill_seg = 0;

        m_display_one_card_attack_segment.buff_display = m_dungeon_info.buff_display;
        BSMUtil.ClearTempBuffDisplay(ref m_dungeon_info.buff_display);
    }
    #endregion

    #region Filter Target
    //过滤出所有的目标
    private List<AtkOnSkillSegment> FilterSegAllList(BSMCard attacker,
                                                     BSMSkillSegment skill_segment,
                                                     BSMEffectDurationType dur_type)
    {
        // Builds one entry per affected card. Entries for the segment's damage targets come first;
        // then each effect from the segment, the attacker's rune suit and its passive skills is
        // attached to the cards its target type selects. With a specific duration, effects of
        // other durations are skipped, while All keeps them all. Cards reached only by effects get
        // entries with have_skill_damage false.
        List<AtkOnSkillSegment> list = new List<AtkOnSkillSegment>();

        // Caches resolved targets per target type, so effects sharing a type reuse one selection
        // within this call. Separate calls resolve again, so any random choice made with
        // manager.Random is not shared between calls.
        Dictionary<int, List<BSMCard>> target_type_card_map = new Dictionary<int, List<BSMCard>>();

        List<BSMCard> list_seg = BSMUtil.GetTargetCardList(
                                             attacker, m_dungeon_info,
                                             skill_segment.skill_damage.target_type,
                                             manager.Random, true, null);
        target_type_card_map.Add((int)skill_segment.skill_damage.target_type, list_seg);

        for (int i = 0; i < list_seg.Count; ++i)
        {
            AtkOnSkillSegment atkOnSegment;
            atkOnSegment.attacker = attacker;
            atkOnSegment.target = list_seg[i];
            // The fresh segment shares the original skill_damage, so damage data is common, but
            // effect lists are built per target.
            atkOnSegment.skill_seg = new BSMSkillSegment();
            atkOnSegment.skill_seg.skill_damage = skill_segment.skill_damage;
            atkOnSegment.have_skill_damage = true;
            list.Add(atkOnSegment);
        }

        List<BSMEffect> eff_list = new List<BSMEffect>();
        eff_list.AddRange(skill_segment.effect_list);
        eff_list.AddRange(attacker.battle_info.rune_sult_effect_list);
        eff_list.AddRange(BSMUtil.GetAllPassiveSkillEffectList(attacker));

        for (int i = 0; i < eff_list.Count; ++i)
        {
            BSMEffect eff = eff_list[i];
            // duration_type is stored as an int and compared with the enum cast to int.
            if (dur_type != BSMEffectDurationType.All && eff.duration_type != (int)dur_type)
            {
                continue;
            }

            List<BSMCard> list_eff = null;
            if (!target_type_card_map.ContainsKey((int)eff.target_type))
            {
                list_eff = BSMUtil.GetTargetCardList(attacker, m_dungeon_info,
                                       (EnumBSMTargetType)eff.target_type,
                                       manager.Random, true, eff);
                target_type_card_map.Add((int)eff.target_type, list_eff);

            }
            // Whether just resolved or cached, the list is read back from the map.
            list_eff = target_type_card_map[(int)eff.target_type];
            for (int j = 0; j < list_eff.Count; ++j)
            {
                bool found = false;
                for (int k = 0; k < list.Count; ++k)
                {
                    if (list_eff[j].base_info.id == list[k].target.base_info.id)
                    {
                        // AtkOnSkillSegment is a struct, but skill_seg is a reference, so adding
                        // to the copy returned by the indexer changes the shared segment.
                        list[k].skill_seg.effect_list.Add(eff);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    AtkOnSkillSegment atkOnSegment;
                    atkOnSegment.attacker = attacker;
                    atkOnSegment.target = list_eff[j];
                    atkOnSegment.skill_seg = new BSMSkillSegment();
                    atkOnSegment.skill_seg.effect_list = new List<BSMEffect>();
                    atkOnSegment.skill_seg.effect_list.Add(eff);
                    atkOnSegment.have_skill_damage = false;
                    list.Add(atkOnSegment);
                }
            }
        }

        return list;
    }

    //过滤出有Damage的目标
    private List<AtkOnSkillSegment> FilterSegDamageList(BSMCard attacker,
                                                        BSMSkillSegment skill_segment)
    {
        // Like FilterSegAllList, but it only keeps cards from the segment's damage target list. It
        // attaches the segment's own effects with round_duration 0 to cards already present.
        // Effects never add new cards, and rune suit or passive effects are not included.
        List<AtkOnSkillSegment> list = new List<AtkOnSkillSegment>();

        Dictionary<int, List<BSMCard>> target_type_card_map = new Dictionary<int, List<BSMCard>>();

        List<BSMCard> list_seg = BSMUtil.GetTargetCardList(
                                       attacker, m_dungeon_info,
                                       skill_segment.skill_damage.target_type,
                                       manager.Random, true, null);
        target_type_card_map.Add((int)skill_segment.skill_damage.target_type, list_seg);

        for (int i = 0; i < list_seg.Count; ++i)
        {
            AtkOnSkillSegment atkOnSegment;
            atkOnSegment.attacker = attacker;
            atkOnSegment.target = list_seg[i];
            atkOnSegment.skill_seg = new BSMSkillSegment();
            atkOnSegment.skill_seg.skill_damage = skill_segment.skill_damage;
            atkOnSegment.have_skill_damage = true;
            list.Add(atkOnSegment);
        }

        for (int i = 0; i < skill_segment.effect_list.Count; ++i)
        {
            BSMEffect eff = skill_segment.effect_list[i];
            // Effects that last rounds are left out; only those with round_duration 0 are attached
            // to damage targets.
            if (eff.round_duration != 0)
            {
                continue;
            }

            List<BSMCard> list_eff = null;
            if (!target_type_card_map.ContainsKey((int)eff.target_type))
            {
                list_eff = BSMUtil.GetTargetCardList(attacker, m_dungeon_info,
                                       (EnumBSMTargetType)eff.target_type,
                                       manager.Random, true, eff);
                target_type_card_map.Add((int)eff.target_type, list_eff);

            }
            list_eff = target_type_card_map[(int)eff.target_type];
            // A card selected by an effect but missing from the damage list is ignored.
            for (int j = 0; j < list_eff.Count; ++j)
            {
                for (int k = 0; k < list.Count; ++k)
                {
                    if (list_eff[j].base_info.id == list[k].target.base_info.id)
                    {
                        list[k].skill_seg.effect_list.Add(eff);
                        break;
                    }
                }
            }
        }

        return list;
    }

    #endregion

    /// <summary>
    /// Clears buffs that are not round-based and resets seg_buff_impact on every card in both
    /// camps. It is called before and after each segment so segment flags stay inside one segment.
    /// </summary>
    private void ClearAllCardBuffInSkillSegment(List<BSMCard> player_list,
                                                List<BSMCard> enemy_list)
    {
        for (int i = 0; i < player_list.Count; ++i)
        {
            BSMUtil.ClearNoRoundCardBuff(player_list[i], m_dungeon_info);
            player_list[i].battle_info.seg_buff_impact.Clear();
        }
        for (int i = 0; i < enemy_list.Count; ++i)
        {
            BSMUtil.ClearNoRoundCardBuff(enemy_list[i], m_dungeon_info);
            enemy_list[i].battle_info.seg_buff_impact.Clear();
        }
    }

    //计算普通攻击方式
    #region CalculateAttackType
    private EnumBSMAttackEffect CalculateAttackSpecial(BSMCard attacker, BSMCard target)
    {
        // Rolls the outcome of one hit. The hit rate starts at HundredPercent plus the attacker's
        // round hit_ratio, is lowered when the attacker is countered, and is lowered by a fixed
        // step per level the target is above the attacker. A higher-level attacker gets no bonus.
        // A miss returns NoHit before any critical roll.
        EnumBSMCounterRelation cor_rel = BSMUtil.CompareCounterRelation(attacker, target);
        int atk_hit_rate = BSMBattleConst.HundredPercent + attacker.battle_info.round_buff_impact.hit_ratio;

        if (cor_rel == EnumBSMCounterRelation.Counter)
        {
        }
        else if (cor_rel == EnumBSMCounterRelation.Countered)
        {
            atk_hit_rate -= BSMBattleConst.CounteredAddNoHitRate;
        }
        else
        {
        }

        if (attacker.base_info.lv < target.base_info.lv)
        {
            atk_hit_rate -= (target.base_info.lv - attacker.base_info.lv) * BSMBattleConst.DecreaseHitRateByLevelDiff;
        }

        // A draw above the hit rate misses. manager.Random is shared, so the number of draws here
        // (one on a miss, two normally, three when countering without a critical) shifts every
        // later roll.
        int rand_hit_rate = manager.Random.RandRangeInt(0, BSMBattleConst.HundredPercent);

        if (rand_hit_rate > atk_hit_rate)
        {
            return EnumBSMAttackEffect.NoHit;
        }

        int add_crit_rate = 0;
        if (cor_rel == EnumBSMCounterRelation.Counter)
        {
            add_crit_rate = BSMBattleConst.CounterAddCriticalRate;
        }
        else if (cor_rel == EnumBSMCounterRelation.Countered)
        {
            add_crit_rate = -BSMBattleConst.CounteredDecreaseCriticalRate;
        }

        // The critical rate includes the relation bonus or penalty, minus the target's passive
        // critical resistance from both round and segment impacts.
        int totalCriticalRate = BSMUtil.TotalCriticalRate(attacker) + add_crit_rate
                                - target.battle_info.round_buff_impact.passive_critical_strike_ratio
                                - target.battle_info.seg_buff_impact.passive_critical_strike_ratio;

        // On protected floors, non-player attackers can never crit.
        if (m_dungeon_info.static_info.is_floor_need_protect && !attacker.battle_info.is_player)
        {
            totalCriticalRate = 0;
        }

        int rand_crit_rate = manager.Random.RandRangeInt(0, BSMBattleConst.HundredPercent);

        // A draw equal to the rate still counts as a critical (<=), while the hit check above
        // misses only on a strictly greater draw.
        if (rand_crit_rate <= totalCriticalRate)
        {
            return EnumBSMAttackEffect.Critical;
        }
        else
        {
            // Strong hits need a counter relation and a separate roll, and are only possible when
            // the critical roll failed.
            if (cor_rel == EnumBSMCounterRelation.Counter)
            {
                int add_strong_rate = BSMBattleConst.CounterAddStrongRate;
                int rand_strong_rate = manager.Random.RandRangeInt(0, BSMBattleConst.HundredPercent);
                if (rand_strong_rate <= add_strong_rate)
                {
                    return EnumBSMAttackEffect.Strong;
                }
            }
        }

        return EnumBSMAttackEffect.Normal;
    }
    #endregion

    //处理效果trigger
    #region TriggerEffect
    private void TriggerAttack(
                 BSMCard giver,
                 BSMCard target,
                 List<BSMEffect> effect_list)
    {
        // Applies the given effects that use the Attack condition from giver to target.
        List<BSMEffect> list = BSMUtil.FilterEffectListByCondition(effect_list,
                                            BSMEffectTriggerCondition.Attack);

        BSMUtil.TriggerEffectListToTarget(list, giver, target, manager.Random, m_dungeon_info);
    }

    private void TriggerAttacked(BSMCard attacked_card,
                                 BSMEffectDurationType eff_duration_type)
    {
        // Fires the attacked card's own passive skill and rune suit effects for the Attacked
        // condition and the given duration.
        BSMUtil.TriggerPassiveSkillAndRuneSultEffect(attacked_card,
                                             BSMEffectTriggerCondition.Attacked,
                                             eff_duration_type, manager.Random, m_dungeon_info);
    }

    private void TriggerTeammateAttacked(BSMCard attacked_card,
                               BSMEffectDurationType eff_duration_type)
    {
        // Every card in the attacked card's camp except itself receives its TeammateAttacked
        // passives.
        List<BSMCard> attackTargetCampList = BSMUtil.GetOneselfCampList(attacked_card, m_levelInfo.player_list, m_levelInfo.enemy_list);

        for (int i = 0; i < attackTargetCampList.Count; ++i)
        {
            BSMCard card = attackTargetCampList[i];
            if (card.base_info.id != attacked_card.base_info.id)
            {
                BSMUtil.TriggerPassiveSkillAndRuneSultEffect(card,
                                             BSMEffectTriggerCondition.TeammateAttacked,
                                             eff_duration_type, manager.Random, m_dungeon_info);
            }
        }
    }

    private void TriggerCriticalHit(BSMCard giver,
                                    BSMCard target,
                                    List<BSMEffect> effect_list)
    {
        // Applies the given effects that use the critical-strike condition from giver to target.
        List<BSMEffect> list = BSMUtil.FilterEffectListByCondition(effect_list,
                                            BSMEffectTriggerCondition.CriticalStrikesHappend);
        BSMUtil.TriggerEffectListToTarget(list, giver, target, manager.Random, m_dungeon_info);
    }

    private void TriggerCriticalHitted(BSMCard crit_hitted_card,
                                       BSMEffectDurationType eff_duration_type)
    {
        // Fires the hit card's own passive and rune suit effects for being critically hit.
        BSMUtil.TriggerPassiveSkillAndRuneSultEffect(crit_hitted_card,
                                             BSMEffectTriggerCondition.CriticalHitted,
                                             eff_duration_type, manager.Random, m_dungeon_info);
    }

    private void TriggerNotCriticalHitted(BSMCard card,
                                          BSMEffectDurationType eff_duration_type)
    {
        // Fires the card's passives for a hit that was not critical, using the NotCriticalStrike
        // condition.
        BSMUtil.TriggerPassiveSkillAndRuneSultEffect(card,
                                             BSMEffectTriggerCondition.NotCriticalStrike,
                                             eff_duration_type, manager.Random, m_dungeon_info);
    }

    private void TriggerSkillUsed(
                 BSMCard giver,
                 BSMCard target,
                 List<BSMEffect> effect_list,
                 bool is_no_hit = false)
    {
        // Applies SkillUsed effects from giver to target; callers outside Damage pass no miss
        // flag, so it defaults to false.
        List<BSMEffect> list = BSMUtil.FilterEffectListByCondition(effect_list,
                                            BSMEffectTriggerCondition.SkillUsed);

        BSMUtil.TriggerEffectListToTarget(list, giver, target, manager.Random, m_dungeon_info, is_no_hit);
    }

    private void TriggerCauseDamage(BSMCard giver,
                                    BSMCard target,
                                    List<BSMEffect> effect_list,
                                    bool is_no_hit = false)
    {
        // Applies the given effects that use the TakeDamage condition from giver to target; only
        // the Delay pass of Damage calls it.
        List<BSMEffect> list = BSMUtil.FilterEffectListByCondition(effect_list,
                                        BSMEffectTriggerCondition.TakeDamage);

        BSMUtil.TriggerEffectListToTarget(list, giver, target, manager.Random, m_dungeon_info, is_no_hit);
    }

    public void TriggerKillEnemy(BSMCard killer, BSMSkill skill)
    {
        // Kill effects come from the skill's own segments only, not from the repeated copies in
        // m_normal_skill, so each is gathered once.
        List<BSMEffect> eff_list = new List<BSMEffect>();
        for (int i = 0, szI = skill.normal_skill.Count; i < szI; ++i)
        {
            eff_list.AddRange(skill.normal_skill[i].effect_list);
        }

        List<BSMEffect> list = BSMUtil.FilterEffectListByCondition(eff_list,
                                                                   BSMEffectTriggerCondition.KillEnemy);
        // KillEnemy segment effects are applied to the killer without a target, and then the
        // killer's own passives for the same condition fire.
        BSMUtil.TriggerEffectList(list, killer, manager.Random, m_dungeon_info);

        BSMUtil.TriggerPassiveSkillAndRuneSultEffect(killer, BSMEffectTriggerCondition.KillEnemy,
                                                     BSMEffectDurationType.All, manager.Random, m_dungeon_info);
    }

    /// <summary>
    /// Adds the heal, measures the amount above battle_info.hp, then clamps to that maximum.
    /// Example: max 1000, current 900, heal 250 gives 1150, an overflow of 150, and a clamped 1000;
    /// HandleBuffOnCure receives 150. Returns false, shows a forbid-heal entry and changes nothing
    /// when healing is forbidden.
    /// </summary>
    private bool TakeCure(BSMCard target, int cure)
    {
        if (target.battle_info.round_buff_impact.is_forbidon_heal)
        {
            BSMUtil.AddTakeEffectBuffDisplay(m_dungeon_info.buff_display, target, EnumBSMBuffType.BSMBuffTypeForbidHeal, 
                                             0);
            return false;
        }
        int newHP = 0;

        target.battle_info.current_hp += cure;

        newHP = target.battle_info.current_hp - target.battle_info.hp;
        if (newHP < 0)
            newHP = 0;

        if (target.battle_info.current_hp > target.battle_info.hp)
        {
            target.battle_info.current_hp = target.battle_info.hp;
        }

        BSMUtil.HandleBuffOnCure(target, newHP);
        return true;
    }
    #endregion

    //计算伤害数据
    #region CalculateDamage
    private int CalculateDamage(BSMCard attacker,
                                BSMCard target,
                                BSMSkill skill,
                                BSMSkillSegment skill_segment,
                                EnumBSMAttackEffect atk_special,
                                EnumBSMAttackType atk_type)
    {
        // Base damage is the sum of each damage info's base × factor / HundredPercent; a factor
        // equal to HundredPercent adds the base value once. Modes choose which stat of attacker or
        // target is the base. The sum is then scaled by defense, damage ratios, hit outcome and
        // skill level, spread randomly, and boosted in monster nests.
        double damage_calc = 0;
        for (int i = 0; i < skill_segment.skill_damage.damage_info_list.Count; ++i)
        {
            BSMDamageInfo damageInfo = skill_segment.skill_damage.damage_info_list[i];

            int damage_base = 0;
            int damage_factor = 0;
            switch (damageInfo.damage_calculate_mode)
            {
                case EnumBSMDamageCalculateMode.OneselfAttack:
                    {
                        damage_base = BSMUtil.TotalAtk(attacker);
                        damage_factor = damageInfo.damage_factor;
                        break;
                    }
                case EnumBSMDamageCalculateMode.OneselfDefense:
                    {
                        damage_base = BSMUtil.TotalDefense(attacker);
                        damage_factor = damageInfo.damage_factor;
                        break;
                    }
                case EnumBSMDamageCalculateMode.OneselfMax_HP:
                    {
                        damage_base = BSMUtil.TotalHP(attacker);
                        damage_factor = damageInfo.damage_factor;
                        break;
                    }
                case EnumBSMDamageCalculateMode.OneselfSpeed:
                    {
                        damage_base = BSMUtil.TotalAtk(attacker);
                        // Speed modes use attack as the base, and the factor is the speed times
                        // the configured factor plus a fixed 5000.
                        damage_factor = BSMUtil.TotalSpeed(attacker) * damageInfo.damage_factor + 5000;
                        break;
                    }
                case EnumBSMDamageCalculateMode.OneselfCurrent_HP:
                    {
                        damage_base = BSMUtil.TotalCurrentHP(attacker);
                        damage_factor = damageInfo.damage_factor;
                        break;
                    }
                case EnumBSMDamageCalculateMode.TargetCurrent_HP:
                    {
                        damage_base = BSMUtil.TotalCurrentHP(target);
                        damage_factor = damageInfo.damage_factor;
                        break;
                    }
                case EnumBSMDamageCalculateMode.TargetDefense:
                    {
                        damage_base = BSMUtil.TotalDefense(target);
                        damage_factor = damageInfo.damage_factor;
                        break;
                    }
                case EnumBSMDamageCalculateMode.TargetMaxHP:
                    {
                        damage_base = BSMUtil.TotalHP(target);
                        // In monster nests, a boss's max HP used as a base is capped at
                        // MonsterNestBossHPUpperLimit, so percent-of-max-HP damage is limited
                        // there.
                        if(m_dungeon_info.static_info.dungeon_type == EnumBSMDungeonType.MonsterNest
                           && target.battle_info.is_boss)
                        {
                            if(damage_base > BSMBattleConst.MonsterNestBossHPUpperLimit)
                            {
                                damage_base = BSMBattleConst.MonsterNestBossHPUpperLimit;
                            }
                        }
                        damage_factor = damageInfo.damage_factor;
                        break;
                    }
                case EnumBSMDamageCalculateMode.OneselfLoseHP:
                    {
                        damage_base = BSMUtil.TotalHP(attacker) - BSMUtil.TotalCurrentHP(attacker);
                        damage_factor = damageInfo.damage_factor;
                        break;
                    }
                case EnumBSMDamageCalculateMode.OneselfLoseHPPercent:
                    {
                        damage_base = BSMUtil.TotalAtk(attacker);
                        // The configured factor is scaled by the fraction of HP lost. Example: max
                        // 1000, current 400 gives 0.6, so a factor of 5000 becomes 3000, applied
                        // to attack.
                        double lose_hp_percent = (BSMUtil.TotalHP(attacker) - BSMUtil.TotalCurrentHP(attacker))
                                                * 1.0 / BSMUtil.TotalHP(attacker);
                        damage_factor = BSMUtil.FloorToInt(lose_hp_percent * damageInfo.damage_factor);
                        break;
                    }
                case EnumBSMDamageCalculateMode.TargetSpeed:
                    {
                        damage_base = BSMUtil.TotalAtk(attacker);
                        damage_factor = BSMUtil.TotalSpeed(target) * damageInfo.damage_factor + 5000;
                        break;
                    }
            }
            damage_calc += ((damage_base * 1.0 / BSMBattleConst.HundredPercent) * damage_factor);
        }

        // A segment buff can add a share of the attacker's own defense to the raw damage.
        if (attacker.battle_info.seg_buff_impact.extra_damage_by_defense > 0)
        {
            double extra_damage = BSMUtil.TotalDefense(attacker)*1.0 / BSMBattleConst.HundredPercent *
                               attacker.battle_info.seg_buff_impact.extra_damage_by_defense;
            damage_calc += extra_damage;
        }

        // Only these three hit-back kinds are scaled by HitBackDamageRatio; other follow-ups deal
        // full damage.
        if (atk_type == EnumBSMAttackType.AtkBack || atk_type == EnumBSMAttackType.Revenge 
            || atk_type == EnumBSMAttackType.AtkBackWithSkill2)
        {
            damage_calc *= BSMBattleConst.HitBackDamageRatio;
        }

        int defense = BSMUtil.TotalDefense(target);

        // Monster nest buffs cut non-player defense by a share capped at HundredPercent, so
        // defense never goes below zero from this step.
        if(m_dungeon_info.static_info.dungeon_type == EnumBSMDungeonType.MonsterNest
           && !target.battle_info.is_player && m_dungeon_info.static_info.monster_nest_buff != null)
        {
            int monster_defense_decrease_buff = m_dungeon_info.static_info.monster_nest_buff.monster_defense_decrease_buff;
            if(monster_defense_decrease_buff > BSMBattleConst.HundredPercent)
            {
                monster_defense_decrease_buff = BSMBattleConst.HundredPercent;
            }
            defense = BSMUtil.FloorToInt(defense * (1.0 - monster_defense_decrease_buff * 1.0 / BSMBattleConst.HundredPercent));
         }

        // Each ignore stage keeps (HundredPercent − ratio) / HundredPercent of the current
        // defense, floored. Stages multiply, so two stages that each remove half leave a quarter.
        if (attacker.battle_info.round_buff_impact.ignore_defense_ratio > 0)
        {
            int ignore_defense_ratio = attacker.battle_info.round_buff_impact.ignore_defense_ratio > BSMBattleConst.HundredPercent ?
                                       BSMBattleConst.HundredPercent : attacker.battle_info.round_buff_impact.ignore_defense_ratio;
            defense = BSMUtil.FloorToInt((BSMBattleConst.HundredPercent - ignore_defense_ratio) *
                                         1.0 / BSMBattleConst.HundredPercent * defense);
        }

        if (attacker.battle_info.seg_buff_impact.ignore_defense_ratio > 0)
        {
            int ignore_defense_ratio = attacker.battle_info.seg_buff_impact.ignore_defense_ratio > BSMBattleConst.HundredPercent ?
                                       BSMBattleConst.HundredPercent : attacker.battle_info.seg_buff_impact.ignore_defense_ratio;
            defense = BSMUtil.FloorToInt((BSMBattleConst.HundredPercent - ignore_defense_ratio) *
                                         1.0 / BSMBattleConst.HundredPercent * defense);
        }

        // This stage applies only when the target's full defense is below half the attacker's full
        // defense, and it compares the values before any reduction.
        if (attacker.battle_info.seg_buff_impact.ignore_defense_by_both_defense &&
           (BSMUtil.TotalDefense(target) < BSMUtil.FloorToInt(BSMUtil.TotalDefense(attacker) * 1.0 / 2)))
        {
            int ignore_defense_ratio = attacker.battle_info.seg_buff_impact.ignore_defense_ratio_by_both_defense > BSMBattleConst.HundredPercent ?
                                       BSMBattleConst.HundredPercent : attacker.battle_info.seg_buff_impact.ignore_defense_ratio_by_both_defense;
            defense = BSMUtil.FloorToInt((BSMBattleConst.HundredPercent - ignore_defense_ratio) *
                                         1.0 / BSMBattleConst.HundredPercent * defense);
        }

        // Defense mitigation K / (defense + K): zero defense keeps full damage, and defense equal
        // to DefenseFactorK halves it.
        double damage_factork = BSMBattleConst.DefenseFactorK * 1.0 / (defense + BSMBattleConst.DefenseFactorK);

        // Bonuses and reductions are stored in HundredPercent units and turned into fractions
        // before use; a counter relation against the attacker adds CounteredDecreaseDamage to the
        // reduction.
        double increase_ratio = attacker.battle_info.round_buff_impact.increase_damage_ratio +
                                   attacker.battle_info.seg_buff_impact.increase_damage_ratio;

        increase_ratio += target.battle_info.round_buff_impact.passive_increase_damage_ratio +
                          target.battle_info.seg_buff_impact.passive_increase_damage_ratio;
        increase_ratio /= BSMBattleConst.HundredPercent;

        double decrease_ratio = target.battle_info.round_buff_impact.passive_decrease_damage_ratio +
                                target.battle_info.seg_buff_impact.passive_decrease_damage_ratio;

        EnumBSMCounterRelation cor_rel = BSMUtil.CompareCounterRelation(attacker, target);
        if (cor_rel == EnumBSMCounterRelation.Countered)
        {
            decrease_ratio += BSMBattleConst.CounteredDecreaseDamage;
        }

        decrease_ratio /= BSMBattleConst.HundredPercent;

        int critHurt = 0;

        // Outcome modifier in HundredPercent units: a miss reduces damage, a strong hit adds a
        // fixed amount, and a critical uses the attacker's total critical damage.
        if (atk_special == EnumBSMAttackEffect.NoHit)
        {
            critHurt = -1 * BSMBattleConst.NoHitDecreaseDamage;
        }
        else if (atk_special == EnumBSMAttackEffect.Strong)
        {
            critHurt = BSMBattleConst.StrongHitIncreaseDamage;
        }
        else if (atk_special == EnumBSMAttackEffect.Critical)
        {
            critHurt = BSMUtil.TotalCriticalHurt(attacker);
        }

        //技能升级效果
        int levelup_damage_up = skill.levelup_damage_up;

        // The skill's level bonus is added to the outcome modifier, so both scale the damage
        // together.
        double critHurt_factor = 1.0 + (critHurt + levelup_damage_up) * 1.0 / BSMBattleConst.HundredPercent;
        double damage = damage_calc * damage_factork * (1 + increase_ratio - decrease_ratio) * critHurt_factor;

        double ratio = BSMBattleConst.DamageOffset;
        // Random spread around the floored damage: with an offset of 0.05 and damage 1234.7,
        // k_down is 61 and the roll falls between 1173 and 1295. Both values pass through float
        // before flooring.
        int k_down = UnityEngine.Mathf.FloorToInt((float)(damage * ratio));
        int k_flood = UnityEngine.Mathf.FloorToInt((float)damage);

        int l_down = k_flood - k_down;
        int l_up = k_flood + k_down;

        int attack_damage = BSMUtil.RandRangeIntByEnlarge(l_down, l_up, manager.Random);
        //怪物巢穴增幅
        if (m_dungeon_info.static_info.dungeon_type == EnumBSMDungeonType.MonsterNest
            && attacker.battle_info.is_player && m_dungeon_info.static_info.monster_nest_buff != null)
        {
            // In monster nests, player damage is multiplied by both the damage-up and combo buffs,
            // each given in HundredPercent units.
            attack_damage = BSMUtil.FloorToInt(attack_damage * (1.0 + m_dungeon_info.static_info.monster_nest_buff.damage_up_buff * 1.0 / BSMBattleConst.HundredPercent) *
                                                                (1.0 + m_dungeon_info.static_info.monster_nest_buff.combo_buff * 1.0 / BSMBattleConst.HundredPercent));
        }
        return attack_damage;
    }
    #endregion

    #region HandleBuff
    /// <summary>
    /// The attacker's buffs, the target's buffs and the buffs of the target's teammates all get
    /// OnAttack with the same table holding seg_attacker and seg_target.
    /// </summary>
    private void HandleBuffOnAttack(BSMCard attacker,
                                       BSMCard target)
    {
        Hashtable attack_params = new Hashtable();
        attack_params.Add("seg_attacker", attacker);
        attack_params.Add("seg_target", target);

        for (int i = 0; i < attacker.battle_info.buff_list.Count; ++i)
        {
            attacker.battle_info.buff_list[i].OnAttack(attack_params);
        }

        for (int i = 0; i < target.battle_info.buff_list.Count; ++i)
        {
            target.battle_info.buff_list[i].OnAttack(attack_params);
        }

        List<BSMCard> targetCampCardList = BSMUtil.GetOneselfCampList(target, m_dungeon_info.cur_level_info.player_list, m_dungeon_info.cur_level_info.enemy_list);
        for (int i = 0, szI = targetCampCardList.Count; i < szI; ++i)
        {
            if (targetCampCardList[i].base_info.id != target.base_info.id)
            {
                for (int j = 0, szJ = targetCampCardList[i].battle_info.buff_list.Count; j < szJ; ++j)
                {
                    targetCampCardList[i].battle_info.buff_list[j].OnAttack(attack_params);
                }
            }
        }
    }

    /// <summary>
    /// Only the attacker's buffs react to a critical, with an empty parameter table.
    /// </summary>
    private void HandleBuffOnCriticalStrike(BSMCard attacker, BSMCard target)
    {
        Hashtable params1 = new Hashtable();

        for (int i = 0; i < attacker.battle_info.buff_list.Count; ++i)
        {
            attacker.battle_info.buff_list[i].OnCriticalStrike(params1);
        }
    }
    #endregion

    /// <summary>
    /// Callback for JudgeCharacterDead: a card that survives through soul protection is recorded on
    /// the latest display group, which the main loop has always created before JudgeDead runs.
    /// </summary>
    private void HandleOnSoulProtected(BSMCard soul_protected_card)
    {
        m_display_attack_list[m_display_attack_list.Count - 1].soul_protected_list.Add(soul_protected_card);
    }

    //获取攻击特效的数据
    #region GetAttackEffectParams
    private void GetAttackEffectParams(Dictionary<long, EnumBSMAttackEffect> card_atk_effect_map,
                                       Dictionary<long, bool> card_is_cause_damge_map,
                                       BSMCard target,
                                       out bool is_critical_strike,
                                       out bool is_no_hit,
                                       out bool is_cause_damage,
                                       out bool is_attacked)
    {
        // A card with an outcome of its own (a direct damage target) gets that outcome and
        // is_attacked true. Any other card, such as the attacker or an ally reached only by
        // effects, gets the flags combined by OR over all damage targets and is_attacked false.
        // Example: A crits and B misses, so ally C sees critical true and miss true.
        is_critical_strike = false;
        is_no_hit = false;
        is_cause_damage = false;
        is_attacked = false;

        if (card_atk_effect_map.ContainsKey(target.base_info.id))
        {
            EnumBSMAttackEffect atk_effect = card_atk_effect_map[target.base_info.id];

            is_critical_strike = atk_effect == EnumBSMAttackEffect.Critical;
            is_no_hit = atk_effect == EnumBSMAttackEffect.NoHit;
            if(card_is_cause_damge_map.ContainsKey(target.base_info.id))
            {
                is_cause_damage = card_is_cause_damge_map[target.base_info.id];
            }

            is_attacked = true;
        }
        else
        {
            foreach (KeyValuePair<long, EnumBSMAttackEffect> pair in card_atk_effect_map)
            {
                EnumBSMAttackEffect atk_effect = pair.Value;

                is_critical_strike = is_critical_strike || atk_effect == EnumBSMAttackEffect.Critical;
                is_no_hit = is_no_hit || atk_effect == EnumBSMAttackEffect.NoHit;

                long target_id = pair.Key;
                if (card_is_cause_damge_map.ContainsKey(target_id))
                {
                    is_cause_damage = is_cause_damage || card_is_cause_damge_map[target_id];
                }
            }
        }
    }
    #endregion

    //更新卡牌的属性
    #region UpdateCardProperty
    private void UpdateCardProperty()
    {
        // Commits segment changes for both camps. A positive seg hp heals, clamped to TotalHP, and
        // calls HandleBuffOnCure with 0. Zero or negative seg hp goes to DoDamage with no
        // attacker. Energy is added to speed progress and floored at zero. Both values are then
        // reset so they are not applied twice.
        for (int i = 0; i < m_levelInfo.player_list.Count; ++i)
        {
            BSMCard card = m_levelInfo.player_list[i];

            //hp update
            if (card.battle_info.seg_buff_impact.hp > 0)
            {
                card.battle_info.current_hp += card.battle_info.seg_buff_impact.hp;
                if (card.battle_info.current_hp > BSMUtil.TotalHP(card))
                {
                    card.battle_info.current_hp = BSMUtil.TotalHP(card);
                }

                BSMUtil.HandleBuffOnCure(card, 0);
            }
            else
            {
                BSMUtil.DoDamage(null, card, -card.battle_info.seg_buff_impact.hp, false);
            }
            card.battle_info.seg_buff_impact.hp = 0;

            //speed update
            card.battle_info.current_speed_progress += card.battle_info.seg_buff_impact.energy;
            // Negative energy can drain progress but never below zero.
            if (card.battle_info.current_speed_progress < 0)
            {
                card.battle_info.current_speed_progress = 0;
            }
            card.battle_info.seg_buff_impact.energy = 0;
        }

        // Enemy camp gets exactly the same treatment as the player camp.
        for (int i = 0; i < m_levelInfo.enemy_list.Count; ++i)
        {
            BSMCard card = m_levelInfo.enemy_list[i];

            //hp update
            if (card.battle_info.seg_buff_impact.hp > 0)
            {
                card.battle_info.current_hp += card.battle_info.seg_buff_impact.hp;
                if (card.battle_info.current_hp > BSMUtil.TotalHP(card))
                {
                    card.battle_info.current_hp = BSMUtil.TotalHP(card);
                }

                BSMUtil.HandleBuffOnCure(card, 0);
            }
            else
            {
                BSMUtil.DoDamage(null, card, -card.battle_info.seg_buff_impact.hp, false);
            }
            card.battle_info.seg_buff_impact.hp = 0;

            //speed update
            card.battle_info.current_speed_progress += card.battle_info.seg_buff_impact.energy;
            if (card.battle_info.current_speed_progress < 0)
            {
                card.battle_info.current_speed_progress = 0;
            }
            card.battle_info.seg_buff_impact.energy = 0;
        }
    }
    #endregion

    //追打
    #region AddAttackSequence
    private void AddAttackSequence(EnumBSMAttackType atk_type, BSMCard card)
    {
        // Registers a follow-up of one kind for a card, at most once per kind per card; the same
        // card can still appear under different kinds.
        if (m_atk_seq_map.ContainsKey((int)atk_type))
        {
            List<BSMCard> cardList = m_atk_seq_map[(int)atk_type];
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (card.base_info.id == cardList[i].base_info.id)
                {
                    return;
                }
            }
            cardList.Add(card);
        }
        else
        {
            List<BSMCard> cardList = new List<BSMCard>();
            cardList.Add(card);
            m_atk_seq_map.Add((int)atk_type, cardList);
        }
    }
    #endregion
    /// <summary>
    /// Keeps m_attacked_card_list free of duplicates by comparing card ids.
    /// </summary>
    private void AddAttackedCard(BSMCard attacked_card)
    {
        for (int i = 0, szI = m_attacked_card_list.Count; i < szI; ++i)
        {
            BSMCard card = m_attacked_card_list[i];
            if (card.base_info.id == attacked_card.base_info.id)
            {
                return;
            }
        }
        m_attacked_card_list.Add(attacked_card);
    }

    #region GetRandomTeamCardList
    /// <summary>
    /// Draws up to cooperate_hit_num distinct friends without replacement and stops early when none
    /// are left; the drawn index is used directly on the list, so it must be below range.
    /// </summary>
    private List<BSMCard> GetRandomTeamCardList(BSMCard attacker, int cooperate_hit_num)
    {
        List<BSMCard> team_list = new List<BSMCard>();

        List<BSMCard> cardList = BSMUtil.GetFriendCardList(attacker, m_dungeon_info);
        for (int i = 0; i < cooperate_hit_num; ++i)
        {
            if (cardList.Count == 0)
            {
                break;
            }

            int range = cardList.Count;

            int idx = BSMUtil.RandRangeIntByEnlarge(0, range, manager.Random);
            team_list.Add(cardList[idx]);
            cardList.RemoveAt(idx);
        }
        return team_list;
    }
    #endregion

    //判断角色死亡
    #region JudgeDead
    private void JudgeDead(BSMCard attacker, HashSet<int> attacked_card_id_dict, bool is_trigger_effect)
    {
        // Called by JudgeCharacterDead for each death. Cards in the camp opposite the killer,
        // other than the dead card, can register revenge or a one-shot passive resurgence. Kill
        // effects fire once per entry, only on the trigger pass and only when killer and dead card
        // are in different camps. The dead card is recorded on the latest display group.
        BSMUtil.DelegateHandleOnDead handleOnDead = delegate(BSMCard dead, BSMCard killer)
        {
            List<BSMCard> enemy_camp = m_dungeon_info.cur_level_info.player_list;
            if (killer.battle_info.is_player)
            {
                enemy_camp = m_dungeon_info.cur_level_info.enemy_list;
            }

			for(int i=0, szI = enemy_camp.Count; i < szI; ++i)
            { 
                BSMCard card = enemy_camp[i];
                if (card.base_info.id != dead.base_info.id)
                {
                    if (card.battle_info.seg_buff_impact.is_revenge)
                    {
                        AddAttackSequence(EnumBSMAttackType.Revenge, card);
                    }

                    if (card.battle_info.round_buff_impact.need_passive_resurgence)
                    {
                        card.battle_info.round_buff_impact.need_passive_resurgence = false;
                        AddAttackSequence(EnumBSMAttackType.PassiveResurgence, card);
                    }
                }
            }

            if (is_trigger_effect && dead.battle_info.is_player != killer.battle_info.is_player && !m_kill_enemy)
            {
                m_kill_enemy = true;
                TriggerKillEnemy(killer,
                                 m_dungeon_info.cur_level_info.cur_round_info.cur_used_skill);

                BSMUtil.HandleBuffOnSufferDamage(m_total_damage);
            }

            m_display_attack_list[m_display_attack_list.Count - 1].dead_list.Add(dead);
        };

        bool not_kill_triggered = false;
        // Fires NotKillEnemy once per call when a card hit in this entry is still alive; the flag
        // is local, so each JudgeDead pass has its own.
        BSMUtil.DelegateHandleOnNotDead handleOnNotDead = delegate(BSMCard not_dead_card)
        {
            if (is_trigger_effect && !not_kill_triggered && attacked_card_id_dict.Contains(not_dead_card.base_info.id))
            {
                not_kill_triggered = true;
                TriggerNotKillEnemy(attacker, m_dungeon_info.cur_level_info.cur_round_info.cur_used_skill);
                BSMUtil.HandleBuffOnSufferDamage(m_total_damage);
            }
        };

        // Iterating from the last index keeps the loop valid if a card is removed from the list
        // during the check.
        for (int i = m_dungeon_info.cur_level_info.player_list.Count - 1; i >= 0; --i)
        {
            BSMUtil.JudgeCharacterDead(m_dungeon_info.cur_level_info.player_list[i],
                                       attacker, handleOnDead, HandleOnSoulProtected, handleOnNotDead);
        }
        for (int i = m_dungeon_info.cur_level_info.enemy_list.Count - 1; i >= 0; --i)
        {
            BSMUtil.JudgeCharacterDead(m_dungeon_info.cur_level_info.enemy_list[i],
                                       attacker, handleOnDead, HandleOnSoulProtected, handleOnNotDead);
        }

        // When the level's boss dies, every remaining enemy is marked dead too.
        if (BSMUtil.IsCurLevelBossDead(m_dungeon_info))
        {
            for (int i = m_dungeon_info.cur_level_info.enemy_list.Count - 1; i >= 0; --i)
            {
                BSMUtil.SetCharacterDead(m_dungeon_info.cur_level_info.enemy_list[i], null);
            }
        }

        // Friend-dead passives fire before a second pass, which catches deaths they caused. That
        // pass has is_trigger_effect false, so it fires no kill effects and does not recurse
        // again.
        if (is_trigger_effect)
        {
            TriggerFriendDead();
        }

        if (is_trigger_effect)
        {
            JudgeDead(attacker, attacked_card_id_dict, false);
        }
    }

    /// <summary>
    /// Looks only at cards that died in the current round. If any player died, every living player
    /// card gets a friend-dead trigger, and the same holds for enemies; multiple deaths on one side
    /// still trigger each card once.
    /// </summary>
    private void TriggerFriendDead()
    {
        bool need_trigger_player = false;
        bool need_trigger_enemy = false;
        for (int j = 0, szJ = m_dungeon_info.dead_list.Count; j < szJ; ++j)
        {
            BSMCard dead_card = m_dungeon_info.dead_list[j];
            if (dead_card.battle_info.dead_at_turn != m_dungeon_info.cur_round_num)
            {
                continue;
            }

            if (dead_card.battle_info.is_player)
            {
                need_trigger_player = true;
            }
            else
            {
                need_trigger_enemy = true;
            }
        }

        if (need_trigger_player)
        {
            for (int j = 0, szJ = m_dungeon_info.cur_level_info.player_list.Count; j < szJ; ++j)
            {
                BSMUtil.TriggerFriendDead(m_dungeon_info.cur_level_info.player_list[j]);
            }
        }
        if (need_trigger_enemy)
        {
            for (int j = 0, szJ = m_dungeon_info.cur_level_info.enemy_list.Count; j < szJ; ++j)
            {
                BSMUtil.TriggerFriendDead(m_dungeon_info.cur_level_info.enemy_list[j]);
            }
        }
    }

    /// <summary>
    /// Gathers NotKillEnemy effects from the skill's own segments, applies them to the attacker,
    /// and then fires the attacker's passives for the same condition.
    /// </summary>
    private void TriggerNotKillEnemy(BSMCard attacker, BSMSkill skill)
    {
        List<BSMEffect> eff_list = new List<BSMEffect>();
        for (int i = 0, szI = skill.normal_skill.Count; i < szI; ++i)
        {
            eff_list.AddRange(skill.normal_skill[i].effect_list);
        }

        List<BSMEffect> list = BSMUtil.FilterEffectListByCondition(eff_list,
                                                                   BSMEffectTriggerCondition.NotKillEnemy);
        BSMUtil.TriggerEffectList(list, attacker, manager.Random, m_dungeon_info);

        BSMUtil.TriggerPassiveSkillAndRuneSultEffect(attacker, BSMEffectTriggerCondition.NotKillEnemy,
                                                     BSMEffectDurationType.All, manager.Random, m_dungeon_info);
    }

    #endregion
    //生成连击等队列
    #region GenAttackSequence
    private void GenAttackSequence(BSMCard cur_attacker, BSMCard cur_target, BSMSkill cur_skill)
    {
        // Converts the current entry's registrations into queue entries in a fixed order, which
        // also sets their display groups. Dead or controlled cards are skipped. Team attacks
        // target the current target. Combo and append attacks need that target alive. The hit-back
        // family targets the current attacker and needs it alive. Passive resurgence uses its
        // stored target.
        if (m_atk_seq_map.ContainsKey((int)EnumBSMAttackType.TeamAtk))
        {
            List<BSMCard> cardList = m_atk_seq_map[(int)EnumBSMAttackType.TeamAtk];
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (cardList[i].battle_info.is_dead ||
                    BSMUtil.JudgeCardControlled(cardList[i]))
                {
                    continue;
                }
                AtkOnSkill atkOnSeq;
                atkOnSeq.atk_type = EnumBSMAttackType.TeamAtk;
                atkOnSeq.attacker = cardList[i];
                // Team attacks use the assistant's first skill and stay in the current display
                // group, so they play together with the normal attack.
                atkOnSeq.skill = cardList[i].base_info.skill_list[0];
                atkOnSeq.target = cur_target;
                atkOnSeq.display_order = m_display_order;
                m_atk_sequence.Add(atkOnSeq);
            }
        }

        // Combo and append attacks go to the next display group.
        ++m_display_order;

        if (m_atk_seq_map.ContainsKey((int)EnumBSMAttackType.ComboAtk))
        {
            List<BSMCard> cardList = m_atk_seq_map[(int)EnumBSMAttackType.ComboAtk];
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (cardList[i].battle_info.is_dead ||
                    BSMUtil.JudgeCardControlled(cardList[i]) ||
                    cur_target.battle_info.is_dead)
                {
                    continue;
                }

                AtkOnSkill atkOnSeq;
                atkOnSeq.atk_type = EnumBSMAttackType.ComboAtk;
                atkOnSeq.attacker = cardList[i];
                // A combo repeats the skill just used, while an append attack uses the card's own
                // first skill.
                atkOnSeq.skill = cur_skill;
                atkOnSeq.target = cur_target;
                atkOnSeq.display_order = m_display_order;
                m_atk_sequence.Add(atkOnSeq);
            }
        }

        if (m_atk_seq_map.ContainsKey((int)EnumBSMAttackType.AppendAtk))
        {
            List<BSMCard> cardList = m_atk_seq_map[(int)EnumBSMAttackType.AppendAtk];
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (cardList[i].battle_info.is_dead ||
                    BSMUtil.JudgeCardControlled(cardList[i]) ||
                    cur_target.battle_info.is_dead)
                {
                    continue;
                }

                AtkOnSkill atkOnSeq;
                atkOnSeq.atk_type = EnumBSMAttackType.AppendAtk;
                atkOnSeq.attacker = cardList[i];
                atkOnSeq.skill = cardList[i].base_info.skill_list[0];
                atkOnSeq.target = cur_target;
                atkOnSeq.display_order = m_display_order;
                m_atk_sequence.Add(atkOnSeq);
            }
        }

        // The hit-back family shares the following display group.
        ++m_display_order;

        if (m_atk_seq_map.ContainsKey((int)EnumBSMAttackType.AtkBack))
        {
            List<BSMCard> cardList = m_atk_seq_map[(int)EnumBSMAttackType.AtkBack];
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (cardList[i].battle_info.is_dead ||
                    BSMUtil.JudgeCardControlled(cardList[i]) ||
                    cur_attacker.battle_info.is_dead)
                {
                    continue;
                }

                AtkOnSkill atkOnSeq;
                atkOnSeq.atk_type = EnumBSMAttackType.AtkBack;
                atkOnSeq.attacker = cardList[i];
                atkOnSeq.skill = cardList[i].base_info.skill_list[0];
                atkOnSeq.target = cur_attacker;
                atkOnSeq.display_order = m_display_order;
                m_atk_sequence.Add(atkOnSeq);
            }
        }
        
		if (m_atk_seq_map.ContainsKey((int)EnumBSMAttackType.AtkBackWithSkill2))
		{
			List<BSMCard> cardList = m_atk_seq_map[(int)EnumBSMAttackType.AtkBackWithSkill2];
			for (int i = 0; i < cardList.Count; ++i)
			{
				if (cardList[i].battle_info.is_dead ||
					BSMUtil.JudgeCardControlled(cardList[i]) ||
					cur_attacker.battle_info.is_dead)
				{
					continue;
				}
				
				AtkOnSkill atkOnSeq;
				atkOnSeq.atk_type = EnumBSMAttackType.AtkBackWithSkill2;
				atkOnSeq.attacker = cardList[i];
				// This hit back uses the card's second skill, so such cards must have at least two
				// skills.
				atkOnSeq.skill = cardList[i].base_info.skill_list[1];
				atkOnSeq.target = cur_attacker;
				atkOnSeq.display_order = m_display_order;
				m_atk_sequence.Add(atkOnSeq);
			}
		}

        if (m_atk_seq_map.ContainsKey((int)EnumBSMAttackType.Revenge))
        {
            List<BSMCard> cardList = m_atk_seq_map[(int)EnumBSMAttackType.Revenge];
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (cardList[i].battle_info.is_dead ||
                    BSMUtil.JudgeCardControlled(cardList[i]) ||
                    cur_attacker.battle_info.is_dead)
                {
                    continue;
                }

                AtkOnSkill atkOnSeq;
                atkOnSeq.atk_type = EnumBSMAttackType.Revenge;
                atkOnSeq.attacker = cardList[i];
                atkOnSeq.skill = cardList[i].base_info.skill_list[0];
                atkOnSeq.target = cur_attacker;
                atkOnSeq.display_order = m_display_order;
                m_atk_sequence.Add(atkOnSeq);
            }
        }

        if (m_atk_seq_map.ContainsKey((int)EnumBSMAttackType.AtkBackAfterAttackedMutiple))
        {
            List<BSMCard> cardList = m_atk_seq_map[(int)EnumBSMAttackType.AtkBackAfterAttackedMutiple];
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (cardList[i].battle_info.is_dead ||
                    BSMUtil.JudgeCardControlled(cardList[i]) ||
                    cur_attacker.battle_info.is_dead)
                {
                    continue;
                }

                AtkOnSkill atkOnSeq;
                atkOnSeq.atk_type = EnumBSMAttackType.AtkBackAfterAttackedMutiple;
                atkOnSeq.attacker = cardList[i];
                // The stored skill is taken and cleared so it cannot be reused; cards skipped
                // above keep their stored skill.
                atkOnSeq.skill = cardList[i].battle_info.round_buff_impact.hit_back_skill_after_attacked_multiple;
                cardList[i].battle_info.round_buff_impact.hit_back_skill_after_attacked_multiple = null;
                atkOnSeq.target = cur_attacker;
                atkOnSeq.display_order = m_display_order;
                m_atk_sequence.Add(atkOnSeq);
            }
        }

        if (m_atk_seq_map.ContainsKey((int)EnumBSMAttackType.AtkBackBeforeDead))
        {
            List<BSMCard> cardList = m_atk_seq_map[(int)EnumBSMAttackType.AtkBackBeforeDead];
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (cardList[i].battle_info.is_dead ||
                    BSMUtil.JudgeCardControlled(cardList[i]) ||
                    cur_attacker.battle_info.is_dead)
                {
                    continue;
                }

                AtkOnSkill atkOnSeq;
                atkOnSeq.atk_type = EnumBSMAttackType.AtkBackBeforeDead;
                atkOnSeq.attacker = cardList[i];
                atkOnSeq.skill = cardList[i].battle_info.round_buff_impact.skill_hit_back_before_dead;
                cardList[i].battle_info.round_buff_impact.skill_hit_back_before_dead = null;
                atkOnSeq.target = cur_attacker;
                atkOnSeq.display_order = m_display_order;
                m_atk_sequence.Add(atkOnSeq);
            }
        }

        // Passive resurgence is played last in its own display group.
        ++m_display_order;

        if (m_atk_seq_map.ContainsKey((int)EnumBSMAttackType.PassiveResurgence))
        {
            List<BSMCard> cardList = m_atk_seq_map[(int)EnumBSMAttackType.PassiveResurgence];
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (cardList[i].battle_info.is_dead ||
                    BSMUtil.JudgeCardControlled(cardList[i]))
                {
                    continue;
                }

                AtkOnSkill atkOnSeq;
                atkOnSeq.atk_type = EnumBSMAttackType.PassiveResurgence;
                atkOnSeq.attacker = cardList[i];
                // Both the stored skill and target are consumed; the target is the card Resurgence
                // will look for in dead_list.
                atkOnSeq.skill = cardList[i].battle_info.round_buff_impact.passive_resurgence_skill;
                cardList[i].battle_info.round_buff_impact.passive_resurgence_skill = null;
                atkOnSeq.target = cardList[i].battle_info.round_buff_impact.passive_resurgence_target;
                cardList[i].battle_info.round_buff_impact.passive_resurgence_target = null;
                atkOnSeq.display_order = m_display_order;
                m_atk_sequence.Add(atkOnSeq);
            }
        }
    }
    #endregion

    #region Dispay
    /// <summary>
    /// The attack list is placed in the table by reference, so the display reads the lists filled
    /// during calculation.
    /// </summary>
    private Hashtable CreateDisplayParam(BSMDungeonInfo dungeon_info)
    {
        Hashtable table = new Hashtable();
        table.Add("state", EnumBDState.BattlePlay);
        table.Add("attack_list", m_display_attack_list);
        BSMUtil.ClearTempBuffDisplay(ref dungeon_info.buff_display);
        return table;
    }
    #endregion

    /// <summary>
    /// Gives every flagged card the same HP fraction, the average of their current fractions,
    /// floored per card; fewer than two flagged cards means nothing changes. Example: 300/1000 and
    /// 900/1000 average to 0.6, so both become 600, with deltas of +300 and −300. Cards with
    /// 500/500 and 200/1000 also average to 0.6 and become 300 and 600.
    /// </summary>
    private void BalanceHP()
    {
        List<BSMCard> need_blance_hp_list = new List<BSMCard>();

        for (int i = 0, szI = m_dungeon_info.cur_level_info.player_list.Count; i < szI; ++i)
        {
            BSMCard card = m_dungeon_info.cur_level_info.player_list[i];
            if (card.battle_info.seg_buff_impact.is_need_balance_hp)
            {
                need_blance_hp_list.Add(card);
            }
        }
        for (int i = 0, szI = m_dungeon_info.cur_level_info.enemy_list.Count; i < szI; ++i)
        {
            BSMCard card = m_dungeon_info.cur_level_info.enemy_list[i];
            if (card.battle_info.seg_buff_impact.is_need_balance_hp)
            {
                need_blance_hp_list.Add(card);
            }
        }

        if (need_blance_hp_list.Count <= 1)
        {
            return;
        }

        double total_hp_each_character = 0;
        int total_card_num = need_blance_hp_list.Count;
        for (int i = 0, szI = need_blance_hp_list.Count; i < szI; ++i)
        {
            BSMCard card = need_blance_hp_list[i];
            double hp_each_chara = (card.battle_info.current_hp*1.0) / BSMUtil.TotalHP(card);
            total_hp_each_character += hp_each_chara;
        }
        double target_hp_percent = total_hp_each_character / total_card_num;

        for (int i = 0, szI = need_blance_hp_list.Count; i < szI; ++i)
        {
            BSMCard card = need_blance_hp_list[i];
            int old_hp = card.battle_info.current_hp;
            card.battle_info.current_hp = BSMUtil.FloorToInt(BSMUtil.TotalHP(card) * target_hp_percent);

            int delta_hp = card.battle_info.current_hp - old_hp;

            BSMUtil.HandleBuffOnHPBalanced(card, delta_hp);

            BSMUtil.AddTakeEffectBuffDisplay(m_dungeon_info.buff_display, card, EnumBSMBuffType.BSMBuffTypeBalanceHP, delta_hp);
        }
    }

    /// <summary>
    /// When the segment flag is set, adds bar length × value / HundredPercent × dizzy count to
    /// speed progress, floored. For example, a value of one tenth of HundredPercent with three
    /// dizzy cards adds 30% of the bar. The display entry shows the new progress, not the amount
    /// added.
    /// </summary>
    private void AddAttackBarByDizzyCount(BSMCard attacker)
    {
        if(attacker.battle_info.seg_buff_impact.add_attack_bar_by_dizzy_count)
        {
            int dizzyCount = m_dungeon_info.dizzy_count_at_skill_seg;
            int total = m_dungeon_info.static_info.attack_bar_length;
            int add_attack_bar = UnityEngine.Mathf.FloorToInt((total * 1.0f 
                                             * attacker.battle_info.seg_buff_impact.add_attack_bar_by_dizzy_count_value 
                                             / BSMBattleConst.HundredPercent * dizzyCount));
            attacker.battle_info.current_speed_progress += add_attack_bar;
            BSMUtil.AddTakeEffectBuffDisplay(BattleStateManager.GetInstance().DungeonInfo.buff_display, attacker,
                                                     EnumBSMBuffType.BSMBuffTypeAddAttackBarByDizzyCount,
                                                     attacker.battle_info.current_speed_progress);
        }
    }

    /// <summary>
    /// Segment-level extra segments: appends copies of the first segment to the list being
    /// iterated, so they run within the same queue entry. It must run before the segment clear,
    /// which resets the value it reads.
    /// </summary>
    private void AddExtraSkillSegment(BSMCard attacker)
    {
        int extra_seg = attacker.battle_info.seg_buff_impact.new_added_skill_segments;
        for (int i = 0; i < extra_seg; i++)
        {
            m_normal_skill.Add(m_normal_skill[0]);
        }
    }


    /// <summary>
    /// Counts cards whose round impact marks them as dizzy.
    /// </summary>
    private int CountDizzyCardNum(List<BSMCard> card_list)
    {
        int dizzy_num = 0;

        for(int i=0, szI = card_list.Count; i < szI; ++i)
        {
            if(card_list[i].battle_info.round_buff_impact.is_dizzy)
            {
                ++dizzy_num;
            }
        }

        return dizzy_num;
    }


    /// <summary>
    /// Every buff on every card in both camps gets OnSkillSegmentEnd with a fresh table, while
    /// segment state is still in place.
    /// </summary>
    private void HandleBuffOnSkillSegmentEnd()
    {
        for (int i = 0, szI = m_dungeon_info.cur_level_info.player_list.Count; i < szI; ++i)
        {
            BSMCard card = m_dungeon_info.cur_level_info.player_list[i];

            for (int j = 0, szJ = card.battle_info.buff_list.Count; j < szJ; ++j)
            {
                card.battle_info.buff_list[j].OnSkillSegmentEnd(new Hashtable());
            }
        }

        for (int i = 0, szI = m_dungeon_info.cur_level_info.enemy_list.Count; i < szI; ++i)
        {
            BSMCard card = m_dungeon_info.cur_level_info.enemy_list[i];
            for (int j = 0, szJ = card.battle_info.buff_list.Count; j < szJ; ++j)
            {
                card.battle_info.buff_list[j].OnSkillSegmentEnd(new Hashtable());
            }
        }
    }

}
