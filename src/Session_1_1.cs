/*
 * Supports the 1.1 session format. Session_1_1 wraps a core Session together with a
 * SessionAddendumV1 that holds the text script and audio lengths, and forwards each property to
 * one of the two. Session_1_1_Alpha1 is the flat layout of older files. typeconvertor makes the
 * BinaryFormatter read them into it, and getFixedSession converts the result into the wrapped
 * form.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class Session_1_1_Alpha1
{
    public string Name;

    public string Description;

    public string HypnoticEffect;

    public int formatVersion;

    public Session.AudioFile audiofile;

    public Session.TextSubliminals textSubliminals;

    public bool IsLooping;

    public Session.MindSyncSettings mindSyncSettings;

    public Session.SubliminalSettings TextSubliminalsSettings;

    public Session.SubliminalSettings ImageSubliminalsSettings;

    public string textScript;

    public float textscriptLength;

    public float audiolength;

    public bool ContainsIconPng;

    public byte[] IconData;

    /// <summary>
    /// Copies the shared fields into a new Session with formatVersion set to 1, whatever was
    /// stored. The two length fields move into the addendum.
    /// </summary>
    public Session_1_1 getFixedSession()
    {
        Session session = new Session();
        session.Name = this.Name;
        session.Description = this.Description;
        session.HypnoticEffect = this.HypnoticEffect;
        session.formatVersion = 1;
        session.audiofile = this.audiofile;
        session.textSubliminals = this.textSubliminals;
        session.IsLooping = this.IsLooping;
        session.mindSyncSettings = this.mindSyncSettings;
        session.TextSubliminalsSettings = this.TextSubliminalsSettings;
        session.ImageSubliminalsSettings = this.ImageSubliminalsSettings;
        session.textScript = this.textScript;
        session.ContainsIconPng = this.ContainsIconPng;
        session.IconData = this.IconData;
        var addendum = new SessionAddendumV1();
        addendum.textscriptLength = this.textscriptLength;
        addendum.Audiolength = this.audiolength;
        return new Session_1_1(session, addendum);
    }
}

// binary formatter uses this binder to change on the fly the type it creates
// this way, unversioned (Session_1_1_Alpha1) are going to be converted to (Session_1_1) with calculated audiolength
// resources: https://stackoverflow.com/questions/2120055/binaryserializer-change-serialized-class-name-before-deserializing
class typeconvertor : System.Runtime.Serialization.SerializationBinder
{
    /// <summary>
    /// The match is exact. Nested types such as "Session+AudioFile" are not equal to "Session", so
    /// they go to SessionFileBinder.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName.Equals("Session"))
        {
            return typeof(Session_1_1_Alpha1);
        }

        Debug.Log("typeName : ");

        return new SessionFileBinder().BindToType(assemblyName, typeName);
    }
}

public class Session_1_1
{
    /// <summary>
    /// The two-argument constructor stores the given core as is, so a null session makes every
    /// core-backed property throw.
    /// </summary>
    Session _sessionCore = null;
    SessionAddendumV1 _sessionAddendumV1 = null;
        
    public string Name { get => _sessionCore.Name; set => _sessionCore.Name = value; }
    public string Description { get => _sessionCore.Description; set => _sessionCore.Description = value; }
    public string HypnoticEffect { get => _sessionCore.HypnoticEffect; set => _sessionCore.HypnoticEffect = value; }
    public int formatVersion { get => _sessionCore.formatVersion; set => _sessionCore.formatVersion = value; }
    public Session.AudioFile audiofile { get => _sessionCore.audiofile; set => _sessionCore.audiofile = value; }
    public Session.TextSubliminals textSubliminals { get => _sessionCore.textSubliminals; set => _sessionCore.textSubliminals = value; }
    public bool IsLooping { get => _sessionCore.IsLooping; set => _sessionCore.IsLooping = value; }
    public Session.MindSyncSettings mindSyncSettings { get => _sessionCore.mindSyncSettings; set => _sessionCore.mindSyncSettings = value; }
    public Session.SubliminalSettings TextSubliminalsSettings { get => _sessionCore.TextSubliminalsSettings; set => _sessionCore.TextSubliminalsSettings = value; }
    public Session.SubliminalSettings ImageSubliminalsSettings { get => _sessionCore.ImageSubliminalsSettings; set => _sessionCore.ImageSubliminalsSettings = value; }
    public string textScript { get => _sessionCore.textScript; set => _sessionCore.textScript = value; }

    public bool ContainsIconPng { get => _sessionCore.ContainsIconPng; set => _sessionCore.ContainsIconPng = value; }
    public byte[] IconData { get => _sessionCore.IconData; set => _sessionCore.IconData = value; }

    public float textscriptLength { get => _sessionAddendumV1.textscriptLength; set => _sessionAddendumV1.textscriptLength = value; }
    public float Audiolength { get => _sessionAddendumV1.Audiolength; set => _sessionAddendumV1.Audiolength = value; }

    public Session_1_1() 
    { 
        _sessionCore = new Session();
        _sessionAddendumV1 = new SessionAddendumV1();
    }

    public Session_1_1(Session session, SessionAddendumV1 sessionAddendumV1)
    {
        _sessionCore = session;
        _sessionAddendumV1 = sessionAddendumV1;

        // A missing addendum is replaced by a new one, so the length properties always have an
        // object to read.
        if (_sessionAddendumV1 == null) { _sessionAddendumV1 = new SessionAddendumV1(); }
    }

    /// <summary>
    /// Returns the wrapped instance itself, so changes made through it show up in this wrapper's
    /// properties.
    /// </summary>
    public Session getSessionCore()
    {
        return _sessionCore;
    }

    public SessionAddendumV1 getAddedndumV1()
    {  return _sessionAddendumV1; }

}
