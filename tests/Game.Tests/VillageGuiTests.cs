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
        readonly ITestOutputHelper log;
        public VillageGuiTests(ITestOutputHelper log) { this.log = log; }

        void Village()
        {
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), "{\"displayName\":\"Tester\",\"scriptData\":{\"flags\":{\"tutorialIntro\":\"true\"}}}");
            Player.Boot();
            Run("frames 30");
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
