/*
 * Sets the holder's unable_to_resurrect flag when added; no removal handler here resets it.
 */
using System.Collections;

public class BSMBuffUnableToResurrect : BSMBuffBase
{

	public BSMBuffUnableToResurrect()
		: base()
	{

	}

    public override void OnAdded(Hashtable param)
    {
        target_card.battle_info.round_buff_impact.unable_to_resurrect = true;
    }
}
