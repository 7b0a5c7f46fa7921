/*
 * Each frame sends queued requests, unlocks waited responses, then handles responses and timeouts.
 */
using UnityEngine;
using LitJson;



public class NetHttpProtocolHelper :MonoBehaviour
{
    private void Update()
    {
        NetHttpProtocol.SendPkg();
        NetHttpProtocol.HandleCanProcessReq();
        NetHttpProtocol.HandleRequestStatus();
    }


}
