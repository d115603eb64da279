using CityShop.UI;

namespace CityShop
{
    public class CityShopMain
    {
        /// <summary>
        /// The city shop list of the loaded scene; set by CityShopUIUpdater.Start.
        /// </summary>
        public static CityShopUIUpdater UpdateForUI = null;
    }
}
