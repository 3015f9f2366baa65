/*
 * Extends the Joystick base so that it reports stick movement as streams. While the pointer is
 * held, Update emits the scaled stick vector every frame and keeps a rounded copy of it. On
 * release, that last rounded value is emitted as a whole-cell offset.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine;
using UniRx;

namespace Game.TouchManager
{
    public class JoyStickInputProvider : Joystick
    {
        private Subject<Vector2Int> fingerOutToMassDiff = new Subject<Vector2Int>();
        public IObservable<Vector2Int> FingerOutToMassDiff => fingerOutToMassDiff;
        private Vector2Int lastDirection;
        Subject<Vector2> fingerDiffPos = new Subject<Vector2>();
        public IObservable<Vector2> FingerPosUpdater => fingerDiffPos;
        bool usingJoyStick;
        public override void OnPointerUp(PointerEventData eventData)
        {
            Singleton<UsingUICheckManager>.I.OnUsingButtons();
            base.OnPointerUp(eventData);
            usingJoyStick = false;
            // Sends the value rounded in the last Update while held, not one taken from the
            // release event.
            fingerOutToMassDiff.OnNext(lastDirection);
        }
        public override void OnPointerDown(PointerEventData eventData)
        {
            Singleton<UsingUICheckManager>.I.OnUsingButtons();
            base.OnPointerDown(eventData);
            usingJoyStick = true;
        }

        void Update()
        {
            if (usingJoyStick)
            {
                // Example: Direction (0.4,0.9) with sensitivity 2 gives (0.8,1.8), which rounds to
                // (1,2).
                lastDirection = Vector2Int.RoundToInt(Direction * DirectValueSensitivity);
                fingerDiffPos.OnNext(Direction * DirectValueSensitivity);
            }
        }

    }
}
