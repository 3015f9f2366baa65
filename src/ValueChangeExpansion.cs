/*
 * Converts bomb maps between a 2D grid and a flat array. The flat order walks the first index on
 * the outside and the second on the inside, and the reverse conversion uses the stage size from
 * StageParameter.
 */
using StageControl;
using UnityEngine;
using Realtime;

public static class ValueChangeExpansion
{
    /// <summary>
    /// 多次元配列を1次元変換する。左上から配置されてるものとする
    /// </summary>
    public static bool[] arrayTrans_bom(this bool[,] array)
    {
        bool[] newArray = new bool[] { };
        var upper = array.GetUpperBound(0);
        var upperLenght = array.GetUpperBound(1);

        // For a 2x3 input the result is a00, a01, a02, a10, a11, a12. The output grows by one
        // copied element per cell, and an empty grid gives an empty array.
        for (int i = array.GetLowerBound(0); i <= upper; i++)
        {
            for (int j = array.GetLowerBound(1); j <= upperLenght; j++)
            {
                bool[] newArray_copy = new bool[newArray.Length + 1];
                System.Array.Copy(newArray, newArray_copy, newArray.Length);
                newArray_copy[newArray.Length] = array[i, j];
                newArray = newArray_copy;
            }
        }
        return newArray;
    }
    /// <summary>
    /// The input must hold at least xLength times yLength values, or the read throws
    /// IndexOutOfRangeException; extra values are ignored.
    /// </summary>
    public static bool[,] secondTransform_bom(this bool[] array)
    {
        var xLeng = StageParameter.xLength;
        var yLeng = StageParameter.yLength;

        bool[,] newBoolAry = new bool[xLeng, yLeng];

        int index = 0;
        for (int x = 0; x < xLeng; x++)
        {
            for (int y = 0; y < yLeng; y++)
            {
                // index equals x*yLength+y. With yLength 5, cell (1,2) reads index 7.
                newBoolAry[x, y] = array[index];
                index++;
            }
        }

        return newBoolAry;
    }
}
