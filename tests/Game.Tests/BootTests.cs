// The Player's scene loader and frame loop; the boot OBB check; the eeaf ad test screen.
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class BootTests : PlayerTest
    {
        [Fact]
        public void TestScreenDrawsItsButtonsEachFrame()
        {
            Run("scene EeafTest", "frames 2", "screen");
            var shown = Output.ToString();
            foreach (var caption in new[] { "CLICK", "ADINIT", "CPI", "CPA", "RESET" })
                Assert.Contains("GUI Button: " + caption, shown);
            Assert.Contains("mainTestPlugin", shown);
        }

        [Fact]
        public void TestScreenButtonsReachThePlugin()
        {
            // calls is static and shared by every test, so it is emptied first.
            eeafPlugin.calls.Clear();
            Run("scene EeafTest", "click ADINIT", "click CPA", "click NOSUCH");
            // An unknown caption must not throw. Only the two real buttons reach the plugin, with
            // the arguments the test screen passes.
            Assert.Equal(new[] { "ADINIT()", "CPA(YOUR_APP_ID, 1, PLUGIN_JS_USER_01, 231)" }, eeafPlugin.calls);
            Assert.Contains("nothing to click at NOSUCH", Output.ToString());
        }

        [Fact]
        public void BootFindsTheExpansionFileAndGoesOnToLoadingGui()
        {
            Player.Boot();
            // DownloadObb exists right after Boot; a single frame is enough to move on to
            // LoadingGui.
            Assert.NotNull(Object.FindObjectOfType<DownloadObb>());
            Player.Frames(1);
            Assert.Equal("LoadingGui", Application.loadedLevelName);
            Assert.NotNull(LevelLoader.instance);
            Assert.Matches(@"eeafPlugin\.ADINIT\(\)[\s\S]*DAU FAILED! init: True", Stderr(() => Player.Frames(20))); // the ad tracker's Start, then its DAU on the next level load
        }
    }
}
