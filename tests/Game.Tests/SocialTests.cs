// Mail, missions, ranking, league, clan and chat, options, profile, player name; answers fed to the server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Each test writes the answers and an account, boots, and then reads the UI through the screen
    /// dump.
    /// </summary>
    public class SocialTests : PlayerTest
    {
        /// <summary>
        /// Takes a fresh dump on each read, so it reflects the UI after the last Run.
        /// </summary>
        string Shown => Player.Screen();

        /// <summary>
        /// Reads GameClient's private static subscriptionList by reflection as an IDictionary.
        /// Renaming the field or changing its type makes every test here fail in setup.
        /// </summary>
        public SocialTests()
        {
            // a new session: the game's static event subscriptions of earlier tests' objects are gone, as in a fresh process
            ((System.Collections.IDictionary)typeof(GameClient).GetField("subscriptionList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        /// <summary>
        /// Test JSON is written with single quotes and converted to double quotes, so no value may
        /// contain an apostrophe. scriptData replaces SD right after the flags object, so it must
        /// start with a comma, as the hero strings do; the empty default leaves only the flags.
        /// </summary>
        void Start(string answersJson, string scriptData = "")
        {
            Answers(answersJson.Replace('\'', '"'));
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"),
                "{'displayName':'Tester','scriptData':{'flags':{'tutorialIntro':'true'}SD}}".Replace("SD", scriptData).Replace('\'', '"'));
            Player.Boot();
            // Fifty frames give boot and the first answers time to reach the village UI before any
            // click.
            Run("frames 50");
        }

        /// <summary>
        /// Two text mails and two gift mails. The gifts carry $oid ids gift1 and gift2, which are
        /// sent back as mailId when they are taken.
        /// </summary>
        const string Mail = "{'MAIL_GET':{'scriptData':{'type':'MAIL_GET','playerMails':[" +
            "{'category':'TextMessage','information':{'message':'Welcome','senderSecretary':'null','senderDisplayName':'Admin'}}," +
            "{'category':'TextMessage','information':{'message':'Maintenance tonight','senderSecretary':'null','senderDisplayName':'Admin'}}," +
            "{'category':'GiftMessage','_id':{'$oid':'gift1'},'information':{'itemType':'gem','quantity':50,'message':'Launch gift'}}," +
            "{'category':'GiftMessage','_id':{'$oid':'gift2'},'information':{'itemType':'gold','quantity':500,'message':'Daily gift'}}]}}}";

        [Fact]
        public void MailShowsMessagesAndGiftsAndTakesAGift()
        {
            Start(Mail);
            Run("click GuiController/MailPanel/Show");
            Assert.Contains("inboxLogGrid/widgetInboxEntry(Clone)/messageLabel  [UILabel text=Maintenance tonight]", Shown);
            Assert.Contains("giftLogGrid/widgetGiftMailEntry(Clone)/giftLabel  [UILabel text=gem x50]", Shown);
            // Clicking the first gift entry takes gift1 and sends a one-element giftArray that is
            // itself a JSON string, hence the escaped quotes.
            Run("click giftLogGrid/widgetGiftMailEntry(Clone)", "frames 1");
            Assert.Contains("\"eventKey\":\"MAIL_GIFT_DELETE\",\"EVENT_DATA\":{\"giftArray\":\"[{\\\"mailId\\\":\\\"gift1\\\"}]\"}", Log);
            Assert.Contains("presentsRemaining  [UILabel text=1個]", Shown);
        }

        [Fact]
        public void TakingAllGiftsDeletesEveryGiftMail()
        {
            Start(Mail);
            Run("click GuiController/MailPanel/Show", "click MailPanel/GetAllGifts", "frames 1");
            // Taking all gifts sends both ids in one giftArray, in list order.
            Assert.Contains("gift1\\\"},{\\\"mailId\\\":\\\"gift2", Log);
            Assert.DoesNotContain("widgetGiftMailEntry(Clone)", Shown);
        }

        [Fact]
        public void AttacksWhileAwayAreShownAndLeadToTheDefenseLog()
        {
            // MAIL_GET supplies the full defense mail for the log, while the sign-in answer pushes
            // two defense messages: Raider at -12 and Looter at -8.
            Start("{'MAIL_GET':{'scriptData':{'type':'MAIL_GET','playerMails':[{'category':'CombatMessage','information':{'combatType':'defense','enemyDisplayName':'Raider'," +
                "'enemySecretary':'shiitake','trophies':-12,'gold':300,'victory':false,'stars':2,'damagePercent':0.6,'heroes':[{'characterId':'shiitake','level':4}],'troops':{'buna':5}}}]}}," +
                "'DeviceAuthenticationRequest':{'messages':[{'data':{'type':'Mail','mailType':'CombatMessage','message':{'combatType':'defense','enemyDisplayName':'Raider','enemyLeagueName':'Silver','trophies':-12}}}," +
                "{'data':{'type':'Mail','mailType':'CombatMessage','message':{'combatType':'defense','enemyDisplayName':'Looter','trophies':-8}}}]}}",
                ",'heroes':[{'uniqueId':7,'altarId':0,'experience':0,'level':3,'synthCount':0,'characterId':'shiitake','health':400,'leaderType':'Secretary'}]");
            Run("click EventPanel/HidePanel");
            // The attacked panel sums the pushed trophies: -12 + -8 = -20.
            Assert.Contains("VillageAttackedMessagesPanel/trophiesResultLabel  [UILabel text=-20]", Shown);
            Assert.Contains("entryGrid/rootEntry(Clone)/nameLabel  [UILabel text=Looter]", Shown);
            Run("click VillageAttackedMessagesPanel/GoToDefenseMails");
            Assert.Contains("defenseLogGrid/widgetMailEntry(Clone)/goldLabel  [UILabel text=300]", Shown);
            // A damagePercent of 0.6 is shown as 60%.
            Assert.Contains("defenseLogGrid/widgetMailEntry(Clone)/damagePercentLabelLose  [UILabel text=60%]", Shown);
        }

        // The level sprites lit on each mission entry of the list at that grid.
        static int[] LitLevels(string grid) => Runner.Find(grid).GetComponentsInChildren<Widget_MissionEntry>().Select(e => e.activeLevel.Count(l => l.activeSelf)).ToArray();

        [Fact]
        public void MissionsListAndClaimOne()
        {
            // The first entry is earned but not awarded, the second is not earned, and the third
            // has display false and must not appear.
            Start("{'GET_PLAYER_ACHIEVEMENTS':{'scriptData':{'archivements':[" +
                "{'display':true,'current':5,'requirement':5,'level':2,'shortCode':'BUILD_HOUSES','earned':true,'awarded':false,'exp':10,'gems':5}," +
                "{'display':true,'current':2,'requirement':10,'level':3,'shortCode':'WIN_BATTLES','earned':false,'exp':20,'gems':10}," +
                "{'display':false,'shortCode':'HIDDEN'}]}}}");
            Run("click GuiController/MissionPanel/Show");
            var shown = Shown;
            // The lit sprites equal the level minus one: level 2 lights one and level 3 lights
            // two.
            Assert.Equal(new[] { 1, 2 }, LitLevels("MissionPanel/grid"));
            Assert.Contains("widget_MissionEntry(Clone)/progressLabel  [UILabel text=5/5]", shown);
            Assert.Contains("widget_MissionEntry(Clone)/progressLabel  [UILabel text=2/10]", shown);
            Assert.DoesNotContain("HIDDEN", shown);
            // Both award buttons are clicked, the one marked [2] first. Only the earned
            // BUILD_HOUSES entry sends ACHIEVEMENT_ADD.
            Run("click grid/widget_MissionEntry(Clone)[2]/rewardContents/awardButton", "click grid/widget_MissionEntry(Clone)/rewardContents/awardButton");
            Assert.Contains("\"eventKey\":\"ACHIEVEMENT_ADD\",\"EVENT_DATA\":{\"shortCode\":\"BUILD_HOUSES\"}", Log);
            Assert.DoesNotContain("WIN_BATTLES", Log);
        }

        /// <summary>
        /// The around-me list puts Tester at rank 12. The top list has four rows plus a
        /// clanNameArray matched to the rows by index, whose third name is empty.
        /// </summary>
        const string Ranks = "'AroundMeLeaderboardRequest':{'data':[{'userName':'Rival','rank':11,'TROPHIES':'130'},{'userName':'Tester','TROPHIES':'120','rank':12}]}," +
            "'LeaderboardDataRequest':{'data':[{'userName':'Ace','userId':'a1','TROPHIES':'900','rank':1},{'userName':'Bee','userId':'a2','TROPHIES':'800','rank':2}," +
            "{'userName':'Cat','userId':'a3','TROPHIES':'700','rank':3},{'userName':'Dog','userId':'a4','TROPHIES':'600','rank':4}],'scriptData':{'clanNameArray':['Wolves','Bears','','Owls']}}";

        [Fact]
        public void RankingShowsThePlayerAndTheTop()
        {
            Start("{" + Ranks + ",'GET_ACTIVE_EVENTS':{'scriptData':{'type':'GET_ACTIVE_EVENTS','events':[{'_id':{'$oid':'r1'},'type':'Ranking','name':'r','endDate':'2099-01-01'}]}}}");
            Run("click GuiController/RankingPanel/Show");
            var shown = Shown;
            // The rank is printed with a trailing period.
            Assert.Contains("myRankEntry/rankLabel  [UILabel text=12.]", shown);
            Assert.Contains("myRankEntry/trophyCountLabel  [UILabel text=120]", shown);
            Assert.Contains("rankGrid/RankEntry00/displayNameLabel  [UILabel text=Ace]", shown);
            // Rows are numbered from 00, so RankEntry03 is Dog, the fourth row, and its clan is
            // the fourth array entry, Owls.
            Assert.Contains("rankGrid/RankEntry03/clanNameLabel  [UILabel text=Owls]", shown);
            // The event grid shows the same top rows; entry 02 is Cat, the third.
            Assert.Contains("rankingEventGrid/RankingEventEntry02/displayNameLabel  [UILabel text=Cat]", shown);
            Assert.Contains("\"request\":\"AroundMeLeaderboardRequest\",\"entryCount\":1,\"leaderboardShortCode\":\"LB_TROPHIES\"", Log);
        }

        [Fact]
        public void RankingWithoutThePlayersRowShowsThePlayer()
        {
            // Renaming the row leaves no entry with the account's name, yet the player's own entry
            // still shows Tester.
            Start("{" + Ranks.Replace("'Tester'", "'Tester2'") + "}");
            Run("click GuiController/RankingPanel/Show");
            Assert.Contains("myRankEntry/displayNameLabel  [UILabel text=Tester]", Shown);
        }

        [Fact]
        public void LeagueShowsThePlayersDivisionAndEachDivisionsBonus()
        {
            // Bronze's thresholds are 0 and 100 and Silver's is 200, and the player is in Bronze
            // division 2.
            Start("{'LEAGUE_GET':{'scriptData':{'type':'LEAGUE_GET','playerLeague':{'name':'Bronze'},'playerDivision':2,'playerLeagueData':{'trophies':120},'divisionBonus':{'gold':1000}," +
                "'leagueArray':[{'name':'Bronze','divisions':['0','100'],'divisionBonus':{'division2':{'gold':'500'},'division1':{'gold':'1000'}}}," +
                "{'name':'Silver','divisions':['200'],'divisionBonus':{'division1':{'gold':'3000','darkElixir':'10'}}}]}}}");
            Run("click GuiController/LeaguePanel/Show");
            var shown = Shown;
            // The league name and division number are joined without a space.
            Assert.Contains("playerLeagueEntry/divisionNameLabel  [UILabel text=Bronze2]", shown);
            Assert.Contains("playerLeagueEntry/goldBonusLabel  [UILabel text=1000]", shown);
            Assert.Contains("bronzeLeagueEntry(Clone)/trophiesMaxLabel  [UILabel text=200]", shown);
            // Bronze's maximum is shown as 200, the first threshold of the next league; Silver has
            // no next league, so it shows ????.
            Assert.Contains("silverLeagueEntry(Clone)/trophiesMaxLabel  [UILabel text=????]", shown);
            Assert.Contains("silverLeagueEntry(Clone)/darkElixirBonusLabel  [UILabel text=10]", shown);
        }

        /// <summary>
        /// Alpha carries a role, league and trophies, while Beta carries only trophies, so the
        /// member entries must cope with missing fields.
        /// </summary>
        const string Members = "'members':[{'id':'p1','displayName':'Alpha','scriptData':{'clanRole':'leader','leagueName':'Gold','trophies':'1500'}},{'id':'p2','displayName':'Beta','scriptData':{'trophies':'1000'}}]";
        /// <summary>
        /// The player is a member of Wolves. Beta's troopRequest carries playerId p2, which a
        /// donation later targets.
        /// </summary>
        const string InClan = "{'CLAN_GET':{'scriptData':{'type':'CLAN_GET','role':'member','clan':{'teamId':'t1','clanName':'Wolves'}," + Members + "}}," +
            "'CLAN_GET_MESSAGES':{'scriptData':{'type':'CLAN_GET_MESSAGES','messages':[{'playerId':'p2','message':'Need a hero','secretary':'shiitake','type':'troopRequest','displayName':'Beta'}," +
            "{'playerId':'p1','message':'Welcome!','secretary':'shiitake','type':'chat','displayName':'Alpha'}]}}}";

        [Fact]
        public void ClansListAndJoiningOneShowsItsMembers()
        {
            Start("{'CLAN_SEARCH':{'scriptData':{'type':'CLAN_SEARCH','clans':[{'teamId':'t1','clanName':'Wolves','totalMembers':'2'},{'teamId':'t2','clanName':'Bears'}]}}," +
                "'GetTeamRequest':{'scriptData':{'clan':{'clanName':'Wolves','clanDescription':'We hunt'}},'teams':[{" + Members + "}]}," +
                "'CLAN_JOIN':{'scriptData':{'type':'CLAN_JOIN','role':'member','clan':{'teamId':'t1','clanName':'Wolves'}," + Members + "}}}");
            Run("click GuiController/ClanPanel/Show");
            // Bears is listed even though its entry has no totalMembers.
            Assert.Contains("clanGrid/clanEntry(Clone)/clanName  [UILabel text=Bears]", Shown);
            // The first clan entry opens the join info, filled from the GetTeamRequest answer.
            Run("click clanGrid/clanEntry(Clone)");
            Assert.Contains("joinInfo/clanDescription  [UILabel text=We hunt]", Shown);
            Assert.Contains("joinInfo/grid/memberEntry(Clone)/roleLabel  [UILabel text=leader]", Shown);
            Run("click joinInfo/btn_Join");
            Assert.Contains("\"eventKey\":\"CLAN_JOIN\",\"EVENT_DATA\":{\"teamId\":\"t1\"}", Log);
            // After the join, the member list is filled from the CLAN_JOIN answer.
            Assert.Contains("ClanPanel/memberGrid/memberEntry(Clone)/nameLabel  [UILabel text=Beta]", Shown);
            Assert.Equal("Wolves", PlayerPrefs.GetString("clanName"));
        }

        [Fact]
        public void ChatShowsTheClansMessagesAndSendsALine()
        {
            Start(InClan);
            Run("click GuiController/ClanPanel/Show");
            Assert.Contains("ChatPanel/messageGrid/messageEntry(Clone)/messageLabel  [UILabel text=Welcome!]", Shown);
            // Typing into messageInput sends the line on its own; no send button is clicked.
            Run("type ChatPanel/messageInput Hello clan");
            Assert.Contains("\"eventKey\":\"CLAN_SEND_MESSAGE\",\"EVENT_DATA\":{\"type\":\"chat\",\"message\":\"Hello clan\"}", Log);
        }

        [Fact]
        public void DonatingAHeroToAMemberWhoAsked()
        {
            // Adds one level-3 hero with uniqueId 7 to the account so there is something to
            // donate.
            Start(InClan, ",'heroes':[{'uniqueId':7,'altarId':0,'experience':0,'level':3,'synthCount':0,'characterId':'shiitake','health':400,'leaderType':'None'}]");
            Run("click GuiController/ClanPanel/Show", "click messageGrid/messageEntry(Clone)/btn_Donate");
            Assert.Contains("donateGrid/donateEntry(Clone)/level  [UILabel text=Lv.3]", Shown);
            Run("click ChatPanel/Donate");
            // Pressing Donate with no hero picked sends no request.
            Assert.DoesNotContain("CLAN_DONATE_HERO", Log);
            Run("click donateGrid/donateEntry(Clone)", "click ChatPanel/Donate");
            // The donation goes to the asker's id, p2, with the hero's uniqueId sent as a string.
            Assert.Contains("\"eventKey\":\"CLAN_DONATE_HERO\",\"EVENT_DATA\":{\"playerId\":\"p2\",\"uniqueId\":\"7\"}", Log);
        }

        [Fact]
        public void OptionsTurnSoundAndMusicOffInPlayerPrefs()
        {
            Start("{}");
            Run("click GuiController/OptionsPanel/Show", "click OptionsPanel/soundFxToggle", "click OptionsPanel/musicToggle");
            // One click on each toggle turns it off, and the prefs store the bool's text, False.
            Assert.Equal("False", PlayerPrefs.GetString("soundFx"));
            Assert.Equal("False", PlayerPrefs.GetString("music"));
            // Turning music off also mutes MasterAudio's mixer.
            Assert.True(UnityEngine.Object.FindObjectOfType<DarkTonic.MasterAudio.MasterAudio>().mixerMuted);
        }

        [Fact]
        public void ProfileOfARankedPlayerOpens()
        {
            // The profile answer has one achievement at level 2, which lights one sprite, as in
            // the mission list.
            Start("{" + Ranks + ",'GET_PLAYER_PROFILE':{'scriptData':{'type':'GET_PLAYER_PROFILE','playerProfile':{'displayName':'Bee','clanName':'Bears','trophyCount':'800','attackCount':'12'}," +
                "'archivements':[{'display':true,'current':4,'requirement':8,'level':2,'shortCode':'WIN_BATTLES'}]}}}");
            // RankEntry01 is the second row, Bee, so ShowPlayerProfile asks for Bee's userId, a2.
            Run("click GuiController/RankingPanel/Show",
                "click RankEntry01/PopUpWillShow", "click RankingPanel/ShowPlayerProfile");
            Assert.Contains("\"eventKey\":\"GET_PLAYER_PROFILE\",\"EVENT_DATA\":{\"playerId\":\"a2\"}", Log);
            Assert.Contains("widget_PlayerProfile/playerNameLabel  [UILabel text=Bee]", Shown);
            Assert.Contains("widget_PlayerProfile/attackCountLabel  [UILabel text=12]", Shown);
            Assert.Equal(new[] { 1 }, LitLevels("PlayerProfilePanel/grid"));
        }

        [Fact]
        public void PlayerNameIsSetAndAnEmptyOneRefused()
        {
            Start("{}");
            // Register with an empty name field shows the error and sends no request.
            Run("click GuiController/OptionsPanel/ChangeDisplayName", "click SetPlayerInfoPanel/Register");
            Assert.Contains("SetPlayerInfoPanel/errorLabel  [UILabel text=Error]", Shown);
            Assert.DoesNotContain("ChangeUserDetailsRequest", Log);
            Run("type SetPlayerInfoPanel/displayName Alice", "click SetPlayerInfoPanel/Register");
            // The accepted name is sent in ChangeUserDetailsRequest and also saved to the account
            // file.
            Assert.Contains("{\"request\":\"ChangeUserDetailsRequest\",\"displayName\":\"Alice\"}", Log);
            Assert.Contains("\"displayName\":\"Alice\"", File.ReadAllText(Path.Combine(DataFolder, "gs_account.json")));
        }
    }
}
