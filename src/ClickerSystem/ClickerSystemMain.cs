/*
 * Resolves one click attack on the enemies. It checks that an enemy exists, that the player is
 * alive, and that the selected element is not exhausted. It then picks a random enemy, spends 0.05
 * of the element's charge, and computes damage as a base of 100 plus the tower-floor bonus times
 * ElementDamageModify, scaled by the enemy's resistance percentage, subtracting the result from
 * the enemy's click health. When click health runs out, a larger hit lands on Health and click
 * health refills; outside build scenes 5 and 6 a kill is removed from the pools, rewarded and
 * counted. A pooled particle then flies at the enemy and floating texts appear.
 * ElementsDamageEffects must run before clicks, and ElementsCharge is also refilled by
 * ClickerSystemUpdater's coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using global::UI.InSceneInfo.CharTopInfo;

using Characters.Enemy;

using AchievementsSystem.Classes;
using Characters;
using Characters.Actions;

using AppSettings;

using TimelapseSystem.Bahaviors;

using ClickerSystem.UI;

using Audio;

namespace ClickerSystem
{
    public class ClickerSystemMain
    {
        /// <summary>
        /// Chooses which charge, bonus, resistance, sound and particle a click uses.
        /// </summary>
        public enum SelectedElementClass
        {
            Thunder,
            Blizzard,
            Fire
        }

        /// <summary>
        /// Position from which spell particles start; ClickerSystemUpdater.Start assigns it, and
        /// ClickOnPlane reads it without a null check.
        /// </summary>
        public static Transform ClickerEffectPointer = null;
        /// <summary>
        /// Dereferenced without a check whenever a click hits an exhausted element, so it must be
        /// set before that can happen.
        /// </summary>
        public static ElementsPanel Panel = null;

        /// <summary>
        /// Particle instances for reuse, keyed by the resource name under "Particles/".
        /// </summary>
        public static Dictionary<string, List<GameObject>> ParticleEffectsList = new Dictionary<string, List<GameObject>>();
        public static SelectedElementClass SelectedElement = SelectedElementClass.Thunder;

        /// <summary>
        /// Message lists reused by every click; each is cleared near the start of ClickOnPlane
        /// before new lines are added.
        /// </summary>
        static List<string> MessageCharIcon = new List<string>();
        static List<string> MessageCharText = new List<string>();
        static List<string> MessageEnemyIcon = new List<string>();
        static List<string> MessageEnemyText = new List<string>();

        /// <summary>
        /// Each charge runs from 0 to 1. A flag goes true once its charge drops below 0.05 and goes
        /// false only when the charge is back to exactly 1.
        /// </summary>
        [System.Serializable]
        public class ElementsChargeClass
        {
            public bool ThunderExhausted = false;
            public bool BlizzardExhausted = false;
            public bool FireExhausted = false;

            public float Thunder = 1f;
            public float Blizzard = 1f;
            public float Fire = 1f;
        }

        /// <summary>
        /// Summed elemental bonuses of the player's tower floors, filled by ElementsDamageEffects.
        /// </summary>
        [System.Serializable]
        public class ElementsDamageClass
        {
            public int Thunder;
            public int Blizzard;
            public int Fire;
        }

        public static ElementsChargeClass ElementsCharge = new ElementsChargeClass();
        public static ElementsDamageClass ElementsDamage = new ElementsDamageClass();

        /// <summary>
        /// True for the rest of a frame in which some enemy's click health ran out;
        /// ClickerSystemUpdater.LateUpdate clears it.
        /// </summary>
        public static bool DamageFrame = false;

        /// <summary>
        /// Resets all three bonuses and re-sums them over the player's floors, so calling it again
        /// does not double them. For example, floors giving Thunder 3 and 5 yield Thunder 8. Every
        /// floor ID must exist in TowerFloorsDictionary.
        /// </summary>
        public static void ElementsDamageEffects()
        {
            ElementsDamage.Thunder = 0;
            ElementsDamage.Blizzard = 0;
            ElementsDamage.Fire = 0;

            for (int i = 0; i < CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors.Count; i++)
            {
                TowerSystem.Classes.TowerFloorsClass Floor = SettingsGlobal.Instance.TowerFloorsDictionary[CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors[i]];

                ElementsDamage.Thunder += Floor.ElementalEffects.Thunder;
                ElementsDamage.Blizzard += Floor.ElementalEffects.Blizzard;
                ElementsDamage.Fire += Floor.ElementalEffects.Fire;
            }
        }

        public static void ClickOnPlane()
        {
            if (EnemyMain.EnemyActiveObjectsPool.Count == 0)
            {
                return;
            }

            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0)
            {
                return;
            }

            // An exhausted element refuses clicks and flashes red on the panel until its charge is
            // back to exactly 1. At that point this check clears the flag itself, even if the
            // recharge coroutine has not run yet.
            if (SelectedElement == SelectedElementClass.Thunder)
            {
                if (ElementsCharge.ThunderExhausted)
                {
                    if (ElementsCharge.Thunder == 1f)
                    {
                        ClickerSystemMain.ElementsCharge.ThunderExhausted = false;
                    }
                    else
                    {
                        ClickerSystemMain.Panel.RedHightLight("thunder");

                        return;
                    }
                }
            }
            else
            if (SelectedElement == SelectedElementClass.Blizzard)
            {
                if (ElementsCharge.BlizzardExhausted)
                {
                    if (ElementsCharge.Blizzard == 1f)
                    {
                        ClickerSystemMain.ElementsCharge.BlizzardExhausted = false;
                    }
                    else
                    {
                        ClickerSystemMain.Panel.RedHightLight("blizzard");

                        return;
                    }
                }
            }
            else if (SelectedElement == SelectedElementClass.Fire && ElementsCharge.FireExhausted)
            {
                if (ElementsCharge.Fire == 1f)
                {
                    ClickerSystemMain.ElementsCharge.FireExhausted = false;
                }
                else
                {
                    ClickerSystemMain.Panel.RedHightLight("fire");

                    return;
                }
            }

            // Clearing happens only after the early returns, so a refused click leaves the
            // previous messages in place.
            MessageCharIcon.Clear();
            MessageCharText.Clear();
            MessageEnemyIcon.Clear();
            MessageEnemyText.Clear();

            EnemyMain.EnemyInfoClass EnemyInfo = null;
            // The keys are copied to a list so a random group can be picked by index; the int
            // Random.Range excludes its upper bound, so any index can be chosen.
            List<string> Keys = new List<string>(EnemyMain.EnemyActiveObjectsPool.Keys);
            string RandomKey = Keys[UnityEngine.Random.Range(0, Keys.Count)];
            // An empty list under the chosen key throws at index 0; the catch logs it, EnemyInfo
            // stays null and the click ends with no charge spent.
            try
            {
                if (EnemyMain.EnemyActiveObjectsPool[RandomKey].Count > 1)
                {
                    int Roll = Random.Range(0, EnemyMain.EnemyActiveObjectsPool[RandomKey].Count);
                    EnemyInfo = EnemyMain.EnemyActiveObjectsPool[RandomKey][Roll];
                }
                else
                {
                    EnemyInfo = EnemyMain.EnemyActiveObjectsPool[RandomKey][0];
                }
            }
            catch
            {
                Debug.Log("Problem With Find Enemy Object");
            }

            if (EnemyInfo == null)
            {
                return;
            }

            if (EnemyInfo.Parameters.CharParametes.Health <= 0)
            {
                return;
            }

            // Charge is spent only after a living target is found. Starting from full, about
            // twenty clicks bring it below 0.05 and exhaust the element.
            if (SelectedElement == SelectedElementClass.Thunder)
            {
                ElementsCharge.Thunder -= 0.05f;
                if (ElementsCharge.Thunder < 0.05f)
                {
                    ElementsCharge.ThunderExhausted = true;
                }
            }
            else if (SelectedElement == SelectedElementClass.Blizzard)
            {
                ElementsCharge.Blizzard -= 0.05f;
                if (ElementsCharge.Blizzard < 0.05f)
                {
                    ElementsCharge.BlizzardExhausted = true;
                }
            }
            else if (SelectedElement == SelectedElementClass.Fire)
            {
                ElementsCharge.Fire -= 0.05f;
                if (ElementsCharge.Fire < 0.05f)
                {
                    ElementsCharge.FireExhausted = true;
                }
            }

            // Worked example: a Thunder bonus of 8 with a modifier of 2.5 gives 100 + 20 = 120.
            float Damage = 100;

            float EnemyResist = 0;
            if (SelectedElement == SelectedElementClass.Thunder)
            {
                Damage += ElementsDamage.Thunder * SettingsGlobal.Instance.ElementDamageModify;

                EnemyResist = EnemyInfo.Parameters.ElementsResistance.Thunder;
            }
            else if (SelectedElement == SelectedElementClass.Blizzard)
            {
                Damage += ElementsDamage.Blizzard * SettingsGlobal.Instance.ElementDamageModify;

                EnemyResist = EnemyInfo.Parameters.ElementsResistance.Blizzard;
            }
            else if (SelectedElement == SelectedElementClass.Fire)
            {
                Damage += ElementsDamage.Fire * SettingsGlobal.Instance.ElementDamageModify;

                EnemyResist = EnemyInfo.Parameters.ElementsResistance.Fire;
            }


            if (SelectedElement == SelectedElementClass.Thunder)
            {
                AudioMain.PlaySound("Spell2");           
            }
            else if (SelectedElement == SelectedElementClass.Blizzard)
            {
                AudioMain.PlaySound("Spell1");
            }
            else if (SelectedElement == SelectedElementClass.Fire)
            {
                AudioMain.PlaySound("Spell3");
            }

            // Resistance is a percentage: 25 turns 120 into 120 - 30 = 90, and -50 turns it into
            // 120 + 60 = 180. Zero leaves the damage unchanged.
            if (EnemyResist > 0)
            {
                Damage -= ((Damage / 100) * EnemyResist);
            }
            if (EnemyResist < 0)
            {
                Damage += ((Damage / 100) * -(EnemyResist));
            }

            float EndDamage = Damage;

            EnemyInfo.Parameters.CharParametes._ClickerHealth -= EndDamage;
            MessageEnemyIcon.Add(null);
            // The shown figure is damage in hundredths, so 90 appears as "-0.9".
            MessageEnemyText.Add("-" + System.Math.Round((EndDamage / 100), 2).ToString());

            if (EnemyInfo.Parameters.CharParametes._ClickerHealth <= 0)
            {
                DamageFrame = true;

                // The hit on Health grows with the click damage: a final damage of 90 gives 1000 +
                // 900 = 1900.
                int PermanentDamage = 1000 + Mathf.RoundToInt(10 * Damage);

                EnemyInfo.Parameters.CharParametes.Health -= PermanentDamage;
                // ClickerHealth is read as the refill value, so the next click starts a fresh
                // click-health bar.
                EnemyInfo.Parameters.CharParametes._ClickerHealth = EnemyInfo.Parameters.CharParametes.ClickerHealth;

                // Kill handling is skipped in build scene 6, and the enemy stays in the pools; in
                // the arena (5) the fight's next tick finishes the opponent and counts the win.
                if (SceneManager.GetActiveScene().buildIndex != 6 && SceneManager.GetActiveScene().buildIndex != 5)
                {
                    if (EnemyInfo.Parameters.CharParametes.Health <= 0)
                    {
                        bool Finded = false;
                        // Pool groups are keyed by prefab name, so the "(Clone)" suffix is
                        // stripped to find this enemy's group.
                        string Name = EnemyInfo.Object.name.Replace("(Clone)", string.Empty);
                        for (int i = 0; i < EnemyMain.EnemyActiveObjectsPool[Name].Count; i++)
                        {
                            if (EnemyMain.EnemyActiveObjectsPool[Name][i].Object == EnemyInfo.Object)
                            {
                                EnemyMain.EnemyActiveObjectsPool[Name].RemoveAt(i);

                                // The Death state is set here only when this enemy was the last
                                // one in its group, and the emptied group key is removed.
                                if (EnemyMain.EnemyActiveObjectsPool[Name].Count == 0)
                                {
                                    EnemyInfo.Object.GetComponent<EnemyUpdater>().CurrentCharacterState = EnemyUpdater.CharacterState.Death;

                                    EnemyMain.EnemyActiveObjectsPool.Remove(Name);
                                }

                                Finded = true;

                                break;
                            }
                        }

                        // Only an enemy actually found in its group goes to the death pool and
                        // plays its death animation.
                        if (Finded)
                        {
                            EnemyMain.EnemyDeathObjectsPool.Add(EnemyInfo.Object);
                            EnemyInfo.Object.GetComponent<EnemyUpdater>().AnimatorEventsScript.Death();

                            // Rewards, achievements and the state reset happen only while the
                            // player is alive.
                            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Health > 0)
                            {
                                // When no group holds any enemy, the player starts running.
                                bool temp = false;
                                foreach (KeyValuePair<string, List<EnemyMain.EnemyInfoClass>> list in EnemyMain.EnemyActiveObjectsPool)
                                {
                                    if (list.Value.Count > 0)
                                    {
                                        temp = true;

                                        break;
                                    }
                                }

                                if (!temp)
                                {
                                    Debug.Log("Start Run Clicker");

                                    PlayerCharacterUpdater Player = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>();
                                    Player.AnimatorEventsScript.Run(1);
                                }

                                // Reward lines are written into the player's message lists, which
                                // are shown after the particle is launched.
                                EventBehaviorAddRewards.Add(EnemyInfo, MessageCharIcon, MessageCharText);

                                AchievementsPrefs.AcivementType achiveType = AchievementsPrefs.AcivementType.MonsterKill;
                                AchievementsSystem.AchievementsMain.AddAchiveValue(achiveType, EnemyInfo.ID, 1);

                                achiveType = AchievementsPrefs.AcivementType.Kills;
                                AchievementsSystem.AchievementsMain.AddAchiveValue(achiveType, 0, 1);

                                EventBehaviorMain.CurrentCharacterState = 0;
                            }
                        }
                    }
                }
            }

            // Thunder's particle is the default, and any element not matched below keeps it.
            GameObject ParticleEffect = null;
            string Particle = "LightningStrike";

            if (SelectedElement == SelectedElementClass.Thunder)
            {
                Particle = "LightningStrike";
            }
            else if (SelectedElement == SelectedElementClass.Blizzard)
            {
                Particle = "FrostShot";
            }
            else if (SelectedElement == SelectedElementClass.Fire)
            {
                Particle = "Firebolt";
            }

            if (ParticleEffectsList.ContainsKey(Particle))
            {
                // Null entries are removed while scanning; the last inactive instance met in the
                // list is the one reused.
                for (int i = 0; i < ParticleEffectsList[Particle].Count; i++)
                {
                    if (ParticleEffectsList[Particle][i] == null)
                    {
                        ParticleEffectsList[Particle].RemoveAt(i);
                    }
                    else
                    {
                        if (!ParticleEffectsList[Particle][i].activeInHierarchy)
                        {
                            ParticleEffect = ParticleEffectsList[Particle][i];
                        }
                    }
                }
            }

            // When no inactive instance exists, a new one is loaded from Resources, created at the
            // pointer and added to the pool for later reuse.
            if (ParticleEffect == null)
            {
                Object ParticleSrc = ResourcesLoader.Loader.Load($"Particles/{Particle}", typeof(GameObject));
                ParticleEffect = Object.Instantiate(ParticleSrc as GameObject, ClickerEffectPointer.position, (ParticleSrc as GameObject).transform.rotation);

                if (!ParticleEffectsList.ContainsKey(Particle))
                {
                    ParticleEffectsList.Add(Particle, new List<GameObject>());
                }
                ParticleEffectsList[Particle].Add(ParticleEffect);
            }

            // A reused instance is moved back to the pointer; the prefab must carry
            // EffectSettings, whose Target is set to the struck enemy before activation.
            ParticleEffect.transform.position = ClickerEffectPointer.position;
            EffectSettings Settings = ParticleEffect.GetComponent<EffectSettings>();
            Settings.Target = EnemyInfo.Object;
            ParticleEffect.SetActive(true);

            // In build scene 6 the enemy text always uses the extra flag. Elsewhere it follows the
            // player's walking direction, and a direction other than 1 or -1 shows no text.
            if (MessageEnemyIcon.Count > 0 && MessageEnemyText.Count > 0)
            {
                if (SceneManager.GetActiveScene().buildIndex != 6)
                {
                    if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                    {
                        CharTopInfoMain.StartInfo(EnemyInfo.Object, MessageEnemyIcon, MessageEnemyText, true);
                    }
                    else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                    {
                        CharTopInfoMain.StartInfo(EnemyInfo.Object, MessageEnemyIcon, MessageEnemyText, true, true);
                    }
                }
                else
                {
                    CharTopInfoMain.StartInfo(EnemyInfo.Object, MessageEnemyIcon, MessageEnemyText, true, true);
                }
            }
            // Player text appears only when the kill path added reward lines, and it uses the same
            // direction rule.
            if (MessageCharIcon.Count > 0 && MessageCharText.Count > 0)
            {
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                {
                    CharTopInfoMain.StartInfo(CharactersStorage.Instance.LocalPlayerObject, MessageCharIcon, MessageCharText);
                }
                else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                {
                    CharTopInfoMain.StartInfo(CharactersStorage.Instance.LocalPlayerObject, MessageCharIcon, MessageCharText, false, true);
                }
            }
        }
    }
}
