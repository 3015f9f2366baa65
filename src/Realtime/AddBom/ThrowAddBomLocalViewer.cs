/*
 * Plays a local animation of bombs flying from the player's character to each target cell, reusing
 * hidden sprite instances from a small pool.
 */
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Character;
using DG.Tweening;

namespace Realtime.AddBom
{
    public class ThrowAddBomLocalViewer : MonoBehaviour, IThrowAddBomLocalViewer
    {
        [SerializeField]
        private SpriteRenderer BomSprite;
        private CharactersPosManager charaPosInfoProvide;
        /// <summary>
        /// Holds idle sprites only; a sprite is removed while it flies and added back when its
        /// tween completes.
        /// </summary>
        List<SpriteRenderer> BomCashe = new List<SpriteRenderer>(16);
        [SerializeField]
        private float viewBomPos_Z = 1;


        void Start()
        {
            charaPosInfoProvide = Singleton_PunCallBacks<CharactersPosManager>.I;
        }

        public void AddBomView(Vector2Int[] bomPoses)
        {
            //MEMO キャラクターの位置から
            var pos = (Vector3)(Vector2)charaPosInfoProvide.GetNowMyPosition();

            pos.z = viewBomPos_Z;

            foreach (var bomPos in bomPoses)
            {
                // A new instance is made only when none is idle, so a first throw of 3 cells
                // creates 3 sprites and a later throw of 3 reuses them.
                if (BomCashe.Count == 0)
                {
                    BomCashe.Add(Instantiate(BomSprite));
                }
                var bomSpriteObj = BomCashe[0];
                var bomTrans = bomSpriteObj.transform;

                //場所設定・表示
                bomTrans.gameObject.SetActive(true);
                bomTrans.position = pos;

                BomCashe.RemoveAt(0);

                var targetPos = (Vector3)(Vector2)bomPos;
                targetPos.z = viewBomPos_Z;

                //アニメーション設定
                DOTween.Sequence()
                    .Append(bomTrans.DOMove(targetPos, 0.5f))
                    .Join(bomTrans.DOLocalRotate(new Vector3(0, 0, 360), 0.5f, RotateMode.WorldAxisAdd))
                    .OnComplete(() =>
                    {
                        bomTrans.gameObject.SetActive(false);
                        BomCashe.Add(bomSpriteObj);
                    });

            }
        }
    }
}
