// Stand-in for the Unity engine (animation, audio, rendering values, application, JSON): own code written
// from the game's calls. Nothing is drawn or heard: the values are kept for the game and the host to read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public float floatParameter;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public bool isLooping;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>Plays its clips by name; the first clip is the default state.</summary>
    public class Animator : Behaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];
        public float speed = 1;
        int current;
        float time;

        public void Play(string stateName)
        {
            int index = Array.FindIndex(clips, c => c.name == stateName);
            if (index < 0)
            {
                Debug.LogWarning("Animator.Play: state '" + stateName + "' could not be found");
                return;
            }
            current = index;
            time = 0;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { clip = clips[current] } };

        internal void Advance(float deltaTime)
        {
            var clip = clips[current];
            float from = time;
            time += deltaTime * speed;
            foreach (var e in clip.events.Where(e => e.time > from && e.time <= time))
            {
                Host.SendToObject(gameObject, e.functionName, e.floatParameter);
                if (clips[current] != clip || time == 0)
                    return;
            }
            if (time >= clip.length)
            {
                time = clip.isLooping ? time % clip.length : 0;
                if (!clip.isLooping)
                    current = 0;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend;
        public int priority = 128;
        public bool loop;
        public bool isPlaying { get; private set; }
        float played;

        public void Play()
        {
            isPlaying = true;
            played = 0;
        }

        /// <summary>
        /// Starts playing at once and ignores the time argument. Unity's PlayScheduled instead
        /// waits until that time on the audio DSP clock.
        /// </summary>
        public void PlayScheduled(double time) => Play();

        internal void Advance(float deltaTime)
        {
            if (isPlaying && !loop && (played += deltaTime * pitch) >= clip.length)
                isPlaying = false;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Texture : Object { }
    public class Texture2D : Texture { public Texture2D(int width, int height) { } }
    public class RenderTexture : Texture { }

    public class Shader : Object
    {
        static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static float GetGlobalFloat(string name) => globals.TryGetValue(name, out var value) ? value : 0;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            floats = new Dictionary<string, float>(source.floats);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var value) ? value : 0;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var value) ? value : Vector2.zero;
        /// <summary>
        /// In this stub, this is true only for names already set through SetFloat or
        /// SetTextureOffset. Unity answers from the properties that the material's shader declares.
        /// </summary>
        public bool HasProperty(string name) => floats.ContainsKey(name) || offsets.ContainsKey(name);
    }

    /// <summary>material gives this renderer its own copy of the shared material on first use.</summary>
    public class Renderer : Component
    {
        public Material sharedMaterial;
        Material instance;
        public Material material => instance ?? (instance = new Material(sharedMaterial));
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000;
    }

    public static class Graphics
    {
        /// <summary>
        /// The body is empty in this stub, so nothing reaches dest. Unity renders source into dest
        /// through the material.
        /// </summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        float simulationSpeed = 1;
        public void Play() => isPlaying = true;
        public MainModule main => new MainModule { system = this };

        public struct MainModule
        {
            internal ParticleSystem system;
            public float simulationSpeed { get => system.simulationSpeed; set => system.simulationSpeed = value; }
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public static class RenderSettings
    {
        public static Color fogColor = Color.white;
        public static float fogStartDistance, fogEndDistance = 300;
    }

    public static class Screen
    {
        /// <summary>
        /// Starts at a fixed 1080 by 1920 in this stub. Unity reports the actual window or display
        /// size.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever machine runs it. Unity reports the platform
        /// the player was built for.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate = -1;
        /// <summary>The folder saves go to; the host and the tests may point it elsewhere.</summary>
        public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "runner")).FullName;
        /// <summary>
        /// Only logs the address. Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[Open URL] " + url);
        public static void Quit() => Host.Quit();
    }

    public enum FullScreenMovieControlMode { Full, Hidden }
    public enum FullScreenMovieScalingMode { AspectFit, AspectFill }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            // Only logs the path and returns true at once, with no playback. Unity plays the movie
            // full screen.
            Debug.Log("[Movie] " + path);
            return true;
        }
    }

    public class WWW
    {
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    /// <summary>Public and [SerializeField] fields, not [NonSerialized] ones.</summary>
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))));

        public static string ToJson(object obj) => JsonSerializer.Serialize(Fields(obj.GetType()).ToDictionary(f => f.Name, f => f.GetValue(obj)));

        public static T FromJson<T>(string json)
        {
            var obj = Activator.CreateInstance<T>();
            using (var document = JsonDocument.Parse(json))
                foreach (var field in Fields(typeof(T)))
                    if (document.RootElement.TryGetProperty(field.Name, out var value))
                        field.SetValue(obj, value.Deserialize(field.FieldType));
            return obj;
        }
    }
}
