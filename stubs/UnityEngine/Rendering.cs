// A stand-in for Unity (see README.md): the rendering, animation and UI state that the game's
// scripts set and read. Nothing is drawn or animated.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }

        /// <summary>A PNG of a blank (transparent) image of this size.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            MemoryStream header = new MemoryStream();
            header.Write(BigEndian(width));
            header.Write(BigEndian(height));
            header.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                z.Write(new byte[(width * 4 + 1) * height]);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BigEndian(data.Length));
            png.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian((int)~crc));
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }

        /// <summary>The texture's size at 100 pixels per unit, centred on the pivot.</summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(texture.width / 100f, texture.height / 100f, 0)); } }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public int sortingOrder { get; set; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Runtime.sceneObjects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public float duration { get; internal set; } = 5f;
        internal float simulatedTime;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            simulatedTime = restart ? t : simulatedTime + t;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) { return state == name; }
    }

    /// <summary>Keeps its parameters; the state name is set by the host.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal string state = "";
        internal bool stopped;

        /// <summary>
        /// Triggers share the bool table and stay set until ResetTrigger, because no transition
        /// here consumes them as Unity's state machine would.
        /// </summary>
        public void SetTrigger(string name) { bools[name] = true; }
        public void ResetTrigger(string name) { bools[name] = false; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void Stop() { stopped = true; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Evaluates by straight lines between its keys, holding the end values outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time > keys[i].time) continue;
                Keyframe a = keys[i - 1], b = keys[i];
                // Unity interpolates between keys along each key's tangents, so values between
                // keys match this only where Unity's tangents are linear.
                return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
            }
            return keys[keys.Length - 1].value;
        }
    }

    public enum TextAnchor { UpperLeft }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>Keeps what was drawn this frame.</summary>
    public static class GUI
    {
        internal static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
}
