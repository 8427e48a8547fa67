using System;

/// <summary>
/// Written after the Session in a .mmmcore file of format version 1: the measured lengths.
/// </summary>
[Serializable]
public class SessionAddendumV1
{
    public float textscriptLength;
    public float Audiolength;
}
