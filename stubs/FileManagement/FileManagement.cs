// Stand-in for the FileManagement plugin: folder listing and the symmetric decryption of finalized sessions.
using System.IO;
using System.Linq;
using System;
using System.Security.Cryptography;

public static class FileManagement
{
    public static string[] ListFiles(string folder, bool checkSA = true, bool fullPath = true)
    {
        if (!Directory.Exists(folder)) return new string[0];
        var files = Directory.GetFiles(folder);
        return fullPath ? files : files.Select(Path.GetFileName).ToArray();
    }

    /// <summary>AES-256-CBC keyed by the SHA-256 of the key bytes; the first 16 bytes of the data are the IV.</summary>
    public static byte[] Decrypt(byte[] data, byte[] key)
    {
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(key);
        return aes.DecryptCbc(data.AsSpan(16).ToArray(), data.AsSpan(0, 16), PaddingMode.PKCS7);
    }
}
