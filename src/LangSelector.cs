/*
 * Applies the language saved under "SelectedLang" as soon as the component awakes, or opens the
 * picker dialog when nothing is saved yet. Choosing a language hands it to TranslationEngine,
 * saves it, hides the dialog and raises the static LangIsSelected flag.
 */
using UnityEngine;
using AppSettings;

public class LangSelector : MonoBehaviour
{
    public static LangSelector Instance
    {
        get;set;
    }
    /// <summary>
    /// Static and shared by the whole app. Only CloseDialog sets it to true, and
    /// OptionsUI.OpenLangDialog sets it back to false.
    /// </summary>
    public static bool LangIsSelected = false;

    public CanvasGroup Canvas;
    public TranslationEngine TEngine;

    void Awake()
    {
        Instance = this;
        if (PlayerPrefsLoader.HasKey("SelectedLang"))
        {
            SelectLang(PlayerPrefsLoader.GetString("SelectedLang"));
        }
        else
        {
            OpenDialog();
        }
    }

    public void OpenDialog()
    {
        Canvas.alpha = 1;
        Canvas.interactable = true;
        Canvas.blocksRaycasts = true;
    }

    public void CloseDialog()
    {
        Canvas.alpha = 0;
        Canvas.interactable = false;
        Canvas.blocksRaycasts = false;

        LangIsSelected = true;

    }
    public void SelectLang(string lang)
    {
        TEngine.SelectLanguage(lang);
        PlayerPrefsLoader.SetString("SelectedLang", lang);
        CloseDialog();
    }


}
