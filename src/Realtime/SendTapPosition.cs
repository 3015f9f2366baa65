/*
 * Shares bomb placement through Photon room custom properties and keeps, for each stage cell, the
 * player who last tapped it. SendPos resolves the id to a player record and hands it to
 * PosOnlineManager, which stores it and announces the cell. After each territory change, records
 * on cells left without an owner are dropped.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using System;
using StageControl;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UniRx;


namespace Realtime
{
    public static class Network
    {
        /// <summary>爆弾の配置を，RoomにSetする
        /// 多次元配列をバラバラにしている
        /// 配列の要素を変更したタイミングでSetしないといけない
        /// 配列は参照型
        /// </summary>
        public static string bomPosKey
        { get; private set; } = "b";
        /// <summary>
        /// Reused by every call: OnlineBomSet overwrites the bomPosKey entry and then sends the
        /// whole table.
        /// </summary>
        static Hashtable roomHash = new Hashtable();

        public static void OnlineBomSet(this Room room,bool[,] bom)
        {
            roomHash[bomPosKey] = bom.arrayTrans_bom();
            room.SetCustomProperties(roomHash);
            Debug.Log("カスタムプロパティをセットしました");
        }

        public static bool[,] GetBomPos(this Room room)
        {
            // The as-cast yields null when the key is missing or holds something other than a bool
            // array.
            bool[] flags = room.CustomProperties[Network.bomPosKey] as bool[];

            return flags.secondTransform_bom();
        }
    }

    public class SendTapPosition : MonoBehaviourPunCallbacks,ISendTapPosition
    {
        [SerializeField] private TouchManeger.TapGameControl tapManager;
        [SerializeField] private TerritoryManager territoryM;
        [SerializeField] private StartSignal startSignal;
        

        public PosOnlineManager posManager = new PosOnlineManager();

        private void Start()
        {
            // AddTo ends this subscription when this component's object is destroyed.
            territoryM.TerritoryUpdate.Subscribe(
                _ => posManager.RemoveInfoByTerritory(territoryM.territoryPlayerDate)
                ).AddTo(this);
        }
        
        public void SendPos(int id,Vector2Int pos)
        {
            var player = Singleton<PlayersManager>.I.GetPlayerbyId(id);
            posManager.setTapPos(player,pos);
        }

    }

    public class PosOnlineManager
    {

        //設定された位置情報をなんらかの形で保存しておく
        public PlayerM[,] selectedInfos
        {
            get;
            private set;
        }

        private Subject<Vector2Int> newposUpdata = new Subject<Vector2Int>();

        public IObservable<Vector2Int> NewposUpdate
        {
            get { return newposUpdata; }
        }

        public PosOnlineManager()
        {
            selectedInfos = new PlayerM[StageParameter.xLength, StageParameter.yLength];
        }

        public PlayerM getPlayerM(int[] pos)
        {
            return selectedInfos[pos[0], pos[1]];
        }

        //タップした場所と，プレイヤー情報をペアにして情報を保持する
        public void setTapPos(PlayerM playerInfo,Vector2Int pos)
        {
            // The player is stored before OnNext, so subscribers such as TerritoryManager.BumpCell
            // can read the tapping player back with getPlayerM at the same cell.
            selectedInfos[pos.x, pos.y] = playerInfo;
            newposUpdata.OnNext(pos);
        }

        //Nullである要素を消す
        public void RemoveInfoByTerritory(PlayerM[,] territoryDate)
        {
            for (int x = 0; x < territoryDate.GetLength(0); x++)
            {
                for (int y = 0; y < territoryDate.GetLength(1); y++)
                {
                    // Example: a bomb blast clears a neighbour's owner, TerritoryUpdate fires, and
                    // that cell's tap record is cleared here, while owned cells keep theirs.
                    if(territoryDate[x,y] == null)
                    {
                        selectedInfos[x, y] = null;
                    }
                }
            }
        }

    }
}
