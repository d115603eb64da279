/*
 * Describes one item as JsonUtility fills it from the settings, and ItemCount defaults to one.
 */
using System;

namespace InventorySystem.Classes
{
    [Serializable]
    public class ItemClass
    {
        public int ID;
        public int ItemCount = 1;
        public int DropChance;
        public string ItemIcon = string.Empty;
        public string Localaise_Name = string.Empty;
    }
}
