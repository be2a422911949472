// The village's data model (new map, save/load, production, costs, requirements) and the boot to the
// village (select, move and save, collect, restart, a refused drop), driven through the Player.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The tests seed PlayerPrefs and an account file, boot the game through the Player, then check
    /// the game model, the scene's GridObjects, the screen dump and the event Log.
    /// </summary>
    public class VillageTests : PlayerTest
    {
        /// <summary>
        /// The builders hut is third among the saved buildings, so it is listed with the "#2"
        /// suffix.
        /// </summary>
        const string Hut = "builders_hut(Clone) #2";
        // A saved village as the game writes it: the first three buildings and the extra ones given (id, level, x, y, hours since update).
        static void SaveVillage(params (string id, int level, int x, int y, double hours)[] extra)
        {
            // The extra buildings follow the base three, so the first extra one gets uniqueId 3.
            var all = new[] { ("town_hall", 1, 20, 20, 0.0), ("clan_castle", 0, 15, 20, 0), ("builders_hut", 1, 26, 20, 0) }.Concat(extra);
            // lastUpdate is the current time minus the given hours, written with DateTime's
            // default formatting, so production is counted from that moment.
            PlayerPrefs.SetString("savedMap", "{\"width\":40,\"height\":40,\"metadata\":{},\"heroes\":[],\"mapObjects\":[" + string.Join(",", all.Select((o, i) =>
                $"{{\"idString\":\"{o.Item1}\",\"level\":{o.Item2},\"health\":100,\"x\":{o.Item3},\"y\":{o.Item4},\"uniqueId\":{i},\"lastUpdate\":\"{DateTime.Now.AddHours(-o.Item5)}\",\"properties\":[],\"metadata\":{{}}}}")) + "]}");
        }
        // Starts the game as a returning player (intro seen): boot → LoadingGui → Main + Gui.
        void Boot()
        {
            // The account has no currency fields, so a test that needs resources sets them on the
            // game after booting.
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), "{\"displayName\":\"Tester\",\"scriptData\":{\"flags\":{\"tutorialIntro\":\"true\"}}}");
            // Calls the parameterless static Reset method on the type named Game, found by
            // reflection in the game's assembly, before each boot.
            typeof(GameController).Assembly.GetType("Game").GetMethod("Reset").Invoke(null, null);
            Player.Boot();
            // The 2-second wait covers the path from loading to the Main scene.
            Run("wait 2");
        }
        /// <summary>
        /// Throws if no GridObject has that unitId.
        /// </summary>
        static GridObject Building(string id) => UnityEngine.Object.FindObjectsOfType<GridObject>().First(g => g.unitId == id);
        /// <summary>
        /// Gives the building's screen point as rounded whole pixels in the "x y" form that the
        /// touch and drag commands take.
        /// </summary>
        static string At(string id) { var s = Camera.main.WorldToScreenPoint(Building(id).transform.position); return (int)Math.Round(s.x) + " " + (int)Math.Round(s.y); }
        /// <summary>
        /// Parses the saved map again on every call, so it always reads what was last saved.
        /// </summary>
        static MapObject Saved(string id) => new Map(SimpleJSON.JSON.Parse(PlayerPrefs.GetString("savedMap"))).mapObjects.First(m => m.idString == id);

        [Fact]
        public void NewVillageIsMadeSavedAndLoadedAgain()
        {
            Boot();
            var game = GameController.instance.game;
            Assert.Equal(new[] { "town_hall", "clan_castle", "builders_hut" }, game.map.mapObjects.Select(m => m.idString));
            // A new village is not written to PlayerPrefs until the game quits.
            Assert.False(PlayerPrefs.HasKey("savedMap"));
            Run("quit");
            game.LoadMap();
            Assert.Equal(new[] { "town_hall 1 20 20", "clan_castle 0 15 20", "builders_hut 1 26 20" }, game.map.mapObjects.Select(m => $"{m.idString} {m.level} {m.x} {m.y}"));
        }

        [Fact]
        public void ProducerFillsOverTimeUpToItsCapacity()
        {
            SaveVillage(("gold_mine", 1, 10, 10, 0), ("elixir_collector", 1, 5, 5, 3));
            Boot();
            var mine = Building("gold_mine").GetComponent<ResourceProducer>();
            var collector = Building("elixir_collector").GetComponent<ResourceProducer>();
            // The mine's production is counted from this value, so only the 9 seconds of waiting
            // are measured.
            float before = mine.resource;
            Run("wait 9");
            Assert.InRange(mine.resource - before, 0.45f, 0.55f);  // 200 an hour: 0.5 in 9 s
            Assert.Equal(500, collector.resource);               // 3 hours' 600, capped at its capacity
        }

        [Fact]
        public void CollectingIsCappedByTheStorages()
        {
            SaveVillage(("gold_mine", 1, 10, 10, 1));
            Boot();
            var game = GameController.instance.game;
            var mine = Building("gold_mine").GetComponent<ResourceProducer>();
            // The storage is left 50 short of full before the mine, which has run for an hour, is
            // harvested.
            game.gold = game.maxGold - 50;
            mine.Harvest();
            Assert.Equal(game.maxGold, game.gold);
            // The mine made about 200 in the hour and only 50 fit, so about 150 stay in it; the
            // range allows for the seconds spent booting.
            Assert.InRange(mine.resource, 150, 151);
        }

        [Fact]
        public void CostsAndTownHallLevelAreChecked()
        {
            Boot();
            var game = GameController.instance.game;
            var mine = UnitDatabase.instance.GetUnitById("gold_mine");
            game.elixir = 100;
            // A failed charge must leave the elixir untouched.
            Assert.False(game.ChargeResource(mine.levels[0].costType, mine.levels[0].cost));  // 150 elixir
            Assert.Equal(100, game.elixir);
            game.elixir = 200;
            Assert.True(game.ChargeResource(mine.levels[0].costType, mine.levels[0].cost));
            // 200 minus the cost of 150 leaves 50.
            Assert.Equal(50, game.elixir);
            Assert.True(GameController.instance.CheckUpgradeRequirements(mine.levels[1]));     // town hall 1
            Assert.False(GameController.instance.CheckUpgradeRequirements(mine.levels[2]));    // town hall 2
        }

        [Fact]
        public void ResearchNeedsTheLaboratoryLevel()
        {
            SaveVillage(("laboratory", 1, 5, 5, 0));
            Boot();
            var lab = Building("laboratory").GetComponent<OBREZA.Laboratory>();
            var buna = UnitDatabase.instance.GetUnitById("buna");
            var alert = UnityEngine.Object.FindObjectOfType<AlertPanel>().titleLabel;
            // With buna at level 2, the next research is level 3.
            GameController.instance.game.SetUnitLevel(buna, 2);
            lab.UpgradeTroop(buna);                   // level 3 of buna wants laboratory level 2
            // The refusal is for the laboratory level, so no research starts and no shortage alert
            // appears.
            Assert.Null(lab.upgradeTroopDefinition);
            Assert.NotEqual("buildResourceInsufficient", alert.text);
            // The laboratory's level is raised in place on its map object, without an upgrade.
            lab.gridObject.mapObject.level = 2;
            lab.UpgradeTroop(buna);                   // now refused only for its cost: the game offers gems
            Assert.Equal("buildResourceInsufficient", alert.text);
        }

        [Fact]
        public void BootShowsTheVillageAndTheHud()
        {
            Boot();
            Run("screen");
            // The screen command writes its dump to Output, which the test then reads.
            var shown = Output.ToString();
            Assert.Equal("Main", Application.loadedLevelName);
            foreach (var part in new[] { "Grid/town_hall(Clone) #0", "Grid/clan_castle(Clone) #1", "Grid/" + Hut, "HeaderPanel/playerDisplayName  [UILabel text=Tester]" })
                Assert.Contains(part, shown);
        }

        [Fact]
        public void BuildingIsSelectedMovedAndSaved()
        {
            Boot();
            Run("touch " + At("builders_hut"), "screen");
            Assert.Contains("/buildingLabel  [UILabel text=builders_hut]", Output.ToString());
            Run("drag " + At("builders_hut") + " 1048 252", "quit");   // 4 cells right, 4 up the screen's right edge
            // The hut starts at 26, 20, and the drag moves it 4 cells on each axis.
            Assert.Contains("\"eventKey\":\"MAP_MOVE_UNIT\",\"MOVED_UNIT_DATA\":{\"uniqueId\":3,\"x\":30,\"y\":24}", Log);
            // Saved reads PlayerPrefs after the quit, so this checks that the move was saved.
            Assert.Equal((30f, 24f), (Saved("builders_hut").x, Saved("builders_hut").y));
        }

        [Fact]
        public void ProducerIsCollectedWithItsPopupButton()
        {
            SaveVillage(("gold_mine", 1, 10, 10, 1));
            Boot();
            var game = GameController.instance.game;
            float gold = game.gold;
            Run("wait 10", "click PopupButton_Resource001", "screen");
            // The account gains 201 gold while the popup reads +200, so both numbers are checked.
            Assert.Equal(gold + 201, game.gold);
            Assert.Contains("PopupButton_Resource001/HUDText  [UILabel text=+200]", Output.ToString());
            Assert.Contains("\"eventKey\":\"RESOURCE_COLLECTION\",\"RC_DATA\":{\"uniqueId\":3,\"type\":\"Gold\"}", Log);
        }

        [Fact]
        public void RestartBringsTheSavedVillageBack()
        {
            Boot();
            Run("touch " + At("builders_hut"), "drag " + At("builders_hut") + " 1048 252", "quit");
            // The second runner uses the same data folder and output, so it boots over what the
            // first run saved.
            var again = new GamePlayer.Runner(DataFolder, Output);
            typeof(GameController).Assembly.GetType("Game").GetMethod("Reset").Invoke(null, null);
            again.Boot();
            again.Run("wait 2");
            // This is the moved hut's world position, as the restarted game loaded it.
            Assert.Equal(new Vector3(31, 0.01f, 25), Building("builders_hut").transform.position);
            // Loading the save must not add buildings: only the three are present.
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<GridObject>().Length);
        }

        [Fact]
        public void BuildingDroppedOnAnotherIsRefused()
        {
            Boot();
            var hut = Building("builders_hut").transform.position;
            // Dropping the hut on the town hall's screen point puts it on an occupied cell.
            Run("touch " + At("builders_hut"), "drag " + At("builders_hut") + " " + At("town_hall"));
            // The hut goes back to where it was, and no move event is logged.
            Assert.Equal(hut, Building("builders_hut").transform.position);
            Assert.DoesNotContain("MAP_MOVE_UNIT", Log);
        }
    }
}
