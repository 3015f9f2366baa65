/*
 * Keeps each player's grid cell by Id and turns local input (flicks, WASD keys and on-screen
 * buttons) into one Photon RPC that the server relays to every client, the sender included. Each
 * client applies the step in DomoveCharacter. A step onto the mover's own territory moves the
 * character; any other cell plays a bump and reports that cell through ISendTapPosition. Changes
 * to the local player's cell are published on MyCharaMovePos. StepOnBom moves a player outward to
 * the nearest cell it owns. Positions exist only after GameStart fires, so lookups before that
 * throw.
 */
using DG.Tweening;
using UnityEngine;
using StageControl;
using UniRx;
using System.Linq;
using System;
using Photon.Realtime;
using Photon.Pun;
using System.Collections.Generic;
using Game.TouchManager;
using Realtime;

namespace Character
{
    public class CharactersPosManager : Singleton_PunCallBacks<CharactersPosManager>, ICharacterPosMover, ICharacterPosInfoProvider
    {
        [SerializeField] private TerritoryManager territoryMana;
        [SerializeField] private StartSignal startSignal;
        [SerializeField] private CharacterMoveManager charaMoveMana;

        private ISendTapPosition sendTapPos;
        [SerializeField] private GameObject finishJudgeProviderObj;
        private Game.Finish.IFinishEventProvider finishEventProvider;
        [SerializeField] private GameObject FrickProvideObj;
        private IFrickDirectionProvider frickInputProvider;
        /// <summary>
        /// Minimum number of seconds between two moves sent by the local player.
        /// </summary>
        [SerializeField] float operationInterval;
        /// <summary>
        /// True when a new local move may be sent; cleared on send and set again by a timer.
        /// </summary>
        bool IntervalFlag = true;

        /// <summary>
        /// charaMove and charaEventAnime are looked up on this same GameObject in Start, while
        /// charaMoveMana is assigned separately and only read for AnimatingMyChara.
        /// </summary>
        private ICharacterMoveManager charaMove;
        private ICharacterEventMover charaEventAnime;

        private PlayerM myPlayerM;

        //現在のキャラクターの位置情報を返す
        public Dictionary<int, Vector2Int> nowCharaPos
        {
            get;
            private set;
        } = new Dictionary<int, Vector2Int>();

        //キャラクターの位置の変更を通知するイベント
        private Subject<Vector2Int> myCharaMovePos = new Subject<Vector2Int>();
        public IObservable<Vector2Int> MyCharaMovePos
        {
            get { return myCharaMovePos; }
        }

        /// <summary>
        /// The index in this list is the byte sent over the network: 0 up, 1 down, 2 left, 3 right.
        /// A vector not in the list gives IndexOf -1, which casts to byte 255, and the receiver
        /// rejects it at the Count check.
        /// </summary>
        private List<Vector2Int> networkDiffPosCode=new List<Vector2Int> { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right };

        private void Start()
        {
            // These lookups come before the subscriptions below, because those handlers use the
            // results.
            finishEventProvider = finishJudgeProviderObj.GetComponent<Game.Finish.IFinishEventProvider>();
            sendTapPos = GetComponent<ISendTapPosition>();
            charaMove = GetComponent<ICharacterMoveManager>();
            charaEventAnime = GetComponent<ICharacterEventMover>();
            startSignal.GameStart.Subscribe(_ =>
            {
                // Every start cell is recorded, and the local player's start cell is published so
                // that subscribers get a first position; a second GameStart would throw on the
                // duplicate Add.
                myPlayerM = Singleton<PlayersManager>.I.GetMyPlayerM;
                foreach(var player in Singleton<PlayersManager>.I.PlayerList.ToArray())
                {
                    nowCharaPos.Add(player.Id, player.StartPos);

                    if (myPlayerM.Id == player.Id)
                    {
                        myCharaMovePos.OnNext(player.StartPos);
                    }
                }

            }).AddTo(this);

            // Only the local player's exit animation is started here.
            finishEventProvider.GameFinishEvent.Subscribe(_ =>
            {
               
                charaEventAnime.DoMoveClose(myPlayerM.Id);

            }).AddTo(this);
            

            frickInputProvider = FrickProvideObj.GetComponent<IFrickDirectionProvider>();
            frickInputProvider.FrickDirectProvider.Subscribe((FrickInputProvider.FlickDirection direction) =>
            {
                // A flick that maps to the zero vector is ignored.
                var direct = frickInputProvider.FlickDirectionToVector2(direction);
                if (direct != Vector2Int.zero && startSignal.Started)
                {
                    moveMyCharacter(direct);
                }
            }).AddTo(this);
            
            // Each key has its own per-frame stream, and GetKeyDown is true only on the frame the
            // key goes down, so holding a key sends a single move.
            Observable.EveryUpdate()
                .Where(_ => Input.GetKeyDown(KeyCode.A) && startSignal.Started)
                .Subscribe(_ => 
                {
                    moveMyCharacter(Vector2Int.left);
                }).AddTo(this);

            Observable.EveryUpdate()
                .Where(_ => Input.GetKeyDown(KeyCode.D) && startSignal.Started)
                .Subscribe(_ =>
                {
                    moveMyCharacter(Vector2Int.right);
                }).AddTo(this);

            Observable.EveryUpdate()
                .Where(_ => Input.GetKeyDown(KeyCode.W)  && startSignal.Started)
                .Subscribe(_ =>
                {
                    moveMyCharacter(Vector2Int.up);
                }).AddTo(this);

            Observable.EveryUpdate()
                .Where(_ => Input.GetKeyDown(KeyCode.S) && startSignal.Started)
                .Subscribe(_ =>
                {
                    moveMyCharacter(Vector2Int.down);
                }).AddTo(this);

        }


        //ボタンにセットさせる処理
        public void OnButton_right()
        {
            if (startSignal.Started)
            {
                moveMyCharacter(Vector2Int.right);
            }
                
        }
        public void OnButton_left()
        {
            if (startSignal.Started)
            {
                moveMyCharacter(Vector2Int.left);
            }
                
        }
        public void OnButton_up()
        {
            if (startSignal.Started)
            {
                moveMyCharacter(Vector2Int.up);
            }
                
        }
        public void OnButton_down() {
            if (startSignal.Started)
            {
                moveMyCharacter(Vector2Int.down);
            }
                
        }

        //自分のキャラクターを移動させる
        private void moveMyCharacter(Vector2Int diffPos)
        {
            // Input is dropped once the game has finished or while the local character is still
            // animating, so moves cannot stack.
            if (finishEventProvider.GameFinished || charaMoveMana.AnimatingMyChara) return;
            
            if (!IntervalFlag && startSignal.Started) return;

            // The flag is cleared before the timer starts; with operationInterval 0.2, a second
            // press 0.1 s later is dropped and one 0.25 s later goes through.
            IntervalFlag = false;
            Observable.Timer(TimeSpan.FromSeconds(operationInterval))
                .Subscribe(_ => { IntervalFlag = true; }).AddTo(this);

         
            // Sending AllViaServer means the sender applies its own move only when the server
            // relays it back, so every client applies moves in the same order.
            photonView.RPC("DomoveCharacter", RpcTarget.AllViaServer, (byte)networkDiffPosCode.IndexOf(diffPos), (byte)myPlayerM.Id);

        }

        /// <summary>
        /// Sends a step for any player Id with none of the finish, animation or interval checks.
        /// </summary>
        public void moveMyCharacter(int id, Vector2Int diffPos)
        {
         
            photonView.RPC("DomoveCharacter", RpcTarget.AllViaServer, (byte)networkDiffPosCode.IndexOf(diffPos), (byte)id);
        }

        [PunRPC]
        void DomoveCharacter(byte diffPosCode, byte id)
        {
            // Codes outside the direction list, such as 255, and Ids with no recorded position are
            // ignored.
            if (diffPosCode >= networkDiffPosCode.Count) return;
            if (!nowCharaPos.ContainsKey(id)) return;

            var diffPos = networkDiffPosCode[diffPosCode];
        
            var pos = nowCharaPos[id];
            pos += diffPos;

            // Nothing happens when TouchMath.therePos rejects the target cell, so the recorded
            // position stays as it is.
            if (StageControl.TouchMath.therePos(pos))
            {
                var owner = territoryMana.territoryPlayerDate[pos.x, pos.y];
                // Example: player 2 at (3,4) with code 3 targets (4,4); if player 2 owns (4,4) it
                // moves there and records the new cell, otherwise it bumps, keeps (3,4) and (4,4)
                // is sent through SendPos.
                if (owner == null || owner.Id != id)
                {
                    charaMove.DoStayRushMove(id, diffPos);
                    sendTapPos.SendPos(id,pos);

                    return;
                }
                else
                {
                    charaMove.DoMoveCharacter(id, pos);
                    nowCharaPos[id] = pos;

                    if (id == myPlayerM.Id)
                    {
                        myCharaMovePos.OnNext(pos);
                    }
                }
            }
        }

        /// <summary>
        /// Searches rings of growing radius around pos, from stepBomEmissionSize up to twice the
        /// larger stage side, and stops at the first cell the player owns, taken in the order
        /// emissionMass_Around returns. For a 10 by 8 stage that is radii below 20. If no owned
        /// cell is found, the position is unchanged and returned as it is.
        /// </summary>
        public Vector2Int StepOnBom(int id, Vector2Int pos)
        {
            var maxSerch = StageParameter.xLength <= StageParameter.yLength ? StageParameter.yLength : StageParameter.xLength;
            maxSerch *= 2;
            var complete = false;
            for (int i = StageParameter.stepBomEmissionSize; i < maxSerch && !complete; i++)
            {   
                var ring = TouchMath.emissionMass_Around(pos, i);
                foreach (var p in ring)
                {
                    var owner = territoryMana.territoryPlayerDate[p.x, p.y];
                    if(owner != null && owner.Id == id)
                    {
                        nowCharaPos[id] = p;
                        charaMove.DoMoveStepBom(id, p);
                        if (id == myPlayerM.Id)
                        {
                            myCharaMovePos.OnNext(p);
                        }
                        Debug.Log($"立ち退き先{p.x},{p.y}");
                        complete = true;
                        break;
                    }
                }
            }
            return nowCharaPos[id];
            
        }

        /// <summary>
        /// Throws if the Id has no recorded position, for example before GameStart.
        /// </summary>
        public Vector2Int GetNowPosition(int id)
        {
            return nowCharaPos[id];
        }
        public Vector2Int GetNowMyPosition()
        {
            return nowCharaPos[myPlayerM.Id]; 
        }
    }
}
