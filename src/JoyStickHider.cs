/*
 * Hides the on-screen joystick once the game finishes, using the finish event of the provider
 * component fetched in Start from the serialized object.
 */
using UnityEngine;
using Game.Finish;
using UniRx;

public class JoyStickHider : MonoBehaviour
{
    [SerializeField] GameObject JoystickObj;


    [SerializeField] UnityEngine.GameObject IFinishEventProviderObj;
    IFinishEventProvider gameFinishProvider;
    // Start is called before the first frame update
    void Start()
    {
        gameFinishProvider = IFinishEventProviderObj.GetComponent<IFinishEventProvider>();
        gameFinishProvider.GameFinishEvent.Subscribe(_ =>
        {
            JoystickObj.SetActive(false);
        });
    }


}
