// The event panel, the weekly / advent / ranking-point events and their buttons, the rescue event map, the quest map.
using System;
using System.IO;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Every test boots with the canned GET_ACTIVE_EVENTS answer or a variant of it. It then clicks
    /// through panels and checks labels, the request log and GameConfig's event fields.
    /// </summary>
    public class EventTests : PlayerTest
    {
        /// <summary>
        /// Holds four events: a rescue whose map names and descriptions line up with mapIDs by
        /// index, two weekly events, and a ranking event with one point reward and one rank reward.
        /// All end in 2099 unless a test rewrites the date.
        /// </summary>
        const string Events = """
            {"GET_ACTIVE_EVENTS":{"scriptData":{"type":"GET_ACTIVE_EVENTS","events":[
             {"_id":{"$oid":"s1"},"type":"Rescue","name":"rescue1","mapIDs":["rescue_1","rescue_2"],"mapNames":["Forest gate","Deep forest"],"mapDescriptions":["Free the villagers","The boss waits"],"spriteUrl":["file:///rescue.png"],"endDate":"2099-01-01"},
             {"_id":{"$oid":"w1"},"type":"Weekly","name":"weekly1","mapIDs":["weekly_1"],"spriteUrl":["file:///weekly.png"],"endDate":"2099-01-01"},
             {"_id":{"$oid":"w2"},"type":"Weekly","name":"weekly2","mapIDs":["weekly_2"],"spriteUrl":["file:///weekly.png"],"endDate":"2099-01-01"},
             {"_id":{"$oid":"r1"},"type":"Ranking","name":"ranking1","mapIDs":["ranking_1"],"spriteUrl":["file:///ranking.png"],"endDate":"2099-01-01","pointRewards":[{"points":100,"items":[]}],"rankRewards":[{"rank":10,"items":[]}]}]}}}
            """;
        public EventTests()
        {
            // The event fields are static, so they are cleared before each test.
            GameConfig.eventMap = GameConfig.eventType = string.Empty;
            var downloads = Path.Combine(DataFolder, "dl");
            Directory.CreateDirectory(downloads);
            // Only the rescue and weekly maps are written here, each as an empty map; ranking_1
            // gets no file.
            foreach (var map in new[] { "rescue_1", "rescue_2", "weekly_1", "weekly_2" }) File.WriteAllText(Path.Combine(downloads, map + ".json"), "{\"mapObjects\":[]}");
            // The account holds 120 ranking points for ranking1 and a shiitake hero as Secretary,
            // with the intro and campaign tutorials marked done.
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), """
                {"displayName":"Tester","scriptData":{"flags":{"tutorialIntro":"true","CampaignTutorial":"true"},"rankingEventPoint":{"ranking1":120},
                 "heroes":[{"uniqueId":1,"altarId":0,"experience":0,"level":1,"synthCount":0,"characterId":"shiitake","health":400,"leaderType":"Secretary"}]}}
                """);
            // The variable is process-wide and is not reset afterwards; it names the folder
            // holding the maps above.
            Environment.SetEnvironmentVariable("GS_DOWNLOADABLES", downloads);
        }

        /// <summary>
        /// Answers are registered before the boot so they are in place for requests made during its
        /// 30 frames.
        /// </summary>
        void Boot(string answers = Events)
        {
            Answers(answers);
            Player.Boot();
            Run("frames 30");
        }

        static string Text(string path) => Runner.Find(path).GetComponent<UILabel>().text;

        [Fact]
        public void EventPanelShowsTheTextAtItsUrl()
        {
            Boot();
            File.WriteAllText(Path.Combine(DataFolder, "event.txt"), "Double gold this week!");
            Run("set EventPanel textFileUrl file://" + Path.Combine(DataFolder, "event.txt"), "click EventPanel/DoDownload", "frames 2");
            Assert.Equal("Double gold this week!", Text("EventPanel/downloadedTextLabel"));
        }

        [Fact]
        public void WeeklyEventButtonDownloadsItsMapAndStartsTheEventBattle()
        {
            Boot();
            Run("click WeeklyEventPanel/Show", "frames 10");
            // The first button's texture must use the event's spriteUrl.
            Assert.Equal("file:///weekly.png", Runner.Find("WeeklyEventPanel/grid/eventButton(Clone)/downloadTexture").GetComponent<DownloadTexture>().url);
            // The [2] suffix picks the second eventButton(Clone), which the final assert shows
            // belongs to weekly2.
            Run("click WeeklyEventPanel/grid/eventButton(Clone)[2]", "frames 5");
            Assert.Contains("\"GetDownloadableRequest\",\"shortCode\":\"weekly_2\"", Log);
            // The downloaded map must be saved in persistentDataPath under its map id.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "weekly_2.json")));
            Assert.Equal(("Weekly", "weekly_2", "weekly2"), (GameConfig.eventType, GameConfig.eventMap, GameConfig.eventName));
        }

        [Fact]
        public void AnEndedEventIsRefused()
        {
            // Replace rewrites every match, so both weekly events end in 2020 while the rescue and
            // ranking events keep 2099.
            Boot(Events.Replace("weekly.png\"],\"endDate\":\"2099", "weekly.png\"],\"endDate\":\"2020"));
            Run("click WeeklyEventPanel/Show", "frames 10", "click WeeklyEventPanel/grid/eventButton(Clone)", "frames 5");
            // The refusal shows an alert, sends no download request and leaves eventMap empty.
            Assert.Equal("eventEnded", Text("AlertPanel/titleLabel"));
            Assert.DoesNotContain("GetDownloadableRequest", Log);
            Assert.Equal(string.Empty, GameConfig.eventMap);
        }

        [Fact]
        public void AdventEventPanelListsTheRescueAndRankingEvents()
        {
            Boot();
            Run("click AdventEventPanel/Show", "frames 10");
            // Two buttons, for the rescue and ranking events; the weekly events are not listed
            // here.
            Assert.Equal(2, Runner.Find("AdventEventPanel/grid").GetComponentsInChildren<AdEventButton>().Length);
            Assert.NotNull(Runner.Find("AdventEventPanel/grid/btn_ShowRankingPointEventInfo"));
        }

        [Fact]
        public void RankingPointEventPanelShowsTheRankingAndRewards()
        {
            // Inserting at index 1 puts the extra answer right after the opening brace, ahead of
            // GET_ACTIVE_EVENTS. The trailing comma joins the two.
            Boot(Events.Insert(1, """ "LeaderboardDataRequest":{"data":[{"userName":"Ace","rank":1},{"userName":"Bee","rank":2},{"userName":"Cat","rank":3},{"userName":"Dog","rank":4}],"scriptData":{"clanNameArray":[]}}, """));
            Run("click AdventEventPanel/ShowRankingPointPanel", "frames 10");
            // Entry names count from 00, so RankingEventEntry03 is the fourth row, Dog.
            Assert.Equal("Dog", Text("top100RankGrid/RankingEventEntry03/displayNameLabel"));
            // The leaderboard code ends in r1, the ranking event's $oid.
            Assert.Contains("\"LeaderboardDataRequest\",\"entryCount\":100,\"leaderboardShortCode\":\"LB_RANKING_EVENT.RANKING_EVENT_ID.r1\"", Log);
            Assert.Equal("100pt", Text("pointRewardsGrid/RankingRewardEntry00/titleLabel"));
            Assert.Equal("1位〜10位", Text("rankRewardsGrid/RankingRewardEntry00/titleLabel"));
        }

        [Fact]
        public void RankingPointEventPanelShownAgainKeepsOneEntryARow()
        {
            Boot(Events.Insert(1, """ "AroundMeLeaderboardRequest":{"data":[{"userName":"Eve","rank":5},{"userName":"Tester","rank":6},{"userName":"Fox","rank":7}]}, """));
            Run("click AdventEventPanel/ShowRankingPointPanel", "frames 10", "click AdventEventPanel/ShowRankingPointPanel", "frames 10");
            // GetComponentsInChildren(true) counts inactive rows too. Three rows after two
            // showings means the second showing did not add to the first one's rows.
            Assert.Equal(3, Runner.Find("RankingPointEventPanel/aroundMeRankGrid").GetComponentsInChildren<Widget_RankEntry>(true).Length);
        }

        [Fact]
        public void RescueEventMapShowsTheEventsMapsAndSelectsOne()
        {
            Boot();
            // The first eventButton(Clone) in the advent grid opens the rescue event, whose maps
            // RescueEventMap then shows.
            Run("click AdventEventPanel/Show", "frames 10", "click AdventEventPanel/grid/eventButton(Clone)", "frames 40", "scene RescueEventMap", "frames 10");
            // On arrival the first map, rescue_1, is selected and its name is shown as the title.
            Assert.Equal(("Forest gate", "rescue_1"), (Text("Overlay/titleLabel"), GameConfig.eventMap));
            Assert.NotNull(Runner.Find("EventMapNode/unlockedSprite"));
            Assert.NotNull(Runner.Find("EventMapNode(Clone)/lockedSprite"));
            // Clicking the cloned node selects rescue_2 and its name, even though that node shows
            // the locked sprite.
            Run("click EventMapNode(Clone)");
            Assert.Equal(("Deep forest", "rescue_2"), (Text("Overlay/titleLabel"), GameConfig.eventMap));
        }

        [Fact]
        public void QuestMapShowsItsScenariosAndAttacksTheChosenOne()
        {
            Boot();
            Run("click BattlePanel/Quest", "frames 20", "screen");
            // Node1 shows the playable sprite and Node2 the disabled one.
            Assert.Contains("Map/Node1/unlockedSprite  [UISprite spriteName=stage_battle]", Output.ToString());
            Assert.Contains("Map/Node2/lockedSprite  [UISprite spriteName=stage_battle_disable]", Output.ToString());
            Run("click Node1", "click attackButton", "frames 10");
            // Attacking Node1 loads SingleplayerAttack and saves singleplayerMap as 1.
            Assert.Equal(("SingleplayerAttack", 1), (Application.loadedLevelName, PlayerPrefs.GetInt("singleplayerMap")));
        }

        [Fact]
        public void QuestMapRefusesToAttackALockedScenario()
        {
            Boot();
            Run("click BattlePanel/Quest", "frames 20", "click Node2", "click attackButton", "frames 10");
            // Attacking the locked Node2 is refused: the level stays CampaignMap.
            Assert.Equal(("タマデル", "CampaignMap"), (Text("Overlay/titleLabel"), Application.loadedLevelName));
        }
    }
}
