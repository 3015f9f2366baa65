using System.Linq;
using Game.Finish;
using Realtime;
using StageControl;
using UniRx;
using Xunit;
using V = UnityEngine.Vector2Int;

namespace Tests
{
    public class RuleTerritoryTests : GameTest
    {
        static PlayerM[,] Owner => TerritoryManager.I.territoryPlayerDate;
        static bool[,] Bombs => Find<StageValueControl>().StageValueDatas.BomPos;
        static PlayerM Bot => PlayersManager.I.GetPlayerbyId(2);

        /// <summary>A started game whose whole field belongs to owner.</summary>
        void StartAllOwnedBy(System.Func<PlayerM> owner)
        {
            StartBotGame();
            foreach (var p in Cells.All) Owner[p.x, p.y] = owner();
        }

        static void Bump(PlayerM player, V cell) => Find<SendTapPosition>().SendPos(player.Id, cell);

        // My one cell a is walled in by the bot's cells except the free cell a + (dx, dy), a bomb
        // or not; (0, 0): none free. A bot's bump on its own cell updates the territory.
        [Theory]
        [InlineData(0, 0, false, true)]
        [InlineData(1, 0, false, false)]
        [InlineData(1, 0, true, true)]
        [InlineData(1, 1, false, true)]
        public void GameEndsWhenMyTerritoryHasNoFreeBombFreeEdgeNeighbour(int dx, int dy, bool bomb, bool ends)
        {
            StartAllOwnedBy(() => Bot);
            var a = Cells.All.First(p => p.x < 22 && p.y < 22 && !Bombs[p.x, p.y] && Bombs[p.x + dx, p.y + dy] == bomb);
            Owner[a.x, a.y] = Me;
            if (dx != 0 || dy != 0) Owner[a.x + dx, a.y + dy] = null;
            var judge = Find<GameFinishJudge>();
            Assert.False(judge.GameFinished);
            Bump(Bot, Cells.All.First(p => Owner[p.x, p.y] == Bot && !Bombs[p.x, p.y]));
            Assert.Equal(ends, judge.GameFinished);
        }

        // FinishJudgeToActiveRate: owning the MaxFillCellRate share of the field starts the countdown
        // long before the time limit; one cell less does not.
        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void FillingTheShareOfTheFieldStartsTheFinishCountdown(int fewer, bool counts)
        {
            Open(rateJudge: true);
            Run("play 4", "wait 7", "click 11 11", "wait 3.5"); // just started, the time limit far off
            var filled = (int)System.Math.Ceiling(GameJudgeParamater.MaxFillCellRate * Cells.All.Count()) - fewer;
            var numbers = Find<StageValueControl>().StageValueDatas.Numbers;
            var free = Cells.All.Where(p => !Bombs[p.x, p.y]).OrderBy(p => numbers[p.x, p.y] == 0).ToArray();
            foreach (var p in Cells.All) Owner[p.x, p.y] = null;
            foreach (var p in free.Skip(1).Take(filled - 1)) Owner[p.x, p.y] = Me;
            Bump(Me, free[0]); // a number cell: it opens only itself
            var count = UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshProUGUI>().First(t => t.name == "FinishCount");
            Assert.Equal(counts ? "10" : "", count.text);
        }

        // A bump on a cell that can't be claimed changes nothing: the bots aim only at claimable cells.
        [Fact]
        public void BotsBumpOnlyCellsTheyCanClaim()
        {
            StartBotGame();
            int updates = 0, empty = 0;
            TerritoryManager.I.TerritoryUpdate.Subscribe(_ =>
            {
                updates++;
                if (TerritoryManager.I.beforePlayerDataDff.Count == 0) empty++;
            });
            Run("wait 10");
            Assert.True(updates > 5);
            Assert.Equal(0, empty);
        }

        [Fact]
        public void BlastFreesTheDiamondInsideTheFieldAndRemovesTheBomb()
        {
            StartAllOwnedBy(() => Bot);
            var bomb = Cells.All.First(p => p.x <= 1 && Bombs[p.x, p.y]);
            Owner[bomb.x, bomb.y] = null;
            Bump(Me, bomb);
            Assert.False(Bombs[bomb.x, bomb.y]);
            foreach (var p in Cells.All) Assert.Equal(Cells.Dist(p, bomb) < StageParameter.stepBomEmissionSize ? null : Bot, Owner[p.x, p.y]);
        }

        // The bot owns the part of a free zero cell's flood right of it; my claim there takes
        // the rest and none of the bot's cells.
        [Fact]
        public void ClaimNeverTakesOwnedCells()
        {
            StartAllOwnedBy(() => null);
            var numbers = Find<StageValueControl>().StageValueDatas.Numbers;
            var counter = Find<StageGameCounter>();
            var zero = Cells.All.Where(p => numbers[p.x, p.y] == 0 && !Bombs[p.x, p.y])
                .OrderByDescending(p => counter.getOpencells(p, new V[0]).Length).First();
            var flood = counter.getOpencells(zero, new V[0]);
            var bots = flood.Where(p => p.x > zero.x).ToArray();
            foreach (var p in bots) Owner[p.x, p.y] = Bot;
            Bump(Me, zero);
            Assert.NotEmpty(bots);
            Assert.All(bots, p => Assert.Same(Bot, Owner[p.x, p.y]));
            Assert.Equal(Me.Id, Owner[zero.x, zero.y].Id);
            Assert.All(Cells.All.Where(p => Owner[p.x, p.y]?.Id == Me.Id), p => Assert.Contains(p, flood));
        }
    }
}
