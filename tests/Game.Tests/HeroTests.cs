// Heroes (altar, details, level up, synthesis, leader, zukan) and gacha, on heroes and gems set in the server stand-in's account.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Boots into the village with an account built from the Hero template, plus optional gems,
    /// medals or map, and drives the gacha, altar, hero, synthesis, leader and zukan screens
    /// through click and touch commands. Each test sets its server answers through Village before
    /// the boot, then checks the printed screen, the event log, or the game state behind
    /// GuiController and GameController. AltarVillage gives the altar tests a shared map, where map
    /// object 7 is the altar holding hero 1 and a second shiitake, hero 2, is free to sell or to
    /// use as material.
    /// </summary>
    public class HeroTests : PlayerTest
    {
        /// <summary>
        /// Doubled braces are literal braces for string.Format, with {0} the uniqueId, {1} the
        /// character, {2} the experience and {3} the altarId. For example, H(1, "shiitake", 150, 7)
        /// gives hero 1 with 150 experience on altar 7.
        /// </summary>
        const string Hero = "{{\"uniqueId\":{0},\"characterId\":\"{1}\",\"level\":1,\"experience\":{2},\"synthCount\":0,\"health\":300,\"altarId\":{3},\"leaderType\":\"None\"}}";
        static string H(int id, string character, int exp = 0, int altar = 0) => string.Format(Hero, id, character, exp, altar);

        // Boots into the village with these heroes (and map, gems) in the account, and these server answers.
        void Village(string heroes, string answersJson = "{}", int gems = 0, string extra = "")
        {
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), "{\"displayName\":\"Tester\",\"currency4\":" + gems +
                ",\"scriptData\":{\"flags\":{\"tutorialIntro\":\"true\",\"gachaTutorial\":\"true\",\"heroPanelTutorial\":\"true\",\"zukanTutorial\":\"true\"}" + extra + ",\"heroes\":[" + heroes + "]}}");
            Answers(answersJson);
            Player.Boot();
            Run("frames 60");
        }
        /// <summary>
        /// A 44 by 44 map with town_hall (uniqueId 1) at 20,20 and kinomusualtar (uniqueId 7) at
        /// 10,10. The 7 matches the altarId given to hero 1 in AltarVillage.
        /// </summary>
        const string AltarMap = ",\"map\":{\"width\":44,\"height\":44,\"heroes\":[],\"metadata\":{},\"mapObjects\":[" +
            "{\"idString\":\"town_hall\",\"level\":1,\"x\":20,\"y\":20,\"uniqueId\":1,\"properties\":[],\"metadata\":{}}," +
            "{\"idString\":\"kinomusualtar\",\"level\":1,\"x\":10,\"y\":10,\"uniqueId\":7,\"properties\":[],\"metadata\":{}}]}";
        // A village with an altar (map object 7) holding hero 1, and a second hero 2 of the same character.
        void AltarVillage(string answersJson = "{}") => Village(H(2, "shiitake") + "," + H(1, "shiitake", 150, 7), answersJson, 0, AltarMap);
        /// <summary>
        /// Wraps one hero as scriptData.heroInstance of the answer under key, such as GACHA_DAILY.
        /// </summary>
        static string Drawn(string key, string hero) => "{\"" + key + "\":{\"scriptData\":{\"heroInstance\":" + hero + "}}}";

        [Fact]
        public void DailyGachaShowsTheNewHeroOnTheResultScreenUntilTwoTaps()
        {
            Village(H(1, "shiitake"), Drawn("GACHA_DAILY", H(3, "hiratake")));
            Run("click GuiController/PushPanel GachaPanel", "frames 10", "click tabGrid/dailyTab", "click dailyPanel/gachaButton", "frames 5", "screen");
            Assert.Contains("GachaResultPanel/serifuLabel  [UILabel text=hiratake]", Output.ToString());
            // The count is 2/100 because the drawn hero joins the account's one hero.
            Assert.Contains("GachaPanel/heroLabel  [UILabel text=2/100]", Output.ToString());
            Assert.Equal(GuiController.instance.gachaResultPanel, GuiController.instance.currentPanel);
            // Following the animator transitions set in the scene table, the first touch moves
            // WaitTouchOne to TouchDown to WaitTouchTwo, and the second touch's release reaches
            // Dismiss. The 1.2 s wait lets the panel close back to GachaPanel.
            Run("touch 100 100", "touch 100 100", "wait 1.2");
            Assert.IsType<GachaPanel>(GuiController.instance.currentPanel);
        }

        [Fact]
        public void PremiumGachaAsksThenShowsTheNewHero()
        {
            // The premium draw is given 500 gems and needs the alert's OK before the request goes
            // out.
            Village(H(1, "shiitake"), Drawn("GACHA_PREMIUM", H(4, "benitengu")), 500);
            Run("click GuiController/PushPanel GachaPanel", "frames 10", "click premiumPanel/gemGacharuButton", "frames 10", "click AlertPanel/okButton", "frames 5", "screen");
            Assert.Contains("GachaResultPanel/serifuLabel  [UILabel text=benitengu]", Output.ToString());
            Assert.Contains("GachaResultPanel/raritySSR", Output.ToString());
            Assert.Contains("\"eventKey\":\"GACHA_PREMIUM\"", Log);
            Assert.Contains("GachaPanel/heroLabel  [UILabel text=2/100]", Output.ToString());
        }

        [Fact]
        public void PremiumGachaWithTooFewGemsShowsNotEnoughGems()
        {
            // 500 gems succeeds above and 499 fails here, and no GACHA_PREMIUM request is logged
            // for the refusal.
            Village(H(1, "shiitake"), "{}", 499);
            Run("click GuiController/PushPanel GachaPanel", "frames 10", "click premiumPanel/gemGacharuButton", "frames 5", "screen");
            Assert.Contains("AlertPanel/titleLabel  [UILabel text=notEnoughGems]", Output.ToString());
            Assert.DoesNotContain("GACHA_PREMIUM", Log);
        }
    
        [Fact]
        public void AltarShowsItsHeroAndTheHeroCards()
        {
            AltarVillage();
            Run("click GridCursor/Attach kinomusualtar(Clone) #1", "click ContextWidget/Character_Henko", "frames 30", "screen");
            var shown = Output.ToString();
            Assert.Contains("HeroPanel/countLabel  [UILabel text=2/100]", shown);
            Assert.Contains("HeroPanel/costLabel  [UILabel text=5/10]", shown);
            Assert.Contains("heroGrid/Card001/shadeLabel  [UILabel text=characterSetToAltar]", shown);
            Assert.Contains("HeroPanel/currentHeroCard/partyRibbon", shown);
            Assert.Contains("HeroPanel/currentHeroCard/skillDetail/skillName  [UILabel text=skill_spin]", shown);
            Assert.Contains("\nHero(Clone)/artRootTransform/shiitake(Clone)", shown); // the altar's hero stands on it
        }

        [Fact]
        public void AHeroSaleTheServerRefusesKeepsTheHeroAndTheMedals()
        {
            // The server answers the sale with an error, so the client must not drop the hero or
            // add medals.
            AltarVillage("{\"HERO_SELL\":{\"error\":{\"soldHeroes\":\"INVALID\"}}}");
            Run("click GridCursor/Attach kinomusualtar(Clone) #1", "click ContextWidget/Character_Henko", "frames 30", "click HeroPanel/sellToggle", "click heroGrid/Card000",
                "click HeroPanel/ConfirmChangeHero", "click AlertPanel/okButton", "frames 5");
            // Card000 is hero 2, because the altar's hero 1 cannot be sold, so the request lists
            // [2].
            Assert.Contains("\"eventKey\":\"HERO_SELL\",\"EVENT_DATA\":{\"soldHeroes\":\"[2]\"}", Log);
            Assert.Equal(2, GameController.instance.game.heroes.Count);
            Assert.Equal(0, GameController.instance.game.medals);
        }

        [Fact]
        public void AltarHeroLevelsUp()
        {
            AltarVillage();
            // Character_Kyoka opens the synth panel for the altar's hero 1, and confirming raises
            // it to level 02.
            Run("click GridCursor/Attach kinomusualtar(Clone) #1", "click ContextWidget/Character_Kyoka", "frames 5", "click HeroSynthPanel/ConfirmOnClick", "screen");
            Assert.Contains("HeroSynthPanel/heroStatus/level  [UILabel text=02]", Output.ToString());
            Assert.Contains("\"eventKey\":\"HERO_LEVEL_UP\",\"EVENT_DATA\":{\"heroUniqueId\":1}", Log);
        }

        [Fact]
        public void TwoHeroesOfOneCharacterSynthesize()
        {
            AltarVillage();
            Run("click GridCursor/Attach kinomusualtar(Clone) #1", "click ContextWidget/Character_Shinka", "frames 30", "click heroGrid/A_shiitake[2]", "click HeroPanel/ConfirmChangeHero");
            Assert.IsType<HeroPanel>(GuiController.instance.currentPanel); // the altar's own hero: its card takes no tap, nothing is chosen
            // A_shiitake is the free hero 2, and the synthesis pairs it with the altar's hero 1,
            // after which the screen returns to the village.
            Run("click heroGrid/A_shiitake", "click HeroPanel/ConfirmChangeHero", "frames 5", "click HeroSynthPanel/ConfirmOnClick", "screen");
            Assert.Contains("\"eventKey\":\"HERO_SYNTHESIS\",\"EVENT_DATA\":{\"hero1_uniqueId\":1,\"hero2_uniqueId\":2}", Log);
            Assert.Contains("placeLabel  [UILabel text=Village]", Output.ToString());
        }

        [Fact]
        public void LeaderPanelSetsTheChosenHero()
        {
            Village(H(1, "shiitake") + "," + H(2, "hiratake"));
            // The grid item picked for the Secretary slot is hero 2, the hiratake, which is what
            // the request names.
            Run("click HeaderPanel/ShowLeaderPanel", "frames 10", "click LeaderPanel/Secretary", "click LeaderPanel/SelectedHero itemGrid/WidgetHeroItem(Clone)", "click LeaderPanel/Ok");
            Assert.Contains("\"eventKey\":\"HERO_SET_LEADER\",\"EVENT_DATA\":{\"leaderType\":\"Secretary\",\"hero_uniqueId\":2}", Log);
        }

        [Fact]
        public void ZukanListsTheHeroesAndOpensACollectedOnesDetails()
        {
            // The collection lists two characters and the player has collected only shiitake,
            // giving the 1/2 count.
            Village(H(1, "shiitake"), "{\"HERO_COLLECTION_GET\":{\"scriptData\":{\"type\":\"HERO_COLLECTION_GET\",\"characterArray\":" +
                "[{\"idString\":\"shiitake\",\"rankId\":\"R\"},{\"idString\":\"hiratake\",\"rankId\":\"SR\"}],\"PlayerCharacterCollection\":{\"shiitake\":1}}}}");
            Run("click GuiController/PushPanel ZukanPanel", "frames 10", "click zukanGrid/shiitake", "screen");
            var shown = Output.ToString();
            Assert.Contains("ZukanPanel/numberCollected  [UILabel text=キノ娘\u30001/2]", shown);
            Assert.Contains("zukanGrid/hiratake/rankLabel  [UILabel text=SR]", shown);
            Assert.Contains("HeroDetailsPanel/skillDescription  [UILabel text=skill_spin]", shown);
            Assert.Contains("HeroDetailsPanel/ability1Description  [UILabel text=AtkPwr3pPer30s]", shown);
            Assert.Contains("HeroDetailsPanel/hpStatusBar/statValueDisplay  [UILabel text=400]", shown);
        }
    
        [Fact]
        public void GachaShopExchangesMedalsForAnItem()
        {
            // The account holds 300 medals through extra, and the exchange entry's cost is 200,
            // which the scene table sets.
            Village(H(1, "shiitake"), "{\"GACHA_EXCHANGE\":{\"scriptData\":{}}}", 0, ",\"medals\":300");
            Run("click GuiController/PushPanel GachaPanel", "frames 10", "click tabGrid/exchangeTab", "click Widget_GachaExchangeEntry", "click AlertPanel/okButton", "screen");
            Assert.Contains("GachaPanel/exchangePanel/Widget_GachaExchangeEntry", Output.ToString());
            Assert.Contains("\"eventKey\":\"GACHA_EXCHANGE\",\"EVENT_DATA\":{\"itemName\":\"hero_restore_potion\"}", Log);
            Assert.Contains("AlertPanel/titleLabel  [UILabel text=medalsExchanged]", Output.ToString());
        }
    }
}
