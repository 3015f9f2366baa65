/*
 * Holds a minesweeper-like board, with bomb flags and neighbour counts, and drives its viewers.
 * TouchMath provides the grid geometry that both the board and the territory split use.
 * StageValueDatas places bombs randomly away from excluded cells, or takes them as given, then
 * derives each cell's count of adjacent bombs. StageViewManager waits for StageValueControl: it
 * first lays out every bomb and number, then on each bomb update passes the current arrays to the
 * viewers. TouchMath bounds every query by Realtime.StageParameter sizes and reuses static lists
 * and arrays, so results that are lists or arrays are overwritten by the next call.
 */
using System.Linq;
using Realtime;
using UniRx;
using UnityEngine;

namespace StageControl
{
    public class StageValueDatas
    {
        public int xlen { get; private set; }
        public int ylen { get; private set; }
        public bool[,] BomPos { get; private set; }

        //マスの表示の数字情報
        private int[,] numbers ;
        /// <summary>
        /// Allocated lazily at xlen by ylen on first read, so SetNumber's first pass through this
        /// getter creates the array.
        /// </summary>
        public int[,] Numbers
        {
            get
            {
                if (numbers == null)
                { numbers = new int[xlen, ylen]; }
                return numbers;

            }
            private set { numbers = value; }
        }
        /// <summary>
        /// Randomly places bomCoun bombs, keeping them off the cells in WithOutPos and those cells'
        /// neighbours, then computes the numbers.
        /// </summary>
        public StageValueDatas(int x, int y, int bomCoun, Vector2Int[] WithOutPos)
        {
            xlen = x;
            ylen = y;
            BomPos = bomDecide(x, y, bomCoun, WithOutPos);
            SetNumber();
        }
        /// <summary>
        /// Uses the given bomb array as it is, then derives the numbers from it.
        /// </summary>
        public StageValueDatas(int x, int y, bool[,] bomPos)
        {
            xlen = x;
            ylen = y;
            BomPos = bomPos;
            SetNumber();
        }
        //除外位置とその八マスを避けてボムの位置を決定します
        private bool[,] bomDecide(int x, int y, int bomCoun, Vector2Int[] WithOutPos)
        {
            var withOutList = new System.Collections.Generic.List<Vector2Int>();
            withOutList.AddRange(WithOutPos);

            // Adds the up-to-eight neighbours of each excluded cell, so a starting cell and its
            // whole 3x3 area stay free of bombs.
            for (int i = 0; i < WithOutPos.GetLength(0); i++)
            {
                withOutList.AddRange(TouchMath.AroundPos(WithOutPos[i]));
            }

            var BomPosData = new bool[x, y];

            int placedCount = 0;
            // Draws random cells and retries when the cell already has a bomb or is excluded; the
            // loop ends only after bomCoun bombs are placed.
            while (placedCount < bomCoun)
            {
                // UnityEngine.Random.Range with ints excludes the upper bound, so cellX is in
                // 0..x-1.
                var cellX = Random.Range(0, x);
                var cellY = Random.Range(0, y);
                if (!BomPosData[cellX, cellY] &&
                 !withOutList.Any(witOut => witOut == new Vector2Int(cellX, cellY))
                )
                {
                    BomPosData[cellX, cellY] = true;
                    placedCount += 1;
                }
            }
            return BomPosData;
        }
        //マスの表示の数字情報を生成, 再設定
        //ボムの表示情報をもとに生成
        public void SetNumber()
        {
            // Zeroing first lets SetNumber be called again after BomPos changes without counts
            // piling up.
            for (int x = 0; x < Numbers.GetLength(0); x++)
            {
                for (int y = 0; y < Numbers.GetLength(1); y++)
                {
                    Numbers[x, y] = 0;
                }
            }
            for (int x = 0; x < xlen; x++)
            {
                for (int y = 0; y < ylen; y++)
                {
                    // A bomb adds 1 to each of its in-bounds neighbours but not to its own cell.
                    // Example: a single bomb at a corner raises three cells to 1.
                    if (BomPos[x, y])
                    {
                        foreach (var p in TouchMath.AroundPos(new Vector2Int(x, y)))
                        {
                            //ボムのまわりの八方向にカウントする
                            numbers[p.x, p.y] += 1;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Reused storage: each call clears and refills it, so a list returned earlier changes
        /// under its holder.
        /// </summary>
        System.Collections.Generic.List<Vector2Int> getBomPosesList_result = new System.Collections.Generic.List<Vector2Int>(512);

        /// <summary>
        /// Returns bomb cells in x-major order, scanning x then y.
        /// </summary>
        public System.Collections.Generic.List<Vector2Int> getBomPosesList()
        {

            var bomPosList = getBomPosesList_result;
            bomPosList.Clear();


            for (int x = 0; x < BomPos.GetLength(0); x++)
            {
                for (int j = 0; j < BomPos.GetLength(1); j++)
                {
                    if (BomPos[x, j])
                    {
                        bomPosList.Add(new Vector2Int(x,j));
                    }
                }
            }
            return bomPosList;
        }
    }
    public class StageViewManager : MonoBehaviour
    {
        [SerializeField] StageValueControl stageValueControl;
        [SerializeField] GameObject StageViewerObj;
        IBomViewer bomViewer;
        INumberView numViewer;
        void Start()
        {
            bomViewer = StageViewerObj.GetComponent<IBomViewer>();
            numViewer = StageViewerObj.GetComponent<INumberView>();
            // A full layout is drawn once StageValueControl reports that bombs are set.
            stageValueControl.BomSetComp
            .Subscribe(_ => StageInit())
            .AddTo(this);

            stageValueControl.UpdateBomPosEvent
            .Subscribe(updateBomPos =>
            {
                // Reads the data current at event time rather than data cached at Start.
                var valueData = stageValueControl.StageValueDatas;
                bomViewer.UpdateAllBoms(valueData.BomPos);
                numViewer.UpdateNumber(updateBomPos,valueData.Numbers,valueData.BomPos);
            })
            .AddTo(this);

        }

         void StageInit()
        {
            bomViewer.BomsSet(stageValueControl.StageValueDatas.BomPos);
            numViewer.NumbersSet(stageValueControl.StageValueDatas.BomPos,stageValueControl.StageValueDatas.Numbers);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
    public static class TouchMath
    {
        static System.Collections.Generic.List<Vector2Int> neighborPos_pool = new System.Collections.Generic.List<Vector2Int>();
        /// <summary>
        /// Returns a copy of the shared neighbour list, which callers can keep safely.
        /// </summary>
        public static Vector2Int[] AroundPos(Vector2Int pos)
        {
            return AroundPosToList(pos).ToArray();
        }
        /// <summary>
        /// Returns up to eight neighbours of pos inside the stage. Four orthogonal neighbours come
        /// first, then the diagonals. Corners get 3, edges 5 and inner cells 8. The returned list
        /// is shared and cleared on the next call.
        /// </summary>
        public static System.Collections.Generic.List<Vector2Int> AroundPosToList(Vector2Int pos)
        {

            neighborPos_pool.Clear();
            var around = neighborPos_pool;
            var x = pos.x;
            var y = pos.y;
            // Bounds come from StageParameter, not from any array passed by the caller.
            var nowX = Realtime.StageParameter.xLength;
            var nowY = Realtime.StageParameter.yLength;
            if (x != nowX - 1)
            { around.Add(new Vector2Int(x + 1, y)); }
            if (x != 0)
            { around.Add(new Vector2Int(x - 1, y)); }
            if (y != nowY - 1)
            { around.Add(new Vector2Int(x, y + 1)); }
            if (y != 0)
            { around.Add(new Vector2Int(x, y - 1)); }
            if (y != nowY - 1 && x != nowX - 1)
            { around.Add(new Vector2Int(x + 1, y + 1)); }
            if (y != 0 && x != nowX - 1)
            { around.Add(new Vector2Int(x + 1, y - 1)); }
            if (y != nowY - 1 && x != 0)
            { around.Add(new Vector2Int(x - 1, y + 1)); }
            if (y != 0 && x != 0)
            { around.Add(new Vector2Int(x - 1, y - 1)); }

            return around;
        }

        static System.Collections.Generic.List<Vector2Int> AroundPos_VecAndHori_pool = new System.Collections.Generic.List<Vector2Int>();
        /// <summary>
        /// Orthogonal neighbours only, up to four, clipped to the stage, returned as a fresh array.
        /// </summary>
        public static Vector2Int[] AroundPos_VecAndHori(Vector2Int pos)
        {

            AroundPos_VecAndHori_pool.Clear();
            var around = AroundPos_VecAndHori_pool;
            var nowX = Realtime.StageParameter.xLength;
            var nowY = Realtime.StageParameter.yLength;
            var x = pos.x;
            var y = pos.y;
            if (x != nowX - 1)
            { around.Add(new Vector2Int(x + 1, y)); }
            if (x != 0)
            { around.Add(new Vector2Int(x - 1, y)); }
            if (y != 0)
            { around.Add(new Vector2Int(x, y - 1)); }
            if (y != nowY - 1)
            { around.Add(new Vector2Int(x, y + 1)); }

            return around.ToArray();
        }
        /// <summary>
        /// True when pos lies within 0..xLength-1 and 0..yLength-1.
        /// </summary>
        public static bool therePos(Vector2Int pos)
        {
            var nowX = Realtime.StageParameter.xLength;
            var nowY = Realtime.StageParameter.yLength;
            if (pos.x <= nowX - 1 && 0 <= pos.x &&
            pos.y <= nowY - 1 && 0 <= pos.y)
            { return true; }
            return false;
        }
        /// <summary>
        /// Sized once from StageParameter when the class is first used; every pluralPosToTerrirory
        /// call returns this same array.
        /// </summary>
        static readonly int[,] resultTerri_pool = new int[Realtime.StageParameter.xLength, Realtime.StageParameter.yLength];
        static System.Collections.Generic.List<Vector2Int> borderPos_pool = new System.Collections.Generic.List<Vector2Int>();
        static System.Collections.Generic.List<Vector2Int> setPoses_pool = new System.Collections.Generic.List<Vector2Int>();
        //複数の位置から拡張的領域割LOOP
        public static int[,] pluralPosToTerrirory(Vector2Int[] pos)
        {
            int[,] resultTerri = resultTerri_pool;
            for (int i_x = 0; i_x < resultTerri.GetLength(0); i_x++)
            {
                for (int i_y = 0; i_y < resultTerri.GetLength(1); i_y++)
                {
                    // -1 marks a free cell; it also remains the final value for tied cells.
                    resultTerri[i_x, i_y] = -1;
                }
            }
            // Twice the larger side exceeds the largest Manhattan distance on the board, which is
            // (xLength-1)+(yLength-1), so every cell gets reached.
            int AroundDistance = 2 * (StageParameter.xLength <= Realtime.StageParameter.yLength ? StageParameter.yLength : StageParameter.xLength);
            borderPos_pool.Clear();
            var borderPos = borderPos_pool;
            for (int depth = 0; depth <= AroundDistance; depth += 1)
            {
                // Depth 0 gives just the seed cell itself; depth d gives the 4*d cells at distance
                // exactly d.
                var ring = emissionMass_Around(depth);
                setPoses_pool.Clear();
                var setPoses = setPoses_pool;
                for (int i = 0; i < pos.Length; i++)
                {

                    for (int j = 0; j < ring.Length; j += 1)
                    {
                        //データ内であるかのチェックも含んでいる
                        Vector2Int cell = pos[i] + ring[j];

                        // Border cells are skipped for good, so later seeds at the same depth
                        // cannot claim them.
                        if (therePos(cell) && borderPos.IndexOf(cell) == -1)
                        {
                            // A cell claimed at an earlier depth keeps its owner, because the
                            // nearest seed wins.
                            if (resultTerri[cell.x, cell.y] == -1)
                            {
                                setPoses.Add(cell);
                                resultTerri[cell.x, cell.y] = i;
                            }
                            else if (setPoses.IndexOf(cell) != -1)
                            {
                                borderPos.Add(cell);
                                resultTerri[cell.x, cell.y] = -1;
                            }
                        }
                    }
                }
            }
            return resultTerri;

        }

        static System.Collections.Generic.List<Vector2Int> result_emissionMass = new System.Collections.Generic.List<Vector2Int>(256);
        /// <summary>
        /// Returns the filled diamond of offsets whose Manhattan distance is below size, shared
        /// with no caller. Example: size 2 gives (0,0),(0,1),(1,0),(0,-1),(-1,0), and size 1 or
        /// less gives only (0,0).
        /// </summary>
        public static Vector2Int[] emissionMass(int size)
        {

            result_emissionMass.Clear();
            var masstemp = result_emissionMass;
            masstemp.Add(new Vector2Int(0, 0));
            for (int n = 1; n < size; n++)
            {
                // Each ring starts at its top point and walks clockwise in diagonal steps:
                // down-right, down-left, up-left, then up-right.
                masstemp.Add(new Vector2Int(0, n));
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        // The last step of the last side would land back on the ring's start, so
                        // it is skipped.
                        if (i == 3 && j == n - 1)
                        {
                            break;
                        }
                        switch (i)
                        {

                            case 0:
                                masstemp.Add(Vector2Int.right + Vector2Int.down + masstemp[masstemp.Count - 1]);
                                break;
                            case 1:
                                masstemp.Add(Vector2Int.left + Vector2Int.down + masstemp[masstemp.Count - 1]);
                                break;
                            case 2:
                                masstemp.Add(Vector2Int.left + Vector2Int.up + masstemp[masstemp.Count - 1]);
                                break;
                            case 3:
                                masstemp.Add(Vector2Int.right + Vector2Int.up + masstemp[masstemp.Count - 1]);
                                break;
                        }
                    }
                }
            }
            return masstemp.ToArray();
        }
        static System.Collections.Generic.List<Vector2Int> result_emissionMass_Around = new System.Collections.Generic.List<Vector2Int>(256);
        /// <summary>
        /// Returns just the ring of offsets at Manhattan distance size, 4*size cells, in the same
        /// clockwise order as emissionMass. Example: size 1 gives (0,1),(1,0),(0,-1),(-1,0). Size 0
        /// gives only (0,0).
        /// </summary>
        public static Vector2Int[] emissionMass_Around(int size)
        {


            result_emissionMass_Around.Clear();
            var masstemp = result_emissionMass_Around;
            masstemp.Add(new Vector2Int(0, size));

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    if (i == 3 && j == size - 1)
                    {
                        break;
                    }
                    switch (i)
                    {

                        case 0:
                            masstemp.Add(Vector2Int.right + Vector2Int.down + masstemp[masstemp.Count - 1]);
                            break;
                        case 1:
                            masstemp.Add(Vector2Int.left + Vector2Int.down + masstemp[masstemp.Count - 1]);
                            break;
                        case 2:
                            masstemp.Add(Vector2Int.left + Vector2Int.up + masstemp[masstemp.Count - 1]);
                            break;
                        case 3:
                            masstemp.Add(Vector2Int.right + Vector2Int.up + masstemp[masstemp.Count - 1]);
                            break;
                    }
                }
            }
            return masstemp.ToArray();
        }
        static System.Collections.Generic.List<Vector2Int> emissionMss_Around_result = new System.Collections.Generic.List<Vector2Int>(32);
        /// <summary>
        /// The ring around pos in absolute cells, with cells outside the stage dropped.
        /// </summary>
        public static Vector2Int[] emissionMass_Around(Vector2Int pos, int size)
        {
            emissionMss_Around_result.Clear();
            var result = emissionMss_Around_result;
            foreach (var p in emissionMass_Around(size))
            {
                var cell = p + pos;
                if (therePos(cell))
                {
                    result.Add(cell);
                }

            }
            return result.ToArray();
        }


    }
}
