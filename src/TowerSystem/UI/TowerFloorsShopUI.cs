/*
 * Builds the floor shop list. On every enable, and after each purchase through the static
 * Instance, it removes previously spawned rows under ContentObject. It then creates one row per
 * floor in the settings dictionary. Each row gets its icon, ID and a price that includes the same
 * element surcharge the description popup and TowerUIMain.BuildFloor use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TowerSystem.UI
{
    public class TowerFloorsShopUI : MonoBehaviour
    {
        #region Параметры
        public static TowerFloorsShopUI Instance { get; set; }

        public Transform ContentObject;
        public GameObject PrefabElement;
        #endregion

        #region Unity function
        private void Awake()
        {
            Instance = this;
        }
        void Start()
        {

        }

        private void OnEnable()
        {
            LoadFloorsShop();
        }
        #endregion

        #region Функция
        public void LoadFloorsShop()
        {
            // An empty dictionary returns early and leaves any existing rows in place.
            if (AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary.Count == 0)
                return;

            // The template is kept if it sits under the content. Destroy only takes effect at the
            // end of the frame, so the child indices stay valid during this loop.
            for (int a = 0; a < ContentObject.childCount; a++)
            {
                if (ContentObject.GetChild(a).gameObject != PrefabElement.gameObject)
                {
                    Destroy(ContentObject.GetChild(a).gameObject);
                }
            }

            foreach (KeyValuePair<int, Classes.TowerFloorsClass> item in AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary)
            {
                GameObject SpawnLocalPrefab = Instantiate(PrefabElement.gameObject);
                TowerFloorsShopUIElement spUIelement = SpawnLocalPrefab.GetComponent<TowerFloorsShopUIElement>();

                Sprite sp = ResourcesLoader.Loader.Load("TowerFloorsIcons/" + item.Value.IconImage, typeof(Sprite)) as Sprite;
                spUIelement.IconImage.sprite = sp;
                spUIelement.IDElement = item.Value.ID;

                float AddCost = 0;
                if (item.Value.ID == 1)
                {
                    AddCost = TowerUIMain.Instance.ThunderInt / AppSettings.SettingsGlobal.Instance.FlCMod;
                }
                if (item.Value.ID == 2)
                {
                    AddCost = TowerUIMain.Instance.FireInt / AppSettings.SettingsGlobal.Instance.FlCMod;
                }
                if (item.Value.ID == 3)
                {
                    AddCost = TowerUIMain.Instance.BlizzardInt / AppSettings.SettingsGlobal.Instance.FlCMod;
                }

                // Prices are recomputed on every load, so rebuilding after a purchase picks up the
                // new element totals.
                spUIelement.CostText.text = ((int)(item.Value.Cost + AddCost)).ToString();
                spUIelement.Cost = (int)(item.Value.Cost + AddCost);

                // Assigning the parent keeps the world transform, so the scale is reset to one
                // afterwards.
                SpawnLocalPrefab.transform.parent = ContentObject;
                SpawnLocalPrefab.transform.localScale = Vector3.one;
                // The copy inherits the template's active state, so it is switched on here.
                SpawnLocalPrefab.SetActive(true);
            }
        }
        #endregion
    }
}
