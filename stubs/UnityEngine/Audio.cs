// Stand-in for the Unity engine: AudioSource, AudioClip and WWW (real HTTP and file:// reads).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public AudioDataLoadState loadState { get; internal set; } = AudioDataLoadState.Loaded;
        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }
        internal static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }

    /// <summary>Play marks the source playing; there is no sound device.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    /// <summary>A GET of an http(s) address through the system proxy settings (HTTP_PROXY), or a read of a file:// address.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Task<byte[]> task;
        private readonly string url;
        private static readonly HttpClient client = new HttpClient();

        public WWW(string url)
        {
            this.url = url;
            var uri = new Uri(url);
            task = uri.IsFile ? Task.Run(() => File.ReadAllBytes(uri.LocalPath)) : client.GetByteArrayAsync(uri);
        }

        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public byte[] bytes => task.IsCompletedSuccessfully ? task.Result : new byte[0];
        public string error => task.IsFaulted ? task.Exception.GetBaseException().Message : null;

        public AudioClip GetAudioClip(bool threeD)
        {
            var clip = AudioClip.Create(Path.GetFileNameWithoutExtension(new Uri(url).LocalPath), 0);
            clip.loadState = AudioDataLoadState.Loading;
            task.ContinueWith(t =>
            {
                if (!t.IsCompletedSuccessfully) { clip.loadState = AudioDataLoadState.Failed; return; }
                clip.length = AudioDecoding.Length(t.Result, Path.GetExtension(new Uri(url).LocalPath));
                clip.loadState = AudioDataLoadState.Loaded;
            });
            return clip;
        }

        /// <summary>
        /// Disposing does nothing in this stub, so the read or download goes on, unlike Unity,
        /// where Dispose aborts the request.
        /// </summary>
        public void Dispose() { }
    }
}
