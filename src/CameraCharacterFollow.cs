/*
 * Moves the camera after the local character with some slack: the target point only shifts when
 * the character leaves a square of half-width followRange around it. Each reported position starts
 * a one-second DOTween move towards the target.
 */
using UnityEngine;
using DG.Tweening;
using Character;
using UniRx;
public class CameraCharacterFollow : MonoBehaviour
{

    [SerializeField] float followRange;
    Transform camTrans;

    Vector3 nowDestination;
    void Start()
    {
       
        camTrans = transform;
        nowDestination = camTrans.position;

        Singleton_PunCallBacks<CharactersPosManager>.I.MyCharaMovePos.Subscribe(
            (pos) =>
            {
                // The target moves just far enough to put the character back on the edge: with
                // target x 0, followRange 2 and character x 5, the target becomes 3.
                if (nowDestination.x + followRange < pos.x)
                {
                    nowDestination.x = pos.x - followRange;
                }
                else if (nowDestination.x - followRange > pos.x)
                {
                    nowDestination.x = pos.x + followRange;
                }

                if (nowDestination.y + followRange < pos.y)
                {
                    nowDestination.y = pos.y - followRange;
                }
                else if (nowDestination.y - followRange > pos.y)
                {
                    nowDestination.y = pos.y + followRange;
                }

               camTrans.DOMove(nowDestination, 1);
            }).AddTo(this);
    }
   

}
