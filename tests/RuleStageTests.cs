/*
 * Tests stage rules: bomb placement around starts, neighbour numbers, neighbour and ring cell
 * sets, and field bounds. They also cover dividing the field among starts, the flat form of a bomb
 * map, and the flood of opened cells on a hand-made layout. The static Cells helper gives every
 * field cell, Manhattan distance and the eight-neighbour test the assertions compare against.
 */
using System.Collections.Generic;
using System.Linq;
using Realtime;
using StageControl;
using UnityEngine;
using Xunit;
using V = UnityEngine.Vector2Int;

namespace Tests
{
    /// <summary>Cells of the field and Manhattan distance, for the Rule tests.</summary>
    static class Cells
    {
        /// <summary>
        /// Yields cells with x outer and y inner, so (0, 0), (0, 1) and onward up each column.
        /// </summary>
        public static IEnumerable<V> All => from x in Enumerable.Range(0, StageParameter.xLength) from y in Enumerable.Range(0, StageParameter.yLength) select new V(x, y);
        public static int Dist(V a, V b) => Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
        /// <summary>
        /// True for the eight cells around a, never for a itself.
        /// </summary>
        public static bool Near(V a, V b) => a != b && Mathf.Abs(a.x - b.x) <= 1 && Mathf.Abs(a.y - b.y) <= 1;
    }

    public class RuleStageTests : GameTest
    {
        [Fact]
        public void BombsKeepTheirCountAndAvoidStartsAndTheirNeighbours()
        {
            var starts = new[] { new V(0, 0), new V(11, 11), new V(22, 5) };
            var data = new StageValueDatas(StageParameter.xLength, StageParameter.yLength, StageParameter.bomNum, starts);
            var bombs = Cells.All.Where(p => data.BomPos[p.x, p.y]).ToList();
            Assert.Equal(StageParameter.bomNum, bombs.Count);
            // No bomb may sit on a start or on any of its eight neighbours, while the total stays
            // bomNum.
            Assert.DoesNotContain(bombs, b => starts.Any(s => s == b || Cells.Near(s, b)));
        }

        [Fact]
        public void NumbersCountNeighbouringBombsUpToTheEdges()
        {
            var bombs = new[] { new V(0, 0), new V(1, 0), new V(22, 22), new V(22, 10), new V(10, 22), new V(5, 5), new V(6, 6) };
            var map = new bool[StageParameter.xLength, StageParameter.yLength];
            foreach (var b in bombs) map[b.x, b.y] = true;
            var data = new StageValueDatas(StageParameter.xLength, StageParameter.yLength, map);
            // Bomb cells are compared too, so (0, 0) must show 1 for its neighbour (1, 0), and (0,
            // 1) must show 2.
            foreach (var p in Cells.All) Assert.Equal(bombs.Count(b => Cells.Near(p, b)), data.Numbers[p.x, p.y]);
        }

        [Theory]
        [InlineData(11, 11, 8)]
        [InlineData(0, 7, 5)]
        [InlineData(7, 22, 5)]
        [InlineData(22, 0, 3)]
        public void AroundPosGivesTheNeighboursInsideTheField(int x, int y, int count)
        {
            var pos = new V(x, y);
            var around = TouchMath.AroundPos(pos);
            // A middle cell has 8 neighbours, an edge cell 5 and a corner 3.
            Assert.Equal(count, around.Length);
            // Both sides are sorted by x then y, so the order AroundPos returns does not matter.
            Assert.Equal(Cells.All.Where(p => Cells.Near(p, pos)).OrderBy(p => p.x * 100 + p.y), around.OrderBy(p => p.x * 100 + p.y));
        }

        [Fact]
        public void AroundPosVecAndHoriAtCornersGivesTheTwoInside()
        {
            Assert.Equal(new[] { new V(1, 0), new V(0, 1) }, TouchMath.AroundPos_VecAndHori(new V(0, 0)));
            Assert.Equal(new[] { new V(21, 22), new V(22, 21) }, TouchMath.AroundPos_VecAndHori(new V(22, 22)));
        }

        /// <summary>
        /// The field runs from 0 to 22 on each axis, both ends included.
        /// </summary>
        [Theory]
        [InlineData(0, 0, true)]
        [InlineData(22, 22, true)]
        [InlineData(-1, 5, false)]
        [InlineData(23, 5, false)]
        [InlineData(5, -1, false)]
        [InlineData(5, 23, false)]
        public void TherePosBoundsAreInclusive(int x, int y, bool inside) => Assert.Equal(inside, TouchMath.therePos(new V(x, y)));

        [Theory]
        [InlineData(1)]
        [InlineData(4)]
        public void EmissionMassIsTheDiamondBelowSize(int size)
        {
            var mass = TouchMath.emissionMass(size);
            // The diamond below distance size holds 1 + 2·size·(size − 1) cells, which is 1 for
            // size 1 and 25 for size 4.
            Assert.Equal(1 + 2 * size * (size - 1), mass.Distinct().Count());
            // Equal lengths mean no cell is returned twice.
            Assert.Equal(mass.Length, mass.Distinct().Count());
            Assert.All(mass, d => Assert.True(Cells.Dist(d, V.zero) < size));
        }

        [Theory]
        [InlineData(11, 11, 3)]
        [InlineData(0, 0, 2)]
        [InlineData(5, 5, 0)]
        public void EmissionMassAroundIsTheRingInsideTheField(int x, int y, int r)
        {
            var pos = new V(x, y);
            var ring = TouchMath.emissionMass_Around(pos, r);
            Assert.Equal(ring.Length, ring.Distinct().Count());
            // The ring is the cells at exactly distance r, clipped to the field. At (0, 0) with r
            // 2 that is (2, 0), (1, 1) and (0, 2), and r 0 gives the centre alone.
            Assert.Equal(Cells.All.Where(p => Cells.Dist(p, pos) == r).ToHashSet(), ring.ToHashSet());
        }

        [Fact]
        public void PluralPosSplitsByNearestStartAndTiesGoToNoOne()
        {
            var starts = new[] { new V(2, 2), new V(12, 2), new V(2, 14), new V(17, 18) };
            var terri = TouchMath.pluralPosToTerrirory(starts);
            foreach (var p in Cells.All)
            {
                var d = starts.Select(s => Cells.Dist(s, p)).ToArray();
                // A cell equally near two or more starts expects -1, otherwise the index of its
                // nearest start. (7, 2) lies 5 from both (2, 2) and (12, 2), so it expects -1.
                var nearest = d.Count(v => v == d.Min()) > 1 ? -1 : System.Array.IndexOf(d, d.Min());
                Assert.Equal(nearest, terri[p.x, p.y]);
            }
            // Makes sure the layout has at least one tie, so the -1 case is exercised.
            Assert.Contains(-1, terri.Cast<int>());
        }

        [Fact]
        public void FlattenRunsXOuterYInnerAndUnflattensBack()
        {
            var map = new bool[StageParameter.xLength, StageParameter.yLength];
            map[1, 2] = map[22, 0] = map[0, 22] = true;
            var flat = map.arrayTrans_bom();
            Assert.Equal(StageParameter.xLength * StageParameter.yLength, flat.Length);
            // The flat index is x · yLength + y, so (0, 22) lands at 22, (1, 2) at yLength + 2 and
            // (22, 0) at 22 · yLength, in ascending order.
            Assert.Equal(new[] { 22, 1 * StageParameter.yLength + 2, 22 * StageParameter.yLength }, Enumerable.Range(0, flat.Length).Where(i => flat[i]));
            var back = flat.secondTransform_bom();
            Assert.All(Cells.All, p => Assert.Equal(map[p.x, p.y], back[p.x, p.y]));
        }

        /// <summary>
        /// GameScene with a hand-made layout: a bomb wall on x = 5 with a hole at (5, 10), so the
        /// right side is reached from the left only through number cells, and a lone bomb at (15, 15).
        /// </summary>
        StageGameCounter Counter()
        {
            Open();
            Run("load GameScene");
            var map = new bool[StageParameter.xLength, StageParameter.yLength];
            for (int y = 0; y < StageParameter.yLength; y++) map[5, y] = y != 10;
            map[15, 15] = true;
            // The flattened map replaces the generated stage before the counter is used.
            Find<StageValueControl>().StageSet(map.arrayTrans_bom(), 0);
            return Find<StageGameCounter>();
        }

        [Fact]
        public void ZeroCellFloodsToTheBorderingNumbersAndStopsThere()
        {
            var open = Counter().getOpencells(new V(0, 0), new V[0]);
            // Column 4 touches the wall, so its cells are numbers. They open but do not pass the
            // flood, which therefore never reaches the hole at (5, 10).
            Assert.Equal(Cells.All.Where(p => p.x <= 4).ToHashSet(), open.ToHashSet());
            Assert.Equal(open.Length, open.Distinct().Count());
        }

        // A number cell opens only itself; a lone bomb (number 0) does not flood. The tapped bomb
        // itself comes back (callers check for bombs first), so only the spread is asserted.
        [Theory]
        [InlineData(4, 3, true)]
        [InlineData(15, 15, false)]
        public void NumberOrBombCellDoesNotSpread(int x, int y, bool opensItself)
        {
            var open = Counter().getOpencells(new V(x, y), new V[0]);
            // (4, 3) sits next to the wall column, so its number is positive.
            Assert.DoesNotContain(open, p => p != new V(x, y));
            if (opensItself) Assert.Single(open);
        }

        [Fact]
        public void ExcludedCellsNeitherOpenNorPassTheFlood()
        {
            var counter = Counter();
            var border = Cells.All.Where(p => p.x == 2).ToArray();
            // Excluding column 2 stops the flood at column 1, and the excluded cells are not
            // returned either.
            Assert.Equal(Cells.All.Where(p => p.x <= 1).ToHashSet(), counter.getOpencells(new V(0, 0), border).ToHashSet());
            // Excluding the starting cell itself opens nothing at all.
            Assert.Empty(counter.getOpencells(new V(0, 0), new[] { new V(0, 0) }));
        }
    }
}
