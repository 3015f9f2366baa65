/*
 * Ends the game for the local player in one of three ways, each of which sets GameFinished and
 * fires GameFinishEvent at once: the player has no way left to expand, its territory has not grown
 * over a whole interval, or it retires. territoryGrew is shared state. The territory-update
 * handler sets it, and the interval tick reads it and resets it.
 */
using System;
using System.Linq;

using UniRx;

using UnityEngine;
using StageControl;
using Photon.Pun;
using Realtime;
using Cysharp.Threading.Tasks;
using DG.Tweening;

namespace Game.Finish
{
    public class GameFinishJudge : MonoBehaviour, IFinishEventProvider
    {
        [SerializeField] private TerritoryManager territoryMana;
        [SerializeField] private StageValueControl stageValueCont;
        [SerializeField] private StartSignal startSignal;
        /// <summary>
        /// Length of the growth-check interval in seconds, limited to 1 to 30 in the inspector.
        /// </summary>
        [SerializeField,Range(1f,30f)] private float gameOverToSleepTime;

        private Subject<Unit> gameFinish = new Subject<Unit>();
        private Subject<float> afterFewSecondsFinis = new Subject<float>();
        public bool GameFinished
        {
            get;
            private set;
        }

        private bool territoryGrew;

        public IObservable<Unit> GameFinishEvent
        {
            get { return gameFinish; }
        }
        public IObservable<float> AfterFewSecondsFinish
        {
            get { return afterFewSecondsFinis; }
        }

        void Start()
        {
            //naive finish judge
            territoryMana.TerritoryUpdate
                .Where(_ => !GameFinished)
                .Subscribe(_ => 
            {
                // Scans every cell the local player owns for an up, down, left or right neighbour
                // that is unowned and has no bomb; both loops stop as soon as one is found.
                var terMap = territoryMana.territoryPlayerDate;
                
                var passable = false;
                //自分の位置から隣接する位置を探索する
                //その位置がnullなら
                for (int i = 0; i < terMap.GetLength(0) && !passable; i++)
                {
                    for (int k = 0; k < terMap.GetLength(1) && !passable; k++)
                    {
                   
                        var pos = new Vector2Int(i, k);
                        if (TouchMath.therePos(pos) && terMap[i, k] != null)
                        {
                            if (terMap[i, k].Id == Singleton<PlayersManager>.I.GetMyPlayerM.Id)
                            {
                                foreach (var around in TouchMath.AroundPos_VecAndHori(pos))
                                {
                                    if (terMap[around.x, around.y] == null)
                                    {
                                        if (!stageValueCont.StageValueDatas.BomPos[around.x, around.y])
                                        {
                                            passable = true;
                                            break;

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // This game over fires GameFinishEvent without any AfterFewSecondsFinish emission
                // first.
                if (!passable)
                {
                    GameFinished = true;
                    gameFinish.OnNext(Unit.Default);
                    Debug.Log("げーむおーばー");
                }

                // The growth check still runs in the same update, even after a game over was just
                // set.
                foreach (var t in territoryMana.beforePlayerDataDff)
                {
                
                    // Any cell in beforePlayerDataDff that the local player now owns counts as
                    // growth for the current interval.
                    if(territoryMana.territoryPlayerDate[t.x,t.y] != null && territoryMana.territoryPlayerDate[t.x, t.y].Id == Singleton<PlayersManager>.I.GetMyPlayerM.Id)
                    {
                        territoryGrew = true;
                    }
                }
               
            }).AddTo(this);

            // Seconds become milliseconds, so 5 ticks every 5000 ms; ticks before start or after
            // finish are filtered out and do not reset territoryGrew.
            Observable.Interval(System.TimeSpan.FromMilliseconds(gameOverToSleepTime*1000))
                .Where(_ => startSignal.Started && !GameFinished)
                .Subscribe(_ =>
            {
                // A full interval with no growth ends the game, with 0 sent as the remaining delay
                // right before the finish event.
                if(!territoryGrew)
                {
                    GameFinished = true;
                    afterFewSecondsFinis.OnNext(0);
                    gameFinish.OnNext(Unit.Default);
                }
                territoryGrew = false;
            }).AddTo(this);
        }

        public void OnRetireBottun()
        {
            // Retiring works only after start and before finish, and it sends no
            // AfterFewSecondsFinish value.
            if (GameFinished || !startSignal.Started) return;

            GameFinished = true;
            gameFinish.OnNext(Unit.Default);
        }
    }
}
