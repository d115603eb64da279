using System.Collections.Generic;
using Characters;
using Characters.Parameters;

namespace InventorySystem
{
    public class InventoryMain
    {
        /// <summary>
        /// Adds Count of the item to the hero's inventory. InvItemsList, the saved copy, is rebuilt
        /// from the dictionary so both hold the same entries.
        /// </summary>
        public static void AddItem(int ID, int Count)
        {
            ParametersClass.Parameters Params = CharactersStorage.Instance.PlayerCharParams.CharParametes;

            if (Params.InventroryItems.ContainsKey(ID))
            {
                Params.InventroryItems[ID].ItemCount += Count;
            }
            else
            {
                Params.InventroryItems.Add(ID, new ParametersClass.Parameters.ServerItemClass { ID = ID, ItemCount = Count });
            }

            Params.InvItemsList = new List<ParametersClass.Parameters.ServerItemClass>(Params.InventroryItems.Values);
        }
    }
}
