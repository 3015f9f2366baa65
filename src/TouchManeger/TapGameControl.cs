/*
 * Turns raw touch input into grid-level gestures published as observables: single taps, long taps,
 * drag deltas in world space, and two-finger distance. One touch goes through a small state
 * machine in nowType. singleStop means the finger is still near where it went down. singleMove
 * means it left that area this frame, and it becomes notTap on the next frame. notTap means
 * dragging, or a touch that is finished. A tap fires on release only while the state is still
 * singleStop. A long-tap loop fires after about a second of staying still and then moves the state
 * away from singleStop, so that release does not also fire a tap. Screen points become cells by
 * rounding world coordinates.
 */
using System;
using UniRx;
using UnityEngine;
using Cysharp.Threading.Tasks;
using System.Threading;

namespace TouchManeger
{
    public class TapGameControl : MonoBehaviour
    {
        /// <summary>
        /// Distance in world units, per axis: a finger more than 3 units from where it went down,
        /// in x or y, counts as moving.
        /// </summary>
        float diffSens = 3;
        /// <summary>
        /// Counted in 100 ms steps, so 10 gives about one second before a long tap fires.
        /// </summary>
        int longTapTime = 10;


        TouchType nowType;

        Vector2 nowPos;
        Vector2 beforePos;
        Camera cam;

        Subject<float> pinchSizeSub = new Subject<float>();
        Subject<Vector2> moveDisSub = new Subject<Vector2>();
        Subject<Vector2Int> tapPosSub = new Subject<Vector2Int>();
        Subject<Vector2Int> longTapSub = new Subject<Vector2Int>();


        public IObservable<float> pinchObservable => pinchSizeSub;
        public IObservable<Vector2> FingerDistance => moveDisSub;
        public IObservable<Vector2Int> TapPosition => tapPosSub;
        public IObservable<Vector2Int> longTimeTap => longTapSub;

        void Start()
        {
            cam = Camera.main;
        }


        /// <summary>
        /// Fires a tap only when called during the frame in which the left mouse button is
        /// released.
        /// </summary>
        public void TapScreen_UI()
        {
            if (Input.GetMouseButtonUp(0))
            {
                tapPosSub.OnNext(PosToMass(Input.mousePosition));
            }
        }


        // Update is called once per frame
        void Update()
        {
            // One finger taps or drags, two fingers pinch.
            if (Input.touchCount == 1)
            {
                var touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    nowType = TouchType.singleStop;
                    beforePos = touch.position;
                }
                // While dragging (notTap) the distance is from the last frame, before that from
                // where the finger went down.
                if (nowType == TouchType.notTap) beforePos = nowPos;
                // A finger that has moved drags for the rest of the touch, from its start.
                if (nowType == TouchType.singleMove) nowType = TouchType.notTap;
                nowPos = touch.position;
                tapCountOne(touch);
            }
            else if (Input.touchCount == 2)
            {
                PinchTap();
            }
        }

        void tapCountOne(Touch touch)
        {

            // Setting notTap before publishing makes the release count as a tap just once.
            if (touch.phase == TouchPhase.Ended && nowType == TouchType.singleStop)
            {
                nowType = TouchType.notTap;//なんもしない
                tapPosSub.OnNext(PosToMass(nowPos));
            }

            // Measures from the touch's starting point, since beforePos is not advanced until
            // dragging begins; for example, a 2-unit shift stays singleStop and a 4-unit shift
            // becomes singleMove.
            if (nowType != TouchType.notTap)
            {
                var dif = cam.ScreenToWorldPoint(nowPos) - cam.ScreenToWorldPoint(beforePos);


                if (Math.Abs(dif.x) < diffSens && Math.Abs(dif.y) < diffSens)
                {
                    nowType = TouchType.singleStop;

                    // Started without awaiting; each loop ends on its own as soon as the state
                    // leaves singleStop.
                    LongTapping().Forget();
                }
                else
                {
                    nowType = TouchType.singleMove;
                }
            }




            // Publishes the world-space movement since the last frame; in the frame a drag begins,
            // it is measured from the touch's starting point.
            if (nowType == TouchType.notTap)
            {
                Vector2 dir = cam.ScreenToWorldPoint(nowPos) - cam.ScreenToWorldPoint(beforePos);
                moveDisSub.OnNext(dir);
            }

        }

        /// <summary>
        /// Emits the raw screen-pixel distance between the two fingers each frame, not how much it
        /// changed.
        /// </summary>
        void PinchTap()
        {
            var first = Input.GetTouch(0);
            var second = Input.GetTouch(1);
            var curDis = Vector2.Distance(first.position, second.position);
            pinchSizeSub.OnNext(curDis);
        }

        async UniTask LongTapping()
        {
            int count = 0;
            while (true)
            {
                if (nowType != TouchType.singleStop)
                {
                    break;
                }
                else
                {
                    // Once the count is reached, switching to singleMove ends this loop on its
                    // next check. The next Update then turns it into notTap, so dragging output
                    // starts and the release fires no tap.
                    if (count >= longTapTime)
                    {
                        nowType = TouchType.singleMove;
                        longTapSub.OnNext(PosToMass(nowPos));
                    }
                    count++;
                    // Uses scaled time, so a time scale of zero holds the long tap back.
                    await UniTask.Delay(100, ignoreTimeScale: false, PlayerLoopTiming.Update, CancellationToken.None);
                }
            }
        }



        /// <summary>
        /// Rounds to the nearest cell; world (2.4, 3.6) becomes cell (2, 4).
        /// </summary>
        Vector2Int PosToMass(Vector2 Screenpos)
        {
            var worldPos = (Vector2)cam.ScreenToWorldPoint(Screenpos);
            return new Vector2Int(Mathf.RoundToInt(worldPos.x), Mathf.RoundToInt(worldPos.y));
        }

        Vector2 ScreenToWorld(Vector2 screenPos)
        {
            return cam.ScreenToWorldPoint(screenPos);
        }
    }
}
