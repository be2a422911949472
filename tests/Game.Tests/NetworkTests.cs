// An NGUI tap reaching the game's handlers; sign-in and event requests through the game's GameClient
// and the server stand-in; a server message parsed by the game with SimpleJSON.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Each test gets a fresh data folder, log file and Player from the base class before it boots.
    /// </summary>
    public class NetworkTests : PlayerTest
    {

        [Fact]
        public void TappingABuildingSelectsIt()
        {
            BootToVillage();
            // Nothing is selected after boot, so the gridObject set afterwards must come from the
            // tap.
            Assert.Null(GridCursor.instance.gridObject);
            Run("click Grid/clan_castle(Clone) #1");
            Assert.Equal("clan_castle", GridCursor.instance.gridObject.unitId);
        }

        [Fact]
        public void TheLoaderSignsInThroughGameClient()
        {
            Player.Boot();
            Player.Frames(3);
            // Three frames after boot are enough for the device sign-in to finish and store its
            // token.
            Assert.True(GameClient.IsAuthenticated);
            Assert.Contains("\"request\":\"DeviceAuthenticationRequest\"", Log);
            Assert.Contains("authToken", File.ReadAllText(Path.Combine(DataFolder, "gs_account.json")));
        }

        [Fact]
        public void TheFirstTapOnTheTownHallTellsTheServerItsTutorialFlag()
        {
            BootToVillage();
            Run("click Grid/town_hall(Clone) #0");
            // Single fails if the tap sends FlagSet more than once or not at all.
            var line = Log.Split('\n').Single(l => l.Contains("\"FlagSet\""));
            Assert.Contains("\"flag\":\"townhallTutorial\"", line);
            Assert.Equal("true", Game.instance.GetFlag("townhallTutorial"));
        }

        [Fact]
        public void ACombatMailPushedByTheServerIsReadIntoTheDefenseLog()
        {
            // The combat mail arrives in the messages list of the MAIL_GET answer, not inside
            // scriptData.
            Answers(
                "{\"MAIL_GET\":{\"scriptData\":{},\"messages\":[{\"data\":{\"type\":\"Mail\",\"mailType\":\"CombatMessage\"," +
                "\"message\":{\"combatType\":\"defense\",\"attackerName\":\"Raider\",\"stars\":2}}}]}}");
            BootToVillage();
            var mails = Game.instance.defenseMails;
            Assert.True(mails.Count > 0);
            Assert.Equal("Raider", mails[0]["attackerName"].Value);
            Assert.Equal(2, mails[0]["stars"].AsInt);
            // Every defense mail counts toward noticeNewMail here, and a defense mail adds nothing
            // to attackMails.
            Assert.Equal(mails.Count, Game.instance.noticeNewMail);
            Assert.Empty(Game.instance.attackMails);
        }
    }
}
