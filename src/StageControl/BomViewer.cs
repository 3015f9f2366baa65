/*
 * Keeps one bomb sprite per grid cell, keyed by cell, with cell (x, y) drawn at world (x, y). Its
 * z depth depends on who owns the cell: cells whose territory entry isMine use myTerritory_Zpos,
 * all others use othersTerritory_Zpos. Sprites are created by BomsSet or UpdateAllBoms, and
 * UpdateAllBoms also toggles their visibility. After each TerritoryUpdate, only the cells listed
 * in beforePlayerDataDff are moved to a new depth, and cells without a sprite are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using Realtime;
using UnityEngine.Assertions;
using System;
using UniRx;

namespace StageControl
{
    public class BomViewer : MonoBehaviour, IBomViewer
    {
        [SerializeField, Range(-10, 10)] float bomZpos;
        [SerializeField] SpriteRenderer bomSpriteObj;

        [SerializeField, Range(-10, 10)] float othersTerritory_Zpos;
        [SerializeField, Range(-10, 10)] float myTerritory_Zpos;

        /// <summary>
        /// Holds sprites by grid cell; a sprite stays in the map once created, and hiding it only
        /// deactivates it.
        /// </summary>
        Dictionary<Vector2Int, SpriteRenderer> BomSprites = new Dictionary<Vector2Int, SpriteRenderer>();

        TerritoryManager territoryMana;

        private void Start()
        {
            territoryMana = Singleton<TerritoryManager>.I;
            // Refreshes depth only for cells the manager reports as changed, instead of rescanning
            // the whole grid on each update.
            territoryMana.TerritoryUpdate.Subscribe(_ =>
            {
                foreach (var changePos in territoryMana.beforePlayerDataDff)
                {
                    BomZposUpdater(changePos);
                }
            }).AddTo(this);
        }



        /// <summary>
        /// Creates a sprite for each true cell at depth bomZpos; a cell that already has a sprite
        /// makes Dictionary.Add throw, so this is meant to run on an empty map.
        /// </summary>
        public void BomsSet(bool[,] bomPos)
        {
            Debug.Log("ボムをセット（表示)した");
            for (int i = 0; i < bomPos.GetLength(0); i++)
            {
                for (int u = 0; u < bomPos.GetLength(1); u++)
                {
                    if (bomPos[i, u])
                    {
                        BomSprites.Add(new Vector2Int(i, u), SpriteSeter(new Vector2Int(i, u), bomSpriteObj));
                    }
                }
            }
        }

        /// <summary>
        /// Visits every cell, creates a missing sprite on demand, and activates it only where the
        /// cell is true. It then sets the depth from territory ownership, so this needs Start to
        /// have run first, because BomZposUpdater reads territoryMana.
        /// </summary>
        public void UpdateAllBoms(bool[,] bomPos)
        {
            for (int i = 0; i < bomPos.GetLength(0); i++)
            {
                for (int u = 0; u < bomPos.GetLength(1); u++)
                {
                    var bPos = new Vector2Int(i, u);
                    if (!BomSprites.TryGetValue(bPos, out var bomSprite))
                    {
                        bomSprite = SpriteSeter(bPos, bomSpriteObj);
                        BomSprites.Add(bPos, bomSprite);
                    }
                    bomSprite.gameObject.SetActive(bomPos[i, u]);
                    BomZposUpdater(bPos);
                }
            }
        }


        public void UpdateBoms(Dictionary<Vector2Int, bool> BomsInfo)
        {
            throw new System.NotSupportedException();
        }




        /// <summary>
        /// Rebuilds the position from the cell and sets only z. A null territory entry counts as
        /// another player's, so an unowned cell is drawn at othersTerritory_Zpos.
        /// </summary>
        private void BomZposUpdater(Vector2Int updatePos)
        {
            var territoryPlayerDate = territoryMana.territoryPlayerDate;

            if (BomSprites.TryGetValue(updatePos, out var bomSprite))
            {
                Vector3 calcPos = (Vector2)updatePos;

                if (territoryPlayerDate[updatePos.x, updatePos.y] != null && territoryPlayerDate[updatePos.x, updatePos.y].isMine)
                {
                    calcPos.z = myTerritory_Zpos;
                }
                else
                {
                    calcPos.z = othersTerritory_Zpos;
                }
                bomSprite.transform.position = calcPos;
            }
        }

        /// <summary>
        /// Uses bomZpos as the starting depth; later calls to BomZposUpdater replace it with a
        /// territory-based depth.
        /// </summary>
        private SpriteRenderer SpriteSeter(Vector2Int setPos, SpriteRenderer sprite)
        {
            var newSprite = Instantiate(sprite);
            Vector3 pos = (Vector2)setPos;
            pos.z = bomZpos;
            newSprite.transform.position = pos;

            return newSprite;
        }
    }






}
