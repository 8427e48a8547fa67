using System;

/// <summary>
/// The readable part of a finalized session (.mmmfinal); the rest of it is ciphered.
/// </summary>
[Serializable]
public class FinalSessionDescription
{
    public string Name;
    public string Description;
    public bool ContainsIconPng;
    public byte[] IconData;
}
