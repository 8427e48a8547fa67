using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The login server's start: one object with LoginServer, each setting from the command line (--address,
/// --port, --db-server, --db-name, --db-uid, --db-pwd) or else the environment (LOGINSERVER_ADDRESS,
/// LOGINSERVER_PORT, LOGINSERVER_DB_SERVER, ...), or else its default (this machine).
/// </summary>
public static class LoginServerStart
{
    private static readonly string[] Settings = { "address", "port", "dbServer", "dbName", "dbUid", "dbPwd" };

    /// <summary>Builds the object and runs the first frame, so that the server accepts clients at once.</summary>
    public static LoginServer Create(string[] args)
    {
        var server = Build.Go("LoginServer").AddComponent<LoginServer>();
        foreach (var field in Settings)
        {
            string option = Regex.Replace(field, "[A-Z]", m => "-" + m.Value.ToLowerInvariant());
            int i = Array.IndexOf(args, "--" + option);
            string value = i >= 0 && i + 1 < args.Length ? args[i + 1]
                : Environment.GetEnvironmentVariable("LOGINSERVER_" + option.Replace('-', '_').ToUpperInvariant());
            if (value != null) server.Set(field, field == "port" ? int.Parse(value) : value);
        }
        EngineHost.Step();
        return server;
    }
}
