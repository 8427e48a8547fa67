/*
 * Builds session files for the tests. Make resets the session maker's temp folder, fills a
 * Session_1_1 through the caller's edit, adds generated PNG pictures and an optional silent wav,
 * then saves with SessionFileHandler. Imported runs Make and then the player's unzip import,
 * asserting that it succeeds. MakeFinalized zips a serialized description together with an AES-CBC
 * ciphered copy of a plain session.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using Sessionmaker;
using UnityEngine;

/// <summary>
/// Session files as the session maker writes them (through its SessionFileHandler), and the media they hold.
/// </summary>
public static class Sessions
{
    /// <summary>Writes folder/name.torrador holding the session, its pictures and its audio file.</summary>
    public static string Make(string folder, string name, Action<Session_1_1> edit, int pictures = 0, float audioSeconds = 0)
    {
        // The reset comes before the pictures and audio are added to the temp folder.
        SessionFileHandler.ResetTempFolder();
        var session = new Session_1_1 { Name = name };
        edit?.Invoke(session);
        Directory.CreateDirectory(folder);
        var pics = new string[pictures];
        // Each picture is one pixel wider than the last: pictures = 2 gives a 4x2 pic0.png and a
        // 5x2 pic1.png.
        for (int i = 0; i < pictures; i++) File.WriteAllBytes(pics[i] = Path.Combine(folder, "pic" + i + ".png"), Png(4 + i, 2));
        SessionFileHandler.AddSublimPictures(pics);
        if (audioSeconds > 0)
        {
            // Overwrites any earlier tone.wav in the temp folder; the session stores only the file
            // name.
            File.Copy(Wav(folder, audioSeconds), Application.persistentDataPath + "/SessionMakerTemp/tone.wav", true);
            session.audiofile = new Session.AudioFile { Path = "tone.wav" };
        }
        string path = Path.Combine(folder, name + ".torrador");
        SessionFileHandler.SaveSessionFile(session, path);
        return path;
    }

    /// <summary>A session made and imported into the player's library, as its import does.</summary>
    public static string Imported(Harness h, string name, Action<Session_1_1> edit, int pictures = 0, float audioSeconds = 0)
    {
        string file = Make(Path.Combine(h.DataPath, "made"), name, edit, pictures, audioSeconds);
        Xunit.Assert.True(TorradorFileHandler.UnzipTemporaryFile(file));
        return file;
    }

    /// <summary>A finalized session: name.mmmfinal and name.mmmmm, the ciphered plain session, as the player's import reads them.</summary>
    public static string MakeFinalized(string folder, string name, string description)
    {
        // The plain session file is read back below as the bytes to encrypt.
        string plain = Make(Application.persistentDataPath + "/plain", name, s => s.Description = description);
        string path = Path.Combine(folder, name + ".torrador");
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        using (var final = zip.CreateEntry(name + ".mmmfinal").Open())
            new BinaryFormatter().Serialize(final, new FinalSessionDescription { Name = name, Description = description });
        using var aes = Aes.Create();
        // The key is the SHA-256 of the name plus a fixed suffix, encoded as UTF-32.
        aes.Key = SHA256.HashData(Encoding.UTF32.GetBytes(name + "<KEY_SALT>"));
        // A fresh 16-byte IV on each call is written ahead of the ciphertext.
        var iv = RandomNumberGenerator.GetBytes(16);
        using (var ciphered = zip.CreateEntry(name + ".mmmmm").Open())
        {
            ciphered.Write(iv);
            ciphered.Write(aes.EncryptCbc(File.ReadAllBytes(plain), iv, PaddingMode.PKCS7));
        }
        return path;
    }

    public static byte[] Png(int width, int height) => new Texture2D(width, height).EncodeToPNG();

    /// <summary>A silent 8 kHz mono 16-bit wav file of that length.</summary>
    public static string Wav(string folder, float seconds)
    {
        // Truncated sample count times two bytes: 1.5 s gives 12000 samples and 24000 bytes.
        int bytes = (int)(seconds * 8000) * 2;
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms);
        // The RIFF size, 36 + bytes, counts everything after its own field.
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + bytes); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        // The fmt chunk is PCM, mono, 8000 Hz, byte rate 16000 (8000 × 2), block align 2, 16 bits.
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
        // All-zero samples make the audio silent.
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(bytes); w.Write(new byte[bytes]);
        string path = Path.Combine(folder, "tone.wav");
        File.WriteAllBytes(path, ms.ToArray());
        return path;
    }
}
