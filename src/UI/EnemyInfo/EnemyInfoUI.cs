using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Characters.Enemy;

namespace UI.EnemyInfo
{
    /// <summary>
    /// The current opponent's name and health; hidden while no opponent is on the stage.
    /// </summary>
    public class EnemyInfoUI : MonoBehaviour
    {
        public static EnemyInfoUI Instance { get; set; }

        public Text NameText;
        public Text HealthText;

        private EnemyMain.EnemyInfoClass Current = null;
        private bool ArenaNames = false;

        void Awake()
        {
            Instance = this;
            gameObject.SetActive(false);
        }

        void Update()
        {
            bool OnStage = false;
            foreach (List<EnemyMain.EnemyInfoClass> Item in EnemyMain.EnemyActiveObjectsPool.Values)
            {
                OnStage |= Item.Contains(Current);
            }
            // One that fled, fell to a spell or was cleared away left the pool without a Load.
            if (Current != null && !OnStage)
            {
                Load(ArenaNames);
            }
            if (Current != null)
            {
                HealthText.text = HelpersScript.NumToText.NumberToTextConversion(Mathf.Max(0, Current.Parameters.CharParametes.Health) / 100);
            }
        }

        /// <summary>
        /// Takes the first live opponent. Arena opponents are players, so their name is shown as
        /// it is; monster names are translation keys.
        /// </summary>
        public void Load(bool Arena = false)
        {
            Current = null;
            ArenaNames = Arena;
            foreach (KeyValuePair<string, List<EnemyMain.EnemyInfoClass>> Item in EnemyMain.EnemyActiveObjectsPool)
            {
                if (Item.Value.Count > 0)
                {
                    Current = Item.Value[0];
                    break;
                }
            }

            gameObject.SetActive(Current != null);
            if (Current == null)
            {
                return;
            }

            NameText.text = Arena ? Current.Name : TranslationEngine.Instance.Trans[Current.Parameters.Name];
            Update();
        }
    }
}
