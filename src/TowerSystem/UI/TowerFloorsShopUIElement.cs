/*
 * One shop row. A click opens the description popup for this row's floor ID. A static flag,
 * cleared in LateUpdate, lets only the first click in a frame through across all rows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TowerSystem.UI
{
    public class TowerFloorsShopUIElement : MonoBehaviour
    {
        #region Параметры
        public Image IconImage;
        public Text CostText;
        [Space(8)]
        public int IDElement;
        public int Cost = 1;
        private static bool ActiveFrame = false;
        #endregion

        #region UnityFunction
        void LateUpdate()
        {
            ActiveFrame = false;
        }
        #endregion

        #region Функция
        public void ClickElement()
        {
            if (ActiveFrame) return;
            ActiveFrame = true;

            TowerUIMain.Instance.DescriptionElement.OpenDescription("FloorsShop", IDElement);
        }
        #endregion
    }
}
