/*
 * Drives the camera through the match. It opens on a centred view of the whole stage, and when
 * StartSignal fires it zooms to defaultCamSize and enables CameraCharacterFollow. On the finish
 * event it disables the follower and returns to the whole-stage view.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;
using Realtime;
using Game.Finish;
public class CameraProgress : MonoBehaviour
{
    private Camera cam;
    private Transform camTrans;


    [SerializeField] private StartSignal startSignal;
    [SerializeField,Range(1,30)] private float defaultCamSize;

    [SerializeField] private CameraCharacterFollow camFollower;

    [SerializeField] private GameObject finishJudgeProviderObj;

    private IFinishEventProvider finishEventProvider;

    float allShowCamSize;

    Vector3 centerPos;

    void Start()
    {
        cam = Camera.main;
        camTrans = cam.transform;

        // Orthographic size is half the visible height, so this fits xLength units across: at 1080
        // by 1920 and xLength 20, a size of 17.8 gives a height of 35.6 and a width of 20.
        allShowCamSize = (float)Screen.height / Screen.width / 2 * StageParameter.xLength;
        // Cells sit at whole coordinates from 0 to length minus 1, so the middle is (length - 1) /
        // 2.
        centerPos = new Vector3((StageParameter.xLength-1) / 2f, (StageParameter.yLength-1) / 2f, camTrans.position.z);
        camTrans.position = centerPos;
        cam.orthographicSize = allShowCamSize;

        camFollower.enabled = false;

        startSignal.GameStart.Subscribe(
            _ =>
            {
                DOTween.To(() => cam.orthographicSize, num => cam.orthographicSize = num, defaultCamSize, 1);
                camFollower.enabled = true;
            }).AddTo(this);

            finishEventProvider=finishJudgeProviderObj.GetComponent<IFinishEventProvider>();
            finishEventProvider.GameFinishEvent.Subscribe(
                _ =>
                {
                    // The return waits one second, then moves and zooms together over three
                    // seconds.
                    DOTween.Sequence().SetDelay(1).Append(camTrans.DOMove(centerPos, 3)).Join(DOTween.To(() => cam.orthographicSize, num => cam.orthographicSize = num, allShowCamSize, 3));

                    camFollower.enabled = false;
                }).AddTo(this);
    }

       
   
}
