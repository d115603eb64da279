using UnityEngine;
using UnityEngine.UI;

namespace InventorySystem.UI
{
    /// <summary>
    /// One item row of a list (the city shop): icon, name and counter or price.
    /// </summary>
    public class UIItemElement : MonoBehaviour
    {
        public int ItemID;
        public Image IconImage;
        public Text ItemName;
        public Text Counter;
    }
}
