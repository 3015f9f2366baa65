/*
 * Receives an array of cells over the network as the AddBoms RPC and adds a bomb at each one, in
 * array order, through the IBomStageControler found in Start.
 */
using UnityEngine;

using UniRx;
using Cysharp.Threading.Tasks;
using Photon.Pun;
using StageControl;

namespace Realtime.AddBom
{
    public class AddBomSharer : MonoBehaviourPunCallbacks
    {
        [SerializeField]
        private GameObject BomStageControlerObj;
        private IBomStageControler bomControler;


        void Start()
        {
            bomControler = BomStageControlerObj.GetComponent<IBomStageControler>();
        }

        [PunRPC]
        public void AddBoms(Vector2Int[] addBomPoses)
        {
            Debug.Log("ネットワーク後、爆弾追加する個数" + addBomPoses.Length);
            //何個にも爆弾を増やしていく
            foreach (var bomPos in addBomPoses)
            {
                bomControler.AddBom(bomPos);
            }
        }
    }
}
