/*
 * Colours the three spell buttons every frame from the shared clicker state and writes the chosen
 * element back to it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ClickerSystem.UI
{
    /// <summary>
    /// The three spell buttons, in the order of SelectedElementClass. A button's click calls
    /// SelectElement("thunder" / "blizzard" / "fire"); an exhausted element that is tapped stays
    /// red until it is recharged.
    /// </summary>
    public class ElementsPanel : MonoBehaviour
    {
        public Image[] Buttons = new Image[3];

        public Color NormalColor = new Color(1f, 1f, 1f, 0.5f);
        public Color SelectedColor = Color.white;
        public Color RedColor = Color.red;

        private bool[] Red = new bool[3];

        private void Awake()
        {
            // Registers this panel as the shared one, and a later panel's Awake replaces it.
            ClickerSystemMain.Panel = this;
        }

        private void Update()
        {
            ClickerSystemMain.ElementsChargeClass Charge = ClickerSystemMain.ElementsCharge;
            bool[] Exhausted = { Charge.ThunderExhausted, Charge.BlizzardExhausted, Charge.FireExhausted };
            for (int i = 0; i < Buttons.Length; i++)
            {
                // A red mark lasts only while the element stays exhausted. Once the element is
                // recharged the mark clears and stays off until RedHightLight sets it again.
                Red[i] = Red[i] && Exhausted[i];
                // Red outranks selection. With SelectedElement at index 1, button 1 shows
                // SelectedColor unless it is red.
                Buttons[i].color = Red[i] ? RedColor : (int)ClickerSystemMain.SelectedElement == i ? SelectedColor : NormalColor;
            }
        }

        public void SelectElement(string Element)
        {
            ClickerSystemMain.SelectedElement = Parse(Element);
        }

        public void RedHightLight(string Element)
        {
            Red[(int)Parse(Element)] = true;
        }

        private static ClickerSystemMain.SelectedElementClass Parse(string Element)
        {
            // Parsing ignores case, so "Fire" and "fire" both match, and a name that matches no
            // element throws.
            return (ClickerSystemMain.SelectedElementClass)System.Enum.Parse(typeof(ClickerSystemMain.SelectedElementClass), Element, true);
        }
    }
}
