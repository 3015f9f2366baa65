/*
 * Contracts between stage logic and its views: one side adds a bomb at a cell and reports each
 * cell whose bomb changed, while the views draw bombs, numbers and flags from whole grids, and the
 * number update is also given the cell that changed.
 */
using System;
using UnityEngine;

namespace StageControl
{
    //爆弾を増やす
    public interface IBomStageControler
    {
        void AddBom(Vector2Int pos);
    }

    //爆弾が変わったマスの通知
    public interface IStageBomDataProvider
    {
        IObservable<Vector2Int> UpdateBomPosEvent { get; }
    }

    //爆弾の表示
    public interface IBomViewer
    {
        void BomsSet(bool[,] bomPos);
        void UpdateAllBoms(bool[,] bomPos);
    }

    //数字の表示
    public interface INumberView
    {
        void NumbersSet(bool[,] bomPos, int[,] Numbers);
        void UpdateNumber(Vector2Int updateBompos, int[,] numbers, bool[,] bomPos);
    }

    //旗の表示
    public interface IflagView
    {
        void SetFlag(Vector2Int setPos);
        void CloseFlagAll();
    }
}
