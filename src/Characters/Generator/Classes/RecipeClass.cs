/*
 * Serializable description of a character's look, stored and sent as JSON; its numbers are indices
 * that GeneratorMain turns into resource paths, with 0 meaning none for hair and equipment.
 */
namespace Characters.Generator.Classes
{
    [System.Serializable]
    public class RecipeClass
    {
        public GenderClass Gender = GenderClass.Male;
        public int SkinType = 0;
        public int Hairs = 0;
        public EquipmentClass Equipment = new EquipmentClass();

        [System.Serializable]
        public class EquipmentClass
        {
            public int Helmet = 0;
            public int Armour = 0;
            public int Shoes = 0;
            public int Gloves = 0;
            public int Weapon = 0;
        }

        public enum GenderClass
        {
            Male = 0,
            Female = 1
        }
    }
}
