/*
 * Runs the phase in which each player picks a starting cell. When matching completes, the master
 * broadcasts its server timestamp through StartChoice, so every client computes the same deadline
 * and opens tap input in ChoosingStart. Each tap, and each random pick made at the deadline,
 * travels as a SendStartPosition RPC through the server. That RPC records the pick in
 * PlayersManager, plants a flag and fires ChooseTimeEnd once every player has a position. Flags
 * are cleared when StartSignal reports the game start.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Game.TouchManager;
using Photon.Pun;
using StageControl;
using UniRx;
using UnityEngine;
namespace Realtime
{
public class ChoosingStartPos : MonoBehaviourPunCallbacks
{
    [SerializeField] StartSignal startSignal;
    [SerializeField] Matching matching;
    [SerializeField] GameObject tapPosProviderObj;
    ITapposProvider tapPosProvider;
    IDisposable tapPosDis;
    private bool chooseFinish;
    [SerializeField] GameObject flagViewerObj;
    IflagView flagView;

    #region イベント発火系

    /// <summary>
    /// chooseTimeEnd fires at most once, guarded by chooseFinish; chooseTimeStart carries the
    /// remaining milliseconds.
    /// </summary>
    Subject<Unit> chooseTimeEnd = new Subject<Unit>();
    public IObservable<Unit> ChooseTimeEnd => chooseTimeEnd;
    Subject<int> chooseTimeStart = new Subject<int>();
    public IObservable<int> ChooseTimeStart => chooseTimeStart;

    #endregion

    [SerializeField][Range(1,60)] int chooseTime = 10;//選択時間
    void Start()
    {
        tapPosProvider = tapPosProviderObj.GetComponent<ITapposProvider>();
        flagView = flagViewerObj.GetComponent<IflagView>();



        matching.MatchingComplete.Where(_ => PhotonNetwork.IsMasterClient)//マスターのみマッチング成功させる
        .Subscribe(_ => 
        {
            Debug.Log("マッチング完了しました");
            photonView.RPC(nameof(StartChoice), RpcTarget.All, PhotonNetwork.ServerTimestamp);
        }).AddTo(this);    

        startSignal.GameStart.Subscribe(_ =>
        {
            flagView.CloseFlagAll();
        }).AddTo(this);
    }

    private void ChoosingStart(int afterTime)//選択時間スタート afterTime ミリ秒単位で
    {
        chooseTimeStart.OnNext(afterTime);
        Debug.Log("選択開始");
    

        //スクリーンにタップしたらその位置を送る
        tapPosDis = tapPosProvider.ScreenTapMassProvider.Subscribe(pos => 
        {
            Debug.Log("タップ受信");
            photonView.RPC(nameof(SendStartPosition), RpcTarget.AllViaServer, (byte)PlayersManager.I.GetMyPlayerM.Id, pos.x, pos.y);//とりあえずは最初のポジして
        }).AddTo(this);

        //時間になったら選択を終了して、初期ポジションをランダムで決定するように要求
        Observable.Timer(TimeSpan.FromMilliseconds(afterTime)).Subscribe(_ => 
        {
            Debug.Log("最初のポジションの選択イベント停止");
            tapPosDis.Dispose();//タップしたらとかもうできないよ
            Debug.Log("終了");
            int xLen = Realtime.StageParameter.xLength, yLen = Realtime.StageParameter.yLength;
            Debug.Log($"ぷれいやーのかず{PlayersManager.I.PlayerList.Count}");
            // Picks sent here reach StartPos only through the server, so this loop keeps its own.
            var picked = new System.Collections.Generic.List<Vector2Int>();
            foreach(var player in PlayersManager.I.PlayerList)
            {

                if(player.StartPos == new Vector2Int(-1,-1))
                {
                    int xPos, yPos;
                    // Redraws until the cell is neither recorded as a start position nor already
                    // picked in this loop, so at least one free cell must remain on the grid.
                    do 
                    {
                        xPos = UnityEngine.Random.Range(0, xLen);
                        yPos = UnityEngine.Random.Range(0, yLen);
                    } while (PlayersManager.I.IsStartPosTaken(new Vector2Int(xPos, yPos)) || picked.Contains(new Vector2Int(xPos, yPos)));
                    picked.Add(new Vector2Int(xPos, yPos));

                    
                    photonView.RPC(nameof(SendStartPosition), RpcTarget.AllViaServer, (byte)player.Id, xPos, yPos);
                    Debug.Log("まだ選択してない人の選びましょうね！");
                }
            }
        }).AddTo(this);
    }

    [PunRPC] public void SendStartPosition(byte Id, int x, int y)//サーバーに送る
    {
        
            var pm = PlayersManager.I.GetPlayerbyId(Id);
            var startPos = new Vector2Int(x, y);
            //まだ選択していない
            if(pm != null && pm.StartPos == new Vector2Int(-1,-1) && TouchMath.therePos(startPos))
            {
                if(!PlayersManager.I.IsStartPosTaken(startPos))//どのプレイヤーも被ってない
                {
                    Debug.Log($"playerID{Id}x:{x}y:{y}");
                    PlayersManager.I.SetStartPos(Id, startPos);
                    flagView.SetFlag(startPos); //駒立てた
                    //自分の駒なら
                    if (PlayersManager.I.GetMyPlayerM.Id == Id)
                    {
                        tapPosDis.Dispose();//選択は一回のみ
                    }
                }else{
                    Debug.Log("同じとこを選択");
                }
            }

            //一人でも選択してない人がいたら選択を終了しない　みんな選択すると選択終了のお知らせ
            if(!chooseFinish && !PlayersManager.I.PlayerList.Any(p => p.StartPos == new Vector2Int(-1,-1)))//みんな選択している
            {
                chooseFinish = true;
                chooseTimeEnd.OnNext(Unit.Default);
            }

           

    }

    [PunRPC] private void StartChoice(int StartTimeStamp)//全員から初期タップを受け付けるようにする
    {
        //マッチング完了してゲーム始まるマスタークライアントの時間
        ChoosingStart(StartTimeStamp - PhotonNetwork.ServerTimestamp + chooseTime * 1000);
    }

    /// <summary>
    /// Lets other code submit a pick for any player ID through the same server-routed RPC.
    /// </summary>
    public void SendChoosingPos(int Id, Vector2Int pos)
    {
        photonView.RPC(nameof(SendStartPosition), RpcTarget.AllViaServer, (byte)Id, pos.x, pos.y);
    }
}

}
