// Stand-in for the Unity engine: audio lengths from the file data (ogg through NVorbis, mp3 through NLayer, wav from its header).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    internal static class AudioDecoding
    {
        /// <summary>Length in seconds; throws when the data is not audio of that kind.</summary>
        internal static float Length(byte[] data, string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".ogg":
                    using (var reader = new NVorbis.VorbisReader(new MemoryStream(data), true)) return (float)reader.TotalTime.TotalSeconds;
                case ".mp3":
                    using (var mpeg = new NLayer.MpegFile(new MemoryStream(data))) return (float)mpeg.Duration.TotalSeconds;
                case ".wav":
                    return WavLength(data);
                default:
                    throw new NotSupportedException("unsupported audio type " + extension);
            }
        }

        private static float WavLength(byte[] d)
        {
            if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE")
                throw new InvalidDataException("not a wav file");
            int byteRate = 0;
            for (int pos = 12; pos + 8 <= d.Length;)
            {
                string id = Encoding.ASCII.GetString(d, pos, 4);
                int size = BitConverter.ToInt32(d, pos + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(d, pos + 16);
                if (id == "data" && byteRate > 0) return (float)size / byteRate;
                pos += 8 + size + (size & 1);
            }
            throw new InvalidDataException("wav file without data");
        }
    }
}
