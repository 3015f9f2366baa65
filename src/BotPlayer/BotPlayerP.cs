/*
 * Drives one computer player on the territory grid. After the start signal, a timer ticks every
 * speed seconds and keeps the current target while it is unowned and reachable. Otherwise it
 * searches outward ring by ring for an unowned, bomb-free cell next to the bot's territory with no
 * other character close by. GetEmissionPath finds routes by growing paths over the bot's own
 * unoccupied cells, keeping the shortest path to each cell. Each tick emits only the first step of
 * the route through MoveArrow.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Character;
using UniRx;
using System.Linq;
using Realtime;
using StageControl;

namespace BotPlayer
{
    public class BotPlayerP
    {
        private TerritoryManager territoryMana;

        private PlayerM[,] territoryInfo;

        public IObservable<Vector2Int> MoveArrow
        {
            get { return moveArrow; }
        }

        public PlayerM myPlayerM { get; private set; }

        //キャラが侵入可能な位置
        private bool[,] canMovePos
        {
            // Rebuilt on each read: true only for cells this bot owns (by Id) with no character on
            // them, the bot's own cell included. The tick reads it once and passes the result on.
            get
            {
                bool[,] posInfo = new bool[territoryInfo.GetLength(0), territoryInfo.GetLength(1)];
                for (int x = 0; x < territoryInfo.GetLength(0); x++)
                {
                    for (int y = 0; y < territoryInfo.GetLength(1); y++)
                    {
                        var owner = territoryInfo[x, y];

                        //自分の陣地且つキャラがいない場所
                        if (owner != null && owner.Id == myPlayerM.Id && !Singleton_PunCallBacks<CharactersPosManager>.I.nowCharaPos.Values.Any(pos => pos == new Vector2Int(x, y)))
                        {
                            posInfo[x, y] = true;
                        }
                    }
                }
                return posInfo;
            }
        }

        /// <summary> 爆破候補地からこの距離(二乗)以内に他のキャラがいる場合は候補から外す </summary>
        private int nearCantCaharacterDistance = 10;
        private Subject<Vector2Int> moveArrow = new Subject<Vector2Int>();

        /// <summary>
        /// Limit for the ring search: twice the longer stage side, so a 10 by 15 stage tries radii
        /// 1 to 29.
        /// </summary>
        private int maxCount = 2 * (StageParameter.xLength <= StageParameter.yLength ? StageParameter.yLength : StageParameter.xLength);

        /// <summary>
        /// Start cell first, target last. It begins with two entries so nowPath[1] and the last
        /// entry exist before any search, with (0,0) as the first goal.
        /// </summary>
        private Vector2Int[] nowPath = new Vector2Int[] { Vector2Int.zero, Vector2Int.zero };

        /// <summary>
        /// Shared by every GetEmissionPath call and cleared at its start. Each cell maps to the
        /// shortest known path from the start to it, both ends included.
        /// </summary>
        private Dictionary<Vector2Int, List<Vector2Int>> pathList = new Dictionary<Vector2Int, List<Vector2Int>>();
        private List<Vector2Int> startPosPool = new List<Vector2Int>();

        public BotPlayerP(List<Vector2Int>[] candidatePosPool, TerritoryManager territoryMana, CharactersPosManager charaMana, PlayersManager playerMana, StageValueControl stageValueMana, StartSignal startSignal, int id, float speed)
        {
            this.territoryMana = territoryMana;
            this.territoryInfo = territoryMana.territoryPlayerDate;
            this.myPlayerM = playerMana.GetPlayerbyId(id);

            // speed is in seconds, so 0.5 ticks every 500 ms; ticks before the start signal are
            // dropped.
            disposable_moveBot = Observable.Interval(TimeSpan.FromMilliseconds(speed * 1000)).Where(_ => startSignal.Started).Subscribe(_ =>
            {
                Vector2Int startPos = charaMana.nowCharaPos[id];

                //エラー回避
                Vector2Int goalPos = nowPath[nowPath.Length - 1];
                // Any owner on the goal cell, this bot included, means a new target is needed, and
                // so does standing on it (a blast can free the cell under the bot).
                PlayerM player = territoryInfo[goalPos.x, goalPos.y];

                var ableMovePos = canMovePos;

                var path = GetEmissionPath(startPos, nowPath[nowPath.Length - 1], ableMovePos);
                // A null path means the goal can no longer be reached over walkable cells, which
                // also forces a new target.
                if (path == null || player != null || goalPos == startPos)
                {
                    bool found = false;

                    // Ring r holds cells at distance r from the bot. The search stops at the first
                    // ring with a reachable candidate. Ring 0, the bot's own cell, can't be bumped.
                    for (int r = 1; r < maxCount; r++) //爆発候補地を決める ここは無限ループの可能性のため検索on/offが必要
                    {
                        if (found)
                        {
                            break;
                        }

                        //1周するごとにボムの位置候補を変える
                        Vector2Int[] ring = TouchMath.emissionMass_Around(charaMana.nowCharaPos[id], r);
                        for (int k = 0; k < ring.Length; k++)
                        {
                            Vector2Int candidate = ring[k];

                            // True when the cell is unowned: a bump claims only unowned cells.
                            var unowned = territoryInfo[candidate.x, candidate.y] == null;
                            // A character offset by (3,1) has squared distance 10 and rules the
                            // candidate out; one at (3,2) gives 13 and does not. The bot's own
                            // entry is skipped by its key.
                            if (!stageValueMana.StageValueDatas.BomPos[candidate.x, candidate.y] && unowned && !Singleton_PunCallBacks<CharactersPosManager>.I.nowCharaPos.Any(pos => pos.Key != id && (pos.Value - candidate).sqrMagnitude <= nearCantCaharacterDistance)) //爆破候補地にキャラとボムがいない
                            {
                                if (TouchMath.AroundPos_VecAndHori(candidate).Any(pos => territoryInfo[pos.x, pos.y] == myPlayerM))
                                {
                                    // The first reachable candidate wins. If no ring yields one,
                                    // nowPath keeps its previous value.
                                    var nextpath = GetEmissionPath(startPos, candidate, ableMovePos);
                                    if (nextpath != null)
                                    {
                                        found = true;

                                        nowPath = nextpath;

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    nowPath = path;
                }

                // Only the offset to the next cell is emitted; the route is checked again on the
                // next tick.
                moveArrow.OnNext(nowPath[1] - startPos);
            }).AddTo(territoryMana);

            // Returns a new array from startPos to target, both included, or null. The target may
            // be entered even when it is not walkable, which lets a path end on an unowned cell.
            Vector2Int[] GetEmissionPath(Vector2Int startPos, Vector2Int target, bool[,] ableMovePos)
            {
                //発生地点削除
                pathList.Clear();
                startPosPool.Clear();
                startPosPool.Add(startPos);
                pathList.Add(startPos, startPosPool);

                while (!pathList.ContainsKey(target))
                {
                    // Any stops at the first path that grows, so pathList is never enumerated
                    // after TryPathList adds to it; each round starts a fresh enumeration.
                    if (!pathList.Values.Any(result => TryPathList(result)))
                    {
                        break;
                    }
                }

                //targetまでの経路を配列で返す
                Vector2Int[] GetPath()
                {
                    if (pathList.TryGetValue(target, out var tryValue))
                    {
                        return pathList[target].ToArray();
                    }

                    return null;
                }

                //経路を1マス延ばす
                bool TryPathList(List<Vector2Int> tryPath)
                {
                    var pathLength = tryPath.Count;//現在の経路の長さ

                    bool succeed = false;
                    //方向転換に使う候補地
                    //キャラが侵入不可地点は絶対除外
                    foreach (var aroundPos in TouchMath.AroundPos_VecAndHori(tryPath[pathLength - 1]))
                    {
                        //mapの範囲内 && 侵入不能な位置ではない
                        if ((TouchMath.therePos(aroundPos) && ableMovePos[aroundPos.x, aroundPos.y]) || (aroundPos == target))
                        {
                            // Slot Count-1 is the free one, because the start path is not taken
                            // from the pool and each added entry takes the next slot. The pool
                            // grows by 1024 when Count passes its length: length 4 with Count 5
                            // gives 1028.
                            if (pathList.Count > candidatePosPool.Length)
                            {
                                //足りなくなったらプールを動的に増やす
                                var newArray = new List<Vector2Int>[candidatePosPool.Length + 1024];
                                candidatePosPool.CopyTo(newArray, 0);
                                for (int i = candidatePosPool.Length; i < newArray.Length; i++)
                                {
                                    newArray[i] = new List<Vector2Int>();
                                }
                                candidatePosPool = newArray;
                            }
                            var newPath = candidatePosPool[pathList.Count - 1];//pathListがvalueになる
                            newPath.Clear();

                            newPath.AddRange(tryPath);
                            // Only a strictly shorter path replaces a stored one: a current path
                            // of 4 cells plus this step (5) beats a stored path of 6. Equal
                            // lengths keep the old path, so the search can end.
                            if (pathList.TryGetValue(aroundPos, out var storedPath))//次の移動候補地が存在済み子の歩数かより小さいなら更新する
                            {
                                //近い場合は更新
                                if (pathLength + 1 < storedPath.Count)
                                {
                                    newPath.Add(aroundPos);
                                    // Copied into the stored list: slot Count-1 must stay free.
                                    storedPath.Clear();
                                    storedPath.AddRange(newPath);
                                    succeed = true;
                                }
                            }
                            else //未発生地点 →候補リストに追加
                            {
                                newPath.Add(aroundPos);

                                pathList.Add(aroundPos, newPath);
                                succeed = true;
                            }

                        }
                    }

                    return succeed;
                }

                return GetPath();
            }
        }

        public IDisposable disposable_moveBot { get; set; }
    }
}
