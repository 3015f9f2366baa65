/*
 * Ends the game either when a fixed time has passed since GameStart or when the share of owned
 * cells reaches a set rate. Both triggers use the same two steps. First, willFinish is set and
 * AfterFewSecondsFinish emits the delay in seconds; then, after that delay, GameFinished is set
 * and GameFinishEvent fires. willFinish is checked before either trigger acts, so normally only
 * the first one schedules the finish.
 */
using UnityEngine;
using System;
using UniRx;
using System.Linq;
using Cysharp.Threading.Tasks;
using Realtime;

namespace Game.Finish
{
    public class FinishJudgeToActiveRate : MonoBehaviour, IFinishEventProvider
    {
        [SerializeField] private TerritoryManager territoryMana;

        private Subject<Unit> gameFinishEvent = new Subject<Unit>();
        public IObservable<Unit> GameFinishEvent
        {
            get { return gameFinishEvent; }
        }

        private Subject<float> afterFewSecondsFinis = new Subject<float>();
        public IObservable<float> AfterFewSecondsFinish
        {
            get { return afterFewSecondsFinis; }
        }

        /// <summary>
        /// The limits are copied from GameJudgeParamater when the component is created, so later
        /// changes there are not seen.
        /// </summary>
        private int GameFinishMaxTimeSecond = GameJudgeParamater.MaxGameTime;
        private float GameFinishToFillMassRate = GameJudgeParamater.MaxFillCellRate;
        private float fewSecondFinish = GameJudgeParamater.fewSecondFinish;

        public bool GameFinished
        {
            get;
            private set;
        }
        /// <summary>
        /// Set at the start of the countdown, while GameFinished is set only after it, so both
        /// triggers are blocked during the delay.
        /// </summary>
        private bool willFinish
        {
            get;
            set;
        }

        private void Start()
        {
            Singleton<StartSignal>.I.GameStart.Subscribe(___ => 
            {
                // The time limit runs from GameStart, not from this component's Start.
                Observable.Timer(TimeSpan.FromSeconds(GameFinishMaxTimeSecond))
                    .Where(_ => !willFinish)
                    .Subscribe(_ => 
                {
                    willFinish = true;
                    afterFewSecondsFinis.OnNext(fewSecondFinish);
                    Observable.Timer(TimeSpan.FromSeconds(fewSecondFinish))
                        .Subscribe(__ => 
                        {
                            GameFinished = true;
                            gameFinishEvent.OnNext(Unit.Default);
                        }).AddTo(this);
                }).AddTo(this);
            }).AddTo(this);

            territoryMana.TerritoryUpdate
                .Where(_ => !willFinish)
                .Subscribe(_ => 
                {
                    // Counts every non-null cell in the whole array and divides by xLength times
                    // yLength. For example, 60 owned cells on a 10 by 8 stage give 0.75, which
                    // finishes the game if the rate is 0.7.
                    int ownedCellCount = 0;
                    PlayerM[,] territoryMap = territoryMana.territoryPlayerDate;
                    
                    for (int x = territoryMap.GetLowerBound(0);x <= territoryMap.GetUpperBound(0); x++){
                        for (int y = territoryMap.GetLowerBound(1); y <= territoryMap.GetUpperBound(1); y++){
                            if (!(territoryMap[x, y] is null))
                            {
                                ownedCellCount++;
                            }
                        }
                    }

                    if((float)ownedCellCount/(StageParameter.xLength*StageParameter.yLength) >= GameFinishToFillMassRate)
                    {
                        willFinish = true;
                        afterFewSecondsFinis.OnNext(fewSecondFinish);
                        Observable.Timer(TimeSpan.FromSeconds(fewSecondFinish))
                            .Subscribe(__ =>
                            {
                                GameFinished = true;
                                
                                gameFinishEvent.OnNext(Unit.Default);
                                
                            }).AddTo(this);
                    }
                }).AddTo(this);
        }
    }
}
