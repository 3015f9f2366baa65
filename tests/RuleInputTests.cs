/*
 * Tests input rules against the game scene. A minimum range tells flicks from taps, and start
 * positions are refused when taken or off the field. The skill radius and the thrown bomb cells
 * follow from the drag. The skill gauge fills by claims and fires only when full, with small
 * helpers that set the gauge, predict which cells a claim opens and claim a cell directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Character;
using Game.TouchManager;
using Realtime;
using Realtime.AddBom;
using Realtime.Skill;
using UniRx;
using UnityEngine;
using Xunit;
using static Game.TouchManager.FrickInputProvider;
using Scenes = Host.Scenes;
using V = UnityEngine.Vector2Int;

namespace Tests
{
    public class RuleInputTests : GameTest
    {
        /// <summary>
        /// Sets the touch and the mouse to the same point, then runs one frame so that frame reads
        /// both.
        /// </summary>
        static void Touch(Vector2 at, TouchPhase phase)
        {
            Input.SetTouches(new Touch { position = at, phase = phase });
            Input.mousePosition = at;
            FrameLoop.RunFrame();
        }

        // The touch ends on the centre of cell (12, 11) after moving (dx, dy) screen pixels.
        // Like the keys and the buttons, a flick moves nothing before the game starts.
        [Fact]
        public void FlickBeforeTheStartMovesNothing()
        {
            Open(mobile: true);
            Run("play 4", "wait 7", "flick up");
            Assert.Empty(FrameLoop.Errors);
            Assert.Empty(CharactersPosManager.I.nowCharaPos);
        }

        /// <summary>
        /// With the range at 30, (30, -30) stays within both bounds and is a tap. (31, 5) passes
        /// only in x, so it is right, and (-60, 59) has the larger x, so it is left. (20, -45) goes
        /// down, and (-40, 40) ties and goes vertical, so up. Only a tap reports its cell.
        /// </summary>
        [Theory]
        [InlineData(30, -30, FlickDirection.TAP)]
        [InlineData(31, 5, FlickDirection.RIGHT)]
        [InlineData(-60, 59, FlickDirection.LEFT)]
        [InlineData(20, -45, FlickDirection.DOWN)]
        [InlineData(-40, 40, FlickDirection.UP)]
        public void TouchInsideTheRangeIsATapElseTheLargerAxisWinsAndEqualIsVertical(int dx, int dy, FlickDirection want)
        {
            StartBotGame(mobile: true);
            var flick = Find<FrickInputProvider>();
            Scenes.Set(flick, "FlickMinRange", new Vector2(30, 30));
            var dirs = new List<FlickDirection>();
            var cells = new List<V>();
            flick.FrickDirectProvider.Subscribe(dirs.Add);
            flick.ScreenTapMassProvider.Subscribe(cells.Add);
            var cell = Camera.main.WorldToScreenPoint(new Vector3(12, 11, 0));
            var end = new Vector2(Mathf.Round(cell.x), Mathf.Round(cell.y));
            // The touch begins offset by (dx, dy) from the rounded cell centre and ends on it, so
            // the move is exactly (dx, dy) pixels.
            Touch(end - new Vector2(dx, dy), TouchPhase.Began);
            Touch(end, TouchPhase.Ended);
            Assert.Equal(new[] { want }, dirs);
            Assert.Equal(want == FlickDirection.TAP ? new[] { new V(12, 11) } : new V[0], cells);
        }

        [Theory]
        [InlineData(true, 0, 0)]
        [InlineData(false, 23, 5)]
        public void RefusedStartPositionLeavesThePlayerUnplacedAndUnflagged(bool taken, int x, int y)
        {
            Open();
            Run("play 4", "wait 7");
            var choosing = Find<ChoosingStartPos>();
            var flags = new List<V>();
            Find<RPC.FlagSetManager>().FlagSetEvent.Subscribe(flags.Add);
            // A taken cell is another player's chosen start, marked by x >= 0; otherwise (23, 5)
            // lies past the field's last column.
            var pos = taken ? PlayersManager.I.PlayerList.First(p => p.Id != Me.Id && p.StartPos.x >= 0).StartPos : new V(x, y);
            choosing.SendStartPosition((byte)Me.Id, pos.x, pos.y);
            Assert.Equal(new V(-1, -1), Me.StartPos);
            Assert.Empty(flags);
            // A free cell is then accepted and produces exactly one flag.
            choosing.SendStartPosition((byte)Me.Id, 11, 11);
            Assert.Equal(new[] { new V(11, 11) }, flags);
        }

        /// <summary>
        /// At sensitivity 0.5 the expected radius is half the squared drag length. (2, 1) gives 0.5
        /// × 5 = 2.5, (0, 0) gives 0 raised to the 1.5 minimum, and (3, 0) gives 4.5 capped at 3.5.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 1.5f)]
        [InlineData(2, 1, 2.5f)]
        [InlineData(3, 0, 3.5f)]
        public void SkillRadiusGrowsWithTheSquaredDragWithinMinAndMax(int x, int y, float radius)
        {
            Open();
            Run("load GameScene");
            var provider = Find<AddBomPosesProvider>();
            Scenes.Set(provider, "skillRangeSensitivity", 0.5f, "skillRange_Min", 1.5f, "skillRange_Max", 3.5f);
            Assert.Equal(radius, provider.getSkillRangeRadius(new Vector2(x, y)), 4);
        }

        [Fact]
        public void AddBomPosesStayInTheDiamondCappedAtAddBomNumAndOnTheField()
        {
            StartBotGame();
            var provider = Find<AddBomPosesProvider>();
            Scenes.Set(provider, "AddBomNum", 10, "skillRangeSensitivity", 0.5f, "skillRange_Min", 1.5f, "skillRange_Max", 3.5f);
            var me = Find<CharactersPosManager>().GetNowMyPosition();
            // The drag (2, 2) aims two cells right and up of me. The diamond below distance 3
            // holds 13 cells, so AddBomNum caps the result at 10 distinct ones.
            var inner = provider.GetAddBomPos(new V(2, 2)).ToArray();
            Assert.Equal(10, inner.Distinct().Count());
            Assert.All(inner, p => Assert.True(Cells.Dist(p, me + new V(2, 2)) < 3));
            // Aiming at -me targets cell (0, 0), where only 6 cells of the diamond lie on the
            // field. That is fewer than the cap, so all of them come back.
            var corner = provider.GetAddBomPos(-me).ToHashSet();
            Assert.Equal(Cells.All.Where(p => Cells.Dist(p, V.zero) < 3).ToHashSet(), corner);
        }

        /// <summary>A started game whose gauge is at count of limit.</summary>
        AddBomInputLimiter Gauge(int count, int limit)
        {
            StartBotGame();
            var gauge = Find<AddBomInputLimiter>();
            Scenes.Set(gauge, "OpenCellNum", count, "OpenCellNumLimit", limit);
            return gauge;
        }

        /// <summary>Cells a claim of mine at cell would take now.</summary>
        static V[] Opens(V cell)
        {
            var owner = TerritoryManager.I.territoryPlayerDate;
            // Every owned cell is passed as excluded, so owned territory neither opens nor carries
            // the flood.
            return Find<StageGameCounter>().getOpencells(cell, Cells.All.Where(p => owner[p.x, p.y] != null).ToArray());
        }

        /// <summary>
        /// Scans in x-outer, y-inner order for the first unowned cell without a bomb whose claim
        /// would open exactly that many cells.
        /// </summary>
        static V Claimable(int cells) => Cells.All.First(p => TerritoryManager.I.territoryPlayerDate[p.x, p.y] == null
            && !Find<StageControl.StageValueControl>().StageValueDatas.BomPos[p.x, p.y] && Opens(p).Length == cells);

        static void Claim(V cell) => Find<SendTapPosition>().SendPos(Me.Id, cell);

        [Fact]
        public void GaugeAddsOneForUpToFourClaimedCellsAndFourForMore()
        {
            var gauge = Gauge(0, 100);
            var five = Claimable(5);
            var opens = Opens(five);
            var owner = TerritoryManager.I.territoryPlayerDate;
            var numbers = Find<StageControl.StageValueControl>().StageValueDatas.Numbers;
            // A number cell is blocked because it opens only itself, while blocking a zero cell
            // could cut off the flood and remove more than one.
            var blocked = opens.First(p => numbers[p.x, p.y] > 0);
            owner[blocked.x, blocked.y] = PlayersManager.I.GetPlayerbyId(2);
            // Four cells open, which adds 1 point, 0.01 of the 100 limit.
            Claim(five);
            Assert.Equal(0.01f, gauge.skillGageRate, 4);
            foreach (var p in opens) owner[p.x, p.y] = null;
            // Freeing every opened cell lets the same claim take all five, adding 4 points for 5
            // of 100.
            Claim(five);
            Assert.Equal(0.05f, gauge.skillGageRate, 4);
        }

        [Fact]
        public void JoystickReleaseFiresOnlyWithAFullGaugeThenEmptiesIt()
        {
            var gauge = Gauge(9, 10);
            var fired = new List<V>();
            gauge.DoAddBomEvent.Subscribe(fired.Add);
            Run("skill 1 0");
            Assert.Empty(fired);
            // A one-cell claim adds 1 and brings the gauge to 10 of 10.
            Claim(Claimable(1));
            Assert.True(gauge.canUseSkill);
            // The first release fires and empties the gauge, so the second fires nothing.
            Run("skill 1 0", "skill 1 0");
            Assert.Single(fired);
            Assert.False(gauge.canUseSkill);
            Assert.Equal(0f, gauge.skillGageRate);
        }
    }
}
