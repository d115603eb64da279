/*
 * Backs the character creation screen: gender choice, browsing random looks with a short history,
 * and sending the new character to the server. CharacterSpriteSelect has GeneratorMain randomize,
 * show and record looks. CreateCharacter sends the name, gender and current recipe as
 * "createchar". A successful response stores name, gender, recipe and server hash in PlayerPrefs,
 * where CharactersStorage later reads the name and gender and sends the hash with each data
 * upload; the fader then starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AppSettings;
using Characters.Generator;
using Characters.Generator.Classes;
using Server;
using Server.JsonClasses;


public class CreateCharacterScript : MonoBehaviour
{
    public InputField CharacterName;

    /// <summary>
    /// This enum is separate from the gender enums in RecipeClass and ParametersClass; only its
    /// name, Male or Female, is sent.
    /// </summary>
    public CharacterGenderState CharacterGender = CharacterGenderState.Male;

    public int CharacterSprite = 1;

    /// <summary>
    /// Set while a create request is outstanding or has succeeded, so repeated taps send one
    /// request; cleared on any failure.
    /// </summary>
    private bool DataSend = false;

    /// <summary>
    /// Looks shown so far as recipe JSON, newest last, capped at 10 entries.
    /// </summary>
    private List<string> LastRecipe = new List<string>();

    public void MaleFemaleSelect(int state)
    {
        CharacterGenderState OldGender = CharacterGender;

        // Values other than 0 and 1 leave the gender unchanged.
        if(state == 0)
        {
            CharacterGender = CharacterGenderState.Male;
        }

        if(state == 1)
        {
            CharacterGender = CharacterGenderState.Female;
        }

        // Looks of the other gender can't be shown on the new body.
        if(CharacterGender != OldGender)
        {
            LastRecipe.Clear();
        }
    }

    public enum CharacterGenderState
    {
        Male = 0,
        Female = 1
    }

    /// <summary>
    /// State 1 always makes a new random look and pushes it. Any other state drops the look on
    /// screen and shows the one stored before it, or randomizes when there is none.
    /// </summary>
    public void CharacterSpriteSelect(int state)
    {
        if(state == 1) // Next
        {
            GeneratorMain.RandomGenerate();
            GeneratorMain.LoadRecipe();

            LastRecipe.Add(GeneratorMain.GenerateRecipe());

        } else if (LastRecipe.Count > 1) {
            
            // The top entry is the look on screen: it is dropped, and the one below it is shown.
            LastRecipe.RemoveAt(LastRecipe.Count - 1);
            GeneratorMain.LastBody.Recipe = JsonUtility.FromJson<RecipeClass>(LastRecipe[LastRecipe.Count - 1]);
            GeneratorMain.LoadRecipe();
            
        } else {
            GeneratorMain.RandomGenerate();
            GeneratorMain.LoadRecipe();

            LastRecipe.Add(GeneratorMain.GenerateRecipe());
        }

        // When the 11th look is stored the count reaches 11, so the oldest is dropped and 10
        // remain.
        if(LastRecipe.Count > 10)
        {
            LastRecipe.RemoveAt(0);
        }
    }

    public void CreateCharacter()
    {
        if (DataSend) { return; }

        // Names under three characters are rejected with a translated message, and nothing is
        // sent.
        if (CharacterName.text.Length < 3)
        {
            SystemMessage.SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#2"]);
        }
        else
        {
            CreatCharacterClass C = new CreatCharacterClass();
            // A signed-in platform user's ID is attached unless it equals "1000".
            if(Social.localUser.authenticated && Social.localUser.id != "1000")
            {
                C.GPlayConnect = true;
                C.GPlayID = Social.localUser.id;
            }
            C.Character_Name = CharacterName.text;
            C.Character_Gender = CharacterGender.ToString();
            RecipeClass recipeClass = JsonUtility.FromJson<RecipeClass>(GeneratorMain.GenerateRecipe());
            // The weapon index is set to 5 on the copy that is sent, whatever the roll chose; the
            // body on screen keeps its own recipe.
            recipeClass.Equipment.Weapon = 5;
            C.Character_Recipe = JsonUtility.ToJson(recipeClass);
            string JsonString = JsonUtility.ToJson(C);


            DataSend = true;
            Request.Instance.Json("createchar", JsonString, CreateCharacterResponse);
        }
    }

    public void CreateCharacterResponse(string s)
    {
        // A response of "error" counts as failure; clearing DataSend allows another attempt.
        if (s == "error") {  DataSend = false; return; }

        ReturnClass R = JsonUtility.FromJson<ReturnClass>(s);

        // ReturnCode 0 is success; any other code is logged and creation can be tried again.
        if (R.ReturnCode == 0)
        {
            AppSettings.PlayerPrefsLoader.SetString("Character_Name", R.Character_Name);

            AppSettings.PlayerPrefsLoader.SetString("Character_Gender", R.Character_Gender);

            AppSettings.PlayerPrefsLoader.SetString("Character_Recipe", R.Character_Recipe);

            // This hash is what CharactersStorage attaches to later data uploads.
            AppSettings.PlayerPrefsLoader.SetString("ServerHashCode", R.hash);

            FaderMain.Instance.StartFaderIn(2, 0f);
        }
        else
        {
            DataSend = false;
            Debug.Log("CreateCharacter Return Code "+R.ReturnCode);
        }
    }

    public void UIAudio(string Sound)
    {
        Audio.AudioMain.PlayUISound(Sound);
    }

    public class ReturnClass
    {
        public int ReturnCode;
        public string Character_Name;
        public string Character_Gender;
        public string Character_Recipe;
        public string hash = string.Empty;
    }
}
