using System;

/// <summary>
/// The core of a session file (.mmmcore), written and read with BinaryFormatter. A new session has no
/// audio file but holds its mind sync settings, text subliminals and both subliminal settings, which
/// the editors write into directly.
/// </summary>
[Serializable]
public class Session
{
    public string Name;
    public string Description;
    public string HypnoticEffect;
    public int formatVersion;
    public AudioFile audiofile;
    public TextSubliminals textSubliminals = new TextSubliminals();
    public bool IsLooping;
    public MindSyncSettings mindSyncSettings = new MindSyncSettings();
    public SubliminalSettings TextSubliminalsSettings = new SubliminalSettings();
    public SubliminalSettings ImageSubliminalsSettings = new SubliminalSettings();
    public string textScript;
    public bool ContainsIconPng;
    public byte[] IconData;

    /// <summary>
    /// The file name of the audio file inside the session folder.
    /// </summary>
    [Serializable]
    public class AudioFile
    {
        public string Path;
    }

    /// <summary>
    /// Newline separated phrases.
    /// </summary>
    [Serializable]
    public class TextSubliminals
    {
        public string Subliminals;
    }

    [Serializable]
    public class MindSyncSettings
    {
        public bool UseBinauralBeats;
        public bool UseIsochronicTones;
        public bool UseSlowStrobe;
        public bool ShouldOscillateInTrance;
        public float BinauralBaseFrequency;
        public float WakeFrequency;
        public float TranceFrequency;
        public float OscillationFrequencyRange;
        public float OscillationTime;
        public float CustomLength;
        public int BringDownTime;
        public int WakeUpTime;
    }

    /// <summary>
    /// Timings of text or picture subliminals; a new one holds the values TextSubliminalsManager starts
    /// with.
    /// </summary>
    [Serializable]
    public class SubliminalSettings
    {
        public float StayMin = 0.1337f;
        public float StayMax = 0.1337f;
        public float ScaleMin = 1f;
        public float ScaleMax = 1f;
        public float FadeInTime = 0.4f;
        public float FadeOutTime = 0.4f;
        public float MaxOpacity = 0.3f;
        public float Interval = 1f;
    }
}
