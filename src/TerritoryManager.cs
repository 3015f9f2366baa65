/*
 * Keeps the owner of every stage cell and changes it at game start and each time PosOnlineManager
 * reports a tapped cell. Every update empties beforePlayerDataDff, records each reassigned cell
 * through SetOwner, then fires TerritoryUpdate. A bumped bomb cell also raises StepBom, and
 * MyStepBom when the local player set it off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Character;
using Realtime;
using StageControl;
using UniRx;
using UnityEngine;

/// <summary>
/// 各マスの陣地(持ち主)を持つ。ゲーム開始時にスタート位置から開くマスを配り、
/// キャラクターが自分の陣地でないマスにぶつかるたびに広げる(爆弾なら吹き飛ばす)。
/// </summary>
public class TerritoryManager : Singleton<TerritoryManager>
{
    [SerializeField] private StageGameCounter stageGameCounter;
    [SerializeField] private StageValueControl stageValueControl;
    [SerializeField] private SendTapPosition sendTapPosition;
    [SerializeField] private StartSignal startSignal;

    //各マスの持ち主 いなければnull 作り直さずに中身だけ変える
    public PlayerM[,] territoryPlayerDate { get; } = new PlayerM[StageParameter.xLength, StageParameter.yLength];

    //前回の更新で持ち主が変わったマス
    public List<Vector2Int> beforePlayerDataDff { get; } = new List<Vector2Int>();

    private Subject<Unit> territoryUpdate = new Subject<Unit>();
    public IObservable<Unit> TerritoryUpdate => territoryUpdate;

    //爆弾を踏んだマス
    private Subject<Vector2Int> stepBom = new Subject<Vector2Int>();
    public IObservable<Vector2Int> StepBom => stepBom;
    private Subject<Vector2Int> myStepBom = new Subject<Vector2Int>();
    public IObservable<Vector2Int> MyStepBom => myStepBom;

    void Start()
    {
        startSignal.GameStart.Subscribe(_ => StartTerritory()).AddTo(this);
        sendTapPosition.posManager.NewposUpdate.Subscribe(BumpCell).AddTo(this);
    }

    //前回の更新で自分のものになったマスの数
    public int GetBeforeGetMyCellNum()
    {
        // Counts the cells changed by the last update that the local player now owns; cells a
        // blast left empty never count. Example: an update giving 5 cells to me and 2 to another
        // player returns 5.
        var myId = PlayersManager.I.GetMyPlayerM.Id;
        return beforePlayerDataDff.Count(p => territoryPlayerDate[p.x, p.y] != null && territoryPlayerDate[p.x, p.y].Id == myId);
    }

    //スタート位置から開くマスを配る 複数から開くマスは一番近いスタートのもの(同じ距離なら誰のものでもない)
    void StartTerritory()
    {
        var players = PlayersManager.I.PlayerList.ToArray();
        var opens = players.Select(p => stageGameCounter.getOpencells(p.StartPos, new Vector2Int[0])).ToArray();
        // This grid is built from the same player array, so its values match index i in the loop
        // below.
        var nearest = TouchMath.pluralPosToTerrirory(players.Select(p => p.StartPos).ToArray());
        beforePlayerDataDff.Clear();
        for (int i = 0; i < players.Length; i++)
        {
            foreach (var pos in opens[i])
            {
                // A cell opened by only one start goes to that player, and an overlapped cell goes
                // only to the player that nearest names. So SetOwner sets each cell at most once,
                // and cells that no start opens keep their current owner.
                if (opens.Count(o => o.Contains(pos)) == 1 || nearest[pos.x, pos.y] == i)
                {
                    SetOwner(pos, players[i]);
                }
            }
        }
        territoryUpdate.OnNext(Unit.Default);
    }

    //キャラクターが自分の陣地でないマスにぶつかった
    void BumpCell(Vector2Int pos)
    {
        var player = sendTapPosition.posManager.getPlayerM(new int[] { pos.x, pos.y });
        // Emptied first so that the diff lists only this bump's cells.
        beforePlayerDataDff.Clear();
        if (stageValueControl.StageValueDatas.BomPos[pos.x, pos.y])
        {
            stepBom.OnNext(pos);
            if (player.Id == PlayersManager.I.GetMyPlayerM.Id) myStepBom.OnNext(pos);
            //周りは誰のものでもなくなる
            foreach (var diff in TouchMath.emissionMass(StageParameter.stepBomEmissionSize))
            {
                var p = pos + diff;
                // Off-stage cells and unowned cells are skipped, so the diff holds only cells
                // whose owner actually changed.
                if (TouchMath.therePos(p) && territoryPlayerDate[p.x, p.y] != null) SetOwner(p, null);
            }
            stageValueControl.RemoveBom(pos);
            Singleton_PunCallBacks<CharactersPosManager>.I.StepOnBom(player.Id, pos);
        }
        else
        {
            //誰かの陣地のマスは開かない
            var owned = new List<Vector2Int>();
            // Every owned cell, including the bumping player's own, joins the blocker list.
            for (int x = 0; x < territoryPlayerDate.GetLength(0); x++)
            {
                for (int y = 0; y < territoryPlayerDate.GetLength(1); y++)
                {
                    if (territoryPlayerDate[x, y] != null) owned.Add(new Vector2Int(x, y));
                }
            }
            foreach (var p in stageGameCounter.getOpencells(pos, owned.ToArray()))
            {
                SetOwner(p, player);
            }
        }
        // Fires after both branches, even when no owner changed.
        territoryUpdate.OnNext(Unit.Default);
    }

    void SetOwner(Vector2Int pos, PlayerM player)
    {
        territoryPlayerDate[pos.x, pos.y] = player;
        beforePlayerDataDff.Add(pos);
    }
}
