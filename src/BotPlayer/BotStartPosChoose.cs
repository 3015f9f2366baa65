/*
 * Picks start cells for bots during the choosing window. Each ChooseTimeStart begins a chain of
 * one-shot timers. Each timer waits a random delay up to chooseInterval, then sends a random cell
 * for the next bot in botPlayers order, until every bot has one. ChooseTimeEnd disposes the
 * pending timer, which stops the chain.
 */
using System;
using Realtime;
using UniRx;
using UnityEngine;

namespace BotPlayer
{
    /// <summary>botの開始位置選択処理 </summary>
    public class BotStartPosChoose : MonoBehaviour
    {
        [SerializeField]
        private BotPlayerManager botPMana;
        [SerializeField]
        private ChoosingStartPos choosingMana;
        /// <summary> 前に選択した人の時間からの差 </summary>
        [SerializeField, Range(0.1f, 5)]
        private float chooseInterval;

        /// <summary>
        /// Latest timer of the chain; only one is pending at a time because each fires before it
        /// schedules the next.
        /// </summary>
        private IDisposable disposable;

        //決めた人数（位置）
        private int chosenCount;

        private void Start()
        {
            choosingMana.ChooseTimeStart.Subscribe(_ =>//botは人の人数より選択時間が短い必要がある
            {
                setChooseProcess();//選択を始める処理

            }).AddTo(this);
            choosingMana.ChooseTimeEnd.Subscribe(_ =>
            {
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }).AddTo(this);
        }


        /// <summary> chooseIntervalを超えない長さの時間間隔を決めて1Bot開始位置を決める </summary>
        private void setChooseProcess()
        {
            disposable = Observable.Timer(TimeSpan.FromSeconds(UnityEngine.Random.Range(0, chooseInterval))).Subscribe(_ =>
            {
                if (disposable != null)
                {
                    disposable.Dispose();
                }

                Debug.Log("botのかず" + botPMana.botPlayers.Length);
                // chosenCount indexes botPlayers, so with 3 bots the chain sends for indexes 0, 1
                // and 2, then returns without scheduling again.
                if (chosenCount >= botPMana.botPlayers.Length)
                {
                    return;
                }
                //位置選択
                int x = UnityEngine.Random.Range(0, StageParameter.xLength);
                int y = UnityEngine.Random.Range(0, StageParameter.yLength);

                choosingMana.SendChoosingPos(botPMana.botPlayers[chosenCount].myPlayerM.Id, new Vector2Int(x, y));//同じ座標は入力できない

                chosenCount++;
                Debug.Log("流石に来るよね");
                setChooseProcess();
            }).AddTo(this);
        }

    }
}
