using UnityEngine;
using TouchManeger;
using UniRx;
public class CameraMover : MonoBehaviour
{
    Camera cam;
    [SerializeField] float sensitivity;
    [SerializeField] TapGameControl tapManeger;
    float backDist;

    float vMin = 5;
    float vMax = 50;
    float Vsensitivity = 8;
    float v;
    void Start()
    {
        cam = Camera.main;
        v = cam.orthographicSize;

        tapManeger.pinchObservable.Subscribe(
            (move) =>
            {
                pinchTap(move);
            });

        tapManeger.FingerDistance.Subscribe(
            (diff) =>
            {
                moveCamera(diff);
            });
    }

    void pinchTap(float nowDist)
    {
        // A finger going down starts a new pinch. Zero backDist means no earlier reading of it, so
        // its first reading only records the distance.
        if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began) backDist = 0;
        if (backDist != 0)
        {
            // Fingers spreading lower the size, zooming in: 100 to 140 with Vsensitivity 8 lowers
            // v by 5.
            v += (backDist - nowDist) / Vsensitivity;
        }

        if (v > vMax)
        {
            v = vMax;
        }
        else if (v < vMin)
        {
            v = vMin;
        }

        cam.orthographicSize = v;

        backDist = nowDist;
    }

    void moveCamera(Vector2 diff)
    {
        cam.transform.Translate(diff);
    }
   
}
