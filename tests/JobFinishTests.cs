/*
 * Covers the end of a game. The score board ranks players by owned cells and grows when the game
 * finishes. Retiring from the pause menu shows the finish panel and freezes the bots. The
 * rate-judge time limit counts down to the finish, and the pause menu can close or lead back to a
 * disconnected title.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Photon.Pun;
using Realtime;
using Score;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class JobFinishTests : JobTest
    {
        [Fact]
        public void ScoreBoardRanksOwnedCellsAndGrowsAtTheFinish()
        {
            StartBotGame();
            // Each row is parsed as rank digit, name and score, then ordered by rank so the later
            // checks see rows in rank order.
            var rows = Regex.Matches(Look(), @"Name: <color=#\w+>(\d)</color>   (\S+)\nScore: (\d+)")
                .OrderBy(m => m.Groups[1].Value).Select(m => (name: m.Groups[2].Value, score: int.Parse(m.Groups[3].Value))).ToArray();
            Assert.Equal(4, rows.Length);
            foreach (var (name, score) in rows)
                Assert.Equal(TerritoryManager.I.territoryPlayerDate.Cast<PlayerM>().Count(p => p?.nickName == name), score);
            // Read in rank order, scores never rise from one row to the next.
            Assert.Equal(rows.Select(r => r.score).OrderByDescending(s => s), rows.Select(r => r.score));
            // The board's offset is read after the finish to see how far it has grown.
            var board = (RectTransform)Find<ScoreBoardView>().transform;
            Run("retire", "wait 1.1");
            Assert.Equal(-80, board.offsetMin.y, 3); // two rows of 40 beyond the two shown
        }

        [Fact]
        public void RetireShowsTheFinishPanelHidesTheControlsZoomsOutAndStopsBots()
        {
            StartJustNow(); // bots still claiming
            Run("menu");
            Assert.Contains("StopMenu", Panels());
            Assert.Contains('A', Board());
            Run("retire", "wait 4.1");
            Assert.Equal("panels: GameFinishPanel, ScoreBoard", Panels());
            Assert.Contains("camera 11,11 size 20.4", Look());
            Assert.DoesNotContain('A', Board()); // my character has faded out
            // Ownership is copied after the finish, and if it is unchanged three seconds later
            // then no bot claimed anything more.
            var territory = TerritoryManager.I.territoryPlayerDate.Clone();
            Run("wait 3");
            Assert.Equal(territory, TerritoryManager.I.territoryPlayerDate);
        }

        [Fact]
        public void RateJudgeCountsDownAfterTheTimeLimitThenFinishes()
        {
            StartBotGame(rateJudge: true);
            // Before the limit passes, the counter shows digits and the finish panel is absent.
            Assert.Matches(@"FinishCount: \d+\n", Look());
            Assert.DoesNotContain("GameFinishPanel", Panels());
            Run("wait 10");
            Assert.Contains("FinishCount: 終了!", Look());
            Assert.Contains("GameFinishPanel", Panels());
        }

        [Fact]
        public void PauseMenuOpensClosesAndReturnsToTheTitleDisconnected()
        {
            Open();
            Run("play 4", "wait 1", "menu");
            Assert.Contains("StopMenu", Panels());
            Run("close");
            Assert.DoesNotContain("StopMenu", Panels());
            Run("menu", "title");
            Assert.Equal("TitleScene", SceneManager.GetActiveScene().name);
            Assert.False(PhotonNetwork.IsConnected);
        }
    }
}
