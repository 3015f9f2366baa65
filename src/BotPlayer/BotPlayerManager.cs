/*
 * When matching times out on the master client, creates bots for the free player slots. Each bot
 * gets a free byte ID and is registered on every client through the AddBotPlayer RPC. It is driven
 * by a BotPlayerP whose MoveArrow stream moves its character and may drop a bomb where it lands.
 * When the game finishes, each bot's movement subscription is disposed.
 */
using System.Linq;

using System.Collections.Generic;

using UnityEngine;
using StageControl;
using UniRx;
using Photon.Pun;
using Cysharp.Threading.Tasks;
using Realtime;
using Character;
using System;
using Game.Finish;

namespace BotPlayer
{
    public class BotPlayerManager : MonoBehaviourPunCallbacks
    {

        public BotPlayerP[] botPlayers { get; private set; } = new BotPlayerP[0];
        private ICharacterPosMover moveChara;

        [SerializeField, Range(0, 100)]
        private int addBomBotRate;
        [SerializeField, Range(0.1f, 10)]
        private float speed;
        [SerializeField]
        private TerritoryManager territoryMana;
        [SerializeField]
        private Matching matching;
        [SerializeField]
        private StageValueControl stageValMana;
        [SerializeField]
        private StartSignal startSignal;

        /// <summary>
        /// One shared set of 1024 reusable lists, filled in Start and handed to every bot, so all
        /// bots work on the same lists.
        /// </summary>
        private List<Vector2Int>[] candidatePosPool = new List<Vector2Int>[1024];

        [SerializeField]
        private GameObject finishJudgeProviderObj;
        private IFinishEventProvider finishEventProvider;
        [SerializeField]
        private GameObject IBomStageControlerObj;
        private IBomStageControler BomStageControler;


        void Start()
        {
            //MEMO ジャッジ用のコンポーネントの取得
            finishEventProvider = finishJudgeProviderObj.GetComponent<IFinishEventProvider>();
            BomStageControler = IBomStageControlerObj.GetComponent<IBomStageControler>();

            for (var i = 0; i < candidatePosPool.Length; i++)
            {
                candidatePosPool[i] = new List<Vector2Int>();
            }

            moveChara = GetComponent<ICharacterPosMover>();

            matching.MaxTimeMatching.Where(_ => PhotonNetwork.IsMasterClient)
            .Subscribe(_ =>
             {
                 // Bots fill the room up to MaxPlayerNum; for example 4 slots with 1 human give 3
                 // bots.
                 var addPlayerNum = MatchingParameter.MaxPlayerNum - Singleton<PlayersManager>.I.PlayerList.Count;
                 botPlayers = new BotPlayerP[addPlayerNum];
                 for (var i = 1; i <= addPlayerNum; i++)
                 {
                     byte Id = 1;
                     // Scans upward from 1 for an ID nobody holds. RpcTarget.All runs AddBotPlayer
                     // on this client at once, so the previous bot is already listed and each bot
                     // gets a different ID. For example, a human with ID 1 leaves 2, 3 and 4.
                     while (Singleton<PlayersManager>.I.PlayerList.Any(player => player.Id == Id))
                     {
                         Id++;
                     }
                     Debug.Log("BotのID" + Id);
                     photonView.RPC("AddBotPlayer", RpcTarget.All, Id);
                     // Each bot's speed is drawn between 80% and 100% of speed, for example 4 to 5
                     // for speed 5.
                     botPlayers[i - 1] = new BotPlayerP(candidatePosPool, territoryMana,
                         Singleton_PunCallBacks<CharactersPosManager>.I, Singleton<PlayersManager>.I,
                             stageValMana, startSignal, Id, UnityEngine.Random.Range(0.8f * speed, speed));
                     botPlayers[i - 1].MoveArrow.Subscribe(arrow =>
                     {
                         moveChara.moveMyCharacter(Id, arrow);
                         AddBomBotToRate(Singleton_PunCallBacks<CharactersPosManager>.I.GetNowPosition(Id));
                     }).AddTo(this);
                 }
             }).AddTo(this);

            finishEventProvider.GameFinishEvent.Subscribe(_ =>
            {
                Debug.Log("げーむおわったぜ");
                // Clients that are not the host never create bots, so the array stays empty for
                // them.
                if (botPlayers == null)
                {
                    return;
                }
                foreach (var bot in botPlayers)
                {
                    bot.disposable_moveBot.Dispose();
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Random.Range(0, 100) returns 0 to 99, so addBomBotRate is a percent chance: 0 never
        /// adds, 100 always adds, and 30 adds on about 3 of 10 moves.
        /// </summary>
        private void AddBomBotToRate(Vector2Int pos)
        {
            //自分の座標に爆弾増やすか考える
            if (UnityEngine.Random.Range(0, 100) < addBomBotRate)
            {
                BomStageControler.AddBom(pos);
            }
        }


        [PunRPC]
        void AddBotPlayer(byte id)
        {
            Debug.Log("ぼっと追加されてる？id" + id);
            Singleton<PlayersManager>.I.AddPlayer(new PlayerM(id, "CPU" + id, Singleton<PlayersManager>.I, false));
        }
    }
}
