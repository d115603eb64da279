/*
 * A popup that describes one shop floor and lets the player buy it. OpenDescription fills the
 * icon, name, cost and element effects from the settings dictionary. It enables the buy button
 * only when the player's bricks cover the cost, then sets the show flag. Update then scales the
 * panel in or out and toggles the canvas group. BuildFloor hides the popup and passes the ID to
 * TowerUIMain.BuildFloor, which does the purchase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TowerSystem.UI
{
    public class TowerDescriptionUI : MonoBehaviour
    {
        #region Параметры
        public Transform Trans;
        public CanvasGroup Canvas;
        public Image IconImage;
        public Text CostValue;
        public Text NameValue;
        [Space(8)]
        public GameObject ThunderEffect;
        public Text ThunderEffectValue;
        public GameObject FireEffect;
        public Text FireEffectValue;
        public GameObject BlizzardEffect;
        public Text BlizzardEffectValue;
        [Space(8)]
        public Button BuyButton;
        [Space(8)]
        public DescriptionTypeEnum DescriptionType = DescriptionTypeEnum.FloorsShop;
        public int ElementID = 0;
        private bool Show = false;
        /// <summary>
        /// Shared by all instances: the first BuildFloor in a frame sets it, and LateUpdate clears
        /// it, so a second click in the same frame is ignored.
        /// </summary>
        private static bool ActiveFrame = false;
        #endregion

        #region UnityFunction
        /// <summary>
        /// Runs after the frame's UI event handling, so the guard only lasts for the current frame.
        /// Every instance clears it.
        /// </summary>
        void LateUpdate()
        {
            ActiveFrame = false;
        }
        void Update()
        {
            if (Show)
            {
                if (Canvas.alpha == 0)
                {
                    Canvas.alpha = 1f;
                }

                if (Canvas.interactable == false)
                {
                    Canvas.interactable = true;
                }

                if (Canvas.blocksRaycasts == false)
                {
                    Canvas.blocksRaycasts = true;
                }

                if (Trans.localScale != Vector3.one)
                {
                    // MoveTowards moves the scale vector by at most 10 units per second along its
                    // path. From zero to one the distance is about 1.73, so growing takes roughly
                    // 0.17 s.
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 10f);
                }
            }

            // Hiding turns off interactable at once, so the panel cannot be clicked while it
            // shrinks. Alpha and raycast blocking are only turned off once the scale reaches zero,
            // and the object is kept for reuse.
            if (Show == false)
            {
                if (Canvas.interactable)
                {
                    Canvas.interactable = false;
                }

                if (Trans.localScale != Vector3.zero)
                {
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 10f);
                }
                else
                {
                    if (Canvas.alpha == 1)
                    {
                        Canvas.alpha = 0f;
                    }

                    if (Canvas.blocksRaycasts)
                    {
                        Canvas.blocksRaycasts = false;
                    }
                }
            }
        }
        #endregion

        #region Функции
        /// <summary>
        /// Only the two known strings change the type; any other string keeps the previous
        /// DescriptionType. Only FloorsShop fills the panel. For Friends, just the show flag is set
        /// and the previous contents stay.
        /// </summary>
        public void OpenDescription(string type, int ID)
        {
            if (type == "FloorsShop")
                DescriptionType = DescriptionTypeEnum.FloorsShop;
            if (type == "Friends")
                DescriptionType = DescriptionTypeEnum.Friends;


            ElementID = ID;
            if (DescriptionType == DescriptionTypeEnum.FloorsShop)
            {
                // Indexed directly, so the ID must exist in the dictionary or this throws.
                Classes.TowerFloorsClass FloorInfo = AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary[ElementID];
                Sprite sp = ResourcesLoader.Loader.Load("TowerFloorsIcons/" + FloorInfo.IconImage, typeof(Sprite)) as Sprite;
                IconImage.sprite = sp;
                IconImage.enabled = true;

                // Floors with IDs 1, 2 and 3 get a surcharge: the player's current thunder, fire
                // or blizzard total divided by FlCMod. The shop list and TowerUIMain.BuildFloor
                // use the same formula, so the price shown here matches the price charged.
                // Example: fire total 10, FlCMod 5 and base cost 4 give 4 + 2 = 6.
                float AddCost = 0;
                if (ID == 1)
                {
                    AddCost = TowerUIMain.Instance.ThunderInt / AppSettings.SettingsGlobal.Instance.FlCMod;
                }
                if (ID == 2)
                {
                    AddCost = TowerUIMain.Instance.FireInt / AppSettings.SettingsGlobal.Instance.FlCMod;
                }
                if (ID == 3)
                {
                    AddCost = TowerUIMain.Instance.BlizzardInt / AppSettings.SettingsGlobal.Instance.FlCMod;
                }

                // The cast drops any fraction, so 6.5 becomes 6. A negative element total lowers
                // the price.
                int CalculateCost = (int)(FloorInfo.Cost + AddCost);

                CostValue.text = CalculateCost.ToString();
                NameValue.text = TranslationEngine.Instance.Trans[FloorInfo.Localise_Name];

                // An effect row is only shown for a nonzero value. Positive values appear in green
                // with a plus; negative ones appear in red with a minus and the absolute value, so
                // -3 shows as a red "-3".
                if (FloorInfo.ElementalEffects.Thunder != 0)
                {
                    if (FloorInfo.ElementalEffects.Thunder > 0)
                        ThunderEffectValue.text = "<color=green>+" + FloorInfo.ElementalEffects.Thunder + "</color>";
                    else
                        ThunderEffectValue.text = "<color=red>-" + Mathf.Abs(FloorInfo.ElementalEffects.Thunder) + "</color>";
                    ThunderEffect.SetActive(true);
                }
                else
                {
                    ThunderEffect.SetActive(false);
                }

                if (FloorInfo.ElementalEffects.Fire != 0)
                {
                    if (FloorInfo.ElementalEffects.Fire > 0)
                        FireEffectValue.text = "<color=green>+" + FloorInfo.ElementalEffects.Fire + "</color>";
                    else
                        FireEffectValue.text = "<color=red>-" + Mathf.Abs(FloorInfo.ElementalEffects.Fire) + "</color>";
                    FireEffect.SetActive(true);
                }
                else
                {
                    FireEffect.SetActive(false);
                }

                if (FloorInfo.ElementalEffects.Blizzard != 0)
                {
                    if (FloorInfo.ElementalEffects.Blizzard > 0)
                        BlizzardEffectValue.text = "<color=green>+" + FloorInfo.ElementalEffects.Blizzard + "</color>";
                    else
                        BlizzardEffectValue.text = "<color=red>-" + Mathf.Abs(FloorInfo.ElementalEffects.Blizzard) + "</color>";
                    BlizzardEffect.SetActive(true);
                }
                else
                {
                    BlizzardEffect.SetActive(false);
                }

                // With too few bricks the button stays visible but disabled.
                // TowerUIMain.BuildFloor checks the bricks again before charging.
                if (CalculateCost <= Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks)
                {
                    BuyButton.interactable = true;
                }
                else
                {
                    BuyButton.interactable = false;
                }
                
                // CloseDescription hides the button again.
                BuyButton.gameObject.SetActive(true);
            }

            Show = true;
        }
        public void CloseDescription()
        {
            BuyButton.gameObject.SetActive(false);
            Show = false;
        }

        /// <summary>
        /// The popup closes even if TowerUIMain.BuildFloor then refuses the purchase because of an
        /// unknown ID or too few bricks.
        /// </summary>
        public void BuildFloor()
        {
            if (ActiveFrame) return;
            ActiveFrame = true;

            Show = false;
            TowerUIMain.BuildFloor(ElementID);
        }
        #endregion

        #region ExtraClasses
        public enum DescriptionTypeEnum
        {
            FloorsShop,
            Friends
        }
        #endregion
    }
}
