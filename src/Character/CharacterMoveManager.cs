/*
 * Creates one sprite object per player when the game starts, stores its transform by player Id,
 * and then plays DOTween sequences on those transforms for a step, a blocked bump, a bomb
 * knock-back and a closing exit. The GameStart subscription must have run before any Do method is
 * called, or the dictionary lookup throws. Every sequence for the local player's Id passes through
 * checkMyCharaAnimated. That keeps AnimatingMyChara true until the sequence reaches its end, and
 * the position manager reads the flag to drop input while it is true.
 */
using System.Linq;
using UnityEngine;
using System;
using UniRx;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using Realtime;
using TMPro;

namespace Character
{
    
    public class CharacterMoveManager : MonoBehaviour,ICharacterMoveManager,ICharacterEventMover
    {
        [SerializeField] private CharactersAsset characterSprites;
        [SerializeField] private GameObject charaPrefab;
        [SerializeField] private StartSignal startSignal;

        /// <summary>
        /// Keyed by player Id and filled only in the GameStart handler; Add throws if two players
        /// share an Id.
        /// </summary>
        private Dictionary<int, Transform> charaTransforms = new Dictionary<int, Transform>(32);
        /// <summary>
        /// True from the moment a local-player sequence is built until the callback appended at its
        /// end runs; other players' sequences never touch it.
        /// </summary>
        public bool AnimatingMyChara
        {
            get;
            private set;
        }

        void Start()
        {
            transform.position = Vector2.zero;
            startSignal.GameStart.Subscribe(_ => 
            {
                // The player list is copied with ToArray before the loop, so the loop works on a
                // snapshot of it.
                foreach (var p in Singleton<PlayersManager>.I.PlayerList.ToArray())
                {
                    int characterId = p.CharacterSkinId;
                    var chara = Instantiate(charaPrefab);

                    // The z of -11 is the same one DoMoveCharacter and DoMoveStepBom set, so moves
                    // never change a character's depth.
                    chara.transform.position = new Vector3(p.StartPos.x, p.StartPos.y, -11);

                    // CharacterSkinId is used directly as an index into the sprite list, so an id
                    // outside it throws.
                    chara.GetComponent<SpriteRenderer>().sprite = characterSprites.Characters[characterId];

                    // Only other players get a name label, written to the TextMeshPro on the first
                    // child; the local player's label is left as in the prefab.
                    if (!p.isMine)
                    {
                        chara.transform.GetChild(0).GetComponent<TextMeshPro>().text = p.nickName;
                    }

                    charaTransforms.Add(p.Id, chara.transform);
                }
            }).AddTo(this);
        }


        /// <summary>
        /// Moves for 0.3 s while shrinking to 0.8 scale (Join runs the two together), then grows
        /// back to 1 over 0.3 s, so the sequence lasts 0.6 s.
        /// </summary>
        public void DoMoveCharacter(int id, Vector2 pos)
        {
            var setPos = (Vector3)pos;
            setPos.z = -11;
       
            var chara = charaTransforms[id];

            var sequence = DOTween.Sequence();
            sequence.Append(chara.
                DOMove(setPos, 0.3f)
                .SetEase(Ease.OutQuad)

                ).Join(chara.DOScale(new Vector3(0.8f, 0.8f, 1f), 0.3f)

                ).Append(chara.DOScale(new Vector3(1f, 1f, 1f), 0.3f));
            


            checkMyCharaAnimated(id, sequence);

        }

        /// <summary>
        /// Jumps once in place for 0.5 s, then moves to pos for 1 s while spinning a full 360
        /// degrees, 1.5 s in all; the object was created without a parent, so the local jump target
        /// equals its world position.
        /// </summary>
        public void DoMoveStepBom(int id, Vector2 pos)
        {
            var setPos = (Vector3)pos;
            setPos.z = -11;

            var chara = charaTransforms[id];

            var sequence =DOTween.Sequence();
            sequence.Append(chara.DOLocalJump(chara.position,0.5f,1,0.5f).SetEase(Ease.OutQuad)).
                Append(chara.DOMove(setPos,1).SetEase(Ease.OutQuad))
                .Join(chara.DORotate(new Vector3(0, 0, 360), 1, RotateMode.WorldAxisAdd));

            checkMyCharaAnimated(id, sequence);
        }

        /// <summary>
        /// Pushes 0.3 of the vector and pulls it back with relative moves, so the character ends
        /// where it began; for (1,0) it goes +0.3 on x, then -0.3, and z is zeroed so depth stays
        /// put.
        /// </summary>
        public void DoStayRushMove(int id,Vector2 vector)
        {
            var chara = charaTransforms[id];

            var setVector = (Vector3)vector;
            setVector.z = 0;

            var sequence = DOTween.Sequence();
            sequence.Append
                (chara.DOMove(setVector * 0.3f, 0.3f)
                  .SetRelative()).
                Append
                (chara.DOMove(setVector * -0.3f, 0.3f)
                    .SetRelative());

            checkMyCharaAnimated(id, sequence);
        }

        //ゲーム終了時，画面から閉じるように退場
        public void DoMoveClose(int id)
        {        
            var chara = charaTransforms[id];
            var sequence = DOTween.Sequence();
            sequence.Append(chara.DOMoveY(3, 2).SetRelative())
                .Join(chara.DOScaleX(0, 2)).Join(chara.GetComponent<SpriteRenderer>().DOFade(endValue : 0, duration : 2))
               ;
        }

        /// <summary>
        /// The clearing callback is appended to whatever the sequence holds at this point, which is
        /// why every Do method calls this only after adding all of its tweens.
        /// </summary>
        private void checkMyCharaAnimated(int id,Sequence sequence)
        {
            if (Singleton<PlayersManager>.I.GetMyPlayerM.Id == id)
            {
                AnimatingMyChara = true;
                sequence.AppendCallback(() =>
                {
                    AnimatingMyChara = false;
                });
            }
        }
    }
}
