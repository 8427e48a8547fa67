using System;
using System.Runtime.Serialization;

/// <summary>
/// Lets a BinaryFormatter create only the types that session files hold, so a session file from
/// another user or a server cannot make it create any other type.
/// </summary>
public class SessionFileBinder : SerializationBinder
{
    private static readonly Type[] SessionFileTypes =
    {
        typeof(Session), typeof(Session.AudioFile), typeof(Session.TextSubliminals), typeof(Session.MindSyncSettings),
        typeof(Session.SubliminalSettings), typeof(SessionAddendumV1), typeof(FinalSessionDescription)
    };

    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Array.Find(SessionFileTypes, t => t.FullName == typeName);
        if (type == null)
        {
            throw new SerializationException("Not a type of a session file: " + typeName);
        }
        return type;
    }
}
