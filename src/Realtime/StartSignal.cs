/*
 * Announces the moment colouring starts. When StageValueControl reports bomb placement with a
 * server timestamp, GameStart is scheduled chooseToStartTime seconds after that timestamp, and
 * Started is set just before it fires.
 */
using System;
using Cysharp.Threading.Tasks;
using Photon.Pun;
using UniRx;
using UnityEngine;
namespace Realtime{
public class StartSignal : Singleton<StartSignal>
{
    public bool Started {get;private set;} = false;
    [SerializeField] ChoosingStartPos ChoosingProsess;
    [SerializeField] StageControl.StageValueControl stageControl;
    [SerializeField] float chooseToStartTime = 3f;
    #region イベント発火
    Subject<Unit> gameStart = new Subject<Unit>();//色変更始める時
    public IObservable<Unit> GameStart => gameStart;

    #endregion
    void Start()
    {
        stageControl.BomSetComp.Subscribe(serverTime => 
        {
            Debug.Log("時間受け取ったぜ");
            gameStartSight(serverTime);
        }).AddTo(this);

    }

    void gameStartSight(int StartTimeStamp)
    {
        Debug.Log($"マスタークライアントから開始時間が届いた{StartTimeStamp}");

        // Example: stamp 20000, local ServerTimestamp 20150 and chooseToStartTime 3 give 20000 -
        // 20150 + 3000 = 2850 ms, so clients that received the stamp late still start together.
        Observable.Timer(TimeSpan.FromMilliseconds(StartTimeStamp - PhotonNetwork.ServerTimestamp + chooseToStartTime*1000)).Subscribe(_ => 
        {
            Debug.Log("ゲーム開始");
            Started = true;
            gameStart.OnNext(Unit.Default);

        }).AddTo(this);
    }

}
}
