/*
 * One achievement row: holds references to its label, progress bar, reward image and timer block,
 * plus the bound achievement record. ReceiveReward hands the record to
 * AchievementsMain.ReceiveReward and then redraws the row through the matching loader on
 * AchievementsMain.UI. Update runs about once a second and, for timed achievements, shows the
 * remaining time and calls ReceiveReward when the end time passes with Value below TmpG.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using AchievementsSystem.Classes;

namespace AchievementsSystem.UI { 
public class AchievementsItem : MonoBehaviour {
    public Text Label;
    public Image FillBar;
    public Text FillBarText;
	
	public GameObject TimerBlock;
	public Text TimerText;
    
    public Image RewardImage;
    
    public AchievementsSystem.Classes.AchievementsPrefs.AchivementClass Achivement;
    
    /// <summary>
    /// Throttle for Update: counts down by frame time and lets the body run once it reaches zero,
    /// then resets to one second.
    /// </summary>
    float timer = 1f;
    
    public void ReceiveReward() {
        AchievementsMain.ReceiveReward(Achivement);
        
        // ArenaLeague and TowerHeight have no branch here, so the row is not redrawn for those
        // types.
        if(Achivement.Type == AchievementsPrefs.AcivementType.CityAchive) {
            AchievementsMain.UI.LoadCityAchive(this, Achivement);
        }
        if(Achivement.Type == AchievementsPrefs.AcivementType.Distance) {
            AchievementsMain.UI.LoadDistanceAchive(this, Achivement);
        }
        if(Achivement.Type == AchievementsPrefs.AcivementType.DistanceAll) {
            AchievementsMain.UI.LoadDistanceAllAchive(this, Achivement);
        }
        if(Achivement.Type == AchievementsPrefs.AcivementType.ArenaWins) {
            AchievementsMain.UI.LoadArenaWinsAchive(this, Achivement);
        }
        if(Achivement.Type == AchievementsPrefs.AcivementType.Kills) {
            AchievementsMain.UI.LoadKillsAchive(this, Achivement);
        }
        
        if(Achivement.Type == AchievementsPrefs.AcivementType.MonsterKill) {
            AchievementsMain.UI.LoadMonsterKillsAchive(this, Achivement);
        }
    }
	
	void Update() {
		if(Achivement == null) {
			return;
		}
		
		if(timer > 0) {
			timer -= Time.deltaTime;
			return;
		}
		else {
			timer = 1;
		}
		
		if(Achivement.Tmp) {
			if(!TimerBlock.activeSelf) {
				TimerBlock.SetActive(true);
			}
			
			// Parsed with the invariant culture and compared with UtcNow, so End is expected to
			// hold a UTC time.
			DateTime EndDT = DateTime.ParseExact(Achivement.End, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            int i = (DateTime.Compare(EndDT, DateTime.UtcNow));
			
            if(i < 0) {
				TimerText.text = "00:00";
				TimerBlock.SetActive(false);
                
                if(Achivement.Value < Achivement.TmpG) {
                    ReceiveReward();
                }
            }
            else {
                TimeSpan span = (EndDT.Subtract(DateTime.UtcNow));
				if(span.TotalSeconds < 60) {
					TimerText.text = "<1m";
				}
				else {
					// Minutes are not zero-padded: 2 hours 5 minutes shows "2:5", and 90 minutes
					// shows "1:30".
					TimerText.text = (int)span.TotalHours+":"+span.Minutes;
				}
            }
		} 
		else {
			if(TimerBlock.activeSelf) {
				TimerBlock.SetActive(false);
			}
		}
	}
} 
}
