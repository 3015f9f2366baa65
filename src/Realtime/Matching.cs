/*
 * Connects to Photon and joins a random room whose custom properties match this client's grid size
 * and bomb count, creating one if none exists, then reports how matching ended. A full room,
 * meaning MatchingParameter.MaxPlayerNum players in PlayersManager, fires MatchingComplete.
 * Otherwise, after matchingMaxTime seconds, the master fires MaxTimeMatching, or drops to Photon
 * offline mode if it is alone. Connection and join failures surface as DisConnect.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Photon.Pun;
using Photon.Realtime;
using UniRx;
using UnityEngine;
namespace Realtime{
public class Matching : MonoBehaviourPunCallbacks
{
    [SerializeField] [Range(1f,100f)]float matchingMaxTime; 

    //マッチングできた
    public bool MatchingFinish { get; private set; } = false;
    private Subject<Unit> matchingComplete = new Subject<Unit>();
    public IObservable<Unit> MatchingComplete => matchingComplete;
    
    //最大時間に達した
    private Subject<Unit> maxTimeMatching = new Subject<Unit>();
    public IObservable<Unit> MaxTimeMatching => maxTimeMatching;

    //切断されるーー
    private Subject<Unit> disConnect = new Subject<Unit>();
    public IObservable<Unit> DisConnect => disConnect;
    private int Rank;
    private int nowPlayerNum;
    public bool OffLineMode{get;private set;} = false;
    public void Start()
    {
        PhotonNetwork.ConnectUsingSettings();//マッチングサーバー,ルームに参加できるように
        // StartGameCheck reruns on every roster change, so matchingComplete fires on each client
        // whose list reaches the full count.
        PlayersManager.I.PlayerlistUpdate.Subscribe(p =>
        {
            StartGameCheck();
        }).AddTo(this);
    }

    public override void OnPlayerEnteredRoom(Player player)
    {
        Debug.Log("自分はいってきたときは？");
    }
    public override void OnJoinedRoom()
    {
        Debug.Log($"ルームに参加しますたID:{PhotonNetwork.LocalPlayer.ActorNumber}");
        Debug.Log($"マスタークライアントID{PhotonNetwork.MasterClient.ActorNumber}");

        //オフラインだと飛ばす
        if(PhotonNetwork.OfflineMode)
        {
            maxTimeMatching.OnNext(Unit.Default);
            return;
        }

        // Seconds become milliseconds here: matchingMaxTime 30 waits 30000 ms. The Where filter
        // reads IsMasterClient when the timer fires, so a client promoted in the meantime still
        // reports.
        Observable.Timer(TimeSpan.FromMilliseconds(1000 * matchingMaxTime)).Where(_ => PhotonNetwork.IsMasterClient).Subscribe(_ => //時間がきたらマスターが通達
        {
            Debug.Log($"現在のプレイヤーの人数はは{PhotonNetwork.PlayerList.Length}でマッチングしました");
            // OffLineMode is set before disconnecting, which keeps OnDisconnected from raising
            // DisConnect for this intended disconnect.
            if(PhotonNetwork.PlayerList.Length == 1)//一人だった場合オフラインモードに移行
            {
                OffLineMode = true;
                Debug.Log("オフラインモードに移行します");
                ConnectOfflineAsync().Forget();
                return;
            }

            maxTimeMatching.OnNext(Unit.Default);
     

        }).AddTo(this);
    }
    private async UniTask ConnectOfflineAsync()
    {
        PhotonNetwork.Disconnect();
        // The switch to OfflineMode waits for the disconnect to complete instead of happening
        // while still connected.
        await UniTask.WaitUntil(() => !PhotonNetwork.IsConnected);

        Debug.Log("オフラインになったゾイ");
        //オフラインモードに設定
        PhotonNetwork.OfflineMode = true;
    }


    //ゲーム開始人数にいたってるどうか??
    private void StartGameCheck(){
        nowPlayerNum = PlayersManager.I.PlayerList.Count;
        Debug.Log($"試合中に来てたらバグ　現在{nowPlayerNum}人");

        if(nowPlayerNum == MatchingParameter.MaxPlayerNum)
        {
            Debug.Log("全員集合！");

            //ルーム完全に締め切り
            if (PhotonNetwork.IsMasterClient)
            {
                // A closed room can no longer be joined, so the match stays at this size.
                PhotonNetwork.CurrentRoom.IsOpen = false;
            }

            matchingComplete.OnNext(Unit.Default);
        }
    }

    public override void OnConnectedToMaster(){
        Debug.Log("ランダムマッチングしたいんだよぉ");
         // Passing the property table as expected properties means only rooms created with equal
         // xLen, ylen and bNum values are joined.
         PhotonNetwork.JoinRandomRoom(getRoomInitialHash(), MatchingParameter.MaxPlayerNum);
    }

    //JoinRandomが失敗した場合（つまり部屋がない場合）はルームを作るところまでやってくれます
    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Debug.Log("ランダムマッチングが失敗、ルーム作成");

        RoomOptions roomOptions = new RoomOptions();//ルームを作る処理を行います。
        var newRoomOptions = getRoomInitialHash();
        roomOptions.MaxPlayers = MatchingParameter.MaxPlayerNum; //最大4人
        roomOptions.CustomRoomProperties = newRoomOptions;//引数をセット
        // The keys are exposed to the lobby so that the expected-property filter in JoinRandomRoom
        // can match against them.
        roomOptions.CustomRoomPropertiesForLobby = newRoomOptions.Select(roomOp => roomOp.Key.ToString()).ToArray();
        PhotonNetwork.CreateRoom(null, roomOptions);
    }
    
    private ExitGames.Client.Photon.Hashtable getRoomInitialHash(){
        var  newRoomOptions = new ExitGames.Client.Photon.Hashtable{
            {MatchingParameter.xLength_key, Realtime.StageParameter.xLength},
            {MatchingParameter.yLength_key, Realtime.StageParameter.yLength},
            {MatchingParameter.bomNum_key, Realtime.StageParameter.bomNum}
        };

        return newRoomOptions;
    } 

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        disConnect.OnNext(Unit.Default);
        Debug.Log("これきたらバグじゃね？ルーム参加に失敗しました: " + message);
    }
    
    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.Log("OnDisconnected");
        if(!OffLineMode)disConnect.OnNext(Unit.Default);
    }
    
    public override void OnCustomAuthenticationFailed(string debugMessage)
    {
        disConnect.OnNext(Unit.Default);
        Debug.Log("OnCustomAuthenticationFailed");
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
       Debug.Log($"新しいマスタークライアント{newMasterClient.ActorNumber}");
    }
}
}
