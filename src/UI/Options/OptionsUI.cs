/*
 * Options panel that scales in and out and binds its toggles to
 * LocalOptions.LocalOptionsMain.LocalSettings. OpenOptions loads the saved values into the
 * toggles, shows the shop button only from build index 2 upward, sets the language flag and starts
 * opening. Update grows the panel, activates EnableAfterOpen once it reaches full scale, and after
 * CloseOptions shrinks it to zero, turns the group off and destroys the GameObject. Toggle
 * handlers write each setting back and save it. SendHelpMessage posts help text, with tags
 * removed, to the server at most once every 15 minutes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/*
 * Options UI, appear 2D
 * */
namespace UI.Options
{
    public class OptionsUI : MonoBehaviour
    {
        //Transform from its prefab
        public Transform Trans;
        //main canvas group (fading from here)
        public CanvasGroup Canvas;
        //toggles
        public Toggle Music;
        public Toggle Sound;
        public Toggle Notifi;
        public Toggle NotifiVibration;
        public Toggle NotifiSound;

        // Show options ui
        private bool Show;
        //state after fading
        private bool isOpen;

        //Help Input 
        public InputField HelpInput;
        //Store variable
        public GameObject ShopButton;

        //Game Version Label
        public Text VersionText;

        public Image LangIcon;

        //enabled after the open animation
        public List<GameObject> EnableAfterOpen = new List<GameObject>();

        public void Start()
        {
             VersionText.text = "mod by modsite.example";
        }

        void Update()
        {
            if (Show)
            {
                if(Canvas.alpha == 0){
                    Canvas.alpha = 1;
                }
                if(Canvas.interactable == false){
                    Canvas.interactable = true;
                }
                if(Canvas.blocksRaycasts == false){
                    Canvas.blocksRaycasts=true;
                }

                if(Trans.localScale!=Vector3.one){
                Trans.localScale=Vector3.MoveTowards(Trans.localScale,Vector3.one,Time.deltaTime*10);
                }
                // isOpen makes this activation run only once per panel, at the first frame at full
                // scale.
                if(Trans.localScale ==Vector3.one && isOpen == false){
                    for(int i =0 ; i<EnableAfterOpen.Count ; i++){
                        EnableAfterOpen[i].SetActive(true);
                    }
                    isOpen = true;
                }
            }
            // Show starts false, so OpenOptions must be called before the first Update or the
            // panel shrinks and destroys itself. OptionsButton calls it right after instantiating.
            if (!Show)
            {
                if(Trans.localScale!=Vector3.zero){
                Trans.localScale=Vector3.MoveTowards(Trans.localScale,Vector3.zero,Time.deltaTime*10);
                }
                else{
                    if(Canvas.alpha == 1){
                    Canvas.alpha = 0;
                }
                if(Canvas.interactable == true){
                    Canvas.interactable = false;
                }
                if(Canvas.blocksRaycasts == true){
                    Canvas.blocksRaycasts=false;
                }
                    // Closing always ends in destruction, which is how OptionsButton knows to
                    // create a new panel next time.
                    Destroy(gameObject);
                }
            }
        }


        //Prepare and open
        public void OpenOptions()
        {
            // Assigning isOn raises the toggle's onValueChanged when the value changes.
            // SetIsOnWithoutNotify does not, so the three notification toggles restore their state
            // without firing any bound handler.
            Music.isOn = LocalOptions.LocalOptionsMain.LocalSettings.MusicToggle;
            Sound.isOn = LocalOptions.LocalOptionsMain.LocalSettings.SoundToggle;
            Notifi.SetIsOnWithoutNotify(LocalOptions.LocalOptionsMain.LocalSettings.NotificationsToggle);
            NotifiVibration.SetIsOnWithoutNotify(LocalOptions.LocalOptionsMain.LocalSettings.NotificationsVibration);
            NotifiSound.SetIsOnWithoutNotify(LocalOptions.LocalOptionsMain.LocalSettings.NotificationsSound);

            // Open Shop button only in regions
            if (SceneManager.GetActiveScene().buildIndex < 2)
            {
                ShopButton.SetActive(false);
            }
            else
            {
                ShopButton.SetActive(true);
            }

            // The flag sprite is looked up by the current language under "UI/Country/".
            Sprite IconSprite = ResourcesLoader.Loader.Load("UI/Country/"+TranslationEngine.Instance.Language, typeof(Sprite)) as Sprite;
            LangIcon.sprite = IconSprite;
            Show = true;
        }

        //close it!
        public void CloseOptions()
        {
            Show = false;
        }

        //Toggle Music
        public void MusicToggle()
        {
            LocalOptions.LocalOptionsMain.LocalSettings.MusicToggle = Music.isOn;
            LocalOptions.LocalOptionsMain.SavePrefs();
            // Besides saving, this starts or stops music right away.
            if(!Music.isOn){
                Audio.AudioMain.StopMusic();
            }
            else{
                Audio.AudioMain.PlayMusic();
            }
        }

        //Toggle sounds
        public void SoundToggle()
        {
            LocalOptions.LocalOptionsMain.LocalSettings.SoundToggle = Sound.isOn;
            LocalOptions.LocalOptionsMain.SavePrefs();
        }

        public void NotificationsToggle()
        {
            // All three notification toggles are read together whichever one changed, then
            // notifications are rescheduled before saving.
            LocalOptions.LocalOptionsMain.LocalSettings.NotificationsToggle = Notifi.isOn;
            LocalOptions.LocalOptionsMain.LocalSettings.NotificationsVibration = NotifiVibration.isOn;
            LocalOptions.LocalOptionsMain.LocalSettings.NotificationsSound = NotifiSound.isOn;
            NotificationSystem.NotificationSystemMain.SetNotifications();

            LocalOptions.LocalOptionsMain.SavePrefs();
        }

        public void UIAudio(string Sound)
        {
            Audio.AudioMain.PlayUISound(Sound);
        }

        public void ShowAchivementsUI()
        {
            // Without an authenticated local user the call does nothing.
            if (Social.localUser.authenticated)
            {
                Social.ShowAchievementsUI();
            }
        }

        public void ShowLeaderboardUI()
        {
            if (Social.localUser.authenticated)
            {
                Social.ShowLeaderboardUI();
            }
        }

        /// <summary>
        /// Serialized with JsonUtility, so its public field names become the JSON keys.
        /// </summary>
        public class HelpMessageSend
        {
            public string ServerHashCode;
            public string Message;

        }

        /// <summary>
        /// Static, so the limit is shared by every panel and survives the panel being destroyed.
        /// Starting at MinValue lets the first send through.
        /// </summary>
        private static System.DateTime LastHelpSend = System.DateTime.MinValue;

        public void SendHelpMessage()
        {
            // Text of three characters or fewer is ignored without any message. The length is
            // measured before tags are stripped.
            if (HelpInput.text.Length <= 3)
            {
                return;
            }
            System.DateTime Now = System.DateTime.UtcNow;
            // For example, a second send 14 minutes after the first is refused, while one after 15
            // minutes or more goes through.
            if (Now.Subtract(LastHelpSend).TotalMinutes >= 15)
            {
                HelpMessageSend Help = new HelpMessageSend();
                Help.ServerHashCode = AppSettings.PlayerPrefsLoader.GetString("ServerHashCode");
                Help.Message = HelpInput.text;
                // The lazy pattern removes each tag-like span, so "<b>hi</b>" becomes "hi".
                Help.Message = System.Text.RegularExpressions.Regex.Replace(Help.Message, "<.*?>", string.Empty);
                Server.Request.Instance.Json("sendhelp",JsonUtility.ToJson(Help));
                // The time is recorded as soon as the request is issued.
                LastHelpSend = Now;
                SystemMessage.SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#3"],TranslationEngine.Instance.Trans["UI_Help_MessageSentText"]);
            }
            else
            {
                SystemMessage.SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"],TranslationEngine.Instance.Trans["UI_Help_MessageNotSent"]);
            }
        }

        public void OpenLangDialog()
        {
            // The flag is cleared before opening, so code reading it treats the language as
            // unselected until a new choice closes the dialog.
            LangSelector.LangIsSelected = false;
            LangSelector.Instance.OpenDialog();
        }
    }
}
