// Issue 11: heroes (altar, details, level up, synthesis, leader, zukan) and gacha, on heroes and gems set in the server stand-in's account.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HeroTests : PlayerTest, IDisposable
    {
        const string Hero = "{{\"uniqueId\":{0},\"characterId\":\"{1}\",\"level\":1,\"experience\":{2},\"synthCount\":0,\"health\":300,\"altarId\":{3},\"leaderType\":\"None\"}}";
        static string H(int id, string character, int exp = 0, int altar = 0) => string.Format(Hero, id, character, exp, altar);

        readonly string answers;
        public HeroTests()
        {
            answers = Path.Combine(DataFolder, "answers.json");
            Environment.SetEnvironmentVariable("GS_ANSWERS", answers);
            Environment.SetEnvironmentVariable("GS_LOG", Path.Combine(DataFolder, "gs.log"));
        }
        void IDisposable.Dispose() { Environment.SetEnvironmentVariable("GS_ANSWERS", null); Environment.SetEnvironmentVariable("GS_LOG", null); base.Dispose(); }

        // Boots into the village with these heroes (and map, gems) in the account, and these server answers.
        void Village(string heroes, string answersJson = "{}", int gems = 0, string extra = "")
        {
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), "{\"displayName\":\"Tester\",\"currency4\":" + gems +
                ",\"scriptData\":{\"flags\":{\"tutorialIntro\":\"true\",\"gachaTutorial\":\"true\",\"heroPanelTutorial\":\"true\",\"zukanTutorial\":\"true\"}" + extra + ",\"heroes\":[" + heroes + "]}}");
            File.WriteAllText(answers, answersJson);
            Player.Boot();
            Run("frames 60", "set GachaResultPanel raritySprites rN,rR,rSR,rSSR", "set GachaResultPanel kinokoSprites kN,kR,kSR,kSSR");
        }
        string Log => File.ReadAllText(Path.Combine(DataFolder, "gs.log"));
        static string Drawn(string key, string hero) => "{\"" + key + "\":{\"scriptData\":{\"heroInstance\":" + hero + "}}}";

        [Fact]
        public void DailyGachaShowsTheNewHeroOnTheResultScreen()
        {
            Village(H(1, "shiitake"), Drawn("GACHA_DAILY", H(3, "hiratake")));
            Run("click GuiController/PushPanel GachaPanel", "frames 10", "click GachaPanel/DailyGacharu", "frames 5", "screen");
            Assert.Contains("GachaResultPanel/serifuLabel  [UILabel text=hiratake]", Output.ToString());
            Assert.Contains("GachaPanel/heroLabel  [UILabel text=2/100]", Output.ToString());
            Assert.Equal(GuiController.instance.gachaResultPanel, GuiController.instance.currentPanel);
        }

        [Fact]
        public void PremiumGachaAsksThenShowsTheNewHero()
        {
            Village(H(1, "shiitake"), Drawn("GACHA_PREMIUM", H(4, "benitengu")), 500);
            Run("click GuiController/PushPanel GachaPanel", "frames 10", "click GachaPanel/PremiumGacharu", "frames 10", "click AlertPanel/okButton", "frames 5", "screen");
            Assert.Contains("GachaResultPanel/serifuLabel  [UILabel text=benitengu]", Output.ToString());
            Assert.Contains("GachaResultPanel/rSSR", Output.ToString());
            Assert.Contains("\"eventKey\":\"GACHA_PREMIUM\"", Log);
            Assert.Contains("GachaPanel/heroLabel  [UILabel text=2/100]", Output.ToString());
        }

        [Fact]
        public void PremiumGachaWithTooFewGemsShowsNotEnoughGems()
        {
            Village(H(1, "shiitake"), "{}", 499);
            Run("click GuiController/PushPanel GachaPanel", "frames 10", "click GachaPanel/PremiumGacharu", "frames 5", "screen");
            Assert.Contains("AlertPanel/titleLabel  [UILabel text=notEnoughGems]", Output.ToString());
            Assert.DoesNotContain("GACHA_PREMIUM", Log);
        }
    }
}
