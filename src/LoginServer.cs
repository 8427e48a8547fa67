/*
 * Starts the login server when the component's Start runs. It sets the log writer and builds a DB
 * handler from the serialized connection fields. It then registers the regist and login jobs under
 * their MSG_ID values and starts accepting LoginServerSession clients on address and port.
 */
using MNF;
using MNF_Common;
using UnityEngine;

/// <summary>
/// The login server's start: logs through UnityLogWriter, runs the DB jobs on the users of LoginServer.sql
/// and accepts login clients.
/// </summary>
public class LoginServer : MonoBehaviour
{
    [SerializeField]
    private string address = "127.0.0.1";
    [SerializeField]
    private int port = 10000;
    [SerializeField]
    private string dbServer = "127.0.0.1";
    [SerializeField]
    private string dbName = "torrador";
    [SerializeField]
    private string dbUid = "torrador";
    [SerializeField]
    private string dbPwd = "torrador";

    private void Start()
    {
        LogManager.Instance.SetLogWriter(new UnityLogWriter());

        DBConnectionInfo connectionInfo = new DBConnectionInfo();
        connectionInfo.server = dbServer;
        connectionInfo.database = dbName;
        connectionInfo.uid = dbUid;
        connectionInfo.pwd = dbPwd;
        LoginServerDBHandler dbHandler = new LoginServerDBHandler(connectionInfo);
        // Both jobs are registered before StartAccept, keyed by the enum values cast to int.
        TcpHelper.Instance.RegisterDBHandler<CustomMessage>((int)MSG_ID.TEST_REGIST, dbHandler.OnRegist);
        TcpHelper.Instance.RegisterDBHandler<CustomMessage>((int)MSG_ID.TEST_LOGIN, dbHandler.OnLogin);

        TcpHelper.Instance.StartAccept<LoginServerSession, LoginServerMessageDispatcher>(address, port);
    }
}
