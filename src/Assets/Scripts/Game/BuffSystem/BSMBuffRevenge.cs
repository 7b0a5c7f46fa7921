/*
 * Marks the holder for revenge when a teammate falls. OnDead sets seg_buff_impact.is_revenge when
 * the dead card is a different card on the holder's side and a killer is reported.
 */
using System.Collections;

public class BSMBuffRevenge : BSMBuffBase
{
    public BSMBuffRevenge()
        : base()
    {

    }

    /// <summary>
    /// 角色死亡时
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void OnDead(System.Collections.Hashtable param)
    {
        BSMCard dead_card = (BSMCard)param["dead_card"];
        BSMCard killer = (BSMCard)param["killer"];
        //有人阵亡，且阵亡者是自己的队友，killer不为null则为致死攻击者
        if (dead_card.base_info.id != target_card.base_info.id && dead_card.battle_info.is_player == target_card.battle_info.is_player && killer != null)
        {
            target_card.battle_info.seg_buff_impact.is_revenge = true;
        }
    }
}
