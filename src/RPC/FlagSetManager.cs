/*
 * Shows the start flag through the serialized FlagViewer and reports each change as an event:
 * SetFlag passes its grid cell on, and CloseFlagAll sends one Unit.
 */
using System;
using StageControl;
using UniRx;
using UnityEngine;

namespace RPC
{
    /// <summary>
    /// スタートの旗を FlagViewer に立てさせ、立てた・片付けたを知らせる。
    /// </summary>
    public class FlagSetManager : MonoBehaviour, IflagView
    {
        [SerializeField] private FlagViewer flagViewer;

        private Subject<Vector2Int> flagSetEvent = new Subject<Vector2Int>();
        public IObservable<Vector2Int> FlagSetEvent => flagSetEvent;
        private Subject<Unit> removeFlagEvent = new Subject<Unit>();
        public IObservable<Unit> RemoveFlagEvent => removeFlagEvent;

        public void SetFlag(Vector2Int setPos)
        {
            flagViewer.SetFlag(setPos);
            // Emitted only after the viewer call returns, so subscribers hear of a flag already
            // drawn.
            flagSetEvent.OnNext(setPos);
        }

        //ゲーム開始時に全部片付ける
        public void CloseFlagAll()
        {
            flagViewer.CloseFlagAll();
            removeFlagEvent.OnNext(Unit.Default);
        }
    }
}
