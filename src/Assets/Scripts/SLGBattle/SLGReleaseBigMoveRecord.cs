using System.Collections.Generic;
using UnityEngine;

// Schedules the generals' big moves that nobody triggers by hand: after the wall falls, a side's cards
// release one by one, spread evenly up to the battle's end, each moved by up to +-deviation seconds.
public class SLGReleaseBigMoveRecord
{
    // Seconds between two looks at the schedule (nothing in src pins it).
    private const float CHECK_INTERVAL = 1f;

    private List<SLGBattleInputCard>[] m_cards = new List<SLGBattleInputCard>[2];
    private List<int>[] m_released = { new List<int>(), new List<int>() };
    private float[] m_offset = new float[2];
    private float m_deviation;
    private float m_start_time;
    private float m_last_check_time;

    public static SLGReleaseBigMoveRecord GetNewInstance(List<SLGBattleInputCard> atkCards, List<SLGBattleInputCard> defCards, float deviation)
    {
        SLGReleaseBigMoveRecord record = new SLGReleaseBigMoveRecord();
        record.m_cards[0] = atkCards;
        record.m_cards[1] = defCards;
        record.m_deviation = deviation;
        record.Reset();
        return record;
    }

    public float StartTimeAfterWallFall
    {
        set
        {
            m_start_time = value;
            m_last_check_time = value;
        }
    }

    public void Reset()
    {
        for (int side = 0; side < 2; side++)
        {
            m_released[side].Clear();
            m_offset[side] = Random.Range(-m_deviation, m_deviation);
        }
        m_start_time = 0f;
        m_last_check_time = 0f;
    }

    public bool isTimeToCheck()
    {
        if (Time.time - m_last_check_time < CHECK_INTERVAL)
        {
            return false;
        }
        m_last_check_time = Time.time;
        return true;
    }

    public bool IsTimeToShowReleaseBigMove(bool is_attacker, float endTime)
    {
        int side = is_attacker ? 0 : 1;
        int total = m_cards[side].Count;
        int released = m_released[side].Count;
        if (released >= total || GetAvailableCardType(is_attacker) == 0)
        {
            return false;
        }
        float step = (endTime - m_start_time) / (total + 1);
        return Time.time >= m_start_time + step * (released + 1) + m_offset[side];
    }

    // A card of the side whose big move is still to come; 0 when none.
    public int GetAvailableCardType(bool is_attacker)
    {
        int side = is_attacker ? 0 : 1;
        List<SLGBattleInputCard> cards = m_cards[side];
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].TypeId > 0 && !m_released[side].Contains(cards[i].TypeId))
            {
                return cards[i].TypeId;
            }
        }
        return 0;
    }

    public void SetCardBigMoveReleased(bool is_attacker, int card_type)
    {
        int side = is_attacker ? 0 : 1;
        if (card_type > 0 && !m_released[side].Contains(card_type))
        {
            m_released[side].Add(card_type);
            m_offset[side] = Random.Range(-m_deviation, m_deviation);
        }
    }

    public int GetReleasedSkillNum(bool is_attacker)
    {
        return m_released[is_attacker ? 0 : 1].Count;
    }
}
