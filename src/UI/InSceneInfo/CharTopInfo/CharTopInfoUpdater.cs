/*
 * One floating info panel. LoadContent rebuilds its rows from InfoElements by cloning the Prefab
 * template, and Update lifts the panel toward local y 200 at 100 units per second. Once it is
 * within 5 units of that height, it adds itself to its starter's DiasableInfo pool and
 * deactivates, ready for CharTopInfoCanvasStarter.StartInfo to reuse it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InSceneInfo.CharTopInfo
{
    public class CharTopInfoUpdater : MonoBehaviour
    {

        //Components
        public Image Icon; //Иконка
        public Text InfoText; //Текст

        public class Elements
        {
            public Sprite Icon;
            public string Text;
        }

        public List<Elements> InfoElements = new List<Elements>();
        [HideInInspector]
        public CharTopInfoCanvasStarter CanvasStarter;

        public GameObject Prefab;

        private Transform ThisTransform;

        private Vector3 TempVector = Vector3.zero;

        //On Enable

        private void OnEnable()
        {

        }


        // START

        private void Start()
        {
            ThisTransform = transform;
        }


        //UPDATE

        public void Update()
        {
            TempVector = ThisTransform.localPosition;
            TempVector.y = Mathf.MoveTowards(TempVector.y, 200f, Time.deltaTime * 100f);
            ThisTransform.localPosition = TempVector;
            // Starting from y 0, the panel stops at about 195 after roughly 1.95 s. Deactivating
            // stops Update, so the panel joins the pool only once per trip. CanvasStarter must
            // already be set when this runs.
            if (Mathf.Abs(TempVector.y - 200f) <= 5f)
            {
                CanvasStarter.DiasableInfo.Add(this);
                gameObject.SetActive(false);
            }            
        }

        public void LoadContent()
        {
            Transform Pan = transform;
            // Destroy takes effect at the end of the frame, so childCount stays the same while
            // this loop runs. Every child except the template is removed.
            for (int i = 0; i < Pan.childCount; i++)
            {
                if (Pan.GetChild(i).gameObject != Prefab)
                {
                    Destroy(Pan.GetChild(i).gameObject);
                }
            }

            for (int i = 0; i < InfoElements.Count; i++)
            {
                if (InfoElements[i].Icon == null)
                {
                    // A clear colour hides the icon for a row that has none.
                    Icon.color = Color.clear;
                }
                else
                {
                    Icon.sprite = InfoElements[i].Icon;
                    Icon.color = Color.white;
                }

                InfoText.text = InfoElements[i].Text;

                // Icon and InfoText are written just before each clone is made, so each clone
                // takes on the values current at that moment when those components lie inside
                // Prefab.
                GameObject Instance = Instantiate(Prefab, Prefab.transform.position, Prefab.transform.rotation);
                Instance.transform.parent = Pan;
                Instance.transform.localScale = Vector3.one;
                Instance.SetActive(true);
            }
        }
    }
}
