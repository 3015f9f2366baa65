/*
 * Drives matchmaking and start choosing. A joining player and bots fill a room that then closes,
 * and a room filled by players goes to choosing without bots. A dropped connection shows its
 * panel, and clicked start cells are accepted or refused. Time-outs hand out distinct random
 * starts, and the built stage keeps bombs away from every start and puts each character on its own
 * cell.
 */
using System.Linq;
using Photon.Pun;
using Realtime;
using StageControl;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class JobMatchTests : JobTest
    {
        [Fact]
        public void AJoiningPlayerCountsBotsFillTheRestAndTheFullRoomCloses()
        {
            Open();
            // Bob is the second member, so the status reads two of four before any bot exists.
            Run("play 4", "wait 1", "join Bob", "wait 0.1");
            Assert.Contains("MatchingStatus: マッチング中(2/4)", Look());
            Run("wait 4.5");
            // Bots take the remaining slots after the wait and are named by their slot number,
            // while the list keeps joining order.
            Assert.Equal(new[] { "Player", "Bob", "CPU3", "CPU4" }, PlayersManager.I.PlayerList.Select(p => p.nickName));
            Assert.Contains("MatchingStatus: マッチング中(4/4)", Look());
            Assert.False(PhotonNetwork.CurrentRoom.IsOpen);
            Run("wait 1.6");
            Assert.DoesNotContain("MatchingScreen", Panels());
        }

        // Filled by players before the time-out: choosing starts with no bots made yet.
        [Fact]
        public void RoomFilledByPlayersStartsChoosingWithoutBots()
        {
            Open();
            Run("play 2", "wait 1", "join Bob", "wait 3");
            Assert.Contains("ChoosingPanel", Panels());
            Assert.Equal(new[] { "Player", "Bob" }, PlayersManager.I.PlayerList.Select(p => p.nickName));
            Assert.Empty(FrameLoop.Errors);
        }

        [Fact]
        public void DroppedConnectionShowsTheDisconnectPanel()
        {
            Open();
            Run("play 4", "wait 1", "drop", "wait 0.1");
            Assert.Contains("DisConnectPanel", Panels());
        }

        [Fact]
        public void ClickedCellBecomesTheStartFlagATakenOneIsRefused()
        {
            Open();
            Run("play 4", "wait 7");
            Assert.Contains("ChoosingText: スタート位置を選んでね(", Look());
            // An x of -1 marks an unchosen start, so this picks a cell some player already holds,
            // and clicking it must leave my start at (-1, -1).
            var taken = PlayersManager.I.PlayerList.First(p => p.StartPos.x >= 0).StartPos;
            var me = PlayersManager.I.GetPlayerbyId(Me.Id);
            Run($"click {taken.x} {taken.y}", "wait 0.1");
            Assert.Equal(new Vector2Int(-1, -1), me.StartPos);
            Run("click 11 11", "wait 0.1");
            Assert.Equal(new Vector2Int(11, 11), me.StartPos);
            Assert.Same(me, Me); // the own player is the one in the list
            // 'F' on the board at (11, 11) is the flag of the accepted start.
            Assert.Equal('F', Cell(11, 11));
            Run("wait 3");
            // After the choosing time ends, every player, bots included, holds a start inside the
            // field.
            Assert.All(PlayersManager.I.PlayerList, p => Assert.True(TouchMath.therePos(p.StartPos)));
            Assert.DoesNotContain("ChoosingPanel", Panels());
        }

        // Nobody chose: the time-out's random picks never share a cell, so choosing ends.
        [Fact]
        public void UnchosenPlayersGetDistinctRandomCellsAndChoosingEnds()
        {
            Open();
            Run("play 2", "wait 1", "join Bob", "wait 3");
            UnityEngine.Random.InitState(3398); // its first two cells are the same
            Run("wait 10");
            var starts = PlayersManager.I.PlayerList.Select(p => p.StartPos).ToArray();
            Assert.All(starts, s => Assert.True(TouchMath.therePos(s)));
            Assert.NotEqual(starts[0], starts[1]);
            Assert.DoesNotContain("ChoosingPanel", Panels());
        }

        [Fact]
        public void StageHasItsBombsAwayFromStartsAndPlayersStartOnTheirCells()
        {
            StartJustNow();
            Assert.Equal(StageParameter.bomNum, Stage.getBomPosesList().Count);
            foreach (var p in PlayersManager.I.PlayerList)
            {
                // Neither a start nor any of its neighbours may hold a bomb, and each start cell
                // belongs to its player from the outset.
                Assert.DoesNotContain(TouchMath.AroundPos(p.StartPos).Append(p.StartPos), c => Stage.BomPos[c.x, c.y]);
                Assert.Same(p, Owner(p.StartPos.x, p.StartPos.y));
                // Character sprites are named by letter, 'A' plus the skin id, so skin 2 is sprite
                // "C".
                var character = Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.sprite?.name == ((char)('A' + p.CharacterSkinId)).ToString());
                Assert.True(Vector2.Distance(character.transform.position, p.StartPos) < 1); // bots may have set off
            }
        }
    }
}
