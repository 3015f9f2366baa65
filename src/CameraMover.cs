using UnityEngine;
using TouchManeger;
using UniRx;
public class CameraMover : MonoBehaviour
{
    Camera cam;
    [SerializeField] float sensitivity;
    [SerializeField] TapGameControl tapManeger;
    float backDist;

    float minCamSize = 5;
    float maxCamSize = 50;
    float pinchSensitivity = 8;
    float camSize;
    void Start()
    {
        cam = Camera.main;
        camSize = cam.orthographicSize;

        tapManeger.pinchObservable.Subscribe(
            (dist) =>
            {
                pinchTap(dist);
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
            // Fingers spreading lower the size, zooming in: 100 to 140 with pinchSensitivity 8 lowers
            // the size by 5.
            camSize += (backDist - nowDist) / pinchSensitivity;
        }

        if (camSize > maxCamSize)
        {
            camSize = maxCamSize;
        }
        else if (camSize < minCamSize)
        {
            camSize = minCamSize;
        }

        cam.orthographicSize = camSize;

        backDist = nowDist;
    }

    void moveCamera(Vector2 diff)
    {
        cam.transform.Translate(diff);
    }
   
}
