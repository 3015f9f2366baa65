/*
 * Builds one background sprite object per stage cell and recolours the cells whenever the
 * territory changes. Start spawns a StageParameter.xLength by yLength grid of prefab instances at
 * (x, y, 1) and keeps their SpriteRenderers. It then subscribes to TerritoryUpdate, and each
 * update walks the owner grid and swaps in the sprite chosen by each owner's backColorCode.
 */
using Realtime;
using UniRx;
using UnityEngine;

public class BackGroundColorView : MonoBehaviour
{
    [SerializeField]TerritorySpriteAsset backSprites;
    [SerializeField]GameObject backgrounPrefab;
    SpriteRenderer[,] spriteRenderes;
    [SerializeField]TerritoryManager territory;
    
    void Start()
    {
        spriteRenderes=new SpriteRenderer[StageParameter.xLength,StageParameter.yLength];
        for(int x=0;x<spriteRenderes.GetLength(0);x++)
        {
            for(int y=0;y<spriteRenderes.GetLength(1);y++)
            {
                var obj=Instantiate(backgrounPrefab);
                obj.transform.position=new Vector3(x,y,1);
                spriteRenderes[x,y]=obj.GetComponent<SpriteRenderer>();
            }
        }

        territory.TerritoryUpdate.Subscribe(
            _ =>
            {
                var data=territory.territoryPlayerDate;
                for(int x=0;x<data.GetLength(0);x++)
                {
                    for(int y=0;y<data.GetLength(1);y++)
                    {
                        var player=data[x,y];
                        // Cells with no owner are skipped, so they keep whichever sprite they last
                        // showed.
                        if(player!=null)
                            ViewUpdateColor(new Vector2Int(x,y),player.backColorCode);
                    }
                }
            }).AddTo(this);
        
    }
    void ViewUpdateColor(Vector2Int pos,int spriteCode)
    {
        spriteRenderes[pos.x,pos.y].sprite=backSprites.sprites[spriteCode];
    }

}
