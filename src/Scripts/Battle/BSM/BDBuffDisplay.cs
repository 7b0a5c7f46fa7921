using System.Collections.Generic;

// The queue of buff events (added, removed, took effect, resisted, damage, skill update) that the display plays.
public class BDBuffDisplay
{
    public List<BDBuffDisplayInfo> display_buff_list = new List<BDBuffDisplayInfo>();
}

public class BDBuffDisplayInfo
{
    public EnumBDBuffDisplayType display_type;
    public BSMBuffBase buff;
    public BSMCard resist_card;
    public BSMCard damaged_card;
    public int damage_value;
    public BDTakeEffectBuff take_effect_info;
    public BSMCard update_skill_card;
    public BSMSkill update_skill;
    public int update_skill_value;
}

public class BDTakeEffectBuff
{
    public BSMCard target;
    public EnumBSMBuffType buff_type;
    public int value;
}
