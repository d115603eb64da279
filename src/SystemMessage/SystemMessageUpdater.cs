/*
 * Modal message box with a title, a body and optional confirm buttons. ShowMessage fills the
 * texts, stores the callback, shows the buttons only when a callback is given, sets Show and plays
 * the "Ding" UI sound. Update then makes the CanvasGroup visible and grows the box to full scale.
 * When hidden, it shrinks the box to zero and only then turns the group off. HideMessage(true)
 * runs the stored callback once before closing, while HideMessage(false) closes without running
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SystemMessage
{
    public class SystemMessageUpdater : MonoBehaviour
    {

        public Text MessageLabel;
        public Text MessageText;
        public Transform Trans;
        public CanvasGroup canvasGroup;

        private static bool ActiveFrame = false;

        private System.Collections.IEnumerator OpenCorr;
        private System.Collections.IEnumerator CloseCorr;

        public static SystemMessageUpdater Instance
        {
            get;set;
        }

        private bool Show;

        /// <summary>
        /// Confirm callback. It is kept until HideMessage(true) runs it or a later ShowMessage
        /// replaces it.
        /// </summary>
        private Delegate delega;

        public GameObject Buttons;
        public void ShowMessage(string label, string text, Delegate del = null)
        {
            MessageLabel.text = label;
            MessageText.text = text;

            delega = del;
            // With no callback the message is a plain notice and shows no buttons.
            if (del != null)
            {
                Buttons.SetActive(true);
            }
            else
            {
                Buttons.SetActive(false);
            }

            Show = true;
            UIAudio("Ding");
        }

        public void HideMessage(bool del = false)
        {
            if (del && delega != null)
            {
                delega.Invoke();
                // Cleared after running, so a second confirmation cannot run the same action
                // again.
                delega = null;
            }
            Show = false;
        }

        void Awake()
        {
            Instance = this;
        }

        void LateUpdate()
        {
            ActiveFrame = false;
        }

        void Update()
        {

            if (Show)
            {
                if(canvasGroup.alpha ==0){
                    canvasGroup.alpha =1;
                }
                if(canvasGroup.interactable == false){
                    canvasGroup.interactable = true;
                }
                if(canvasGroup.blocksRaycasts == false){
                    canvasGroup.blocksRaycasts = true;
                }

                if(Trans.localScale!=Vector3.one){
                // MoveTowards limits the step by vector length. From zero to one the distance is
                // about 1.73, so at 10 units per second growing takes about 0.17 s.
                Trans.localScale=Vector3.MoveTowards(Trans.localScale,Vector3.one,Time.deltaTime*10);
                }
            }
            // While shrinking, the group stays visible and interactive; it is turned off only once
            // the scale is exactly zero.
            if (!Show) 
            {
                if(Trans.localScale!=Vector3.zero){
                Trans.localScale=Vector3.MoveTowards(Trans.localScale,Vector3.zero,Time.deltaTime*10);
                }
                else{
                    if(canvasGroup.alpha ==1){
                    canvasGroup.alpha =0;
                }
                if(canvasGroup.interactable == true){
                    canvasGroup.interactable = false;
                }
                if(canvasGroup.blocksRaycasts == true){
                    canvasGroup.blocksRaycasts = false;
                }
                }
                
            }

        }

        public void UIAudio(string Sound)
        {
            Audio.AudioMain.PlayUISound(Sound);
        }

        /// <summary>
        /// Parameterless callback type. FaderMain passes its ExitApplication method as one.
        /// </summary>
        public delegate void Delegate();
    }
}
