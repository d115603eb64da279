/*
 * Callbacks for UI events inside tutorial step objects: move the shared tutorial to its next step,
 * or play a named UI sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TutorialSystem
{
    public class TutorialSystemElement : MonoBehaviour
    {
        #region Callbacks

        public void NexStep()
        {
            TutorialSystemUpdater.Instance.TutorialStep();
        }
        public void UIAudio(string Sound)
        {
            Audio.AudioMain.PlayUISound(Sound);
        }

        #endregion
    }
}
