// A stand-in for Unity (see README.md): the audio state that the game's scripts set and read. No
// sound is made; a source plays for its clip's length in the stand-in's clock.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loaded, Failed }

    public class AudioClip : Object
    {
        public AudioDataLoadState loadState { get; internal set; }
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;
        float volumeValue = 1f;
        float position;
        float played;
        float resumedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        /// <summary>The position that Play or the last seek set; it does not advance.</summary>
        public float time { get { return position; } set { position = value; played = 0; resumedAt = Time.realtimeSinceStartup; } }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }

        /// <summary>Seconds played since that position, pauses left out.</summary>
        float Played { get { return played + (paused ? 0 : Time.realtimeSinceStartup - resumedAt); } }

        /// <summary>A source without a clip or with loop plays until it is stopped or paused.</summary>
        public bool isPlaying { get { return playing && !paused && (loop || clip == null || time + Played < clip.length); } }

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

        public void Pause()
        {
            if (playing && !paused) played = Played;
            paused = playing;
        }

        public void UnPause()
        {
            if (paused) resumedAt = Time.realtimeSinceStartup;
            paused = false;
        }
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
            byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            return new AudioClip { name = Path.GetFileNameWithoutExtension(path), loadState = data.Length > 0 ? AudioDataLoadState.Loaded : AudioDataLoadState.Failed, length = WavLength(data) };
        }

        /// <summary>The length in seconds that a WAV header gives (the data chunk over the byte rate), else 0.</summary>
        static float WavLength(byte[] data)
        {
            if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE") return 0;
            int byteRate = 0;
            for (int at = 12; at + 8 <= data.Length;)
            {
                string id = Encoding.ASCII.GetString(data, at, 4);
                int size = BitConverter.ToInt32(data, at + 4);
                if (id == "fmt " && at + 20 <= data.Length) byteRate = BitConverter.ToInt32(data, at + 16);
                else if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0;
                if (size < 0) break;
                at += 8 + size + (size & 1);
            }
            return 0;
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
