// Other village visit, map editor, tutorial, editor aids, debug widgets.
using System;
using System.IO;
using System.Linq;
using OBREZA;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Re-implements IDisposable, so xUnit calls this class's Dispose, which hides the base one
    /// with new. It clears the editor flag and then runs the base cleanup, which removes the
    /// environment variables and the data folder.
    /// </summary>
    public class MiscTests : PlayerTest, IDisposable
    {
        // The map editor leaves its mode and test map in statics, as the game keeps them between scenes.
        public MiscTests() { Game.editorMode = false; MapEditorGuiController._testMap = null; }
        /// <summary>
        /// The tests run one at a time and share statics, so editorMode is reset here; otherwise a
        /// test that opened the editor would leave the next test in editor mode.
        /// </summary>
        public new void Dispose() { Game.editorMode = false; base.Dispose(); }

        /// <summary>
        /// Composite format for one map object, where doubled braces are literal JSON braces. For
        /// example, B("turret", 10, 12, 1) gives
        /// {"idString":"turret","level":1,"x":10,"y":12,"uniqueId":1,"properties":[],"metadata":{}}.
        /// </summary>
        const string Building = "{{\"idString\":\"{0}\",\"level\":1,\"x\":{1},\"y\":{2},\"uniqueId\":{3},\"properties\":[],\"metadata\":{{}}}}";
        /// <summary>
        /// Wraps the objects in a 40 by 40 map with no heroes. With no arguments, string.Join
        /// yields an empty mapObjects array.
        /// </summary>
        static string Map(params string[] objects) => "{\"width\":40,\"height\":40,\"metadata\":{},\"heroes\":[],\"mapObjects\":[" + string.Join(",", objects) + "]}";
        static string B(string id, int x, int y, int uid) => string.Format(Building, id, x, y, uid);

        /// <summary>
        /// Writes an account whose tutorialIntro flag is already "true". The tutorial test boots
        /// without this file and meets the agreement and intro scenes instead.
        /// </summary>
        void Account() => File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), "{\"displayName\":\"Tester\",\"scriptData\":{\"flags\":{\"tutorialIntro\":\"true\"}}}");

        void OpenEditor()
        {
            Account();
            // Four buildings with uniqueIds 0 to 3 on separate cells. The editor tests select them
            // by clone name and read them back through Placed.
            var map = Map(B("town_hall", 18, 18, 0), B("crossbow", 10, 10, 1), B("inferno_tower", 26, 10, 2), B("army_camp", 10, 26, 3));
            // The map text is serialized a second time, so it sits in the prefs file as a JSON
            // string under MapEditorMap rather than as a nested object.
            File.WriteAllText(Path.Combine(DataFolder, "PlayerPrefs.json"), "{\"MapEditorMap\":" + System.Text.Json.JsonSerializer.Serialize(map) + "}");
            Player.Boot();
            Run("frames 30", "scene MapEditor", "frames 30");
        }

        /// <summary>
        /// Searches the editor's live map, so it returns null once a building is deleted; the
        /// delete test relies on that.
        /// </summary>
        MapObject Placed(string id) => MapEditorController.instance.map.mapObjects.FirstOrDefault(m => m.idString == id);

        [Fact]
        public void NewPlayerAgreesStepsThroughTheTutorialAndNamesTheVillage()
        {
            // No account file is written first, so this boot starts at the use agreement.
            Player.Boot();
            Run("frames 20", "click UseAgreementController/Agree", "frames 5");
            Assert.Equal("TutorialIntro", Application.loadedLevelName);
            // Fourteen dialogs come before the name panel and four come after it. If the counts
            // are too low, the typing and Register clicks find no panel.
            for (int i = 0; i < 14; i++) Run("click Tutorial/Dismiss", "frames 3");
            Run("frames 20", "type TutorialIntroController/SetPlayerInfoPanel/displayName Mushville", "click TutorialIntroController/SetPlayerInfoPanel/Register", "frames 10");
            for (int i = 0; i < 4; i++) Run("click Tutorial/Dismiss", "frames 3");
            Run("frames 30");
            Assert.Equal("Main", Application.loadedLevelName);
            Assert.Equal("true", Game.instance.GetFlag("tutorialIntro"));
            // The name typed in the panel ends up in the account file, not only in memory.
            Assert.Contains("\"displayName\":\"Mushville\"", File.ReadAllText(Path.Combine(DataFolder, "gs_account.json")));
        }

        [Fact]
        public void VisitsAnotherVillageSeesItsBuildingsAndGoesHome()
        {
            Account();
            // MAP_VISIT_PLAYER is answered with a two-building map under scriptData.playerMap,
            // spliced in as a JSON object rather than a string.
            Answers("{\"MAP_VISIT_PLAYER\":{\"scriptData\":{\"playerMap\":" + Map(B("town_hall", 20, 20, 0), B("turret", 10, 12, 1)) + "}}}");
            Player.Boot();
            Run("frames 30", "scene OtherVillage", "frames 20", "screen");
            Assert.Contains("Grid/town_hall(Clone) #0", Output.ToString());
            Assert.Contains("Grid/turret(Clone) #1", Output.ToString());
            Assert.Contains("\"eventKey\":\"MAP_VISIT_PLAYER\"", Log);
            Run("click OtherVillageGui/OnGoHome", "frames 20");
            Assert.Equal("Main", Application.loadedLevelName);
        }

        [Fact]
        public void AFailedVisitStillLetsThePlayerGoHome()
        {
            Account();
            // The answer holds only an error and no scriptData, so there is no map to show; going
            // home must still work.
            Answers("{\"MAP_VISIT_PLAYER\":{\"error\":{\"playerId\":\"NOT_FOUND\"}}}");
            Player.Boot();
            Run("frames 30", "scene OtherVillage", "frames 20", "click OtherVillageGui/OnGoHome", "frames 20");
            Assert.Equal("Main", Application.loadedLevelName);
        }

        [Fact]
        public void MapEditorSetsTheModesOfTheSelectedBuildingAndRemovesIt()
        {
            // The calls list is reached through the type, so entries from earlier tests would stay
            // unless it is cleared.
            eeafPlugin.calls.Clear();
            OpenEditor();
            Assert.Single(eeafPlugin.calls, "ADINIT()"); // the loading scene the editor adds again destroys itself before its parts start
            // The mode buttons act on the selected building. The crossbow gets two changes before
            // the inferno tower is selected for its own.
            Run("click Grid/crossbow(Clone)", "click MapEditorGuiController/ChangeXBowMode", "click MapEditorGuiController/ChangeTakenoko",
                "click Grid/inferno_tower(Clone)", "click MapEditorGuiController/ChangeInfernoMode", "frames 2", "screen");
            Assert.Equal(XBow.Mode.Ground, Placed("crossbow").XbowMode);
            Assert.True(Placed("crossbow").isTakenoko);
            Assert.Equal(InfernoTower.Mode.MultiTarget, Placed("inferno_tower").infernoMode);
            Assert.Contains("MapEditorGuiController/changeInfernoModeButton", Output.ToString());
            // The inferno tower is the last building selected, so DeleteSelection removes it from
            // both the map data and the Grid objects.
            Run("click MapEditorGuiController/DeleteSelection", "frames 2");
            Assert.Null(Placed("inferno_tower"));
            Assert.Null(Runner("Grid/inferno_tower(Clone)"));
        }

        /// <summary>
        /// Returns null when no object has that path, which is what the checks for deleted
        /// buildings expect.
        /// </summary>
        static GameObject Runner(string path) => GamePlayer.Runner.Find(path);

        [Fact]
        public void MapEditorSetsTroopsForTheMapAndTheArmyHouseThenTestsTheMap()
        {
            OpenEditor();
            // Selecting army_camp ties armyHouseTroops to that building, while armyTroops sets the
            // map's own troops. That is why the building holds 2 and the map holds 1.
            Run("click Grid/army_camp(Clone)", "click armyHouseTroops/Up", "click armyHouseTroops/Up", "click armyTroops/Up", "frames 2", "screen");
            Assert.Contains("armyHouseTroops/numberLabel  [UILabel text=002]", Output.ToString());
            Assert.Equal("2", Placed("army_camp").metadata["buna"]);
            Assert.Equal("1", MapEditorController.instance.map.metadata["buna"]);
            // TestMap stores the name and NPC inputs with the map in PlayerPrefs and opens the
            // attack scene on testMap.
            Run("type MapName/nameInput Mossy", "type NPCSettings/trophiesInput 30", "type NPCSettings/expInput 12", "click MapEditorGuiController/TestMap", "frames 10");
            Assert.Equal("SingleplayerAttack", Application.loadedLevelName);
            Assert.Equal("2", MapEditorGuiController.testMap.mapObjects.Single(m => m.idString == "army_camp").metadata["buna"]);
            // The NPC inputs are stored as strings, so trophies and exp appear quoted.
            Assert.Contains("\"mapName\":\"Mossy\",\"trophies\":\"30\",\"exp\":\"12\"", PlayerPrefs.GetString("MapEditorMap"));
        }

        [Fact]
        public void MapEditorPlacesABuildingFromTheTrayAndMovesIt()
        {
            OpenEditor();
            // The asserts expect the stored position to be the drop point minus 2 on each axis:
            // (32, 32) becomes (30, 30), and (4, 34) becomes (2, 32).
            Vector3 a = Camera.main.WorldToScreenPoint(new Vector3(32, 0, 32)), b = Camera.main.WorldToScreenPoint(new Vector3(4, 0, 34));
            // NewMap empties the map first, so the dragged town hall is the only object and Single
            // can find it.
            Run("click MapEditorGuiController/NewMap", $"drag Tray/firstItem {a.x} {a.y}", "frames 2");
            var placed = MapEditorController.instance.map.mapObjects.Single();
            Assert.Equal(("town_hall", 30f, 30f), (placed.idString, placed.x, placed.y));
            // placed is the same instance the editor keeps, so the move shows up in it without a
            // second lookup.
            Run("click Grid/town_hall(Clone)", $"drag Grid/town_hall(Clone) {b.x} {b.y}", "frames 2");
            Assert.Equal((2f, 32f), (placed.x, placed.y));
        }

        [Fact]
        public void MapEditorStartsANewMapAndReplays()
        {
            OpenEditor();
            Run("click MapEditorGuiController/NewMap", "frames 2");
            Assert.Empty(MapEditorController.instance.map.mapObjects);
            // Starting a new map destroys the building objects as well as clearing the data.
            Assert.Null(Runner("Grid/town_hall(Clone)"));
            Run("click MapEditorGuiController/Replay", "frames 10");
            Assert.Equal("BattleReplay", Application.loadedLevelName);
        }

        [Fact]
        public void HPSliderShowsAndLowersTheSelectedBuildingsHealth()
        {
            OpenEditor();
            // One click on Down lowers the selected building's health from 250 to 249.
            Run("click Grid/army_camp(Clone)", "frames 2", "click HPSliderWidget/Down", "frames 2", "screen");
            Assert.Contains("HPSliderWidget/hpLabel  [UILabel text=HP: 249]", Output.ToString());
            Assert.Equal(249f, Placed("army_camp").health);
            Run("set HPSliderWidget/hpSlider value 0.4", "frames 2"); // the slider moved to 40% of the 250 hitpoints
            // The slider fraction applies to the full 250 hitpoints, not to the 249 left after
            // Down.
            Assert.Equal(100f, Placed("army_camp").health);
        }

        [Fact]
        public void FramesPerSecondLabelShowsTheFrameRate()
        {
            OpenEditor();
            Run("screen");
            // Read right after the editor loads, with the rate printed to two decimals.
            Assert.Contains("FramesPerSecondLabel  [UILabel text=fps 30.00]", Output.ToString());
        }

        [Theory]
        [InlineData("on", 5)]
        [InlineData("off", 0)]
        public void CheaterSetsTroopsOnlyInTheEditor(string editor, int barbarians)
        {
            Player.Boot();
            // The barbarians value is set before the editor flag is switched. With the editor on,
            // the troop count becomes 5; with it off, it stays 0.
            Run("frames 20", "scene Main", "set Cheater barbarians 5", "editor " + editor, "frames 5");
            Assert.Equal(barbarians, Game.instance.GetTroops(UnitDatabase.instance.GetUnitById("buna")));
        }

        [Fact]
        public void TimeCheckLogsTheTimeBetweenStartAndStop()
        {
            var check = new TimeCheck();
            // Three frames at 30 frames a second take 3 × 1/30 = 0.1 s, so only the label and the
            // leading 0.1 of the elapsed time are matched.
            Assert.Contains("load: 0.1", Stderr(() => { check.Start(); Run("frames 3"); check.Stop("load: "); }));
        }
    }
}
