/*
 * Opens the options panel, or its shop variant, under CanvasTrans. Each method instantiates its
 * resource prefab only when no instance is alive, stretches it over the whole canvas, and calls
 * OptionsUI.OpenOptions on it.
 */
using UnityEngine;

namespace UI.Options
{
    public class OptionsButton : MonoBehaviour
    {
        public Transform CanvasTrans;
        private GameObject InstantObject;

        public void OpenOptions()
        {
            // Both methods share InstantObject, so while one panel is alive the other method
            // reuses it instead of loading its own prefab. After OptionsUI destroys itself,
            // Unity's null check treats the reference as null and a fresh copy is made.
            if (InstantObject == null)
            {
                GameObject OptionsUI = ResourcesLoader.Loader.Load("UI/Options", typeof(GameObject)) as GameObject;
                InstantObject = Instantiate(OptionsUI, OptionsUI.transform.position, OptionsUI.transform.rotation);
            }
            InstantObject.transform.parent = CanvasTrans;
            RectTransform RectTrans = InstantObject.GetComponent<RectTransform>();
            // Anchors at 0 and 1 with zero offsets make the panel fill its parent exactly.
            RectTrans.anchorMin = Vector2.zero;
            RectTrans.anchorMax = Vector2.one;
            RectTrans.offsetMin = Vector2.zero;
            RectTrans.offsetMax = Vector2.zero;

            InstantObject.GetComponent<OptionsUI>().OpenOptions();
        }

        public void OpenShop()
        {
            if (InstantObject == null)
            {
                GameObject OptionsUI = ResourcesLoader.Loader.Load("UI/OptionsShop", typeof(GameObject)) as GameObject;
                InstantObject = Instantiate(OptionsUI, OptionsUI.transform.position, OptionsUI.transform.rotation);
            }
            InstantObject.transform.parent = CanvasTrans;
            RectTransform RectTrans = InstantObject.GetComponent<RectTransform>();
            RectTrans.anchorMin = Vector2.zero;
            RectTrans.anchorMax = Vector2.one;
            RectTrans.offsetMin = Vector2.zero;
            RectTrans.offsetMax = Vector2.zero;

            InstantObject.GetComponent<OptionsUI>().OpenOptions();
        }

        public void UIAudio(string Sound)
        {
            Audio.AudioMain.PlayUISound(Sound);
        }

    }
}
