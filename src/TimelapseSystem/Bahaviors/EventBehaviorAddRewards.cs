/*
 * Applies one defeated enemy's rewards to the player and fills the caller's two lists in parallel
 * with icon paths and message texts. At most one loot item drops: the first listed item known to
 * ItemsDictionary whose roll passes its DropChance. Coins, raised by an ad bonus, and bricks are
 * then added when the enemy carries them.
 */
using System.Collections.Generic;
using InventorySystem.Classes;
using UnityEngine;
using InventorySystem;

namespace TimelapseSystem.Bahaviors
{
    public class EventBehaviorAddRewards
    {
        public static void Add(Characters.Enemy.EnemyMain.EnemyInfoClass EnemyInfo, List<string> MessageIcon, List<string> MessageText)
        {
            // The lists are cleared so they describe only this call; MessageIcon[i] always pairs
            // with MessageText[i].
            MessageIcon.Clear();
            MessageText.Clear();

            if (EnemyInfo.Parameters.LootItems.Count > 0)
            {
                for (int i = 0; i < EnemyInfo.Parameters.LootItems.Count; i++)
                {
                    if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(EnemyInfo.Parameters.LootItems[i]))
                    {
                        // Gives 0 to 100 inclusive; with the ≤ test, a DropChance of 30 passes on
                        // 31 of 101 rolls and 100 always passes.
                        int RandDrop = Random.Range(0, 101);

                        if (RandDrop <= AppSettings.SettingsGlobal.Instance.ItemsDictionary[EnemyInfo.Parameters.LootItems[i]].DropChance)
                        {
                            ItemClass Item = AppSettings.SettingsGlobal.Instance.ItemsDictionary[EnemyInfo.Parameters.LootItems[i]];
                            InventoryMain.AddItem(EnemyInfo.Parameters.LootItems[i], Item.ItemCount);

                            MessageIcon.Add("ItemsIcons/" + Item.ItemIcon);
                            MessageText.Add(TranslationEngine.Instance.Trans[Item.Localaise_Name]);
                            // Stops after the first item that drops, so later loot entries are not
                            // rolled.
                            break;
                        }
                    }

                }
            }

            //Coins
            if (EnemyInfo.Parameters.CharParametes.Coins > 0)
            {
                // The percentage bonus uses integer division first: Coins 250, MoneyRewards 1 and
                // AdBonus 20 give 250 + 2 × 20 = 290, and coins under 100 get no bonus.
                int CoinsReward = EnemyInfo.Parameters.CharParametes.Coins + (EnemyInfo.Parameters.CharParametes.Coins / 100 * (ADS.ADSMain.ADSData.MoneyRewards * AppSettings.SettingsGlobal.Instance.AdBonus));
                Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins += CoinsReward;

                MessageIcon.Add("UI/CoinsBonusIcon");
                // Shown in hundreds, with integer division before rounding, so 290 displays as 2.
                MessageText.Add("+" + HelpersScript.NumToText.NumberToTextConversion(Mathf.RoundToInt(CoinsReward/100), 10000));
            }

            //Bricks
            if (EnemyInfo.Parameters.CharParametes.Bricks > 0)
            {
                Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks += EnemyInfo.Parameters.CharParametes.Bricks;

                MessageIcon.Add("UI/Bricks_1");
                MessageText.Add("+" + EnemyInfo.Parameters.CharParametes.Bricks);
            }
        }
    }
}
