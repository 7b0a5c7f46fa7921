/*
 * Registers a static listener for the system action_send_operate_log message, which passes the
 * table's "log_content" string to LogUtil.OperateLog; Init must run before those broadcasts are
 * handled.
 */
using System;
using System.Collections;
using UnityEngine;

public class LogUtilCtl
{
    public LogUtilCtl()
    {
        
    }
    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("system", "action_send_operate_log"),
                                    action_send_operate_log);
    }

    public static void action_send_operate_log(Hashtable hash_param)
    {
        string log_content_str = (string)hash_param["log_content"];
        LogUtil.OperateLog(log_content_str);
    }
}
