/*
 * Draws one number sprite per grid cell and keeps each renderer in a dictionary keyed by cell.
 * NumbersSet builds the sprites for a whole board. UpdateAllNumbers redraws only the cells that
 * differ from the last full array it stored. The UpdateNumber overloads redraw single cells with a
 * short hop animation. Sprites missing at update time are created on demand through NumberObjInit.
 * Separately, bomb-position and territory events from Start re-place sprites in depth, putting
 * own-territory cells at one z and all others at another.
 */
using System.Collections.Generic;
using UnityEngine;
using Realtime;
using System;
using DG.Tweening;
using UniRx;
using System.Linq;

namespace StageControl
{
    public class NumbersView: MonoBehaviour,INumberView
    {

        [SerializeField] GameObject NumbersSprite;
        [SerializeField] NumSpriteAsset numSprites;
        /// <summary>
        /// Holds every sprite created so far; a cell with no number keeps its entry with a null
        /// sprite rather than being removed.
        /// </summary>
        private Dictionary<Vector2Int, SpriteRenderer> numberSprites = new Dictionary<Vector2Int, SpriteRenderer>();
        [SerializeField, Range(-10, 10)] float othersTerritory_Zpos;
        [SerializeField, Range(-10, 10)] float myTerritory_Zpos;
        /// <summary>
        /// Baseline for UpdateAllNumbers diffs; only NumbersSet and UpdateAllNumbers replace it, so
        /// partial updates leave it unchanged.
        /// </summary>
        private int[,] numbersNowInfo_now;
        TerritoryManager territoryMana;
        [SerializeField] GameObject IStageBomDataProviderObj;
        private IStageBomDataProvider stageBomData;
        /// <summary>
        /// The provider and territory manager must be resolved here before any update call, since
        /// NumberZposUpdater reads the territory data.
        /// </summary>
        void Start()
        {
            stageBomData = IStageBomDataProviderObj.GetComponent<IStageBomDataProvider>();
            territoryMana = Singleton<TerritoryManager>.I;
            stageBomData.UpdateBomPosEvent
                .Subscribe((pos) =>
                {
                    // Re-places the cells around a changed bomb, which are the ones whose counts
                    // may have changed.
                    var aroundPoses = TouchMath.AroundPosToList(pos);
                    NumberZposUpdater(aroundPoses);
                }).AddTo(this);
            territoryMana.TerritoryUpdate
                .Subscribe((_) =>
                {
                    NumberZposUpdater(territoryMana.beforePlayerDataDff);
                }).AddTo(this);
            // Zero-filled baseline, so before NumbersSet runs, every nonzero cell counts as
            // changed.
            numbersNowInfo_now = new int[StageParameter.xLength, StageParameter.yLength];
        }
        //全Numbers画像リセットみたいな
        public void NumbersSet(bool[,] bomPos,int[,] Numbers)
        {
            Debug.Log("すべてのNumber表示した");
            // Stores a copy, so later changes the caller makes to its own array don't alter the
            // baseline.
            numbersNowInfo_now = Numbers.Clone() as int[,];
            for (int x=0;x<Numbers.GetLength(0);x++)
            {
                for(int y=0;y<Numbers.GetLength(1);y++)
                {
                    // Sprites are made only for nonzero, non-bomb cells; Dictionary.Add throws if
                    // a cell already has one, so this expects an empty map.
                    if (Numbers[x,y]!=0 && !bomPos[x,y])
                    {
                        GameObject number = Instantiate(NumbersSprite);
                        SpriteRenderer spriteRenderer = number.GetComponent<SpriteRenderer>();
                        numberSprites.Add(new Vector2Int(x, y), spriteRenderer);
                        number.transform.position = new Vector3(x, y, 1);
                        // Sprite lists start at 1, e.g. a count of 3 uses numSprite[2].
                        spriteRenderer.sprite = numSprites.numSprite[Numbers[x, y]-1];
                    }
                }
            }
        }

        //numbersの全更新(爆発したとき)
        public void UpdateAllNumbers(bool[,] bomPos, int[,] Numbers)
        {
            // The log reads cell (2,2), so the board must be at least 3 by 3 or this throws.
            Debug.Log("すべてのNumber更新した"+ Numbers[2,2]);
            for (int x = 0; x < Numbers.GetLength(0); x++)
            {
                for (int y = 0; y < Numbers.GetLength(1); y++)
                {
                    if (numbersNowInfo_now[x, y] != Numbers[x, y])//前回送られてきた時と内容が違う場合だけ更新する
                    {
                        var updatePos = new Vector2Int(x, y);
                        if (!numberSprites.TryGetValue(updatePos,out SpriteRenderer setSpriterendere))
                        {
                            setSpriterendere = NumberObjInit(Numbers[x, y], updatePos);
                            // NumberObjInit has already registered this renderer, so this
                            // assignment just writes the same value.
                            numberSprites[updatePos] = setSpriterendere;
                        }
                        if (Numbers[x,y]==0||bomPos[x,y])
                        {
                            setSpriterendere.sprite = null;
                        }
                        else
                        {
                            setSpriterendere.sprite = numSprites.numSprite[Numbers[x, y] - 1];
                        }
                    }
                }
            }
            // Stored last, so the next call diffs against this board.
            numbersNowInfo_now = Numbers.Clone() as int[,];
        }

        //部分更新
        public void UpdateNumber(Vector2Int updateBompos, int[,] numbers, bool[,] bomPos)
        {
            // Every cell TouchMath returns here is redrawn with its current count, whether or not
            // the count changed.
            foreach (var pos in TouchMath.AroundPos(updateBompos))
            {
                int num = numbers[pos.x, pos.y];
                NumSpriteUpdater(num, pos, bomPos);
            }
            // The changed cell is cleared last, overriding anything the loop above drew there; a
            // removed bomb's cell then shows its own count.
            if(numberSprites.TryGetValue(updateBompos,out SpriteRenderer spriteRenderer))
            {
                spriteRenderer.sprite = null;
            }
            if (!bomPos[updateBompos.x, updateBompos.y]) NumSpriteUpdater(numbers[updateBompos.x, updateBompos.y], updateBompos, bomPos);
        }
        //部分更新
        public void UpdateNumber(Dictionary<Vector2Int, int> numbersInfos, bool[,] bomPos)
        {

            // Each entry gives a cell and its new count, drawn as given without checking the
            // baseline.
            foreach (var updateData in numbersInfos)
            {
                var updatePos = updateData.Key;
                NumSpriteUpdater(numbersInfos[updatePos], updatePos, bomPos);
            }
        }
        /// <summary>
        /// Numを変更した時にSpriteを更新する
        /// </summary>
        private void NumSpriteUpdater(int num, Vector2Int pos,bool[,] bomPos)
        {
            if (!numberSprites.TryGetValue(pos,out SpriteRenderer setSpriterendere))
            {
                setSpriterendere = NumberObjInit(num, pos);
                numberSprites[pos] = setSpriterendere;
            }
            // Zero, negative or bomb cells are blanked at once with no animation.
            if(num <= 0 || bomPos[pos.x, pos.y])
            {
                setSpriterendere.sprite = null;
                return;
            }
            var numTrans = setSpriterendere.transform;
            NumberZposUpdater(pos);
            // Read after the depth update, so the hop returns to the territory-correct position.
            var originalPos = setSpriterendere.transform.position;
            // Raises the sprite 0.5 units over 0.2 s, swaps the sprite image at the top, then
            // moves it back in 0.1 s.
            DOTween.Sequence()
                .Append(numTrans.DOMoveY(0.5f, 0.2f).SetRelative())
                .OnComplete(() =>
                {
                    setSpriterendere.sprite = numSprites.numSprite[num-1];
                    DOTween.Sequence()
                             .Append(numTrans.DOMove(originalPos, 0.1f));
                });
            
        }
        private void NumberZposUpdater(List<Vector2Int> updatePoses)
        {
            foreach(var pos in updatePoses)
            {
                NumberZposUpdater(pos);
            }
        }
        /// <summary>
        /// Only cells that already have a sprite move; for example, a cell at (3,4) owned by this
        /// player goes to (3,4,myTerritory_Zpos).
        /// </summary>
        private void NumberZposUpdater(Vector2Int updatePos)
        {
            var myTerritorys = territoryMana.territoryPlayerDate;
            if (numberSprites.TryGetValue(updatePos,out SpriteRenderer setSpriterendere))
            {
                var updatePosVector3 = (Vector3)(Vector2)updatePos;
                // A null territory entry counts as someone else's.
                if (myTerritorys[updatePos.x, updatePos.y] != null&& myTerritorys[updatePos.x, updatePos.y].isMine) 
                {
                    updatePosVector3.z = myTerritory_Zpos;
                }
                else {
                    updatePosVector3.z = othersTerritory_Zpos;
                }
                setSpriterendere.transform.position = updatePosVector3;
            }

        }

        /// <summary>
        /// Adds the renderer to the map itself, so callers must not call Add for the same cell
        /// again.
        /// </summary>
        private SpriteRenderer NumberObjInit(int num,Vector2Int pos)
        {
            GameObject createNumberObj = Instantiate(NumbersSprite);
            SpriteRenderer createSpriteRendere = createNumberObj.GetComponent<SpriteRenderer>();
            numberSprites.Add(pos, createSpriteRendere);
            createSpriteRendere.sprite = num > 0 ? numSprites.numSprite[num - 1] : null;
            // A new sprite starts at the own-territory depth, then NumberZposUpdater sets its
            // place.
            createNumberObj.transform.position = new Vector3(pos.x, pos.y,myTerritory_Zpos);
            NumberZposUpdater(pos);
            return createSpriteRendere;
        }

    }
}
