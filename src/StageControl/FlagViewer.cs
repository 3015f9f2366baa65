using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StageControl
{
    /// <summary>
    /// Shows at most one flag per cell. Removed flags are hidden and kept for reuse.
    /// </summary>
    public class FlagViewer : MonoBehaviour, IflagView
    {
        List<SpriteRenderer> flagPoolHide = new List<SpriteRenderer>();
        Dictionary<Vector2Int, SpriteRenderer> flagPool = new Dictionary<Vector2Int, SpriteRenderer>(16);
        [SerializeField, Range(-10, 10)] float floagZpos;
        [SerializeField] SpriteRenderer flagSpriteObj;

        public void SetFlag(Vector2Int setPos)
        {
            Vector3 cashPos = (Vector2)setPos;
            cashPos.z = floagZpos;

            // The first hidden flag is reused before a new one is made.
            if (flagPoolHide.Any())
            {
                var fe = flagPoolHide[0];
                fe.gameObject.SetActive(true);
                fe.transform.position = cashPos;
                flagPoolHide.RemoveAt(0);
                // Dictionary.Add throws if setPos already has a flag, so a cell must be cleared
                // before it is flagged again.
                flagPool.Add(setPos, fe);
            }
            else
            {
                var bb = Instantiate(flagSpriteObj);
                bb.transform.position = cashPos;
                flagPool.Add(setPos, bb);
            }

        }

        public void CloseFlag(Vector2Int setPos)
        {
            // The indexer throws KeyNotFoundException when setPos has no flag.
            var fe = flagPool[setPos];
            fe.gameObject.SetActive(false);
            flagPool.Remove(setPos);
            flagPoolHide.Add(fe);
        }

        /// <summary>
        /// Hides every flag and moves it to the reuse list. The dictionary is cleared after the
        /// loop because it cannot change during foreach.
        /// </summary>
        public void CloseFlagAll()
        {
            foreach(var girbage in flagPool.Values)
            {
                girbage.gameObject.SetActive(false);
                flagPoolHide.Add(girbage);
            }
            flagPool.Clear();
        }
    }
}
