/*
 * Builds two stacked layers of sprites, one per grid cell, and repaints them whenever
 * TerritoryManager reports ownership changes. Start sizes both arrays from StageParameter, places
 * the cells at integer world coordinates, then subscribes to TerritoryUpdate. Each update walks
 * only the positions listed in beforePlayerDataDff and reads each cell's owner from
 * territoryPlayerDate. A newly owned cell gets its territory sprite at once on the back layer,
 * while the front cell plays a short fly-off animation and is then reset in place showing the same
 * territory sprite.
 */
using UnityEngine;
using DG.Tweening; 
using System;
using UniRx;

namespace Realtime
{
public class CellBackgroundManager : MonoBehaviour//マスの背景の陣地とかのマネージャー
{
     /// <summary>
     /// The two z fields are the only thing separating the ground layer, which holds territory
     /// sprites, from the animated layer, which holds cell sprites.
     /// </summary>
     [SerializeField] [Range(-10f,10f)]float backgrroundCell_Zpos; 
     [SerializeField] [Range(-10f,10f)]float animationCell_Zpos; 
     [SerializeField] TerritorySpriteAsset territoryAsset;
     [SerializeField] Sprite normalCell;
     [SerializeField] SpriteRenderer cellSpritePrefab;
     [SerializeField] SpriteRenderer territorySpritePrefab;
     [SerializeField] TerritoryManager territoryMana;
     SpriteRenderer[,] cellSprite_normal;
     SpriteRenderer[,] cellSprite_territory;
     Sprite[] territorySprites;
     PlayerM myPlayerM; 
     [SerializeField] [Range(0f,10f)]float cellFadeAnimeMoveRange;
     PlayerM MyPlayerM {
        get {
            if(myPlayerM == null){
                myPlayerM = PlayersManager.I.GetMyPlayerM;
            }
            return myPlayerM;
        }
     }
     void Start()
     {
         territorySprites = territoryAsset.sprites;
         // Both arrays must be allocated before StartShowCells fills them and before the first
         // TerritoryUpdate indexes them.
         cellSprite_normal = new SpriteRenderer[Realtime.StageParameter.xLength, Realtime.StageParameter.yLength];
         cellSprite_territory = new SpriteRenderer[Realtime.StageParameter.xLength, Realtime.StageParameter.yLength];
         StartShowCells(Realtime.StageParameter.xLength, Realtime.StageParameter.yLength);
         territoryMana.TerritoryUpdate.Subscribe(_ =>  
            {
                PlayerM[,] playerDatas = territoryMana.territoryPlayerDate;
                foreach (Vector2Int updatePos in territoryMana.beforePlayerDataDff)
                {
                    PlayerM owner = playerDatas[updatePos.x, updatePos.y];
                    if(owner == null){
                        // Losing an owner only swaps the front cell back to normalCell; the
                        // territory layer keeps its last sprite.
                        cellSprite_normal[updatePos.x, updatePos.y].sprite = normalCell;
                    }else{
                        // backColorCode is used directly as an index, so it must lie within the
                        // asset's sprite array.
                        cellSprite_territory[updatePos.x, updatePos.y].sprite = territorySprites[owner.backColorCode];
                        //新しい領域が出来た
                        SpriteRenderer fadeSpriteRen = cellSprite_normal[updatePos.x, updatePos.y];
                        Transform fadeTrans = fadeSpriteRen.transform;
                        // All four tweens run together for 0.5 s and are relative: the move shifts
                        // x and y by the same random amount within plus or minus
                        // cellFadeAnimeMoveRange, scale drops by 0.5, rotation adds 90 degrees and
                        // alpha drops by 0.2.
                        DOTween.Sequence()
                        .Append(fadeTrans.DOMove(Vector2.one * UnityEngine.Random.Range(-cellFadeAnimeMoveRange, cellFadeAnimeMoveRange), 0.5f).SetRelative())
                        .Join(fadeTrans.DOScale(new Vector3(-0.5f,-0.5f,animationCell_Zpos), 0.5f).SetRelative())
                        .Join(fadeTrans.DOLocalRotate(new Vector3(0f,0f,90f), 0.5f).SetRelative())
                        .Join(fadeSpriteRen.DOFade(-0.2f, 0.5f).SetRelative())
                        .OnComplete(() => 
                        {
                            //反転
                            Vector3 pos = (Vector2)updatePos;
                            pos.z = animationCell_Zpos;
                            // Restores the start state from StartShowCells (position at updatePos,
                            // unit scale, no rotation, opaque white) so a later animation on this
                            // cell starts from the grid again; for example, updatePos (3,5)
                            // returns the sprite to (3, 5, animationCell_Zpos).
                            fadeTrans.position = pos;
                            fadeTrans.localScale = Vector3.one;
                            fadeTrans.localEulerAngles = Vector3.zero;
                            fadeSpriteRen.color = Color.white;
                            fadeSpriteRen.sprite = territorySprites[owner.backColorCode];
                        });
                    }
                }
 
            }).AddTo(this);
     }
     void StartShowCells(int x,int y){
         for(int i = 0; i < x; i++){
             for(int j = 0; j < y; j++){
                 // Cells sit at world (i, j), so grid index and world position coincide; the
                 // completion callback in Start relies on this when it resets a cell to updatePos.
                 Vector3 animationBackPos = new Vector3(i,j,animationCell_Zpos); //新しいマスの取得時のアニメはこっち
                 Vector3 backPos = new Vector3(i,j,backgrroundCell_Zpos);//地面はこっち
                 SpriteRenderer cellRen = Instantiate(cellSpritePrefab);
                 cellRen.transform.position = animationBackPos;
                 SpriteRenderer territoryRen = Instantiate(territorySpritePrefab);
                 territoryRen.transform.position = backPos;
                 cellSprite_normal[i,j] = cellRen;
                 cellSprite_territory[i,j] = territoryRen;
             }
         }
     }
}

}
