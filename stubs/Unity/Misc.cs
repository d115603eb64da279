// Stand-in for the Unity engine: Time, Debug, Application, Input, assets, AudioSource, Animator, Camera, attributes.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float unscaledDeltaTime;
        public static float timeScale = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));
        public static void LogException(Exception exception) => Console.Out.WriteLine("Exception: " + exception);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        /// <summary>The entry assembly's informational version, else "1.0"; a host may set it.</summary>
        public static string version { get; set; } = (Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "1.0").Split('+')[0];
        /// <summary>The stand-in is an Android device; a host may set it.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        /// <summary>Host side: set by Quit().</summary>
        public static bool QuitRequested;
        /// <summary>Host side: the last address OpenURL was given.</summary>
        public static string LastOpenedURL;
        public static void Quit() => QuitRequested = true;
        public static void OpenURL(string url) => LastOpenedURL = url;
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.KeyDown != null && Engine.KeyDown(key);
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text => content;
        public override string ToString() => content;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool mute;
        [NonSerialized] bool playing;
        [NonSerialized] List<AudioClip> played;

        /// <summary>Host side: every clip started by Play or PlayOneShot, in order.</summary>
        public List<AudioClip> PlayedClips => played ??= new List<AudioClip>();
        /// <summary>True from Play until Stop (clips have no length here) while the source is active and enabled.</summary>
        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy;

        public void Play()
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            playing = true;
            PlayedClips.Add(clip);
        }

        public void PlayOneShot(AudioClip c, float volumeScale = 1)
        {
            if (c != null && enabled && gameObject.activeInHierarchy) PlayedClips.Add(c);
        }

        public void Stop() => playing = false;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        [NonSerialized] Dictionary<string, object> parameters;
        Dictionary<string, object> P => parameters ??= new Dictionary<string, object>();

        public void SetBool(string name, bool value) => P[name] = value;
        public bool GetBool(string name) => P.TryGetValue(name, out object v) && v is bool b && b;
        public void SetInteger(string name, int value) => P[name] = value;
        public int GetInteger(string name) => P.TryGetValue(name, out object v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => P[name] = value;
        public float GetFloat(string name) => P.TryGetValue(name, out object v) && v is float f ? f : 0;
        public void SetTrigger(string name) => P[name] = true;
        public void ResetTrigger(string name) => P.Remove(name);
    }

    public class Camera : Behaviour { }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { public float height; public SpaceAttribute() : this(8) { } public SpaceAttribute(float height) { this.height = height; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type type) { m_Type0 = type; } }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
}
