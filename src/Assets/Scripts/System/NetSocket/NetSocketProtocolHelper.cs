/*
 * Each frame, sends queued requests, releases waited replies, then processes replies and timeouts.
 */
using UnityEngine;

public class NetSocketProtocolHelper : MonoBehaviour
{
    private void Update()
    {

        NetSocketProtocol.SendPkg();

        NetSocketProtocol.HandleCanProcessReq();

        NetSocketProtocol.HandleRequestStatus();
        
    }
}
