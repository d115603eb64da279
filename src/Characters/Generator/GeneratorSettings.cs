/*
 * Scene component holding one look settings entry per gender, reachable through a static Instance
 * that the most recently awakened copy sets. RandomGenerate picks the entry whose Name matches the
 * recipe's gender and uses only the counts of its lists as roll ranges.
 */
namespace Characters.Generator
{
    using System.Collections.Generic;
    using UnityEngine;

    public class GeneratorSettings : MonoBehaviour
    {
        public List<SettingsClass> Settings = new List<SettingsClass>();

        public static GeneratorSettings Instance
        {
            get; set;
        }

        private void Awake()
        {
            Instance = this;
        }

        [System.Serializable]
        public class SettingsClass
        {
            public string Name = "Male";

            public List<string> Skins = new List<string>();
            public List<string> Hairs = new List<string>();
            public List<string> Armour = new List<string>();
            public List<string> Weapon = new List<string>();
        }
    }
}
