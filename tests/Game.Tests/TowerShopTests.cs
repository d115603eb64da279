/*
 * Enters the tower with one saved floor and ten bricks, opens the floors shop and buys a floor. It
 * then checks the brick charge, the tower height, the price rise and the saved parameters. The
 * city test enters at distance 300 and checks that shop rows track item counts, and that they are
 * hidden and shown again rather than rebuilt.
 */
using System.Linq;
using CityShop;
using InventorySystem.UI;
using TowerSystem.UI;
using UnityEngine;
using Xunit;
using static Game.Tests.WalkFightTests;

namespace Game.Tests
{
    /// <summary>The tower's floors and the city's shop.</summary>
    public class TowerShopTests
    {
        /// <summary>
        /// Reads one shop element's price text. Single throws unless exactly one element has that
        /// id.
        /// </summary>
        static string Price(int id) => Object.FindObjectsOfType<TowerFloorsShopUIElement>().Single(e => e.IDElement == id).CostText.text;

        [Fact]
        public void TowerBuildsOwnedFloorsAndBuyingChargesBricksWithTheElementSurcharge()
        {
            Enter(4, 0, () => PlayerPrefs.SetString("Character_Parameters", "{\"Bricks\":10,\"TowerFloors\":[1]}"));
            // The condition never holds, so this simply runs 3 frames while the tower loads.
            Engine.RunUntil(() => false, 3);
            TowerUIMain tower = TowerUIMain.Instance;
            Assert.Equal(15f, tower.TowerHeight);
            Assert.Equal("5", tower.ThunderCounter.text);
            Assert.Equal("-1", tower.FireCounter.text);
            Assert.Single(Enumerable.Range(0, tower.TowerFloorsContent.childCount), i => tower.TowerFloorsContent.GetChild(i).name == "Floor_Thunder(Clone)");
            Assert.Null(TowerFloorsShopUI.Instance); // the shop is closed while the tower loads
            Example.Commands.Run("tap OpenFloorsShop");
            // These are the prices of elements 1, 2 and 3 while one element-1 floor is owned.
            Assert.Equal(new[] { "3", "2", "3" }, new[] { Price(1), Price(2), Price(3) });

            Object.FindObjectsOfType<TowerFloorsShopUIElement>().Single(e => e.IDElement == 1).ClickElement();
            Assert.Equal("3", tower.DescriptionElement.CostValue.text);
            Assert.True(tower.DescriptionElement.BuyButton.interactable);
            tower.DescriptionElement.BuildFloor();
            Engine.Frame();
            // Buying element 1 at 3 bricks takes the bricks from 10 to 7 and adds a second floor
            // 1. It lifts the height from 15 to 20 and raises element 1's next price from 3 to 4.
            Assert.Equal(7, P.Bricks);
            Assert.Equal(new[] { 1, 1 }, P.TowerFloors);
            Assert.Equal(20f, tower.TowerHeight);
            Assert.Equal("4", Price(1));
            Assert.Contains("\"TowerFloors\":[1,1]", PlayerPrefs.GetString("Character_Parameters"));

            tower.ToCityScene();
            Assert.True(Engine.RunUntil(() => Scene == 2));
        }

        [Fact]
        public void CityShopListsTheCitysItemsAndReusesRows()
        {
            Enter(2, 300);
            Example.Commands.Run("tap OpenShop");
            var rows = Object.FindObjectsOfType<UIItemElement>().Where(r => r.gameObject.activeInHierarchy).OrderBy(r => r.ItemID).ToList();
            // Only active rows count, sorted by item id, so the order does not depend on how the
            // objects were found.
            Assert.Equal(new[] { 2, 3 }, rows.Select(r => r.ItemID));
            Assert.Equal("10", rows[0].Counter.text);
            Assert.Equal("<color=red>25</color>", rows[1].Counter.text);

            CityShopMain.UpdateForUI.DropItem(3, 4);
            Assert.Equal("4", rows[1].Counter.text);
            CityShopMain.UpdateForUI.DropItem(2, 0);
            // A count of 0 hides the row. AddItem then shows that same row again, and a repeated
            // AddItem leaves it at 7 without a second row.
            Assert.False(rows[0].gameObject.activeSelf);
            CityShopMain.UpdateForUI.AddItem(2, 2, 7);
            Assert.True(rows[0].gameObject.activeSelf);
            CityShopMain.UpdateForUI.AddItem(2, 2, 7);
            Assert.Equal("7", rows[0].Counter.text);
        }
    }
}
