using System;
using System.Collections.Generic;
using UnityEngine;
using AppSettings;

/// <summary>
/// Texts of the current language, read from Resources/Lang/&lt;code&gt;. A scene may hold one (the
/// language dialog does); elsewhere Instance makes one that lives across scenes.
/// </summary>
public class TranslationEngine : MonoBehaviour
{
    public const string DefaultLanguage = "en";

    private static TranslationEngine _Instance;
    public static TranslationEngine Instance
    {
        get
        {
            if (_Instance == null)
            {
                GameObject Obj = new GameObject("TranslationEngine");
                DontDestroyOnLoad(Obj);
                Obj.AddComponent<TranslationEngine>();
            }
            return _Instance;
        }
        set { _Instance = value; }
    }

    public string Language = DefaultLanguage;
    public Dictionary<string, string> Trans = new Dictionary<string, string>();

    void Awake()
    {
        _Instance = this;
        if (Trans.Count == 0)
        {
            SelectLanguage(PlayerPrefsLoader.HasKey("SelectedLang") ? PlayerPrefsLoader.GetString("SelectedLang") : DefaultLanguage);
        }
    }

    /// <summary>
    /// Loads the texts of the language code; an unknown code falls back to the default language.
    /// </summary>
    public void SelectLanguage(string Code)
    {
        TextAsset Src = ResourcesLoader.Loader.Load("Lang/" + Code, typeof(TextAsset)) as TextAsset;
        if (Src == null)
        {
            Code = DefaultLanguage;
            Src = ResourcesLoader.Loader.Load("Lang/" + Code, typeof(TextAsset)) as TextAsset;
        }
        LangFileClass File = JsonUtility.FromJson<LangFileClass>(Src.text);
        Trans = new Dictionary<string, string>();
        foreach (LangFileClass.StringClass Item in File.Strings)
        {
            Trans[Item.Key] = Item.Text;
        }
        Language = Code;
    }

    [Serializable]
    public class LangFileClass
    {
        public List<StringClass> Strings = new List<StringClass>();

        [Serializable]
        public class StringClass
        {
            public string Key;
            public string Text;
        }
    }
}
