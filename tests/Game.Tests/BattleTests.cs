// Battle controllers, the attack screen (tray, timer, result) and the battle scenes.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Runs each battle scene end to end through the player's text commands and checks the printed
    /// screen tree, the event log and PlayerPrefs. Boot writes an account file with the given troop
    /// stock and one hero, and then starts the player. Every test registers its server answers with
    /// Answers before it boots, then switches scene, clicks tray buttons, touches screen points and
    /// waits. EventBattle is the shared path of the three event battles. GameConfig's event fields
    /// are static, so they are cleared both before each boot and on disposal.
    /// </summary>
    public class BattleTests : PlayerTest, IDisposable
    {
        /// <summary>
        /// The troops text is spliced raw into the JSON troops object, so it must be
        /// comma-separated "id":"count" pairs with string counts, or empty for no troops at all (as
        /// the replay test passes). The account also sets three tutorial flags to "true" and holds
        /// hero 1, a shiitake on altar 1.
        /// </summary>
        void Boot(string troops)
        {
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), "{\"displayName\":\"Tester\",\"scriptData\":{\"flags\":{\"tutorialIntro\":\"true\"," +
                "\"questBattleTutorial\":\"true\",\"questResultTutorial\":\"true\"},\"troops\":{" + troops + "},\"heroes\":[{\"uniqueId\":1,\"altarId\":1," +
                "\"experience\":0,\"level\":1,\"synthCount\":0,\"characterId\":\"shiitake\",\"health\":400,\"leaderType\":\"None\"}]}}");
            // These static fields outlive a test, so a value left by an earlier event battle is
            // cleared before the boot reads them.
            GameConfig.eventName = GameConfig.eventMap = string.Empty;
            Player.Boot();
            Run("frames 60");
        }

        /// <summary>
        /// Clearing again here means the next test starts with empty event fields even when this
        /// one failed partway through.
        /// </summary>
        void IDisposable.Dispose() { GameConfig.eventName = GameConfig.eventMap = string.Empty; base.Dispose(); }

        [Fact]
        public void SingleplayerBattleTroopsAndHeroFromTheTrayDestroyTheScenarioVillageAndTheLootReachesTheVillage()
        {
            Boot("\"buna\":\"5\",\"matutake\":\"2\"");
            // With buna 5 and matutake 2, T000 is buna (TroopWithNoneLeftIsNotPlaced shows this)
            // and gets one touch, while T009 gets two. That gives the logged spawnedTroops of buna
            // 1 and matutake 2.
            Run("set GameConfig singleplayerMap 1", "scene SingleplayerAttack", "frames 5", "click Troops/H01_01_001", "touch 820 351",
                "click Troops/T000", "touch 820 340", "click Troops/T009", "touch 820 360", "touch 820 330", "wait 14", "screen");
            var shown = Output.ToString().Replace("\r", "");
            Assert.Contains("AttackUI/ProgressView/percentLabel  [UILabel text=100%]\nAttackUI/ProgressView/star1\nAttackUI/ProgressView/star2\nAttackUI/ProgressView/star3\n", shown);
            Assert.Contains("AttackUI/Result/acquiredGoldLabel  [UILabel text=500]", shown);
            Assert.Contains("AttackUI/Result/acquiredElixirLabel  [UILabel text=500]", shown);
            // Single throws on zero or on several matching lines, so the match end must be
            // reported exactly once.
            var end = Log.Split('\n').Single(l => l.Contains("PVE_MATCH_END"));
            Assert.Contains("\"scenarioId\":\"1\",\"scenarioLevel\":1,\"stars\":3,\"gold\":500,\"elixir\":500", end);
            // spawnedTroops is a JSON string nested inside the event JSON, which is why its quotes
            // arrive escaped.
            Assert.Contains("{\\\"buna\\\":\\\"1\\\",\\\"matutake\\\":\\\"2\\\"}", end);
            Assert.Contains("spawnedHeroes\":\"{\\\"1\\\":", end);
            Assert.Equal(500f, PlayerPrefs.GetFloat("gold"));
            Assert.Equal(500f, PlayerPrefs.GetFloat("elixir"));
            // The campaign stars are read back under the controller's own scenarioKey, so this
            // checks the result was stored for the scenario just played.
            Assert.Equal(3, Game.instance.GetCampaignStars(SingleplayerController.instance.scenarioKey));
        }

        [Fact]
        public void OnlineBattleTroopsDestroyTheServersVillageAndTheResultGoesToTheServer()
        {
            // The answer gives a 40 by 40 enemy map with a single gold_storage at 18,18, a win
            // worth 12 trophies, and 300 enemy gold, which are the values the result screen and
            // log must echo.
            Answers("{\"PVP_MATCH\":{\"scriptData\":{\"enemy\":{\"map\":{\"width\":40,\"height\":40,\"mapObjects\":[{\"idString\":\"gold_storage\",\"level\":1,\"x\":18,\"y\":18," +
                "\"properties\":[],\"metadata\":{}}],\"metadata\":{},\"heroes\":[]},\"opponentId\":\"e1\"," +
                "\"opponentHeroes\":[]},\"isNPC\":false,\"anOpponentName\":\"Rival\",\"enemySecretary\":\"shiitake\",\"enemySecretaryLevel\":3,\"enemyLeagueName\":\"Bronze\"," +
                "\"changeInTrophiesWin\":12,\"changeInTrophiesLose\":-8,\"enemyGold\":300,\"enemyElixir\":0,\"enemyDarkElixir\":0}}}");
            Boot("\"buna\":\"5\",\"matutake\":\"1\"");
            Run("scene OnlinePlayerAttack", "frames 5", "click Troops/T000", "touch 730 351", "click Troops/T009", "touch 730 360", "wait 4", "screen");
            var shown = Output.ToString();
            Assert.Contains("AttackUI/ProgressView/percentLabel  [UILabel text=100%]\nAttackUI/ProgressView/star1\nAttackUI/ProgressView/star2\n", shown.Replace("\r", ""));
            Assert.Contains("AttackUI/Result/acquiredTrophiesLabel  [UILabel text=+12]", shown);
            var log = Log;
            Assert.Contains("\"eventKey\":\"PVP_START\",\"startData\":{", log);
            Assert.Contains("AttackUI/Result/acquiredGoldLabel  [UILabel text=300]", shown);
            // The log keeps damagePercent as a fraction (1), while the label shows the same value
            // as 100%.
            Assert.Contains("\"stars\":2,\"gold\":300,\"elixir\":0,\"darkElixir\":0,\"damagePercent\":1,\"spawnedTroops\":\"{\\\"buna\\\":\\\"1\\\",\\\"matutake\\\":\\\"1\\\"}\"", log);
        }

        [Fact]
        public void AMatchSearchThatFindsNoOpponentGoesBackToTheVillage()
        {
            // With an error answer for the match search, the scene is expected to land back on
            // Home with a server-error alert.
            Answers("{\"PVP_MATCH\":{\"scriptData\":{\"error\":true,\"errorMessage\":\"no opponent\"}}}");
            Boot("\"buna\":\"5\"");
            Run("scene OnlinePlayerAttack", "frames 40", "screen");
            Assert.Contains("GuiController/placeLabel  [UILabel text=Home]", Output.ToString());
            Assert.Contains("AlertPanel/titleLabel  [UILabel text=alertServerError]", Output.ToString());
        }

        [Fact]
        public void ReplayPlacesTheRecordedTroopsAndShowsTheRecordedLoot()
        {
            // The replay's map is the shipped scenario_001 map, with two spawn events at 0.5 s, a
            // duration of 4, and loot of 120 gold and 80 elixir. Boot("") gives no troop stock
            // because the replay spawns its troops from the record, and "wait 5" outlasts the
            // 4-second duration.
            Answers("{\"BATTLE_REPLAY\":{\"messages\":[{\"data\":{\"type\":\"BATTLE_REPLAY\",\"battleInstance\":{\"map\":" +
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Maps/scenario_001.json")) + ",\"events\":[{\"type\":\"spawnedTroop\",\"troop\":\"buna\"," +
                "\"time\":0.5,\"x\":5,\"y\":5},{\"type\":\"spawnedTroop\",\"troop\":\"matutake\",\"time\":0.5,\"x\":28,\"y\":19}],\"duration\":4,\"gold\":120,\"elixir\":80}," +
                "\"attackerHeroes\":[],\"defenderHeroes\":[]}}]}}");
            Boot("");
            Run("scene BattleReplay", "wait 5", "screen");
            var shown = Output.ToString();
            Assert.Contains("\nbuna(Clone)", shown);
            Assert.Contains("AttackUI/ProgressView/percentLabel  [UILabel text=25%]", shown); // the matutake destroyed the gold storage
            Assert.Contains("AttackUI/Result/acquiredGoldLabel  [UILabel text=120]", shown);
            Assert.Contains("AttackUI/Result/acquiredElixirLabel  [UILabel text=80]", shown);
        }

        /// <summary>
        /// Answers one active event of the given type and name on map ev1, copies scenario_001 into
        /// the data folder as ev1.json, and sets eventMap and eventName before the scene switch. It
        /// places one buna and returns the log for the caller's checks.
        /// </summary>
        string EventBattle(string scene, string type, string name)
        {
            Answers("{\"GET_ACTIVE_EVENTS\":{\"scriptData\":{\"type\":\"GET_ACTIVE_EVENTS\",\"events\":[{\"type\":\"" +
                type + "\",\"name\":\"" + name + "\",\"mapIDs\":[\"ev1\"],\"mapRewards\":[{\"gold\":10}]}]}}}");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources/Maps/scenario_001.json"), Path.Combine(DataFolder, "ev1.json"));
            Boot("\"buna\":\"5\"");
            // The controller type is named scene + "Controller", matching the Battle entries of
            // the scene table. Setting its maxBattleDuration to 3 lets "wait 4" run past the
            // timer's end.
            Run("set GameConfig eventMap ev1", "set GameConfig eventName " + name, "scene " + scene, "frames 5", "set " + scene + "Controller maxBattleDuration 3",
                "click Troops/T000", "touch 370 90", "wait 4", "screen");
            Assert.Contains("AttackUI/Result/acquiredGoldLabel  [UILabel text=0]", Output.ToString());
            return Log;
        }

        [Fact]
        public void RankingEventBattleSendsItsPointsAndResult()
        {
            var log = EventBattle("RankingEventBattle", "Ranking", "ranking1");
            Assert.Contains("AttackUI/Result/thisBattlePoints  [UILabel text=+0]", Output.ToString());
            Assert.Contains("\"eventKey\":\"RANKING_BATTLE_END\",\"EVENT_DATA\":{\"eventMapCode\":\"ev1\",\"eventName\":\"ranking1\",\"startRankingPoint\":0", log);
            Assert.Contains("\"eventKey\":\"RANK_EVENT_UPDATE\"", log);
        }

        [Fact]
        public void RescueEventBattleSendsItsPointsAndResult()
        {
            var log = EventBattle("RescueEventBattle", "Rescue", "rescue1");
            Assert.Contains("\"eventKey\":\"RESCUE_BATTLE_END\",\"EVENT_DATA\":{\"eventMapCode\":\"ev1\",\"eventName\":\"rescue1\"", log);
            Assert.Contains("\"spawnedTroops\":\"{\\\"buna\\\":\\\"1\\\"}\"", log);
        }

        [Fact]
        public void WeeklyEventBattleEndsOnTheTimerAndKeepsItsRecording()
        {
            var log = EventBattle("WeeklyEventBattle", "Weekly", "weekly1");
            // The weekly battle reports under the same RANKING_BATTLE_END key as the ranking
            // battle, and it is told apart only by its eventName.
            Assert.Contains("\"eventKey\":\"RANKING_BATTLE_END\",\"EVENT_DATA\":{\"eventMapCode\":\"ev1\",\"eventName\":\"weekly1\",\"startRankingPoint\":0", log);
            // The recording is kept in PlayerPrefs as JSON under "battleInstance" and must be
            // marked complete.
            var recording = PlayerPrefs.GetString("battleInstance");
            Assert.Contains("\"troopType\":\"buna\"", recording);
            Assert.Contains("\"complete\":true,", recording);
        }

        [Fact]
        public void TroopWithNoneLeftIsNotPlaced()
        {
            Boot("\"buna\":\"1\"");
            // With a stock of 1, the second touch at 380 90 must place nothing: exactly one Troop
            // exists and the tray label drops to x0.
            Run("set GameConfig singleplayerMap 1", "scene SingleplayerAttack", "frames 5", "click Troops/T000", "touch 370 90", "touch 380 90", "screen");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<OBREZA.Troop>());
            Assert.Contains("AttackUI/Troops/T000/resourceLabel  [UILabel text=x0]", Output.ToString());
        }
    }
}
