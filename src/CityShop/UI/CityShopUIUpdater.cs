/*
 * Builds and refreshes the shop's item list for the city whose distance from start equals the
 * player's. Start registers this component as CityShopMain.UpdateForUI and empties the spare list.
 * OpenShop hides every shown element into that spare list, finds the city, and calls
 * AddElementInUIList for each of its shop entries, which reuses a spare element or instantiates
 * the prefab. DropItem and AddItem later edit, recycle or add single entries keyed by item ID. The
 * static ActiveFrame flag, cleared in LateUpdate, lets OpenShop run at most once per frame across
 * all instances.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using InventorySystem.Classes;
using InventorySystem.UI;

using Characters;

using AppSettings;

namespace CityShop.UI
{
    public class CityShopUIUpdater : MonoBehaviour
    {
        /// <summary>
        /// Elements now on screen, keyed by item ID; static, so every instance and later callers
        /// share one map.
        /// </summary>
        public static Dictionary<int, UIItemElement> ItemElementsPool = new Dictionary<int, UIItemElement>();
        /// <summary>
        /// Hidden elements waiting for reuse; AddElementInUIList always takes index 0 first.
        /// </summary>
        public static List<UIItemElement> DisableItemElementsPool = new List<UIItemElement>();

        public Transform ContentObject;
        public UIItemElement ItemPrefab;

        /// <summary>
        /// Set by the first OpenShop call in a frame and cleared in LateUpdate, so a second call in
        /// the same frame returns at once.
        /// </summary>
        private static bool ActiveFrame = false;

        private void Start()
        {
            CityShopMain.UpdateForUI = this;
            // The static lists outlive this component, so spare elements left from an earlier
            // instance are dropped here.
            DisableItemElementsPool.Clear();
        }

        private void LateUpdate()
        {
            ActiveFrame = false;
        }

        public void OpenShop()
        {
            if (ActiveFrame)
            {
                return;
            }

            else
            {
                ActiveFrame = true;
            }

            // If no city matches the player's distance, CityID stays 0 and no shop is shown.
            int CityID = 0;

            // Null entries, including destroyed objects, which Unity compares as null, are skipped
            // rather than recycled.
            foreach (KeyValuePair<int, UIItemElement> item in ItemElementsPool)
            {
                if (item.Value != null)
                {
                    item.Value.gameObject.SetActive(false);
                    DisableItemElementsPool.Add(item.Value);
                }
            }

            ItemElementsPool.Clear();
            // The first city whose DistanceFromStart exactly equals the player's is taken.
            for (int i = 0; i < SettingsGlobal.Instance.CitiesList.Count; i++)
            {
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart == SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                {
                    CityID = SettingsGlobal.Instance.CitiesList[i].ID;
                    break;
                }
            }

            if (CityID == 0)
            {
                return;
            }

            foreach (KeyValuePair<int, SettingsGlobal.CitiesClass.ItemsInShopClass> pair in SettingsGlobal.Instance.CitiesDictionary[CityID].ItemsInShopDictinary)
            {
                AddElementInUIList(pair.Value);
            }
        }

        private void AddElementInUIList(SettingsGlobal.CitiesClass.ItemsInShopClass value)
        {
            if (!SettingsGlobal.Instance.ItemsDictionary.ContainsKey(value.ID))
            {
                return;
            }

            ItemClass ItemSrc = SettingsGlobal.Instance.ItemsDictionary[value.ID];

            // Cost is divided by 100 before the float cast, so for an integer Cost the fraction is
            // already gone: 250 gives 2, not 3.
            int ItemCost = Mathf.RoundToInt((float)(value.Cost / 100));

            // With no spare element, the fields below are written onto the prefab itself, and the
            // copy made by Instantiate further down carries those values.
            UIItemElement item = ItemPrefab;
            if (DisableItemElementsPool.Count > 0)
            {
                item = DisableItemElementsPool[0];
            }

            item.ItemID = value.ID;

            Sprite Icon = ResourcesLoader.Loader.Load($"ItemsIcons/{ItemSrc.ItemIcon}", typeof(Sprite)) as Sprite;
            item.IconImage.sprite = Icon;

            item.ItemName.text = TranslationEngine.Instance.Trans[ItemSrc.Localaise_Name];

            // Prices above the player's coins (kept in hundredths) are wrapped in a rich-text red
            // colour tag.
            if (ItemCost > CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins / 100)
            {
                item.Counter.text = $"<color=red>{ItemCost.ToString()}</color>";
            }
            else
            {
                item.Counter.text = ItemCost.ToString();
            }

            GameObject ElementObject = item.gameObject;
            // A new copy is parented under ContentObject, and its local scale is set back to one
            // after re-parenting.
            if (DisableItemElementsPool.Count == 0)
            {
                ElementObject = Instantiate(ItemPrefab.gameObject);
                ElementObject.transform.parent = ContentObject;
                ElementObject.transform.localScale = Vector3.one;

                item = ElementObject.GetComponent<UIItemElement>();
            }
            else
            {
                // The reused spare leaves the spare list only after its fields are filled.
                DisableItemElementsPool.RemoveAt(0);
            }

            ElementObject.SetActive(true);

            // A repeated item ID overwrites the earlier entry, so only the latest element stays
            // tracked for that ID.
            if (!ItemElementsPool.ContainsKey(value.ID))
            {
                ItemElementsPool.Add(value.ID, null);
            }

            ItemElementsPool[value.ID] = item;
        }

        /// <summary>
        /// A count of zero or less hides the element and moves it to the spare list; any other
        /// count replaces the element's counter text. Unknown IDs are ignored.
        /// </summary>
        public void DropItem(int ItemID, int NewCount)
        {
            if (ItemElementsPool.ContainsKey(ItemID))
            {
                if (NewCount <= 0)
                {
                    ItemElementsPool[ItemID].gameObject.SetActive(false);
                    DisableItemElementsPool.Add(ItemElementsPool[ItemID]);
                    ItemElementsPool.Remove(ItemID);
                }
                else
                {
                    ItemElementsPool[ItemID].Counter.text = NewCount.ToString();
                }
            }
        }

        /// <summary>
        /// If the item is already shown, only its counter text changes, to NewCost exactly as
        /// given, with no division by 100. Otherwise the entry is built from the city's shop
        /// dictionary, which must contain ItemID; a missing key makes the Dictionary indexer throw.
        /// </summary>
        public void AddItem(int CityID, int ItemID, int NewCost)
        {
            if (!SettingsGlobal.Instance.ItemsDictionary.ContainsKey(ItemID))
            {
                return;
            }

            if (ItemElementsPool.ContainsKey(ItemID))
            {
                ItemElementsPool[ItemID].Counter.text = NewCost.ToString();
            }
            else
            {
                AddElementInUIList(SettingsGlobal.Instance.CitiesDictionary[CityID].ItemsInShopDictinary[ItemID]);
            }
        }
    }
}
