/*
 * Plays the running game through script commands and checks its rules as they appear on the board.
 * These cover moving and bump-claiming, bombs that blast and throw the character, and the count on
 * a removed bomb's cell. They also cover bots claiming before and after a blast, the full-gauge
 * skill, what each owner's cells show, the sound cues, and the camera's zoom, follow, pinch and
 * drag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Character;
using Host;
using Realtime;
using Realtime.Skill;
using StageControl;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class JobPlayTests : JobTest
    {
        [Fact]
        public void MoveInsideOwnTerritoryAndClaimAnUnownedCellByBumping()
        {
            StartBotGame(9, 12);
            Assert.Null(Owner(9, 14));
            // Moving inside my own territory only moves the character.
            Run("button up", "wait 0.7");
            Assert.Equal(new Vector2Int(9, 13), MyPos);
            // Pushing towards an unowned cell claims it, while the character stays at (9, 13).
            Run("key w", "wait 0.7");
            Assert.True(Mine(9, 14));
            Assert.Equal(new Vector2Int(9, 13), MyPos);
        }

        [Fact]
        public void SteppingOnABombBlastsRemovesItAndThrowsTheCharacterAway()
        {
            StartBotGame();
            Assert.True(Stage.BomPos[9, 11]);
            Move("a");
            Run("key a", "wait 0.1");
            // Mid-bounce, the numbers around the removed bomb lift from their own cells.
            var numbers = (Dictionary<Vector2Int, SpriteRenderer>)typeof(NumbersView)
                .GetField("numberSprites", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Find<NumbersView>());
            // Neighbours of the blast with a positive number and no bomb of their own are the ones
            // whose sprite should be lifted.
            var around = TouchMath.AroundPos(new Vector2Int(9, 11)).Where(c => Stage.Numbers[c.x, c.y] > 0 && !Stage.BomPos[c.x, c.y]).ToArray();
            Assert.NotEmpty(around);
            // Lifted means between 0.01 and 0.5 world units above the cell's own row at this
            // moment.
            Assert.All(around, c => Assert.InRange(numbers[c].transform.position.y - c.y, 0.01f, 0.5f));
            Run("wait 0.6");
            Assert.Equal('X', Cell(9, 11));
            Assert.False(Stage.BomPos[9, 11]);
            Assert.True(Mine(MyPos.x, MyPos.y));
            // The throw lands the character on a cell it owns, at a Manhattan distance of at least
            // stepBomEmissionSize from the bomb.
            Assert.True(Mathf.Abs(MyPos.x - 9) + Mathf.Abs(MyPos.y - 11) >= StageParameter.stepBomEmissionSize);
            Assert.Contains("[sound] stepOnBomb", Output.ToString());
        }

        // The bomb at 13,13 has two bombs next to it: its cell shows 2 once it is claimed.
        [Fact]
        public void ARemovedBombsCellShowsItsCountOnceClaimed()
        {
            StartBotGame();
            Move("wwdd");
            Assert.False(Stage.BomPos[13, 13]);
            Run("wait 1");
            Move("aaaaaaw");
            Assert.True(Mine(13, 13));
            Assert.Equal('2', Cell(13, 13));
        }

        [Fact]
        public void BotsClaimCellsAsTimeGoesOn()
        {
            StartJustNow();
            var bots = PlayersManager.I.PlayerList.Where(p => p.Id != Me.Id).ToArray();
            int Cells(PlayerM p) => TerritoryManager.I.territoryPlayerDate.Cast<PlayerM>().Count(o => o == p);
            var before = bots.Select(Cells).ToArray();
            Run("wait 4");
            Assert.All(bots.Zip(before), b => Assert.True(Cells(b.First) > b.Second));
        }

        // My bumps set off a bomb whose blast frees the cell a bot stands on: it claims on from there.
        [Fact]
        public void ABotLeftOnAFreedCellKeepsClaiming()
        {
            StartBotGame(15, 13);
            Run("key d", "wait 0.3", "key a", "wait 0.3", "key d");
            // The blast left exactly one bot standing on a cell nobody owns, and Single fails if
            // there are none or several.
            var bot = PlayersManager.I.PlayerList.Single(p => p.Id != Me.Id && Owner(Pos(p).x, Pos(p).y) == null);
            int Cells() => TerritoryManager.I.territoryPlayerDate.Cast<PlayerM>().Count(o => o == bot);
            int before = Cells();
            Run("wait 3");
            Assert.Empty(FrameLoop.Errors);
            Assert.True(Cells() > before);
            static Vector2Int Pos(PlayerM p) => CharactersPosManager.I.GetNowPosition(p.Id);
        }

        [Fact]
        public void FullGaugeSkillThrowsBombsThatLandAfterTheDelay()
        {
            StartBotGame();
            // With the private limit lowered to 1, any further claim fills the gauge.
            Scenes.Set(Find<AddBomInputLimiter>(), "OpenCellNumLimit", 1);
            Run("wait 1"); // the next territory change finds the gauge full
            Assert.Contains("FullSkill", Panels());
            var bombs = Stage.getBomPosesList().Count;
            // The skill command reports its range marker first, and the thrown bombs are not on
            // the field yet.
            Assert.StartsWith("range marker '+'", Run("skill 0.6 0"));
            Assert.Contains("[sound] useSkill", Output.ToString());
            Assert.Equal(bombs, Stage.getBomPosesList().Count);
            Run("wait 1.1");
            // After the delay the thrown bombs have landed, and the spent gauge removes the
            // full-skill panel.
            Assert.True(Stage.getBomPosesList().Count > bombs);
            Assert.DoesNotContain("FullSkill", Panels());
        }

        [Fact]
        public void OwnCellsShowTheirNumbersOthersShowOnlyTheirColour()
        {
            StartBotGame();
            // One board snapshot serves the whole loop, so every cell is compared against the same
            // frame.
            var board = Board();
            int mine = 0, others = 0;
            for (int x = 7; x <= 15; x++)
                for (int y = 4; y <= 18; y++)
                {
                    var (owner, cell, number) = (Owner(x, y), Cell(x, y, board), Stage.Numbers[x, y]);
                    if (owner == null || char.IsUpper(cell)) continue; // a character in front
                    if (owner.Id != Me.Id) others++;
                    else mine++;
                    // An own cell with a number shows the digit, so 3 shows '3'. Every other owned
                    // cell shows the lowercase letter 'a' plus its owner's colour code, so code 2
                    // shows 'c'.
                    Assert.Equal(owner.Id == Me.Id && number > 0 ? (char)('0' + number) : (char)('a' + owner.backColorCode), cell);
                }
            // Both counts must pass 20 so that neither branch goes untested.
            Assert.True(mine > 20 && others > 20, $"{mine} {others}");
        }

        [Fact]
        public void SoundsOfFlagsMovesAndOpenedCells()
        {
            StartBotGame(5, 5);
            Move("ww");
            foreach (var clip in new[] { "setFlag", "removeFlag", "PluralOpenCell", "moveCharacter", "OpenCell" })
                Assert.Contains($"[sound] {clip}", Output.ToString());
        }

        [Fact]
        public void CameraShowsTheFieldZoomsInAtTheStartFollowsAndMovesByPinchAndDrag()
        {
            Open(mobile: true);
            Run("play 4", "wait 1");
            Assert.Contains("camera 11,11 size 20.4", Look());
            // After the choosing time, the click at (11, 11) sets my start, and the long wait
            // covers the game start and the zoom-in to size 8.
            Run("wait 6", "click 11 11", "wait 15");
            Assert.Contains("camera 11,11 size 8", Look());
            Run("flick right", "wait 0.7", "flick right", "wait 0.7", "flick right", "wait 1.1");
            Assert.Equal(new Vector2Int(14, 11), MyPos);
            Assert.Contains("camera 12,11 size 8", Look()); // two cells of dead zone
            Run("pinch 100 300", "wait 1.1", "drag 0 30");
            Assert.Equal(5, Camera.main.orthographicSize);
            // At orthographic size 5 a pixel spans 2 × 5 / 1920 world units, so the 30-pixel drag
            // lifts the camera by 0.15625, to 11.15625.
            Assert.Equal(11 + 30 * 2 * 5 / 1920f, Camera.main.transform.position.y, 3); // 30 pixels at size 5
            Run("pinch 200 160"); // a new pinch counts from its own first reading
            Assert.Equal(10, Camera.main.orthographicSize);
        }
    }
}
