// The village GUI (home, village, context and info panels, shop, training, research) driven from the Player.
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Each test boots a fresh village through Village, drives it with the click, press, frames and
    /// wait commands passed to Run, and checks three things: the screen dump through Shown, live
    /// game values through G, and the text collected in Log.
    /// </summary>
    public class VillageGuiTests : PlayerTest, IDisposable
    {
        /// <summary>
        /// Because G is dynamic, members such as gems, gold and elixir are resolved only at run
        /// time, so a renamed field fails the test when it runs rather than at compile time; the
        /// float casts below fix which Assert.Equal overload is used.
        /// </summary>
        static dynamic G => GameController.instance.game;

        // Boots into Main + Gui with an account holding gold, elixir and gems (currency1, 2, 4), and goes to the village.
        // The server's copy of the village (as Map.ToJSON writes it): town hall 3, barracks, army camp, laboratory.
        const string ArmyMap = ",\"map\":{\"width\":40,\"height\":40,\"metadata\":{},\"heroes\":[],\"mapObjects\":[" +
            "{\"idString\":\"town_hall\",\"level\":3,\"x\":20,\"y\":20,\"uniqueId\":0,\"properties\":[],\"metadata\":{}}," +
            "{\"idString\":\"barracks\",\"level\":1,\"x\":10,\"y\":10,\"uniqueId\":1,\"properties\":[],\"metadata\":{}}," +
            "{\"idString\":\"army_camp\",\"level\":1,\"x\":10,\"y\":20,\"uniqueId\":2,\"properties\":[],\"metadata\":{}}," +
            "{\"idString\":\"laboratory\",\"level\":1,\"x\":26,\"y\":10,\"uniqueId\":3,\"properties\":[],\"metadata\":{}}]}";

        /// <summary>
        /// The account file is written before Player.Boot is called. The doubled braces are escapes
        /// in the interpolated string, and map is spliced inside scriptData right after flags, so a
        /// non-empty map must begin with a comma. For example, Village(3000, 3000, 100) writes
        /// currency1 3000, currency2 3000 and currency4 100 with no map.
        /// </summary>
        void Village(int gold, int elixir, int gems, string map = "")
        {
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), $"{{\"displayName\":\"Tester\",\"currency1\":{gold},\"currency2\":{elixir},\"currency4\":{gems},\"scriptData\":{{\"flags\":{{\"tutorialIntro\":\"true\"}}{map}}}}}");
            Player.Boot();
            Run("frames 30", "click GuiController/GoVillage", "frames 5");
        }

        /// <summary>
        /// Matching the path followed by two spaces and "[" stops a path from also matching a
        /// longer path it is a prefix of. When no line matches, the result is null and the
        /// Assert.Contains calls on it fail.
        /// </summary>
        string Shown(string path) => Player.Screen().Split('\n').FirstOrDefault(l => l.StartsWith(path + "  ["));

        [Fact]
        public void TappingABuildingShowsItsContextAndInfoPanel()
        {
            Village(0, 0, 0);
            Run("click Grid/town_hall(Clone) #0", "frames 3");
            // No map is passed here, yet the test expects a level 1 town_hall to be on the grid.
            Assert.Contains("text=town_hall (Lv. 1)", Shown("ContextWidget/buildingName"));
            Run("click ContextWidget/Info", "frames 3");
            Assert.Same(GuiController.instance.infoPanel, GuiController.instance.currentPanel);
            Assert.Contains("text=town_hall Lv1", Shown("GuiController/InfoPanel/nameLabel"));
            Assert.Contains("text=StorageCapacityGold", Shown("GuiController/InfoPanel/firstItem/label"));
        }

        [Fact]
        public void BoughtBarracksIsBuiltThenUpgradedAndFinishedWithGems()
        {
            Village(3000, 3000, 100);
            Run("click ShopPanel/ShowArmy", "frames 3", "click ShopPanel/buttonGrid/firstButton(Clone)/OnBuy", "frames 3", "click PopupPurchasePanel/Ok", "frames 3");
            Assert.Contains("MAP_ADD_UNIT", Log);
            // The eleven-second wait lets the bought barracks finish building before it is tapped
            // for the upgrade.
            Run("wait 11", "click Grid/barracks(Clone)", "frames 3");
            Assert.Contains("text=barracks (Lv. 1)", Shown("ContextWidget/buildingName"));
            Run("click ContextWidget/Upgrade", "frames 3", "click InfoPanel/OnAction", "wait 2");
            // Contains checks only the start of the timer text, so the trailing seconds may drift
            // a little without failing the test.
            Assert.Contains("text=14m5", Shown("PopupHudRoot/Popup_Timer002/timerLabel"));
            Run("click ContextWidget/FinishNow", "frames 3", "click AlertPanel/okButton", "frames 3");
            // The account started with 100 gems, so finishing the upgrade at once is expected to
            // cost 4.
            Assert.Equal(96f, (float)G.gems);
            Assert.Contains("text=barracks (Lv. 2)", Shown("ContextWidget/buildingName"));
        }



        [Fact]
        public void MissingElixirIsPaidWithGemsOnce()
        {
            // With 50 elixir and 100 gems, the shortfall is expected to cost 1 gem, leaving 99.
            Village(0, 50, 100);
            Run("click ShopPanel/ShowArmy", "frames 3", "click ShopPanel/buttonGrid/firstButton(Clone)/OnBuy", "frames 3", "click PopupPurchasePanel/Ok", "frames 3",
                "click AlertPanel/okButton", "frames 10");
            Assert.Contains("\"isUseGemToBuyBuilding\":true,\"gemCostToBuyMissingResources\":1", Log);
            // An alpha of 0 shows the AlertPanel is hidden after the first shortage alert was
            // confirmed.
            Assert.Equal(0f, GamePlayer.Runner.Find("AlertPanel").GetComponent<UIPanel>().alpha); // no second shortage alert
            Assert.Equal(99f, (float)G.gems);
        }

        [Fact]
        public void RealMoneyGemsAreRefusedByBilling()
        {
            // The answer is set up before booting so the treasure shop lists a single gem_500
            // item. The test then expects gems to stay at 0 and no purchase request to reach Log.
            Answers("{\"ListVirtualGoodsRequest\":{\"virtualGoods\":[{\"shortCode\":\"gem_500\",\"name\":\"500 gems\",\"tags\":\"TreasureStore\"}]}}");
            Village(0, 0, 0);
            Run("click ShopPanel/ShowTreasure", "frames 3", "click GS_buttonGrid/002gem_500/OnBuy", "wait 1");
            Assert.Equal(0f, (float)G.gems);
            Assert.DoesNotContain("GooglePlayBuyGoodsRequest", Log);
        }

        [Fact]
        public void BuyingWithTooFewResourcesShowsTheGameMessage()
        {
            Village(0, 0, 0);
            Run("click ShopPanel/ShowArmy", "frames 3", "click ShopPanel/firstButton/OnBuy", "frames 3", "click PopupPurchasePanel/Ok", "frames 3");
            // Starting with no resources, the purchase must stop at an alert whose title holds the
            // insufficient-resource key, and no unit may be added.
            Assert.Contains("text=buildResourceInsufficient", Shown("LevelLoader/AlertPanel/titleLabel"));
            Assert.DoesNotContain("MAP_ADD_UNIT", Log);
        }
    

        [Fact]
        public void TwoKindsOfTroopsTrainInTheBarracksQueueAndJoinTheArmyCamp()
        {
            Village(0, 5000, 0, ArmyMap);
            Run("click Grid/barracks(Clone) #1", "frames 3", "click VillagePanel/PushPanel TrainingPanel", "press troopButtons/buna", "press troopButtons/eno", "frames 3");
            // Pressing one buna and one eno uses 2 of the 20 training slots.
            Assert.Contains("text=2/20", Shown("GuiController/TrainingPanel/trainingCapacityLabel"));
            Assert.Contains("ENQUEUE_TROOP_DATA\":{\"uniqueId\":1,\"troopType\":\"eno\"", Log);
            Assert.Contains("text=1x", Shown("GuiController/TrainingPanel/queueGrid/queueItem2/countLabel"));
            // After 41 seconds both troops have left the queue, so the camp shows 2/20 and
            // training drops back to 0/20.
            Run("wait 41");
            Assert.Contains("text=2/20", Shown("GuiController/TrainingPanel/storageCapacityLabel"));
            Assert.Contains("text=0/20", Shown("GuiController/TrainingPanel/trainingCapacityLabel"));
            // The names are sorted so the check does not depend on the order the troops appeared
            // under Troops.
            Assert.Equal(new[] { "buna", "eno" }, GamePlayer.Runner.Find("Troops").transform.Cast<UnityEngine.Transform>().Select(t => t.name).OrderBy(n => n));
        }

        [Fact]
        public void ARearmTheServerRefusesGivesTheGoldBack()
        {
            // Every MAP_UPDATE_UNIT is answered with a LOCKED error, so each rearm is refused.
            Answers("{\"MAP_UPDATE_UNIT\":{\"error\":{\"unit\":\"LOCKED\"}}}");
            var village = new[] { "town_hall", "gold_storage", "gold_storage", "spring_trap", "homing_bomb_trap", "giant_bomb" };
            // Index 0 gets level 5, indexes 1 and 2 level 3, and the rest level 1. The x position
            // is 4 + 5i, so spring_trap at i = 3 is placed at x 19. Every object starts in the
            // triggered state.
            Village(13000, 0, 0, ",\"map\":{\"width\":40,\"height\":40,\"metadata\":{},\"heroes\":[],\"mapObjects\":[" + string.Join(",", village.Select((id, i) =>
                $"{{\"idString\":\"{id}\",\"level\":{(i == 0 ? 5 : i < 3 ? 3 : 1)},\"x\":{4 + 5 * i},\"y\":10,\"uniqueId\":{i},\"state\":\"triggered\"}}")) + "]}");
            // The loop starts at 3 to skip the town hall and the two gold storages and visit only
            // the three traps. For each trap it checks that the rearm request carried its uniqueId
            // and that gold is back at 13000 after the refusal.
            for (int i = 3; i < village.Length; i++)
            {
                Run($"click Grid/{village[i]}(Clone) #{i}", "frames 3", "click ContextWidget/Rearm", "frames 3");
                Assert.Contains($"\"MAP_UPDATE_UNIT\",\"EVENT_DATA\":{{\"uniqueId\":{i},\"state\":\"armed\"}}", Log);
                Assert.Equal(13000f, (float)G.gold);
            }
        }

        [Fact]
        public void LaboratoryResearchesATroopUpgrade()
        {
            Village(0, 60000, 0, ArmyMap);
            // The elixir total is read before the research starts so the drop can be checked
            // afterwards.
            float elixir = G.elixir;
            Run("click Grid/laboratory(Clone) #3", "frames 3", "click ContextWidget/Research", "click ResearchPanel/Confirm ResearchPanel/buna", "click ResearchPanel/Research", "wait 2");
            Assert.Contains("text=bunaをLv2にアップグレード中", Shown("GuiController/ResearchPanel/unitLabel"));
            // Two seconds into the research, the timer is expected to read 59m57s.
            Assert.Contains("text=59m57s", Shown("PopupHudRoot/Popup_Timer002/timerLabel"));
            Assert.True((float)G.elixir < elixir);
            Assert.Contains("\"eventKey\":\"LAB_RESEARCH\"", Log);
            Assert.Contains("text=nameko", Shown("GuiController/ResearchPanel/nameko/nameLabel"));
        }
    }
}
