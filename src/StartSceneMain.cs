/*
 * Runs the start scene's sign-in. Start activates Google Play Games and authenticates, then
 * SocialAuthEnd picks a path. With a usable social ID, GPlayAuth posts "getchar" by social ID; a
 * transport error or nonzero ResponseCode falls back to HashCodeAuth, which posts "getchar" with
 * the stored ServerHashCode. A successful reply goes to GetCharResponse, which writes server data
 * to prefs unless the local save is newer, then calls StartFaderIn with 2 or 3. When no character
 * can be recovered, a default male preview is shown and StartFaderOut is called. AnimRandomizer
 * loops the preview body's animations throughout.
 */
using Characters.Generator;
using Characters.Parameters;
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class StartSceneMain : MonoBehaviour
{
    //public
    public Text VersionText;

    public CreateCharacterScript CCS;

    /// <summary>
    /// World position given to the preview player that SetCharacter instantiates.
    /// </summary>
    public Vector3 CharPosition = new Vector3(0f, 4.4f, 0f);

    //Start/Stop/Updates
    #region << //===== Events =====\\ >>

    private void Start()
    {
        VersionText.text = "mod by modsite.example";

        GooglePlayGames.PlayGamesPlatform.Activate();
        // The result is handed to SocialAuthEnd, where every later step of sign-in happens.
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
                Debug.Log("GPlay Auth Success");
            if (!success)
                Debug.Log("GPlay Auth Failure");

            SocialAuthEnd(success);
        });
    }

    #endregion << //===== Events =====// >>

    //Methods
    #region << //===== Methods =====\\ >>

    public void SocialAuthEnd(bool success)
    {
        string UserID = "0";

        if (success)
        {
            // An id of "1000" counts as not signed in even when success is reported, so UserID
            // stays "0".
            if (Social.localUser.id != "1000")
            {
                VersionText.text += " [GPlay Auth]";
                UserID = Social.localUser.id;
            }
            else
                VersionText.text += " [GPlay No Auth]";
        }
        else
            VersionText.text += " [GPlay No Auth]";

        // Only a real social ID triggers the server lookup; otherwise the hash lookup needs both a
        // stored name and hash, and without them a default male character is shown.
        if (success && UserID != "0" && UserID != "1000")
            GPlayAuth(UserID);
        else
        {
            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name") && AppSettings.PlayerPrefsLoader.HasKey("ServerHashCode"))
                HashCodeAuth();
            else
            {
                SetCharacter("Male");
                FaderMain.Instance.StartFaderOut();
            }
        }

        // The animation loop starts on every path, whatever the sign-in result.
        StartCoroutine(AnimRandomizer());
    }


    //GPlayAuth
    private void GPlayAuth(string SocialUserID)
    {
        RequestCharacter Request = new RequestCharacter();

        Request.Version = Application.version;
        Request.BySocialID = true;
        Request.SocialID = SocialUserID;

        // The stored hash is sent too, but only when both the name and the hash keys exist.
        if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name") && AppSettings.PlayerPrefsLoader.HasKey("ServerHashCode"))
            Request.ServerHashCode = AppSettings.PlayerPrefsLoader.GetString("ServerHashCode");

        // The reply arrives later in GPlayAuthResponse; if another request is running, this one
        // waits in the queue.
        Server.Request.Instance.Json("getchar", JsonUtility.ToJson(Request), new Server.Request.Delegate(GPlayAuthResponse));
    }

    public void GPlayAuthResponse(string s)
    {
        // A transport error or a nonzero ResponseCode both fall back to the hash lookup instead of
        // ending sign-in.
        if (s != "error")
        {
            ResponseClass Responce = JsonUtility.FromJson<ResponseClass>(s);

            if (Responce.ResponseCode == 0)
                GetCharResponse(Responce);
            else
                HashCodeAuth();
        }
        else
            HashCodeAuth();
    }

    //HashCodeAuth
    private void HashCodeAuth()
    {
        // The keys are checked again because this is also reached from GPlayAuthResponse, where
        // they may be absent.
        if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name") && AppSettings.PlayerPrefsLoader.HasKey("ServerHashCode"))
        {
            RequestCharacter Request = new RequestCharacter();

            Request.Version = Application.version;
            Request.ServerHashCode = AppSettings.PlayerPrefsLoader.GetString("ServerHashCode");

            Server.Request.Instance.Json("getchar", JsonUtility.ToJson(Request), new Server.Request.Delegate(HashCodeAuthResponse));
        }
        else
        {
            SetCharacter("Male");
            FaderMain.Instance.StartFaderOut();
        }
    }

    public void HashCodeAuthResponse(string s)
    {
        // On a transport error, GetCharResponse runs with LoadLocal true, so only the local prefs
        // are used and no server data is written.
        if (s != "error")
        {
            ResponseClass Responce = JsonUtility.FromJson<ResponseClass>(s);

            if (Responce.ResponseCode == 0)
                GetCharResponse(Responce);
            else
            {
                // The server rejected the stored hash, so local prefs are soft-cleared and a fresh
                // default character is shown.
                AppSettings.PlayerPrefsLoader.SoftClear();
                SetCharacter("Male");
                FaderMain.Instance.StartFaderOut();
            }
        }
        else
            GetCharResponse(null, true);
    }

    [Serializable]
    public class RequestCharacter
    {
        public string Version;
        public bool BySocialID;
        public string SocialID;
        public string ServerHashCode;
    }

    [Serializable]
    public class ResponseClass
    {
        /// <summary>
        /// In both response handlers, 0 means the character was found.
        /// </summary>
        public int ResponseCode = 0;
        public int AccID;
        public string param;
        public string Character_Name;
        public string Character_Gender;
        public string Character_Recipe;
        public string hash;
        /// <summary>
        /// Parsed as "yyyy-MM-dd HH:mm:ss"; the value "0001-01-01 00:00:00" skips the save-time
        /// comparison.
        /// </summary>
        public string Last_Active;
        /// <summary>
        /// Inverted flag: 0 turns SettingsGlobal.isAchievements on and any other value turns it
        /// off.
        /// </summary>
        public int isAchievements;
        public string Achievements = string.Empty;
    }

    public void GetCharResponse(ResponseClass Response, bool LoadLocal = false)
    {
        // True when the local save is newer; the server's name, gender, recipe, parameters and
        // achievements are then not written.
        bool IsLoaded = false;

        if (!LoadLocal)
        {
            // Check Save Time
            if (AppSettings.PlayerPrefsLoader.HasKey("DataLastSave") && Response.Last_Active != "0001-01-01 00:00:00")
            {
                DateTime ServerChar = DateTime.ParseExact(Response.Last_Active, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                DateTime LocalChar = DateTime.ParseExact(AppSettings.PlayerPrefsLoader.GetString("DataLastSave"), AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);

                // If the server's Last_Active is earlier than DataLastSave, Compare is negative
                // and local data is kept; equal times let the server copy win.
                int SaveTimeCompare = DateTime.Compare(ServerChar, LocalChar);

                if (SaveTimeCompare < 0)
                    IsLoaded = true;
            }

            // The hash and account ID are stored from the server even when local character data is
            // kept.
            AppSettings.PlayerPrefsLoader.SetString("ServerHashCode", Response.hash);
            AppSettings.PlayerPrefsLoader.SetInt("Character_ID", Response.AccID);

            if (Response.isAchievements == 0)
                AppSettings.SettingsGlobal.Instance.isAchievements = true;
            else
                AppSettings.SettingsGlobal.Instance.isAchievements = false;

            if (!IsLoaded)
            {
                AppSettings.PlayerPrefsLoader.SetString("Character_Name", Response.Character_Name);
                AppSettings.PlayerPrefsLoader.SetString("Character_Gender", Response.Character_Gender);
                AppSettings.PlayerPrefsLoader.SetString("Character_Recipe", Response.Character_Recipe);
                AppSettings.PlayerPrefsLoader.SetString("Character_Parameters", Response.param);

                // Achievements are overwritten only when the server sends a non-empty string.
                if (Response.Achievements != null && Response.Achievements != string.Empty)
                    AppSettings.PlayerPrefsLoader.SetString("Char_Achievements", Response.Achievements);
            }
        }

        // The LoadLocal path arrives here directly with a null Response, which this part never
        // reads.
        if (AppSettings.PlayerPrefsLoader.HasKey("Character_Parameters"))
        {
            ParametersClass.Parameters TempParams = JsonUtility.FromJson<ParametersClass.Parameters>(AppSettings.PlayerPrefsLoader.GetString("Character_Parameters"));

            // A non-positive distance is reset to the start, walking forward (direction 1).
            if (TempParams.DistanceFromStart <= 0)
            {
                TempParams.DistanceFromStart = 0;
                TempParams.WalkingDirection = 1;
            }

            bool IsCity = false;
            // An exact match is required: with a city at 500, a distance of 500 gives
            // StartFaderIn(2) and 499 gives StartFaderIn(3).
            for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++)
            {
                if (TempParams.DistanceFromStart == AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                {
                    IsCity = true;
                    break;
                }
            }

            if (IsCity)
                FaderMain.Instance.StartFaderIn(2, 0f);
            else
                FaderMain.Instance.StartFaderIn(3, 0f);
        }
        else
        {
            // Without saved parameters there is nothing to load, so prefs are soft-cleared and the
            // default character is shown.
            AppSettings.PlayerPrefsLoader.SoftClear();
            SetCharacter("Male");
            FaderMain.Instance.StartFaderOut();
        }
    }

    #endregion << //===== Methods =====// >>

    //Coroutines
    #region << //===== Coroutines =====\\ >>

    // Char

    public void SetCharacter(string Gender = "Male")
    {
        // A body of the other gender is destroyed through its parent object; a body of the same
        // gender is kept and nothing new is created.
        if (GeneratorMain.LastBody != null && GeneratorMain.LastBody.Recipe.Gender.ToString() != Gender)
        {
            Destroy(GeneratorMain.LastBody.transform.parent.gameObject);
            GeneratorMain.LastBody = null;
        }

        if (GeneratorMain.LastBody == null)
        {
            // For "Male" this loads the resource "Player/MalePlayer".
            GameObject ResourseObject = (ResourcesLoader.Loader.Load("Player/" + Gender + "Player", typeof(GameObject))) as GameObject;
            GameObject GOPlayer = Instantiate(ResourseObject);

            GOPlayer.transform.position = CharPosition;

            GeneratorMain.RandomGenerate();
            GeneratorMain.LoadRecipe();
        }
    }

    private IEnumerator AnimRandomizer()
    {
        // Endless cycle of Reset, Run, Reset and Punch, each followed by a wait bounded by
        // Skiper(5, true); LastBody is checked before each call because SetCharacter can destroy
        // and null it.
        while (true)
        {
            if (Characters.Generator.GeneratorMain.LastBody != null)
                Characters.Generator.GeneratorMain.LastBody.AnimatorEvents.Reset();

            for (int i = 0; i < HelpersScript.CorroutineHelper.Skiper(5, true); i++)
                yield return null;

            if (Characters.Generator.GeneratorMain.LastBody != null)
                Characters.Generator.GeneratorMain.LastBody.AnimatorEvents.Run();

            for (int i = 0; i < HelpersScript.CorroutineHelper.Skiper(5, true); i++)
                yield return null;

            if (Characters.Generator.GeneratorMain.LastBody != null)
                Characters.Generator.GeneratorMain.LastBody.AnimatorEvents.Reset();

            for (int i = 0; i < HelpersScript.CorroutineHelper.Skiper(5, true); i++)
                yield return null;

            if (Characters.Generator.GeneratorMain.LastBody != null)
                Characters.Generator.GeneratorMain.LastBody.AnimatorEvents.Punch();

            for (int i = 0; i < HelpersScript.CorroutineHelper.Skiper(5, true); i++)
                yield return null;
        }
    }

    #endregion << //===== Coroutines =====// >>
}
