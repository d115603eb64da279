/*
 * Builds the scrolling list of achievement rows and renders each row's label, reward icon and
 * progress bar. Awake publishes the instance as AchievementsMain.UI, which AchievementsItem uses
 * to redraw a row after a reward. OpenAchievements hides the list behind a loading object for two
 * seconds, ensures preferences are loaded, generates timed achievements, writes the countdown to
 * the next timed cycle, then recycles row objects and calls one Load…Achive method per achievement
 * type. Each Load method picks the reward sprite from rType, derives the bar range from fixed
 * thresholds or from TmpG, and switches the bar to a red claim state while the reward is not
 * received.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using AchievementsSystem.Classes;
using AchievementsSystem;

namespace AchievementsSystem.UI { 
public class AchievementsUpdater : MonoBehaviour {
    /// <summary>
    /// Static flag shared by all instances; cleared at the end of every frame and when this
    /// component is disabled.
    /// </summary>
    static bool ActiveFrame = false;
    
    public AchievementsItem ItemPrefab;
    public Transform ContentObject;
    public CanvasGroup ThisCanvas;
    public Text NewGoalsTimer;
    
    public CanvasGroup ScrollViewCanvas;
    public GameObject LoadingObject;
    /// <summary>
    /// Rows currently bound to achievements; OpenAchievements moves every non-null entry into
    /// DisableItemElementsPool and then takes rows back from the front of that list before
    /// instantiating new ones.
    /// </summary>
    public List<AchievementsItem> ItemElementsPool = new List<AchievementsItem>();
    public List<AchievementsItem> DisableItemElementsPool = new List<AchievementsItem>();
    /// <summary>
    /// Bar colour for received rewards; the loaders read it through AchievementsMain.UI, so the
    /// registered instance's value is the one applied.
    /// </summary>
    public Color FillNormalColor = Color.blue;
    
    /// <summary>
    /// Seconds the loading object stays up; OpenAchievements resets it to 2 and Update reveals the
    /// list once it reaches zero or below.
    /// </summary>
    float LoadingTimer = 2;
    
    void Awake() {
        AchievementsMain.UI = this;
    }
    
    void LateUpdate() {
        ActiveFrame = false;    
    }
    
    void OnDisable() {
        ActiveFrame = false;
    }
    
    /// <summary>
    /// After the countdown ends, the alpha and activeSelf checks make the reveal run once, and
    /// later frames do nothing until OpenAchievements hides the list again.
    /// </summary>
    void Update() {
        if(LoadingTimer > 0) {
            LoadingTimer -= Time.deltaTime;
        } 
        if(LoadingTimer <= 0) {
            if(ScrollViewCanvas.alpha == 0) {
                ScrollViewCanvas.alpha = 1;
                ScrollViewCanvas.interactable = true;
                ScrollViewCanvas.blocksRaycasts = true;
            }
            
            if(LoadingObject.activeSelf) {
                LoadingObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Returns early unless the object is active in the hierarchy and the canvas is visible; force
    /// bypasses only the check for build index 3.
    /// </summary>
    public void OpenAchievements(bool force = false) {
        if(!gameObject.activeSelf) {
            return;
        }
        if(!gameObject.activeInHierarchy) {
            return;
        }
        if(ThisCanvas.alpha == 0) {
            return;
        }
        // activeSelf is already known to be true here, so the condition reduces to !force.
        if(gameObject.activeSelf && !force) {
            if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 3) {
                return;
            }
        }
        
        // Hides the list and restarts the two-second loading delay before any rows are rebuilt.
        ScrollViewCanvas.alpha = 0;
        ScrollViewCanvas.interactable = false;
        ScrollViewCanvas.blocksRaycasts = false;
        LoadingObject.SetActive(true);
        LoadingTimer = 2;
        
        // Preferences load lazily on first open, while temporary achievements are generated on
        // every open.
        if(AchievementsMain.CurrentPrefs == null) {
            AchievementsMain.LoadAchivements();
        }
        
        AchievementsMain.GenerateTempAchivements();
        
        // The next cycle starts 4 hours after the stored begin time. Example: begin 10:00, now
        // 12:30 UTC gives 1 h 30 min, so the text becomes the prefix plus "1 <Hour> : 30
        // <Minutes>". When the cycle has already ended, the text is left as it was.
        if(AppSettings.PlayerPrefsLoader.HasKey("TmpAchivesCycle")) {
            DateTime BeginDT = DateTime.ParseExact(AppSettings.PlayerPrefsLoader.GetString("TmpAchivesCycle"), AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            DateTime EndDT = BeginDT.AddHours(4);
            int i = (DateTime.Compare(EndDT, DateTime.UtcNow));
				
            if(i > 0) {
                TimeSpan span = (EndDT.Subtract(DateTime.UtcNow));
				
                NewGoalsTimer.text = TranslationEngine.Instance.Trans["UI_Next_NewTmpAchives"]+" ";
				
				// Under a minute the whole text, prefix included, is replaced by "<1m"; with zero
				// hours the hour part is omitted, and 0 or 1 minute uses the singular key.
				if(span.TotalSeconds < 60) {
					NewGoalsTimer.text = "<1m";
				}
				else {
					if(span.Hours > 1) {
						NewGoalsTimer.text += span.Hours+" "+TranslationEngine.Instance.Trans["UI_Hours"]+" : ";
					}
					else if(span.Hours == 1) {
						NewGoalsTimer.text += span.Hours+" "+TranslationEngine.Instance.Trans["UI_Hour"]+" : ";
					}
					
					if(span.Minutes > 1)
						NewGoalsTimer.text += span.Minutes+" "+TranslationEngine.Instance.Trans["UI_Minutes"];
					else
						NewGoalsTimer.text += span.Minutes+" "+TranslationEngine.Instance.Trans["UI_Minute"];
				}
            }
        }
        
        // Unity's overloaded null check also drops rows whose objects were destroyed; those are
        // not carried into the disabled pool.
        for(int i = 0;i<ItemElementsPool.Count;i++) {
            if(ItemElementsPool[i] != null) {
                ItemElementsPool[i].gameObject.SetActive(false);
                DisableItemElementsPool.Add(ItemElementsPool[i]);
            }
        }
        ItemElementsPool.Clear();
        
        // Walks achievements in list order; ArenaLeague and TowerHeight entries get no row.
        for(int i = 0;i<AchievementsMain.CurrentPrefs.Acivements.Count;i++) {
            /* dont Show this in GameView */
            if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.ArenaLeague) {
                continue;
            }
            if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.TowerHeight) {
                continue;
            }
            
            AchievementsItem Item = null;
            // Reuses the oldest hidden row first; only when none is left is a new one instantiated
            // from ItemPrefab.
            if(DisableItemElementsPool.Count > 0) {
                Item = DisableItemElementsPool[0];
                DisableItemElementsPool.RemoveAt(0);
            }
            
            GameObject LoadObject = null;
            
            if(Item == null) {
                LoadObject = (GameObject)Instantiate(ItemPrefab.gameObject, ItemPrefab.transform.position, ItemPrefab.transform.rotation);
                // Reparenting with transform.parent keeps the world transform, so the scale is
                // reset to one under ContentObject.
                LoadObject.transform.parent = ContentObject;
                LoadObject.transform.localScale = Vector3.one;
                Item = LoadObject.GetComponent<AchievementsItem>();
            }
            else {
                LoadObject = Item.gameObject;
            }
                        
            // Loaders receive the achievement as an argument, so they do not depend on
            // Item.Achivement, which is assigned afterwards and read by the row's own Update.
            if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.CityAchive) {
                LoadCityAchive(Item, AchievementsMain.CurrentPrefs.Acivements[i]);
            }
            if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.Distance) {
                LoadDistanceAchive(Item, AchievementsMain.CurrentPrefs.Acivements[i]);
            }
            if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.DistanceAll) {
                LoadDistanceAllAchive(Item, AchievementsMain.CurrentPrefs.Acivements[i]);
            }
            if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.ArenaWins) {
                LoadArenaWinsAchive(Item, AchievementsMain.CurrentPrefs.Acivements[i]);
            }
            if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.Kills) {
                LoadKillsAchive(Item, AchievementsMain.CurrentPrefs.Acivements[i]);
            }
            
            if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.MonsterKill) {
                LoadMonsterKillsAchive(Item, AchievementsMain.CurrentPrefs.Acivements[i]);
            }
            
            Item.Achivement = AchievementsMain.CurrentPrefs.Acivements[i];
            
            ItemElementsPool.Add(Item);
            
            
            // Each timed row is moved to the top as it is reached, so later timed rows end above
            // earlier ones: timed A then B gives B, A, then the rest.
            if(AchievementsMain.CurrentPrefs.Acivements[i].Tmp)
                LoadObject.transform.SetAsFirstSibling();
            
            LoadObject.SetActive(true);
            
            // A non-timed ArenaWins row is hidden yet stays in ItemElementsPool, so it returns to
            // the disabled pool on the next open.
            if(AchievementsMain.CurrentPrefs.Acivements[i].Type == AchievementsPrefs.AcivementType.ArenaWins) {
                if(!AchievementsMain.CurrentPrefs.Acivements[i].Tmp) {
                    LoadObject.SetActive(false);
                }
            }
        }
        
        
    }
    
    /// <summary>
    /// City achievements have binary progress: Value 0 shows "0/1" with an empty bar, and any other
    /// value shows a full "1/1" bar or the red claim state.
    /// </summary>
    public void LoadCityAchive(AchievementsItem Item, AchievementsPrefs.AchivementClass Achivement) {
        Item.Label.text = TranslationEngine.Instance.Trans["Achive_City_"+Achivement.ID];
         
        // The sprite is loaded on each call; if rType matches none of the branches, the image
        // keeps its current sprite.
        Sprite RewardSprite = null;
        if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite;
        } 
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite;
        }
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Emeralds) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite;
        }
        if(RewardSprite != null)
            Item.RewardImage.sprite = RewardSprite;
        
        if(Achivement.Value == 0) {
            Item.FillBar.fillAmount = 0;
            Item.FillBarText.text = "0/1";
        }
        else {
            Item.FillBar.fillAmount = 1;
            Item.FillBarText.text = "1/1";
            
            if(!Achivement.Received) {
                Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
                Item.FillBar.color = Color.red;
                Item.FillBar.fillAmount = 1;
            }
            else {
                Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
            }
        }
    }
    /// <summary>
    /// Non-timed distance goals come from the AchievementsMain.DistanceAchives thresholds, and
    /// timed ones from TmpG with a zero start.
    /// </summary>
    public void LoadDistanceAchive(AchievementsItem Item, AchievementsPrefs.AchivementClass Achivement) {
        
        Item.Label.text = TranslationEngine.Instance.Trans["Achive_Distance"];
        
        Sprite RewardSprite = null;
        if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite;
        } 
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite;
        }
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Emeralds) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite;
        }
        if(RewardSprite != null)
            Item.RewardImage.sprite = RewardSprite;
        
        int OldAM = 0;
        int NewAM = 0;
        
        // Example with thresholds [1000, 5000, 10000] and Value 3000: the first pass sets OldAM
        // 1000, the second picks NewAM 5000. At exactly 5000 the equality branch takes the next
        // threshold, 10000, while OldAM stays 1000; Mathf.Min keeps the index in range at the last
        // threshold.
        if(!Achivement.Tmp) {
            for(int ia = 0;ia<AchievementsMain.DistanceAchives.Count;ia++) {
                if(Achivement.Value < AchievementsMain.DistanceAchives[ia] && Achivement.Value >= OldAM) {
                    NewAM = (int)AchievementsMain.DistanceAchives[ia];
                    break;
                }
                else if(Achivement.Value == AchievementsMain.DistanceAchives[ia] && Achivement.Value > OldAM) {
                    NewAM = (int)AchievementsMain.DistanceAchives[Mathf.Min(ia + 1, AchievementsMain.DistanceAchives.Count - 1)];
                    break;
                }
                
                OldAM = (int)AchievementsMain.DistanceAchives[ia];
            }
        }
        else {
            NewAM = Achivement.TmpG;
        }
        
        // Values are divided by 100 in integer arithmetic for display. Example: 3000 of 1000 to
        // 5000 shows "30/50", with fill (2000 / 40) / 100 = 0.5.
        Item.FillBarText.text = Mathf.RoundToInt(Achivement.Value/100)+"/"+Mathf.RoundToInt(NewAM/100);
        Item.FillBar.fillAmount = ((Achivement.Value-OldAM)/((NewAM-OldAM)/100f))/100f;
        // An unclaimed reward overrides the progress text and forces a full red bar.
        if(!Achivement.Received) {
            Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
            Item.FillBar.color = Color.red;
            Item.FillBar.fillAmount = 1;
        }
        else {
            Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
        }
    }
    
    /// <summary>
    /// Handles timed entries only; for a non-timed entry it returns at once and leaves the row's
    /// previous content untouched.
    /// </summary>
    public void LoadDistanceAllAchive(AchievementsItem Item, AchievementsPrefs.AchivementClass Achivement) {
        if(!Achivement.Tmp) {
            return;
        }
        
        string HeadLabelText = TranslationEngine.Instance.Trans["Achive_AllDistance"];
        // The %dist% token receives TmpG/100 after integer division.
        HeadLabelText = HeadLabelText.Replace("%dist%", Mathf.RoundToInt(Achivement.TmpG/100).ToString());
        Item.Label.text = HeadLabelText;
        
        Sprite RewardSprite = null;
        if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite;
        } 
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite;
        }
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Emeralds) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite;
        }
        if(RewardSprite != null)
            Item.RewardImage.sprite = RewardSprite;
        
        // The range always starts at zero with TmpG as the end. Example: Value 1500 of TmpG 3000
        // gives (1500 / 30) / 100 = 0.5.
        float OldAM = 0;
        float NewAM = 0;
        
        NewAM = Achivement.TmpG;
        
        Item.FillBarText.text = Mathf.RoundToInt(Achivement.Value/100)+"/"+Mathf.RoundToInt(NewAM/100);
        Item.FillBar.fillAmount = ((Achivement.Value-OldAM)/((NewAM-OldAM)/100))/100;
        if(!Achivement.Received) {
            Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
            Item.FillBar.color = Color.red;
            Item.FillBar.fillAmount = 1;
        }
        else {
            Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
        }
    }
    
    /// <summary>
    /// Timed entries only; the label comes from the timer key and the text shows raw counts such as
    /// "3/5".
    /// </summary>
    public void LoadArenaWinsAchive(AchievementsItem Item, AchievementsPrefs.AchivementClass Achivement) {
        if(!Achivement.Tmp) {
            return;
        }
        
        string HeadLabelText = TranslationEngine.Instance.Trans["Achive_Timers_ArenaWins"];
        Item.Label.text = HeadLabelText;
        
        Sprite RewardSprite = null;
        if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite;
        } 
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite;
        }
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Emeralds) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite;
        }
        if(RewardSprite != null)
            Item.RewardImage.sprite = RewardSprite;
        
        float OldAM = 0;
        float NewAM = 0;
        
        NewAM = Achivement.TmpG;
        
        Item.FillBarText.text = Achivement.Value+"/"+NewAM;
        Item.FillBar.fillAmount = ((Achivement.Value-OldAM)/((NewAM-OldAM)/100))/100;
        if(!Achivement.Received) {
            Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
            Item.FillBar.color = Color.red;
            Item.FillBar.fillAmount = 1;
        }
        else {
            Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
        }
    }
    
    /// <summary>
    /// Non-timed kill goals step through powers of ten, starting at 10.
    /// </summary>
    public void LoadKillsAchive(AchievementsItem Item, AchievementsPrefs.AchivementClass Achivement) {
        Item.Label.text = TranslationEngine.Instance.Trans["Achive_Kills"];
        
        Sprite RewardSprite = null;
        if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite;
        } 
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite;
        }
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Emeralds) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite;
        }
        if(RewardSprite != null)
            Item.RewardImage.sprite = RewardSprite;
        
        float OldAM = 0;
        float NewAM = 0;
        // Example: Value 250 passes 10 and 100 (OldAM 100) and stops at 1000, giving "250/1000"
        // and fill (150 / 9) / 100 ≈ 0.17. Value 0 stops at 10 with OldAM 0.
        if(!Achivement.Tmp) {
            int t = 1;
            while(true) {
                NewAM = Mathf.Pow(10, t);
                if(Achivement.Value < NewAM) {
                    break;
                }
                else {
                    OldAM = NewAM;
                }
            
                t += 1;
            }
        }
        else {
            NewAM = Achivement.TmpG;
        }
        
        Item.FillBarText.text = Achivement.Value+"/"+NewAM;
        Item.FillBar.fillAmount = ((Achivement.Value-OldAM)/((NewAM-OldAM)/100))/100;
        if(!Achivement.Received) {
            Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
            Item.FillBar.color = Color.red;
            Item.FillBar.fillAmount = 1;
        }
        else {
            Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
        }
    }
    
    
    /// <summary>
    /// The label is the translated monster-kill text plus the enemy's translated name, looked up by
    /// the achievement ID.
    /// </summary>
    public void LoadMonsterKillsAchive(AchievementsItem Item, AchievementsPrefs.AchivementClass Achivement) {
        Item.Label.text = TranslationEngine.Instance.Trans["Achive_MonsterKills"]+" "+TranslationEngine.Instance.Trans[(string)AppSettings.SettingsGlobal.Instance.EnemyDictionary[Achivement.ID].Parameters.Name];
        
        Sprite RewardSprite = null;
        if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Bricks) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/Bricks_1", typeof(Sprite)) as Sprite;
        } 
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Coins) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/CoinsBonusIcon", typeof(Sprite)) as Sprite;
        }
        else if(Achivement.rType == AchievementsSystem.Classes.AchievementsPrefs.RewardType.Emeralds) {
            RewardSprite = ResourcesLoader.Loader.Load("UI/RedEmerald", typeof(Sprite)) as Sprite;
        }
        if(RewardSprite != null)
            Item.RewardImage.sprite = RewardSprite;
        
        float OldAM = 0;
        float NewAM = 0;
        
        // Thresholds are powers of the enemy's AchivementModify, so the loop ends only when that
        // base is above 1. Example: base 3 and Value 10 pass 3 and 9 and stop at 27, giving
        // "10/27" and fill (1 / 0.18) / 100 ≈ 0.056.
        if(!Achivement.Tmp) {
            int t = 1;
            while(true) {
                NewAM = Mathf.Pow(AppSettings.SettingsGlobal.Instance.EnemyDictionary[Achivement.ID].AchivementModify, t);
                if(Achivement.Value < NewAM) {
                    break;
                }
                else {
                    OldAM = NewAM;
                }
            
                t += 1;
            }
        }
        else {
            NewAM = Achivement.TmpG;
        }
        
        Item.FillBarText.text = Achivement.Value+"/"+NewAM;
        Item.FillBar.fillAmount = ((Achivement.Value-OldAM)/((NewAM-OldAM)/100))/100;
        // An unclaimed reward replaces the count with the claim text and shows a full red bar;
        // otherwise the normal colour is restored.
        if(!Achivement.Received) {
            Item.FillBarText.text = TranslationEngine.Instance.Trans["UI_GetAchiveReward"];
            Item.FillBar.color = Color.red;
            Item.FillBar.fillAmount = 1;
        }
        else {
            Item.FillBar.color = AchievementsMain.UI.FillNormalColor;
        }
    }
} 
}
