/*
 * Singleton roster of the players in the current Photon room. Join and enter events from
 * PlayerEnterEventProvider rebuild the list from PhotonNetwork.PlayerList, refresh GetMyPlayerM
 * and publish PlayerlistUpdate; offline mode skips both. ChoosingStartPos and Matching run their
 * lookups and start-position queries against this same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UniRx;
using Photon.Realtime;
namespace Realtime{
public class PlayersManager : Singleton<PlayersManager>
{
    List<PlayerM> playerList = new List<PlayerM>();
    /// <summary>
    /// Subscribers receive the live list itself, so its contents can change after the event.
    /// </summary>
    Subject<List<PlayerM>> playerlistUpdate = new Subject<List<PlayerM>>();
    public IObservable<List<PlayerM>> PlayerlistUpdate => playerlistUpdate;
    public PlayerM GetMyPlayerM { get; private set; }
    [SerializeField] PlayerEnterEventProvider playerEnterEvent;
    public List<PlayerM> PlayerList => playerList;
    void Start()
    {
        playerEnterEvent.OnPlayerEnteredRoom_.Subscribe(player => 
        {
            OnPlayerEnteredRoom(player);
        }).AddTo(this);

        playerEnterEvent.OnJoinedRoom_.Subscribe(_ =>
        {
            OnJoinedRoom();
        }).AddTo(this);
    }

    //プレイヤーが既にいる部屋に参加する
    //結遠久的に自分にもこの処理が走る可能性ある
    public void AddPlayer(PlayerM player)
    {
        Debug.Log($"addPlayer{player.Id}pCount{playerList.Count}");
        playerList.Add(player);
        playerlistUpdate.OnNext(playerList);
    }
    public PlayerM GetPlayerbyId(int Id)
    {
        // Returns null when no player has that Id.
        return playerList.Find(p => p.Id == Id);
    }

    public void SetStartPos(int id,Vector2Int pos)
    {
        // The id must be in the list; the PlayerM is changed in place.
        playerList.Find(p => p.Id == id).StartPos = pos;
    }

    public Vector2Int[] AllStartPos()
    {
        return playerList.Select(p => p.StartPos).ToArray();
    }

    public bool IsStartPosTaken(Vector2Int checkPos)
    {
        Debug.Log("バグりませんように");
        // Players who have not chosen hold (-1,-1), which no grid cell equals, so they never block
        // a cell.
        return AllStartPos().Any(startPos => checkPos == startPos);
    }

    //誰かがルームに入ってきた時　親と子で処理が違うとダルい
    void OnPlayerEnteredRoom(Player player) 
    {
        if (PhotonNetwork.OfflineMode){
            return;
        }

        PlayerLisAllUpdate();
        Debug.Log($"newPlayerID{player.ActorNumber}");
    }

    //PlayerMを最新にする
    void PlayerLisAllUpdate(){
        Player[] allPlayers = PhotonNetwork.PlayerList;
        // The list is rebuilt from scratch in Photon's player order, so each new PlayerM takes its
        // skin code from the players added before it and every client ends with the same
        // assignment.
        playerList.Clear();
            for (int i = 0; i < allPlayers.Length;i++)
            {
                var player = allPlayers[i];
                PlayerM playerM = new PlayerM(player.ActorNumber, player, this);
                playerList.Add(playerM);
            }
            GetMyPlayerM = GetPlayerbyId(PhotonNetwork.LocalPlayer.ActorNumber);//自分もリストの中のもの
            playerlistUpdate.OnNext(playerList);
            Debug.Log($"プレイヤーマネージャーの人数{playerList.Count}");
    }
    //自分がルームに入ってきたらその方を新しくリストに登録する 
    void OnJoinedRoom() 
    {

        //オフラインなら無視
        if(PhotonNetwork.OfflineMode){
            return ;
        }
        Debug.Log("これが来て内接");
        Player localPlayer = PhotonNetwork.LocalPlayer; //自分
        // This PlayerM is replaced right after by the list's own instance for the local actor.
        GetMyPlayerM = new PlayerM(localPlayer.ActorNumber, localPlayer, this); //作成
        PlayerLisAllUpdate();//残りは更新
    }
    void OnDestroy()
    {
     
    }
}
}
