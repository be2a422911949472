using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class VillageGuiTests : PlayerTest
    {
        static dynamic G => GameController.instance.game;
        readonly ITestOutputHelper log;
        public VillageGuiTests(ITestOutputHelper log) { this.log = log; }

        void Village(string money = "")
        {
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), "{\"displayName\":\"Tester\"," + money + "\"scriptData\":{\"flags\":{\"tutorialIntro\":\"true\"}}}");
            Player.Boot();
            Run("frames 30");
        }

        string Lines(string part) => Player.Screen().Split('\n').Where(l => l.Contains(part) && l.Contains("[")).Aggregate("", (a, b) => a + b + "\n");

        [Fact]
        public void ProbeShop()
        {
            Village("\"currency1\":3000,\"currency2\":3000,\"currency4\":100,");
            Run("click GuiController/GoVillage", "frames 5", "click ShopPanel/ShowArmy", "frames 5");
            log.WriteLine(Lines("ShopPanel"));
            Run("click ShopPanel/firstButton/OnBuy", "frames 5");
            log.WriteLine($"cursor={GridCursor.instance.gridObject} res g={G.gold} e={G.elixir} gems={G.gems} builders={G.builders}");
            Run("click PopupPurchasePanel/Ok", "frames 5");
            log.WriteLine($"cursor={GridCursor.instance.gridObject} res g={G.gold} e={G.elixir} gems={G.gems} map={G.map.mapObjects.Count}");
            log.WriteLine(Lines("Grid/"));
            log.WriteLine(string.Join("\n", GamePlayer.Runner.Find("Grid").transform.Cast<Transform>().Select(t => t.name)));
            Run("wait 3", "click Grid/army_camp(Clone)", "frames 3");
            log.WriteLine(Lines("ContextWidget") + Lines("Popup_"));
            Run("click ContextWidget/FinishNow", "frames 3");
            log.WriteLine(Lines("AlertPanel"));
            Run("click AlertPanel/okButton", "frames 3");
            log.WriteLine($"gems={G.gems}" + Lines("ContextWidget"));
            Run("click ContextWidget/Upgrade", "frames 3");
            log.WriteLine(Lines("InfoPanel"));
            Run("click InfoPanel/OnAction", "frames 3", "wait 2");
            log.WriteLine($"gold={G.gold} e={G.elixir}" + Lines("ContextWidget") + Lines("Popup_"));
        }

        [Fact]
        public void Probe()
        {
            Village();
            var th = GamePlayer.Runner.Find("Grid/town_hall(Clone) #0");
            var go = th.GetComponent<GridObject>();
            log.WriteLine($"go={go} sel={go?.selectable} canDetach={GridCursor.instance.canDetach} grid={GridCursor.instance.gridObject} panel={GuiController.instance.currentPanel}");
            Run("click GuiController/GoVillage", "frames 30", "click Grid/town_hall(Clone) #0", "frames 5");
            log.WriteLine($"cursor={GridCursor.instance.gridObject} panel={GuiController.instance.currentPanel} tut={Tutorial.instance?.alpha}");
            log.WriteLine(Player.Screen().Split('\n').Where(l => l.Contains("[")).Aggregate("", (a, b) => a + b + "\n"));
            Run("click ContextWidget/Info", "frames 10");
            log.WriteLine($"panel={GuiController.instance.currentPanel}");
            log.WriteLine(Player.Screen().Split('\n').Where(l => l.Contains("InfoPanel") && l.Contains("[")).Aggregate("", (a, b) => a + b + "\n"));
        }
    }
}
