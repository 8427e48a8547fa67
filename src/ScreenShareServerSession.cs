/*
 * Logs accept and disconnect events, adding this session to TcpHelper's client sessions on accept
 * and removing it on disconnect.
 */
using UnityEngine;
using MNF;
using MNF_Common;

public class ScreenShareServerSession : VideoStreamSession
{
    public override int OnAccept()
    {
        LogManager.Instance.Write("OnAccept : {0}:{1}", ToString(), GetType());
        // Added under its hash code, but removal passes the session itself.
        TcpHelper.Instance.AddClientSession<ScreenShareServerSession>(GetHashCode(), this);
        return 0;
    }

    public override int OnDisconnect()
    {
        LogManager.Instance.Write("onDisconnect : {0}:{1}", ToString(), GetType());
        TcpHelper.Instance.RemoveClientSession<ScreenShareServerSession>(this);
        return 0;
    }
}
