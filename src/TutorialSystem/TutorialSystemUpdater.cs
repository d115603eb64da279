/*
 * Runs a per-scene tutorial as a list of steps. Start reads from stored prefs the build indices of
 * scenes whose tutorial is finished, and shows the first step if the current scene is not among
 * them. Each TutorialStep call replaces this object's children with an instance of the next step's
 * object. It may also click a button, queue a scrollbar animation and give an item. After the last
 * step, it records the scene as finished. Update moves queued scrollbars one at a time toward
 * their targets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace TutorialSystem
{
    public class TutorialSystemUpdater : MonoBehaviour
    {
        #region Классы
        [System.Serializable]
        public class StepsClass
        {
            public GameObject StepGO;
            public Button ButtonClick;
            public ScrollerClass Scroller = new ScrollerClass();
            public AddItemClass AddItem = new AddItemClass();

            [System.Serializable]
            public class ScrollerClass
            {
                public Scrollbar Scroll;
                public float Value;
            }
            [System.Serializable]
            public class AddItemClass
            {
                public int ID;
                public int Count;
            }
        }

        /// <summary>
        /// Saved as JSON under one prefs key that all scenes share.
        /// </summary>
        public class JsonClass
        {
            public List<int> EndTutorialScenesIndex = new List<int>();
        }
        #endregion

        #region Параметры
        public static TutorialSystemUpdater Instance { get; set; }

        public List<StepsClass> Steps = new List<StepsClass>();
        /// <summary>
        /// A queue of scrollbar animations. Only the head moves, and it is removed once it reaches
        /// its target.
        /// </summary>
        private List<StepsClass.ScrollerClass> ScrollersList = new List<StepsClass.ScrollerClass>();
        public bool TutorialEnd = false;
        #endregion

        #region Скрытых классы и переменные 
        /// <summary>
        /// Index of the next step to show. TutorialStep increments it after spawning, and once it
        /// equals Steps.Count the next call finishes the tutorial.
        /// </summary>
        private int CurrentStep = 0;
        #endregion

        #region Unity function
        void Start()
        {
            // Set in Start rather than Awake, so Instance is unset until this object's Start has
            // run.
            Instance = this;

            int SceneIndex = SceneManager.GetActiveScene().buildIndex;
            if (AppSettings.PlayerPrefsLoader.HasKey("TutorialInfo"))
            {
                JsonClass info = JsonUtility.FromJson<JsonClass>(AppSettings.PlayerPrefsLoader.GetString("TutorialInfo"));
                if (!info.EndTutorialScenesIndex.Contains(SceneIndex))
                {
                    TutorialStep();
                }
                else
                {
                    TutorialEnd = true;
                }
            }
            else
            {
                TutorialStep();
            }
        }
        void Update()
        {
            if (ScrollersList.Count == 0)
                return;

            // The speed is one unit of scrollbar value per second, so going from 0 to 0.5 takes
            // about half a second. MoveTowards lands exactly on the target, so the equality check
            // below does end the animation.
            ScrollersList[0].Scroll.value = Mathf.MoveTowards(ScrollersList[0].Scroll.value, ScrollersList[0].Value, Time.deltaTime);
            if (ScrollersList[0].Scroll.value == ScrollersList[0].Value)
            {
                ScrollersList.RemoveAt(0);
            }
        }
        #endregion

        #region Функции
        public void TutorialStep()
        {
            // With no steps configured, nothing happens and the scene is never marked as finished.
            if (Steps.Count == 0) return;
            // Removes the previous step's instance. On the finishing call this also removes the
            // last step's object.
            for (int a = 0; a < transform.childCount; a++)
            {
                Destroy(transform.GetChild(a).gameObject);
            }

            if (Steps.Count > CurrentStep)
            {
                GameObject SpawnGO = Instantiate(Steps[CurrentStep].StepGO);

                RectTransform rt = SpawnGO.GetComponent<RectTransform>();
                // Stretched to fill the parent: anchors at the corners and zero offsets.
                rt.parent = transform;
                rt.localScale = Vector3.one;
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;

                if (Steps[CurrentStep].ButtonClick != null)
                {
                    // Invoking onClick runs the button's listeners directly, whether or not the
                    // button is interactable.
                    Steps[CurrentStep].ButtonClick.onClick.Invoke();
                }

                if (Steps[CurrentStep].Scroller.Scroll != null)
                {
                    ScrollersList.Add(Steps[CurrentStep].Scroller);
                }

                // An item ID of zero or less means the step gives no item.
                if (Steps[CurrentStep].AddItem != null)
                {
                    if (Steps[CurrentStep].AddItem.ID > 0)
                    {
                        InventorySystem.InventoryMain.AddItem(Steps[CurrentStep].AddItem.ID, Steps[CurrentStep].AddItem.Count);
                    }
                }

                CurrentStep++;
            }
            else
            {
                // Adds the current scene index to the stored list without duplicates and saves it,
                // so further calls just save the same list again.
                int SceneIndex = SceneManager.GetActiveScene().buildIndex;

                JsonClass ActiveInfo = null;
                if (AppSettings.PlayerPrefsLoader.HasKey("TutorialInfo"))
                {
                    ActiveInfo = JsonUtility.FromJson<JsonClass>(AppSettings.PlayerPrefsLoader.GetString("TutorialInfo"));
                }
                if (ActiveInfo == null)
                {
                    ActiveInfo = new JsonClass();
                }

                if (!ActiveInfo.EndTutorialScenesIndex.Contains(SceneIndex))
                {
                    ActiveInfo.EndTutorialScenesIndex.Add(SceneIndex);
                }

                AppSettings.PlayerPrefsLoader.SetString("TutorialInfo", JsonUtility.ToJson(ActiveInfo));
                TutorialEnd = true;
            }
        }
        #endregion
    }
}
