using System.Collections;

// Until BattleStateManager.cs (the battle state issue) comes into the build: only the members that the BSM
// rules, buffs and BattleStateBattleEnd use, with the real file's field names. Delete this file then.
public class BattleStateManager
{
    private static BattleStateManager m_instance;
    private BSMDungeonInfo m_dungeon_info;
    private RandomGeneraotr m_battle_random_generator;
    private string m_state_name;

    public static BattleStateManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new BattleStateManager();
        }
        return m_instance;
    }

    public RandomGeneraotr Random
    {
        get { return m_battle_random_generator; }
    }

    public BSMDungeonInfo DungeonInfo
    {
        get { return m_dungeon_info; }
    }

    public void SetState(string state_name, BSMDungeonInfo dungeon_info)
    {
        m_state_name = state_name;
    }

    public void NotifyHandleWaitEvent(Hashtable param)
    {
    }
}
