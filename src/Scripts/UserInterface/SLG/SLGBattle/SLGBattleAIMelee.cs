/*
 * Steers a melee troop group by creating one SLGBattleMeleeSingle per model transform when the
 * battle becomes ready, then moving all of them together as the scene state changes. The
 * group-level handlers decide whether to attack the wall, move forward or attack a group, and pass
 * that decision down by setting each enabled single's State or calling its ChangeTarget. Singles
 * are switched off through End when their model dies or when the troop retreats or captures the
 * general, and later mode changes skip disabled singles. m_is_attacking records which mode the
 * group chose last.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SLGBattleAIMelee : SLGBattleAITroop
{
    /// <summary>
    /// True after ChangeToAttackMode and false after ChangeToMoveMode; it selects which branch
    /// StateAfterWallFall runs each frame.
    /// </summary>
    private bool m_is_attacking;
    /// <summary>
    /// Index-aligned with m_battle_group.m_trans_list: entry i drives model i, which lets
    /// OnModelDie(index) end the matching single.
    /// </summary>
    private List<SLGBattleMeleeSingle> m_single_ai_list = new List<SLGBattleMeleeSingle>();

    public override void ResetToBeginning()
    {
        // Destroys the single-AI objects before the base reset; the list itself is left as is and
        // is replaced in ToStateReady.
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            UnityEngine.Object.Destroy(m_single_ai_list[i].gameObject);
        }
        base.ResetToBeginning();
    }

    protected override void OnPause(bool pause)
    {
        // Forwards the flag to every single, enabled or not, because each single's Update checks
        // its own Pause flag.
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            m_single_ai_list[i].Pause = pause;
        }
        base.OnPause(pause);
    }

    protected override void ToStateReady()
    {
        base.ToStateReady();
        // Rebuilt fresh with one slot per model, so the list index matches the model index.
        m_single_ai_list = new List<SLGBattleMeleeSingle>(m_battle_group.m_trans_list.Count);
        for (int i = 0; i < m_battle_group.m_trans_list.Count; i++)
        {
            GameObject single_go = new GameObject("single_ai");
            single_go.transform.parent = this.transform;
            SLGBattleMeleeSingle single_ai = single_go.AddComponent<SLGBattleMeleeSingle>();
            single_ai.Trans = m_battle_group.m_trans_list[i];
            single_ai.Parent = this;
            // Jitters each single's interval so swings do not line up: a base interval of 2.0
            // gives each single a value between 1.5 and 2.5.
            single_ai.AttackInterval = m_attack_interval + UnityEngine.Random.Range(-0.5f, 0.5f);
            // The Trans setter has already forced the state to Move, so assigning Idle counts as a
            // change and runs ToStateIdle. Trans must be set first because that entry plays an
            // animation on the animator Trans looked up.
            single_ai.State = SLGBattleMeleeSingleState.Idle;
            m_single_ai_list.Add(single_ai);
        }
    }

    protected override void ToStateBeforeWallFall()
    {
        if (m_battle_group.m_type == TroopType.Calvary)
            SoundManager.Play(SLGBattleMusic.CALVARY_CHARGE);
        // If the wall must be attacked, the state is marked as able to finish and the enabled
        // singles march to the wall; otherwise the base handling runs.
        if (NeedToAttackWall())
        {
            m_state_can_finish = true;
            for (int i = 0; i < m_single_ai_list.Count; i++)
            {
                if (m_single_ai_list[i].enabled)
                {
                    m_single_ai_list[i].State = SLGBattleMeleeSingleState.AttackWall;
                }
            }
        }
        else
        {
            base.ToStateBeforeWallFall();
        }
    }

    protected override void ToStateAfterWallFall()
    {
        // m_state is checked before base.ToStateAfterWallFall runs, so the cavalry charge sound
        // plays only when coming straight from BeforeWallFall.
        if (m_battle_group.m_type == TroopType.Calvary && m_state == SLGBattleSceneState.BeforeWallFall)
            SoundManager.Play(SLGBattleMusic.CALVARY_CHARGE);
        ChangeToMoveMode();
        base.ToStateAfterWallFall();
    }

    protected override void ToStateRetreat()
    {
        // End stops each single's coroutines and disables it, so no pending damage or movement
        // carries into the retreat.
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            m_single_ai_list[i].End();
        }
        base.ToStateRetreat();
    }

    protected override void ToStateCaptureGeneral()
    {
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            m_single_ai_list[i].End();
        }
        base.ToStateCaptureGeneral();
    }

    protected override void StateBeforeWallFall()
    {
        base.StateBeforeWallFall();
        ModelDie();
    }

    protected override void StateAfterWallFall()
    {
        // In attack mode the group switches targets once the current target has no live models. It
        // takes the nearest live group only if that group is melee exactly when the old one was;
        // otherwise it goes back to moving.
        if (m_is_attacking)
        {
            if (Target.m_alive_model_num == 0)
            {
                SLGBattleGroup new_target = FindNearestGroup();
                if (new_target != null && SLGBattleUtil.IsMelee(m_target.m_type) == SLGBattleUtil.IsMelee(new_target.m_type))
                {
                    ChangeTarget(new_target);
                }
                else
                {
                    ChangeToMoveMode();
                }
            }
        }
        else
        {
            // In move mode the group engages the nearest live group once it is close overall or
            // roughly level along z.
            SLGBattleGroup new_target = FindNearestGroup();
            if (new_target != null)
            {
                // Example: centres (0,0,0) and (15,0,12) give a squared distance of 369, under
                // 400, so the group attacks. Centres (30,0,5) are 925 apart squared, but |dz| = 5
                // is under 10, so it attacks as well.
                if (SLGBattleUtil.SqrDistance(m_battle_group.Center, new_target.Center) < 400f ||
                    Mathf.Abs(m_battle_group.Center.z - new_target.Center.z) < 10f)
                {
                    ChangeToAttackMode(new_target);
                }
            }
        }
        ModelDie();
    }

    protected override void OnModelDie(int index)
    {
        base.OnModelDie(index);
        // The model index matches the list index, so only the dying model's single is disabled.
        m_single_ai_list[index].End();
    }

    protected void ChangeToMoveMode()
    {
        m_is_attacking = false;
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            if (m_single_ai_list[i].enabled)
            {
                m_single_ai_list[i].State = SLGBattleMeleeSingleState.Move;
            }
        }
    }

    protected void ChangeToAttackMode(SLGBattleGroup target)
    {
        m_is_attacking = true;
        // m_target is assigned before the loop because each single's switch to Attack reads its
        // target from the parent.
        m_target = target;
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            if (m_single_ai_list[i].enabled)
            {
                m_single_ai_list[i].State = SLGBattleMeleeSingleState.Attack;
            }
        }
    }

    protected void ChangeTarget(SLGBattleGroup target)
    {
        m_target = target;
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            if (m_single_ai_list[i].enabled)
            {
                m_single_ai_list[i].ChangeTarget();
            }
        }
    }

    /// <summary>
    /// Scans every group of every enemy regiment and keeps the live group with the smallest squared
    /// centre distance. On ties the first one found wins, and the result is null when no enemy
    /// group has live models.
    /// </summary>
    protected SLGBattleGroup FindNearestGroup()
    {
        SLGBattleGroup target_group = null;
        float min = float.MaxValue;
        for (int i = 0; i < m_enemy_regiment_list.Count; i++)
        {
            SLGBattleRegiment regiment = m_enemy_regiment_list[i];
            for (int j = 0; j < regiment.m_group_list.Count; j++)
            {
                SLGBattleGroup group = regiment.m_group_list[j];
                float sd = SLGBattleUtil.SqrDistance(m_battle_group.Center, group.Center);
                if (group.m_alive_model_num > 0 && sd < min)
                {
                    min = sd;
                    target_group = group;
                }
            }
        }
        return target_group;
    }

    /// <summary>
    /// Gives every single the same interval, so the per-single jitter from ToStateReady is dropped.
    /// </summary>
    internal override void SetAtterInterval(float interval)
    {
        base.SetAtterInterval(interval);
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            this.m_single_ai_list[i].AttackInterval = interval;
        }
    }
}
