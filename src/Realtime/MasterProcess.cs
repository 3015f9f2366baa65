/*
 * Waits for the start-position choice to finish, then hands the grid size, bomb count and every
 * player's StartPos to StageValueControl.StageNewSet.
 */
using System;
using Photon.Pun;
using UnityEngine;
using StageControl;
using UniRx;
namespace Realtime
{
public class MasterProcess : MonoBehaviourPunCallbacks
{
    [SerializeField] ChoosingStartPos choosing;
    [SerializeField] StageValueControl stageControl;
    public override void OnJoinedRoom()
    {
        //ルームに入った時に初期化
        Debug.Log($"爆弾置くイベント購読します");
        // The subscription is made only on joining a room; AllStartPos returns positions in
        // PlayerList order.
        choosing.ChooseTimeEnd.Subscribe(_ => 
        {
            Debug.Log("選択終了してマスターが爆弾置き始める");
            Vector2Int[] startPos = PlayersManager.I.AllStartPos();
            Debug.Log($"スタートポス決まってる？{startPos.Length}");
            stageControl.StageNewSet(StageParameter.xLength, StageParameter.yLength, StageParameter.bomNum, startPos);
    
        }).AddTo(this);
    }
}

}
