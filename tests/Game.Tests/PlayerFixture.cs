// Starts the Player in a fresh temp data folder for each test: the game's scenes, frame loop and commands, as a user runs them.
using System;
using System.IO;
using GamePlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    /// <summary>
    /// One game per test, with its own data folder. The game's statics, the GS_* environment
    /// variables and Console.Error are shared by every test, which is why the assembly turns off
    /// parallel runs.
    /// </summary>
    public abstract class PlayerTest : IDisposable
    {
        protected readonly StringWriter Output = new StringWriter();
        /// <summary>
        /// A new GUID in "N" form has no dashes, so each test instance gets a folder no other test
        /// uses.
        /// </summary>
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly Runner Player;

        protected PlayerTest()
        {
            Player = new Runner(DataFolder, Output);
            Game.Reset();
            // The log sits inside the data folder, so Dispose deletes it along with the folder.
            Environment.SetEnvironmentVariable("GS_LOG", LogFile);
        }

        protected string LogFile => Path.Combine(DataFolder, "gs.log");
        /// <summary>What the server stand-in was sent in this test, one request a line.</summary>
        protected string Log => File.Exists(LogFile) ? File.ReadAllText(LogFile) : "";
        /// <summary>The server stand-in's answers for this test (GS_ANSWERS).</summary>
        protected void Answers(string json)
        {
            var file = Path.Combine(DataFolder, "answers.json");
            File.WriteAllText(file, json);
            Environment.SetEnvironmentVariable("GS_ANSWERS", file);
        }

        protected void Run(params string[] lines) { foreach (var l in lines) Player.Run(l); }

        /// <summary>What the game logged to stderr (Debug.Log) while running that.</summary>
        protected static string Stderr(Action run)
        {
            // Console.Error is restored in finally even when run throws, so later tests log to the
            // real stderr again.
            var err = Console.Error;
            var captured = new StringWriter();
            Console.SetError(captured);
            try { run(); }
            finally { Console.SetError(err); }
            return captured.ToString();
        }

        /// <summary>Boots a signed-up player (the server stand-in's account has done the intro) into the village.</summary>
        protected void BootToVillage(string scriptData = "{\"flags\":{\"tutorialIntro\":\"true\"}}")
        {
            File.WriteAllText(Path.Combine(DataFolder, "gs_account.json"), "{\"displayName\":\"Tester\",\"scriptData\":" + scriptData + "}");
            Player.Boot();
            // Waits at most 300 frames for the grid to hold objects. The "is null or 0" check also
            // covers a missing controller or grid. If the grid never fills, the loop ends quietly
            // and the asserts meet whatever state the game is in.
            for (int i = 0; i < 300 && GameController.instance?.grid?.GetGridObjects().Length is null or 0; i++) Player.Frames(1);
            Player.Frames(5);
        }

        public void Dispose()
        {
            // These are cleared so the next test does not read this test's log or answers.
            // GS_DOWNLOADABLES is cleared here too, although this class never sets it.
            Environment.SetEnvironmentVariable("GS_LOG", null);
            Environment.SetEnvironmentVariable("GS_ANSWERS", null);
            Environment.SetEnvironmentVariable("GS_DOWNLOADABLES", null);
            // A folder that cannot be deleted is left behind rather than failing the test.
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
