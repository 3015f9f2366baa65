/*
 * Turns raw pointer input into game events: a direction or tap on a subject, plus the screen
 * position and grid cell of each tap. Start picks the mode once: off mobile, a left mouse press at
 * once counts as a tap. On mobile, Update follows the first touch, storing its start point on
 * Began and calling JudgeFlick on Ended. JudgeFlick compares the start-to-end span with
 * FlickMinRange and emits either TAP or the dominant axis direction. Subscribers get a cell from
 * PosToMass, which rounds the world point under the screen position.
 */
using System;
using UniRx;
using UnityEngine;

namespace Game.TouchManager
{
    public class FrickInputProvider : MonoBehaviour,IFrickDirectionProvider,ITapposProvider
    {
        /// <summary>
        /// Emits one FlickDirection per finished gesture: TAP, UP, RIGHT, DOWN or LEFT; NONE is
        /// never emitted here.
        /// </summary>
        Subject<FlickDirection> frickDirectProvider = new Subject<FlickDirection>();
        public IObservable<FlickDirection> FrickDirectProvider => frickDirectProvider;
        Subject<Vector2> screenTapPosProvider = new Subject<Vector2>();
        public IObservable<Vector2> ScreenTapPosProvider => screenTapPosProvider;
        Subject<Vector2Int> screenTapMassProvider = new Subject<Vector2Int>();
        public IObservable<Vector2Int> ScreenTapMassProvider => screenTapMassProvider;
        //フリック入力に必要な距離.
        [SerializeField] Vector2 FlickMinRange = new Vector2(30, 30);
        Camera cam;
        /// <summary>
        /// Set in Start, so it holds false until Start has run.
        /// </summary>
        bool withOutMobile;
        Vector2 inputStart;//入力位置開始.
        Vector2 inputEnd;//入力終了位置.
        /// <summary>
        /// NONE and TAP, and any other value, map to Vector2Int.zero.
        /// </summary>
        public Vector2Int FlickDirectionToVector2(FlickDirection direction)
        {
            return direction switch
            {
                FlickDirection.UP => Vector2Int.up,
                FlickDirection.DOWN => Vector2Int.down,
                FlickDirection.LEFT => Vector2Int.left,
                FlickDirection.RIGHT => Vector2Int.right,
                _ => Vector2Int.zero,
            };
        }
        // Update is called once per frame
         void Update()
        {
            GetInputVector();
        }
        //入力判定.
         void GetInputVector()
        {
            // Off mobile only mouse presses count, so no flick directions are produced there, only
            // TAP.
            if (withOutMobile)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    var p = (Vector2)Input.mousePosition;
                    screenTapPosProvider.OnNext(p);
                    screenTapMassProvider.OnNext(PosToMass(p));
                    frickDirectProvider.OnNext(FlickDirection.TAP);
                }
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    // Only the first touch is tracked, so extra fingers are ignored.
                    Touch t = Input.touches[0];
                    if (t.phase == TouchPhase.Began)
                    {
                        inputStart = t.position;
                    }
                    else if (t.phase == TouchPhase.Ended)
                    {
                        inputEnd = t.position;
                        JudgeFlick();
                    }
                }
                else
                {
                    // A frame with no touches clears the stored start point.
                    ResetParameter();
                }
            }
        }

        //フリック入力の処理.
         void JudgeFlick()
        {
            // Example: start (100,100) and end (160,110) give span (60,10); 60 > 30, so it is a
            // flick, and because 60 > 10 it is horizontal.
            Vector2 span = new Vector2(Mathf.Abs(inputEnd.x - inputStart.x), Mathf.Abs(inputEnd.y - inputStart.y));


            // Example: a span of (10,20) is within (30,30), so TAP is emitted.
            if (span.x <= FlickMinRange.x && span.y <= FlickMinRange.y)
            {
                // The tap position comes from Input.mousePosition, not inputEnd.
                var p = (Vector2)Input.mousePosition;
                screenTapPosProvider.OnNext(p);
                screenTapMassProvider.OnNext(PosToMass(p));
                frickDirectProvider.OnNext(FlickDirection.TAP);
            }
            else if (span.x > span.y)
            {
                //横フリック           
                float value = Mathf.Sign(inputEnd.x - inputStart.x);
                // Mathf.Sign returns 1 for zero, so value is only ever 1 or -1 and one of the two
                // branches always runs.
                if (value > 0)
                {
                    frickDirectProvider.OnNext(FlickDirection.RIGHT);
                }
                else if (value < 0)
                {
                    frickDirectProvider.OnNext(FlickDirection.LEFT);
                }
            }
            else
            {
                //縦フリック.
                float value = Mathf.Sign(inputEnd.y - inputStart.y);
                if (value > 0)
                {

                    frickDirectProvider.OnNext(FlickDirection.UP);
                }
                else if (value < 0)
                {

                    frickDirectProvider.OnNext(FlickDirection.DOWN);
                }
            }
            // Runs after every judged gesture, whether it was a tap or a flick.
            ResetParameter();
        }

         /// <summary>
         /// Clears only the start point; inputEnd is overwritten at each touch end.
         /// </summary>
         void ResetParameter()
        {
            inputStart = Vector2.zero;
        }

        /// <summary>
        /// スクリーンの座標を各マスに置き換える
        /// </summary>
        /// <param name="Screenpos"></param>
        /// <returns></returns>
        Vector2Int PosToMass(Vector2 Screenpos)
        {
            // The Vector2 cast drops the z component of the world point.
            var pos = (Vector2)cam.ScreenToWorldPoint(Screenpos);
            // Rounds each axis to the nearest integer cell; for example, world (2.4, 3.6) becomes
            // cell (2,4).
            return new Vector2Int(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y));
        }
         void Start()
        {
            // Camera.main is read once, so PosToMass keeps using the camera that was main at
            // Start.
            cam = Camera.main;
            withOutMobile = !Application.isMobilePlatform;
        }

        public enum FlickDirection
        {
            NONE,
            TAP,
            UP,
            RIGHT,
            DOWN,
            LEFT,
        }
    }
}
