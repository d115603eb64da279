/*
 * Serializable data for a character: identity, gender, stats, currencies, inventory, equipment,
 * resistances and loot. The player's copy is saved to and loaded from PlayerPrefs as JSON of the
 * nested Parameters object, and enemies carry their own copies through the enemy pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using InventorySystem;
using InventorySystem.Classes;

namespace Characters.Parameters
{
    [Serializable]
    public class ParametersClass
    {
        public int AccID;

        /// <summary>
        /// Saved data stores the enum name, and the loader compares it against the strings Male and
        /// Female; None stays until one is loaded.
        /// </summary>
        public CharacterGenderState Gender = CharacterGenderState.None;

        public string Name = string.Empty;

        public int Sprite = 1;

        public Parameters CharParametes = new Parameters();

        public ElementsResistanceClass ElementsResistance = new ElementsResistanceClass();

        public List<int> LootItems = new List<int>();

        public DateTime CharacterDeath = DateTime.MinValue;

        [Serializable]
        public class Parameters
        {
            #region Game

            public int DistanceFromStart = 0;

            #endregion

            #region Player

            public int Health = 50;
            public float ClickerHealth = 100f;
            public float _ClickerHealth = 100f;

            public int Mana = 4;

            public int Coins = 15;
            public int Bricks = 1;
            

            #endregion

            #region Character

            public int Strength = 1;
            public int Dexterity = 1;

            public int Luck = 1;
            public int Stamina = 1;
            public int Wisdom = 1;

            #endregion

            #region Walk

            public int WalkingDirection = 1;

            #endregion

            #region Inventory

            /// <summary>
            /// Legacy list, read only when loading old saves; its items are copied into
            /// InvItemsList and the list is emptied before each save.
            /// </summary>
            public List<ItemClass> InventroryItemsList = new List<ItemClass>();                 // OLD - Workaround for serialization

            public List<ServerItemClass> InvItemsList = new List<ServerItemClass>();            // OLD - Workaround for serialization

            /// <summary>
            /// Lookup by item ID, rebuilt from InvItemsList on load because JsonUtility does not
            /// serialize dictionaries; InvItemsList is the copy that is saved.
            /// </summary>
            public Dictionary<int, ServerItemClass> InventroryItems = new Dictionary<int, ServerItemClass>();

            public EquipmentClass Equipment = new EquipmentClass();

            [Serializable]
            public class ServerItemClass
            {
                public int ID;
                /// <summary>
                /// Defaults to 1, so an item created without a count counts as one.
                /// </summary>
                public int ItemCount = 1;
            }

            [Serializable]
            public class EquipmentClass
            {
                public int Helmet;
                public int Armour;
                public int Shoes;
                public int Gloves;
                public int Weapon;
            }

            #endregion

            #region Tower

            public List<int> TowerFloors = new List<int>();

            #endregion
        }

        [Serializable]
        public class ElementsResistanceClass
        {
            public int Thunder;
            public int Blizzard;
            public int Fire;
        }

        public enum CharacterGenderState
        {
            None = 0,
            Male = 1,
            Female = 2
        }
    }
}
