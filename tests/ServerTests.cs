/*
 * Runs the login and screen-share servers on free loopback ports and talks to them over raw
 * TcpClient sockets, watching TcpHelper's session list to know when a client was accepted or
 * dropped. The login test frames JSON packets by hand, then checks the MySQL users table and the
 * harness log. The UI test types into input boxes and reads their log lines. Dispose stops
 * TcpHelper before disposing the harness.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MNF;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MNF_Common.LoginMessageDefine;

public class ServerTests : IDisposable
{
    private readonly Harness h = new Harness();

    public void Dispose()
    {
        TcpHelper.Instance.Stop();
        h.Dispose();
    }

    [Fact]
    public void LoginServerRegistersThenLogsInOnlyWithTheRightPassword()
    {
        int port = FreePort();
        var server = LoginServerStart.Create(new[] { "--port", port.ToString() });
        // The id has an apostrophe and a random 12-character suffix, so each run registers a new
        // user and every query on the id carries a quote.
        string id = "o'neil-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        using (var client = Connect<LoginServerSession>(port))
        {
            var stream = client.GetStream();
            // Four packets on one connection: a registration, a login with the right password, one
            // with a wrong password, and a second registration of the same id that the log must
            // show as failed.
            WritePacket(stream, (int)ENUM_CS_.CS_REGIST, new PACK_CS_REGIST { id = id, pwd = "secret" });
            WritePacket(stream, (int)ENUM_CS_.CS_LOGIN, new PACK_CS_LOGIN { id = id, pwd = "secret" });
            WritePacket(stream, (int)ENUM_CS_.CS_LOGIN, new PACK_CS_LOGIN { id = id, pwd = "wrong" });
            WritePacket(stream, (int)ENUM_CS_.CS_REGIST, new PACK_CS_REGIST { id = id, pwd = "other" });
        }
        // Leaving the using block closed the client; the test waits for the server to drop the
        // session before stopping TcpHelper and reading the database and log.
        WaitFor(() => TcpHelper.Instance.GetClientSessions<LoginServerSession>().Count == 0);
        TcpHelper.Instance.Stop();

        // Built from the server's own dbServer, dbName, dbUid and dbPwd settings, so the check
        // reads the database the server wrote to.
        string db = $"server={server.Get("dbServer")};database={server.Get("dbName")};uid={server.Get("dbUid")};pwd={server.Get("dbPwd")}";
        using var connection = new MySqlConnection(db);
        connection.Open();
        using var select = new MySqlCommand("SELECT idx, pwd FROM users WHERE id = @id", connection);
        select.Parameters.AddWithValue("@id", id);
        using var row = select.ExecuteReader();
        Assert.True(row.Read());
        Assert.Equal("secret", row.GetString(1));
        string log = h.Log.ToString();
        Assert.Contains($"Regist {id} : success", log);
        // DB_IDX in the success line must match the idx column of the stored row.
        Assert.Contains($"Login {id} : success, DB_IDX {row.GetInt32(0)}", log);
        Assert.Contains($"Login {id} : failed", log);
        Assert.Contains($"Regist {id} : failed", log);
    }

    /// <summary>
    /// A dispatcher with an empty message enum, enough for StartAccept when the test sends no
    /// packets.
    /// </summary>
    private class ScreenShareDispatcher : DefaultDispatchHelper<ScreenShareServerSession, ScreenShareDispatcher, ScreenShareDispatcher.ENUM_> { public enum ENUM_ { } }

    [Fact]
    public void ScreenShareSessionIsKeptWhileItsClientIsConnected()
    {
        LogManager.Instance.SetLogWriter(new UnityLogWriter());
        int port = FreePort();
        Assert.True(TcpHelper.Instance.StartAccept<ScreenShareServerSession, ScreenShareDispatcher>("127.0.0.1", port));
        string peer;
        using (var client = Connect<ScreenShareServerSession>(port))
        {
            peer = client.Client.LocalEndPoint.ToString();
            // The session's text is the client's local endpoint, so the two strings match.
            Assert.Equal(peer, TcpHelper.Instance.GetClientSessions<ScreenShareServerSession>()[0].ToString());
            Assert.Contains($"OnAccept : {peer}:ScreenShareServerSession", h.Log.ToString());
        }
        WaitFor(() => TcpHelper.Instance.GetClientSessions<ScreenShareServerSession>().Count == 0);
        Assert.Contains($"onDisconnect : {peer}:ScreenShareServerSession", h.Log.ToString());
    }

    [Fact]
    public void InputBoxesLogTheirLinesAndTheChatBoxComposesNicknameAndText()
    {
        LogManager.Instance.SetLogWriter(new UnityLogWriter());
        var canvas = Build.Ui("Canvas", null);
        Build.Ui("ServerIP", canvas.transform).AddComponent<InputField>().gameObject.AddComponent<InputFieldServerIP>();
        Build.Ui("ServerPort", canvas.transform).AddComponent<InputField>().gameObject.AddComponent<InputFieldServerPort>();
        var nickname = Build.Ui("Nickname", canvas.transform).AddComponent<InputField>();
        nickname.gameObject.AddComponent<InputNicknameBox>();
        var chatField = Build.Ui("Chat", canvas.transform).AddComponent<InputField>();
        var chat = chatField.gameObject.AddComponent<inputChatMessageBox>();
        chat.nicknameInputField = nickname;
        EngineHost.Step();

        // {nick} is literal text, since none of these strings are interpolated.
        h.Run("type Canvas/ServerIP 127.0.0.1", "type Canvas/ServerPort 7000", "type Canvas/Nickname {nick}", "type Canvas/Chat hello there");

        string log = h.Log.ToString();
        Assert.Contains("LOG_TYPE_NORMAL : 127.0.0.1\n", log);
        Assert.Contains("LOG_TYPE_NORMAL : 7000\n", log);
        Assert.Contains("LOG_TYPE_NORMAL : Set Nickname : {nick}\n", log);
        Assert.Equal("{nick} : hello there", chat.InputChatMessage);
    }

    /// <summary>Writes one packet as a client sends it: the body's length and the message id, then the JSON body.</summary>
    private static void WritePacket(Stream stream, int id, object message)
    {
        // For a 20-byte body, BinaryWriter writes 20 as four little-endian bytes, then the id as
        // four bytes, then the 20 UTF-8 bytes of JSON.
        byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
        var writer = new BinaryWriter(stream);
        writer.Write(body.Length);
        writer.Write(id);
        writer.Write(body);
        writer.Flush();
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free port; the listener is stopped at once so the server
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>A client on this machine, once the server has its session.</summary>
    private static TcpClient Connect<TSession>(int port) where TSession : SessionBase
    {
        var client = new TcpClient(AddressFamily.InterNetwork);
        client.Connect("127.0.0.1", port);
        // Waits for exactly one session of this type, so a caller must have none open before
        // connecting.
        WaitFor(() => TcpHelper.Instance.GetClientSessions<TSession>().Count == 1);
        return client;
    }

    /// <summary>
    /// Polls for up to 5000 ms and fails the test if the condition never holds.
    /// </summary>
    private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 5000));
}
