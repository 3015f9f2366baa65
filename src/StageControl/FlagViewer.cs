/*
 * Shows flag sprites on grid cells through a pool: active flags are keyed by cell, and closed
 * flags go to a hidden list for reuse. SetFlag takes a hidden flag when one exists and
 * instantiates a new one otherwise, while CloseFlag and CloseFlagAll move flags back to the hidden
 * list. Flags are never destroyed here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StageControl
{
    public class FlagViewer : MonoBehaviour, IflagView
    {
        List<SpriteRenderer> flagPoolHide = new List<SpriteRenderer>();
        Dictionary<Vector2Int, SpriteRenderer> flagPool = new Dictionary<Vector2Int, SpriteRenderer>(16);
        [SerializeField, Range(-10, 10)] float floagZpos;
        [SerializeField] SpriteRenderer flagSpriteObj;

        /// <summary>
        /// A cell may hold only one flag: setting a flag on an already flagged cell makes
        /// Dictionary.Add throw.
        /// </summary>
        public void SetFlag(Vector2Int setPos)
        {
            Vector3 pos = (Vector2)setPos;
            pos.z = floagZpos;

            if (flagPoolHide.Any())
            {
                var flag = flagPoolHide[0];
                flag.gameObject.SetActive(true);
                flag.transform.position = pos;
                flagPoolHide.RemoveAt(0);
                flagPool.Add(setPos, flag);
            }
            else
            {
                var flag = Instantiate(flagSpriteObj);
                flag.transform.position = pos;
                flagPool.Add(setPos, flag);
            }

        }

        /// <summary>
        /// The cell must currently have a flag; the indexer throws KeyNotFoundException otherwise.
        /// </summary>
        public void CloseFlag(Vector2Int setPos)
        {
            var flag = flagPool[setPos];
            flag.gameObject.SetActive(false);
            flagPool.Remove(setPos);
            flagPoolHide.Add(flag);
        }

        /// <summary>
        /// Every active flag is hidden and pooled, then the map is cleared, so SetFlag can be used
        /// again on any cell.
        /// </summary>
        public void CloseFlagAll()
        {
            foreach(var flag in flagPool.Values)
            {
                flag.gameObject.SetActive(false);
                flagPoolHide.Add(flag);
            }
            flagPool.Clear();
        }
    }
}
