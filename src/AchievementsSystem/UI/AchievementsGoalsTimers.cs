/*
 * Shows a non-interactive panel listing the timed achievements found in
 * AchievementsMain.CurrentPrefs, with one pooled GoalsTimersItem for each. Awake publishes the
 * instance in the static AchievementsMain.GoalsTimer, and Start hides the panel and starts a
 * polling coroutine. LoadData walks the achievements in list order, reuses or creates one item per
 * achievement whose Tmp flag is set, binds it and writes a type-specific translated label. It then
 * hides surplus items and shows the panel only when at least one timed achievement exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using AchievementsSystem.Classes;

namespace AchievementsSystem.UI { 
public class AchievementsGoalsTimers : MonoBehaviour {
    public CanvasGroup CG;
    public Transform Content;
    public GoalsTimersItem Prefab;
    
    /// <summary>
    /// Pool of row objects whose order matches the order of timed achievements; rows are
    /// reactivated or hidden but never destroyed here.
    /// </summary>
    List<GoalsTimersItem> LoadGOs = new List<GoalsTimersItem>();
    
    void Awake() {
        // Static registration: if several instances exist, the last one to wake is the one stored.
        AchievementsMain.GoalsTimer = this;
    } 
    
    void Start() {
        CG.alpha = 0;
        CG.interactable = false;
        CG.blocksRaycasts = false;
        
        StartCoroutine(Updater());
    }
    
    /// <summary>
    /// Loops for the component's lifetime, checking that preferences exist and are non-empty, then
    /// yields one frame per count; the loop bound calls HelpersScript.CorroutineHelper.Skiper(5f,
    /// true) again on every pass.
    /// </summary>
    IEnumerator Updater() {
        while(true) {
            bool CanLoad = true;
            if(AchievementsMain.CurrentPrefs == null) {
                CanLoad = false;
            }
            else if(AchievementsMain.CurrentPrefs.Acivements.Count == 0) {
                CanLoad = false;
            }
            
            if(CanLoad) {
            }
            
            for(int i = 0;i<HelpersScript.CorroutineHelper.Skiper(5f, true);i++) {  
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// Requires AchievementsMain.CurrentPrefs to be non-null, since it is dereferenced without a
    /// check. Example: achievements [timed, plain, timed] with one pooled row reuse LoadGOs[0] for
    /// the first timed entry and instantiate a second row for the next.
    /// </summary>
    public void LoadData() {
        GameObject LoadGo = Prefab.gameObject;
        
        bool HaveTmp = false;
        
        int TmpCount = 0;
        for(int i = 0;i<AchievementsMain.CurrentPrefs.Acivements.Count;i++) {
            if(AchievementsMain.CurrentPrefs.Acivements[i].Tmp) {
                TmpCount += 1;
                HaveTmp = true;
                
                    GoalsTimersItem Item = null;
                    // TmpCount is already incremented, so the row for the n-th timed achievement
                    // sits at index n-1.
                    if(LoadGOs.Count >= TmpCount) {
                        Item = LoadGOs[TmpCount-1];
                        Item.gameObject.SetActive(true);
                    }
                    else {
                        // Assigning transform.parent keeps the world transform, so the scale is
                        // reset to one after reparenting under Content.
                        GameObject LoadObject = (GameObject)Instantiate(LoadGo, LoadGo.transform.position, LoadGo.transform.rotation);
                        LoadObject.transform.parent = Content;
                        LoadObject.transform.localScale = Vector3.one;
                        LoadObject.SetActive(true);
                        Item = LoadObject.GetComponent<GoalsTimersItem>();
                        
                        LoadGOs.Add(Item);
                    }
                   
                    Item.Achievement = AchievementsMain.CurrentPrefs.Acivements[i];
                    if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.MonsterKill) {
                        // The enemy is looked up by the achievement's ID in EnemyDictionary, and
                        // its translated name replaces the %name% token.
                        string HeadLabelText = TranslationEngine.Instance.Trans["Achive_Timers_mKills"];
                        string MonsterName = TranslationEngine.Instance.Trans[(string)AppSettings.SettingsGlobal.Instance.EnemyDictionary[AchievementsMain.CurrentPrefs.Acivements[i].ID].Parameters.Name];
                        
                        HeadLabelText = HeadLabelText.Replace("%name%", MonsterName);
                        
                        Item.Label.text = HeadLabelText;
                    }
                    else if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.Kills) {
                        Item.Label.text = TranslationEngine.Instance.Trans["Achive_Timers_Kills"];
                    }
                    else if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.DistanceAll) {
                        string HeadLabelText = TranslationEngine.Instance.Trans["Achive_Timers_Dist"];
                        // TmpG/100 is integer division before rounding, so a goal of 2550 shows
                        // 25, not 26.
                        HeadLabelText = HeadLabelText.Replace("%dist%", Mathf.RoundToInt(AchievementsMain.CurrentPrefs.Acivements[i].TmpG/100).ToString());
                        Item.Label.text = HeadLabelText;
                    }
                    else if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.ArenaWins) {
                        Item.Label.text = TranslationEngine.Instance.Trans["Achive_Timers_ArenaWins"];
                    }                  
            }
        }
        
        // Rows beyond the current timed count are left over from earlier calls and are hidden.
        if(LoadGOs.Count > TmpCount) {
            for(int i = TmpCount; i<LoadGOs.Count; i++) {
                LoadGOs[i].gameObject.SetActive(false);
            }
        }
        
        // Both branches keep interactable and blocksRaycasts off, so the panel only changes
        // visibility and never takes input.
        if(!HaveTmp) {
            CG.alpha = 0;
            CG.interactable = false;
            CG.blocksRaycasts = false;
        }
        else {
            CG.alpha = 1;
            CG.interactable = false;
            CG.blocksRaycasts = false;
        }
    }
} 
}
