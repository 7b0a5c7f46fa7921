/*
 * Queues exceptions under a lock so other threads can add them, and hands them to BuglyAgent one
 * at a time. Init must run first: it creates the lock and the per-type time table, and it adds
 * BuglyReportHelper, whose Update calls ReportException every fifth frame. AddException drops
 * filtered messages, caps the queue and throttles repeats of one type within 30 seconds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BuglyReportManager
{
    private static object m_exception_lock;

    private static BuglyReportHelper m_bugly_report_helper;

    public static Hashtable m_exception_type_hash;
    public static System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));

    public static List<Exception> m_exception_list;
    public static void Init()
    {
        BuglyReportManager.m_exception_lock = new object();

        if (null == m_exception_list)
        {
            m_exception_list = new List<Exception>();
        }
        BuglyReportManager.m_exception_type_hash = new Hashtable();

        BuglyReportManager.m_bugly_report_helper = Manager.GetManagerObj().AddComponent<BuglyReportHelper>();
    }

    public static void AddException(Exception e)
    {
        // Before Init the lock field is null, and locking on null throws.
        lock (BuglyReportManager.m_exception_lock)
        {
            if (null == m_exception_list)
            {
                m_exception_list = new List<Exception>();
            }

            if (false == NeedReportException(e))
            {
                return ;
            }

            // Count > 5 still lets a sixth entry in, so at most six wait at once.
            if (m_exception_list.Count > 5)
            {
                return;
            }

            string e_type_name = e.GetType().Name;

            // Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds since startTime.
            long curTime = (DateTime.Now.Ticks - BuglyReportManager.startTime.Ticks) / 10000000;

            if (m_exception_type_hash.ContainsKey(e_type_name))
            {
                if (curTime - (long)m_exception_type_hash[e_type_name] < 30)
                {
                    return;
                }
                
                m_exception_list.Add(e);

                // Clearing keeps only this type's time. After A at 0 s and B at 10 s, a second A
                // at 40 s is queued and leaves {A: 40}, so B is accepted again at once.
                m_exception_type_hash.Clear();
                m_exception_type_hash.Add(e_type_name, curTime);
            }
            else
            {
                m_exception_list.Add(e);

                m_exception_type_hash.Add(e_type_name, curTime);
            }
        }
    }

    public static void ReportException()
    {
        lock (BuglyReportManager.m_exception_lock)
        {
            if (m_exception_list.Count > 0)
            {
                BuglyAgent.ReportException(m_exception_list[0], "catch a exception in new thread");
                m_exception_list.RemoveAt(0);
            }
        }
    }

    private static bool NeedReportException(Exception ex) 
    {
        string msg = ex.Message;
        if (msg.Contains("WebConnectionStream"))
        {
            return false;
        }
        
        return true;

    }

}
