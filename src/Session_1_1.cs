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
        var sessb = new SessionAddendumV1();
        sessb.textscriptLength = this.textscriptLength;
        sessb.Audiolength = this.audiolength;
        return new Session_1_1(session, sessb);
    }
}

// binary formatter uses this binder to change on the fly the type it creates
// this way, unversioned (Session_1_1_Alpha1) are going to be converted to (Session_1_1) with calculated audiolength
// resources: https://stackoverflow.com/questions/2120055/binaryserializer-change-serialized-class-name-before-deserializing
class typeconvertor : System.Runtime.Serialization.SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        Type returntype = null;
        if (typeName.Equals("Session"))
        {
            returntype = typeof(Session_1_1_Alpha1);
            return returntype;
        }

        Debug.Log("typeName : ");

        return returntype;
    }
}
