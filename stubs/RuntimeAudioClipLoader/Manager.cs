// Stand-in for RuntimeAudioClipLoader: clips whose length comes from decoding the file.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RuntimeAudioClipLoader
{
    public static class Manager
    {
        private static readonly Dictionary<string, AudioClip> cache = new Dictionary<string, AudioClip>();

        /// <summary>Throws when the file cannot be read or decoded.</summary>
        public static AudioClip Load(string filePath, bool doStream, bool loadInBackground, bool useCache)
        {
            if (useCache && cache.TryGetValue(filePath, out var cached)) return cached;
            var clip = AudioClip.Create(Path.GetFileNameWithoutExtension(filePath), AudioDecoding.Length(File.ReadAllBytes(filePath), Path.GetExtension(filePath)));
            if (useCache) cache[filePath] = clip;
            return clip;
        }

        public static AudioDataLoadState GetAudioClipLoadState(AudioClip clip) => clip.loadState;

        public static void ClearCache() => cache.Clear();
    }
}
