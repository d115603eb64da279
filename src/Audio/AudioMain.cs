using UnityEngine;
using LocalOptions;

namespace Audio
{
    /// <summary>
    /// Sounds, interface sounds and music from Resources/Sounds, each on its own source of one
    /// object kept across scenes; sounds overlap, the music loops. Sounds play only while
    /// SoundToggle is on, music while MusicToggle is on.
    /// </summary>
    public class AudioMain : MonoBehaviour
    {
        public static AudioMain Instance;

        public AudioSource SoundSource;
        public AudioSource UISource;
        public AudioSource MusicSource;

        void Awake()
        {
            Instance = this;
            SoundSource = gameObject.AddComponent<AudioSource>();
            UISource = gameObject.AddComponent<AudioSource>();
            MusicSource = gameObject.AddComponent<AudioSource>();
            MusicSource.loop = true;
        }

        private static AudioMain Get()
        {
            if (Instance == null)
            {
                GameObject Obj = new GameObject("AudioMain");
                DontDestroyOnLoad(Obj);
                Obj.AddComponent<AudioMain>();
            }
            return Instance;
        }

        private static void Play(AudioSource Source, string Path)
        {
            Source.Stop();
            Source.clip = ResourcesLoader.Loader.Load(Path, typeof(AudioClip)) as AudioClip;
            Source.Play();
        }

        public static void PlaySound(string Sound)
        {
            if (LocalOptionsMain.LocalSettings.SoundToggle)
            {
                Get().SoundSource.PlayOneShot(ResourcesLoader.Loader.Load("Sounds/" + Sound, typeof(AudioClip)) as AudioClip);
            }
        }

        public static void PlayUISound(string Sound)
        {
            if (LocalOptionsMain.LocalSettings.SoundToggle)
            {
                Get().UISource.PlayOneShot(ResourcesLoader.Loader.Load("Sounds/UI/" + Sound, typeof(AudioClip)) as AudioClip);
            }
        }

        /// <summary>
        /// Starts the music unless it is already playing or switched off.
        /// </summary>
        public static void PlayMusic()
        {
            if (LocalOptionsMain.LocalSettings.MusicToggle && !Get().MusicSource.isPlaying)
            {
                Play(Instance.MusicSource, "Sounds/Music");
            }
        }

        public static void StopMusic()
        {
            Get().MusicSource.Stop();
        }
    }
}
