using UnityEngine;
using UnityEngine.SceneManagement;

namespace GlobalObjects
{
    /// <summary>
    /// The start object of the first scene, kept across scenes (the first instance wins): starts
    /// the ads and the music; on each scene load it empties the enemy pools and offers an
    /// interstitial.
    /// </summary>
    public class GlobalObjectsMain : MonoBehaviour
    {
        public static GlobalObjectsMain Instance = null;

        void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
            Instance = this;

            ADS.ADSInit.Init();
            ADS.ADSMain.LoadADSData();
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        void Start()
        {
            Audio.AudioMain.PlayMusic();
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // The enemies of the scene left behind are gone with it.
            Characters.Enemy.EnemyMain.ClearAllEnemyLists();
            ADS.ADSMain.ShowNoRewardAd();
        }

        void OnDestroy()
        {
            if (Instance != this)
                return;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Instance = null;
        }
    }
}
