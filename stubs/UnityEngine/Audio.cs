// A stand-in for Unity (see README.md): the audio state that the game's scripts set and read. No
// sound is made.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loaded, Failed }

    public class AudioClip : Object
    {
        public AudioDataLoadState loadState { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;
        float volumeValue = 1f;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public float time { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool isPlaying { get { return playing && !paused; } }

        /// <summary>Clamped to 0..1.</summary>
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }

        public void Play()
        {
            playing = true;
            paused = false;
            time = 0;
        }

        public void Stop()
        {
            playing = paused = false;
            time = 0;
        }

        public void Pause() { paused = playing; }
        public void UnPause() { paused = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>Reads the file that a file:// url names; it is done at once.</summary>
    public class WWW
    {
        readonly string path;

        public WWW(string url)
        {
            path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
        }

        public bool isDone { get { return true; } }

        public AudioClip GetAudioClip(bool threeD)
        {
            bool read = File.Exists(path) && File.ReadAllBytes(path).Length > 0;
            return new AudioClip { name = Path.GetFileNameWithoutExtension(path), loadState = read ? AudioDataLoadState.Loaded : AudioDataLoadState.Failed };
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Present for the scripts' using directive.</summary>
    public class AudioMixer : Object
    {
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Present for the scripts' using directive.</summary>
    public class UnityWebRequest
    {
    }
}
