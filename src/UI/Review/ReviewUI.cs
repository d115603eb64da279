/*
 * Prompt panel controlled by an integer stored under a persisted key. On start, a missing value is
 * seeded from SettingsGlobal.ShowReview; the panel stays only when the value is exactly 0 and is
 * destroyed otherwise. Update scales it in at 5 units per second while shown. When hidden, it
 * turns the CanvasGroup off at once and then scales to zero. ShowReview stores -1, grants 5 Mana
 * to the player character, opens a fixed store link and closes. CloseReview resets any
 * non-negative value to ShowReview, so a stored -1 persists.
 */
using UnityEngine;
using AppSettings;

namespace UI.Review
{
    public class ReviewUI : MonoBehaviour
    {
        public Transform Trans;
        public CanvasGroup Canvas;
        private bool Show;



        void Start()
        {

            if (!PlayerPrefsLoader.HasKey("Review"))
            {
                PlayerPrefsLoader.SetInt("Review", AppSettings.SettingsGlobal.Instance.ShowReview);
            }

            // This is the same as testing for any nonzero value, so the check below is always true
            // when reached. For example, a seed of 3 destroys the panel, while a seed of 0 shows
            // it on first start.
            if (PlayerPrefsLoader.GetInt("Review") > 0 || PlayerPrefsLoader.GetInt("Review") < 0)
            {
                Destroy(gameObject);
                return;
            }
            if(PlayerPrefsLoader.GetInt("Review") == 0)
            {
                Show = true;
            }
        }

        void Update()
        {

            if (Show)
            {
                if (Canvas.alpha == 0)
                {
                    Canvas.alpha = 1;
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
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 5);
                }
            }

            // Unlike the other panels, interaction is switched off before the shrink starts, so
            // clicks are blocked during the shrink.
            if (!Show)
            {
                if (Canvas.alpha == 1)
                {
                    Canvas.alpha = 0;
                }
                if (Canvas.interactable == true)
                {
                    Canvas.interactable = false;
                }
                if (Canvas.blocksRaycasts == true)
                {
                    Canvas.blocksRaycasts = false;
                }
                if (Trans.localScale != Vector3.zero)
                {
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 5);
                }
            }
        }

        public void ShowReview()
        {
            PlayerPrefsLoader.SetInt("Review", -1); //Если готово записать в локальную память
            // Each call adds 5 Mana to the player character's parameters.
            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana += 5;
            Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.game");
            CloseReview();
        }
        public void CloseReview()
        {
            if (!PlayerPrefsLoader.HasKey("Review"))
            {
                PlayerPrefsLoader.SetInt("Review", AppSettings.SettingsGlobal.Instance.ShowReview);
            }
            else
            {
                // Only non-negative values are reset, so -1 from ShowReview keeps the panel from
                // appearing again; a missing key is seeded the same way as in Start.
                if (PlayerPrefsLoader.GetInt("Review") >= 0)
                {
                    PlayerPrefsLoader.SetInt("Review", AppSettings.SettingsGlobal.Instance.ShowReview);
                }

            }
            Show = false;
        }
    }
}
