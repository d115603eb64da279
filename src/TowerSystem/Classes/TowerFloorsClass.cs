/*
 * A serializable description of one tower floor: its display, icon and prefab names, the height it
 * adds to the tower, its base cost, and signed per-element effects that are summed across built
 * floors and shown in the UI.
 */
using System;

namespace TowerSystem.Classes
{
    [Serializable]
    public class TowerFloorsClass
    {
        public int ID = 0;
        public string Localise_Name = string.Empty;
        public string FloorImage = string.Empty;
        public string IconImage = string.Empty;
        public string PrefabName = "TowerFloorPrefab";
        public float FloorHeight = 5f;
        public int Cost = 1;
        public ElementalEffectsClass ElementalEffects = new ElementalEffectsClass();

        [Serializable]
        public class ElementalEffectsClass
        {
            public int Thunder = 0;
            public int Blizzard = 0;
            public int Fire = 0;
        }
    }
}
