using MNF;

/// <summary>
/// One connected login client; registered in TcpHelper while it is connected.
/// </summary>
public class LoginServerSession : SessionBase
{
    public override int OnAccept()
    {
        LogManager.Instance.Write("OnAccept : {0}:{1}", ToString(), GetType());
        TcpHelper.Instance.AddClientSession<LoginServerSession>(GetHashCode(), this);
        return 0;
    }

    public override int OnDisconnect()
    {
        LogManager.Instance.Write("onDisconnect : {0}:{1}", ToString(), GetType());
        TcpHelper.Instance.RemoveClientSession<LoginServerSession>(this);
        return 0;
    }
}
