/*
 * Checks the title screen. A typed name becomes the network nickname and comes back from saved
 * prefs after a restart. The mode panel stays listed while it slides out and hides afterwards, and
 * two-player mode sets the player count but loads the game scene only after the cover.
 */
using Photon.Pun;
using Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class JobTitleTests : JobTest
    {
        [Fact]
        public void TypedNameIsTheNicknameAndComesBackAfterARestart()
        {
            Open();
            Run("name Alice");
            Assert.Equal("Alice", PhotonNetwork.NickName);

            // The frame loop and network are reset, so only the saved prefs can bring the name
            // back.
            FrameLoop.Reset();
            PhotonNetwork.ResetStandIn();
            PlayerPrefs.FilePath = PlayerPrefs.FilePath; // read the file again, as a new process would
            Open();
            Assert.Contains("NameField: Alice", Look());
            Assert.Equal("Alice", PhotonNetwork.NickName);
        }

        [Fact]
        public void ModePanelSlidesInAndHidesAfterSlidingOut()
        {
            Open();
            Assert.DoesNotContain("ModeChoosePanel", Panels());
            Run("modes", "wait 0.6");
            Assert.Contains("ModeChoosePanel", Panels());
            Run("back", "wait 0.3");
            // Only 0.3 s after back the panel is still sliding out, so it is still listed.
            Assert.Contains("ModeChoosePanel", Panels());
            Run("wait 0.3");
            Assert.DoesNotContain("ModeChoosePanel", Panels());
        }

        [Fact]
        public void TwoPlayerModeSetsTheParameterAndLoadsTheGameAfterTheCover()
        {
            Open();
            Run("play 2");
            Assert.Equal(2, MatchingParameter.MaxPlayerNum);
            // The cover is up while the title scene is still active.
            Assert.Contains("SceneChangeBackground", Panels());
            Assert.Equal("TitleScene", SceneManager.GetActiveScene().name);
            Run("wait 0.6");
            Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        }
    }
}
