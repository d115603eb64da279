/*
 * Drives a full-screen loading overlay. It fades a CanvasGroup in, waits, loads a scene
 * asynchronously while showing an eased percentage, and fades the overlay out when asked. Callers
 * choose the target with StartFaderIn, by build index with an optional delay or by scene path, and
 * clear the overlay with StartFaderOut. Update runs a private state machine: Wait → Show → Loading
 * → Wait, or Hide → Wait. The LoadNewScene coroutine writes raw progress into percents, and Update
 * eases that value into the label. Update also opens a quit confirmation through
 * SystemMessageUpdater whenever Escape is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FaderMain : MonoBehaviour
{

    public CanvasGroup canvasGroup;

    public List<Sprite> LoadingImages = new List<Sprite>();
    public Text progressPercent;
    /// <summary>
    /// Displayed value, eased toward percents each frame so the label climbs smoothly instead of
    /// jumping with every progress reading.
    /// </summary>
    private float currentPercents = 0f;
    [HideInInspector]
    public float percents = 0;
    public Image faderImage;
    public static FaderMain Instance
    {
        get; private set;
    }

    public void Awake()
    {
        // The last FaderMain to awake becomes Instance.
        Instance = this;
    }
    private enum ShowState
    {
        Wait,
        Show,
        Hide,
        Loading
    }

    /// <summary>
    /// Starts as Wait, the enum's default value, so nothing fades until StartFaderIn or
    /// StartFaderOut is called.
    /// </summary>
    private ShowState Show;

    public int nextScene = 1;
    /// <summary>
    /// Seconds to hold the fully shown overlay before loading starts. The string overload of
    /// StartFaderIn leaves this unchanged, so it uses either the initial 2 or whatever a previous
    /// countdown left, which is zero or below once one has run.
    /// </summary>
    private float Waiting = 2f;

    void Update()
    {
        // The label is only refreshed while the overlay is at least partly visible.
        if(canvasGroup.alpha > 0){
            // Each frame moves a fraction Time.deltaTime*20 of the remaining gap. At 60 fps that
            // fraction is a third, so easing from 0 toward 90 shows 30, then 50, then about 63.
            // The snap above 99 exists because this easing alone never quite reaches 100.
            currentPercents = Mathf.Lerp(currentPercents,percents,Time.deltaTime*20);
            if(currentPercents>99){
                currentPercents=100;
            }
        progressPercent.text = Mathf.Round(currentPercents) + " %"; // Setup Percents
        }
        
        //If Show is set to wait it does nothing. 
        if (Show == ShowState.Hide) //If Show is set to Hide...
        {
            if (canvasGroup.alpha > 0f)
            {
                if (canvasGroup.interactable == false)
                {
                    canvasGroup.interactable = true;
                }
                if (canvasGroup.blocksRaycasts == false)
                {
                    canvasGroup.blocksRaycasts = true;
                }
                // At 2.5 alpha per second a full fade takes 0.4 s. Interaction and raycast
                // blocking stay on during the fade-out, so input is blocked until the overlay is
                // fully transparent.
                canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0f, Time.deltaTime * 2.5f);
            }
            else
            {
                Show = ShowState.Wait;
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            }
        }

        if (Show == ShowState.Show)
        {
            if (canvasGroup.alpha < 1f)
            {
                if (canvasGroup.interactable == false)
                {
                    canvasGroup.interactable = true;
                }
                if (canvasGroup.blocksRaycasts == false)
                {
                    canvasGroup.blocksRaycasts = true;
                }
                canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1f, Time.deltaTime * 2.5f);
            }
            else
            {
                // The delay only starts counting once alpha has reached exactly 1.
                if (Waiting > 0f)
                {
                    Waiting -= Time.deltaTime;
                }
                else
                {
                    Show = ShowState.Loading;
                }
            }
        }

        // Loading lasts a single frame. Switching back to Wait before starting the coroutine stops
        // it from being started again on the next frame.
        if (Show == ShowState.Loading)
        {
            Show = ShowState.Wait;
            StartCoroutine(LoadNewScene(nextScene));
        }

        // The confirm action of this message is ExitApplication, so confirming quits the
        // application.
        if(Input.GetKeyDown(KeyCode.Escape)){
            SystemMessage.SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#6"],TranslationEngine.Instance.Trans["System_Message_Text#9"],ExitApplication);
        }
    }

    public void ExitApplication(){
        Application.Quit();
    }

    /// <summary>
    /// From Wait or Hide this starts or continues the fade-out. It is ignored during a fade-in or a
    /// pending load, so a scene change cannot be interrupted.
    /// </summary>
    public void StartFaderOut()
    {
        if (Show == ShowState.Show) //Are we already fading in or what?
        {
            return;
        }

        if(Show == ShowState.Loading){ //If we're in progress of loading scene
            return;
        }

        Show = ShowState.Hide;
    }

    /// <summary>
    /// Sets the target build index and the hold delay, then starts the fade-in. The load begins
    /// once alpha is 1 and the delay has run out.
    /// </summary>
    public void StartFaderIn(int scene, float waiting = 0f)
    {
        nextScene = scene;
        Waiting = waiting;
        Show = ShowState.Show;
    }

    public void StartFaderIn(string scene)
    {
        // Converts a scene path from the build settings into a build index. Waiting keeps its
        // current value.
        nextScene = SceneUtility.GetBuildIndexByScenePath(scene);
        Show = ShowState.Show;
    }

    private IEnumerator LoadNewScene(int nextScene)
    {
        // The outer loop runs once, because the break after the load finishes exits it.
        while (true)
        {
            var async = SceneManager.LoadSceneAsync(nextScene);
            while (!async.isDone)
            {
                // percents takes async.progress, as a percentage, only while it is at most 65.
                if(percents<=65){
                    // For example, readings of 0.3 and 0.6 set 30 and 60. If the next reading is
                    // 0.9, percents becomes 90 and stays there, because it now exceeds 65.
                    percents = async.progress * 100;
                }
                yield return null;
            }

            yield return async;
            break;
        }

    }
}
