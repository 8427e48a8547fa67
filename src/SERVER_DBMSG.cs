/*
 * Defines the data passed to the DB side: a connection-string builder, a wrapper pairing a session
 * with a payload, and payloads for register, login, custom query and select.
 */
using UnityEngine;
using MNF;
using MNF_Common;
using MySql.Data.MySqlClient;

internal class DBConnectionInfo
{
    public string server;
    public string database;
    public string uid;
    public string pwd;

    public override string ToString()
    {
        // Builds semicolon-separated key=value pairs and always appends Allow User Variables=True.
        return string.Format( "server={0};database={1};uid={2};pwd={3};Allow User Variables=True", server, database, uid, pwd );
    }
}

public class CustomMessage
{
    /// <summary>
    /// Both fields start as null, and the dispatcher sets both before queuing.
    /// </summary>
    public SessionBase session = null;
    public object messageData = null;
}

public class DBRegist
{
    public string ID { set; get; }
    public string PWD { set; get; }
    /// <summary>
    /// The dispatcher leaves this at false when it queues a request.
    /// </summary>
    public bool IsSuccess { set; get; } 
}

public class DBLogin
{
    public string ID { set; get; }
    public string PWD { set; get; }
    public bool IsSuccess { set; get; }
    /// <summary>
    /// This is not set when a login request is queued, so it stays 0.
    /// </summary>
    public int DB_IDX { set; get; }
}

// Query String을 받아서 Query Result를 돌려주는 메시지
public class DBCustomQuery
{
    public string QUERY { set; get; }
    public string RESULT { set; get; }
}

public class DBSelect
{
    public string ID { set; get; }
    public string PWD { set; get; }
    public int DB_IDX { set; get; }
}
