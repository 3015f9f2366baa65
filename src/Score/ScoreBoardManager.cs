/*
 * Recomputes every player's score from territory ownership on each territory update, then signals
 * ScoreUpdate. It also ranks players by score. When the finish provider fires GameFinishEvent, it
 * asks the view component on the same object to reveal the full board.
 */
using System;
using UnityEngine;
using Realtime;
using System.Linq;
using UniRx;
using Score.Anime;

namespace Score
{
    public class ScoreBoardManager : MonoBehaviour
    {
        [SerializeField] TerritoryManager territoryMana;
        [SerializeField] ChoosingStartPos startPosMana;
        [SerializeField] GameObject finishJudgeProviderObj;
        Game.Finish.IFinishEventProvider finishEventProvider;
        IScoreViewAnime scoreViewAnime;
        /// <summary>
        /// Player ids ordered by descending score; OrderByDescending is stable, so tied players
        /// keep their PlayerList order.
        /// </summary>
        public int[] RankingForId =>
         Singleton<PlayersManager>.I.PlayerList.OrderByDescending(d => d.score)
         .Select(d => d.Id).ToArray();
        Subject<Unit> scoreUpdate = new Subject<Unit>();
        public IObservable<Unit> ScoreUpdate => scoreUpdate;

        // Start is called before the first frame update
        void Start()
        {
            finishEventProvider = finishJudgeProviderObj.GetComponent<Game.Finish.IFinishEventProvider>();
            scoreViewAnime = GetComponent<IScoreViewAnime>();
            territoryMana.TerritoryUpdate
            .Subscribe(_ =>
            {
                var territoryMap = territoryMana.territoryPlayerDate;
                foreach (var player in Singleton<PlayersManager>.I.PlayerList)
                {
                    // Scores are rebuilt from scratch, so they must be zeroed before counting or
                    // the old totals would build up.
                    player.score = 0;
                }
                for (int i = 0; i < territoryMap.GetLength(0); i++)
                {
                    for (int j = 0; j < territoryMap.GetLength(1); j++)
                    {
                        // Each cell holds the owning player or null, so a score is the number of
                        // cells that player owns.
                        if (territoryMap[i, j] != null)
                        {
                            territoryMap[i, j].score++;
                        }
                    }
                }
                scoreUpdate.OnNext(Unit.Default);
            })
            .AddTo(this);

            finishEventProvider.GameFinishEvent
            .Subscribe(_ =>
            {
                scoreViewAnime.DoAllView();
            })
            .AddTo(this);


        }


    }
}
