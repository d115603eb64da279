/*
 * A popup listing defeated enemies and the coins gained. Open rebuilds a list of text rows, one
 * per enemy ID with its count, sets the coin text and sets the show flag; Close clears the flag.
 * Update scales the panel toward full size while it is shown and toward zero when hidden. It
 * switches the canvas group off once the scale reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.BackgroundReward
{
    public class BackgroundRewardUpdater : MonoBehaviour
    {
        public static BackgroundRewardUpdater Instance { get; set; }

        public Transform Trans;
        public CanvasGroup Canvas;
        [Space(8)]
        public Text CoinsText;

        public Text ElementPrefab;
        public Transform Content;

        private bool Show = false;

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            if (Show)
            {
                if (Canvas.alpha == 0)
                {
                    Canvas.alpha = 1f;
                }

                if (Canvas.interactable == false)
                {
                    Canvas.interactable = true;
                }

                if (Canvas.blocksRaycasts == false)
                {
                    Canvas.blocksRaycasts = true;
                }

                if (Trans.localScale != Vector3.one)
                {
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 10f);
                }
            }

            if (Show == false)
            {
                if (Trans.localScale != Vector3.zero)
                {
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 10f);
                }
                else
                {
                    // Alpha, interactable and raycast blocking are only turned off after the
                    // shrink ends, so the panel still takes input while it animates closed.
                    if (Canvas.alpha == 1f)
                    {
                        Canvas.alpha = 0f;
                    }

                    if (Canvas.interactable)
                    {
                        Canvas.interactable = false;
                    }

                    if (Canvas.blocksRaycasts)
                    {
                        Canvas.blocksRaycasts = false;
                    }
                }
            }
        }

        public void Open(Dictionary<int, int> DefeatEnemies, int Coins)
        {
            // ElementPrefab stays as the template, and every other child is destroyed. Destroy is
            // deferred to the end of the frame, so the loop's indices stay valid.
            for (int a = 0; a < Content.childCount; a++)
            {
                if (Content.GetChild(a) != ElementPrefab.transform)
                {
                    Destroy(Content.GetChild(a).gameObject);
                }
            }

            foreach (KeyValuePair<int, int> item in DefeatEnemies)
            {
                // Enemy IDs missing from the settings dictionary are skipped without a row.
                if (!AppSettings.SettingsGlobal.Instance.EnemyDictionary.ContainsKey(item.Key))
                    continue;

                // The template's text is overwritten before each copy, and the clone takes that
                // text when it is created. The template itself ends up holding the last row's
                // text. An entry with value 3 gives "translated name: 3".
                ElementPrefab.text = TranslationEngine.Instance.Trans[AppSettings.SettingsGlobal.Instance.EnemyDictionary[item.Key].Parameters.Name]+": "+item.Value;
                GameObject SpawnGO = Instantiate(ElementPrefab.gameObject, ElementPrefab.transform.position, ElementPrefab.transform.rotation);
                // Assigning the parent keeps the world position copied from the template; the
                // scale is reset to one after.
                SpawnGO.transform.parent = Content;
                SpawnGO.transform.localScale = Vector3.one;
                SpawnGO.SetActive(true);
            }

            // Coins are shown with a leading plus, so 25 shows "+25" and 0 shows "+0".
            CoinsText.text = "+"+Coins.ToString();
            Show = true;
        }

        public void Close()
        {
            Show = false;
        }
    }
}
