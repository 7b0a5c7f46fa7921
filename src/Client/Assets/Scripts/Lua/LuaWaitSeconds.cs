/*
 * Holds timer slots for Lua coroutines. AddWaitSeconds stores a start time and interval and
 * returns the slot index as a handle. CheckWait, run by LuaWaitSecondsHelper, frees each slot
 * whose interval has passed and calls the Lua function CheckCoroutine with that index. Init must
 * run first, since it creates the list, the helper and the Lua function. Freed slots hold interval
 * -1 and are reused before the list grows.
 */
using UnityEngine;








using LuaInterface;



public static class LuaWaitSeconds

{

    public static LuaWaitSecondsHelper waitforsecondHelper = null;



    public static void Init(LuaState lua)

    {

        waitforsecondHelper = Manager.GetManagerObj().AddComponent<LuaWaitSecondsHelper>();



        m_wait_list = new BetterList<WaitSecondPair>();



        m_lua_func = lua.GetFunction(m_call_func_name, true);

    }



    public static int AddWaitSeconds(float interval)

    {

        const float INVALID_INTERVAL = -1f;



        int ret_index = -1;

        for (int i = 0; i < m_wait_list.size; i ++)

        {

            // Reuses the first freed slot, so Lua gets that index back when this wait fires.
            if (m_wait_list[i].m_interval == INVALID_INTERVAL)

            {

                ret_index = i;

                break;

            }

        }



        WaitSecondPair new_wait = new WaitSecondPair();

        new_wait.m_add_time = Time.realtimeSinceStartup;



        new_wait.m_interval = interval;



        if(ret_index != -1)

            m_wait_list[ret_index] = new_wait;

        else

        {

            m_wait_list.Add(new_wait);

            ret_index = m_wait_list.size-1;

        }



        // A zero interval asks the helper for a check at the end of this frame instead of waiting
        // for the next fifth-frame poll.
        if (interval == 0 && waitforsecondHelper != null)

        {

            waitforsecondHelper.CheckForEndOfFrame();

        }



        return ret_index;

    }



    public static void RemoveWait(int index)

    {

        if(index < m_wait_list.size)

        {

            WaitSecondPair invalid_wait = new WaitSecondPair();

            invalid_wait.m_add_time = 0f;



            const float INVALID_INTERVAL = -1f;

            invalid_wait.m_interval = INVALID_INTERVAL;



            m_wait_list[index] = invalid_wait;

        }

    }



    public static void CheckWait()

    {

        if (m_lua_func == null)

            return;



        for (int i = 0; i < m_wait_list.size; i ++)

        {

            const float INVALID_INTERVAL = -1f;



            if (m_wait_list[i].m_interval == INVALID_INTERVAL)

                continue;



            if(Time.realtimeSinceStartup - m_wait_list[i].m_add_time > m_wait_list[i].m_interval)

            {

                // The slot is freed before the Lua call, so a wait added from inside the callback
                // can reuse this index. Example: a wait added at 10.0 s with interval 2 fires at
                // the first check after 12.0 s.
                RemoveWait(i);



                if (m_lua_func != null)

                {

                    m_call_param[0] = i;

                    m_lua_func.Call(m_call_param);

                }

            }



        }

    }



    public struct WaitSecondPair

    {

        public float m_add_time;

        public float m_interval;

    }



    static string m_call_func_name = "CheckCoroutine";



    public static LuaFunction m_lua_func = null;

    static object[] m_call_param = new object[1];



    private static BetterList<WaitSecondPair> m_wait_list;

}
