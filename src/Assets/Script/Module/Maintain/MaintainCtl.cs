/*
 * Controller for the maintenance window. The static Init listens for maintenance data updates and,
 * outside the game, opens the window for alert or must-update statuses. When the window opens with
 * a must-update status, CheckMaintainOver polls every 10 s after a 5 s delay. Each poll sends a
 * new data request and reloads once the status is no longer must-update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaintainCtl : WindowBaseCtl
{
    public MaintainCtl()
    {

    }

    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("data", "action_op_new_maintain_update"), OpMaintainUpdate);
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        //兼容没有参数的情况
        if (!hash_param.Contains("close_sound"))
        {
            // Fills in close_sound = true when the caller left it out, so the key is always
            // present.
            hash_param.Add("close_sound", true);
        }

        yield return StartCoroutine(base.action_open(hash_param));

        if (this.gameObject.activeSelf == false)
        {
            this.gameObject.SetActive(true);
        }

        //开启轮询
        CancelInvoke("CheckMaintainOver");
        // Any earlier poll is cancelled first, so reopening never runs two timers.
        MaintainInfo maintain_info = MaintainModel.GetMaintain();
        if (maintain_info.m_status == Const.MAINTAIN_MUST_UPDATE) {
            InvokeRepeating("CheckMaintainOver", 5f, 10f);
        }

        // The view reads this MaintainInfo under "maintain".
        AddParam(hash_param, "maintain", maintain_info);
        RenderView(hash_param);
    }

    private static void OpMaintainUpdate(Hashtable hash_param) {
        if (!Const.IS_IN_GAME) {
            MaintainInfo maintain_info = MaintainModel.GetMaintain();
            if (maintain_info.m_status == Const.MAINTAIN_ALERT_UPDATE
                || maintain_info.m_status == Const.MAINTAIN_MUST_UPDATE) {
                MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_open"), new Hashtable());
            }
        }
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_ok_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Stops polling once the window is hidden. Otherwise it reloads if the status has moved away
    /// from must-update, or sends another data request.
    /// </summary>
    void CheckMaintainOver()
    {
        if (!m_trans.gameObject.activeSelf)
        {
            CancelInvoke("CheckMaintainOver");
            return;
        }

        MaintainInfo maintain_info = MaintainModel.GetMaintain();
        if (maintain_info.m_status != Const.MAINTAIN_MUST_UPDATE) {
            JALVERIO.Reload();
        }
        else {
            RefreshUpdate();
        }
    }

    static void RefreshUpdate()
    {
        // Asks the static URL for "getdata" with the key "new_maintain" and the account email.
        NetReq op_new_maintain_update = new NetReq(Const.s_static_url, "getdata", 16);
        op_new_maintain_update.AddParam("key0", "new_maintain");
        op_new_maintain_update.AddParam("key1", AccountUtil.AccountEmail);
        NetSocketProtocol.AddRequest(op_new_maintain_update);
    }
}
