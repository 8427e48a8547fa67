using System;
using MNF;
using MySql.Data.MySqlClient;

/// <summary>
/// The login server's DB jobs on the users table of LoginServer.sql; each outcome is logged.
/// </summary>
internal class LoginServerDBHandler
{
    private readonly string connectionString;

    public LoginServerDBHandler(DBConnectionInfo connectionInfo)
    {
        connectionString = connectionInfo.ToString();
    }

    /// <summary>
    /// TEST_REGIST: stores the id and password as a new user. IsSuccess is false when the id exists.
    /// </summary>
    public void OnRegist(CustomMessage message)
    {
        DBRegist regist = (DBRegist)message.messageData;
        try
        {
            Query("INSERT INTO users (id, pwd) VALUES (@id, @pwd)", regist.ID, regist.PWD, command => command.ExecuteNonQuery());
            regist.IsSuccess = true;
        }
        catch (MySqlException e) when (e.Number == (int)MySqlErrorCode.DuplicateKeyEntry)
        {
            regist.IsSuccess = false;
        }
        LogManager.Instance.Write("Regist {0} : {1}", regist.ID, regist.IsSuccess ? "success" : "failed, the id exists");
    }

    /// <summary>
    /// TEST_LOGIN: IsSuccess and the user's DB_IDX when the id and password match.
    /// </summary>
    public void OnLogin(CustomMessage message)
    {
        DBLogin login = (DBLogin)message.messageData;
        object idx = Query("SELECT idx FROM users WHERE id = @id AND pwd = @pwd", login.ID, login.PWD, command => command.ExecuteScalar());
        login.IsSuccess = idx != null;
        if (login.IsSuccess)
        {
            login.DB_IDX = Convert.ToInt32(idx);
            LogManager.Instance.Write("Login {0} : success, DB_IDX {1}", login.ID, login.DB_IDX);
        }
        else
        {
            LogManager.Instance.Write("Login {0} : failed, wrong id or password", login.ID);
        }
    }

    private T Query<T>(string sql, string id, string pwd, Func<MySqlCommand, T> run)
    {
        using (MySqlConnection connection = new MySqlConnection(connectionString))
        using (MySqlCommand command = new MySqlCommand(sql, connection))
        {
            connection.Open();
            command.Parameters.AddWithValue("@id", id);
            command.Parameters.AddWithValue("@pwd", pwd);
            return run(command);
        }
    }
}
