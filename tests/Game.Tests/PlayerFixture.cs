// Starts the Player in a fresh temp data folder for each test: the game's scenes, frame loop and commands, as a user runs them.
using System;
using System.IO;
using GamePlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class PlayerTest : IDisposable
    {
        protected readonly StringWriter Output = new StringWriter();
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly Runner Player;

        protected PlayerTest() { Player = new Runner(DataFolder, Output); }

        protected void Run(params string[] lines) { foreach (var l in lines) Player.Run(l); }

        public void Dispose() { try { Directory.Delete(DataFolder, true); } catch (IOException) { } }
    }
}
