/*
 * Works out which cells open when one cell is revealed, using the stage's bomb map and neighbour
 * counts. The opened cell is added unless it is listed in withOutBorder. If it has a count of zero
 * and no bomb, a recursive fill spreads through neighbours from TouchMath.AroundPos, adding each
 * non-bomb neighbour and recursing further from neighbours that also count zero. Results are built
 * in a reused list and returned as an array.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using StageControl;

public class StageGameCounter : MonoBehaviour
{
    [SerializeField] StageValueControl stageValueMana;
    [SerializeField] TerritoryManager territoryMana;
    StageValueDatas initialData;
    StageValueDatas InitialData
    {
        get
        {
            // Reads the stage data once on first access and caches it for later calls.
            if (initialData == null) initialData = stageValueMana. StageValueDatas;
            return initialData;
        }
    }

    public Vector2Int[] getOpencells(Vector2Int openPos, Vector2Int[] withOutBorder)
    {
        var (x, y) = (openPos.x, openPos.y);
        // The list is shared between calls, so it is cleared first; ToArray returns a separate
        // copy, so callers keep their result after the next call.
        OpenList_pool.Clear();
        var OpenList = OpenList_pool;

       

        if (!withOutBorder.Any(p => p == openPos))
        {
            OpenList.Add(openPos);

                

            // Only a zero-count, non-bomb cell spreads; a numbered cell opens alone.
            if (InitialData.Numbers[x, y] == 0 && !InitialData.BomPos[x, y])
            {
                OpenAround(openPos);
            }



           
        }
        return OpenList.ToArray();




        void OpenAround(Vector2Int pos)
        {
            var around = TouchMath.AroundPos(pos);

            for (int i = 0; i < around.Length; i++)
            {
                // Skipping cells already in the list stops the recursion from revisiting opened
                // cells, and withOutBorder cells are never opened or spread through.
                if (!OpenList.Any(oPos => oPos == around[i]))
                {
                    if (!withOutBorder.Any(borderPos => borderPos == around[i]))
                    {
                        if (!InitialData.BomPos[around[i].x, around[i].y])
                        {
                            OpenList.Add(around[i]);
                        }
                        if (InitialData.Numbers[around[i].x, around[i].y] == 0) OpenAround(around[i]);
                    }
                }
            }
        }


    }
    List<Vector2Int> OpenList_pool = new List<Vector2Int>();
}
