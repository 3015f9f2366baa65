/*
 * Keeps the stage's bomb layout and number data and keeps it in step across Photon clients.
 * StageNewSet builds a random board and flattens its bomb array. It then sends that array to every
 * client through the server with the server timestamp. StageSet rebuilds the board on each
 * receiver and reports the timestamp on BomSetComp. AddBom and RemoveBom change one cell and
 * recompute the numbers. They then publish the cell on UpdateBomPosEvent, which NumbersView
 * listens to.
 */
using UnityEngine;
using Realtime;
using UniRx;
using System;
using Photon.Pun;

namespace StageControl
{     
    public class StageValueControl : MonoBehaviourPunCallbacks, IBomStageControler, IStageBomDataProvider
    {
        [SerializeField] FlagViewer view;
        Subject<int> bomSetComp = new Subject<int>();//ここはtimeStamp
        Subject<Vector2Int> updateBomPosEvent = new Subject<Vector2Int>();

        public StageValueDatas StageValueDatas { get; private set; }

        public IObservable<int> BomSetComp => bomSetComp;

        public IObservable<Vector2Int> UpdateBomPosEvent => updateBomPosEvent;

        [PunRPC]
        public void StageSet(bool[] receiveData,int sendTimeStamp)//ステージを生成するとき
        {
            Debug.Log("ステージセット2RPC");
            // The first stage received wins; later StageSet calls are ignored.
            if (StageValueDatas == null)
            {
                var receiveBomPos = ValueChangeExpansion.secondTransform_bom(receiveData);
                var x = receiveBomPos.GetLength(0);
                var y = receiveBomPos.GetLength(1);
                StageValueDatas = new StageValueDatas(x,y, receiveBomPos);
                bomSetComp.OnNext(sendTimeStamp);
            }
        }
        public void StageNewSet(int x,int y,int bomCount, Vector2Int[] without) //ステージを生成するとき
        {
            var newStageValueDatas = new StageValueDatas(x,y,bomCount,without);
            Debug.Log("ステージセット１");
            // The local board is not kept, so the sender's StageValueDatas is set only when its
            // own RPC comes back.
            photonView.RPC(nameof(StageSet), RpcTarget.AllViaServer, ValueChangeExpansion.arrayTrans_bom(newStageValueDatas.BomPos),PhotonNetwork.ServerTimestamp);

        }

        //ビュー側で判定時に処理
        public void AddBom(Vector2Int pos) 
        {
            // StageValueDatas stays null until StageSet has run, so calling this earlier throws.
            StageValueDatas.BomPos[pos.x, pos.y] = true;
            StageValueDatas.SetNumber();
            updateBomPosEvent.OnNext(pos);
        }
        public void RemoveBom(Vector2Int pos)
        {
            StageValueDatas.BomPos[pos.x, pos.y] = false;
            StageValueDatas.SetNumber();
            updateBomPosEvent.OnNext(pos);
        }
        private void Update()
        {
        }

    }
}
