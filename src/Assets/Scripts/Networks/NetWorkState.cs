namespace Pomelo.DotNetClient
{
    // NetSocketHeartbeat compares the state's int with 2 for CONNECTED
    public enum NetWorkState
    {
        CLOSED,
        CONNECTING,
        CONNECTED,
        DISCONNECTED,
        TIMEOUT,
        ERROR
    }

    public enum SessionState
    {
        RECIEVING_HEAD,
        RECIEVING_BODY
    }
}
