/*
 * Pumps NetSocket every frame: sends staged packages, handles one reply, and reconnects when
 * flagged, logged in, and at least 3 seconds have passed since the last attempt.
 */
using UnityEngine;
using Pomelo.DotNetClient;

public class NetSocketHelper : MonoBehaviour
{
    float m_last_reconnect_time = 0;

    private void Update()
    {
        NetSocket.SendPackage();
        NetSocket.ReceivePackage();

        // 判断需要重连
        if (NetSocket.needReconnect && BinDatabase.LoginOver && BinDatabase.UserId != 0 && Time.realtimeSinceStartup - m_last_reconnect_time > 3f)
        {
            Debuger.LogError("[NetSocketHelper] reconnect!!");
            m_last_reconnect_time = Time.realtimeSinceStartup;
            NetSocket.Connect();
        }
    }
}
