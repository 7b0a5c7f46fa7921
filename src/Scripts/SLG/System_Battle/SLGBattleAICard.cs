/*
 * Drives one side's card AIs from the SLG battle's state hooks. Most hooks set the same state on
 * every SLGBattleAICardSingle and mark the state finishable straight away. Retreat and general
 * capture go through End instead, which holds the state open until every winner has called back.
 * Pausing is forwarded to each single AI.
 */
using System.Collections.Generic;
using UnityEngine;

// One side's cards (generals): passes the scene's states and pauses on to each SLGBattleAICardSingle.
public class SLGBattleAICard : SLGBattleAI
{
    /// <summary>
    /// Replaced only through SingleCardAIList; the hooks act on whatever list it holds.
    /// </summary>
    private List<SLGBattleAICardSingle> m_single_ai_list = new List<SLGBattleAICardSingle>();
    /// <summary>
    /// Counts winners that have not yet called back from End.
    /// </summary>
    private int m_waiting_winner_num;

    public List<SLGBattleAICardSingle> SingleCardAIList
    {
        // Keeps the caller's list itself, not a copy.
        set { m_single_ai_list = value; }
    }

    public Transform WallTrans { get; set; }

    public Transform GeneralTrans { get; set; }

    // Set by the scene from op_slg_config general_enhance_troop_morale_time.
    public List<List<int>> EnhanceMoraleTime { get; set; }

    public SLGBattleAICardSingle GetSingleCardAI(int typeId)
    {
        // Returns the first card with that type id, or null when none matches.
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            if (m_single_ai_list[i].cardTypeId == typeId)
            {
                return m_single_ai_list[i];
            }
        }
        return null;
    }

    public override void ResetToBeginning()
    {
        base.ResetToBeginning();
        // Clears the winner count so a callback left from an earlier End cannot carry over.
        m_waiting_winner_num = 0;
        SetSingleState(SLGBattleAICardSingleState.UnInit);
    }

    public override void Clear()
    {
        SetSingleState(SLGBattleAICardSingleState.Over);
    }

    protected override void OnPause(bool pause)
    {
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            m_single_ai_list[i].Pause = pause;
        }
    }

    protected override void ToStateReady()
    {
        SetSingleState(SLGBattleAICardSingleState.Ready);
        m_state_can_finish = true;
    }

    // The attacker's cards go for the wall; the defender's wait behind it.
    protected override void ToStateBeforeWallFall()
    {
        // The defender's cards keep their current state, yet the state can still finish.
        if (m_is_attacker)
        {
            SetSingleState(SLGBattleAICardSingleState.AttackWall);
        }
        m_state_can_finish = true;
    }

    protected override void ToStateAfterWallFall()
    {
        SetSingleState(SLGBattleAICardSingleState.Move);
        m_state_can_finish = true;
    }

    protected override void ToStateRetreat()
    {
        End();
    }

    protected override void ToStateCaptureGeneral()
    {
        End();
    }

    protected override void ToStateOver()
    {
        SetSingleState(SLGBattleAICardSingleState.Over);
        m_state_can_finish = true;
    }

    // Winners walk to their cheer place and call back there; losers retreat and are not waited for.
    private void End()
    {
        m_waiting_winner_num = 0;
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            if (m_single_ai_list[i].IsWin)
            {
                m_waiting_winner_num++;
            }
        }
        // With no winners, the state can finish at once; otherwise it waits for callbacks.
        m_state_can_finish = m_waiting_winner_num == 0;
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            // Example: three cards with two winners gives a count of 2; after two callbacks the
            // count reaches 0 and the state can finish. The <= 0 check also holds if more
            // callbacks arrive than were counted.
            m_single_ai_list[i].End(delegate ()
            {
                m_waiting_winner_num--;
                if (m_waiting_winner_num <= 0)
                {
                    m_state_can_finish = true;
                }
            });
        }
    }

    private void SetSingleState(SLGBattleAICardSingleState state)
    {
        // Sets the same state on every card, with no check of each card's current state.
        for (int i = 0; i < m_single_ai_list.Count; i++)
        {
            m_single_ai_list[i].State = state;
        }
    }
}
