/*
 * Drives one battle card's skill presentation and its reactions to being hit. UseSkill resets the
 * per-skill flags, loads the skill's show config, turns to face the target, switches to idle and
 * fires the skill trigger one frame later. It then polls each frame until the skill is over, and
 * also until GoBack has run when the skill has a move, before restoring the starting pose. Move,
 * Flash, the effect players, Attack and GoBack all read the m_skill_config, m_target and enemy
 * lists that UseSkill sets, so UseSkill must start first. Attack either fires bullets, whose
 * tagged last arrival starts the end timer, or plays timed hit effects directly; both routes end
 * in Hitted calls on the targets. TrialBattleCardInfo holds the plain per-card data these methods
 * read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrialBattleCardCtl : MonoBehaviour
{

    private static string ANIMATOR_STATE_IDLE = "Idle";

    private static string ANIMATOR_STATE_HITTED_TRIGGER = "hitted";

    public bool is_player;

    public TrialBattleCardInfo card_info;
    /// <summary>
    /// Hit count at which AttackedTime marks the card dead; with the default of 0, any assignment
    /// marks it dead.
    /// </summary>
    public int MONSTER_DEAD_ATTACKED_TIME;
    private int m_attacked_time;//受击次数，用于怪物
    /// <summary>
    /// Marks the card dead once the count reaches the threshold; nothing clears m_dead, so lowering
    /// the count later does not revive it. Example: threshold 3, setting 3 sets Dead.
    /// </summary>
    public int AttackedTime
    {
        get { return m_attacked_time; }
        set
        {
            m_attacked_time = value;
            if (m_attacked_time >= MONSTER_DEAD_ATTACKED_TIME)
            {
                m_dead = true;
            }
        }
    }
    private bool m_dead = false;
    public bool Dead
    {
        get { return m_dead; }
    }

    /// <summary>
    /// Set by WaitSkillEnd and polled by UseSkill's wait loop.
    /// </summary>
    private bool m_skill_over = false;
    /// <summary>
    /// Set by GoBackCorountine; UseSkill waits on it only for skills that have a move.
    /// </summary>
    private bool m_go_back = false;

    /// <summary>
    /// Captured in Start and restored by ResetPositionAndRotation after every skill and every
    /// GoBack.
    /// </summary>
    private Vector3 m_init_pos;
    /// <summary>
    /// Also used as the rotation for effects placed at the enemy camp centre.
    /// </summary>
    public Quaternion m_init_rotation;
    /// <summary>
    /// GetCampCenter averages the first and last entries, so it must hold at least one position.
    /// </summary>
    public List<Vector3> enemy_pos_list;
    /// <summary>
    /// Targets for group effects and group bullets; null or destroyed entries are skipped only when
    /// damage is dealt.
    /// </summary>
    public List<TrialBattleCardCtl> enemy_camp_list;

    private SkillShow m_skill_config;
    private Animator m_ani;
    private TrialBattleCardCtl m_target;
    private float m_skill_duration;

    private Renderer[] m_renders;

    /// <summary>
    /// Index of the next hit entry used by PlayBulletDamages; reset by UseSkill so each skill
    /// starts from the first entry.
    /// </summary>
    private int bullet_hit_display_count = 0;

    /// <summary>
    /// Keyed by instance id, so adding the same object twice makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<int, GameObject> m_effects_on_model = new Dictionary<int, GameObject>();


    #region Unity
    /// <summary>
    /// The pose is captured here, so a card moved before Start returns to that moved pose after
    /// skills.
    /// </summary>
    void Start()
    {
        m_ani = GetComponent<Animator>();
        m_renders = GetComponentsInChildren<Renderer>();
        m_init_pos = this.transform.position;
        m_init_rotation = this.transform.rotation;
    }

    void Update()
    {

    }

    #endregion

    #region 技能相关
    //释放技能
    public IEnumerator UseSkill(TrialBattleCardCtl target)
    {
        // Clearing these flags keeps a previous skill's finished state from ending this skill's
        // wait loop at once.
        m_skill_over = false;
        m_go_back = false;
        m_target = target;
        bullet_hit_display_count = 0;

        // Level 1 is passed, and the awaken flag picks between configs.
        m_skill_config = SkillShowModel.GetSkillShowBySkillId(this.card_info.skill_1_id, 1, this.card_info.is_awaken);
        if (m_skill_config == null)
        {//如果没有表现数据，则不播放
            Debuger.LogError("skill have no show config. skill id: " + this.card_info.skill_1_id);
            // Ends the coroutine before any movement, so the card stays where it is and the caller
            // continues at once.
            yield break;
        }
        // Computed up front because Attack and the bullet callback both start WaitSkillEnd with
        // it.
        m_skill_duration = CalculateSkillDuration();
        //转向目标
        this.transform.LookAt(target.transform);
        Idle();//先要切换到空闲状态，在下一帧切换到技能状态
        yield return null;
        m_ani.SetTrigger(m_skill_config.trigger);
        //技能下同时播放一个音效
        if (!string.IsNullOrEmpty(m_skill_config.cast_sound_effect))
        {
            SoundManager.Play("option_music/" + m_skill_config.cast_sound_effect, true);
        }
        //等待技能播放结束
        while (true)
        {
            // With a move, both flags are needed. Example: the timer ends first, and the loop
            // keeps waiting until GoBack sets m_go_back.
            if (m_skill_config.move != null)
            {
                if (m_go_back && m_skill_over)
                {
                    ResetPositionAndRotation();
                    break;
                }
            }
            else
            {
                if (m_skill_over)
                {
                    ResetPositionAndRotation();
                    break;
                }
            }
            // Polls once per frame.
            yield return null;
        }
    }

    /// <summary>
    /// Playing Idle directly cancels whatever skill or hit state the animator is in.
    /// </summary>
    public void ResetPositionAndRotation()
    {
        this.transform.position = m_init_pos;
        this.transform.rotation = m_init_rotation;
        m_ani.Play(ANIMATOR_STATE_IDLE);
    }

    //被攻击
    public void Hitted(TrialBattleCardCtl attacker)
    {
        // In both branches the hit trigger is set only after the animator is in the idle state.
        if (m_ani.GetCurrentAnimatorStateInfo(0).IsName(ANIMATOR_STATE_IDLE))
        {
            m_ani.SetTrigger(ANIMATOR_STATE_HITTED_TRIGGER);
        }
        else
        {
            Idle();
            m_ani.SetTrigger(ANIMATOR_STATE_HITTED_TRIGGER);
        }
        SetRed();

        //被击打后的效果
        if (attacker.card_info.property == BSMCardProperty.Wind)
        {
            PlayGeneralEffectAsync(BDGeneralEffectId.NormalHittedWind, true);
        }
        else if (attacker.card_info.property == BSMCardProperty.Fire)
        {
            PlayGeneralEffectAsync(BDGeneralEffectId.NormalHittedFire, true);
        }
        else if (attacker.card_info.property == BSMCardProperty.None)
        {
            PlayGeneralEffectAsync(BDGeneralEffectId.NormalHittedNoneProperty, true);
        }
        else
        {
            // 火水木土（无视属性相克）
            PlayGeneralEffectAsync(BDGeneralEffectId.NormalHittedWater, true);
        }
        // Picks a random hit sound; Random.Range with ints excludes the upper bound, so every
        // index can be chosen.
        SoundManager.Play(BDMusic.HitNormalMusics[UnityEngine.Random.Range(0, BDMusic.HitNormalMusics.Length)], true);
    }

    //播放战斗通用效果————异步的
    public void PlayGeneralEffectAsync(BDGeneralEffectId general_effect_id, bool is_reuse = false, string name = null)
    {
        EffectInfo ei = SkillShowModel.GetGeneralEffectInfoById((int)general_effect_id);
        if (ei != null)
        {
            PlayEffectAsync(ei, is_reuse, name: name);
        }
    }

    public void SetRed()
    {
        StopCoroutine(SetRedCoroutine());
        StartCoroutine(SetRedCoroutine());
    }

    /// <summary>
    /// Tints every renderer's material through the _SJ_red shader float for 0.2 seconds, then
    /// clears it. Renderers destroyed since Start are skipped.
    /// </summary>
    private IEnumerator SetRedCoroutine()
    {
        foreach (Renderer rd in m_renders)
        {
            if (rd != null)
            {
                Material ma = rd.material;
                ma.SetFloat("_SJ_red", 0.3f);
            }
        }

        yield return new WaitForSeconds(0.2f);

        foreach (Renderer rd in m_renders)
        {
            if (rd != null)
            {
                Material ma = rd.material;
                ma.SetFloat("_SJ_red", 0f);
            }
        }
    }

    //切换到空闲状态
    public void Idle()
    {
        m_ani.Play(ANIMATOR_STATE_IDLE);
    }

    //播放蓄力特效
    public void PlayCastEffect()
    {
        if (m_skill_config.cast_effect != null)
        {
            PlayEffectAsync(m_skill_config.cast_effect);
        }
    }

    //播放底部气泡移动特效
    public void PlayMoveEffect()
    {
        if (m_skill_config.move_effect != null)
        {
            PlayEffectAsync(m_skill_config.move_effect);
        }
    }

    //播放攻击气泡
    public void PlayAttackEffect()
    {
        if (m_skill_config.attack_effect != null)
        {
            PlayEffectAsync(m_skill_config.attack_effect);
        }
    }

    //攻击
    public void Attack()
    {
        // Only the first bullet group is used; a missing or empty group falls back to direct
        // damage.
        if (m_skill_config.bulletList != null && m_skill_config.bulletList.Count > 0 && m_skill_config.bulletList[0].Count > 0)
        {
            List<ShootBulletInfo> bulletList = m_skill_config.bulletList[0];
            StartCoroutine(PlayBullet(bulletList));
        }
        else
        {
            // Without bullets the end timer starts together with the damage sequence, so the skill
            // duration is measured from Attack.
            StartCoroutine(PlayDamages());
            StartCoroutine(WaitSkillEnd(m_skill_duration));
        }
    }

    //BuffAction处理完成后，通知执行方做后续工作
    public void GoBack()
    {
        StartCoroutine(GoBackCorountine());
    }

    //消息执行方做后续工作
    private IEnumerator GoBackCorountine()
    {
        // Delays by the config's close_action_complete_delay before allowing UseSkill's loop to
        // finish.
        yield return new WaitForSeconds(m_skill_config.close_action_complete_delay);
        m_go_back = true;
        ResetPositionAndRotation();
    }

    //移动也是放在某个帧动画中的
    public void Move()
    {
        if (m_skill_config.move == null)
        {
            return;
        }
        Vector3 dest_position = GetMoveDest(m_skill_config.move, m_target);
        AnimatorStateInfo ai = m_ani.GetCurrentAnimatorStateInfo(0);
        // The fractional part of normalizedTime is the progress through the current loop of the
        // clip. Example: length 2 s and normalizedTime 1.25 give 0.25, so the move lasts 1.5 s and
        // ends with the clip.
        float temp = ai.normalizedTime - Mathf.Floor(ai.normalizedTime);
        float run_time = ai.length * (1 - temp);
        StartCoroutine(TransformExt.Ext_Move(this.transform, dest_position, run_time));
    }

    /// <summary>
    /// Jumps at once to the same destination that Move glides to.
    /// </summary>
    public void Flash()
    {
        Vector3 dest_position = GetMoveDest(m_skill_config.move, m_target);
        this.transform.position = dest_position;
    }

    #endregion 技能相关

    public void PlayEffectAsync(EffectInfo effect_info, bool is_reuse = false, float particle_scale = 1f, string name = null)
    {
        if (effect_info != null)
            EffectPlayer.Instance.PlayEffectAsync(effect_info, this.transform, is_reuse, particle_scale, name);
    }

    /// <summary>
    /// Any other Destination value leaves the base point at the origin. The height is then taken
    /// from the target's parent.
    /// </summary>
    public Vector3 GetMoveDest(MoveInfo moveInfo, TrialBattleCardCtl target)
    {
        Vector3 dest_position = Vector3.zero;
        if (moveInfo.dest == Destination.ENEMY_MIDDLE)
        {
            dest_position = target.transform.position;
        }
        else if (moveInfo.dest == Destination.ENEMY_CAMP_CENTER)
        {
            dest_position = GetCampCenter();
        }

        Transform firstParent = target.transform.parent;
        dest_position.y = firstParent.position.y;

        Vector3 enemy_position = this.transform.position;
        // Returns early when the card already stands on the destination, which also avoids
        // dividing by a zero distance.
        if (dest_position == enemy_position)
        {
            return enemy_position;
        }
        float distFront = moveInfo.destFrontDistance;
        float initDist = Vector3.Distance(dest_position, enemy_position);
        float ratio = distFront / initDist;
        // Stops destFrontDistance short of the destination, toward the card. Example: destination
        // (0,0,10), card at the origin, distance 2, ratio 0.2, result (0,0,8). Lerp clamps, so a
        // larger distance yields the card's own position.
        Vector3 pos = Vector3.Lerp(dest_position, this.transform.position, ratio);

        return pos;
    }

    //子弹攻击协程
    private IEnumerator PlayBullet(List<ShootBulletInfo> bulletList)
    {
        for (int index = 0; index < bulletList.Count; index++)
        {
            ShootBulletInfo shoot_info = bulletList[index];
            //子弹射出需要时间
            yield return new WaitForSeconds(shoot_info.shootTime);
            Bullet bullet = shoot_info.bullet;
            EffectInfo bullet_effect = bullet.effect;
            Vector3 bullet_start_position = Vector3.zero;
            string mount_point_name = string.IsNullOrEmpty(bullet_effect.mount_point_name) ? "foot_socket" : bullet_effect.mount_point_name;
            Transform mount_point = Util.GetTrans(this.transform, mount_point_name);
            bullet_start_position = mount_point.position;

            if (bullet.move_dest == BulletMoveDest.ENEMY_MIDDLE)
            {
                TrialBattleCardCtl target = m_target;
                GameObject bullet_gameobject = ResMgr.GetEffect(bullet_effect.fileName, null, null, this.transform);
                Vector3 end_position = Util.GetTrans(target.transform, "stomach_socket").position;
                BattleSceneUtil.AddChild(this.gameObject, bullet_gameobject);
                bullet_gameobject.transform.position = bullet_start_position;
                Hashtable extra_data = new Hashtable();
                // Only the last shot is tagged, so only its arrival starts the skill end timer.
                if (index == bulletList.Count - 1)
                {//这是最后一个发射出的子弹，当它回归的时候进行战斗结束处理
                    extra_data.Add("last_bullet", true);
                }
                StartCoroutine(TransformExt.Ext_Move(bullet_gameobject.transform, end_position, bullet_effect.duration, BulletMoveToEndCallback, extra_data));
                // Damage is scheduled to land when the bullet arrives, after the effect's
                // duration.
                StartCoroutine(DelayPlayDamages(bullet_effect.duration, index == bulletList.Count - 1));
            }
            else if (bullet.move_dest == BulletMoveDest.ENEMY_CAMP_EVERYONE)
            {
                // Sends one bullet to each enemy, but only one damage sequence per shot is
                // scheduled below.
                for (int enemy_index = 0; enemy_index < enemy_camp_list.Count; enemy_index++)
                {
                    TrialBattleCardCtl enemyCtl = enemy_camp_list[enemy_index];
                    GameObject bullet_gameobject = ResMgr.GetEffect(bullet_effect.fileName, null, null, this.transform);
                    Vector3 end_position = Util.GetTrans(enemyCtl.transform, "stomach_socket").position;
                    BattleSceneUtil.AddChild(this.gameObject, bullet_gameobject);
                    bullet_gameobject.transform.position = bullet_start_position;
                    Hashtable extra_data = new Hashtable();
                    // Only the last shot's bullet to the last enemy carries the tag.
                    if (index == bulletList.Count - 1 && enemy_index == enemy_camp_list.Count - 1)
                    {//这是击中怪物组的最后一个子弹，当它回归的时候进行战斗结束处理
                        extra_data.Add("last_bullet", true);
                    }
                    StartCoroutine(TransformExt.Ext_Move(bullet_gameobject.transform, end_position, bullet_effect.duration, BulletMoveToEndCallback, extra_data));
                }
                StartCoroutine(DelayPlayDamages(bullet_effect.duration, index == bulletList.Count - 1));
            }
            else if (bullet.move_dest == BulletMoveDest.ENEMY_CAMP_CENTER)
            {
                GameObject bullet_gameobject = ResMgr.GetEffect(bullet_effect.fileName, null, null, this.transform);
                BattleSceneUtil.AddChild(this.gameObject, bullet_gameobject);
                bullet_gameobject.transform.position = bullet_start_position;
                Vector3 end_position = GetCampCenter();
                Hashtable extra_data = new Hashtable();
                if (index == bulletList.Count - 1)
                {//这是最后一个发射出的子弹，当它回归的时候进行战斗结束处理
                    extra_data.Add("last_bullet", true);
                }
                StartCoroutine(TransformExt.Ext_Move(bullet_gameobject.transform, end_position, bullet_effect.duration, BulletMoveToEndCallback, extra_data));
                StartCoroutine(DelayPlayDamages(bullet_effect.duration, index == bulletList.Count - 1));
            }
        }
    }

    /// <summary>
    /// Waits for the bullet flight time, then runs the next hit entry.
    /// </summary>
    private IEnumerator DelayPlayDamages(float delay_time, bool is_last_bullet)
    {
        yield return new WaitForSeconds(delay_time);
        yield return PlayBulletDamages();
    }

    /// <summary>
    /// Each call uses the next hit entry in turn. Example: three bullets and two entries, so the
    /// third bullet shows no hit.
    /// </summary>
    private IEnumerator PlayBulletDamages()
    {
        if (m_skill_config.play_attack_effect_info_list != null && m_skill_config.play_attack_effect_info_list.Count > bullet_hit_display_count)
        {
            PlayAttackEffectInfo hit_display = m_skill_config.play_attack_effect_info_list[bullet_hit_display_count];
            bullet_hit_display_count = bullet_hit_display_count + 1;

            yield return new WaitForSeconds(hit_display.play_time);
            AttackEffectInfo attack_effect_info = hit_display.attack_effect_info;
            // A target of 0 is a single target, 1 is every enemy, and any other value plays one
            // effect at the camp centre.
            if (attack_effect_info.target == 0)
            {//单攻击
                m_target.PlayEffectAsync(attack_effect_info.effect);
            }
            else if (attack_effect_info.target == 1)
            {//群攻
                foreach (TrialBattleCardCtl enemy_item in enemy_camp_list)
                {
                    enemy_item.PlayEffectAsync(attack_effect_info.effect);
                }
            }
            else
            {
                EffectPlayer.Instance.PlayEffect(attack_effect_info.effect, GetCampCenter(), m_init_rotation, false);
            }
            StartCoroutine(AttackEffectDamage(attack_effect_info.damage_interval_list, attack_effect_info.target));
        }
    }

    //子弹回调函数
    private void BulletMoveToEndCallback(Transform bullet, object extra)
    {
        //有的子弹已经需要用光子弹包了，所有位置不需要移动，这样返回的可能就是null
        if (bullet != null)
        {
            Destroy(bullet.gameObject);
        }

        Hashtable extra_data = (Hashtable)extra;
        if (extra_data.ContainsKey("last_bullet"))
        {//如果是最后一个子弹，等待技能结束
            StartCoroutine(WaitSkillEnd(m_skill_duration));
        }
    }

    private IEnumerator WaitSkillEnd(float time)
    {
        yield return new WaitForSeconds(time);
        m_skill_over = true;
    }

    //计算技能持续的时间
    private float CalculateSkillDuration()
    {
        float skill_duration = 0f;
        if (m_skill_config.play_attack_effect_info_list != null)
        {
            float totalPlayTime = 0f;
            for (int looper = 0, count = m_skill_config.play_attack_effect_info_list.Count; looper < count; looper++)
            {
                PlayAttackEffectInfo item = m_skill_config.play_attack_effect_info_list[looper];
                totalPlayTime += item.play_time;
                float hit_item_time = totalPlayTime + CalculateHitTime(item.attack_effect_info);
                skill_duration = Mathf.Max(hit_item_time, skill_duration);
            }
        }
        return skill_duration;
    }
    //计算伤害时间
    private float CalculateHitTime(AttackEffectInfo hit)
    {
        float single_hit_time = 0f;
        float hit_effect_time = 0f;
        float hit_damage_time = 0f;

        if (hit.effect != null)
        {
            EffectInfo effect = hit.effect;
            float effect_time = 0f;
            effect_time = effect.round_end_time_point;
            hit_effect_time += effect_time;
        }

        if (hit.damage_interval_list != null)
        {
            foreach (float temp in hit.damage_interval_list)
            {
                hit_damage_time += temp;
            }
        }

        single_hit_time = Mathf.Max(hit_effect_time, hit_damage_time);
        return single_hit_time;
    }

    //协程，播放伤害特效和伤害
    private IEnumerator PlayDamages()
    {
        if (m_skill_config.play_attack_effect_info_list != null)
        {
            foreach (PlayAttackEffectInfo play_attack_effect_info in m_skill_config.play_attack_effect_info_list)
            {
                yield return new WaitForSeconds(play_attack_effect_info.play_time);
                AttackEffectInfo attack_effect_info = play_attack_effect_info.attack_effect_info;
                if (attack_effect_info.target == 0)
                {//单攻击
                    m_target.PlayEffectAsync(attack_effect_info.effect);
                }
                else if (attack_effect_info.target == 1)
                {//群攻
                    foreach(TrialBattleCardCtl enemy_item in enemy_camp_list)
                    {
                        enemy_item.PlayEffectAsync(attack_effect_info.effect);

                    }
                }
                else
                {
                    EffectPlayer.Instance.PlayEffect(attack_effect_info.effect, GetCampCenter(), m_init_rotation, false);
                }
                StartCoroutine(AttackEffectDamage(attack_effect_info.damage_interval_list, attack_effect_info.target));
            }
        }
    }

    /// <summary>
    /// The intervals are waited in sequence, one hit per interval. Example: [0.2, 0.3] hits at 0.2
    /// s and 0.5 s. Target 0 hits m_target, targets 1 and 2 hit every living enemy, and other
    /// values hit no one.
    /// </summary>
    private IEnumerator AttackEffectDamage(List<float> damage_interval_list, int target_type)
    {
        if (damage_interval_list != null)
        {
            for (int i = 0; i < damage_interval_list.Count; i++)
            {
                float time = damage_interval_list[i];
                yield return new WaitForSeconds(time);
                if (target_type == 0)
                {
                    // Skips a target that is null or whose Unity object has been destroyed.
                    if (m_target != null && !m_target.Equals(null))
                        m_target.Hitted(this);
                }
                else if (target_type == 1 || target_type == 2)
                {
                    for (int j = 0, count = enemy_camp_list.Count; j < count; j++)
                    {
                        if (enemy_camp_list[j] != null && !enemy_camp_list[j].Equals(null))
                        {
                            enemy_camp_list[j].Hitted(this);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Midpoint of the first and last enemy positions. Example: (0,0,0) and (4,0,2) give (2,0,1).
    /// An empty list throws.
    /// </summary>
    private Vector3 GetCampCenter()
    {
        return (enemy_pos_list[0] + enemy_pos_list[enemy_pos_list.Count - 1]) / 2;
    }

    public void AddEffectOnModel(GameObject go)
    {
        m_effects_on_model.Add(go.GetInstanceID(), go);
    }

    public void RemoveEffectOnModel(GameObject go)
    {
        m_effects_on_model.Remove(go.GetInstanceID());
    }

    /// <summary>
    /// Destroys each tracked object that still exists; objects already destroyed compare equal to
    /// null and are skipped.
    /// </summary>
    public void ClearEffectOnModel()
    {
        foreach (KeyValuePair<int, GameObject> item in m_effects_on_model)
        {
            GameObject item_go = item.Value;
            if (item_go != null)
            {
                Destroy(item_go);
            }
        }
    }
}

/// <summary>
/// Per-card data: UseSkill reads skill_1_id and is_awaken, and Hitted reads the attacker's
/// property.
/// </summary>
public class TrialBattleCardInfo
{
    public int card_id;//战士或者怪物id
    public bool is_awaken;
    public BSMCardProperty property;//横井卡需要看属性是什么
    public int skill_1_id;
    public float scale;//模型缩放比例
    public int model_id;
    public bool low_level = true;
}
